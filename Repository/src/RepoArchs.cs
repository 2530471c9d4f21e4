/*
 * Holds the archive catalogue: for each archive name, its owner and documentation address, plus a
 * list of administrator names. The reading constructor fills these tables from an XML stream, and
 * WriteXml writes the same element shape back. The download settings and the link to RepoSubs are
 * left unset until init is called after construction.
 */
using System;
using System.Collections;
using System.Xml;

namespace Repository {

	/// The archives (archives.xml): their owners, documentation, download folder and the administrators
	public class RepoArchs {
		/// archive name -> owner
		public Hashtable archives = new Hashtable();
		/// archive name -> documentation URL
		public Hashtable docs = new Hashtable();
		/// <summary>
		/// Public, but set only through init; it stays null for an instance that init has not
		/// configured.
		/// </summary>
		public string downloadPath;
		private ArrayList administrators = new ArrayList();
		private string downloadURL;
		private RepoSubs subRep;

		public RepoArchs() {
		}

		/// read archives.xml, the reader being on its declaration
		public RepoArchs(XmlTextReader r) {
			// Reads every element to the end of the stream and ignores nesting, so administrator
			// and archive elements are matched by name wherever they appear.
			while (r.Read()) {
				if (r.NodeType != XmlNodeType.Element)
					continue;
				if (r.Name.Equals("administrator"))
					administrators.Add(r.ReadString());
				else if (r.Name.Equals("archive")) {
					// A duplicate archive name overwrites the earlier owner and doc. A missing
					// name attribute gives a null key, which Hashtable rejects with
					// ArgumentNullException.
					string name = r.GetAttribute("name");
					archives[name] = r.GetAttribute("owner");
					docs[name] = r.GetAttribute("doc");
				}
			}
		}

		public void init(string downloadURL, RepoSubs subRep, string downloadPath) {
			this.downloadURL = downloadURL;
			this.subRep = subRep;
			this.downloadPath = downloadPath;
		}

		/// <summary>
		/// An exact, case-sensitive match against the names read from the administrator elements.
		/// </summary>
		public bool isAdministrator(string user) {
			return administrators.Contains(user);
		}

		public void WriteXml(XmlTextWriter w) {
			w.WriteStartElement("archives");
			foreach (string a in administrators)
				w.WriteElementString("administrator", a);
			// Hashtable enumeration order is unspecified, so archives may be written in a
			// different order than they were read.
			IDictionaryEnumerator i = archives.GetEnumerator();
			while (i.MoveNext()) {
				w.WriteStartElement("archive");
				w.WriteAttributeString("name", (string)i.Key);
				w.WriteAttributeString("owner", (string)i.Value);
				w.WriteAttributeString("doc", (string)docs[i.Key]);
				w.WriteEndElement();
			}
			w.WriteEndElement();
		}
	}
}
