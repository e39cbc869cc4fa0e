/*
 * Shows the serial numbers for one product of a purchase order. Page_Load reads the order,
 * product, server and database from session, then on every request calls CargaGDetalle with a
 * Sp_WebOrdenCompraDetSerieConsulta call, adding the search box text as a third argument when it
 * is not blank. The button handlers reload the grid with or without that filter, and the back
 * button returns to FH_OrdenCompraDet.aspx. A grid command stores the clicked row's serial in
 * session under "Serie". The UI culture comes from the session "lang" value, set in
 * InitializeCulture and again in Page_Load.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;





namespace SylaLio 
{
	/// <summary>
	/// Summary description for FH_OrdenCompraDetSerie. 
	/// </summary>
	public class FH_OrdenCompraDetSerie : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.DataGrid Gr_Detalle;
		protected System.Web.UI.WebControls.ImageButton imgRegresa;
		protected System.Web.UI.WebControls.TextBox Ed_BuscarProducto;
		protected System.Web.UI.WebControls.ImageButton imgBuscarProducto;
		protected System.Web.UI.WebControls.ImageButton imgMuestraTodoDetalle;

		/// <summary>
		/// Server and database names are taken from session on each request, and every grid query
		/// runs against them.
		/// </summary>
		private string lsServidor, lsBase ;
		/// <summary>
		/// These are filled from session in Page_Load, except lsSerie, which is set only when a
		/// grid command fires.
		/// </summary>
		private string lsIdPersona, lsOrden, lsProducto, lsSerie;
		private clsPersLorraVio oPers = new clsPersLorraVio();

		

		protected void Page_Load(object sender, System.EventArgs e)
		{
			//Put user code to initialize the page here
			
			lsOrden = Session["Id_OrdenCompra"].ToString().Trim();
			lsServidor = Session["sServidor"].ToString();
			lsBase = Session["sBase"].ToString();
			lsIdPersona = Session["Id_persona"].ToString();
            lsProducto = Session["Producto"].ToString();

			if (!IsPostBack)
			{
				// The title is set only on the first request; the label keeps it across postbacks
				// through view state.
				lbTitulo.Text = "Detalle de la Orden de Compra " + lsOrden + " Series del producto " + lsProducto ;
			}

			// The grid is reloaded on postbacks too. Page_Load runs before the click handlers, so
			// a handler that reloads replaces what was bound here.
			if (Ed_BuscarProducto.Text.Trim() == "")
			{
                // Single quotes in the product and search text are doubled so they stay inside the
                // SQL string literals.
                CargaGDetalle(lsServidor, lsBase, "Sp_WebOrdencompraDetSerieConsulta " + lsOrden + ",'" + lsProducto.Replace("'", "''") + "'");
			}
			else
			{
				CargaGDetalle(lsServidor, lsBase, "Sp_WebOrdenCompraDetSerieConsulta " + lsOrden + ",'" + lsProducto.Replace("'", "''") + "','" + Ed_BuscarProducto.Text.Replace("'", "''") + "'");
			}


			string lsIdioma = (Session["lang"] == null) ? null : Session["lang"].ToString();
			if( (lsIdioma != null) && (Session["lang"] == null) ) 
				Session.Add("lang", lsIdioma);

			if ((lsIdioma != null) && (lsIdioma != ""))
			{
				try
				{
					System.Threading.Thread.CurrentThread.CurrentUICulture = new 	System.Globalization.CultureInfo(lsIdioma);
					System.Threading.Thread.CurrentThread.CurrentCulture = 	System.Globalization.CultureInfo.CreateSpecificCulture(lsIdioma);
				}
				catch
				{
					oPers.ShowMessage("Idioma no soportado",this);
				}
			}

		}


		#region Web Form Designer generated code
		/// <summary>
		/// ASP.NET calls this before the controls load, so text and formats for the request already
		/// follow the session language. An unknown culture name lands in the catch and shows a
		/// message.
		/// </summary>
		protected override void InitializeCulture()
		{
			string lsIdioma = (Session["lang"] == null) ? null : Session["lang"].ToString();
			if ((lsIdioma != null) && (lsIdioma != ""))
			{
				try
				{
					System.Threading.Thread.CurrentThread.CurrentUICulture = new 	System.Globalization.CultureInfo(lsIdioma);
					System.Threading.Thread.CurrentThread.CurrentCulture = 	System.Globalization.CultureInfo.CreateSpecificCulture(lsIdioma);
				}
				catch
				{
					oPers.ShowMessage("Idioma no soportado",this);
				}
			}
		}

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Gr_Detalle.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.Gr_Detalle_ItemCommand1);
			this.imgRegresa.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresa_Click);
			this.imgBuscarProducto.Click += new System.Web.UI.ImageClickEventHandler(this.imgBuscarProducto_Click);
			this.imgMuestraTodoDetalle.Click += new System.Web.UI.ImageClickEventHandler(this.imgMuestraTodoDetalle_Click);

		}
		#endregion

		/// <summary>
		/// Runs fsQry through clsPersLorraVio.BuscaInfoTabla and binds its default view.
		/// Page.DataBind binds the whole page, which raises the grid's item events, including the
		/// header renaming below.
		/// </summary>
		private void CargaGDetalle( string fsServidor, string fsBase, string fsQry )
		{

            Gr_Detalle.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, fsQry).DefaultView;
            DataBind();
		}


		private void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{

			Response.Redirect("FH_OrdenCompraDet.aspx");
		}


		private void imgBuscarProducto_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
            CargaGDetalle(lsServidor, lsBase, "Sp_WebOrdenCompraDetSerieConsulta " + lsOrden + ",'" + lsProducto.Replace("'", "''") + "'");
			// The grid ends bound to this filtered query, because each CargaGDetalle call replaces
			// the data source set by the one before.
			CargaGDetalle(lsServidor, lsBase, "Sp_WebOrdenCompraDetSerieConsulta " + lsOrden + ",'" + lsProducto.Replace("'", "''") + "','" + Ed_BuscarProducto.Text.Replace("'", "''") + "'");
		}

		private void imgEdit_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			if (Session["StatusAsn"].ToString().Trim() =="PENDIENTE")
			{
                Response.Redirect("FH_OrdenCompraDetSerieEdit.aspx");
			}
		}

		private void imgMuestraTodoDetalle_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Clearing the box also makes the next Page_Load load the unfiltered list.
			Ed_BuscarProducto.Text = "";
            CargaGDetalle(lsServidor, lsBase, "Sp_WebOrdenCompraDetSerieConsulta " + lsOrden + ",'" + lsProducto.Replace("'", "''") + "'");
        }


		private void Gr_Detalle_ItemCommand1(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// The first cell of the clicked row holds the serial; Session.Add replaces any earlier
			// "Serie" value.
			lsSerie = e.Item.Cells[0].Text;
			Session.Add("Serie", lsSerie);
			Ed_BuscarProducto.Text = "";
		}



		/// <summary>
		/// Metodo para los titulos de las columnas.
		/// </summary>
		protected void Gr_Detalle_ItemDataBound(Object sender, DataGridItemEventArgs e)
		{
			if (e.Item.ItemType == ListItemType.Header)
			{
				// The loop stops one short of Count, so the last header cell keeps the text it
				// already had. Each other header comes from GetHeader by column index, page type
				// name and grid ID.
				for (int i=0; i < e.Item.Cells.Count-1; i++)
				{
					e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), Gr_Detalle.ID);
				}
			}
		}		
	}
}
