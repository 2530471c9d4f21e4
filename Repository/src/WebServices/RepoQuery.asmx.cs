/*
 * Answers which subscriber URLs hold a given archive, for a caller that identifies itself by its
 * own deploy URL. It looks through both subscriber tables of Global.subRep, leaves out the
 * caller's own entry, and logs each query.
 */
using System;
using System.Web.Services;
using System.Collections;
namespace Repository.WebServices
{
	/// <summary>
	/// RepoQuery
	/// </summary>

    [WebService(Namespace="Repository")]
	public class RepoQuery : System.Web.Services.WebService
	{
        public RepoQuery()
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

		[WebMethod]
		public string[] GetSubscribers(string archive, string DeployURL)
		{
			ArrayList a = new ArrayList();
			// Regular subscribers are scanned first, then archive subscribers, and both add to the
			// same list.
			populate(Global.subRep.subscribers, archive, DeployURL, a);
			populate(Global.subRep.asubscribers, archive, DeployURL, a);
			// Callers get null, not an empty array, when nothing matches.
			if (a.Count == 0)
			{
				Log.write(DeployURL, Context.Request.ServerVariables["REMOTE_HOST"], "RepoQuery.GetSubscribers("+archive+") found no subscribers");
				return null;
			}
			Log.write(DeployURL, Context.Request.ServerVariables["REMOTE_HOST"], "RepoQuery.GetSubscribers("+archive+") returned "+a[0]);
			// Only the first match is logged, but the full list is returned as a string array.
			return (string[])a.ToArray(Type.GetType("System.String"));
		}

		private ArrayList populate(Hashtable h, string archive, string DeployURL, ArrayList al)
		{
			IDictionaryEnumerator i = h.GetEnumerator();
			while (i.MoveNext())
			{
				string s = (string)i.Key;
				// Leaves out the caller, so a site is never told to fetch from itself.
				if (s.Equals(DeployURL))
					continue;
				Subscriber sb = (Subscriber)i.Value;
				if (sb.archs.Contains(archive))
					al.Add(s);
			}
			return al;
		}
	}
}
