/*
 * SOAP client for a repository's Cleanup operation, bound to the address given at construction.
 * Cleanup sends the user and password in a document/literal wrapped request and returns the single
 * string in the reply. BeginCleanup and EndCleanup make the same call asynchronously, and
 * EndCleanup must receive the IAsyncResult that BeginCleanup returned.
 */
using System.Diagnostics;
using System.Web.Services;
using System.ComponentModel;
using System.Web.Services.Protocols;
using System;

namespace RepoCleanup
{
	[System.Web.Services.WebServiceBindingAttribute(Name="RetrySoap", Namespace="Repository")]
	public class Retry : System.Web.Services.Protocols.SoapHttpClientProtocol {
		
		[System.Diagnostics.DebuggerStepThroughAttribute()]
		public Retry(string url) {
			this.Url = url;
		}
		
		[System.Diagnostics.DebuggerStepThroughAttribute()]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("Repository/Cleanup", RequestNamespace="Repository", ResponseNamespace="Repository", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public string Cleanup(string user, string password) {
			// Invoke uses this method's name and attribute to build the message; the first element
			// of the reply is the string result.
			object[] results = this.Invoke("Cleanup", new object[] {
																						user,
																						password});
			return ((string)(results[0]));
		}
		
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
}
