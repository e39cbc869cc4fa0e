<%@ Page Language="C#" AutoEventWireup="false" Inherits="SylaLio.FH_Disponible" %>
<html>
<head><title>Disponible</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="label1" runat="server" Text="Disponible" />
<asp:Label ID="LblLote" runat="server" Text="Lote" /> <asp:TextBox ID="Ed_Lote" runat="server" />
<asp:Label ID="LblSerie" runat="server" Text="Serie" /> <asp:TextBox ID="Ed_Serie" runat="server" />
<asp:ImageButton ID="ImgbuscaProd" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" /><br />
<asp:TextBox ID="Ed_Cantidad" runat="server" />
<asp:ImageButton ID="imgAparta" runat="server" ImageUrl="images/blank.gif" AlternateText="Apartar" /><br />
<asp:DataGrid ID="Gr_Cabecera" runat="server" AutoGenerateColumns="false" OnItemDataBound="Gr_Cabecera_ItemDataBound">
<Columns>
<asp:ButtonColumn CommandName="Select" Text="Elegir" />
<asp:BoundColumn DataField="Consecutivo" />
<asp:BoundColumn DataField="Disponible" />
<asp:BoundColumn DataField="Localizacion" />
<asp:BoundColumn DataField="Serie" />
<asp:BoundColumn DataField="Lote" />
<asp:BoundColumn DataField="Almacen" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
