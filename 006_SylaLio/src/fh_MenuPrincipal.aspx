<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_MenuPrincipal" %>
