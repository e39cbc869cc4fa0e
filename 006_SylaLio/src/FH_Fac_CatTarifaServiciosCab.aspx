<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_Fac_CatTarifaServiciosCab" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head runat="server"><title>Tarifa servicios</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" /><br />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" OnClick="imgNuevo_Click" />
<asp:ImageButton ID="imgEdit" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" OnClick="imgEdit_Click" />
<asp:ImageButton ID="imgMuestraTodo" runat="server" ImageUrl="images/blank.gif" AlternateText="Todos" OnClick="imgMuestraTodo_Click" />
<asp:DataGrid ID="GrTasas" runat="server" AutoGenerateColumns="false">
<Columns>
<dgc:CheckBoxColumn />
<asp:BoundColumn DataField="id_FacturacionTasas" HeaderText="ID" />
<asp:BoundColumn DataField="Ciudad" HeaderText="Ciudad" />
<asp:BoundColumn DataField="FacT_PesoMinimo" HeaderText="Peso minimo" />
<asp:BoundColumn DataField="FacT_Tarifa" HeaderText="Tarifa minima" />
<asp:BoundColumn DataField="FacT_PrecioKilo" HeaderText="Precio kilo" />
<asp:BoundColumn DataField="Estatus" HeaderText="Estatus" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
