<%@ WebService Language="C#" Class="MelvifenStatusUpdateWebServices" %>
// Stand-in for Calranex's status service (pickup made, shipment delivered of a reference).
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Schema;
using System.Xml.Serialization;

[WebService(Namespace = "http://ws.calranex.com/")]
[SoapDocumentService(RoutingStyle = SoapServiceRoutingStyle.RequestElement)]
public class MelvifenStatusUpdateWebServices : WebService
{
    [WebMethod, SoapDocumentMethod("")]
    [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
    public string updatePickupMade([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] DateTime arg1)
    {
        return Respuesta(arg0);
    }

    [WebMethod, SoapDocumentMethod("")]
    [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
    public string updateShipmentDelivered([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] DateTime arg1)
    {
        return Respuesta(arg0);
    }

    static string Respuesta(string referencia) { return string.IsNullOrEmpty(referencia) ? "ERROR" : "OK"; }
}
