<%@ Page Language="C#" AutoEventWireup="true" Inherits="Repository.login_form" %>
<html>
<head><title>Repository login</title></head>
<body>
<form id="Form1" runat="server">
	<asp:HyperLink id="logo" runat="server" NavigateUrl="download.aspx" Text="Repository" />
	<h2><asp:Label id="LoginLab" runat="server" Text="Login" /></h2>
	<p>User <asp:TextBox id="TxtUser" runat="server" /></p>
	<p>Password <asp:TextBox id="TxtPassword" runat="server" TextMode="Password" /></p>
	<p><asp:Button id="BtnLogin" runat="server" Text="Login" OnClick="form_login" /></p>
	<p><asp:Label id="LabStatus" runat="server" /></p>
	<asp:HyperLink id="Support" runat="server" Text="Support" />
</form>
</body>
</html>
