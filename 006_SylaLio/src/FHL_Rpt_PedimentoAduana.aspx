<%@ Page Language="C#" AutoEventWireup="true" Culture="es-MX" Inherits="SylaLio.FHL_Rpt_PedimentoAduana" %>
<%@ Register Assembly="Westwind.Web.Controls" Namespace="Westwind.Web.Controls" TagPrefix="ww" %>
<html>
<head id="Head1" runat="server"><title>Pedimentos</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate><asp:Label ID="lbTitulo" runat="server" Text="Pedimentos" /></ContentTemplate></asp:UpdatePanel>
Buscar <asp:TextBox ID="TxtBusqueda" runat="server" />
<asp:DropDownList ID="DdlEstatus" runat="server"><asp:ListItem Value="1">ABIERTOS</asp:ListItem><asp:ListItem Value="2">CERRADOS</asp:ListItem></asp:DropDownList>
Del <ww:jQueryDatePicker ID="da_Ini" runat="server" /> al <ww:jQueryDatePicker ID="da_Fin" runat="server" />
<asp:ImageButton ID="imgBuscaOrden" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" OnClick="imgBuscaOrden_Click" />
<asp:ImageButton ID="ImgReporte" runat="server" ImageUrl="images/blank.gif" AlternateText="Reporte" /><br />
<asp:DataGrid ID="GrAduana" runat="server" AutoGenerateColumns="false" OnItemCommand="GrAduana_ItemCommand">
<Columns>
<asp:ButtonColumn CommandName="Select" Text="Excel" />
<asp:BoundColumn DataField="Pedimento" HeaderText="Pedimento" />
<asp:BoundColumn DataField="FechaPedimento" HeaderText="Fecha" />
<asp:BoundColumn DataField="Aduana" HeaderText="Aduana" />
<asp:BoundColumn DataField="Control" HeaderText="Control" />
<asp:BoundColumn DataField="Referencia" HeaderText="Referencia" />
<asp:BoundColumn DataField="Cantidad" HeaderText="Cantidad" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
