/*
 * xUnit tests that run RepoCleanup.exe as a service under mono-service, its installer through
 * installutil, and the TestCleanup form, all against the shared Host site. Each test instance gets
 * a fresh temporary folder holding a cleanup.xml, a file-based registry and a local event log,
 * which the processes find through MONO_REGISTRY_PATH and MONO_EVENTLOG_TYPE. Entries polls the
 * event log files until enough have been written, and Dispose removes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TestRepoCleanup;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Shares the single Host fixture with SiteTests, which also keeps these tests from running
	/// alongside the site tests.
	/// </summary>
	[Collection("host")]
	public class CleanupTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own folder.
		/// </summary>
		private readonly string dir = Path.Combine(Path.GetTempPath(), "cleanup-test-" + Guid.NewGuid().ToString("N"));
		private readonly Host host;

		public CleanupTests(Host host)
		{
			this.host = host;
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		/// cleanup.xml naming a repository whose discovery leads to a web page, then the site's Retry.asmx with the
		/// administrator's credentials and with a wrong password
		private string Config()
		{
			// The discovery file's soap address points at login.aspx, so the first repository
			// resolves to a web page rather than a service. The three entries are that discovery
			// route, the correct credentials and a wrong password.
			File.WriteAllText(host.Download("retry.disco"), "<discovery xmlns=\"http://schemas.xmlsoap.org/disco/\"><soap address=\"" + Host.Url
				+ "login.aspx\" xmlns:q=\"Repository\" binding=\"q:RetrySoap\" xmlns=\"http://schemas.xmlsoap.org/disco/soap/\" /></discovery>");
			string entry = "<repository><url>{0}</url><user>admin</user><password>{1}</password></repository>";
			string path = Path.Combine(dir, "cleanup.xml");
			File.WriteAllText(path, "<?xml version=\"1.0\"?>\n<cleanup>" + string.Format(entry, "http://127.0.0.1:" + Host.Port + "/download/retry.disco", "admin")
				+ string.Format(entry, Host.Url + "Retry.asmx", "admin") + string.Format(entry, Host.Url + "Retry.asmx", "wrong") + "</cleanup>");
			return path;
		}

		/// writes the service's Parameters key into a registry of this test's own
		private string Registry(string configFile, int logDebug)
		{
			// Laid out as folders down to the Parameters key, with values.xml holding LogDebug as
			// an int and ConfigFile as a string.
			string key = Path.Combine(dir, "registry", "LocalMachine", "system", "currentcontrolset", "services", "cleanup", "parameters");
			Directory.CreateDirectory(key);
			File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"LogDebug\" type=\"int\">" + logDebug
				+ "</value><value name=\"ConfigFile\" type=\"string\">" + configFile + "</value></values>");
			return Path.Combine(dir, "registry");
		}

		/// the event log's entries in their order, waiting until there are at least count of them
		private string[] Entries(int count)
		{
			// Each entry is a numbered file. Sorting by the parsed number keeps 10 after 2, and
			// the loop waits up to 120 × 250 ms = 30 s.
			string log = Path.Combine(dir, "eventlog", "Application");
			for (int i = 0; i < 120; i++) {
				string[] files = Directory.Exists(log) ? Directory.GetFiles(log, "*.log") : new string[0];
				string[] entries = files.OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f))).Select(File.ReadAllText).ToArray();
				// an entry is whole once its last string's NUL is written
				if (entries.Length >= count && entries.All(e => e.EndsWith("\0")))
					return entries;
				Thread.Sleep(250);
			}
			throw new TimeoutException("fewer than " + count + " event log entries");
		}

		/// starts RepoCleanup.exe under mono-service, waits for count entries, stops it and returns them
		private string[] Service(string configFile, int logDebug, int count)
		{
			string exe = typeof(RepoCleanup.Cleanup).Assembly.Location;
			// The -l lock file receives the service's process id, which is read back later to stop
			// it.
			ProcessStartInfo psi = new ProcessStartInfo("mono-service", "-l:" + dir + "/lock -d:" + dir + " " + exe);
			psi.UseShellExecute = false;
			psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Registry(configFile, logDebug);
			psi.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + dir + "/eventlog";
			Process.Start(psi).WaitForExit();
			string[] entries = Entries(count);
			// Waits 2 s and then counts again, so an entry logged after the expected ones fails
			// the Equal check at the end.
			Thread.Sleep(2000);
			string pid = File.ReadAllText(dir + "/lock").Trim();
			// kill sends SIGTERM, and the loop gives the process up to 80 × 250 ms = 20 s to leave
			// /proc.
			Process.Start("kill", pid).WaitForExit();
			for (int i = 0; i < 80 && Directory.Exists("/proc/" + pid); i++)
				Thread.Sleep(250);
			Assert.False(Directory.Exists("/proc/" + pid), "the service did not stop");
			Assert.Equal(count, Entries(count).Length);
			return entries;
		}

		[Fact]
		public void Service_calls_each_repository_at_start_and_logs_the_failed_ones()
		{
			// With LogDebug 0, only the two failures are expected: the page behind the discovery
			// file and the wrong password.
			string[] entries = Service(Config(), 0, 2);
			Assert.Contains("/download/retry.disco Cleanup failed InvalidOperationException ", entries[0]);
			Assert.Contains("Retry.Cleanup failed: invalid credentials", entries[1]);
			// EntryType 1 is EventLogEntryType.Error.
			Assert.Contains("EntryType: 1", entries[1]);
		}

		[Fact]
		public void Service_logs_why_a_missing_or_malformed_cleanup_xml_gives_no_repository()
		{
			string missing = Path.Combine(dir, "missing.xml");
			// LogDebug is 1 here, and only the first of the two entries is checked.
			Assert.Contains("CleanupThread.CleanupThread " + missing + " not found", Service(missing, 1, 2)[0]);
			// Clears the first run's log so that the second run's count starts from zero.
			Directory.Delete(Path.Combine(dir, "eventlog"), true);
			string malformed = Path.Combine(dir, "malformed.xml");
			// A repository element without a url.
			File.WriteAllText(malformed, "<cleanup><repository><user>admin</user></repository></cleanup>");
			string[] entries = Service(malformed, 0, 1);
			Assert.Contains("EntryType: 1", entries[0]);
			Assert.Contains("CleanupThread.CleanupThread ", entries[0]);
		}

		[Fact]
		public void Installer_asks_for_the_service_account_and_finishes()
		{
			// installutil takes an argument that starts with '/' for an option: name the exe from its folder
			ProcessStartInfo psi = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe RepoCleanup.exe");
			psi.UseShellExecute = false;
			psi.WorkingDirectory = Path.GetDirectoryName(typeof(RepoCleanup.Cleanup).Assembly.Location);
			psi.RedirectStandardInput = true;
			psi.RedirectStandardOutput = true;
			Process p = Process.Start(psi);
			// Answers the installer's two prompts, the user name and then the password, through
			// redirected standard input.
			p.StandardInput.WriteLine("machine\\user");
			p.StandardInput.WriteLine("secret");
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			Assert.Equal(0, p.ExitCode);
			// The prompts appear one per line because the answers come through the pipe and are
			// not echoed into the output.
			Assert.Contains("Enter the Windows service user name (machine\\user):\nEnter the Windows service user password:\n", output);
		}

		private static T Field<T>(Form form, string name)
		{
			// Reads the designer's private control and thread fields by reflection.
			return (T)typeof(TestCleanup).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		[Fact]
		public void Form_shows_the_registry_path_and_runs_the_cleanup_between_Start_and_Stop()
		{
			Process xvfb = null;
			// Without a display, starts Xvfb on :97 and waits up to 10 s for its socket.
			if (Environment.GetEnvironmentVariable("DISPLAY") == null) {
				xvfb = Process.Start("Xvfb", ":97 -nolisten tcp");
				for (int i = 0; i < 40 && !File.Exists("/tmp/.X11-unix/X97"); i++)
					Thread.Sleep(250);
				Environment.SetEnvironmentVariable("DISPLAY", ":97");
			}
			try {
				string config = Config();
				// Set in this process because the form runs in-process and reads the registry and
				// the event log settings here.
				Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Registry(config, 0));
				Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + dir + "/eventlog");
				using (TestCleanup form = new TestCleanup()) {
					form.Show();
					// The form fills the path box from the registry's ConfigFile value.
					Assert.Equal(config, Field<TextBox>(form, "tbCleanupPath").Text);
					Button start = Field<Button>(form, "butStart");
					start.PerformClick();
					// Start stays disabled while the cleanup thread runs. Entries(2) waits for
					// that run's logged failures.
					Assert.False(start.Enabled);
					Assert.Contains("Retry.Cleanup failed: invalid credentials", Entries(2)[1]);
					Field<Button>(form, "butStop").PerformClick();
					Assert.True(start.Enabled);
					Assert.False(Field<Thread>(form, "cleanerThread").IsAlive);
				}
			} finally {
				// Only an Xvfb started by this test is killed, and DISPLAY is reset along with it.
				if (xvfb != null) {
					xvfb.Kill();
					Environment.SetEnvironmentVariable("DISPLAY", null);
				}
			}
		}
	}
}
