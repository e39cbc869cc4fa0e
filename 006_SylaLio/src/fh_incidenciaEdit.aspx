<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_incidenciaEdit" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajax" %>
<%@ Register Assembly="TMSWebControls" Namespace="TMSWebControls" TagPrefix="tms" %>
<html>
<head runat="server"><title>Reprogramar ticket</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server" />
<asp:Label ID="lbTitulo" runat="server" Text="Reprogramar entrega" /><br />
<asp:Label ID="lbIncidencia" runat="server" Text="Ticket" />
<asp:Label ID="lbId" runat="server" Text="Id" />
<asp:TextBox ID="TXT_Id" runat="server" OnTextChanged="TXT_Id_TextChanged" />
<asp:ImageButton ID="btnBuscaCte" runat="server" ImageUrl="images/blank.gif" Visible="false" />
<asp:ImageButton ID="imgEditar" runat="server" ImageUrl="images/blank.gif" Visible="false" /><br />
<asp:Label ID="lbFecha_Ant" runat="server" Text="Fecha anterior" />
<asp:TextBox ID="TXT_FechaAnt" runat="server" />
<asp:Label ID="lbFecha_Anterior" runat="server" /><br />
<asp:Label ID="lbFecha_Nueva" runat="server" Text="Fecha nueva" />
<asp:TextBox ID="da_FechaEntrega" runat="server" />
<ajax:CalendarExtender ID="da_FechaEntregaCalendarExtender1" runat="server" TargetControlID="da_FechaEntrega" />
<asp:Label ID="lbHora_Nueva" runat="server" Text="Hora" />
<tms:AdvTimeEdit ID="Ed_TimeEntrega" runat="server" /><br />
<asp:Label ID="lbMotivo" runat="server" Text="Motivo" />
<asp:TextBox ID="TXT_Motivo" runat="server" TextMode="MultiLine" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresar_Click" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
