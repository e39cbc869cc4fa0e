<%@ Page Language="C#" AutoEventWireup="true" Inherits="procesaarchivos.fileupload" %>
<html>
<head><title>Carga de partidas</title></head>
<body>
<form id="frmUp" runat="server" enctype="multipart/form-data">
<asp:Label ID="lbTitulo" runat="server" Text="Orden de salida" /><br />
<asp:Label ID="lbArchivoPartidas" runat="server" Text="Archivo de partidas" />
<input type="file" id="txtFile" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtFile" ErrorMessage="Seleccione el archivo" />
<input type="submit" id="Button1" runat="server" value="Cargar" onserverclick="Button1_ServerClick" />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="../images/blank.gif" AlternateText="Regresar" CausesValidation="false" />
<input type="text" id="txtIncidencia" runat="server" />
<span id="txtMsg" runat="server"></span>
</form>
</body>
</html>
