/*
 * Installs the process as a Windows service named Cleanup that starts manually, and asks on the
 * console for the account the service will run under.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace RepoCleanup
{
/// <summary>
/// Installer class that asks the user for the windows service user name and password
/// </summary>
[RunInstaller(true)]
public class ProjectInstaller : System.Configuration.Install.Installer
{
	private System.ServiceProcess.ServiceProcessInstaller CleanupProcessInstaller;
	private System.ServiceProcess.ServiceInstaller CleanupInstaller;
	private System.ComponentModel.Container components = null;
 
	public ProjectInstaller()
	{
		// This creates the two installers that the prompts below fill in, so it has to run first.
		InitializeComponent();
		 
		Console.WriteLine("======= RepoCleanup installation =======");
		Console.WriteLine("Enter the Windows service user name (machine\\user):");
		CleanupProcessInstaller.Username = Console.ReadLine ();
		Console.WriteLine("Enter the Windows service user password:");
		CleanupProcessInstaller.Password = Console.ReadLine ();

		// This name has to match the ServiceName set by the service class and the Services
		// registry key that the service reads.
		CleanupInstaller.ServiceName = "Cleanup";
		CleanupInstaller.StartType = ServiceStartMode.Manual;
	}
 
	/// <summary> 
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if(disposing && components != null)
			components.Dispose();
		base.Dispose(disposing);
	}
 
	private void InitializeComponent()
	{
		this.CleanupProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
		this.CleanupInstaller = new System.ServiceProcess.ServiceInstaller();
		this.Installers.AddRange(new System.Configuration.Install.Installer[] {
													this.CleanupProcessInstaller,
													this.CleanupInstaller});
	}
}
}
