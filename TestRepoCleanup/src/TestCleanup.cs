/*
 * A Windows Forms window starts and stops a background worker that periodically asks each
 * repository listed in an XML config file to run its SOAP "Cleanup" operation. The form takes the
 * config path and a debug-log flag from the registry, or uses a fixed path when the key is
 * missing. Start builds a CleanupThread, which parses the file into RepositoryEntry records, and
 * runs its ThreadRun loop on a new thread. Each pass calls every repository through the Retry
 * proxy, writes failures to the Application event log, then waits up to 30 minutes on the
 * CleanupThread's own monitor. Stop sets toStop and pulses that monitor so the wait ends early,
 * then joins the thread.
 */
namespace TestRepoCleanup {
	using System;
	using System.Threading;
	using System.Collections;
	using System.Xml;
	using System.Net;
	using System.IO;
	using System.Web;
	using System.Web.Services;
	using System.Diagnostics;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Web.Services.Protocols;
	using Microsoft.Win32;

	/// <summary>
	/// Summary description for TestCleanup.
	/// </summary>
	public partial class TestCleanup : System.Windows.Forms.Form {
		private System.Windows.Forms.Button butStart;
		private System.Windows.Forms.Button butStop;
		private System.Windows.Forms.Label label1;
		private Thread cleanerThread = null;
		private System.Windows.Forms.TextBox tbCleanupPath;
		private System.Windows.Forms.CheckBox cbLog;
		private System.Windows.Forms.Label labInfo;
		private CleanupThread cleaner;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TestCleanup()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
// Get necessary parameters
			RegistryKey hklm=Registry.LocalMachine;
			// OpenSubKey opens the key read-only and returns null when it is absent, which sends
			// control to the fallback path below.
			hklm = hklm.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\Cleanup\\Parameters");
			if(hklm!=null){
				tbCleanupPath.Text =(string)hklm.GetValue("ConfigFile");
				// LogDebug is unboxed straight to int, so it is expected to be a DWORD value; only
				// the value 1 turns informational logging on.
				int debug = (int) hklm.GetValue("LogDebug");
				if (debug==1) cbLog.Checked=true;
				hklm.Close();
			} else tbCleanupPath.Text = @"E:\Inetpub\wwwroot\PageBox\TestRepoCleanup\cleanup.xml";
			// Stop starts disabled so onStop cannot run before onStart has created cleaner and
			// cleanerThread.
			butStart.Enabled=true;
			butStop.Enabled=false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ){
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void onStart(object sender, System.EventArgs e){
			// The config file is parsed here on the UI thread, before the worker starts.
			cleaner = new CleanupThread(tbCleanupPath.Text, cbLog.Checked);
			cleanerThread = new Thread(new ThreadStart(cleaner.ThreadRun));
			cleanerThread.Start();
			butStart.Enabled=false;
			butStop.Enabled=true;
		}

		private void onStop(object sender, System.EventArgs e){
			try{
				// This locks the same object that ThreadRun locks with lock(this). If the worker
				// is mid-pass, this blocks until the worker's Monitor.Wait releases the lock. The
				// pulse then wakes the worker, and it sees toStop once it re-acquires the lock.
				lock(cleaner){
					cleaner.toStop=true;
					Monitor.Pulse(cleaner);
				}
				// Join blocks the UI until the worker's loop has exited.
				cleanerThread.Join();
				butStart.Enabled=true;
				butStop.Enabled=false;
			}catch(SynchronizationLockException oSLE){
				CleanupThread.error("Cleanup.OnStop "+oSLE.Message);
			}catch(ThreadStateException oTSE){
				CleanupThread.error("Cleanup.OnStop "+oTSE.Message);
			}catch(ThreadInterruptedException oTIE){
				CleanupThread.error("Cleanup.OnStop "+oTIE.Message);
			}
		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() {
			Application.Run(new TestCleanup());
		}
	}
	
	/// <summary>
	/// Holds one repository's endpoint URL and credentials as read from the config file.
	/// </summary>
	public sealed class RepositoryEntry {
		public string url;
		public string user;
		public string password;

		public RepositoryEntry(string ru, string u, string p){
			url=ru; user=u; password=p;
		}
	}
// Cleanup service stub


	[System.Web.Services.WebServiceBinding(Name="RetrySoap", Namespace="Repository")]
	public class Retry: System.Web.Services.Protocols.SoapHttpClientProtocol {

		[System.Diagnostics.DebuggerStepThroughAttribute()]
		public Retry(string url) {
			this.Url = url;
		}
		
		/// <summary>
		/// Sends user and password as a wrapped document/literal SOAP request and returns the
		/// single string in the response.
		/// </summary>
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("Repository/Cleanup", RequestNamespace="Repository", ResponseNamespace="Repository", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[System.Diagnostics.DebuggerStepThroughAttribute()]
		public string Cleanup(string user, string password) {
			object[] results = this.Invoke("Cleanup", new object[] {
			             user,
			             password});
			return ((string)(results[0]));
		}
		
		/// <summary>
		/// BeginCleanup and EndCleanup are the asynchronous pair for the same operation; EndCleanup
		/// returns the same string result.
		/// </summary>
		[System.Diagnostics.DebuggerStepThroughAttribute()]
		public System.IAsyncResult BeginCleanup(string user, string password, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("Cleanup", new object[] {
			             user,
			             password}, callback, asyncState);
		}
		
		[System.Diagnostics.DebuggerStepThroughAttribute()]
		public string EndCleanup(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
	}
	
	public class CleanupThread {
		bool toLog;
		public bool toStop=false;
		/// <summary>
		/// Filled only by the constructor; ThreadRun enumerates it while holding the lock on this
		/// instance.
		/// </summary>
		ArrayList reps = new ArrayList();

		public CleanupThread(string path, bool tl){
			toLog = tl;
			// A missing file leaves reps empty, so ThreadRun then only waits and loops.
			if(!File.Exists(path)){ log("CleanupThread.CleanupThread "+path+" not found"); return;}
// Parse config file
			XmlTextReader reader = new XmlTextReader(path);
			reader.XmlResolver = null;
			reader.WhitespaceHandling = WhitespaceHandling.None;

			try{
				// The expected layout is cleanup, containing repository elements, each holding
				// url, user and password in that fixed order. Another order raises XmlException,
				// and any other child element ends parsing.
				reader.ReadStartElement("cleanup");
				while(true){
					if(reader.NodeType==XmlNodeType.Element)
						if(reader.LocalName.Equals("repository")){
							reader.Read();
							string url = reader.ReadElementString("url");
							string user = reader.ReadElementString("user");
							string passwd = reader.ReadElementString("password");
							RepositoryEntry entry = new RepositoryEntry(url,user,passwd);
							reps.Add(entry);
						} else break;
					if(reader.NodeType==XmlNodeType.EndElement && reader.LocalName.Equals("cleanup")) break;
					if(reader.NodeType==XmlNodeType.None) break;
					reader.Read();
				}
			}catch(XmlException e){
				error("CleanupThread.CleanupThread "+e.Message); 
				// On a parse error, all entries are discarded so a partly read config is never
				// used.
				reps.Clear(); reader.Close(); return;
			}
			reader.Close();
			log("CleanupThread.CleanupThread restored cleanup.xml ("+reps.Count+")");
		}

		/// <summary>
		/// error writes regardless of toLog, and it is static so the form can call it without an
		/// instance.
		/// </summary>
		public static void error(string msg){
            EventLog eventLog = new EventLog("Application");
            eventLog.Source = "RepoCleanup";
			eventLog.WriteEntry(msg,EventLogEntryType.Error);
		}

		public void log(string msg){
            if (!toLog) return;
            EventLog eventLog = new EventLog("Application");
            eventLog.Source = "RepoCleanup";
			eventLog.WriteEntry(msg,EventLogEntryType.Information);
		}

		public void ThreadRun(){
			String result=null;
			while(!toStop){
				// The arguments are hours, minutes and seconds, so the interval is 30 minutes.
				TimeSpan timeOut = new TimeSpan(0,30,0);
				log("CleanupThread.ThreadRun cleanup");
				lock(this){
					try{
						IEnumerator repEnum = reps.GetEnumerator();
						while(repEnum.MoveNext()){
							RepositoryEntry entry = (RepositoryEntry)repEnum.Current;
							Retry r = new Retry(entry.url); 
							result = null;
							try{
								// Discover fetches the service description; if it fails, Cleanup
								// is not called for that entry.
								r.Discover();
							}catch(Exception e){
								result = entry.url+" Discovery failed "+e.Message;
							}

							if(result==null){
								try{
									result=r.Cleanup(entry.user,entry.password);
								}catch(WebException wE){
									result = entry.url +" Cleanup failed WebException "+wE.Message;
								}catch(HttpException hE){
									result = entry.url +" Cleanup failed HttpException "+hE.Message;
								}catch(SoapException sE){
									result = entry.url +" Cleanup failed SoapException "+sE.Message;
								}catch(Exception oE){
									result = entry.url +" Cleanup failed "+oE.GetType().Name+" "+oE.Message;
								}
							}
							// A reply ending in "performed" counts as success; any other reply,
							// including the failure texts built above, is logged as an error.
							if(!result.EndsWith("performed"))error(result);
						}
						// Wait releases the lock and returns after 30 minutes or on a pulse from
						// onStop. The outer loop then checks toStop, so the first pass runs
						// immediately when the thread starts.
						Monitor.Wait(this,timeOut);	
					}catch(SynchronizationLockException oSLE){
						error("CleanupThread.ThreadRun "+oSLE.Message);
					}catch(ThreadInterruptedException oTIE){
						error("CleanupThread.ThreadRun "+oTIE.Message);
					}
				}
			}
		}
	}
}
