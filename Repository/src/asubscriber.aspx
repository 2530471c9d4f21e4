<%@ Page Language="C#" AutoEventWireup="true" Inherits="Repository.asubscriber" %>
<html>
<head><title>Repository subscribers</title></head>
<body>
<form id="Form1" runat="server">
	<asp:HyperLink id="logo" runat="server" NavigateUrl="download.aspx" Text="Repository" />
	<h2><asp:Label id="SubscriberLab" runat="server" Text="Archive subscribers" /></h2>
	<p>Subscriber URL <asp:TextBox id="URLTB" runat="server" Columns="60" /></p>
	<p>
		<asp:Button id="BtnSub" runat="server" Text="Subscribe" OnClick="Form1_subscribe" />
		<asp:Button id="BtnUnsub" runat="server" Text="Unsubscribe" OnClick="Form1_unsubscribe" />
		<asp:Button id="BtnForce" runat="server" Text="Force" OnClick="Form1_force" />
		<asp:Button id="BtnRefresh" runat="server" Text="Refresh" OnClick="Form1_refresh" />
	</p>
	<p><asp:Label id="LabStatus" runat="server" /></p>
	<asp:DataGrid id="subscriberDB" runat="server" AutoGenerateColumns="false" DataKeyField="URL">
		<Columns>
			<asp:HyperLinkColumn HeaderText="Subscriber" DataTextField="URL" DataNavigateUrlField="URL" DataNavigateUrlFormatString="aselect.aspx?subscriber={0}" />
			<asp:BoundColumn HeaderText="Archives" DataField="Archives" />
			<asp:ButtonColumn ButtonType="PushButton" Text="Unsubscribe" CommandName="unsubscribe" />
			<asp:ButtonColumn ButtonType="PushButton" Text="Force" CommandName="force" />
		</Columns>
	</asp:DataGrid>
	<asp:HyperLink id="Support" runat="server" Text="Support" />
</form>
</body>
</html>
