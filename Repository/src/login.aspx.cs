/*
 * Login page that checks the user name and password with forms authentication and, if they match,
 * sends the user back with a login cookie.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
namespace Repository
{
	/// <summary>
	/// Code behind module for login_form.aspx
	/// </summary>
	public partial class login_form : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.HyperLink logo;
		protected System.Web.UI.WebControls.TextBox TxtUser;
		protected System.Web.UI.WebControls.TextBox TxtPassword;
		protected System.Web.UI.WebControls.Button BtnLogin;
		protected System.Web.UI.WebControls.Label LabStatus;
		protected System.Web.UI.WebControls.Label LoginLab;
		protected System.Web.UI.WebControls.HyperLink Support;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		private void Page_Init(object sender, System.EventArgs e)
		{
			InitializeComponent();
		}

		public void form_login(object sender, System.EventArgs e)
		{
			// Checks the credentials against the forms-authentication store; false makes the
			// cookie last only for the browser session, not a persistent one.
			if (FormsAuthentication.Authenticate(TxtUser.Text, TxtPassword.Text))
				FormsAuthentication.RedirectFromLoginPage(TxtUser.Text, false);
			else
				LabStatus.Text = "Invalid login credential";
		}
	}
}
