/*
 * Edits one product record on an ASP.NET Web Forms page. On the first request it fills the
 * dropdowns from lookup tables through oPers. It then loads the product named by the query string
 * "id" into the controls. On save it deletes the rows of the catalogo table in the session
 * database, inserts the form as one row, runs sp_CargaCatalogo, and does all three under one
 * transaction on dbConnection. Session values sServidor, sBase, glAlmacen and lang choose the
 * server and database, the extra fields shown or saved, the warehouse filter and the culture.
 */
using System;
using System.Data;
using System.Globalization;
using System.Web.UI.WebControls;

namespace SylaLio
{
	public class fh_producto : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.Label lbProducto;
		protected System.Web.UI.WebControls.Label lbProducto2;
		protected System.Web.UI.WebControls.TextBox txtNoProducto;
		protected System.Web.UI.WebControls.Label lblDescripcionEspañol;
		protected System.Web.UI.WebControls.TextBox txtDescripcionES;
		protected System.Web.UI.WebControls.Label lbDescripcion;
		protected System.Web.UI.WebControls.TextBox txtDescripcion;
		protected System.Web.UI.WebControls.Label lblDescripcionPortugues;
		protected System.Web.UI.WebControls.TextBox txtDescripcionPT;
		protected System.Web.UI.WebControls.Label lbFamilia;
		protected System.Web.UI.WebControls.DropDownList cboFamilia;
		protected System.Web.UI.WebControls.Label lbMocItemGroup;
		protected System.Web.UI.WebControls.TextBox txtColeccion;
		protected System.Web.UI.WebControls.Label lbMocItemType;
		protected System.Web.UI.WebControls.TextBox txtSubColeccion;
		protected System.Web.UI.WebControls.Label lbCostUnit;
		protected System.Web.UI.WebControls.TextBox txtCosto;
		protected System.Web.UI.WebControls.Label lbPesoUnitario;
		protected System.Web.UI.WebControls.TextBox txtPesoUnitario;
		protected System.Web.UI.WebControls.Label lbMedida;
		protected System.Web.UI.WebControls.TextBox txtMedida;
		protected System.Web.UI.WebControls.Label lbBussinesUnit;
		protected System.Web.UI.WebControls.DropDownList cboGrupo;
		protected System.Web.UI.WebControls.Label lbSerie;
		protected System.Web.UI.WebControls.CheckBox chkSerie;
		protected System.Web.UI.WebControls.Label lbMinimo;
		protected System.Web.UI.WebControls.TextBox txtMinimo;
		protected System.Web.UI.WebControls.Label lbMaximo;
		protected System.Web.UI.WebControls.TextBox txtMaximo;
		protected System.Web.UI.WebControls.Label lbComportamiento;
		protected System.Web.UI.WebControls.DropDownList cbo_Comportamiento;
		protected System.Web.UI.WebControls.Label lbMarca;
		protected System.Web.UI.WebControls.DropDownList cboMarca;
		protected System.Web.UI.WebControls.Label lbModelo;
		protected System.Web.UI.WebControls.TextBox txtModelo;
		protected System.Web.UI.WebControls.Label lbAlmacen;
		protected System.Web.UI.WebControls.DropDownList cboAlmacen;
		protected System.Web.UI.WebControls.Label lblcompany;
		protected System.Web.UI.WebControls.TextBox txtCompany;
		protected System.Web.UI.WebControls.Label lbConteReal;
		protected System.Web.UI.WebControls.TextBox txtConteReal;
		protected System.Web.UI.WebControls.Label lbNumeroCajas;
		protected System.Web.UI.WebControls.TextBox txtnumerocajas;
		protected System.Web.UI.WebControls.Label lbTemporada;
		protected System.Web.UI.WebControls.TextBox txtTemporada;
		protected System.Web.UI.WebControls.Label lbdepartamento;
		protected System.Web.UI.WebControls.TextBox txtdepartamento;
		protected System.Web.UI.WebControls.Label lblArancel;
		protected System.Web.UI.WebControls.TextBox txtArancel;
		protected System.Web.UI.WebControls.Label lbObservaciones;
		protected System.Web.UI.WebControls.TextBox txtObservaciones;
		protected System.Web.UI.WebControls.Label lblUpc;
		protected System.Web.UI.WebControls.TextBox txtUpc;
		protected System.Web.UI.WebControls.Label lblMaterialPeligroso;
		protected System.Web.UI.WebControls.TextBox txtMaterialPeligroso;
		protected System.Web.UI.WebControls.Label lblTelEmergenciaMEX;
		protected System.Web.UI.WebControls.TextBox txtTelEmergenciaMEX;
		protected System.Web.UI.WebControls.Label lblTelEmergenciaUSA;
		protected System.Web.UI.WebControls.TextBox txtTelEmergenciaUSA;
		protected System.Web.UI.WebControls.ImageButton imgRegresa;
		protected System.Web.UI.WebControls.ImageButton imgGuarda;
		protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;

		/// <summary>
		/// Result of the latest BuscaInfo call; MuestraProducto and both CargaCombo overloads
		/// overwrite it, so it only holds the last query's rows.
		/// </summary>
		private System.Data.DataSet dsDatos;
		/// <summary>
		/// Command text shared with EjecutaSQL, which runs whatever this holds, so every write must
		/// assign it just before calling EjecutaSQL.
		/// </summary>
		private string strSQL = "";
		private string str_cnx = "";
		/// <summary>
		/// Product key from the query string; an empty value leaves the form blank instead of
		/// loading a product.
		/// </summary>
		private string sNoProducto = "";
		/// <summary>
		/// Built on every request in Page_Load but opened only inside imgGuarda_Click; reads go
		/// through oPers instead.
		/// </summary>
		private System.Data.IDbConnection dbConnection = null;
		/// <summary>
		/// Used for reads and messages; imgGuarda_Click declares a local oPers that hides this
		/// field, and there it only calls ShowMessage and IsNumeric.
		/// </summary>
		private clsPersLorraVio oPers = new clsPersLorraVio();
		private clsMensajes oMensajes = new clsMensajes();

		public fh_producto()
		{
		}

		#region Eventos

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Requires sServidor and sBase in the session; oPers uses them to locate the database
			// for its lookups.
			oPers.Servidor = Session["sServidor"].ToString(); 
			oPers.DataBase = Session["sBase"].ToString().Trim(); 
			// Runs the page's client-side Valida() when focus leaves the maximum or minimum box,
			// before any server check.
			txtMaximo.Attributes.Add("onblur", "Valida();");
			txtMinimo.Attributes.Add("onblur", "Valida();");

			// Only the FH_GALROLOR database shows the UPC, hazardous material and emergency phone
			// fields; the save for that database also writes them.
			if (Session["sBase"].ToString().Trim()=="FH_GALROLOR")

			{
				lblUpc.Visible=true;
				txtUpc.Visible=true;
				lblMaterialPeligroso.Visible=true;
				txtMaterialPeligroso.Visible=true;
				lblMaterialPeligroso.Text="Material Peligroso";
				lblTelEmergenciaMEX.Visible=true;
				txtTelEmergenciaMEX.Visible=true;
				lblTelEmergenciaMEX.Text = "Telefono Emergencia MEX";
				lblTelEmergenciaUSA.Visible=true;
				txtTelEmergenciaUSA.Visible=true;
				lblTelEmergenciaUSA.Text = "Telefono Emergencia USA";

			}

			// Same server and database as oPers, with user and password from appSettings; the
			// connection is only constructed here and is not opened.
			str_cnx = "server='" + Session["sServidor"].ToString().Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim() +"'";
			dbConnection = new System.Data.SqlClient.SqlConnection(str_cnx);

			
			// The query string must carry id; an empty id means a new product.
			sNoProducto = Request.QueryString["id"].ToString();

			// Combos and messages load only on the first request; on postbacks the items come back
			// from view state, and reloading them would duplicate entries.
			if(!IsPostBack)
			{		
				cboFamilia.ClearSelection(); 
				CargaCombo(cboFamilia,"Familiapt");  
				cboGrupo.ClearSelection();
				CargaCombo(cboGrupo,"Grupo");
				cboMarca.ClearSelection();				
				// Value column Marca, text column descripcion; the filter drops rows whose Marca
				// is 0 or less.
				CargaCombo(cboMarca,"Marca","Marca,descripcion", " where Marca>0");					
				cboAlmacen.ClearSelection();				
				// glAlmacen appears to wrap a comma list in one extra character on each side.
				// Substring(1) drops the first character and the second Substring keeps the
				// original length minus 2, so "(3,5)" becomes "3,5" inside the in(...) filter.
				if(Session["glAlmacen"].ToString().Trim()=="")
					CargaCombo(cboAlmacen,"Almacen","almacen,Descripcion","");
						else
							CargaCombo(cboAlmacen,"Almacen","almacen,Descripcion","where almacen in(" + Session["glalmacen"].ToString().Trim().Substring(1).Substring(0, Session["glalmacen"].ToString().Trim().Length-2) + ")");
				
				// Loads this page's messages in the session language into CBO_Mensajes, where
				// later Aviso calls look them up by key.
				oMensajes.Idioma = Session["lang"].ToString();
				oMensajes.Pagina="fh_producto";
				oMensajes.Descripciones(Server.MapPath("mensajes.xml") , this.CBO_Mensajes);
						
				// Runs after the combos are filled because it selects items in them by text or
				// value.
				if(sNoProducto.Trim().Length>0)					
				{
					MuestraProducto(sNoProducto);
				} 
			}

			string sLanguage;
			sLanguage=Session["lang"].ToString();
			if (sLanguage!=null) 
			{ 
				if(Session["lang"] == null)  Session.Add("lang",sLanguage);
				if (sLanguage != "")
				{
					try
					{
						// UI culture uses the name as given; CurrentCulture goes through
						// CreateSpecificCulture, so a neutral name such as "es" becomes a specific
						// culture for number and date formatting.
						System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(sLanguage);
						System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(sLanguage);
					}
					catch
					{
						// An unknown culture name raises an exception here; the user sees a
						// message and the rest of Page_Load is skipped.
						oPers.ShowMessage("Idioma no soportado" , this);
						return;
					}
				}	
			}
		}

		#endregion
	
		#region Mostrar Producto

		/// <summary>
		/// Reads the product by its key and copies the first returned row into the controls. The
		/// inner joins to familiapt, IdiomaProducto and Idioma mean a product lacking a family or
		/// language row returns nothing, and the form stays as it was.
		/// </summary>
		private void MuestraProducto(string sProducto)
		{
			ListItem oItem=null;
			
			strSQL="select ClaveProducto Producto,p.Descripcion, f.Descripcion Familia,Collection MocItemGroup, SubCollection MocItemType, ";
			strSQL+=" Costo CostUnit,GrupoProducto BussinesUnit, SerieCliente Serie,Minimo, ";
			strSQL+=" Maximo,Marca,BSerie,modelo,PesoKilogramos,CompanyCode,contenidoreal,numerocajas,temporada,departamento, " ;
			strSQL+=" observaciones,upc,tamaño, MaterialPeligroso, TelefonoEmergenciaMex, TelefonoEmeregenciaUsa,idio.Descripcion DescripcionIdioma,[Descripcion_es-MX],[Descripcion_pt-br],Fraccion_Arancelaria" ;
			strSQL+=" from producto p" ;
			strSQL+=" inner join familiapt f on f.FamiliaPT=p.FamiliaPT" ;
			strSQL+=" inner join IdiomaProducto ip on ip.producto=p.producto" ;
			strSQL+=" inner join Idioma idio on idio.idioma=ip.idioma" ;
			// SqlTexto doubles quotes, so a key O'Neil is sent as 'O''Neil' and stays one literal.
			strSQL+=" where claveproducto='"+SqlTexto(sProducto)+"'";
			
			oPers.Sentencia =strSQL  ;			
			dsDatos=oPers.BuscaInfo();		
			if (dsDatos.Tables[0].Rows.Count > 0)
			{
				txtNoProducto.Text = dsDatos.Tables[0].Rows[0]["Producto"].ToString();
				txtDescripcion.Text = dsDatos.Tables[0].Rows[0]["descripcion"].ToString().Trim();			
				cboFamilia.ClearSelection();
				// The query returns the family description, not its code, so the match is by item
				// text; an unmatched text leaves "Sel." unselected and nothing selected.
				oItem=cboFamilia.Items.FindByText(dsDatos.Tables[0].Rows[0]["Familia"].ToString().Trim()); 
				if(oItem!=null)
					oItem.Selected=true; 			
				
				//Grupo de Negocio
				cboGrupo.ClearSelection();
				// GrupoProducto is matched against the items' text, not their values.
				oItem=cboGrupo.Items.FindByText(dsDatos.Tables[0].Rows[0]["BussinesUnit"].ToString().Trim()); 
				if(oItem!=null)
					oItem.Selected=true; 			
				
				txtColeccion.Text = dsDatos.Tables[0].Rows[0]["MocItemGroup"].ToString().Trim();
				txtSubColeccion.Text = dsDatos.Tables[0].Rows[0]["MocItemType"].ToString().Trim();
				txtCosto.Text = dsDatos.Tables[0].Rows[0]["CostUnit"].ToString().Trim();			
				// Only the exact value "S" checks the box; any other value, including an empty
				// one, leaves it unchecked.
				chkSerie.Checked =((dsDatos.Tables[0].Rows[0]["Serie"].ToString().Trim()=="S")?true:false);				
	
				txtMaximo.Text = dsDatos.Tables[0].Rows[0]["Maximo"].ToString().Trim();
				txtMinimo.Text = dsDatos.Tables[0].Rows[0]["Minimo"].ToString().Trim();
				txtPesoUnitario.Text = dsDatos.Tables[0].Rows[0]["PesoKilogramos"].ToString().Trim();
				txtCompany.Text = dsDatos.Tables[0].Rows[0]["CompanyCode"].ToString().Trim();

				txtConteReal.Text = dsDatos.Tables[0].Rows[0]["ContenidoReal"].ToString().Trim();

				txtnumerocajas.Text = dsDatos.Tables[0].Rows[0]["NumeroCajas"].ToString().Trim();
				txtTemporada.Text = dsDatos.Tables[0].Rows[0]["Temporada"].ToString().Trim();
				txtdepartamento.Text = dsDatos.Tables[0].Rows[0]["Departamento"].ToString().Trim();

				txtObservaciones.Text=dsDatos.Tables[0].Rows[0]["Observaciones"].ToString().Trim();

				txtUpc.Text=dsDatos.Tables[0].Rows[0]["upc"].ToString().Trim();
				txtMedida.Text=dsDatos.Tables[0].Rows[0]["tamaño"].ToString().Trim();

				txtMaterialPeligroso.Text=dsDatos.Tables[0].Rows[0]["MaterialPeligroso"].ToString().Trim();
				txtTelEmergenciaMEX.Text=dsDatos.Tables[0].Rows[0]["TelefonoEmergenciaMex"].ToString().Trim();
				txtTelEmergenciaUSA.Text=dsDatos.Tables[0].Rows[0]["TelefonoEmeregenciaUsa"].ToString().Trim();

				// Only FH_CALRANEX fills the Spanish and Portuguese descriptions; for other
				// databases they are cleared, matching the save, which writes them only for
				// FH_CALRANEX.
				if (Session["sBase"].ToString()=="FH_CALRANEX")
				{
					txtDescripcionPT.Text=dsDatos.Tables[0].Rows[0]["Descripcion_pt-br"].ToString().Trim();
					txtDescripcionES.Text=dsDatos.Tables[0].Rows[0]["Descripcion_es-MX"].ToString().Trim();
				}

				else

				{
					txtDescripcionPT.Text="";
					txtDescripcionES.Text="";
					
				}

				// A null tariff fraction leaves the textbox with whatever it held before.
				if (! dsDatos.Tables[0].Rows[0]["Fraccion_Arancelaria"].Equals(System.DBNull.Value))
				{
					txtArancel.Text=dsDatos.Tables[0].Rows[0]["Fraccion_Arancelaria"].ToString().Trim();
				}

				if(dsDatos.Tables[0].Rows[0]["modelo"].ToString().Trim()==null)
					{
						txtModelo.Text="";		
					}
				else
					{
						txtModelo.Text = dsDatos.Tables[0].Rows[0]["modelo"].ToString().Trim();
					}
				
				if(oItem!=null)
					oItem.Selected=true; 			
				
				cboMarca.ClearSelection();	
				// Brand and behaviour are matched by value, because CargaCombo stores the key
				// column as the item value.
				oItem=cboMarca.Items.FindByValue(dsDatos.Tables[0].Rows[0]["Marca"].ToString().Trim()); 
				if(oItem!=null)
					oItem.Selected=true; 			
				
				cbo_Comportamiento.ClearSelection();	
				oItem=cbo_Comportamiento.Items.FindByValue(dsDatos.Tables[0].Rows[0]["BSerie"].ToString().Trim()); 
				if(oItem!=null)
					oItem.Selected=true; 						
			}
		}

		/// <summary>
		/// Runs "select Campos from Tabla Filtro". It adds column 0 of each row as the item value
		/// and column 1 as its text, and Filtro must carry its own "where". The caller's
		/// ClearSelection does not remove items, so new items are appended to any already present.
		/// </summary>
		private void CargaCombo(DropDownList ocboDatos, string Tabla,string Campos, string Filtro)
		{
			ListItem oItem;
			oPers.Sentencia ="select "+ Campos +" from "+ Tabla+" "+Filtro ;
			
			dsDatos=oPers.BuscaInfo();		 
			
			foreach(System.Data.DataRow dr in dsDatos.Tables[0].Rows)
			{
				oItem = new ListItem(dr[1].ToString().Trim(),dr[0].ToString().Trim());
				ocboDatos.Items.Add(oItem);
			}
			// Appends the placeholder "Sel." with value -1 last and selects it, so an unchanged
			// combo posts -1. The save turns the warehouse placeholder into warehouse 1 and writes
			// -1 as the brand.
			oItem=new ListItem("Sel.","-1");
			ocboDatos.Items.Add(oItem); 
			oItem.Selected=true;				
		}	

		/// <summary>
		/// Same as the four-argument overload but selects every column, so the table's first two
		/// columns must be the key and the description.
		/// </summary>
		private void CargaCombo(DropDownList ocboDatos, string Tabla)
		{			
			oPers.Sentencia ="select * from "+ Tabla;			
			dsDatos=oPers.BuscaInfo();		 
			ListItem oItem;
			foreach(System.Data.DataRow dr in dsDatos.Tables[0].Rows)
			{
				oItem = new ListItem(dr[1].ToString().Trim(),dr[0].ToString().Trim());
				ocboDatos.Items.Add(oItem);
			}
			oItem=new ListItem("Sel.","-1");
			ocboDatos.Items.Add(oItem); 
			oItem.Selected=true;				
		}	

		#endregion
	
		#region SQL

		/// <summary>
		/// Runs strSQL as a non-query on dbConnection, which must already be open. It enlists in
		/// oTrans when one is given and returns the affected row count; exceptions reach the
		/// caller.
		/// </summary>
		int EjecutaSQL(IDbTransaction oTrans)
		{ 
			System.Data.IDbCommand dbCmd =new System.Data.SqlClient.SqlCommand();
			dbCmd.CommandText=strSQL;
			dbCmd.Connection=dbConnection;
			if (oTrans!=null)
			{            
				dbCmd.Transaction=oTrans;
			}          
			int returnValue=0;
			try
			{
				returnValue=dbCmd.ExecuteNonQuery();		
			}
			finally
			{
			}
			return returnValue;
		}

		/// <summary>
		/// Null passes through unchanged; otherwise each single quote is doubled so the value stays
		/// inside one quoted SQL literal.
		/// </summary>
		private static string SqlTexto(string sValor)
		{
			if (sValor == null) return sValor;
			return sValor.Replace("'", "''");
		}

		/// <summary>
		/// Checks that the text parses as a floating-point number in the invariant culture and
		/// returns the trimmed original text, not a reformatted number. "12.5" and "1e3" pass;
		/// "12,5" throws FormatException, which the save's catch turns into a rollback and the
		/// err_DataSaving message.
		/// </summary>
		private static string SqlNumero(string sValor)
		{
			double dValor;
			if (sValor == null || !double.TryParse(sValor.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out dValor))
				throw new FormatException("Valor numérico no válido: " + sValor);
			return sValor.Trim();
		}

		#endregion

		#region *Internacionalización*

		/// <summary>
		/// ASP.NET calls this before the controls load posted values, so the session culture is
		/// already in effect when they are parsed; Page_Load repeats the same steps later.
		/// </summary>
		protected override void InitializeCulture()
		{			
			string sLanguage=Session["lang"].ToString();
			if (sLanguage!=null) 
			{ 
				if (sLanguage != "")
				{
					try
					{
						System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(sLanguage);
						System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(sLanguage);
					}
					catch
					{
						oPers.ShowMessage("Idioma no soportado" , this);
						return;
					}
				}	
			}
		}

		#endregion

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			
			InitializeComponent();
			// Handlers are wired in InitializeComponent before base.OnInit, so they are attached
			// before the page raises its events.
			base.OnInit(e);
		}
        
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.imgRegresa.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresa_Click);
			this.imgGuarda.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuarda_Click);

		}
		#endregion

		#region Session


		/// <summary>
		/// Validates the form, then writes one catalogo row and runs sp_CargaCatalogo under a
		/// transaction. Every validation failure shows a message from CBO_Mensajes and returns
		/// before the connection is opened.
		/// </summary>
		private void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{	
			string sMarca="0";
			string sCosto="0";
			string sPeso="0";

			string sPesoUnit="0";
			string sNumcajas="0";
			string sContReal="0";			

			// Empty weight, box count and real content are sent as 0, so SqlNumero only sees user
			// text when something was typed.
			if (txtPesoUnitario.Text.Trim().Length==0) sPesoUnit="0";else sPesoUnit=txtPesoUnitario.Text.Trim();
			if (txtnumerocajas.Text.Trim().Length==0) sNumcajas="0";else sNumcajas=txtnumerocajas.Text.Trim();
			if (txtConteReal.Text.Trim().Length==0) sContReal="0";else sContReal=txtConteReal.Text.Trim();
			

			clsPersLorraVio oPers = new clsPersLorraVio();			


			// Every database except FH_GALDEVIA requires a minimum and a maximum that are numeric,
			// non-zero and ordered. For example, minimum 10 with maximum 5 fails the last check
			// with Err_MinValor.
			if(Session["sBase"].ToString().Trim()!="FH_GALDEVIA")

			{
				if (txtMaximo.Text.Trim()=="")
				{
					oPers.ShowMessage(oMensajes.Aviso("Err_ValMaximo",CBO_Mensajes) , this);
					return;
				}
		
				if (txtMinimo.Text.Trim()=="") 
				{
					oPers.ShowMessage(oMensajes.Aviso("Err_ValMinimo",CBO_Mensajes) , this);
					return;			
				}
		
			if(!oPers.IsNumeric(txtMaximo.Text))
			{
				oPers.ShowMessage(oMensajes.Aviso("Err_MaxValor",CBO_Mensajes) , this);
					return;			
			}
				
			if(!oPers.IsNumeric(txtMinimo.Text))
			{
				oPers.ShowMessage(oMensajes.Aviso("Err_MinValor",CBO_Mensajes) , this);
					return;			
			}

			// Convert.ToInt32 needs whole-number text here; both values are already known to be
			// non-empty and numeric.
			if (Convert.ToInt32(txtMaximo.Text)==0 || txtMaximo.Text.Trim().Length==0)
				{
					oPers.ShowMessage(oMensajes.Aviso("Err_MaxValor",CBO_Mensajes) , this);
					return;			
			}
				
			if (Convert.ToInt32(txtMinimo.Text)==0 || txtMinimo.Text.Trim().Length==0)
				{
					oPers.ShowMessage(oMensajes.Aviso("Err_MinValor",CBO_Mensajes) , this);
					return;			
				}
				
			if (Convert.ToInt32(txtMinimo.Text)>Convert.ToInt32(txtMaximo.Text))
				{
					oPers.ShowMessage(oMensajes.Aviso("Err_MinValor",CBO_Mensajes) , this);
					return;			
				}

			}
			// The description is required for every database, including FH_GALDEVIA.
			if (txtDescripcion.Text.Trim()=="")
			{
				oPers.ShowMessage("Debes Escribir la descripción" , this);
				return;
			}

			// An untouched brand combo yields "-1" from the "Sel." item, which is then written as
			// the brand.
			if(cboMarca.SelectedValue != null)
			{
				sMarca = cboMarca.SelectedValue;
			}

			if(txtModelo.Text.Trim()=="")
			{
				txtModelo.Text="";
			}

			int iAlmacen=1;
			// The placeholder is detected by its text "Sel.", not by its value -1.
			if(cboAlmacen.SelectedItem.Text=="Sel.")
			{
				iAlmacen=1; //Si no se especifica almacén, se asigna el almacén 1
			} 
			else iAlmacen=Convert.ToInt32(cboAlmacen.SelectedItem.Value);

			// For FH_GALDEVIA the minimum and maximum may still be empty, so they default to "0"
			// like the cost.
			if(txtCosto.Text.Trim().Length==0) sCosto="0";else sCosto=txtCosto.Text;	
			string sMaximo=(txtMaximo.Text.Trim().Length==0) ? "0" : txtMaximo.Text;
			string sMinimo=(txtMinimo.Text.Trim().Length==0) ? "0" : txtMinimo.Text;
			// Opened only here, and closed in the finally block whether or not the save succeeds.
			dbConnection.Open();	
			IDbTransaction oTrans=dbConnection.BeginTransaction();													
			try
			{				
				//Borrar toda la tabla para la base FENRADEX (para procesar todos los productos nuevamente con el SP)
				//Primero, borramos la tabla de catalogo
				strSQL="Delete  from "+Session["sBase"].ToString().Trim()+"..catalogo";
				EjecutaSQL(oTrans);
				// Each database gets its own column list. FH_GALROLOR adds hazardous material and
				// emergency phones, FH_CALRANEX adds the Spanish and Portuguese descriptions and
				// the tariff fraction, and all others use the base columns.
				if (Session["sBase"].ToString().Trim()=="FH_GALROLOR")

				{
					strSQL="insert into "+Session["sBase"].ToString().Trim()+"..catalogo (Almacen,Codigo,";
					strSQL+=" Descripcion,Familiapt,Collection,SubCollection,Departamento,SerieCliente,";
					strSQL+=" GrupoProducto,Maximo,Minimo,Marca,Bserie,Modelo, Costo,PesoKilogramos,CompanyCode,contenidoreal,";
					strSQL+="numerocajas,temporada,observaciones,tamaño,upc,MaterialPeligroso, TelefonoEmergenciaMex, TelefonoEmeregenciaUsa) values ";
					strSQL+=" ("+iAlmacen.ToString()+",'"+SqlTexto(txtNoProducto.Text)+"','"+SqlTexto(txtDescripcion.Text)+"','"+SqlTexto(cboFamilia.SelectedValue)+"','";					
					strSQL+=SqlTexto(txtColeccion.Text)+"','"+SqlTexto(txtSubColeccion.Text)+"','"+SqlTexto(txtdepartamento.Text.Trim())+"','";
					strSQL+=(chkSerie.Checked ? "S" : "N")+"','"+SqlTexto(cboGrupo.SelectedValue)+"',"+SqlNumero(sMaximo)+","+SqlNumero(sMinimo)+","+SqlNumero(sMarca);
					strSQL+=",'"+SqlTexto(cbo_Comportamiento.SelectedValue)+"','"+SqlTexto(txtModelo.Text)+"',"+SqlNumero(sCosto)+","+SqlNumero(sPesoUnit)+",'"+SqlTexto(txtCompany.Text)+"',";
					strSQL+=SqlNumero(sContReal)+","+SqlNumero(sNumcajas)+",'"+SqlTexto(txtTemporada.Text)+"','"+SqlTexto(txtObservaciones.Text)+"','"+SqlTexto(txtMedida.Text.Trim())+"','"+SqlTexto(txtUpc.Text.Trim())+"','"+SqlTexto(txtMaterialPeligroso.Text.Trim())+"','"+SqlTexto(txtTelEmergenciaMEX.Text.Trim())+"','"+SqlTexto(txtTelEmergenciaUSA.Text.Trim())+"')";
					EjecutaSQL(oTrans);
				}

				else
				{


					if (Session["sBase"].ToString().Trim()!="FH_CALRANEX" )
					{
							
					strSQL="insert into "+Session["sBase"].ToString().Trim()+"..catalogo (Almacen,Codigo,";
                    strSQL+=" Descripcion,Familiapt,Collection,SubCollection,Departamento,SerieCliente,";
					strSQL+=" GrupoProducto,Maximo,Minimo,Marca,Bserie,Modelo, Costo,PesoKilogramos,CompanyCode,contenidoreal,numerocajas,temporada,observaciones,tamaño,upc) values ";
				    strSQL+=" ("+iAlmacen.ToString()+",'"+SqlTexto(txtNoProducto.Text)+"','"+SqlTexto(txtDescripcion.Text)+"','"+SqlTexto(cboFamilia.SelectedValue)+"','";					
					strSQL+=SqlTexto(txtColeccion.Text)+"','"+SqlTexto(txtSubColeccion.Text)+"','"+SqlTexto(txtdepartamento.Text.Trim())+"','";
					strSQL+=(chkSerie.Checked ? "S" : "N")+"','"+SqlTexto(cboGrupo.SelectedValue)+"',"+SqlNumero(sMaximo)+","+SqlNumero(sMinimo)+","+SqlNumero(sMarca);
					strSQL+=",'"+SqlTexto(cbo_Comportamiento.SelectedValue)+"','"+SqlTexto(txtModelo.Text)+"',"+SqlNumero(sCosto)+","+SqlNumero(sPesoUnit)+",'"+SqlTexto(txtCompany.Text)+"',";
					strSQL+=SqlNumero(sContReal)+","+SqlNumero(sNumcajas)+",'"+SqlTexto(txtTemporada.Text)+"','"+SqlTexto(txtObservaciones.Text)+"','"+SqlTexto(txtMedida.Text.Trim())+"','"+SqlTexto(txtUpc.Text.Trim())+"')";
					}

					else 
					{
						strSQL="insert into "+Session["sBase"].ToString().Trim()+"..catalogo (Almacen,Codigo,";
                        strSQL+=" Descripcion,Familiapt,Collection,SubCollection,Departamento,SerieCliente,";
					    strSQL+=" GrupoProducto,Maximo,Minimo,Marca,Bserie,Modelo, Costo,PesoKilogramos,CompanyCode,contenidoreal,numerocajas,temporada,observaciones,tamaño,upc,";
						strSQL+=" Descripcion_ES,Descripcion_PT,Fraccion_Arancelaria)";
				        strSQL+=" values("+iAlmacen.ToString()+",'"+SqlTexto(txtNoProducto.Text)+"','"+SqlTexto(txtDescripcion.Text)+"','"+SqlTexto(cboFamilia.SelectedValue)+"','";					
					    strSQL+=SqlTexto(txtColeccion.Text)+"','"+SqlTexto(txtSubColeccion.Text)+"','"+SqlTexto(txtdepartamento.Text.Trim())+"','";
					    strSQL+=(chkSerie.Checked ? "S" : "N")+"','"+SqlTexto(cboGrupo.SelectedValue)+"',"+SqlNumero(sMaximo)+","+SqlNumero(sMinimo)+","+SqlNumero(sMarca);
					    strSQL+=",'"+SqlTexto(cbo_Comportamiento.SelectedValue)+"','"+SqlTexto(txtModelo.Text)+"',"+SqlNumero(sCosto)+","+SqlNumero(sPesoUnit)+",'"+SqlTexto(txtCompany.Text)+"',";
					    strSQL+=SqlNumero(sContReal)+","+SqlNumero(sNumcajas)+",'"+SqlTexto(txtTemporada.Text)+"','"+SqlTexto(txtObservaciones.Text)+"','"+SqlTexto(txtMedida.Text.Trim())+"','"+SqlTexto(txtUpc.Text.Trim())+"','";
						strSQL+=SqlTexto(txtDescripcionES.Text.Trim())+"','"+SqlTexto(txtDescripcionPT.Text.Trim())+"','"+SqlTexto(txtArancel.Text.Trim())+"')";
					}
					EjecutaSQL(oTrans);
				}
				// Runs in the same transaction, so the commit happens only after the delete, the
				// insert and the procedure all succeed.
				strSQL="Exec "+Session["sBase"].ToString().Trim()+"..sp_CargaCatalogo";
				EjecutaSQL(oTrans);				
				oTrans.Commit();
				oPers.ShowMessage(oMensajes.Aviso("err_Ok",CBO_Mensajes) , this);

			}
			catch(Exception err)
			{
				oTrans.Rollback(); 	
				// A failure whose message names this foreign key is reported as a missing
				// warehouse; any other error shows err_DataSaving with its message, single quotes
				// turned into hyphens.
				if (err.Message.IndexOf("FK__Existenci__Almac__60882BD5")!=-1)
				{
					oPers.ShowMessage("No es posible guardar datos:\nDebe seleccionar el almacen" , this);
				} 
				else
				{
					oPers.ShowMessage(oMensajes.Aviso("err_DataSaving",CBO_Mensajes) + "\n" + err.Message.Replace("'" ,"-") , this);
				}				
			}
			finally
			{ dbConnection.Close(); }
			oPers=null;
		}
		#endregion

		#region "Cancelar"
		private void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Leaves without saving and returns to FH_CatProductos.aspx.
			Response.Redirect("FH_CatProductos.aspx");		
		}

		#endregion

	}
}
