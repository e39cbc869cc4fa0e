/*
 * Lists active products from a SQL Server database over ODBC in a paged grid, with a text search
 * and links to a product edit page. CargaGrid builds the query, adds a LIKE filter from TextBox1
 * when asked, fills a DataSet and binds it to GrPrioridades. The filter flag is kept in ViewState
 * so that paging reloads with the same filter. Searching starts again at page zero, and show-all
 * reloads without the filter. Edit stores the key of a checked row in session and redirects to
 * fh_producto.aspx. The thread culture comes from Session["lang"] in InitializeCulture and again
 * in Page_Load.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


namespace SylaLio
{
	/// <summary>
	///	Catálogo de productos.
	/// </summary>
	public class fh_CatProductos : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.DataGrid GrPrioridades;
		/// <summary>
		/// Rebuilt from scratch on every CargaGrid call, because its first line assigns the string
		/// rather than appending to it.
		/// </summary>
		string strSQL = "";
		/// <summary>
		/// Holds the rows of the last load only for the current request; paging reloads them from
		/// the database.
		/// </summary>
		DataSet dsTemp;
		clsPersLorraVio oPers = new clsPersLorraVio();

		protected System.Web.UI.WebControls.ImageButton imgRegresa;
		protected System.Web.UI.WebControls.ImageButton imgNuevo;
		protected System.Web.UI.WebControls.ImageButton imgEdit;
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected System.Web.UI.WebControls.ImageButton imgBuscaOrden;
		protected System.Web.UI.WebControls.ImageButton imgMuestraTodo;
	
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Introducir aquí el código de usuario para inicializar la página
			if (!Page.IsPostBack)
			{
                // Only the first request loads the grid here. Session["sServidor"] and
                // Session["sBase"] must already be set, or ToString throws.
                CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
			}
            string l = Session["lang"] == null ? null : Session["lang"].ToString();
            if (l != null)
            {
                if (Session["lang"] == null)
                {
                    Session.Add("lang", l);
                }
                // An empty language leaves the culture unchanged. An unknown name makes
                // CultureInfo throw, so the message is shown instead.
                if (!(l.Equals("")))
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(l);
                        // CreateSpecificCulture turns a neutral name into a specific culture, so
                        // dates and numbers can be formatted.
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(l);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
		}
		private void CargaGrid(string fsServidor, string fsBase,bool Filtrar)
		{
            //-------Conectar a la base de datos------------------
            string cDsn;
            OdbcConnection	conn;
            OdbcDataAdapter	da;


            // The aliases give the grid its column names. TOP 100 applies after the filter and the
            // ordering by ClaveProducto, so paging never goes past those 100 rows.
            strSQL  = "select top 100 ClaveProducto Producto,p.Descripcion, f.Descripcion Familia,Collection MocItemGroup, SubCollection MocItemType, ";
            strSQL += " Departamento CostUnit,GrupoProducto BussinesUnit, SerieCliente Serie "; 
            strSQL += " from producto p";
            strSQL += " left outer join familiapt f on f.FamiliaPT=p.FamiliaPT";
            strSQL += " Where p.status = 'ACTIVO'";
   
            if (Filtrar)
            {
                // ODBC parameters are positional '?' marks, so the three values added below fill
                // them in order and their names are not matched.
                strSQL += " and (p.Descripcion like ?";
                strSQL += " Or p.Claveproducto like ?";
                strSQL += " Or p.UPC like ?)";
            }
                
            strSQL += " order by ClaveProducto";

            // The server and database come from session, and the user and password from
            // appSettings.
            cDsn = "Driver={SQL Server}; Server="+fsServidor+"; Database="+fsBase+ "; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
            conn = new OdbcConnection(cDsn);
            da = new OdbcDataAdapter(strSQL,conn);  
            if (Filtrar)
            {
                // For example, "ABC" becomes "%ABC%", which matches the text anywhere in
                // description, key or UPC.
                string lsBusca = "%" + TextBox1.Text + "%";
                da.SelectCommand.Parameters.AddWithValue("@Descripcion", lsBusca);
                da.SelectCommand.Parameters.AddWithValue("@Producto", lsBusca);
                da.SelectCommand.Parameters.AddWithValue("@UPC", lsBusca);
            }
            // Read back by GrPrioridades_PageIndexChanged so that a page change keeps the same
            // filter.
            ViewState["Filtrar"] = Filtrar;
            // Opened before the try, so a failed Open has nothing to close. The finally closes the
            // connection even when Fill throws.
            conn.Open();
            try
            {
                dsTemp = new DataSet();
                da.Fill(dsTemp, "tclientes");
            }
            finally
            {
                conn.Close();
            }

            this.GrPrioridades.DataSource = dsTemp;
            // Binds the whole page, the grid included, with the new DataSet.
            this.DataBind();



        }

        /// <summary>
        /// Runs early in the page lifecycle, before controls are created, so the culture is in
        /// place for resources used while the page is built.
        /// </summary>
        protected override void InitializeCulture()
        {
            string l = Session["lang"] == null ? null : Session["lang"].ToString();
            if (l != null)
            {
                if (!(l.Equals("")))
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(l);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(l);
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
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: llamada requerida por el Diseñador de Web Forms ASP.NET
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Método necesario para admitir el Diseñador. No se puede modificar
		///		el contenido del método con el editor de código.
		/// </summary>
		private void InitializeComponent()
		{    
			this.GrPrioridades.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.GrPrioridades_ItemCommand);
			this.GrPrioridades.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.GrPrioridades_PageIndexChanged);
            this.imgNuevo.Click += new System.Web.UI.ImageClickEventHandler(this.imgNuevo_Click);
            this.imgEdit.Click += new System.Web.UI.ImageClickEventHandler(this.imgEdit_Click);
            this.imgBuscaOrden.Click += new System.Web.UI.ImageClickEventHandler(this.imgBuscaOrden_Click);
            this.imgMuestraTodo.Click += new System.Web.UI.ImageClickEventHandler(this.imgMuestraTodo_Click);
        }
		#endregion
		private void GrPrioridades_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
            // The new page index must be set before rebinding. The reload keeps the filter of the
            // last load, so an active search stays when the page changes.
            this.GrPrioridades.CurrentPageIndex = e.NewPageIndex;
            // A missing ViewState entry counts as unfiltered.
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), ViewState["Filtrar"] != null && (bool)ViewState["Filtrar"]);
		}

		private void GrPrioridades_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
            // Items with a single cell are skipped. Otherwise the text of cell 1 is copied into
            // the search box.
            if (e.Item.Cells.Count != 1)
            {
                TextBox1.Text = e.Item.Cells[1].Text;
            }
		}

        private void imgEdit_Click(object sender, ImageClickEventArgs e)
        {
            // Column 0 must be a DataGridControls.CheckBoxColumn, or the cast throws.
            DataGridColumn dgColumn = GrPrioridades.Columns[0];
            DataGridControls.CheckBoxColumn ckBoxColumn = (DataGridControls.CheckBoxColumn)dgColumn;
            if (ckBoxColumn.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar el Producto", this);
            }
            else
            {
                int i;
                // Each checked row overwrites Session["idProducto"], so when several rows are
                // checked the last index wins.
                foreach (int index in ckBoxColumn.SelectedIndexes)
                {
                    i = index;
                    if (GrPrioridades.Items[i].Cells[1].Text != null)
                    {
                        Session["idProducto"] = GrPrioridades.Items[i].Cells[1].Text;
                    }
                }
                if (Session["idProducto"] != null)
                {
                    // The key is appended to the query string as it is held in session.
                    Response.Redirect("fh_producto.aspx?id=" + Session["idProducto"]);
                }
            }            
        }

        private void imgMuestraTodo_Click(object sender, ImageClickEventArgs e)
        {
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
        }
		private void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Opens the product page with id 0 instead of a selected key.
            Response.Redirect("fh_producto.aspx?id=0");
		}


		private void imgBuscaOrden_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
            // Reset before filtering, because the filtered result may have fewer pages than the
            // current index.
            this.GrPrioridades.CurrentPageIndex = 0;
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), true);
		}



        protected void GrPrioridades_ItemDataBound2(object sender, DataGridItemEventArgs e)
        {
            //cada vez que se enlaza un item en el grid de productos
            if (e.Item.ItemType == ListItemType.Header)
            {
                //se asigna el encabezado a las columnas del grid.
                for (int i = 0; i < e.Item.Cells.Count - 1; i++)
                {
                    // The loop stops before the last cell, so that header keeps its own text. Each
                    // heading comes from oPers.GetHeader, given the column index, the page's type
                    // name and the grid ID.
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), GrPrioridades.ID);
                }
            }
        }
        protected void imgBuscaOrden_Click1(object sender, ImageClickEventArgs e)
        {

        }
	}
}
