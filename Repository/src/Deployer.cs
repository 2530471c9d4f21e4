using System;
using System.Net;
using System.Web;
using System.Web.Services.Protocols;
using System.IO;

namespace Repository {

	/// static class to handle deployments
	public class Deployer {
		protected static string deploy(string user, string host, string url, string archive, string owner, string docURL, string downloadURL)
		{
			if (! File.Exists(Global.archRep.downloadPath + archive))
				return archive+" doesn't exist";
			DateTime dt = File.GetLastWriteTime(Global.archRep.downloadPath + archive);
			FileStream fs = File.Open(Global.archRep.downloadPath + archive, FileMode.Open, FileAccess.Read);
			int size = (int)fs.Length;
			fs.Close();
			string appendHttp = url;
			if (url.IndexOf("://") == -1)
				appendHttp = "http://"+url;
			Deploy deployProx = new Deploy(appendHttp);
			try
			{
				deployProx.Discover();
			}
			catch(Exception) // WebException, HttpException
			{
				Log.write(user, host, "deploy("+url+", "+archive+", "+owner+") returned pending deploy");
				return archive+" pending deploy"; // sporadic failure, or pb is down (or index.html deleted...)
			}
			try
			{
				string r = deployProx.add(archive, downloadURL, owner, size, dt, docURL, user);
				Log.write(user, host, "deploy("+url+", "+archive+", "+owner+") returned "+r);
				if (r.Equals(archive+" installed")) return r;
				return null;
			}
			catch (WebException) // WebException, HttpException, SoapException
			{
				Log.write(user, host, "deploy("+url+", "+archive+", "+owner+") returned pending deploy");
				return archive+" pending deploy"; // sporadic failure, or pb is down (or index.html deleted...)
			}
			catch (System.Web.HttpException) // WebException, HttpException, SoapException
			{
				Log.write(user, host, "deploy("+url+", "+archive+", "+owner+") returned pending deploy");
				return archive+" pending deploy"; // sporadic failure, or pb is down (or index.html deleted...)
			}
			catch(SoapException) // WebException, HttpException, SoapException
			{
				Log.write(user, host, "deploy("+url+", "+archive+", "+owner+") returned pending deploy");
				return archive+" pending deploy"; // sporadic failure, or pb is down (or index.html deleted...)
			}
		}
		
		protected static bool undeploy(string user, string host, string url, string archive, string owner, string downloadURL)
		{
			string appendHttp = url;
			if (url.IndexOf("://") == -1)
				appendHttp = "http://"+url;
			Deploy deployProx = new Deploy(appendHttp);
			try
			{
				deployProx.Discover();
			}
			catch(Exception) // WebException, HttpException
			{
				Log.write(user, host, "undeploy("+url+", "+archive+", "+owner+") returned pending undeploy");
				return false; // sporadic failure, or pb is down (or index.html deleted...)
			}
			string r = "";
			try
			{
				r = deployProx.delete(archive, downloadURL, owner, user);
			}
			catch(WebException) // WebException, HttpException, SoapException
			{
				Log.write(user, host, "undeploy("+url+", "+archive+", "+owner+") returned pending undeploy");
				return false; // sporadic failure, or pb is down (or index.html deleted...)
			}
			catch(System.Web.HttpException) // WebException, HttpException, SoapException
			{
				Log.write(user, host, "undeploy("+url+", "+archive+", "+owner+") returned pending undeploy");
				return false; // sporadic failure, or pb is down (or index.html deleted...)
			}
			catch(SoapException) // WebException, HttpException, SoapException
			{
				Log.write(user, host, "undeploy("+url+", "+archive+", "+owner+") returned pending undeploy");
				return false; // sporadic failure, or pb is down (or index.html deleted...)
			}
			Log.write(user, host, "undeploy("+url+", "+archive+", "+owner+") returned "+r);
			if (r.Equals(archive+" uninstalled"))
				return true;
			else
				return false;
		}
	}
}
