<%@ Page Language="C#" %>
<html>
<head><title>SylaLio</title></head>
<frameset cols="240,*">
<frame name="menu" src="fh_MenuPrincipal.aspx?<%= HttpUtility.HtmlAttributeEncode(Request.QueryString.ToString() + (Request.QueryString["Pagina"] == null ? "&Pagina=" : "")) %>" />
<frame name="derecha" src="about:blank" />
</frameset>
</html>
