<%@ Page Language="C#" AutoEventWireup="true" Inherits="Repository.audit" %>
<html>
<head><title>Repository audit</title></head>
<body>
<form id="Form1" runat="server">
	<asp:HyperLink id="logo" runat="server" NavigateUrl="download.aspx" Text="Repository" />
	<h2><asp:Label id="AuditLab" runat="server" Text="Log" /></h2>
	<p>
		<input type="submit" id="BtnRefresh" runat="server" value="Refresh" onserverclick="refresh" />
		<input type="submit" id="BtnClear" runat="server" value="Clear" onserverclick="clear" />
	</p>
	<p><asp:Label id="LabStatus" runat="server" /></p>
	<table id="log">
		<tr><th>Date</th><th>Host</th><th>User</th><th>Action</th></tr>
<% include(); %>
	</table>
	<asp:HyperLink id="Support" runat="server" Text="Support" />
</form>
</body>
</html>
