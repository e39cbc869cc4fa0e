<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_Fac_CatTarifaServiciosCabEdit" %>
<html>
<head runat="server"><title>Tarifa servicios</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" /> <asp:Label ID="lbTasas" runat="server" Text="Tasa" /><br />
<asp:Label ID="LbID" runat="server" Text="ID" /> <asp:TextBox ID="TxtID" runat="server" /><br />
<asp:Label ID="lbCiudad" runat="server" Text="Ciudad" /> <asp:DropDownList ID="Cbo_Ciudad" runat="server" /><br />
<asp:Label ID="lbPesoMinimo" runat="server" Text="Peso minimo" /> <asp:TextBox ID="TXT_PesoMinimo" runat="server" /><br />
<asp:Label ID="lbTarifaMinima" runat="server" Text="Tarifa minima" /> <asp:TextBox ID="TXT_TarifaMinima" runat="server" /><br />
<asp:Label ID="lbPreioKilo" runat="server" Text="Precio kilo" /> <asp:TextBox ID="TXT_PreioKilo" runat="server" /><br />
<asp:Label ID="LbEstatus" runat="server" Text="Estatus" />
<asp:DropDownList ID="DdlEstatus" runat="server"><asp:ListItem Value="1">ACTIVO</asp:ListItem><asp:ListItem Value="2">INACTIVO</asp:ListItem></asp:DropDownList><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresar_Click" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
