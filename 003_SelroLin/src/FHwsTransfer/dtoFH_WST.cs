using System;
using System.Xml;
using SelroLin.FHwsTransfer;

namespace SelroLin.FHwsTransfer
{
	/// <summary>
	/// Representa a la estructura de FH_WST_01
	/// </summary>
	[Serializable()]
	[System.ComponentModel.DesignerCategory("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://empresa.example/")]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	public class WST_01Cab
	{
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
		
		public Guid ID_Sesion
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
        public string ID_WST_01
        {
            get
            {
                return this.iD_WST_01Field;
            }
            set
            {
                this.iD_WST_01Field = value;
            }
        }
        public int ID_Entidad
        {
            get
            {
                return this.iD_EntidadField;
            }
            set
            {
                this.iD_EntidadField = value;
            }
        }

        public System.DateTime FechadeRegistro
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
        
        public string ID_Proveedor
        {
            get
            {
                return this.iD_ProveedorField;
            }
            set
            {
                this.iD_ProveedorField = value;
            }
        }

        public int ID_Estatus
        {
            get
            {
                return this.iD_EstatusField;
            }
            set
            {
                this.iD_EstatusField = value;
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
		public string Identificador
		{
			get
			{
				return this.identificadorField;
			}
			set
			{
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

	/// <summary>
	/// Representa a la estructura de FH_WST_06
	/// </summary>
	[Serializable()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://empresa.example/")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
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
