<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_ManifiestoDet_Edit" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajax" %>
<html>
<head runat="server"><title>Orden de las entregas</title></head>
<body>
<form id="form1" runat="server">
<ajax:ReorderList ID="ReorderList1" runat="server" DataSourceID="ObjectDataSource1" DataKeyField="odi_referencia" SortOrderField="consecutivo" AllowReorder="true" PostBackOnReorder="true">
<ItemTemplate><div><%# Eval("consecutivo") %> | <%# Eval("odi_referencia") %> | <%# Eval("razonsocial") %> | <%# Eval("calle") %></div></ItemTemplate>
</ajax:ReorderList>
<asp:ObjectDataSource ID="ObjectDataSource1" runat="server" TypeName="ReorderClass" SelectMethod="WishList" UpdateMethod="ReorderWishList">
<SelectParameters><asp:Parameter Name="id_manifiesto" Type="Int32" /><asp:Parameter Name="Servidor" Type="String" /></SelectParameters>
<UpdateParameters><asp:Parameter Name="razonsocial" Type="String" /><asp:Parameter Name="odi_referencia" Type="String" /><asp:Parameter Name="odi_zonacliente" Type="String" />
<asp:Parameter Name="calle" Type="String" /><asp:Parameter Name="consecutivo" Type="Int32" /><asp:Parameter Name="servidor" Type="String" /><asp:Parameter Name="id_manifiesto" Type="String" /></UpdateParameters>
</asp:ObjectDataSource>
</form>
</body>
</html>
