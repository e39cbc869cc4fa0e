<%@ WebHandler Language="C#" Class="CalranexDGI" %>
// Stand-in for Calranex's DGI disposition service (GetDisposition, XML posted with Basic authentication):
// each line with a product gets a disposition, its country of origin that of the location (MX1: MX).
using System;
using System.Web;
using System.Xml;

public class CalranexDGI : IHttpHandler
{
    public bool IsReusable { get { return true; } }

    public void ProcessRequest(HttpContext context)
    {
        string auth = context.Request.Headers["Authorization"] ?? "";
        if (!auth.StartsWith("Basic ") || System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))).IndexOf(':') < 1)
        {
            context.Response.StatusCode = 401;
            return;
        }
        var peticion = new XmlDocument();
        peticion.XmlResolver = null;
        peticion.Load(context.Request.InputStream);
        string ubicacion = Valor(peticion, "LocationIdentifier"), rma = Valor(peticion, "RMAIdentifier");
        string pais = new string(Array.FindAll(ubicacion.ToCharArray(), Char.IsLetter));
        var r = new System.Text.StringBuilder("<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\"><soapenv:Body><DispositionResponse>");
        r.Append(Elemento("LocationIdentifier", ubicacion));
        if (rma.Length > 0) r.Append(Elemento("RMAIdentifier", rma));
        foreach (XmlNode linea in peticion.SelectNodes("//*[local-name()='LineItem']"))
        {
            string producto = Valor(linea, "ProductIdentifier");
            r.Append("<LineItem>").Append(Elemento("ProductIdentifier", producto)).Append(Elemento("SerialIdentifier", Valor(linea, "SerialIdentifier")));
            if (producto.Length > 0)
                r.Append(Elemento("CountryOfOrigin", pais.Substring(0, Math.Min(2, pais.Length)))).Append(Elemento("DefaultCOOFlag", "N"));
            r.Append("</LineItem>");
        }
        r.Append("</DispositionResponse></soapenv:Body></soapenv:Envelope>");
        context.Response.ContentType = "text/xml; charset=UTF-8";
        context.Response.Write(r.ToString());
    }

    static string Valor(XmlNode nodo, string nombre)
    {
        XmlNode e = nodo.SelectSingleNode(".//*[local-name()='" + nombre + "']");
        return e == null ? "" : e.InnerText.Trim();
    }

    static string Elemento(string nombre, string valor)
    {
        return "<" + nombre + ">" + System.Security.SecurityElement.Escape(valor) + "</" + nombre + ">";
    }
}
