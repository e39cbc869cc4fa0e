<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_OrdenDistribucionCab" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head runat="server"><title>Ordenes de distribucion</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Ordenes de distribucion" /><br />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nueva" OnClick="imgNuevo_Click" />
<asp:ImageButton ID="imgPartidas" runat="server" ImageUrl="images/blank.gif" AlternateText="Partidas" OnClick="imgPartidas_Click" />
<asp:ImageButton ID="imgDocumentos" runat="server" ImageUrl="images/blank.gif" AlternateText="Documentos" OnClick="imgDocumentos_Click" />
<asp:ImageButton ID="imgPallets" runat="server" ImageUrl="images/blank.gif" AlternateText="Pallets" OnClick="imgPallets_Click" />
<asp:ImageButton ID="imgLongDistance" runat="server" ImageUrl="images/blank.gif" AlternateText="Long distance" OnClick="imgLongDistance_Click" />
<asp:ImageButton ID="imgImprime" runat="server" ImageUrl="images/blank.gif" AlternateText="Imprimir" OnClick="imgImprime_Click" />
<asp:TextBox ID="Ed_BuscarOrden" runat="server" />
<asp:ImageButton ID="imgBuscaOrden" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" OnClick="imgBuscaOrden_Click" /><br />
<asp:DataGrid ID="Gr_Cabecera" runat="server"><Columns><dgc:CheckBoxColumn /></Columns></asp:DataGrid>
</form>
</body>
</html>
