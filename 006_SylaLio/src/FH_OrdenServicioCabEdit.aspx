<%@ Page Language="C#" AutoEventWireup="false" Inherits="SylaLio.FH_OrdenServicioCabEdit" %>
<%@ Register Assembly="Westwind.Web.Controls" Namespace="Westwind.Web.Controls" TagPrefix="ww" %>
<%@ Register Assembly="TMSWebControls" Namespace="TMSWebControls" TagPrefix="tms" %>
<html>
<head><title>Orden de servicio</title></head>
<body>
<form id="frmOrdenservicioCabEdit" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Orden de servicio" /><br />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" />
<asp:ImageButton ID="imageButton1" runat="server" ImageUrl="images/blank.gif" Visible="false" /><br />
<asp:Label ID="lbServicio" runat="server" Text="Servicio" /> <asp:DropDownList ID="cmbProcedimiento" runat="server" />
<asp:Label ID="lbTicket" runat="server" Text="Ticket" /> <asp:TextBox ID="textBox1" runat="server" ReadOnly="true" />
<asp:TextBox ID="Ed_Orden" runat="server" ReadOnly="true" /> <asp:TextBox ID="Ed_Consecutivo" runat="server" ReadOnly="true" />
<asp:Label ID="lbFechaalta" runat="server" Text="Alta" /> <asp:TextBox ID="Ed_FechaAlta" runat="server" ReadOnly="true" /><br />
<asp:Label ID="lbTipo" runat="server" Text="Tipo" />
<asp:Label ID="lbServicioJobPedido" runat="server" Text="Identificador" /> <asp:TextBox ID="Ed_Identificador" runat="server" />
<asp:ImageButton ID="imgGeneraServicio" runat="server" ImageUrl="images/blank.gif" Visible="false" />
<asp:DropDownList ID="cmbIncidencia" runat="server" Visible="false" />
<asp:TextBox ID="Ed_Referencia" runat="server" Visible="false" />
<asp:Label ID="lbEstatus" runat="server" Text="Estatus" /> <asp:DropDownList ID="cmbEstatus" runat="server" />
<asp:Label ID="lblStatusOriginal" runat="server" Visible="false" />
<asp:Label ID="lbPrioridad" runat="server" Text="Prioridad" /> <asp:DropDownList ID="cmbPrioridad" runat="server" /><br />
<asp:Label ID="LbResponsable" runat="server" Text="Responsable" /> <asp:DropDownList ID="cmbResponsable" runat="server" />
<asp:Label ID="LbSolicitante" runat="server" Text="Solicitante" /> <asp:TextBox ID="Ed_Solicitante" runat="server" />
<asp:Label ID="LbDepartamento" runat="server" Text="Departamento" /> <asp:TextBox ID="Ed_Deapartamento" runat="server" /><br />
<asp:Label ID="LbFechaSolicitaEntrega" runat="server" Text="Entrega solicitada" /> <ww:jQueryDatePicker ID="da_FechaEntragaSolicita" runat="server" />
<tms:AdvTimeEdit ID="Ed_TimeEntregaSolicita" runat="server" />
<asp:Label ID="lbFecha" runat="server" Text="Compromiso" /> <ww:jQueryDatePicker ID="da_FechaEntrega" runat="server" />
<tms:AdvTimeEdit ID="Ed_TimeEntrega" runat="server" /><br />
<asp:DropDownList ID="cmbCliente" runat="server" Visible="false" /> <asp:TextBox ID="Ed_Cliente" runat="server" Visible="false" />
<asp:TextBox ID="Ed_ClienteValue" runat="server" Visible="false" /> <asp:DropDownList ID="cmbLugarEntrega" runat="server" Visible="false" />
<asp:DropDownList ID="cmbClienteTipo" runat="server" Visible="false" /> <asp:DropDownList ID="cmbClienteCondicionesVenta" runat="server" Visible="false" />
<asp:DropDownList ID="cmbAlmacen" runat="server" Visible="false" /> <asp:DropDownList ID="cmbIngeniero" runat="server" Visible="false" />
<asp:DropDownList ID="cmbImgeniero" runat="server" Visible="false" />
<asp:TextBox ID="Ed_Calle" runat="server" Visible="false" /> <asp:TextBox ID="Ed_Colonia" runat="server" Visible="false" />
<asp:TextBox ID="Ed_Cp" runat="server" Visible="false" /> <asp:TextBox ID="Ed_Estado" runat="server" Visible="false" />
<asp:TextBox ID="Ed_Zona" runat="server" Visible="false" />
<asp:TextBox ID="Ed_Subotal" runat="server" Visible="false" /> <asp:TextBox ID="Ed_IVA" runat="server" Visible="false" />
<asp:TextBox ID="Ed_CargoAdicional" runat="server" Visible="false" /> <asp:TextBox ID="Ed_Total" runat="server" Visible="false" />
<asp:Label ID="lbObsMetrica" runat="server" Text="Requerimiento" /> <asp:TextBox ID="Ed_Obs" runat="server" TextMode="MultiLine" /><br />
<asp:Label ID="LbRequerimiento" runat="server" Text="Encuesta" /> <asp:Label ID="LbEncuesta" runat="server" />
<asp:Label ID="LbTiempoServicio" runat="server" Text="Tiempo de servicio" /> <asp:CheckBoxList ID="CheckBoxList1" runat="server" RepeatDirection="Horizontal"><asp:ListItem>1</asp:ListItem><asp:ListItem>2</asp:ListItem><asp:ListItem>3</asp:ListItem></asp:CheckBoxList>
<asp:Label ID="LbCumplimiento" runat="server" Text="Cumplimiento" /> <asp:CheckBoxList ID="ChCumplimiento" runat="server" RepeatDirection="Horizontal"><asp:ListItem>1</asp:ListItem><asp:ListItem>2</asp:ListItem><asp:ListItem>3</asp:ListItem></asp:CheckBoxList>
<asp:Label ID="LbTrato" runat="server" Text="Trato" /> <asp:CheckBoxList ID="ChTrato" runat="server" RepeatDirection="Horizontal"><asp:ListItem>1</asp:ListItem><asp:ListItem>2</asp:ListItem><asp:ListItem>3</asp:ListItem></asp:CheckBoxList>
<asp:Label ID="LbTiempoRespuesta" runat="server" Text="Tiempo de respuesta" /> <asp:CheckBoxList ID="ChTiemporespuesta" runat="server" RepeatDirection="Horizontal"><asp:ListItem>1</asp:ListItem><asp:ListItem>2</asp:ListItem><asp:ListItem>3</asp:ListItem></asp:CheckBoxList>
<asp:Label ID="LbConocimiento" runat="server" Text="Conocimiento" /> <asp:CheckBoxList ID="Ch_Conocimiento" runat="server" RepeatDirection="Horizontal"><asp:ListItem>1</asp:ListItem><asp:ListItem>2</asp:ListItem><asp:ListItem>3</asp:ListItem></asp:CheckBoxList>
<asp:Label ID="LbGeneral" runat="server" Text="General" /> <asp:CheckBoxList ID="ChGeneral" runat="server" RepeatDirection="Horizontal"><asp:ListItem>1</asp:ListItem><asp:ListItem>2</asp:ListItem><asp:ListItem>3</asp:ListItem></asp:CheckBoxList>
<asp:Label ID="lbObservaciones" runat="server" Text="Observaciones" /> <asp:TextBox ID="Ed_ObsMetrica" runat="server" TextMode="MultiLine" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
