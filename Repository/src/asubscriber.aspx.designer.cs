using System.Web.UI.WebControls;

namespace Repository {
	public partial class asubscriber
	{
		/// Page_Init and Page_Load are wired by AutoEventWireup, the buttons by the markup
		private void InitializeComponent()
		{
			this.subscriberDB.ItemCommand += new DataGridCommandEventHandler(this.SubscriberDB_handle);
		}
	}
}
