namespace PelvaVia.wsEnviaArchivos {
    
    
    /// <summary>
    ///Delegado para gestionar el evento de finalización de la operación asincrónica SendFile2CalranexAsync.
    ///</summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.7905")]
    public delegate void SendFile2CalranexCompletedEventHandler(object sender, SendFile2CalranexCompletedEventArgs e);
}
namespace PelvaVia.wsEnviaArchivos {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.7905")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ServiceSoap", Namespace="http://tempuri.org/")]
    public partial class Service : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks>La URL se toma de appSettings del web.config con el nombre del setting.</remarks>
        public Service() {
            this.Url = System.Configuration.ConfigurationManager.AppSettings["PelvaVia_wsEnviaArchivos_Service"]
                ?? global::PelvaVia.Properties.Settings.Default.PelvaVia_wsEnviaArchivos_Service;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.7905")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SendFile2CalranexCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SendFile2CalranexCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }
}
