/*
 * Shows the available stock of the product held in session, filtered by warehouse, lot and serial,
 * and lets the user reserve a quantity from one grid row against an outbound order detail.
 * Page_Load reads connection and context values from session, applies permissions on the first
 * load, hides the reserve button once the order is PROCESADA, and reloads the grid on every
 * request. Clicking a row copies its warehouse, location and available amount into session. The
 * reserve button sends those values and the typed quantity to a stored procedure, refreshes three
 * sibling frames and reloads the grid.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SylaLio
{
	/// <summary>
	/// Summary description for FH_Disponible.
	/// </summary>
	public class FH_Disponible : System.Web.UI.Page
	{
		/// <summary>
		/// Page_Load points this helper at the session's server and database before any permission
		/// or message call uses it.
		/// </summary>
		clsPersLorraVio oPers = new clsPersLorraVio();
		/// <summary>
		/// Server and database names are copied from session on each load; CargaGCabecera queries
		/// with these fields.
		/// </summary>
		string lsServidor;
		string lsBase;
		string lsEntidad;
		protected System.Web.UI.WebControls.DataGrid Gr_Cabecera;
		protected System.Web.UI.WebControls.TextBox Ed_Cantidad;
		protected System.Web.UI.WebControls.ImageButton imgAparta;
		protected System.Web.UI.WebControls.ImageButton ImgbuscaProd;
		protected System.Web.UI.WebControls.Label label1;
		protected System.Web.UI.WebControls.Label LblLote;
		protected System.Web.UI.WebControls.TextBox Ed_Lote;
		protected System.Web.UI.WebControls.Label LblSerie;
		protected System.Web.UI.WebControls.TextBox Ed_Serie;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			lsServidor=Session["sServidor"].ToString();
			lsBase=Session["sBase"].ToString();
			lsEntidad=Session["Entidad"].ToString();
			string lsAlmacen="";

			oPers.Servidor =Session["sServidor"].ToString();
			oPers.DataBase = Session["sBase"].ToString();

			if (!Page.IsPostBack)
			{
				// Permissions are applied only on the first request, not on postbacks.
				this.oPers.PermisosxPersona(this,Session["sRol"].ToString(),Session["Entidad"].ToString(),Session["Id_persona"].ToString());
			}
			//Verificamos que el estatus de la orden de salida este en captura
			if ( Session["EstatusSalida"].ToString().Trim() == "PROCESADA")
			{
				// Once the outbound order is PROCESADA, reserving is hidden, but the availability
				// grid still loads.
				imgAparta.Visible = false;
			}

			if (Session["ClaveProducto"]!=null)
			{
				//Agregamos una coma para que propiamente quede la secuencia de los almacenes
				if (Session["AlmacenSCab"].ToString().IndexOf(',') == -1 && Session["AlmacenSCab"].ToString().Trim().Length > 0)
				{
					// A single warehouse code is trimmed and left-padded to two characters, so "3"
					// becomes " 3" while "12" stays "12"; a comma-separated list or a blank value
					// is passed on unchanged.
					lsAlmacen = Session["AlmacenSCab"].ToString().Trim().PadLeft(2,' ');
				}
				else lsAlmacen = Session["AlmacenSCab"].ToString();

				// Page_Load runs before click and grid events, so this query uses the warehouse
				// from the previous selection. Lot and serial have single quotes doubled so they
				// stay inside their string literals.
				this.CargaGCabecera(lsServidor,lsBase,"Sp_WebDisponible '" + lsAlmacen + "','" + Session["ClaveProducto"].ToString() + "','" + 
																			Ed_Lote.Text.Trim().Replace("'","''") + "','" + Ed_Serie.Text.Trim().Replace("'","''") + "'");
			}

			//Para Dar el Idioma 
			string lsLang=Session["lang"] == null ? null : Session["lang"].ToString();
			if (lsLang!=null)
			{
				if (Session["lang"]==null )  Session.Add("lang",lsLang);
				if (lsLang!="") 
				{
					try
					{
						System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lsLang);
						// CreateSpecificCulture turns a neutral name such as "es" into a specific
						// culture such as "es-ES", which number and date formatting need.
						System.Threading.Thread.CurrentThread.CurrentCulture  = System.Globalization.CultureInfo.CreateSpecificCulture(lsLang);
					}
					catch
					{
						oPers.ShowMessage("Idioma no soportado",this);
						// An unknown culture name shows a message and ends the load, leaving the
						// thread culture unchanged.
						return;
							
					}
				}
			}

		}
	
		/// <summary>
		/// Runs before the controls are created, so resource lookups for the page already use the
		/// session language.
		/// </summary>
		protected override void InitializeCulture()
		{
			//Para Dar el Idioma 
			string lsLang=Session["lang"] == null ? null : Session["lang"].ToString();
			if (lsLang!=null)
			{
				if (lsLang!="") 
				{
					try
					{
						System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lsLang);
						System.Threading.Thread.CurrentThread.CurrentCulture  = System.Globalization.CultureInfo.CreateSpecificCulture(lsLang);
					}
					catch
					{
						oPers.ShowMessage("Idioma no soportado",this);
						return;
							
					}
				}
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.imgAparta.Click += new System.Web.UI.ImageClickEventHandler(this.imgAparta_Click);
			this.ImgbuscaProd.Click += new System.Web.UI.ImageClickEventHandler(this.ImgbuscaProd_Click);
			this.Gr_Cabecera.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.Gr_Cabecera_ItemCommand);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void CargaGCabecera(string fsServidor,string fsBase,string fsQry)
		{
			Gr_Cabecera.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor,lsBase,fsQry).DefaultView;
			Gr_Cabecera.DataBind();
			// With no rows, the grid is hidden rather than showing an empty header.
			Gr_Cabecera.Visible = (Gr_Cabecera.Items.Count > 0);
		}

		private void ImgbuscaProd_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
		}

		private void imgAparta_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			string sQuery;

			try
			{
				// The quantity is parsed with the current culture, so under "es-ES" the text "2,5"
				// gives 2.5. Text that is not a number throws and ends in the generic failure
				// message.
				double ldCantidad = Double.Parse(Ed_Cantidad.Text.Trim());
				if (ldCantidad<0) 
				{
					oPers.ShowMessage("La cantidad no debe exceder el disponible actual",this);
					return;
				}

				// Warehouse, consecutive and location come from the row last clicked in the grid.
				// The "R" invariant format keeps a point as the decimal separator, so 2.5 is sent
				// as "2.5" and not "2,5", which would split the argument list.
				sQuery="sp_WebApartaProducto  'APARTA',"
					+ Session["AlmacenSCab"].ToString() +  "," + Session["Id_Producto"].ToString() + "," 
					+ Session["DConsecutivo"].ToString() + ",'" + Session["DLocalizacion"].ToString().Trim() + "'," + ldCantidad.ToString("R", System.Globalization.CultureInfo.InvariantCulture) +",'SALIDA'," 
					+ Session["Id_OrdenSalidaDetalle"].ToString();

				clsPersLorraVio.BuscaInfoTabla(Session["sServidor"].ToString(),Session["sBase"].ToString(),sQuery);

				// Each script needs its own key, because a second registration under the same key
				// is ignored; together they reload frames 1, 2 and 3 of the parent window.
				this.Page.RegisterStartupScript("FrameRefresh5","<script languaje=javascript>window.parent.frames[1].location='FH_ordensalidadet.aspx';</script>");
				this.Page.RegisterStartupScript("FrameRefresh6","<script languaje=javascript>window.parent.frames[2].location='FH_apartado.aspx';</script>");
				this.Page.RegisterStartupScript("FrameRefresh7","<script languaje=javascript>window.parent.frames[3].location='FH_disponible.aspx';</script>");
				oPers.ShowMessage("Datos guardados",this);
			}
			catch
			{
				oPers.ShowMessage("No es posible realizar el cambio",this);
			}
			
			// The grid is reloaded whether or not the reservation succeeded, with the same
			// warehouse padding as in Page_Load.
			if (Session["ClaveProducto"]!=null)
			{
				string lsAlmacen = Session["AlmacenSCab"].ToString();
				if (lsAlmacen.IndexOf(',') == -1 && lsAlmacen.Trim().Length > 0) lsAlmacen = lsAlmacen.Trim().PadLeft(2,' ');
				this.CargaGCabecera(lsServidor,lsBase,"Sp_WebDisponible '" + lsAlmacen + "','" + Session["ClaveProducto"].ToString() + "','" + 
																			Ed_Lote.Text.Trim().Replace("'","''") + "','" + Ed_Serie.Text.Trim().Replace("'","''") + "'");
			}
			
			Ed_Cantidad.Text="";
		}

		private void Gr_Cabecera_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// These session values feed the next reserve click; reserving before any row is
			// clicked uses older values or throws into the failure message.
			Session.Add("DConsecutivo",e.Item.Cells[1].Text);//id_Almacen
			Session.Add("DCantidadActual",e.Item.Cells[2].Text);//Disponible
			Session.Add("DLocalizacion",e.Item.Cells[3].Text);//Localizacion
			// The quantity box is prefilled with the row's full available amount.
			Ed_Cantidad.Text = e.Item.Cells[2].Text;
			// Replaces the session warehouse with the clicked row's, so later loads and
			// reservations use it.
			Session.Add("AlmacenSCab",e.Item.Cells[6].Text);
		}

		protected void Gr_Cabecera_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			if (e.Item.ItemType == ListItemType.Header)
			{
				//Ubica el nombre de las columnas del grid
				for (int i=0; i<e.Item.Cells.Count-1; i++)
				{
					// Header text is looked up by column index, page type name and grid ID.
					e.Item.Cells[i].Text = oPers.GetHeader(i,this.ToString(),Gr_Cabecera.ID);
				}
			}
		}


	}
}
