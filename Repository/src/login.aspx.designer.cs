namespace Repository {
	public partial class login_form
	{
		/// Page_Init and Page_Load are wired by AutoEventWireup, the buttons by the markup
		private void InitializeComponent()
		{
		}
	}
}
