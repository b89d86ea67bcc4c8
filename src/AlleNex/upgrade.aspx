<%@ Page Language="C#" Inherits="AlleNex.Upgrade" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>系统升级</title>
<script type="text/javascript">
// Shows that the upgrade runs; the button still posts the form.
function doupgrade(btn) {
	btn.value = "正在升级，请稍候...";
}
</script>
</head>
<body>
<form runat="server">
<table id="readme" runat="server">
	<tr><td>
		本程序升级数据库结构和系统设置，升级前请先备份数据库。
		<p>每日上传文件大小（KB）：<asp:TextBox id="uploadPerday" runat="server" Text="0" /></p>
		<p><asp:CheckBox id="velvozoStyle" runat="server" Text="所有栏目使用新风格" /></p>
		<p><asp:Button id="submit" runat="server" Text="开始升级" OnClick="Submit_OnClick" /></p>
	</td></tr>
</table>
<table id="over" runat="server">
	<tr><td>升级完成，请删除本文件。<asp:Literal id="msg" runat="server" /></td></tr>
</table>
<table id="upgraded" runat="server">
	<tr><td>数据库已经升级过，不需要再升级。</td></tr>
</table>
</form>
</body>
</html>
