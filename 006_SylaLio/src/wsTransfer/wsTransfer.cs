namespace SylaLio.wsTransfer {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.5420")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="FH_wsTransferSoap", Namespace="http://bellelio.com/")]
    public class FH_wsTransfer : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback wsT_SessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback wsT_01OperationCompleted;
        
        private System.Threading.SendOrPostCallback wsT_01ROperationCompleted;
        
        private System.Threading.SendOrPostCallback wsT_02OperationCompleted;
        
        private System.Threading.SendOrPostCallback wst_02ROperationCompleted;
        
        private System.Threading.SendOrPostCallback wsT_03ROperationCompleted;
        
        private System.Threading.SendOrPostCallback wsT_04OperationCompleted;
        
        private System.Threading.SendOrPostCallback wsT_07OperationCompleted;
        
        private System.Threading.SendOrPostCallback wsT_05OperationCompleted;
        
        private System.Threading.SendOrPostCallback wsT_06OperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public FH_wsTransfer() {
            this.Url = global::SylaLio.Properties.Settings.Default.SylaLio_wsTransfer_FH_wsTransfer;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event wsT_SessionCompletedEventHandler wsT_SessionCompleted;
        
        public event wsT_01CompletedEventHandler wsT_01Completed;
        
        public event wsT_01RCompletedEventHandler wsT_01RCompleted;
        
        public event wsT_02CompletedEventHandler wsT_02Completed;
        
        public event wst_02RCompletedEventHandler wst_02RCompleted;
        
        public event wsT_03RCompletedEventHandler wsT_03RCompleted;
        
        public event wsT_04CompletedEventHandler wsT_04Completed;
        
        public event wsT_07CompletedEventHandler wsT_07Completed;
        
        public event wsT_05CompletedEventHandler wsT_05Completed;
        
        public event wsT_06CompletedEventHandler wsT_06Completed;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bellelio.com/wsT_Session", RequestNamespace="http://bellelio.com/", ResponseNamespace="http://bellelio.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string wsT_Session(int Entidad, string usuario, string Password) {
            object[] results = this.Invoke("wsT_Session", new object[] {
                        Entidad,
                        usuario,
                        Password});
            return ((string)(results[0]));
        }
        
        public void wsT_SessionAsync(int Entidad, string usuario, string Password) {
            this.wsT_SessionAsync(Entidad, usuario, Password, null);
        }
        
        public void wsT_SessionAsync(int Entidad, string usuario, string Password, object userState) {
            if ((this.wsT_SessionOperationCompleted == null)) {
                this.wsT_SessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnwsT_SessionOperationCompleted);
            }
            this.InvokeAsync("wsT_Session", new object[] {
                        Entidad,
                        usuario,
                        Password}, this.wsT_SessionOperationCompleted, userState);
        }
        
        private void OnwsT_SessionOperationCompleted(object arg) {
            if ((this.wsT_SessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.wsT_SessionCompleted(this, new wsT_SessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bellelio.com/wsT_01", RequestNamespace="http://bellelio.com/", ResponseNamespace="http://bellelio.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string wsT_01(System.Guid WebSession, WST_01Cab Cabecera, WST_01Det[] Detalle) {
            object[] results = this.Invoke("wsT_01", new object[] {
                        WebSession,
                        Cabecera,
                        Detalle});
            return ((string)(results[0]));
        }
        
        public void wsT_01Async(System.Guid WebSession, WST_01Cab Cabecera, WST_01Det[] Detalle) {
            this.wsT_01Async(WebSession, Cabecera, Detalle, null);
        }
        
        public void wsT_01Async(System.Guid WebSession, WST_01Cab Cabecera, WST_01Det[] Detalle, object userState) {
            if ((this.wsT_01OperationCompleted == null)) {
                this.wsT_01OperationCompleted = new System.Threading.SendOrPostCallback(this.OnwsT_01OperationCompleted);
            }
            this.InvokeAsync("wsT_01", new object[] {
                        WebSession,
                        Cabecera,
                        Detalle}, this.wsT_01OperationCompleted, userState);
        }
        
        private void OnwsT_01OperationCompleted(object arg) {
            if ((this.wsT_01Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.wsT_01Completed(this, new wsT_01CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bellelio.com/wsT_01R", RequestNamespace="http://bellelio.com/", ResponseNamespace="http://bellelio.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string wsT_01R(int IdEntidad, long id_Incidencia) {
            object[] results = this.Invoke("wsT_01R", new object[] {
                        IdEntidad,
                        id_Incidencia});
            return ((string)(results[0]));
        }
        
        public void wsT_01RAsync(int IdEntidad, long id_Incidencia) {
            this.wsT_01RAsync(IdEntidad, id_Incidencia, null);
        }
        
        public void wsT_01RAsync(int IdEntidad, long id_Incidencia, object userState) {
            if ((this.wsT_01ROperationCompleted == null)) {
                this.wsT_01ROperationCompleted = new System.Threading.SendOrPostCallback(this.OnwsT_01ROperationCompleted);
            }
            this.InvokeAsync("wsT_01R", new object[] {
                        IdEntidad,
                        id_Incidencia}, this.wsT_01ROperationCompleted, userState);
        }
        
        private void OnwsT_01ROperationCompleted(object arg) {
            if ((this.wsT_01RCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.wsT_01RCompleted(this, new wsT_01RCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bellelio.com/wsT_02", RequestNamespace="http://bellelio.com/", ResponseNamespace="http://bellelio.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string wsT_02(System.Guid WebSession, WST_02Cab Cabecera, WST_02Det[] Detalle) {
            object[] results = this.Invoke("wsT_02", new object[] {
                        WebSession,
                        Cabecera,
                        Detalle});
            return ((string)(results[0]));
        }
        
        public void wsT_02Async(System.Guid WebSession, WST_02Cab Cabecera, WST_02Det[] Detalle) {
            this.wsT_02Async(WebSession, Cabecera, Detalle, null);
        }
        
        public void wsT_02Async(System.Guid WebSession, WST_02Cab Cabecera, WST_02Det[] Detalle, object userState) {
            if ((this.wsT_02OperationCompleted == null)) {
                this.wsT_02OperationCompleted = new System.Threading.SendOrPostCallback(this.OnwsT_02OperationCompleted);
            }
            this.InvokeAsync("wsT_02", new object[] {
                        WebSession,
                        Cabecera,
                        Detalle}, this.wsT_02OperationCompleted, userState);
        }
        
        private void OnwsT_02OperationCompleted(object arg) {
            if ((this.wsT_02Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.wsT_02Completed(this, new wsT_02CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bellelio.com/wst_02R", RequestNamespace="http://bellelio.com/", ResponseNamespace="http://bellelio.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string wst_02R(int id_entidad, long id_Incidencia) {
            object[] results = this.Invoke("wst_02R", new object[] {
                        id_entidad,
                        id_Incidencia});
            return ((string)(results[0]));
        }
        
        public void wst_02RAsync(int id_entidad, long id_Incidencia) {
            this.wst_02RAsync(id_entidad, id_Incidencia, null);
        }
        
        public void wst_02RAsync(int id_entidad, long id_Incidencia, object userState) {
            if ((this.wst_02ROperationCompleted == null)) {
                this.wst_02ROperationCompleted = new System.Threading.SendOrPostCallback(this.Onwst_02ROperationCompleted);
            }
            this.InvokeAsync("wst_02R", new object[] {
                        id_entidad,
                        id_Incidencia}, this.wst_02ROperationCompleted, userState);
        }
        
        private void Onwst_02ROperationCompleted(object arg) {
            if ((this.wst_02RCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.wst_02RCompleted(this, new wst_02RCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bellelio.com/wsT_03R", RequestNamespace="http://bellelio.com/", ResponseNamespace="http://bellelio.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string wsT_03R(int id_Entidad, long id_Incidencia) {
            object[] results = this.Invoke("wsT_03R", new object[] {
                        id_Entidad,
                        id_Incidencia});
            return ((string)(results[0]));
        }
        
        public void wsT_03RAsync(int id_Entidad, long id_Incidencia) {
            this.wsT_03RAsync(id_Entidad, id_Incidencia, null);
        }
        
        public void wsT_03RAsync(int id_Entidad, long id_Incidencia, object userState) {
            if ((this.wsT_03ROperationCompleted == null)) {
                this.wsT_03ROperationCompleted = new System.Threading.SendOrPostCallback(this.OnwsT_03ROperationCompleted);
            }
            this.InvokeAsync("wsT_03R", new object[] {
                        id_Entidad,
                        id_Incidencia}, this.wsT_03ROperationCompleted, userState);
        }
        
        private void OnwsT_03ROperationCompleted(object arg) {
            if ((this.wsT_03RCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.wsT_03RCompleted(this, new wsT_03RCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bellelio.com/wsT_04", RequestNamespace="http://bellelio.com/", ResponseNamespace="http://bellelio.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet wsT_04(System.Guid WebSession, string WstAlmacen) {
            object[] results = this.Invoke("wsT_04", new object[] {
                        WebSession,
                        WstAlmacen});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void wsT_04Async(System.Guid WebSession, string WstAlmacen) {
            this.wsT_04Async(WebSession, WstAlmacen, null);
        }
        
        public void wsT_04Async(System.Guid WebSession, string WstAlmacen, object userState) {
            if ((this.wsT_04OperationCompleted == null)) {
                this.wsT_04OperationCompleted = new System.Threading.SendOrPostCallback(this.OnwsT_04OperationCompleted);
            }
            this.InvokeAsync("wsT_04", new object[] {
                        WebSession,
                        WstAlmacen}, this.wsT_04OperationCompleted, userState);
        }
        
        private void OnwsT_04OperationCompleted(object arg) {
            if ((this.wsT_04Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.wsT_04Completed(this, new wsT_04CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bellelio.com/wsT_07", RequestNamespace="http://bellelio.com/", ResponseNamespace="http://bellelio.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string wsT_07(System.Guid WebSession, WST_07Det[] Detalle) {
            object[] results = this.Invoke("wsT_07", new object[] {
                        WebSession,
                        Detalle});
            return ((string)(results[0]));
        }
        
        public void wsT_07Async(System.Guid WebSession, WST_07Det[] Detalle) {
            this.wsT_07Async(WebSession, Detalle, null);
        }
        
        public void wsT_07Async(System.Guid WebSession, WST_07Det[] Detalle, object userState) {
            if ((this.wsT_07OperationCompleted == null)) {
                this.wsT_07OperationCompleted = new System.Threading.SendOrPostCallback(this.OnwsT_07OperationCompleted);
            }
            this.InvokeAsync("wsT_07", new object[] {
                        WebSession,
                        Detalle}, this.wsT_07OperationCompleted, userState);
        }
        
        private void OnwsT_07OperationCompleted(object arg) {
            if ((this.wsT_07Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.wsT_07Completed(this, new wsT_07CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bellelio.com/wsT_05", RequestNamespace="http://bellelio.com/", ResponseNamespace="http://bellelio.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string wsT_05(System.Guid WebSession, WST_05Det[] Detalle) {
            object[] results = this.Invoke("wsT_05", new object[] {
                        WebSession,
                        Detalle});
            return ((string)(results[0]));
        }
        
        public void wsT_05Async(System.Guid WebSession, WST_05Det[] Detalle) {
            this.wsT_05Async(WebSession, Detalle, null);
        }
        
        public void wsT_05Async(System.Guid WebSession, WST_05Det[] Detalle, object userState) {
            if ((this.wsT_05OperationCompleted == null)) {
                this.wsT_05OperationCompleted = new System.Threading.SendOrPostCallback(this.OnwsT_05OperationCompleted);
            }
            this.InvokeAsync("wsT_05", new object[] {
                        WebSession,
                        Detalle}, this.wsT_05OperationCompleted, userState);
        }
        
        private void OnwsT_05OperationCompleted(object arg) {
            if ((this.wsT_05Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.wsT_05Completed(this, new wsT_05CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bellelio.com/wsT_06", RequestNamespace="http://bellelio.com/", ResponseNamespace="http://bellelio.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string wsT_06(System.Guid WebSession, WST_06Det[] Detalle) {
            object[] results = this.Invoke("wsT_06", new object[] {
                        WebSession,
                        Detalle});
            return ((string)(results[0]));
        }
        
        public void wsT_06Async(System.Guid WebSession, WST_06Det[] Detalle) {
            this.wsT_06Async(WebSession, Detalle, null);
        }
        
        public void wsT_06Async(System.Guid WebSession, WST_06Det[] Detalle, object userState) {
            if ((this.wsT_06OperationCompleted == null)) {
                this.wsT_06OperationCompleted = new System.Threading.SendOrPostCallback(this.OnwsT_06OperationCompleted);
            }
            this.InvokeAsync("wsT_06", new object[] {
                        WebSession,
                        Detalle}, this.wsT_06OperationCompleted, userState);
        }
        
        private void OnwsT_06OperationCompleted(object arg) {
            if ((this.wsT_06Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.wsT_06Completed(this, new wsT_06CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}

namespace SylaLio.wsTransfer {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.5476")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://bellelio.com/")]
    public class WST_01Cab {
        
        private System.Guid iD_SesionField;
        
        private string iD_WST_01Field;
        
        private int iD_EntidadField;
        
        private System.DateTime fechadeRegistroField;
        
        private long iD_IncidenciaField;
        
        private int iD_ProcedimientoField;
        
        private string iD_ProveedorField;
        
        private int iD_EstatusField;
        
        private string iD_AlmacenField;
        
        private string iD_ClienteField;
        
        private string identificadorField;
        
        private string pO_ReferenciaField;
        
        private string documentoField;
        
        private string observacionesField;
        
        private string pedimentoField;
        
        private System.DateTime fechaPagoPedimentoField;
        
        public System.Guid ID_Sesion {
            get {
                return this.iD_SesionField;
            }
            set {
                this.iD_SesionField = value;
            }
        }
        
        public string ID_WST_01 {
            get {
                return this.iD_WST_01Field;
            }
            set {
                this.iD_WST_01Field = value;
            }
        }
        
        public int ID_Entidad {
            get {
                return this.iD_EntidadField;
            }
            set {
                this.iD_EntidadField = value;
            }
        }
        
        public System.DateTime FechadeRegistro {
            get {
                return this.fechadeRegistroField;
            }
            set {
                this.fechadeRegistroField = value;
            }
        }
        
        public long ID_Incidencia {
            get {
                return this.iD_IncidenciaField;
            }
            set {
                this.iD_IncidenciaField = value;
            }
        }
        
        public int ID_Procedimiento {
            get {
                return this.iD_ProcedimientoField;
            }
            set {
                this.iD_ProcedimientoField = value;
            }
        }
        
        public string ID_Proveedor {
            get {
                return this.iD_ProveedorField;
            }
            set {
                this.iD_ProveedorField = value;
            }
        }
        
        public int ID_Estatus {
            get {
                return this.iD_EstatusField;
            }
            set {
                this.iD_EstatusField = value;
            }
        }
        
        public string ID_Almacen {
            get {
                return this.iD_AlmacenField;
            }
            set {
                this.iD_AlmacenField = value;
            }
        }
        
        public string ID_Cliente {
            get {
                return this.iD_ClienteField;
            }
            set {
                this.iD_ClienteField = value;
            }
        }
        
        public string Identificador {
            get {
                return this.identificadorField;
            }
            set {
                this.identificadorField = value;
            }
        }
        
        public string PO_Referencia {
            get {
                return this.pO_ReferenciaField;
            }
            set {
                this.pO_ReferenciaField = value;
            }
        }
        
        public string Documento {
            get {
                return this.documentoField;
            }
            set {
                this.documentoField = value;
            }
        }
        
        public string Observaciones {
            get {
                return this.observacionesField;
            }
            set {
                this.observacionesField = value;
            }
        }
        
        public string Pedimento {
            get {
                return this.pedimentoField;
            }
            set {
                this.pedimentoField = value;
            }
        }
        
        public System.DateTime FechaPagoPedimento {
            get {
                return this.fechaPagoPedimentoField;
            }
            set {
                this.fechaPagoPedimentoField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.5476")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://bellelio.com/")]
    public class WST_06Det {
        
        private System.Guid webSessionField;
        
        private string noClienteField;
        
        private string razonSocialField;
        
        private string rFCField;
        
        private string id_EntregaLugarField;
        
        private string paisField;
        
        private string estadoField;
        
        private string ciudadField;
        
        private string delegacionMunicipioField;
        
        private string calleField;
        
        private string coloniaField;
        
        private string cpField;
        
        private string contactoField;
        
        private string contacto2Field;
        
        private string contacto3Field;
        
        private string telefonoField;
        
        private string telefono2Field;
        
        private string telefono3Field;
        
        private string entregaLugarClienteField;
        
        public System.Guid WebSession {
            get {
                return this.webSessionField;
            }
            set {
                this.webSessionField = value;
            }
        }
        
        public string NoCliente {
            get {
                return this.noClienteField;
            }
            set {
                this.noClienteField = value;
            }
        }
        
        public string RazonSocial {
            get {
                return this.razonSocialField;
            }
            set {
                this.razonSocialField = value;
            }
        }
        
        public string RFC {
            get {
                return this.rFCField;
            }
            set {
                this.rFCField = value;
            }
        }
        
        public string Id_EntregaLugar {
            get {
                return this.id_EntregaLugarField;
            }
            set {
                this.id_EntregaLugarField = value;
            }
        }

        public string Pais {
            get {
                return this.paisField;
            }
            set {
                this.paisField = value;
            }
        }
        
        public string Estado {
            get {
                return this.estadoField;
            }
            set {
                this.estadoField = value;
            }
        }
        
        public string Ciudad {
            get {
                return this.ciudadField;
            }
            set {
                this.ciudadField = value;
            }
        }
        
        public string DelegacionMunicipio {
            get {
                return this.delegacionMunicipioField;
            }
            set {
                this.delegacionMunicipioField = value;
            }
        }
        
        public string Calle {
            get {
                return this.calleField;
            }
            set {
                this.calleField = value;
            }
        }
        
        public string Colonia {
            get {
                return this.coloniaField;
            }
            set {
                this.coloniaField = value;
            }
        }
        
        public string CP {
            get {
                return this.cpField;
            }
            set {
                this.cpField = value;
            }
        }
        
        public string Contacto {
            get {
                return this.contactoField;
            }
            set {
                this.contactoField = value;
            }
        }
        
        public string Contacto2 {
            get {
                return this.contacto2Field;
            }
            set {
                this.contacto2Field = value;
            }
        }
        
        public string Contacto3 {
            get {
                return this.contacto3Field;
            }
            set {
                this.contacto3Field = value;
            }
        }
        
        public string Telefono {
            get {
                return this.telefonoField;
            }
            set {
                this.telefonoField = value;
            }
        }
        
        public string Telefono2 {
            get {
                return this.telefono2Field;
            }
            set {
                this.telefono2Field = value;
            }
        }
        
        public string Telefono3 {
            get {
                return this.telefono3Field;
            }
            set {
                this.telefono3Field = value;
            }
        }
        
        public string EntregaLugarCliente {
            get {
                return this.entregaLugarClienteField;
            }
            set {
                this.entregaLugarClienteField = value;
            }
        }
    }
}
