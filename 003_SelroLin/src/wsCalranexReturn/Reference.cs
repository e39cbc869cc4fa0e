// Proxy of the Calranex status web service; its URL comes from appSettings of the hosting web.config.
namespace SelroLin.wsCalranexReturn {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Schema;
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.5420")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="MelvifenStatusUpdateWebServicesPortBinding", Namespace="http://ws.calranex.com/")]
    public class MelvifenStatusUpdateWebServicesService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        public MelvifenStatusUpdateWebServicesService() {
            this.Url = System.Configuration.ConfigurationManager.AppSettings["SelroLin_wsCalranexReturn_MelvifenStatusUpdateWebServicesService"] ?? "http://127.0.0.1:8080/stubs/MelvifenStatusUpdateWebServicesService.asmx";
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://ws.calranex.com/", ResponseNamespace="http://ws.calranex.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=XmlSchemaForm.Unqualified)]
        public string updatePickupMade([XmlElement(Form=XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form=XmlSchemaForm.Unqualified)] System.DateTime arg1) {
            object[] results = this.Invoke("updatePickupMade", new object[] {
                        arg0,
                        arg1});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://ws.calranex.com/", ResponseNamespace="http://ws.calranex.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=XmlSchemaForm.Unqualified)]
        public string updateShipmentDelivered([XmlElement(Form=XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form=XmlSchemaForm.Unqualified)] System.DateTime arg1) {
            object[] results = this.Invoke("updateShipmentDelivered", new object[] {
                        arg0,
                        arg1});
            return ((string)(results[0]));
        }
    }
}
