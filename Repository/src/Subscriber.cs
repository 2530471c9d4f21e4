using System;
using System.Collections;

namespace Repository {

	/// A deployment target and the archives it was given
	public class Subscriber {
		/// archive name -> state line ("NAME installed", "NAME pending deploy", "NAME pending undeploy")
		public Hashtable archs = new Hashtable();
	}

	/// Model for a row in the subscriberDB instance in asubscriber.aspx (one subscriber)
	public sealed class SubscriberEntry {
		private string url;
		private string archives;

		public SubscriberEntry(string u, string a) {
			url = u; archives = a;
		}

		public String URL {
			get { return url; }
		}

		public String Archives {
			get { return archives; }
		}
	}
}
