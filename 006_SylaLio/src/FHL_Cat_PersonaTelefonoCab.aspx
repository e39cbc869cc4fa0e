<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FHL_Cat_PersonaTelefonoCab" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajax" %>
<html><body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
<asp:Label ID="LblTitulo" runat="server" /><br />
<asp:DataGrid ID="DGPersonaTel" runat="server" AutoGenerateColumns="false" OnItemCommand="DGPersonaTel_ItemCommand">
<Columns>
<asp:ButtonColumn CommandName="Select" Text="Sel" />
<asp:BoundColumn DataField="NoPersona" HeaderText="Persona" />
<asp:BoundColumn DataField="IMEI" HeaderText="IMEI" />
<asp:BoundColumn DataField="DN" HeaderText="DN" />
<asp:BoundColumn DataField="MC" HeaderText="MC" />
<asp:BoundColumn DataField="Descripcion" HeaderText="Descripcion" />
<asp:BoundColumn DataField="Estatus" HeaderText="Estatus" />
</Columns>
</asp:DataGrid>
<asp:Label ID="LblSubT2" runat="server" Text="Telefono" /><br />
<asp:Label ID="LblIdPersona" runat="server" Text="Persona" /> <asp:TextBox ID="TxtIdPersona" runat="server" ReadOnly="true" /><br />
<asp:Label ID="LblIMEI" runat="server" Text="IMEI" /> <asp:TextBox ID="TxtIMEI" runat="server" /><br />
<asp:Label ID="LblSerieChip" runat="server" Text="Serie/Chip" /> <asp:TextBox ID="TxtSerieChip" runat="server" /><br />
<asp:Label ID="LblDN" runat="server" Text="DN" /> <asp:TextBox ID="TxtDN" runat="server" /><br />
<asp:Label ID="LblMC" runat="server" Text="MC" /> <asp:TextBox ID="TxtMC" runat="server" /><br />
<asp:Label ID="LblDescripcion" runat="server" Text="Descripcion" /> <asp:TextBox ID="TxtDescripcion" runat="server" /><br />
<asp:Label ID="LblPlanGPRS" runat="server" Text="Plan GPRS" /> <asp:TextBox ID="TxtPlanGPRS" runat="server" /><br />
<asp:Label ID="LblPlanTarifa" runat="server" Text="Plan tarifario" /> <asp:TextBox ID="TxtPlanTarifa" runat="server" /><br />
<asp:Label ID="LblPlazo" runat="server" Text="Plazo" /> <asp:TextBox ID="TxtPlazo" runat="server" /><br />
<asp:Label ID="LblFechaEntregado" runat="server" Text="Entregado" /> <asp:TextBox ID="TxtFechaEntregado" runat="server" />
<asp:ImageButton ID="ImgBtnEnt" runat="server" ImageUrl="images/blank.gif" />
<ajax:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="TxtFechaEntregado" PopupButtonID="ImgBtnEnt" Format="dd/MM/yyyy" />
<ajax:MaskedEditExtender ID="MaskedEditExtender1" runat="server" TargetControlID="TxtFechaEntregado" Mask="99/99/9999" MaskType="Date" /><br />
<asp:Label ID="LblFechaActivacion" runat="server" Text="Activacion" /> <asp:TextBox ID="TxtFechaActivacion" runat="server" />
<asp:ImageButton ID="ImgBtnAct" runat="server" ImageUrl="images/blank.gif" />
<ajax:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="TxtFechaActivacion" PopupButtonID="ImgBtnAct" Format="dd/MM/yyyy" />
<ajax:MaskedEditExtender ID="MaskedEditExtender2" runat="server" TargetControlID="TxtFechaActivacion" Mask="99/99/9999" MaskType="Date" /><br />
<asp:Label ID="LblFechaVerificacion" runat="server" Text="Verificacion" /> <asp:TextBox ID="TxtFechaVerificacion" runat="server" />
<asp:ImageButton ID="ImgBtnVer" runat="server" ImageUrl="images/blank.gif" />
<ajax:CalendarExtender ID="CalendarExtender3" runat="server" TargetControlID="TxtFechaVerificacion" PopupButtonID="ImgBtnVer" Format="dd/MM/yyyy" />
<ajax:MaskedEditExtender ID="MaskedEditExtender3" runat="server" TargetControlID="TxtFechaVerificacion" Mask="99/99/9999" MaskType="Date" /><br />
<asp:Label ID="LblEstatus" runat="server" Text="Estatus" /> <asp:DropDownList ID="DDLEstatus" runat="server" /><br />
<asp:Label ID="LblComentario" runat="server" Text="Comentario" /> <asp:TextBox ID="TxtComentario" runat="server" TextMode="MultiLine" /><br />
<asp:Label ID="LblFechaActualiza" runat="server" Text="Actualizado" /> <asp:TextBox ID="TxtFechaActualiza" runat="server" ReadOnly="true" />
<ajax:MaskedEditExtender ID="MaskedEditExtender4" runat="server" TargetControlID="TxtFechaActualiza" Mask="99/99/9999" MaskType="Date" /><br />
<asp:Label ID="LblFechaRegistro" runat="server" Text="Registrado" /> <asp:TextBox ID="TxtFechaRegistro" runat="server" ReadOnly="true" />
<ajax:MaskedEditExtender ID="MaskedEditExtender5" runat="server" TargetControlID="TxtFechaRegistro" Mask="99/99/9999" MaskType="Date" /><br />
<asp:ImageButton ID="ImgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="ImgRegresar_Click" />
<asp:ImageButton ID="ImgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" OnClick="ImgNuevo_Click" />
<asp:ImageButton ID="ImgGuardar" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="ImgGuardar_Click" />
<input id="imgPartidas" type="image" runat="server" src="images/blank.gif" visible="false" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</ContentTemplate></asp:UpdatePanel>
</form>
</body></html>
