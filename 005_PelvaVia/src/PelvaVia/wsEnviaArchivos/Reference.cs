namespace PelvaVia.wsEnviaArchivos {
    
    
    /// <summary>
    ///Delegado para gestionar el evento de finalización de la operación asincrónica SendFile2CalranexAsync.
    ///</summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.7905")]
    public delegate void SendFile2CalranexCompletedEventHandler(object sender, SendFile2CalranexCompletedEventArgs e);
}
