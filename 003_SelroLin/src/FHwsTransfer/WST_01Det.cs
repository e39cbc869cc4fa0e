using System;
using System.Web;
using System.Xml;
using System.Xml.Serialization;

namespace SylaLio.wsTransfer
{
    [XmlType(Namespace = "http://bellelio.com/")]
    [Serializable()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    public class WST_01Det
    {
        private int iD_PartidaField;
        private string claveProductoField;
        private string uPCField;
        private int cantidadField;
        private string serieLoteField;

        public int ID_Partida
        {
            get
            {
                return this.iD_PartidaField;
            }
            set
            {
                this.iD_PartidaField = value;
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

        public int Cantidad
        {
            get
            {
                return this.cantidadField;
            }
            set
            {
                this.cantidadField = value;
            }
        }

        public string SerieLote
        {
            get
            {
                return this.serieLoteField;
            }
            set
            {
                this.serieLoteField = value;
            }
        }
    }
}
