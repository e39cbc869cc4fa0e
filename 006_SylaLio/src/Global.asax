<%@ Application Inherits="SylaLio.Global" Language="C#" %>
