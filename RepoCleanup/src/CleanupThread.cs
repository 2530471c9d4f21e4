/*
 * Runs the repository cleanup for the service. The constructor loads the repository list from an
 * XML file, and ThreadRun, on its own thread, calls each repository's SOAP Cleanup operation about
 * every thirty minutes. The object itself is the monitor that the stop code locks, sets toStop on
 * and pulses. Failures always go to the Application event log as errors, while informational
 * entries are written only when logging was enabled.
 */
using System;
using System.Net;
using System.Collections;
using System.Threading;
using System.Xml;
using System.Web;
using System.Web.Services.Protocols;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;

namespace RepoCleanup
{
/// <summary>
/// A thread performing the periodic cleanup
/// </summary>
	public class CleanupThread
	{
		/// <summary>
		/// ThreadRun reads this at the top of each pass, and the stop code sets it while holding
		/// this object's lock.
		/// </summary>
		public bool toStop = false;
		private bool toLog;
		private ArrayList reps=new ArrayList();
		public CleanupThread(string path, bool tl)
		{
			toLog = tl;
			// A missing or null path leaves the list empty, so ThreadRun still loops but has no
			// repositories to clean.
			if(!File.Exists(path)) {
				log("CleanupThread.CleanupThread "+path+" not found");
				return;
			}
			XmlTextReader xreader = new XmlTextReader(path);
			xreader.WhitespaceHandling = WhitespaceHandling.None;
			xreader.XmlResolver = null;
			try {
				// The file must have a cleanup root holding repository elements, each with url,
				// user and password children in that order; a child out of order makes
				// ReadElementString throw.
				xreader.ReadStartElement("cleanup");
				while(true) {
					if(xreader.NodeType==XmlNodeType.Element) {
						// Any other element name ends parsing and keeps the entries already read.
						if(!xreader.LocalName.Equals("repository"))
							break;
						xreader.Read();
						string url = xreader.ReadElementString("url");
						string user = xreader.ReadElementString("user");
						string password = xreader.ReadElementString("password");
						RepositoryEntry e = new RepositoryEntry(url, user, password);
						reps.Add(e);
					}
					// Check for end
					if(	xreader.NodeType==XmlNodeType.EndElement &&
						xreader.LocalName.Equals("cleanup")			)
						break;
					if(xreader.NodeType == XmlNodeType.None)
						break;
					xreader.Read();
				}
			} catch (XmlException e) {
				error("CleanupThread.CleanupThread "+e.Message);
				// Malformed XML discards every entry, including those parsed before the error.
				reps.Clear();
				xreader.Close();
				return;
			}
			xreader.Close();
			log("CleanupThread.CleanupThread restored cleanup.xml ("+reps.Count+")");
		}
		public static void error(string msg) {
			EventLog el = new EventLog("Application");
			el.Source = "RepoCleanup";
			el.WriteEntry(msg, EventLogEntryType.Error);
		}
		public void log(string msg) {
			if(!toLog)
				return;
			EventLog el = new EventLog("Application");
			el.Source = "RepoCleanup";
			el.WriteEntry(msg, EventLogEntryType.Information);			
		}
		public void ThreadRun() {
			while(!toStop) {
				TimeSpan timeout = new TimeSpan(0, 30, 0);
				log("CleanupThread.ThreadRun cleanup");
				// Monitor.Wait below releases this lock while it sleeps, so the stop code can take
				// it, set toStop and pulse to wake the loop before the thirty minutes pass.
				lock(this) {
				try {
				// Do the cleanup
				IEnumerator el = reps.GetEnumerator();
				while(el.MoveNext()) {
					RepositoryEntry e = (RepositoryEntry) el.Current;
					Retry pingRetry = new Retry(e.url);
					string result = null;
					try {
						pingRetry.Discover();
					} catch (Exception e1) {
						result = e.url+" Discovery failed "+e1.Message;
					}
					if( result == null) {
						try {
							result = pingRetry.Cleanup(e.user, e.password);
						} catch (WebException e2) {
							result = e.url+" Cleanup failed WebException "+e2.Message;
						} catch (HttpException e3) {
							result = e.url+" Cleanup failed HttpException "+e3.Message;
						} catch (SoapException e4) {
							result = e.url+" Cleanup failed SoapException "+e4.Message;
						} catch (Exception e5) {
							result = e.url+" Cleanup failed "+e5.GetType().Name+" "+e5.Message;
						}
					}
					// Any reply not ending in "performed" counts as a failure.
					if(!result.EndsWith("performed"))
						error(result);
				}
				// Sleep
				Monitor.Wait(this, timeout);
				} catch(SynchronizationLockException e) {
					error("CleanupThread.ThreadRun "+e.Message);					
				} catch(ThreadInterruptedException e) {
					error("CleanupThread.ThreadRun "+e.Message);					
				}
				}
			}
		}
	}
}
