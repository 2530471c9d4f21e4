<%@ WebService Language="C#" Class="Deploy" %>
// Stand-in for the deployment target, the other program that receives archives and can't be had here:
// its Deploy SOAP service, as Repository/src/Deploy.asmx.cs calls it. add downloads the archive
// into installed/ beside this file, delete removes it from there.
using System;
using System.IO;
using System.Net;
using System.Web.Services;

[WebService(Namespace="PageBox")]
public class Deploy : WebService
{
	private string file(string arch)
	{
		string folder = Server.MapPath("installed");
		Directory.CreateDirectory(folder);
		return Path.Combine(folder, Path.GetFileName(arch));
	}

	[WebMethod]
	public string add(string arch, string downloadURL, string owner, int size, DateTime date, string docURL, string user)
	{
		new WebClient().DownloadFile(downloadURL, file(arch));
		return arch+" installed";
	}

	[WebMethod]
	public string delete(string arch, string downloadURL, string owner, string user)
	{
		File.Delete(file(arch));
		return arch+" uninstalled";
	}
}
