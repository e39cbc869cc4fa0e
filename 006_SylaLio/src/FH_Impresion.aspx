<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_Impresion" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajax" %>
<html>
<head runat="server"><title>Impresion</title></head>
<body>
<form id="frmImprime" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
<asp:Label ID="lblTitImpresion" runat="server" Text="Impresion de ordenes de distribucion" /><br />
<asp:Label ID="lblImpresora" runat="server" Text="Impresora" />
<asp:DropDownList ID="cboImpresora" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cboImpresora_SelectedIndexChanged" />
<asp:Label ID="lblCopias" runat="server" Text="Copias" /> <asp:TextBox ID="txtCopias" runat="server" Text="1" />
<asp:Label ID="lblArchivo" runat="server" Text="Archivo" /> <asp:TextBox ID="txtArchivo" runat="server" ReadOnly="true" />
<asp:CheckBox ID="chkMostrarDetalle" runat="server" Text="Mostrar detalle" />
<asp:ImageButton ID="imgImprime" runat="server" ImageUrl="images/blank.gif" AlternateText="Imprimir" OnClick="imgImprime_Click" /><br />
<asp:Label ID="lblSubTit" runat="server" Text="Archivos" />
<asp:DataGrid ID="grdArchivos" runat="server" />
</ContentTemplate></asp:UpdatePanel>
<asp:UpdateProgress ID="UpdateProg1" runat="server" AssociatedUpdatePanelID="UpdatePanel1"><ProgressTemplate>Imprimiendo...</ProgressTemplate></asp:UpdateProgress>
<asp:Panel ID="panelUpdateProgress" runat="server" />
<ajax:ModalPopupExtender ID="ModalProgress" runat="server" TargetControlID="panelUpdateProgress" PopupControlID="panelUpdateProgress" />
</form>
</body>
</html>
