<%@ Page Language="C#" Inherits="calsalor.Upgrade" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>数据库升级</title>
</head>
<body>
<form runat="server">
<p>为新闻表添加字段IsSlide，并添加幻灯片表和图片列表表。升级前请先备份数据库。</p>
<p><asp:Button id="submit" runat="server" Text="开始升级" OnClick="Submit_OnClick" /></p>
<p><asp:Literal id="litMsg" runat="server" /></p>
</form>
</body>
</html>
