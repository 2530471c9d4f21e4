using System;
using System.Net;
using System.Web;
using System.Web.Services.Protocols;
using System.IO;

namespace Repository {

	/// static class to handle deployments
	public class Deployer {
		protected static string deploy(string user, string host, string pu, string a, string o, string dou, string du)
		{
			if (! File.Exists(Global.archRep.downloadPath + a))
				return a+" doesn't exist";
			DateTime dt = File.GetLastWriteTime(Global.archRep.downloadPath + a);
			FileStream fs = File.Open(Global.archRep.downloadPath + a, FileMode.Open, FileAccess.Read);
			int size = (int)fs.Length;
			fs.Close();
			string appendHttp = pu;
			if (pu.IndexOf("://") == -1)
				appendHttp = "http://"+pu;
			Deploy deployProx = new Deploy(appendHttp);
			try
			{
				deployProx.Discover();
			}
			catch(Exception) // WebException, HttpException
			{
				Log.write(user, host, "deploy("+pu+", "+a+", "+o+") returned pending deploy");
				return a+" pending deploy"; // sporadic failure, or pb is down (or index.html deleted...)
			}
			try
			{
				string r = deployProx.add(a, du, o, size, dt, dou, user);
				Log.write(user, host, "deploy("+pu+", "+a+", "+o+") returned "+r);
				if (r.Equals(a+" installed")) return r;
				return null;
			}
			catch (WebException) // WebException, HttpException, SoapException
			{
				Log.write(user, host, "deploy("+pu+", "+a+", "+o+") returned pending deploy");
				return a+" pending deploy"; // sporadic failure, or pb is down (or index.html deleted...)
			}
			catch (System.Web.HttpException) // WebException, HttpException, SoapException
			{
				Log.write(user, host, "deploy("+pu+", "+a+", "+o+") returned pending deploy");
				return a+" pending deploy"; // sporadic failure, or pb is down (or index.html deleted...)
			}
			catch(SoapException) // WebException, HttpException, SoapException
			{
				Log.write(user, host, "deploy("+pu+", "+a+", "+o+") returned pending deploy");
				return a+" pending deploy"; // sporadic failure, or pb is down (or index.html deleted...)
			}
		}
		
		protected static bool undeploy(string user, string host, string pu, string a, string o, string du)
		{
			string appendHttp = pu;
			if (pu.IndexOf("://") == -1)
				appendHttp = "http://"+pu;
			Deploy deployProx = new Deploy(appendHttp);
			try
			{
				deployProx.Discover();
			}
			catch(Exception) // WebException, HttpException
			{
				Log.write(user, host, "undeploy("+pu+", "+a+", "+o+") returned pending undeploy");
				return false; // sporadic failure, or pb is down (or index.html deleted...)
			}
			string r = "";
			try
			{
				r = deployProx.delete(a, du, o, user);
			}
			catch(WebException) // WebException, HttpException, SoapException
			{
				Log.write(user, host, "undeploy("+pu+", "+a+", "+o+") returned pending undeploy");
				return false; // sporadic failure, or pb is down (or index.html deleted...)
			}
			catch(System.Web.HttpException) // WebException, HttpException, SoapException
			{
				Log.write(user, host, "undeploy("+pu+", "+a+", "+o+") returned pending undeploy");
				return false; // sporadic failure, or pb is down (or index.html deleted...)
			}
			catch(SoapException) // WebException, HttpException, SoapException
			{
				Log.write(user, host, "undeploy("+pu+", "+a+", "+o+") returned pending undeploy");
				return false; // sporadic failure, or pb is down (or index.html deleted...)
			}
			Log.write(user, host, "undeploy("+pu+", "+a+", "+o+") returned "+r);
			if (r.Equals(a+" uninstalled"))
				return true;
			else
				return false;
		}
	}
}
