namespace Repository {
	public partial class aselect
	{
		/// Page_Init and Page_Load are wired by AutoEventWireup, the buttons by the markup
		private void InitializeComponent()
		{
		}
	}
}
