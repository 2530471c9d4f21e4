/*
 * End-to-end tests of the pages and SOAP services, driven through Browser against the shared Host.
 * Each test uses its own path under Host.Target, so subscribers left by other tests do not disturb
 * it. The deploy target writes installed archives under TargetDir, which the tests read back.
 * Subscribe, Select and Button fill in forms and find buttons on the rendered pages.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web.Services;
using System.Web.Services.Protocols;
using RepoCleanup;
using Xunit;

namespace Tests
{
	[Collection("host")]
	public class SiteTests
	{
		private readonly Host host;

		public SiteTests(Host host)
		{
			this.host = host;
		}

		private static string Subscribe(Browser b, string url)
		{
			b.Get(Host.Url + "asubscriber.aspx");
			b.Post("URLTB", url, "BtnSub", "Subscribe");
			return b.Status;
		}

		/// ticks these archives on aselect.aspx and presses Refresh
		private static void Select(Browser b, string url, params string[] archives)
		{
			b.Get(Host.Url + "aselect.aspx?subscriber=" + url);
			// Holds name/"on" pairs for the ticked boxes, then BtnRefresh; two archives give 6
			// fields. Unticked boxes are simply absent, as a browser would post them.
			string[] fields = new string[archives.Length * 2 + 2];
			for (int i = 0; i < archives.Length; i++) {
				fields[2 * i] = b.Box(archives[i]);
				fields[2 * i + 1] = "on";
			}
			fields[fields.Length - 2] = "BtnRefresh";
			fields[fields.Length - 1] = "Refresh";
			b.Post(fields);
		}

		private static string Button(string row, string text)
		{
			// Finds the name of the submit input whose value is text, within a row's markup.
			return Regex.Match(row, "name=\"([^\"]+)\" value=\"" + text + "\"").Groups[1].Value;
		}

		[Fact]
		public void Login_returns_to_the_page_asked_for_and_refuses_wrong_credentials()
		{
			Browser b = new Browser();
			b.Get(Host.Url + "asubscriber.aspx");
			// An anonymous request for a protected page ends on the login page.
			Assert.Equal("/Repository/login.aspx", b.Location);
			b.Post("TxtUser", "admin", "TxtPassword", "wrong", "BtnLogin", "Login");
			Assert.Equal("Invalid login credential", b.Status);
			b.Post("TxtUser", "admin", "TxtPassword", "admin", "BtnLogin", "Login");
			Assert.Equal("/Repository/asubscriber.aspx", b.Location);
		}

		[Fact]
		public void Download_lists_each_archive_and_links_its_file()
		{
			Browser b = new Browser();
			b.Get(Host.Url + "download.aspx");
			// The cells matched are the link, one text cell, the owner bob, the doc link and a
			// numeric size.
			Match row = Regex.Match(b.Html, "<a href=\"([^\"]+)\">a2.zip</a></td><td>[^<]+</td><td>bob</td><td><a href=\"http://doc/a2\">http://doc/a2</a></td><td>(\\d+)</td>");
			Assert.True(row.Success, b.Html);
			Assert.Equal(new FileInfo(host.Download("a2.zip")).Length.ToString(), row.Groups[2].Value);
			// The href is resolved against the page address before it is fetched.
			string file = new HttpClient().GetStringAsync(new Uri(new Uri(Host.Url + "download.aspx"), row.Groups[1].Value)).Result;
			Assert.Equal("archive a2.zip", file);
		}

		[Fact]
		public void Audit_shows_and_clears_the_log_for_an_administrator_only()
		{
			Browser admin = Browser.SignedIn();
			Subscribe(admin, Host.Target + "audit/Deploy.asmx");
			Browser anonymous = new Browser();
			anonymous.Get(Host.Url + "audit.aspx");
			Assert.Equal("You are not allowed to see or clear the log", anonymous.Status);
			Assert.DoesNotContain("asubscribe(", anonymous.Html);
			// An anonymous Clear must not empty the log, which the admin's next view confirms.
			anonymous.Post("BtnClear", "Clear");
			admin.Get(Host.Url + "audit.aspx");
			Assert.Contains("asubscribe(" + Host.Target + "audit/Deploy.asmx) returned", admin.Html);
			// The full page must still render after the log rows.
			Assert.EndsWith("</html>\n", admin.Html);
			admin.Post("BtnClear", "Clear");
			Assert.DoesNotContain("<tr><td>", admin.Html);
			Assert.False(File.Exists(host.Site("log.rep")));
		}

		[Fact]
		public void Subscribe_adds_a_target_once_ignores_an_empty_url_and_the_row_button_unsubscribes_it()
		{
			Browser b = Browser.SignedIn();
			string url = Host.Target + "row/Deploy.asmx";
			Assert.Equal(url + " subscribed", Subscribe(b, url));
			Assert.Equal(url + " is already an archive subscriber", Subscribe(b, url));
			b.Get(Host.Url + "asubscriber.aspx");
			string before = b.Html;
			// An empty URL leaves the status empty and adds no row, shown by an unchanged count of
			// Force buttons.
			b.Post("URLTB", "", "BtnSub", "Subscribe");
			Assert.Equal("", b.Status);
			Assert.Equal(Regex.Matches(before, "value=\"Force\"").Count, Regex.Matches(b.Html, "value=\"Force\"").Count);
			b.Post(Button(b.Row(url), "Unsubscribe"), "Unsubscribe");
			Assert.Equal(url + " unsubscribed", b.Status);
			Assert.Null(b.Row(url));
		}

		[Fact]
		public void Ticking_deploys_archives_to_the_target_and_unticking_undeploys_them()
		{
			Browser b = Browser.SignedIn();
			string url = Host.Target + "Deploy.asmx";
			Subscribe(b, url);
			Select(b, url, "a1.zip", "a2.zip");
			Assert.Equal("archive a1.zip", File.ReadAllText(host.TargetDir("installed/a1.zip")));
			Assert.Equal("archive a2.zip", File.ReadAllText(host.TargetDir("installed/a2.zip")));
			b.Get(Host.Url + "asubscriber.aspx");
			// The state appears in its own cell with a leading space after the archive name.
			Assert.Matches("a1.zip</td><td[^>]*> installed</td>", b.Row(url));
			Assert.Matches("a2.zip</td><td[^>]*> installed</td>", b.Row(url));
			// Leaving a2.zip unticked undeploys it from the target.
			Select(b, url, "a1.zip");
			Assert.False(File.Exists(host.TargetDir("installed/a2.zip")));
			Assert.True(File.Exists(host.TargetDir("installed/a1.zip")));
			Assert.Matches("name=\"[^\"]+\" checked=\"checked\" /></td><td>a1.zip</td>", b.Html);
			Assert.DoesNotMatch("checked=\"checked\" /></td><td>a2.zip</td>", b.Html);
		}

		[Fact]
		public void Aselect_needs_an_archive_subscriber()
		{
			Browser b = Browser.SignedIn();
			b.Get(Host.Url + "aselect.aspx");
			Assert.Equal("Subscriber not set", b.Status);
			// EscapeDataString keeps "?a&b" inside the subscriber parameter, and the status shows
			// it HTML-encoded.
			b.Get(Host.Url + "aselect.aspx?subscriber=" + Uri.EscapeDataString(Host.Target + "unknown/Deploy.asmx?a&b"));
			Assert.Equal(Host.Target + "unknown/Deploy.asmx?a&amp;b is not an archive subscriber", b.Status);
		}

		[Fact]
		public void Unsubscribe_keeps_a_target_that_does_not_answer_and_force_removes_it()
		{
			Browser b = Browser.SignedIn();
			string url = Host.Target + "gone/Deploy.asmx";
			Directory.CreateDirectory(host.TargetDir("gone"));
			File.Copy(host.TargetDir("Deploy.asmx"), host.TargetDir("gone/Deploy.asmx"));
			Subscribe(b, url);
			Select(b, url, "a1.zip");
			Assert.True(File.Exists(host.TargetDir("gone/installed/a1.zip")));
			// With the target gone, the undeploy fails and the archive stays pending undeploy.
			Directory.Delete(host.TargetDir("gone"), true);
			b.Get(Host.Url + "asubscriber.aspx");
			b.Post("URLTB", url, "BtnUnsub", "Unsubscribe");
			Assert.Equal(url + " not unsubscribed: 1 archive(s) pending undeploy", b.Status);
			Assert.Matches("a1.zip</td><td[^>]*> pending undeploy</td>", b.Row(url));
			b.Post(Button(b.Row(url), "Force"), "Force");
			Assert.Equal(url + " unsubscribed", b.Status);
			Assert.Null(b.Row(url));
			// After the forced removal, the URL is no longer known.
			b.Post("URLTB", url, "BtnForce", "Force");
			Assert.Equal(url + " is not an archive subscriber", b.Status);
		}

		[Fact]
		public void Pending_deploy_survives_a_restart_and_Retry_Cleanup_installs_it_once_the_target_answers()
		{
			Browser b = Browser.SignedIn();
			string url = Host.Target + "later/Deploy.asmx";
			Subscribe(b, url);
			// The later/ target does not exist yet, so a3.zip stays pending deploy, and the
			// restart shows that this state was saved.
			Select(b, url, "a3.zip");
			host.Restart();
			b = Browser.SignedIn();
			b.Get(Host.Url + "asubscriber.aspx");
			Assert.Matches("a3.zip</td><td[^>]*> pending deploy</td>", b.Row(url));
			Directory.CreateDirectory(host.TargetDir("later"));
			File.Copy(host.TargetDir("Deploy.asmx"), host.TargetDir("later/Deploy.asmx"));
			Assert.Equal("Retry.Cleanup performed", new Retry(Host.Url + "Retry.asmx").Cleanup("admin", "admin"));
			Assert.Equal("archive a3.zip", File.ReadAllText(host.TargetDir("later/installed/a3.zip")));
			b.Get(Host.Url + "asubscriber.aspx");
			Assert.Matches("a3.zip</td><td[^>]*> installed</td>", b.Row(url));
		}

		[Fact]
		public void Retry_Cleanup_refuses_a_wrong_password_and_a_user_who_is_not_an_administrator()
		{
			Retry retry = new Retry(Host.Url + "Retry.asmx");
			Assert.Equal("Retry.Cleanup failed: invalid credentials", retry.Cleanup("admin", "wrong"));
			// bob has a valid login but is not an administrator.
			Assert.Equal("Retry.Cleanup failed: invalid credentials", retry.Cleanup("bob", "bob"));
		}

		/// <summary>
		/// A hand-written SOAP client whose binding and action names must match the service's
		/// Repository namespace.
		/// </summary>
		[WebServiceBinding(Name = "RepoQuerySoap", Namespace = "Repository")]
		private class RepoQuery : SoapHttpClientProtocol
		{
			public RepoQuery() { Url = Host.Url + "WebServices/RepoQuery.asmx"; }

			[SoapDocumentMethod("Repository/GetSubscribers", RequestNamespace = "Repository", ResponseNamespace = "Repository")]
			public string[] GetSubscribers(string archive, string DeployURL)
			{
				return (string[])Invoke("GetSubscribers", new object[] { archive, DeployURL })[0];
			}
		}

		[Fact]
		public void RepoQuery_tells_the_other_subscribers_of_an_archive()
		{
			Browser b = Browser.SignedIn();
			foreach (string q in new string[] { "q1", "q2" }) {
				Subscribe(b, Host.Target + q + "/Deploy.asmx");
				Select(b, Host.Target + q + "/Deploy.asmx", "a2.zip");
			}
			// The asking DeployURL is left out of the result, and an unknown archive gives null.
			Assert.Contains(Host.Target + "q2/Deploy.asmx", new RepoQuery().GetSubscribers("a2.zip", Host.Target + "q1/Deploy.asmx"));
			Assert.DoesNotContain(Host.Target + "q1/Deploy.asmx", new RepoQuery().GetSubscribers("a2.zip", Host.Target + "q1/Deploy.asmx"));
			Assert.Null(new RepoQuery().GetSubscribers("none.zip", Host.Target + "q1/Deploy.asmx"));
		}
	}
}
