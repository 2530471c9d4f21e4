/*
 * Client for a remote SOAP service in the "PageBox" namespace that installs and removes archives,
 * each operation offered as a blocking call and as a Begin/End pair. Deployer builds one per
 * target URL, calls Discover first, then calls add or delete and compares the returned string with
 * "<archive> installed" or "<archive> uninstalled".
 */
using	System.Diagnostics;
using	System.Web.Services;
using	System.Xml.Serialization;
using	System.Web.Services.Protocols;
using	System;
using	System.ComponentModel;

/// <summary>
/// Names the SOAP binding this client speaks; the per-method attributes below put their request and
/// response elements in the same "PageBox" namespace.
/// </summary>
[System.Web.Services.WebServiceBindingAttribute(Name="DeploySoap", Namespace="PageBox")]
public class Deploy : System.Web.Services.Protocols.SoapHttpClientProtocol {
    
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	public Deploy(string url) {
		this.Url = url;
	}
    
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Web.Services.Protocols.SoapDocumentMethodAttribute("PageBox/add", RequestNamespace="PageBox", ResponseNamespace="PageBox", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
	public string add(string arch, string downloadURL, string owner, int size, System.DateTime date, string docURL, string user) {
		// Invoke finds the SOAP settings from the attribute on the method named "add", so this
		// name must match it, and the array order must match the parameter order.
		object[] results = this.Invoke("add", new object[] {
                                                    arch,
                                                    downloadURL,
                                                    owner,
                                                    size,
                                                    date,
                                                    docURL,
                                                    user});
		// The wrapped response carries a single return value, which is the status text the service
		// sends back.
		return ((string)(results[0]));
	}
    
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	public System.IAsyncResult Beginadd(string arch, string downloadURL, string owner, int size, System.DateTime date, string docURL, string user, System.AsyncCallback callback, object asyncState) {
		// Starts the same request without blocking; the caller must later pass the returned
		// IAsyncResult to Endadd to get the status or any exception.
		return this.BeginInvoke("add", new object[] {
                                            arch,
                                            downloadURL,
                                            owner,
                                            size,
                                            date,
                                            docURL,
                                            user}, callback, asyncState);
	}
    
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	public string Endadd(System.IAsyncResult asyncResult) {
		// Waits for the request started by Beginadd if it is still running, and rethrows any
		// failure from it.
		object[] results = this.EndInvoke(asyncResult);
		return ((string)(results[0]));
	}
    
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Web.Services.Protocols.SoapDocumentMethodAttribute("PageBox/delete", RequestNamespace="PageBox", ResponseNamespace="PageBox", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
	public string delete(string arch, string downloadURL, string owner, string user) {
		// Same pattern as add, with four arguments in this exact order.
		object[] results = this.Invoke("delete", new object[] {
                                                       arch,
                                                       downloadURL,
                                                       owner,
                                                       user});
		return ((string)(results[0]));
	}
    
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	public System.IAsyncResult Begindelete(string arch, string downloadURL, string owner, string user, System.AsyncCallback callback, object asyncState) {
		return this.BeginInvoke("delete", new object[] {
                                               arch,
                                               downloadURL,
                                               owner,
                                               user}, callback, asyncState);
	}
    
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	public string Enddelete(System.IAsyncResult asyncResult) {
		object[] results = this.EndInvoke(asyncResult);
		return ((string)(results[0]));
	}
} 
