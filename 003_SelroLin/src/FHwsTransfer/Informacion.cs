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
    public class WST_02Cab
    {
        private System.Guid iD_SesionField;
        private string iD_WST_02Field;
        private string fechadeRegistroField;
        private long iD_IncidenciaField;
        private int iD_ProcedimientoField;
        private string iD_AlmacenField;
        private string iD_AlmacenDestinoField;
        private string iD_ClienteField;
        private string iD_EntregalugarField;
        private string numeroOrdenField;
        private string fechaEntregaField;
        private string observacionesField;
        private string receiptIDField;

        public System.Guid ID_Sesion
        {
            get
            {
                return this.iD_SesionField;
            }
            set
            {
                this.iD_SesionField = value;
            }
        }

        public string ID_WST_02
        {
            get
            {
                return this.iD_WST_02Field;
            }
            set
            {
                this.iD_WST_02Field = value;
            }
        }

        public string FechadeRegistro
        {
            get
            {
                return this.fechadeRegistroField;
            }
            set
            {
                this.fechadeRegistroField = value;
            }
        }

        public long ID_Incidencia
        {
            get
            {
                return this.iD_IncidenciaField;
            }
            set
            {
                this.iD_IncidenciaField = value;
            }
        }

        public int ID_Procedimiento
        {
            get
            {
                return this.iD_ProcedimientoField;
            }
            set
            {
                this.iD_ProcedimientoField = value;
            }
        }

        public string ID_Almacen
        {
            get
            {
                return this.iD_AlmacenField;
            }
            set
            {
                this.iD_AlmacenField = value;
            }
        }

        public string ID_AlmacenDestino
        {
            get
            {
                return this.iD_AlmacenDestinoField;
            }
            set
            {
                this.iD_AlmacenDestinoField = value;
            }
        }

        public string ID_Cliente
        {
            get
            {
                return this.iD_ClienteField;
            }
            set
            {
                this.iD_ClienteField = value;
            }
        }

        public string ID_Entregalugar
        {
            get
            {
                return this.iD_EntregalugarField;
            }
            set
            {
                this.iD_EntregalugarField = value;
            }
        }

        public string NumeroOrden
        {
            get
            {
                return this.numeroOrdenField;
            }
            set
            {
                this.numeroOrdenField = value;
            }
        }

        public string FechaEntrega
        {
            get
            {
                return this.fechaEntregaField;
            }
            set
            {
                this.fechaEntregaField = value;
            }
        }
        public string observaciones
        {
            get
            {
                return this.observacionesField;
            }
            set
            {
                this.observacionesField = value;
            }
        }

        public string ReceiptID
        {
            get
            {
                return this.receiptIDField;
            }
            set
            {
                this.receiptIDField = value;
            }
        }
    }
    [XmlType(Namespace = "http://bellelio.com/")]
    [Serializable()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    public class WST_02Det
    {
        private string iD_PartidaField;
        private string claveProductoField;
        private string uPCField;
        private int cantidadField;
        private string loteField;

        public string ID_Partida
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

        public string Lote
        {
            get
            {
                return this.loteField;
            }
            set
            {
                this.loteField = value;
            }
        }
    }
}
