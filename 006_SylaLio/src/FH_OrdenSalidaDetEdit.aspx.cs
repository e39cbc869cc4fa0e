/*
 * Edits one product line of an outbound order held in session. A product key is looked up first
 * among the order's own lines and then among the products stocked in the session warehouse, and
 * the result fills the entry boxes and the stock figures. Saving checks the boxes and turns the
 * numbers into culture-independent text. It then sends them, with the product key, series, user
 * and warehouse, to Sp_WebOrdenSalidaDetEdit. After a successful save the line and the parent
 * window's frames are reloaded, and a notification goes out when the order's total purchase
 * quantity changed.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.Sql;
using System.Globalization;
using System.Threading;

namespace SylaLio
{
	public class FH_OrdenSalidaDetEdit : System.Web.UI.Page
	{
		/// <summary>
		/// Server and database names, copied from session on every load and used for every query on
		/// this page.
		/// </summary>
		private string lsServidor; 
		private string lsBase ;
		/// <summary>
		/// Id of the logged-in user, passed to the stored procedure on save.
		/// </summary>
		private string lsIdPersona;

		private string lsOrden;
		private string lsProducto;
		private string lsAccion;
		/// <summary>
		/// Id of the outbound order being edited, read from session and trimmed; every query and
		/// the save command are limited to this order.
		/// </summary>
		private string ls_Id_OrdenSalida;
		
		protected System.Web.UI.WebControls.TextBox Ed_Cantidad;
		protected System.Web.UI.WebControls.TextBox Ed_Serie;
		protected System.Web.UI.WebControls.TextBox Ed_TipoCambio;
		protected System.Web.UI.WebControls.TextBox Ed_Costo;
		protected System.Web.UI.WebControls.TextBox Ed_Compra;
		protected System.Web.UI.WebControls.TextBox Ed_Existencia;
		protected System.Web.UI.WebControls.TextBox Ed_Disponible;
		protected System.Web.UI.WebControls.TextBox Ed_Apartado;
		protected System.Web.UI.WebControls.TextBox Ed_PartidaApartado;
		protected System.Web.UI.WebControls.ImageButton imgGuarda;
		protected System.Web.UI.WebControls.TextBox Ed_Producto;
		protected System.Web.UI.WebControls.ImageButton ImgbuscaProd;
		protected System.Web.UI.WebControls.ImageButton imgCatProductos;
		protected System.Web.UI.WebControls.DropDownList cmbProducto;
		protected System.Web.UI.WebControls.TextBox Ed_IdOrdenCompra;
		protected System.Web.UI.WebControls.Label lblProducto;
		protected System.Web.UI.WebControls.LinkButton linkButton1;
		protected System.Web.UI.WebControls.LinkButton linkButton2;
		protected System.Web.UI.HtmlControls.HtmlForm FORM1;
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.Label lbExistencia;
		protected System.Web.UI.WebControls.Label LbApartado;
		protected System.Web.UI.WebControls.Label LbDisponible;
		protected System.Web.UI.WebControls.Label LbSolicitada;
		protected System.Web.UI.WebControls.Label LbApartada;
		protected System.Web.UI.WebControls.Label LbCompra;
		protected System.Web.UI.WebControls.Label LbTipoCambio;
		protected System.Web.UI.WebControls.Label LbCostoUnitario;
		protected System.Web.UI.WebControls.Label LbSerieFabrica;
		/// <summary>
		/// Configured with the session server and database in Page_Load; used for permissions and
		/// messages.
		/// </summary>
		private clsPersLorraVio oPers = new clsPersLorraVio();
        /// <summary>
        /// Gives localized message text by key; it only works after Page_Load has set the language
        /// and page name and loaded the descriptions into CBO_Mensajes.
        /// </summary>
        private clsMensajes oMensajes = new clsMensajes();
		//Para Traducción
		protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;

		/// <summary>
		/// Runs on every request, including postbacks, so the fields below are refreshed before any
		/// click handler uses them. Each Session value read here must already exist, or ToString on
		/// it throws.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Poner aquí el código de usuario para inicializar la página
			//Guarda el estatus de la pagina
			Session["AfectoInventario"] = "1";


            // The helper gets the same server and database as the page's own fields, so its
            // permission checks reach the same data as the queries.
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
            oMensajes.Idioma = Session["lang"].ToString();
            oMensajes.Pagina = "FH_OrdenSalidaDetEdit";
            //Idioma
            oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);
            
            // Read before any handler runs because every query and the save command depend on it.
            ls_Id_OrdenSalida=Session["Id_OrdenSalida"].ToString().Trim();
			lsServidor=Session["sServidor"].ToString();
			lsBase=Session["sBase"].ToString();
			lsIdPersona = Session["Id_persona"].ToString();
			
			//Valida que la salida no este procesada
			if (Session["EstatusSalida"].ToString().Trim() == "PROCESADA")
			{
				this.imgGuarda.Visible = false;
			}
			
			// First request only: set the title, preselect a product and apply permissions;
			// postbacks keep these through the page state.
			if  (!IsPostBack) 
			{		 
				 // The session incident id is appended to the existing title text.
				 this.lbTitulo.Text = this.lbTitulo .Text + " " + Session["Id_Incidencia"].ToString();
				 
				 // A product key in the query string preselects that product on first load, e.g.
				 // SalidaClaveProducto=ABC runs BuscaProducto("ABC").
				 if ((Request.QueryString["SalidaClaveProducto"] != null))
				 {
					 BuscaProducto(Request.QueryString["SalidaClaveProducto"]);
				 }
				//Carga permisos  
				oPers.PermisosxPersona(this ,Session["sRol"].ToString()  , Session["Entidad"].ToString() , Session["Id_persona"].ToString());
				 

			}
			string lsCultureSelect;

			// Sets the thread culture again after load; this culture decides how NumeroSql reads
			// decimal numbers typed by the user.
			lsCultureSelect = Session["lang"].ToString();
            if (lsCultureSelect != null)
            {
                if (Session["lang"] == null)
                    Session.Add("lang", lsCultureSelect);

                if (lsCultureSelect != "")
                {
                    try
                    {
                        // An unknown culture name throws here; the catch shows a message and ends
                        // Page_Load without changing the culture.
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(lsCultureSelect);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(lsCultureSelect);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
		}

		/// <summary>
		/// ASP.NET calls this before Load, so controls and postback values are handled under the
		/// session language from the start of the request.
		/// </summary>
		protected override void InitializeCulture()
		{
			string lsCultureSelect;

			lsCultureSelect = Session["lang"].ToString();
			
            if (lsCultureSelect != null)
			{
                if (lsCultureSelect != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(lsCultureSelect);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(lsCultureSelect);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
			}
		}

		#region Código generado por el Diseñador de Web Forms
		/// <summary>
		/// InitializeComponent runs before base.OnInit so the event handlers are attached before
		/// the Load event fires.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: esta llamada es requerida por el Diseñador de Web Forms ASP.NET.
			//
			InitializeComponent();
			base.OnInit(e);

		}
		
		/// <summary>
		/// Método necesario para admitir el Diseñador. No se puede modificar
		/// el contenido del método con el editor de código.
		/// </summary>
		private void InitializeComponent()
		{    
			this.imgGuarda.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuarda_Click);
			this.ImgbuscaProd.Click += new System.Web.UI.ImageClickEventHandler(this.ImgbuscaProd_Click);
			this.imgCatProductos.Click += new System.Web.UI.ImageClickEventHandler(this.imgCatProductos_Click);
			this.cmbProducto.SelectedIndexChanged += new System.EventHandler(this.cmbProducto_SelectedIndexChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		
		/// <summary>
		/// Checks the form in a fixed order and stops at the first failure with a localized
		/// message. Blank money and reservation boxes become "0" first, so only the product and
		/// quantity are required.
		/// </summary>
		private void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			clsPersLorraVio localPers = new clsPersLorraVio();
			
			if  (this.Ed_Producto.Text.Trim() == "")
			{					
				localPers.ShowMessage(oMensajes.Aviso("Err_Producto",CBO_Mensajes),this);
				return;
			}	
			if  (this.Ed_PartidaApartado.Text.Trim() == "")
			{					
				this.Ed_PartidaApartado.Text = "0";
			}

			if  (this.Ed_Compra.Text.Trim().Length == 0 )
			{					
				this.Ed_Compra.Text = "0";
			}

			if  (this.Ed_TipoCambio.Text.Trim().Length == 0 )
			{					
				this.Ed_TipoCambio.Text = "0";
			}

			if  (this.Ed_Costo.Text.Trim().Length == 0 )
			{					
				this.Ed_Costo.Text = "0";
			}
				
			
			// The description label is set only when BuscaProducto found the key in the order or
			// in the warehouse; BuscaProducto resets it to a single space, which trims to empty. A
			// key found in neither place therefore cannot be saved.
			if  (this.lblProducto.Text.Trim().Length == 0 )
			{					
				localPers.ShowMessage(oMensajes.Aviso("Err_Producto",CBO_Mensajes),this);
				return;
			}	
			
			if  (!localPers.IsNumeric(this.Ed_Cantidad.Text.Trim()) )
			{					
				localPers.ShowMessage(oMensajes.Aviso("Err_Cantidad",CBO_Mensajes),this);
				return;
			}	

			if  (!localPers.IsNumeric(this.Ed_PartidaApartado.Text.Trim()) )
			{					
				localPers.ShowMessage(oMensajes.Aviso("Err_CantidadApartada",CBO_Mensajes),this);
				return;
			}	

			if  (!localPers.IsNumeric(this.Ed_Compra.Text.Trim()) )
			{					
				localPers.ShowMessage(oMensajes.Aviso("Err_CantidadCompra",CBO_Mensajes),this);
				return;
			}

			if  (!localPers.IsNumeric(this.Ed_TipoCambio.Text.Trim()) )
			{					
				localPers.ShowMessage(oMensajes.Aviso("Err_CantidadCompra",CBO_Mensajes),this);
				return;
			}

			if  (!localPers.IsNumeric(this.Ed_Costo.Text.Trim()) )
			{					
				localPers.ShowMessage(oMensajes.Aviso("Err_Costo",CBO_Mensajes),this);
				return;
			}
				
			
			// The reserved quantity may not exceed the on-hand stock loaded by Existencia:
			// reserved 5 with stock 3 gives Err_ExcedeExistencia.
			if  (Convert.ToDecimal(this.Ed_PartidaApartado.Text) > Convert.ToDecimal(this.Ed_Existencia.Text) )
			{	
					
				localPers.ShowMessage(oMensajes.Aviso("Err_ExcedeExistencia",CBO_Mensajes),this);
				return;
			}
			
			
			if  (this.Ed_PartidaApartado.Text.Trim().Length == 0 || !localPers.IsNumeric(this.Ed_PartidaApartado.Text) )
			{					
				localPers.ShowMessage(oMensajes.Aviso("Err_CantidadApartada",CBO_Mensajes),this);
				return;
			}
			
			
			
			// Nor may it exceed the requested quantity: reserved 5 with a requested 4 gives
			// Err_ExcedeSol, while reserved 4 with a requested 4 passes.
			if  (Convert.ToDecimal(this.Ed_PartidaApartado.Text) > Convert.ToDecimal(this.Ed_Cantidad.Text) )
			{		
				
				localPers.ShowMessage(oMensajes.Aviso("Err_ExcedeSol",CBO_Mensajes),this);
				return;
			}

			if (this.Ed_TipoCambio.Text.Trim() == "")
				this.Ed_TipoCambio.Text = "0";

			if (this.Ed_Costo.Text.Trim() == "")
				this.Ed_Costo.Text = "0";

			if (this.Ed_Compra.Text.Trim() == "")
				this.Ed_Compra.Text = "0";

			// Each number is parsed with the current culture and rewritten in invariant form, so
			// the command text always uses a dot as the decimal separator.
			string lsCantidad, lsTipoCambio, lsCosto, lsCompra, lsPartidaApartado;
			if (!NumeroSql(Ed_Cantidad.Text, out lsCantidad))
			{
				localPers.ShowMessage(oMensajes.Aviso("Err_Cantidad",CBO_Mensajes),this);
				return;
			}
			if (!NumeroSql(Ed_TipoCambio.Text, out lsTipoCambio))
			{
				localPers.ShowMessage(oMensajes.Aviso("Err_CantidadCompra",CBO_Mensajes),this);
				return;
			}
			if (!NumeroSql(Ed_Costo.Text, out lsCosto))
			{
				localPers.ShowMessage(oMensajes.Aviso("Err_Costo",CBO_Mensajes),this);
				return;
			}
			if (!NumeroSql(Ed_Compra.Text, out lsCompra))
			{
				localPers.ShowMessage(oMensajes.Aviso("Err_CantidadCompra",CBO_Mensajes),this);
				return;
			}
			if (!NumeroSql(this.Ed_PartidaApartado.Text, out lsPartidaApartado))
			{
				localPers.ShowMessage(oMensajes.Aviso("Err_CantidadApartada",CBO_Mensajes),this);
				return;
			}

			// Total purchase quantity of the whole order before saving; it is compared with the
			// total after saving to find out whether this save changed any purchase.
			decimal ldCantComp = 0;
			string lsSQl = "Select Isnull(Sum(Osd_Compra),0) CantCompra from Ordensalidadetalle  with (nolock) where id_ordensalida = " + ls_Id_OrdenSalida;
			System.Data.DataTable DT1 = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase,lsSQl);
			if(DT1.Rows.Count > 0)
			{
				ldCantComp = Convert.ToDecimal( DT1.Rows[0]["CantCompra"].ToString().Trim());
			}

			// The arguments are, in order: order id, product key, quantity, the constant 1, user
			// id, series, exchange rate, cost, purchase, reserved quantity and session warehouse.
			// Single quotes in the product key and series are doubled so they stay inside their
			// SQL string literals. A return value of 0 is treated as success.
			int liRetVal = principal.SSQL(lsServidor ,lsBase,
				"Sp_WebOrdenSalidaDetEdit " + ls_Id_OrdenSalida + ",'" 
				+ Ed_Producto.Text.Replace("'", "''") + "'," 

				+ lsCantidad + ",1," 
				+ lsIdPersona + ",'" 
				+ Ed_Serie.Text.Replace("'", "''") + "'," 

				+ lsTipoCambio + "," 
				+ lsCosto + "," 
				+ lsCompra + ","
				+ lsPartidaApartado + ","
				+ Session["AlmacenSCab"].ToString()
				);
			//Siempre limpia el control para lograr el dato actualizado
			
			if(liRetVal == 0)
			{
				// Reloads the boxes from the database so they show the stored values, including
				// the reserved quantity as summed by LLenaObjetos.
				BuscaProducto(Ed_Producto.Text.Trim());
				//Actualiza los iFrames
				RegisterStartupScript("FrameRefresh5","<script languaje=javascript>window.parent.frames[1].location='FH_ordensalidadet.aspx';</script>");
				RegisterStartupScript("FrameRefresh6","<script languaje=javascript>window.parent.frames[2].location='FH_apartado.aspx';</script>");
				RegisterStartupScript("FrameRefresh7","<script languaje=javascript>window.parent.frames[3].location='FH_disponible.aspx';</script>");
				

				localPers.ShowMessage(oMensajes.Aviso("Err_Guardar",CBO_Mensajes),this);

				decimal ldCantCompActual=0;
				// Runs the same total query again after the save.
				DT1 = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase,lsSQl);
				if(DT1.Rows.Count > 0)
				{
					ldCantCompActual = Convert.ToDecimal( DT1.Rows[0]["CantCompra"].ToString().Trim());
				}

				//valida si hubo compra en esta línea
				if (ldCantCompActual != ldCantComp)
				{
					//Envia notificación
					localPers =new clsPersLorraVio();	
					localPers.EsHtml = true;
					localPers.Servidor = Session["sServidor"].ToString();
					localPers.DataBase = Session["sBase"].ToString();
					string lsMensaje =  " " + localPers.EnviaNotificacion("C",Session["Entidad"].ToString(),Ed_IdOrdenCompra.Text,Session["Lang"].ToString());
					localPers.ShowMessage(lsMensaje,this);
					localPers=null;
					
				}

			}
			else
			{
					
				localPers.ShowMessage(oMensajes.Aviso("Err_NoGuardar",CBO_Mensajes),this);
			}
			
			localPers=null;

			
		}

		/// <summary>
		/// Returns false, with a null output, for null text or text that is not a number in the
		/// current culture. Otherwise it outputs the value in invariant form: under a culture that
		/// uses a comma for decimals, "1.234,5" becomes "1234.5".
		/// </summary>
		private static bool NumeroSql(string fsTexto, out string fsNumero)
		{
			decimal ldValor;
			fsNumero = null;
			if (fsTexto == null || !decimal.TryParse(fsTexto.Trim(), NumberStyles.Number, CultureInfo.CurrentCulture, out ldValor))
				return false;
			fsNumero = ldValor.ToString(CultureInfo.InvariantCulture);
			return true;
		}

		private void Ed_Producto_TextChanged(object sender, System.EventArgs e)
		{
			
		}

		/// <summary>
		/// The list item values are product keys, so choosing an item loads that product the same
		/// way as typing its key.
		/// </summary>
		private void cmbProducto_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.BuscaProducto(this.cmbProducto.SelectedValue);
		}

		/// <summary>
		/// Loads products that have a stock row in the session warehouse. Each entry shows the
		/// trimmed key padded to 20 characters, two spaces and the description, so descriptions
		/// line up, and one extra fixed row is added. The list is sorted by that display text.
		/// </summary>
		private void LlenaComboProductos()
		{

			string ls_SQL = "SELECT p.producto, claveproducto,Substring(ltrim(rtrim(claveproducto))+'                    ',1,20) + '  ' +ip.descripcion Descripcion FROM producto p  with (nolock)  INNER JOIN idiomaproducto ip  with (nolock) ON p.producto = ip.producto INNER JOIN Existencia e  with (nolock) ON e.Almacen = " + Session["AlmacenSCab"].ToString() + " And e.Producto = p.Producto  Union Select 88888,'Sin Seleccion','Sin Seleccion' Order by 3";
			
			this.cmbProducto.DataTextField = "descripcion";   
			this.cmbProducto.DataValueField = "claveproducto";                                            
			this.cmbProducto.DataSource = clsPersLorraVio.BuscaInfoTabla(this.lsServidor ,this.lsBase ,ls_SQL).DefaultView; 
			// DataBind on the page binds every data-bound control on it, not only the list.
			this.DataBind();

		}
		
		/// <summary>
		/// Returns 1 and fills the boxes from the first matching row when the product key already
		/// belongs to a line of the current order; otherwise it returns 0 and changes nothing. Keys
		/// are compared trimmed.
		/// </summary>
		private int LLenaObjetos(string fsProducto)
		{
			System.Data.DataTable DT1;
			int retVal=0;
			// Llena las líneas de detalle de la incidencia
			string lsSQL =   "select p.Producto,Osd_Cantidad,Claveproducto,Osd_Serie,Osd_TipoCambio,Osd_PrecioUnitario,Osd_Compra, Isnull(ap.PartidaApartado,0)PartidaApartado,s.Id_ordenCompra,ip.Descripcion,d.Id_OrdenSalidaDetalle "
				+ " from ordensalidadetalle d  with (nolock) "
                + "	inner join Producto p  with (nolock) on d.producto = p.producto  "
                + "  INNER JOIN idiomaproducto ip  with (nolock) ON p.producto = ip.producto"
				+ "	inner join OrdenSalida s  with (nolock) on s.Id_ordenSalida = d.Id_ordenSalida "
				+ "	Left Outer Join (select Id_OrdenSalidaDetalle,Sum(Isnull(Oda_Cantidad,0)) PartidaApartado from ordensalidadetalleApartado  with (nolock)  Group By Id_OrdenSalidaDetalle ) ap   "
				+	" On ap.Id_OrdenSalidaDetalle = d.Id_OrdenSalidaDetalle "
				+	"	Where s.Id_OrdenSalida = " + ls_Id_OrdenSalida
				+	" And ltrim(rtrim(p.ClaveProducto)) = '" + fsProducto.Replace("'", "''") + "'";

			DT1 =clsPersLorraVio.BuscaInfoTabla(lsServidor,lsBase,lsSQL);
			if (DT1.Rows.Count > 0)
			{
				this.Ed_Producto.Text = DT1.Rows[0]["ClaveProducto"].ToString();		
				this.lblProducto.Text = DT1.Rows[0]["Descripcion"].ToString();
				// Session.Add replaces any earlier value, so these keys always describe the line
				// loaded last.
				Session.Add("Id_Producto", DT1.Rows[0]["Producto"].ToString());
				Session.Add("Id_OrdenSalidaDetalle", DT1.Rows[0]["Id_OrdenSalidaDetalle"].ToString());
				this.Ed_Cantidad.Text = DT1.Rows[0]["Osd_Cantidad"].ToString().Trim();  
				this.Ed_Serie.Text = DT1.Rows[0]["Osd_Serie"].ToString().Trim();
				this.Ed_TipoCambio.Text = DT1.Rows[0]["Osd_TipoCambio"].ToString().Trim();
				this.Ed_Costo.Text = DT1.Rows[0]["Osd_PrecioUnitario"].ToString().Trim();
				this.Ed_Compra.Text = DT1.Rows[0]["Osd_Compra"].ToString().Trim();
				this.Ed_PartidaApartado.Text = DT1.Rows[0]["PartidaApartado"].ToString().Trim();
				this.Ed_IdOrdenCompra.Text = DT1.Rows[0]["Id_ordenCompra"].ToString().Trim();

				retVal=1;
				// Stock figures are loaded only for a product found in the order.
				Existencia(fsProducto);
			}

		return(retVal);
		}

		private void ImgbuscaProd_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			BuscaProducto(Ed_Producto.Text.Trim());
		}

		/// <summary>
		/// Clears every box to its default before searching, so a key that is not found leaves
		/// zeros and a blank description.
		/// </summary>
		private void BuscaProducto(string fsClaveProducto)
		{
			Ed_Producto.Text=fsClaveProducto;
			Session.Add("ClaveProducto", fsClaveProducto);
			Ed_Cantidad.Text = "0";  
			Ed_Serie.Text = ""; 
			Ed_TipoCambio.Text = "0";  
			Ed_Costo.Text = "0";  
			Ed_Compra.Text = "0";  
			Ed_PartidaApartado.Text = "0";
			Ed_IdOrdenCompra.Text = "0";
			this.lblProducto.Text = " ";
			//Busca datos en orden detalle


			//Si no hay datos con la clave en la orden busca en catalogo de productos
			if (this.LLenaObjetos(fsClaveProducto) == 0)
			{
				System.Data.DataTable DT1;
                // Only products with a stock row in the session warehouse are found here.
                string lsSQL = "SELECT Descripcion as producto, claveproducto from producto p  with (nolock)  INNER JOIN Existencia e  with (nolock) ON e.Almacen = " + Session["AlmacenSCab"].ToString() + " And e.Producto = p.Producto  where claveproducto='" + fsClaveProducto.Replace("'", "''") + "'";

				DT1 =clsPersLorraVio.BuscaInfoTabla(lsServidor,lsBase,lsSQL);
				if (DT1.Rows.Count > 0)
				{
						this.lblProducto.Text = DT1.Rows[0]["Producto"].ToString().Trim();
						Existencia(fsClaveProducto);
				}
			}
		}

		/// <summary>
		/// Loads on-hand stock, located quantity (sum of Ubicacionpt) and reserved quantity (sum of
		/// ApartadoPt) for the product in the session warehouse. The outer joins turn missing rows
		/// into 0, and an unknown key sets all three to "0".
		/// </summary>
		private void Existencia(string fsClaveProducto)
		{

            System.Data.DataTable DT1;
            string lsSQL = "select Isnull(e.Existencia,0) Existencia,Isnull(u.Cantidad,0) Disponible, Isnull(a.Cantidad,0) Apartado  " +
                "from Producto p  with (nolock) " +
                "	Left Outer Join Existencia e  with (nolock) On e.Producto = p.Producto And e.Almacen =  " + Session["AlmacenSCab"].ToString() +
                "	Left Outer Join (select Producto,Sum(Cantidad) Cantidad from Ubicacionpt with (nolock)  Where Almacen = " + Session["AlmacenSCab"].ToString() + " Group by producto) u   " +
                " On u.Producto = p.Producto " +
                "	Left Outer Join (select Producto,Sum(Cantidad) Cantidad from ApartadoPt  with (nolock) Where Almacen = " + Session["AlmacenSCab"].ToString() + " Group by producto) a " +
                "	On a.Producto = p.Producto " +
                "	Where  ltrim(rtrim(p.ClaveProducto)) = '" + fsClaveProducto.Replace("'", "''") + "'" +
                "";

		
			DT1 =clsPersLorraVio.BuscaInfoTabla(lsServidor,lsBase,lsSQL);
			if (DT1.Rows.Count > 0)
			{
				this.Ed_Existencia.Text = DT1.Rows[0]["Existencia"].ToString().Trim();		
				this.Ed_Disponible.Text = DT1.Rows[0]["Disponible"].ToString().Trim();
				this.Ed_Apartado.Text = DT1.Rows[0]["Apartado"].ToString().Trim();
			}
			else
			{
				this.Ed_Existencia.Text = "0";		
				this.Ed_Disponible.Text = "0";
				this.Ed_Apartado.Text = "0";
			}
		}

		/// <summary>
		/// The product list is loaded on the first click only; when it already has items it is left
		/// as it is.
		/// </summary>
		private void imgCatProductos_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			//Revisa si catalogo no esta cargado
			if  (this.cmbProducto.Items.Count == 0)
				this.LlenaComboProductos();
		}

		private void linkButton2_Click(object sender, System.EventArgs e)
		{
		}
	}
}
