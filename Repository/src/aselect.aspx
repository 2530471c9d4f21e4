<%@ Page Language="C#" AutoEventWireup="true" Inherits="Repository.aselect" %>
<%@ Register TagPrefix="mg" Namespace="RepositoryMG" Assembly="Repository" %>
<html>
<head><title>Repository archive selection</title></head>
<body>
<form id="Form1" runat="server">
	<asp:HyperLink id="logo" runat="server" NavigateUrl="asubscriber.aspx" Text="Repository" />
	<h2><asp:Label id="SubscriberLab" runat="server" Text="Archives of" /> <asp:Label id="Subscriber" runat="server" /></h2>
	<p><asp:Button id="BtnRefresh" runat="server" Text="Refresh" OnClick="Form1_refresh" /></p>
	<p><asp:Label id="LabStatus" runat="server" /></p>
	<mg:MultiGrid id="archiveDB" runat="server" AutoGenerateColumns="false">
		<Columns>
			<asp:BoundColumn HeaderText="Archive" DataField="Archive" />
			<asp:BoundColumn HeaderText="Date" DataField="Date" />
			<asp:BoundColumn HeaderText="Owner" DataField="Owner" />
			<asp:BoundColumn HeaderText="Documentation" DataField="Documentation" />
			<asp:BoundColumn HeaderText="Size" DataField="Size" />
		</Columns>
	</mg:MultiGrid>
	<asp:Label id="Snapshot" runat="server" Visible="false" />
	<asp:HyperLink id="Support" runat="server" Text="Support" />
</form>
</body>
</html>
