namespace Repository {
	public partial class download
	{
		/// Page_Init and Page_Load are wired by AutoEventWireup, the buttons by the markup
		private void InitializeComponent()
		{
		}
	}
}
