/*
 * Public list of every archive in the repository with owner, documentation, size and last-modified
 * date, read from the file in the download folder. One DownloadEntry is built for each archive and
 * bound to the grid on every request.
 */
using System;
using System.Collections;
using System.Web.UI.WebControls;
using System.Globalization;
using System.IO;

namespace Repository {
	public partial class download :  System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.HyperLink logo;
		protected System.Web.UI.WebControls.Label LoginLab;
		protected System.Web.UI.WebControls.HyperLink Support;
		protected System.Web.UI.WebControls.DataGrid archiveDB;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Populate archiveDB instance
			ArrayList db = new ArrayList();
			IDictionaryEnumerator i = Global.archRep.archives.GetEnumerator();
			while (i.MoveNext())
			{
				// In this table the key is the archive name and the value is its owner.
				string owner = (string)i.Value;
				string name = (string)i.Key;
				string doc = (string) Global.archRep.docs[name];
				// Size "-1" and a date of tick 0 mark an archive whose file is missing.
				string size = "-1";
				DateTime lastMod = new DateTime(0);
				if (File.Exists(Global.archRep.downloadPath+name))
				{
					lastMod = File.GetLastWriteTime(Global.archRep.downloadPath+name);
					FileStream strm = File.Open(Global.archRep.downloadPath+name, FileMode.Open, FileAccess.Read);
					size = ""+strm.Length;
					strm.Close();
				}
				// ArchiveURL gets the local file path, not a web address.
				db.Add(new DownloadEntry(name, Global.archRep.downloadPath+name, lastMod.ToString("u", DateTimeFormatInfo.InvariantInfo), owner, doc, size));
			}
			archiveDB.DataSource = db;
			archiveDB.DataBind();
		}

		private void Page_Init(object sender, System.EventArgs e)
		{
			InitializeComponent();
		}
	}
	
	/// Model for a row in the archiveDB instance in download.aspx (one download)
	public sealed class DownloadEntry {
		/// <summary>
		/// Values are stored as display strings, and the grid reads them through the read-only
		/// properties below.
		/// </summary>
		private string archive;
		private string archiveURL;
		private string date;
		private string owner;
		private string doc;
		private string size;

		public DownloadEntry(string a, string u, string t, string o, string d, string s) {
			archive = a; archiveURL = u; date = t; owner = o; doc = d; size = s;
		}

		public String Archive {
			get { return archive; }
		}

		public String ArchiveURL {
			get { return archiveURL; }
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
