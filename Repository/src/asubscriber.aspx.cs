/*
 * Admin page that lists archive subscribers with the archives each one holds, and adds, removes or
 * force-removes a subscriber. The URL can come from the text box or from a button in the grid row.
 * Every action goes through Global.subRep, writes the result to the status label and the log, then
 * rebuilds the grid.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Services.Protocols;

namespace Repository {
	/// Archive Owner subscribe/unsubscribe, uses model Global.subRep
	
	public partial class asubscriber : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.HyperLink logo;
		protected System.Web.UI.WebControls.Label SubscriberLab;
		protected System.Web.UI.WebControls.TextBox URLTB;
		protected System.Web.UI.WebControls.Button BtnSub;
		protected System.Web.UI.WebControls.Button BtnUnsub;
		protected System.Web.UI.WebControls.Button BtnForce;
		protected System.Web.UI.WebControls.Button BtnRefresh;
		protected System.Web.UI.WebControls.Label LabStatus;
		protected System.Web.UI.WebControls.DataGrid subscriberDB;
		protected System.Web.UI.WebControls.HyperLink Support;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
				bind();
		}
		
		/// <summary>
		/// Each grid row has the subscriber URL and an HTML table of its archives, or an empty
		/// string if it has none.
		/// </summary>
		private void bind()
		{
			ArrayList l = new ArrayList();
			IDictionaryEnumerator i = Global.subRep.asubscribers.GetEnumerator();
			while (i.MoveNext())
			{
				Subscriber s = (Subscriber)i.Value;
				string ar = "";
				if (s.archs.Count>0) {
					ar = "<table width=\"100%\" class=\"arch-table\">";
					IDictionaryEnumerator x = s.archs.GetEnumerator();
					while (x.MoveNext())
					{
						string j = (string)x.Value;
						// Splits each value at spaces: the first word goes in the left cell and
						// the rest in the right; "a b c" gives "a" and " b c".
						string[] q = j.Split(' ');
						j = q[0]+"</td><td width=\"50%\" height=\"30\" valign=\"top\">";
						for (int k=1;k<q.Length;k++)
							j = j + " " + q[k];
						ar = ar+"<tr><td width=\"50%\" height=\"30\" valign=\"top\">"+j+"</td></tr>";
					}
					ar += "</table>";
				}
				l.Add(new SubscriberEntry((string)i.Key, ar));
			}
			subscriberDB.DataSource = l;
			subscriberDB.DataBind();
		}

		/// <summary>
		/// An empty URL box makes this and the other text-box actions do nothing.
		/// </summary>
		public void Form1_subscribe(object sender, System.EventArgs e)
		{
			if (URLTB.Text.Length > 0)
			{
				LabStatus.Text = Global.subRep.asubscribe(URLTB.Text);
				Log.write(User.Identity.Name, Request.ServerVariables["REMOTE_HOST"], "asubscribe("+URLTB.Text+") returned "+LabStatus.Text);
				bind();
			}
		}
		
		public void Form1_unsubscribe(object sender, System.EventArgs e)
		{
			if (URLTB.Text.Length > 0)
			{
				string REMOTE_HOST = Request.ServerVariables["REMOTE_HOST"];
				// false requests an ordinary unsubscribe; Form1_force passes true for the forced
				// form.
				LabStatus.Text = Global.subRep.unasubscribe(User.Identity.Name, REMOTE_HOST, URLTB.Text, false);
				Log.write(User.Identity.Name, REMOTE_HOST, "unasubscribe("+URLTB.Text+") returned "+LabStatus.Text);
				bind();
			}
		}
		
		public void Form1_force(object sender, System.EventArgs e)
		{
			if (URLTB.Text.Length > 0)
			{
				string REMOTE_HOST = Request.ServerVariables["REMOTE_HOST"];
				LabStatus.Text = Global.subRep.unasubscribe(User.Identity.Name, REMOTE_HOST, URLTB.Text, true);
				Log.write(User.Identity.Name, REMOTE_HOST, "aforce("+URLTB.Text+") returned "+LabStatus.Text);
				bind();
			}
		}

		public void Form1_refresh(object sender, System.EventArgs e)
		{
			LabStatus.Text = "";
			bind();
		}

		private void Page_Init(object sender, System.EventArgs e)
		{
			InitializeComponent();
		}
		
		private void SubscriberDB_handle(object source, DataGridCommandEventArgs e)
		{
			int index;
			// Only data rows are handled; header and footer rows have ItemIndex -1.
			if ((index=e.Item.ItemIndex) != -1)
			{
				// The row's key is the subscriber URL, so the action does not depend on the text
				// box.
				string url = (string)subscriberDB.DataKeys[index];
				Button b = (Button) e.CommandSource;
			    string REMOTE_HOST = Request.ServerVariables["REMOTE_HOST"];
			    // Both command names are checked separately; any other command only rebinds.
			    if (b.CommandName.Equals("unsubscribe"))
				{
					LabStatus.Text = Global.subRep.unasubscribe(User.Identity.Name, REMOTE_HOST, url, false);
					Log.write(User.Identity.Name, REMOTE_HOST, "unasubscribe("+url+") returned "+LabStatus.Text);
				}
			    if (b.CommandName.Equals("force"))
			    {
					LabStatus.Text = Global.subRep.unasubscribe(User.Identity.Name, REMOTE_HOST, url, true);
					Log.write(User.Identity.Name, REMOTE_HOST, "aforce("+url+") returned "+LabStatus.Text);
			    }
			    bind();
			}
		}
	}
}
