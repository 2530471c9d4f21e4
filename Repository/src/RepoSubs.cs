/*
 * Keeps two tables of deployment targets keyed by URL, in which each Subscriber maps an archive
 * name to a state line; they are loaded from and written back to the same XML shape. The public
 * operations lock the instance, change asubscribers through deployTo and undeployFrom, and then
 * save through Global.saveSubRep. Those two helpers call the inherited deploy and undeploy with
 * the owner and doc taken from RepoArchs and a download address built from downloadURL, so init
 * must run before any of them. cleanup retries the pending states in both tables.
 */
using System;
using System.Collections;
using System.Xml;

namespace Repository {

	/// The subscribers (subscribers.xml) and the archives deployed to each of them
	public class RepoSubs : Deployer {
		/// subscriber URL -> Subscriber
		public Hashtable subscribers = new Hashtable();
		/// archive subscriber URL -> Subscriber
		public Hashtable asubscribers = new Hashtable();
		/// download base, without scheme
		private string downloadURL;
		private RepoArchs archRep;

		public RepoSubs() {
		}

		/// read subscribers.xml, the reader being on its declaration
		public RepoSubs(XmlTextReader r) {
			// Subscriber elements that appear before either section element go into subscribers.
			Hashtable table = subscribers;
			// Archive elements must follow a subscriber element, since s stays null until one is
			// read.
			Subscriber s = null;
			while (r.Read()) {
				if (r.NodeType != XmlNodeType.Element)
					continue;
				if (r.Name.Equals("subscribers"))
					table = subscribers;
				else if (r.Name.Equals("asubscribers"))
					table = asubscribers;
				else if (r.Name.Equals("subscriber")) {
					s = new Subscriber();
					// A repeated URL within a section replaces the earlier Subscriber along with
					// its archives.
					table[r.GetAttribute("url")] = s;
				}
				else if (r.Name.Equals("archive")) {
					string name = r.GetAttribute("name");
					s.archs[name] = r.ReadString();
				}
			}
		}

		public void init(string downloadURL, RepoArchs archRep) {
			this.downloadURL = downloadURL;
			this.archRep = archRep;
		}

		/// <summary>
		/// The reader recognises the two sections by their element names, so the root name does not
		/// affect loading.
		/// </summary>
		public void WriteXml(XmlTextWriter w) {
			w.WriteStartElement("repository");
			write(w, "subscribers", subscribers);
			write(w, "asubscribers", asubscribers);
			w.WriteEndElement();
		}

		private void write(XmlTextWriter w, string name, Hashtable table) {
			w.WriteStartElement(name);
			IDictionaryEnumerator i = table.GetEnumerator();
			while (i.MoveNext()) {
				w.WriteStartElement("subscriber");
				w.WriteAttributeString("url", (string)i.Key);
				IDictionaryEnumerator x = ((Subscriber)i.Value).archs.GetEnumerator();
				while (x.MoveNext()) {
					w.WriteStartElement("archive");
					w.WriteAttributeString("name", (string)x.Key);
					w.WriteString((string)x.Value);
					w.WriteEndElement();
				}
				w.WriteEndElement();
			}
			w.WriteEndElement();
		}

		/// <summary>
		/// A new subscriber starts with no archives; a duplicate returns a message and skips the
		/// save.
		/// </summary>
		public string asubscribe(string url) {
			lock(this) {
				if (asubscribers.Contains(url))
					return url+" is already an archive subscriber";
				asubscribers[url] = new Subscriber();
				Global.saveSubRep();
				return url+" subscribed";
			}
		}

		/// <summary>
		/// Expects url to be an archive subscriber; when the url is absent, the Subscriber passed
		/// on is null.
		/// </summary>
		public void add(string user, string host, string url, string archive) {
			lock(this) {
				deployTo(user, host, url, (Subscriber)asubscribers[url], archive);
				Global.saveSubRep();
			}
		}

		public void delete(string user, string host, string url, string archive) {
			lock(this) {
				undeployFrom(user, host, url, (Subscriber)asubscribers[url], archive);
				Global.saveSubRep();
			}
		}

		public string unasubscribe(string user, string host, string url, bool force) {
			lock(this) {
				Subscriber s = (Subscriber)asubscribers[url];
				if (s == null)
					return url+" is not an archive subscriber";
				int pending = 0;
				// The keys are copied first because undeployFrom removes entries, and changing a
				// Hashtable while enumerating it throws InvalidOperationException.
				foreach (string a in new ArrayList(s.archs.Keys))
					if (! undeployFrom(user, host, url, s, a))
						pending++;
				string status;
				// For example, with two archives of which one fails to undeploy, pending is 1, the
				// subscriber is kept with that archive marked pending undeploy, and the status
				// reports 1 archive(s); force removes the subscriber anyway.
				if (pending == 0 || force) {
					asubscribers.Remove(url);
					status = url+" unsubscribed";
				}
				else
					status = url+" not unsubscribed: "+pending+" archive(s) pending undeploy";
				Global.saveSubRep();
				return status;
			}
		}

		/// retry every pending deploy and undeploy
		public void cleanup() {
			lock(this) {
				retry(subscribers);
				retry(asubscribers);
				Global.saveSubRep();
			}
		}

		/// <summary>
		/// Only the inner archs tables change during the loop, never the enumerated table itself. A
		/// state is matched only when it is exactly the archive name followed by the pending text
		/// that undeployFrom and the XML use.
		/// </summary>
		private void retry(Hashtable table) {
			IDictionaryEnumerator i = table.GetEnumerator();
			while (i.MoveNext()) {
				Subscriber s = (Subscriber)i.Value;
				foreach (string a in new ArrayList(s.archs.Keys)) {
					string state = (string)s.archs[a];
					if (state.Equals(a+" pending deploy"))
						deployTo("Retry.Cleanup", null, (string)i.Key, s, a);
					else if (state.Equals(a+" pending undeploy"))
						undeployFrom("Retry.Cleanup", null, (string)i.Key, s, a);
				}
			}
		}

		private void deployTo(string user, string host, string url, Subscriber s, string archive) {
			string r = deploy(user, host, url, archive, (string)archRep.archives[archive], (string)archRep.docs[archive], "http://"+downloadURL+archive);
			if (r != null)
				s.archs[archive] = r;
		}

		/// true when the archive left the subscriber, else it stays pending undeploy
		private bool undeployFrom(string user, string host, string url, Subscriber s, string archive) {
			if (undeploy(user, host, url, archive, (string)archRep.archives[archive], "http://"+downloadURL+archive)) {
				s.archs.Remove(archive);
				return true;
			}
			// This exact line is what retry looks for on the next cleanup.
			s.archs[archive] = archive+" pending undeploy";
			return false;
		}
	}
}
