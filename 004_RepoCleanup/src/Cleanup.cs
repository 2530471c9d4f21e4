using System.ServiceProcess;
using System.Web;
using System.Threading;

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
/// Stop this service.
/// </summary>
protected override void OnStop()
{
	// OnStop can run before the worker is created, since nothing shown assigns cleaner, so there
	// is nothing to signal and Join must not be reached.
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
