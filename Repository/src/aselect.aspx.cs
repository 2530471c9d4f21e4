/*
 * Page that shows every archive in the repository with a checkbox saying whether one archive
 * subscriber holds it, and applies changed checkboxes as subscribe or unsubscribe calls. bind
 * stores the archive names, in the order it lists them, in the hidden Snapshot label.
 * Form1_refresh uses that order to turn each grid row number back into a name, then calls bind
 * again.
 */
using System;
using System.Collections;
using System.Web.UI.WebControls;
using System.IO;
using System.Globalization;
using RepositoryMG;

namespace Repository {
	
	/// <summary>
	/// Code behind module for aselect.aspx
	/// </summary>
	
	public partial class aselect : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.HyperLink logo;
		protected System.Web.UI.WebControls.Label SubscriberLab;
		protected System.Web.UI.WebControls.Button BtnRefresh;
		protected System.Web.UI.WebControls.Label Subscriber;
		protected System.Web.UI.WebControls.Label LabStatus;
		protected System.Web.UI.WebControls.Label Snapshot;
		protected System.Web.UI.WebControls.HyperLink Support;
		protected RepositoryMG.MultiGrid archiveDB;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// The subscriber comes from the query string only on first load; after that it is read
			// back from the Subscriber label.
			if (! IsPostBack)
			{
				string url = Request.QueryString["subscriber"];
				// The label holds the encoded form, and Form1_refresh decodes it to get the key
				// back.
				Subscriber.Text = Server.HtmlEncode(url);
				if (Subscriber.Text.Length == 0)
					LabStatus.Text = "Subscriber not set";
				else if (! Global.subRep.asubscribers.Contains(url))
					LabStatus.Text = Subscriber.Text+" is not an archive subscriber";
				else
					bind(url);	
			}
		}

		/// <summary>
		/// Builds one row per archive and a '|'-joined list of names in the same order, so row
		/// number n always matches name n after postback.
		/// </summary>
		private void bind(string s)
		{
            Subscriber subscriber = (Subscriber)Global.subRep.asubscribers[s];
            ArrayList db = new ArrayList();
            IDictionaryEnumerator i = Global.archRep.archives.GetEnumerator();
            // Find all archive names and stuff'em into a string and stuff the string ...
            string snapshot = null;
            while (i.MoveNext())
            {
                // For keys "a.pbx" then "b.pbx" the snapshot becomes "a.pbx|b.pbx".
                if (snapshot != null)
                    snapshot = snapshot+"|"+i.Key;
                else
                    snapshot = (string)i.Key;
                string archiveOwner = (string) Global.archRep.archives[i.Key];
                string doc = (string)Global.archRep.docs[i.Key];
                // If the archive file is missing, the row shows size "-1" and a date of tick 0.
                string size = "-1";
                bool bit = subscriber.archs.Contains(i.Key);
                DateTime lastMod = new DateTime(0);
                if (File.Exists(Global.archRep.downloadPath+i.Key))
                {
                    lastMod = File.GetLastWriteTime(Global.archRep.downloadPath+i.Key);
                    FileStream strm = File.Open(Global.archRep.downloadPath+i.Key, FileMode.Open, FileAccess.Read);
                    size = ""+strm.Length;
                    strm.Close();
                }
                // The date uses the "u" format with the invariant culture, so it reads the same
                // whatever the server culture.
                db.Add(new SelectorEntry(bit, (string)i.Key, lastMod.ToString("u", DateTimeFormatInfo.InvariantInfo), archiveOwner, doc, size));
            }
            Snapshot.Text = snapshot;
            archiveDB.DataSource = db;
            archiveDB.DataBind();
        }

		public void Form1_refresh(object sender, System.EventArgs e)
		{
			string url = Server.HtmlDecode(Subscriber.Text);
			Subscriber subscriber = (Subscriber)Global.subRep.asubscribers[url];
			ArrayList l = archiveDB.SelectedItems;
			// Splitting the snapshot gives back the names in the order bind used.
			string[] s = Snapshot.Text.Split('|');
			IEnumerator i = l.GetEnumerator();
			string REMOTE_HOST = Request.ServerVariables["REMOTE_HOST"];
			while (i.MoveNext())
			{
				SelectedEntry e1 = (SelectedEntry)i.Current;
				string name = s[e1.archNum];
				// Skips an archive that has been removed from the repository since the page was
				// drawn.
				if (! Global.archRep.archives.Contains(name))
					continue;
				if (e1.selected)
				{
					// Only a real change calls subRep, so an unchanged checkbox does not add or
					// delete anything.
					if (! subscriber.archs.Contains(name))
					{
						Global.subRep.add(User.Identity.Name, REMOTE_HOST, url, name);						
						Log.write(User.Identity.Name, REMOTE_HOST, "add archive("+url+", "+name+")");
					}
				}
				else
				{
					if (subscriber.archs.Contains(name))
					{ 
						Global.subRep.delete(User.Identity.Name, REMOTE_HOST, url, name);
						Log.write(User.Identity.Name, REMOTE_HOST, "delete archive("+url+", "+name+")");
					}
				}
			}
			// Rebinds so the grid and snapshot match the updated subscriptions.
			bind(url);
		}

		private void Page_Init(object sender, System.EventArgs e)
		{
			InitializeComponent();
		}
	}
	
	///
	/// Model for a row in MultiGrid
	///
	
	public sealed class SelectorEntry {
		public bool selected;
		public string archive;
		string date;
		string owner;
		string doc;
		string size;

		public SelectorEntry(bool b, string a, string t, string o, string d, string s) {
			selected = b; archive = a; date = t; owner = o; doc = d; size = s;
		}

		public Boolean Selected {
			get { return selected; }
		}

		public String Archive {
			get { return archive; }
		}

		public String Date {
			get { return date; }
		}

		public String Owner {
			get { return owner; }
		}

		public String Documentation {
			get { return doc; }
		}

		public String Size {
			get { return size; }
		}
	}
}
