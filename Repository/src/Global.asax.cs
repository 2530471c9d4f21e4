using System;
using System.Web;
using System.Web.SessionState;
using System.Xml;
using System.IO;

namespace Repository {
	/// <summary>
	/// Module for all singleton definitions and (static) persistence operations 
	/// for the model. Note that this is all static because ASP.NET spawns many 
	/// instances.
	/// </summary>
	
	public class Global : System.Web.HttpApplication
	{
		public static RepoSubs subRep;
		public static RepoArchs archRep;
		public static string path;
		public static bool isInitialized = false;

		protected void Application_Start(Object sender, EventArgs e)
		{
		}
		private static void restore() {
			if (File.Exists(path+"\\subscribers.xml"))
			{
				XmlTextReader r = new XmlTextReader(path+"\\subscribers.xml");
				r.WhitespaceHandling = WhitespaceHandling.None;
				r.XmlResolver = null;
				r.Read();
				if (r.NodeType == XmlNodeType.XmlDeclaration)
					subRep = new RepoSubs(r);
				else
					subRep = new RepoSubs();
				r.Close();
			}
			else
				subRep = new RepoSubs();
			if (File.Exists(path+"\\archives.xml"))
			{
				XmlTextReader r = new XmlTextReader(path+"\\archives.xml");
				r.WhitespaceHandling = WhitespaceHandling.None;
				r.XmlResolver = null;
				r.Read();
				if (r.NodeType == XmlNodeType.XmlDeclaration)
					archRep = new RepoArchs(r);
				else
					archRep = new RepoArchs();
                r.Close();
			}
			else
				archRep = new RepoArchs();
		}
		protected void Session_Start(Object sender, EventArgs e)
		{
		}
		protected void Application_BeginRequest(Object sender, EventArgs e)
		{
			lock(typeof(Global))
			{
				if (! isInitialized)
				{
					/// calculate url for Exposed WebServices and path to config files
					///
					string service = Request.ServerVariables["SCRIPT_NAME"];
					string host =  Request.ServerVariables["HTTP_HOST"];
					string port = Request.ServerVariables["SERVER_PORT"];
					
					path = Request.ServerVariables["PATH_TRANSLATED"].Replace('/', '\\');
					
					int offset = service.LastIndexOf("/");
					service = service.Substring(0, offset);
					offset = service.LastIndexOf("/");
					
					// store path of conf files
					int sep = path.LastIndexOf("\\");
					path = path.Substring(0, sep);
					
					// this is to let it work from VS.NET
					string app = service.Substring(offset+1);
					if (app.Equals("WebServices")||app.Equals("webservices"))
					{
						service = service.Substring(0, offset);
						offset = service.LastIndexOf("/");
						
						// store path of conf files
						sep = path.LastIndexOf("\\");
						path = path.Substring(0, sep);
						
					}
					service = service.Substring(0, offset+1) + "download/";

					// calculate service url
					string downloadURL;
					if (port.Equals("80")) downloadURL = host+service;
					else downloadURL = host + ":" + port + service;

					/// and load archives.xml
					///
					restore();

					sep = path.LastIndexOf("\\");
					string downloadPath = path.Substring(0, sep+1) + "download\\";

                    subRep.init(downloadURL, archRep);
                    archRep.init(downloadURL, subRep, downloadPath);

					isInitialized = true; // Got to be done really last ...
				}
			}
		}
		
		protected void Application_EndRequest(Object sender, EventArgs e)
		{
		}
		protected void Session_End(Object sender, EventArgs e)
		{
		}
		protected void Application_End(Object sender, EventArgs e)
		{
		}
		
		/// repository static members (written to file by subscribe etc
		/// also (spot)read by queries...
		///
		public static void saveSubRep() {
			lock(typeof(Global)) {
				XmlTextWriter w = new XmlTextWriter(path+"\\subscribers.xml", null);
				w.Formatting = Formatting.Indented;
				w.WriteStartDocument();
                subRep.WriteXml(w);
				w.WriteEndDocument();
				w.Close();
			}
		}
		/// write archives to file
		///
		public static void saveArchRep() {
			lock(typeof(Global)) {
				XmlTextWriter w = new XmlTextWriter(path+"\\archives.xml", null);
				w.Formatting = Formatting.Indented;
				w.WriteStartDocument();
                archRep.WriteXml(w);
				w.WriteEndDocument();
				w.Close();
			}
		}
	}
	
	/// static logger class to encapsulate locking
	///
	public class Log {
		public static void write(String user, String host, String cmd) {
			lock(typeof(Log)) {
				DateTime dt;
				StreamWriter w = File.AppendText(Global.path+"\\log.rep");
				dt = DateTime.Now;
				w.WriteLine("<tr><td>"+
					dt.ToString("u", System.Globalization.DateTimeFormatInfo.InvariantInfo)+
					"</td><td>"+
					HttpUtility.HtmlEncode(host)+
					"</td><td>"+
					HttpUtility.HtmlEncode(user)+
					"</td><td>"+
					HttpUtility.HtmlEncode(cmd)+
					"</td></tr>");
				w.Close();
			}
		}
	}
}
