<%@ Page Language="C#" Inherits="VELVOZO.Upgrade" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>从5.0升级到5.1</title>
</head>
<body>
<form runat="server">
<asp:PlaceHolder id="readme" runat="server">
	<p>本程序把5.0版的站点升级到5.1版，升级期间站点暂停。升级前请先备份数据库和站点文件。</p>
	<p>原栏目中贴子转入的分类名称：<asp:TextBox id="pSort" runat="server" /></p>
	<p><asp:Button id="submit" runat="server" Text="开始升级" OnClick="Submit_OnClick" /></p>
</asp:PlaceHolder>
<asp:PlaceHolder id="over" runat="server">
	<p>升级完成，请删除本文件。</p>
</asp:PlaceHolder>
<asp:PlaceHolder id="upgraded" runat="server">
	<p>站点已经升级过，不需要再升级。</p>
</asp:PlaceHolder>
</form>
</body>
</html>
