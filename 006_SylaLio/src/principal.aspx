<%@ Page Language="C#" AutoEventWireup="true" EnableEventValidation="false" Inherits="SylaLio.principal" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="act" %>
<%@ Register Assembly="TMSWebControls" Namespace="TMSWebControls" TagPrefix="tms" %>
<html>
<head runat="server"><title>Reportes</title></head>
<body>
<form id="form1" runat="server">
<act:ToolkitScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
<asp:Label ID="lbTitulo" runat="server" /> <asp:Label ID="lbFiltro" runat="server" Text="Filtro" /><br />
<asp:Label ID="lbAlmacen" runat="server" Text="Almacen" /> <asp:DropDownList ID="cmbAlmacen" runat="server" /><br />
<asp:Label ID="lbProducto" runat="server" Text="Producto" /> <asp:TextBox ID="Ed_Producto" runat="server" />
<asp:ImageButton ID="ImgbuscaProd" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar producto" OnClick="ImgbuscaProd_Click" />
<asp:ImageButton ID="imgCatProductos" runat="server" ImageUrl="images/blank.gif" AlternateText="Productos" OnClick="imgCatProductos_Click" />
<asp:DropDownList ID="cmbProducto" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbProducto_SelectedIndexChanged" /><br />
<asp:Label ID="lbDescripcion" runat="server" Text="Descripcion" /> <asp:TextBox ID="Te_Descripcion" runat="server" /><br />
<asp:Label ID="lbReferencia" runat="server" Text="Referencia" /> <asp:TextBox ID="te_Referencia" runat="server" /><br />
<asp:Label ID="lbTipoServicio" runat="server" Text="Tipo de servicio" /> <asp:DropDownList ID="cmbTipoServicio" runat="server" /><br />
<asp:Label ID="lbFechaInicio" runat="server" Text="Fecha inicio" /> <asp:TextBox ID="da_Ini" runat="server" />
<act:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="da_Ini" />
<asp:Label ID="lbFechaTerm" runat="server" Text="Fecha termino" /> <asp:TextBox ID="da_Fin" runat="server" />
<act:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="da_Fin" /><br />
<asp:Label ID="lbTicket" runat="server" Text="Ticket" /> <asp:TextBox ID="Ed_Ticket" runat="server" /><br />
<asp:Label ID="lbModelo" runat="server" Text="Modelo" /> <asp:DropDownList ID="cbTalla" runat="server" OnSelectedIndexChanged="cbTalla_SelectedIndexChanged" />
<asp:Label ID="lbTipoOrden" runat="server" Text="Tipo de orden" /> <asp:DropDownList ID="cbTipoOrden" runat="server" />
<asp:Label ID="lbTipoEnvio" runat="server" Text="Tipo de envio" />
<asp:DropDownList ID="cb_TipoEnvio" runat="server"><asp:ListItem Value="2">TODOS</asp:ListItem><asp:ListItem Value="0">LOCAL</asp:ListItem><asp:ListItem Value="1">FORANEO</asp:ListItem></asp:DropDownList><br />
<asp:Label ID="lbIngeniero" runat="server" Text="Ingeniero" /> <asp:DropDownList ID="cmbIngeniero" runat="server" />
<asp:Label ID="lblEstatus" runat="server" Text="Estatus" /> <asp:DropDownList ID="ddlstatus" runat="server" />
<asp:Label ID="lblTipo" runat="server" Text="Tipo" /> <asp:DropDownList ID="ddlTipo" runat="server" /><br />
<asp:Label ID="LblStatus" runat="server" Text="Estatus" />
<asp:RadioButton ID="RbAfectados" runat="server" GroupName="afecta" Text="Afectados" />
<asp:RadioButton ID="RbSinAfectar" runat="server" GroupName="afecta" Text="Sin afectar" />
<asp:RadioButton ID="RbPantalon" runat="server" GroupName="afecta" Text="Pantalon" />
<asp:DropDownList ID="cmbEstatus" runat="server" /><br />
<asp:Label ID="lblMostrarAntiguedad" runat="server" Text="Mostrar antiguedad" /> <asp:CheckBox ID="chkMostrarAntiguedad" runat="server" /><br />
<asp:ImageButton ID="imgReporte" runat="server" ImageUrl="images/blank.gif" AlternateText="Reporte" />
<asp:Button ID="btnGeneraKardex" runat="server" OnClick="btnGeneraKardex_Click" />
<asp:Label ID="Lb_Msg" runat="server" />
</ContentTemplate></asp:UpdatePanel>
<asp:UpdateProgress ID="UpdateProg1" runat="server" AssociatedUpdatePanelID="UpdatePanel1"><ProgressTemplate>...</ProgressTemplate></asp:UpdateProgress>
<asp:Panel ID="panel2" runat="server" />
<act:ModalPopupExtender ID="ModalProgress" runat="server" TargetControlID="panel2" PopupControlID="panel2" />
<asp:Label ID="lbEntidad" runat="server" Visible="false" /> <asp:Label ID="lbDocufy" runat="server" Visible="false" />
<asp:Label ID="lbBase" runat="server" Visible="false" /> <asp:Label ID="lbServidor" runat="server" Visible="false" />
<asp:Panel ID="panel3" runat="server" Visible="false">
<asp:Button ID="btEntSal" runat="server" Text="E/S" /> <asp:Button ID="btConsumo" runat="server" Text="Consumo" />
<asp:Button ID="btAntiguedad" runat="server" Text="Antiguedad" /> <asp:Button ID="btEntVsSal" runat="server" Text="E vs S" />
<asp:Button ID="Bt_InvModelo" runat="server" Text="Modelo" OnClick="Bt_InvTalla_Click" /> <asp:Button ID="btnDoctos" runat="server" Text="Documentos" OnClick="btnDoctos_Click" />
<asp:Button ID="btnOSalida" runat="server" Text="Salidas" OnClick="btnOSalida_Click" /> <asp:Button ID="btnOEntrada" runat="server" Text="Entradas" OnClick="btnOEntrada_Click" />
<asp:Button ID="btServicios" runat="server" Text="Servicios" OnClick="btServicios_Click" /> <asp:Button ID="btnServCon" runat="server" Text="Concentrado" OnClick="btnServCon_Click" />
<asp:Button ID="btnServRes" runat="server" Text="Resumen" OnClick="btnServRes_Click" /> <asp:Button ID="btInventario" runat="server" Text="Inventario" />
<asp:Button ID="btKardex" runat="server" Text="Kardex" /> <asp:Button ID="button1" runat="server" /> <asp:DropDownList ID="dropDownList1" runat="server" />
<tms:DatePicker ID="datePicker2" runat="server" />
</asp:Panel>
<asp:Panel ID="panel4" runat="server" /><asp:Panel ID="panel6" runat="server" /><asp:Panel ID="panel7" runat="server" /><asp:Panel ID="panel8" runat="server" />
</form>
</body>
</html>
