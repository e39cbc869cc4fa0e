<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_GeneraOND" %>
<%@ Register Assembly="Westwind.Web.Controls" Namespace="Westwind.Web.Controls" TagPrefix="ww" %>
<%@ Register Assembly="TMSWebControls" Namespace="TMSWebControls" TagPrefix="tms" %>
<html>
<head id="Head1" runat="server"><title>Entrega no realizada (OND)</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Entrega no realizada (OND)" /><br />
<asp:Label ID="lbIncidencia" runat="server" Text="Ticket" />
<asp:Label ID="lbId" runat="server" Text="Id" />
<asp:TextBox ID="TXT_Id" runat="server" ReadOnly="true" />
<asp:Label ID="Label1" runat="server" Text="Orden" />
<asp:TextBox ID="txtOrden" runat="server" ReadOnly="true" /><br />
<asp:Label ID="lbContacto" runat="server" Text="Contacto" />
<asp:TextBox ID="ed_Contacto" runat="server" /><br />
<asp:Label ID="lbFechaEntrega" runat="server" Text="Fecha de entrega" />
<ww:jQueryDatePicker ID="dtFechaEntrega" runat="server" />
<asp:Label ID="lbHoraEntrega" runat="server" Text="Hora" />
<tms:AdvTimeEdit ID="Ed_HoraEntrega" runat="server" /><br />
<asp:Label ID="lbFecha_Anterior" runat="server" />
<asp:Label ID="lbFechaSolEntrega" runat="server" /><br />
<asp:Label ID="lbMotivo" runat="server" Text="Motivo" />
<asp:DropDownList ID="cboMotivoNoEntrega" runat="server" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresar_Click" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
