<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_LlegadaSitio" %>
<%@ Register Assembly="Westwind.Web.Controls" Namespace="Westwind.Web.Controls" TagPrefix="ww" %>
<%@ Register Assembly="TMSWebControls" Namespace="TMSWebControls" TagPrefix="tms" %>
<html>
<head id="Head1" runat="server"><title>Llegada a sitio</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Llegada a sitio" /><br />
<asp:Label ID="lbIncidencia" runat="server" Text="Ticket" />
<asp:Label ID="lbId" runat="server" Text="Id" />
<asp:TextBox ID="TXT_Id" runat="server" ReadOnly="true" />
<asp:Label ID="Label1" runat="server" Text="Orden" />
<asp:TextBox ID="txtOrden" runat="server" ReadOnly="true" /><br />
<asp:Label ID="Label2" runat="server" Text="Fecha de llegada" />
<ww:jQueryDatePicker ID="dtFechaLlegadaSitio" runat="server" />
<asp:Label ID="lbMotivo" runat="server" Text="Hora" />
<tms:AdvTimeEdit ID="Ed_HorallegadaSitio" runat="server" />
<asp:Label ID="lbFecha_Anterior" runat="server" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresar_Click" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
