<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_Opcion" %>
<html>
<head runat="server"><title>Opción</title></head>
<body>
<form id="Form1" runat="server">
<asp:Image ID="Image1" runat="server" ImageUrl="images/blank.gif" />
<asp:ImageButton ID="ImageButton1" runat="server" ImageUrl="images/blank.gif" />
</form>
</body>
</html>
