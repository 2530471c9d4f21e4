/*
 * Admin page for the audit log file that Log.write fills with HTML table rows. Only an
 * authenticated administrator can view or delete it. The other checks happen in clear and include
 * themselves, because Page_Load only sets a message.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;

namespace Repository {
	/// Repository audit, uses Log
	
	public partial class audit :  System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.HyperLink logo;
		protected System.Web.UI.WebControls.Label AuditLab;
		protected System.Web.UI.HtmlControls.HtmlInputButton BtnClear;
		protected System.Web.UI.HtmlControls.HtmlInputButton BtnRefresh;
		protected System.Web.UI.WebControls.Label LabStatus;
		protected System.Web.UI.WebControls.HyperLink Support;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Sets the message but does not stop the page, so include repeats the check.
			if (! User.Identity.IsAuthenticated || ! Global.archRep.isAdministrator(User.Identity.Name))
				LabStatus.Text = "You are not allowed to see or clear the log";
		}

		private void Page_Init(object sender, System.EventArgs e)
		{
			InitializeComponent();
		}
		
		
		public void refresh(object sender, System.EventArgs e)
		{}

		/// <summary>
		/// Deletes the whole log; Log.write creates it again on the next entry.
		/// </summary>
		public void clear(object sender, System.EventArgs e)
		{
			if (! User.Identity.IsAuthenticated || ! Global.archRep.isAdministrator(User.Identity.Name))
				return;
			if (File.Exists(Global.path+"\\log.rep"))
				File.Delete(Global.path+"\\log.rep");
		}

		/// <summary>
		/// Writes the log file into the response as it is; its rows are already HTML with encoded
		/// fields.
		/// </summary>
		public void include() 
		{
			if (! User.Identity.IsAuthenticated || ! Global.archRep.isAdministrator(User.Identity.Name))
				return;
			if (File.Exists(Global.path+"\\log.rep"))
				Response.WriteFile(Global.path+"\\log.rep", true);
		}

		
	}
}
