<%@ Page Language="C#" AutoEventWireup="true" Inherits="Repository.download" %>
<html>
<head><title>Repository downloads</title></head>
<body>
	<asp:HyperLink id="logo" runat="server" NavigateUrl="download.aspx" Text="Repository" />
	<h2><asp:Label id="LoginLab" runat="server" Text="Archives" /></h2>
	<asp:DataGrid id="archiveDB" runat="server" AutoGenerateColumns="false">
		<Columns>
			<asp:HyperLinkColumn HeaderText="Archive" DataTextField="Archive" DataNavigateUrlField="Archive" DataNavigateUrlFormatString="../download/{0}" />
			<asp:BoundColumn HeaderText="Date" DataField="Date" />
			<asp:BoundColumn HeaderText="Owner" DataField="Owner" />
			<asp:HyperLinkColumn HeaderText="Documentation" DataTextField="Documentation" DataNavigateUrlField="Documentation" />
			<asp:BoundColumn HeaderText="Size" DataField="Size" />
		</Columns>
	</asp:DataGrid>
	<asp:HyperLink id="Support" runat="server" Text="Support" />
</body>
</html>
