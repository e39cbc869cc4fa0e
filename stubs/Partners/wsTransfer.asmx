<%@ WebService Language="C#" Class="FH_wsTransfer" %>
// Stand-in for bellelio's FH_wsTransfer service: the notices of the Galrolor tickets
// (wsT_01R entry, wst_02R delivery, wsT_03R exit) answer "340" (sent) for a ticket, "341" otherwise.
using System.Web.Services;

[WebService(Namespace = "http://bellelio.com/")]
public class FH_wsTransfer : WebService
{
    [WebMethod]
    public string wsT_01R(int IdEntidad, long id_Incidencia) { return Respuesta(id_Incidencia); }

    [WebMethod]
    public string wst_02R(int id_entidad, long id_Incidencia) { return Respuesta(id_Incidencia); }

    [WebMethod]
    public string wsT_03R(int id_Entidad, long id_Incidencia) { return Respuesta(id_Incidencia); }

    static string Respuesta(long id_Incidencia) { return id_Incidencia > 0 ? "340" : "341"; }
}
