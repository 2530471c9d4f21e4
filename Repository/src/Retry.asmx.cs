using System.Web.Services;
using System.Web.Security;

namespace Repository {
	/// Retry
	
	[WebService(Namespace="Repository")] 
	public class Retry : System.Web.Services.WebService
	{
		public Retry()
		{
			//CODEGEN: The call to InitializeComponent() is required by ASP.NET Web Services Designer
			InitializeComponent();
		}

		#region Component Designer generated code
				
		private void InitializeComponent()
		{
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
		}
		
		#endregion

		[WebMethod]public string Cleanup(string user, string password)
		{
			// Cleanup runs only if both checks pass. isAdministrator is called only after forms
			// authentication accepts the credentials.
			if (!FormsAuthentication.Authenticate(user, password) || !Global.archRep.isAdministrator(user))
				return "Retry.Cleanup failed: invalid credentials";
			Global.subRep.cleanup();
			return "Retry.Cleanup performed";
		}
	}
}
