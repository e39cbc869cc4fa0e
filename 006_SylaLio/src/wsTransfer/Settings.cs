// Settings of the wsTransfer web reference: the service URL comes from appSettings of the hosting web.config.
namespace SylaLio.Properties {

    internal sealed class Settings {

        private static Settings defaultInstance = new Settings();

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        public string SylaLio_wsTransfer_FH_wsTransfer {
            get {
                return global::System.Configuration.ConfigurationManager.AppSettings["SylaLio_wsTransfer_FH_wsTransfer"] ?? "http://127.0.0.1:8080/stubs/wsTransfer.asmx";
            }
        }
    }
}
