/*
 * An xUnit collection fixture that copies the host scripts and the Repository/src site into a
 * temporary folder. It adds three archives, an archives.xml naming admin as administrator and bob
 * as owner of a2 and a3, and a bob login in Web.config. It then starts the site through
 * host/start.sh on Port and waits until the login page answers. Browser is a cookie-keeping HTTP
 * helper that posts ASP.NET forms back with their hidden fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// A copy of the site with three archives of its own, served with the deployment target stand-in by host/start.sh
	public sealed class Host : IDisposable
	{
		public const int Port = 18080;
		public static readonly string Url = "http://127.0.0.1:" + Port + "/Repository/";
		/// <summary>
		/// Has no scheme; tests append paths such as "q1/Deploy.asmx" to build separate subscriber
		/// URLs.
		/// </summary>
		public static readonly string Target = "127.0.0.1:" + Port + "/target/";
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "repository-test-" + Guid.NewGuid().ToString("N"));

		public Host()
		{
			// Walks up from the test binaries to the first folder holding host/start.sh. TrimEnd
			// makes GetDirectoryName drop a level instead of just a trailing slash.
			string repo = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(repo, "host", "start.sh")))
				repo = Path.GetDirectoryName(repo.TrimEnd('/'));
			Copy(Path.Combine(repo, "host"), Path.Combine(Dir, "host"));
			Copy(Path.Combine(repo, "Repository", "src"), Site(""));
			Directory.CreateDirectory(TargetDir(""));
			File.Copy(Path.Combine(repo, "stubs", "target", "Deploy.asmx"), TargetDir("Deploy.asmx"));
			Directory.CreateDirectory(Download(""));
			foreach (string a in new string[] { "a1.zip", "a2.zip", "a3.zip" })
				File.WriteAllText(Download(a), "archive " + a);
			File.WriteAllText(Site("archives.xml"), "<?xml version=\"1.0\"?>\n<archives><administrator>admin</administrator>"
				+ "<archive name=\"a1.zip\" owner=\"admin\" doc=\"http://doc/a1\"/><archive name=\"a2.zip\" owner=\"bob\" doc=\"http://doc/a2\"/>"
				+ "<archive name=\"a3.zip\" owner=\"bob\" doc=\"http://doc/a3\"/></archives>");
			File.WriteAllText(Site("Web.config"), File.ReadAllText(Site("Web.config"))
				.Replace("</credentials>", "<user name=\"bob\" password=\"bob\" /></credentials>"));
			Start();
		}

		public string Site(string file) { return Path.Combine(Dir, "Repository", "src", file); }
		public string Download(string file) { return Path.Combine(Dir, "Repository", "download", file); }
		public string TargetDir(string file) { return Path.Combine(Dir, "stubs", "target", file); }

		public void Start()
		{
			Run("start");
			// Polls every 500 ms. Errors are tolerated until the 120th try (about 60 s) and then
			// rethrown, while a page that answers without "TxtUser" keeps the loop going.
			for (int i = 0; ; i++) {
				try {
					if (new Browser().Get(Url + "login.aspx").Contains("TxtUser"))
						return;
				} catch (Exception) {
					if (i == 120) throw;
				}
				Thread.Sleep(500);
			}
		}

		public void Restart()
		{
			// Used to show that state saved to files survives a fresh start.
			Run("stop");
			Start();
		}

		public void Dispose()
		{
			Run("stop");
			Directory.Delete(Dir, true);
		}

		private void Run(string command)
		{
			ProcessStartInfo psi = new ProcessStartInfo("sh", "host/start.sh " + command);
			psi.UseShellExecute = false;
			psi.WorkingDirectory = Dir;
			// start.sh runs from Dir and receives the port through PORT.
			psi.EnvironmentVariables["PORT"] = Port.ToString();
			Process.Start(psi).WaitForExit();
		}

		private static void Copy(string from, string to)
		{
			Directory.CreateDirectory(to);
			// Skips subscribers.xml and log.rep so each copy starts with no subscribers and an
			// empty audit log; folders named run are skipped too.
			foreach (string f in Directory.GetFiles(from))
				if (!f.EndsWith("subscribers.xml") && !f.EndsWith("log.rep"))
					File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
			foreach (string d in Directory.GetDirectories(from))
				if (Path.GetFileName(d) != "run")
					Copy(d, Path.Combine(to, Path.GetFileName(d)));
		}
	}

	/// <summary>
	/// One Host serves every test class in the "host" collection and is disposed after the last of
	/// them.
	/// </summary>
	[CollectionDefinition("host")]
	public class HostCollection : ICollectionFixture<Host> { }

	/// Gets pages and posts their forms back with their hidden fields, keeping cookies
	public sealed class Browser
	{
		/// <summary>
		/// The cookie container keeps the login cookie between requests.
		/// </summary>
		private readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
		public string Html;
		private Uri page;

		public static Browser SignedIn()
		{
			Browser b = new Browser();
			b.Get(Host.Url + "asubscriber.aspx");
			// asubscriber.aspx redirects to login.aspx, so this post goes to the login form.
			b.Post("TxtUser", "admin", "TxtPassword", "admin", "BtnLogin", "Login");
			return b;
		}

		public string Get(string url)
		{
			return Read(http.GetAsync(url).Result);
		}

		/// posts the current page's form: its hidden fields and these name, value pairs
		public string Post(params string[] fields)
		{
			List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
			// The pattern expects the hidden inputs' attributes in the order type, name, id,
			// value. The values are HTML-decoded because FormUrlEncodedContent encodes them again.
			foreach (Match m in Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
				form.Add(new KeyValuePair<string, string>(m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value)));
			for (int i = 0; i < fields.Length; i += 2)
				form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
			return Read(http.PostAsync(page, new FormUrlEncodedContent(form)).Result);
		}

		private string Read(HttpResponseMessage r)
		{
			// After redirects, RequestUri is the final address, which is where the next Post sends
			// its form.
			page = r.RequestMessage.RequestUri;
			Html = r.Content.ReadAsStringAsync().Result;
			// A non-success status fails the test with the page body as the message.
			Assert.True(r.IsSuccessStatusCode, Html);
			return Html;
		}

		public string Location { get { return page.AbsolutePath; } }

		/// <summary>
		/// Empty when the page has no LabStatus span.
		/// </summary>
		public string Status { get { return Regex.Match(Html, "<span id=\"LabStatus\">(.*?)</span>").Groups[1].Value; } }

		/// the name of the input before the cell that holds text, in the same row
		public string Box(string text)
		{
			// For a row such as name="X" ... /></td><td>a1.zip</td>, Box("a1.zip") returns X.
			return Regex.Match(Html, "name=\"([^\"]+)\"[^>]*/></td><td>" + Regex.Escape(text) + "</td>").Groups[1].Value;
		}

		/// asubscriber.aspx's row of a subscriber, from its link to its Force button
		public string Row(string url)
		{
			// Singleline lets . cross line breaks, and the lazy match stops at the first Force
			// button after the link.
			Match m = Regex.Match(Html, ">" + Regex.Escape(url) + "</a>.*?value=\"Force\"", RegexOptions.Singleline);
			return m.Success ? m.Value : null;
		}
	}
}
