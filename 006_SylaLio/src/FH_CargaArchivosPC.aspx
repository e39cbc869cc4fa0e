<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_CargaArchivosPC" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajax" %>
<html>
<head runat="server"><title>Carga de pedidos y cajas</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Carga de pedidos y cajas" /><br />
Pedidos <asp:FileUpload ID="fuPedidos" runat="server" /><br />
Cajas <asp:FileUpload ID="fuCajas" runat="server" /><br />
<asp:DropDownList ID="cboTipoMovimiento" runat="server"><asp:ListItem Value="-1" Text="Sel." /><asp:ListItem Value="1" Text="Normal" /><asp:ListItem Value="2" Text="Reenvío" /></asp:DropDownList><br />
<asp:ImageButton ID="imgGuardar" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuardar_Click" />
<asp:Button ID="btnOculto" runat="server" Style="display:none" />
<asp:Panel ID="PnlDescarga" runat="server">
<asp:Panel ID="PnlLog" runat="server" Visible="false">
<asp:ImageButton ID="BtnLogPedidos" runat="server" ImageUrl="images/blank.gif" AlternateText="Bitácora de pedidos" OnClick="BtnLogPedidos_Click" />
<asp:ImageButton ID="BtnLogCajas" runat="server" ImageUrl="images/blank.gif" AlternateText="Bitácora de cajas" OnClick="BtnLogCajas_Click" />
</asp:Panel>
<asp:Panel ID="PnlGrid" runat="server" Visible="false">
<asp:Label ID="LblGrid" runat="server" />
<asp:DataGrid ID="Gr_Docuemntos" runat="server" />
</asp:Panel>
</asp:Panel>
<ajax:ModalPopupExtender ID="MPE_DescargaLog" runat="server" TargetControlID="btnOculto" PopupControlID="PnlDescarga" />
</form>
</body>
</html>
