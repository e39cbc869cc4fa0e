using System;
using System.Xml;
using System.Xml.Serialization;

namespace SylaLio.wsTransfer
{
    [XmlType(Namespace = "http://bellelio.com/")]
    [Serializable()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    public class WST_07Det
    {

        private System.Guid webSessionField;

        private string uPCField;

        private string descripcionField;

        private string claveProductoField;

        private string almacenField;

        public System.Guid WebSession
        {
            get
            {
                return this.webSessionField;
            }
            set
            {
                this.webSessionField = value;
            }
        }

        public string UPC
        {
            get
            {
                return this.uPCField;
            }
            set
            {
                this.uPCField = value;
            }
        }

        public string Descripcion
        {
            get
            {
                return this.descripcionField;
            }
            set
            {
                this.descripcionField = value;
            }
        }

        public string ClaveProducto
        {
            get
            {
                return this.claveProductoField;
            }
            set
            {
                this.claveProductoField = value;
            }
        }

        public string Almacen
        {
            get
            {
                return this.almacenField;
            }
            set
            {
                this.almacenField = value;
            }
        }
    }
}
