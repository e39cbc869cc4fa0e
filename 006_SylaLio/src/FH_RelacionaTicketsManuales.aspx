<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_RelacionaTicketsManuales" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajax" %>
<html>
<head runat="server"><title>Tickets manuales</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server" />
<asp:Label ID="lbTitulo" runat="server" Text="Relacion de tickets manuales con RMA" /><br />
<asp:Label ID="Label3" runat="server" Text="RMA" />
<asp:TextBox ID="txtRMABusqueda" runat="server" />
<asp:Label ID="lblFechaInicial" runat="server" Text="Desde" />
<asp:TextBox ID="txtFechaIncial" runat="server" />
<ajax:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFechaIncial" />
<asp:Label ID="Label4" runat="server" Text="Hasta" />
<asp:TextBox ID="txtFechaFinal" runat="server" />
<ajax:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtFechaFinal" />
<asp:DropDownList ID="ddlEstatusRelacion" runat="server" />
<asp:DropDownList ID="ddlMotivoRegistroManual" runat="server" />
<asp:ImageButton ID="imgBuscar" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" OnClick="imgBuscar_Click" /><br />
<asp:Label ID="Label2" runat="server" Text="Tickets manuales" />
<asp:DataGrid ID="grdTicketsManuales" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"
  OnItemCommand="grdTicketsManuales_ItemCommand" OnPageIndexChanged="grdTicketsManuales_PageIndexChanged">
<Columns>
<asp:TemplateColumn><ItemTemplate><asp:TextBox ID="txtRMA" runat="server" /><asp:Button ID="btnSel" runat="server" CommandName="Select" Text="Sel." /></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="Inc_Identificador" />
<asp:TemplateColumn><ItemTemplate><%# Eval_NumeroOrdenRelacionada() %></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="Id_Incidencia" />
<asp:BoundColumn DataField="Almacen" />
<asp:BoundColumn DataField="Ert_Nombre" />
<asp:BoundColumn DataField="MotivoRegistroManual" />
</Columns>
</asp:DataGrid>
<asp:Label ID="Label1" runat="server" Text="RMA sin stock" />
<asp:DataGrid ID="grdRMAs" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"
  OnItemCommand="grdRMAs_ItemCommand" OnPageIndexChanged="grdRMAs_PageIndexChanged">
<Columns>
<asp:TemplateColumn><ItemTemplate><asp:Button ID="btnSel" runat="server" CommandName="Select" Text="Sel." /></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="C3B11_SOHOrderNumber" />
<asp:BoundColumn DataField="C3B11_SOHOrderDate" />
<asp:BoundColumn DataField="almacen" />
</Columns>
</asp:DataGrid>
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Relacionar" OnClick="imgGuarda_Click" />
<asp:ImageButton ID="imgNoProcedeRelacion" runat="server" ImageUrl="images/blank.gif" AlternateText="No procede" OnClick="imgNoProcedeRelacion_Click" />
<asp:ImageButton ID="imgEnviaNoStock" runat="server" ImageUrl="images/blank.gif" AlternateText="No stock" OnClick="imgEnviaNoStock_Click" />
<asp:ImageButton ID="ImgBtnMensaje" runat="server" ImageUrl="images/blank.gif" />
<asp:Panel ID="PnlMensaje" runat="server">
<asp:ImageButton ID="ImgBtnCerrar" runat="server" ImageUrl="images/blank.gif" AlternateText="Cerrar" />
<asp:Label ID="LblMensaje" runat="server" />
<asp:ImageButton ID="ImgBtnAceptar" runat="server" ImageUrl="images/blank.gif" AlternateText="Aceptar" />
</asp:Panel>
<ajax:ModalPopupExtender ID="Message" runat="server" TargetControlID="ImgBtnMensaje" PopupControlID="PnlMensaje" />
</form>
</body>
</html>
