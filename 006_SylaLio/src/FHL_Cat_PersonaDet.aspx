<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FHL_Cat_PersonaDet" %>
<html><head id="Head1" runat="server"><title>Persona</title></head><body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
<asp:Label ID="lbTitulo" runat="server" Text="Persona" /> <asp:Label ID="lbPersona" runat="server" /><br />
<asp:RadioButton ID="RBfisica" runat="server" GroupName="Tipo" Text="Persona fisica" AutoPostBack="true" OnCheckedChanged="RBfisica_CheckedChanged" />
<asp:RadioButton ID="RBmoral" runat="server" GroupName="Tipo" Text="Persona moral" AutoPostBack="true" OnCheckedChanged="RBmoral_CheckedChanged" /><br />
<asp:Label ID="lblPersona" runat="server" Text="No." /> <asp:TextBox ID="txtPersona" runat="server" ReadOnly="true" />
<asp:ImageButton ID="ImgAdd" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar persona" Visible="false" OnClick="ImgAdd_Click" />
<asp:TextBox ID="TxtFiltro" runat="server" Visible="false" />
<asp:ImageButton ID="ImgBuscaPersona" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" Visible="false" OnClick="ImgBuscaPersona_Click" />
<asp:DropDownList ID="DdlPersonaF" runat="server" Visible="false" AutoPostBack="true" OnSelectedIndexChanged="DdlPersonaF_SelectedIndexChanged" /><br />
<asp:Label ID="lblEstatus" runat="server" Text="Estatus" /> <asp:DropDownList ID="cmbEstatusPersona" runat="server" /><br />
<asp:Label ID="lblNombre" runat="server" Text="Nombre" /> <asp:TextBox ID="txtNombre" runat="server" /><br />
<asp:Label ID="lblPaterno" runat="server" Text="Paterno" /> <asp:TextBox ID="txtPaterno" runat="server" /><br />
<asp:Label ID="lblMaterno" runat="server" Text="Materno" /> <asp:TextBox ID="txtMaterno" runat="server" /><br />
<asp:Label ID="lblRazonSocial" runat="server" Text="Razon social" /> <asp:TextBox ID="txtRazonSocial" runat="server" /><br />
<asp:Label ID="lblRFC" runat="server" Text="RFC" /> <asp:TextBox ID="txtRFC" runat="server" /><br />
<asp:Label ID="lblCorreo" runat="server" Text="Correo" /> <asp:TextBox ID="txtCorreo" runat="server" /><br />
<asp:Label ID="lblAlias" runat="server" Text="Usuario" /> <asp:TextBox ID="txtAlias" runat="server" /><br />
<asp:Label ID="lblCon" runat="server" Text="Contrasena" /> <asp:TextBox ID="txtCon" runat="server" /><br />
<asp:Label ID="LblArea" runat="server" Text="Area" /> <asp:DropDownList ID="DdlArea" runat="server" /><br />
<asp:Label ID="LblIMEI" runat="server" Text="IMEI" /> <asp:TextBox ID="TxtIMEI" runat="server" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresar_Click" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
<asp:ImageButton ID="inmgAgregaEntregaLugar" runat="server" ImageUrl="images/blank.gif" Visible="false" />
<asp:DropDownList ID="CBOMensajes" runat="server" Visible="false" />
</ContentTemplate></asp:UpdatePanel>
<asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UpdatePanel1"><ProgressTemplate>...</ProgressTemplate></asp:UpdateProgress>
</form>
</body></html>
