using System.ServiceProcess;
using System.Web;
using System.Threading;
using Microsoft.Win32;

namespace RepoCleanup
{
/// <summary>
/// Service that periodically cleans up the registered repositories
/// </summary>
public class Cleanup : System.ServiceProcess.ServiceBase
{
// The main entry point for the process
static void Main()
{
System.ServiceProcess.ServiceBase[] ServicesToRun;
 
ServicesToRun = new System.ServiceProcess.ServiceBase[] { new Cleanup() };
 
System.ServiceProcess.ServiceBase.Run(ServicesToRun);
}
 
/// <summary>
/// The worker thread and its state object are kept separate because the state object is the monitor
/// used for the stop signal.
/// </summary>
private Thread cleanerThread;
private CleanupThread cleaner;
 
/// <summary> 
/// Required designer variable.
/// </summary>
private System.ComponentModel.Container components = null;
 
public Cleanup()
{
	InitializeComponent();
}
 
private void InitializeComponent()
{
	components = new System.ComponentModel.Container();
	// 
	// Cleanup
	// 
	this.ServiceName = "Cleanup";
 
}
 
/// <summary> 
/// Clean up any resources being used.
/// </summary>
protected override void Dispose( bool disposing )
{
	if( disposing && components != null )
		components.Dispose();
	base.Dispose( disposing );
}
 
/// <summary>
/// Start this service: read its parameters and start the worker.
/// </summary>
protected override void OnStart(string[] args)
{
	string path = null;
	bool debug = false;
	RegistryKey hklm = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\Cleanup\\Parameters");
	if(hklm != null) {
		path = (string)hklm.GetValue("ConfigFile");
		// The unboxing cast needs LogDebug stored as a DWORD.
		debug = (int)hklm.GetValue("LogDebug") == 1;
		hklm.Close();
	}
	cleaner = new CleanupThread(path, debug);
	cleanerThread = new Thread(new ThreadStart(cleaner.ThreadRun));
	cleanerThread.Start();
}
 
/// <summary>
/// Stop this service.
/// </summary>
protected override void OnStop()
{
	// OnStop can run when OnStart failed before the worker was created; then there is nothing to
	// signal and Join must not be reached.
	if(cleaner == null)
		return;

	try {
		// Stop the thread
		lock(cleaner) {
			// The flag is set while the lock is held so the worker sees it as soon as Wait
			// returns, and the pulse cuts the 30 minute sleep short.
			cleaner.toStop=true;
			Monitor.Pulse(cleaner);
		}	
		// Join waits for the worker to finish, so stopping can take as long as one whole cleanup
		// pass.
		cleanerThread.Join();
	} catch(SynchronizationLockException e) {
		CleanupThread.error("Cleanup.OnStop "+e.Message);
	} catch (ThreadStateException e) {
		CleanupThread.error("Cleanup.OnStop "+e.Message);
	} catch (ThreadInterruptedException e) {
		CleanupThread.error("Cleanup.OnStop "+e.Message);
	}
}
}
}
