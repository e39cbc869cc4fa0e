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
    public class WST_05Det
    {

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

        public string NoCliente
        {
            get
            {
                return this.noClienteField;
            }
            set
            {
                this.noClienteField = value;
            }
        }

        public string RazonSocial
        {
            get
            {
                return this.razonSocialField;
            }
            set
            {
                this.razonSocialField = value;
            }
        }

        public string RFC
        {
            get
            {
                return this.rFCField;
            }
            set
            {
                this.rFCField = value;
            }
        }

        public string Id_EntregaLugar
        {
            get
            {
                return this.id_EntregaLugarField;
            }
            set
            {
                this.id_EntregaLugarField = value;
            }
        }

        public string Pais
        {
            get
            {
                return this.paisField;
            }
            set
            {
                this.paisField = value;
            }
        }

        public string Estado
        {
            get
            {
                return this.estadoField;
            }
            set
            {
                this.estadoField = value;
            }
        }

        public string Ciudad
        {
            get
            {
                return this.ciudadField;
            }
            set
            {
                this.ciudadField = value;
            }
        }

        public string DelegacionMunicipio
        {
            get
            {
                return this.delegacionMunicipioField;
            }
            set
            {
                this.delegacionMunicipioField = value;
            }
        }

        public string Calle
        {
            get
            {
                return this.calleField;
            }
            set
            {
                this.calleField = value;
            }
        }

        public string Colonia
        {
            get
            {
                return this.coloniaField;
            }
            set
            {
                this.coloniaField = value;
            }
        }

        public string CP
        {
            get
            {
                return this.cpField;
            }
            set
            {
                this.cpField = value;
            }
        }

        public string Contacto
        {
            get
            {
                return this.contactoField;
            }
            set
            {
                this.contactoField = value;
            }
        }

        public string Contacto2
        {
            get
            {
                return this.contacto2Field;
            }
            set
            {
                this.contacto2Field = value;
            }
        }

        public string Contacto3
        {
            get
            {
                return this.contacto3Field;
            }
            set
            {
                this.contacto3Field = value;
            }
        }

        public string Telefono
        {
            get
            {
                return this.telefonoField;
            }
            set
            {
                this.telefonoField = value;
            }
        }

        public string Telefono2
        {
            get
            {
                return this.telefono2Field;
            }
            set
            {
                this.telefono2Field = value;
            }
        }

        public string Telefono3
        {
            get
            {
                return this.telefono3Field;
            }
            set
            {
                this.telefono3Field = value;
            }
        }

        public string EntregaLugarCliente
        {
            get
            {
                return this.entregaLugarClienteField;
            }
            set
            {
                this.entregaLugarClienteField = value;
            }
        }
    }
}
