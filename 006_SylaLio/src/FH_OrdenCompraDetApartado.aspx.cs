/*
 * Lists, in a DataGrid, the rows returned by the stored procedure
 * Sp_WebOrdenCompraDetApartadoConsulta for the order and product kept in session, optionally
 * narrowed by the search text box. On every load, Page_Load reads the connection values, order and
 * product from session and rebinds the grid, and the search and show-all buttons rebind it with or
 * without the search text. Every value goes into the SQL text through SqlLiteral. Choosing a grid
 * row keeps its first cell in session as "Serie". Culture comes from session "lang", set in
 * InitializeCulture and again in Page_Load.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using SylaLio;

namespace SylaLio
{
    public class FH_OrdenCompraDetApartado : System.Web.UI.Page
    {
        /// <summary>
        /// Helper instance used for messages and header texts; data loading goes through its static
        /// BuscaInfoTabla instead.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        /// <summary>
        /// A page instance lives for one request only, so these fields are filled again from
        /// session on each load.
        /// </summary>
        string lsServidor, lsBase, lsIdPersona, lsOrden, lsProducto, lsSerie;

        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.DataGrid Gr_Detalle;
        protected System.Web.UI.WebControls.ImageButton imgRegresa;
        protected System.Web.UI.WebControls.TextBox Ed_BuscarProducto;
        protected System.Web.UI.WebControls.ImageButton imgBuscarProducto;
        protected System.Web.UI.WebControls.ImageButton imgMuestraTodoDetalle;

        private void Page_Load(object sender, EventArgs e)
        {
            // Each of these session keys must be present: calling ToString on a missing key throws
            // NullReferenceException.
            lsOrden = Session["Id_OrdenCompra"].ToString().Trim();
            lsServidor = Session["sServidor"].ToString(); lsBase = Session["sBase"].ToString();
            lsIdPersona = Session["Id_persona"].ToString();
            lsProducto = Session["Producto"].ToString();

            // On postback the label keeps its text from view state, so appending again there would
            // repeat the order and product.
            if (!IsPostBack)
                 lbTitulo.Text = lbTitulo.Text + " " + lsOrden + " Series del producto " + lsProducto;
            // An empty box gives the two-argument call; otherwise the search text is passed as a
            // third argument.
            if (Ed_BuscarProducto.Text.Trim() == "")
                CargaGDetalle(lsServidor, lsBase, "Sp_WebOrdenCompraDetApartadoConsulta " + SqlLiteral(lsOrden) + "," + SqlLiteral(lsProducto));
            else
                CargaGDetalle(lsServidor, lsBase, "Sp_WebOrdenCompraDetApartadoConsulta " + SqlLiteral(lsOrden) + "," + SqlLiteral(lsProducto) + "," + SqlLiteral(Ed_BuscarProducto.Text));
            
            string lang = Session["lang"] == null ? null : Session["lang"].ToString();
            if (lang != null)
            {
                if (Session["lang"] == null) Session.Add("lang", lang);
                if (lang != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);
                        // The UI culture drives resource lookup, while CreateSpecificCulture turns
                        // a neutral name into a specific culture so that numbers and dates can be
                        // formatted.
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lang);
                    }
                    catch
                    {
                        // An unknown culture name makes the constructor throw, so the message is
                        // shown and the rest of the load is skipped.
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Runs before Load, so resources and formatting already use the session language when
        /// controls are built.
        /// </summary>
        protected override void InitializeCulture()
        {
            string lang = Session["lang"] == null ? null : Session["lang"].ToString();
            if (lang != null)
            {
                if (lang != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lang);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: Llamada necesaria para el Diseñador de Web Forms de ASP.NET.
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
            this.Gr_Detalle.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.Gr_Detalle_ItemCommand1);
            this.imgRegresa.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresa_Click);
            this.imgBuscarProducto.Click += new System.Web.UI.ImageClickEventHandler(this.imgBuscarProducto_Click);
            this.imgMuestraTodoDetalle.Click += new System.Web.UI.ImageClickEventHandler(this.imgMuestraTodoDetalle_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }

        private void CargaGDetalle(string fsServidor, string fsBase, string fsQry)
        {
            // Page-level DataBind binds every control on the page, not only the grid.
            Gr_Detalle.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, fsQry).DefaultView;
            DataBind();
        }

        private static string SqlLiteral(string fsValor)
        {
            // Doubling quotes keeps the value inside the literal and N makes it Unicode, so O'Neil
            // becomes N'O''Neil' and null becomes N''.
            return "N'" + (fsValor ?? "").Replace("'", "''") + "'";
        }

        private void imgRegresa_Click(object sender, ImageClickEventArgs e)
        {
            Response.Redirect("FH_OrdenCompraDet.aspx");
        }
        private void imgBuscarProducto_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            CargaGDetalle(lsServidor, lsBase, "Sp_WebOrdenCompraDetApartadoConsulta " + SqlLiteral(lsOrden) + "," + SqlLiteral(lsProducto));
            // This second call, with the search text, replaces the binding made by the first, so
            // the grid ends up filtered.
            CargaGDetalle(lsServidor, lsBase, "Sp_WebOrdenCompraDetApartadoConsulta " + SqlLiteral(lsOrden) + "," + SqlLiteral(lsProducto) + "," + SqlLiteral(Ed_BuscarProducto.Text));
        }
        private void imgEdit_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // The edit page is opened only while the status is PENDIENTE; any other status leaves
            // the user here.
            if (Session["StatusAsn"].ToString().Trim() == "PENDIENTE")
            {
                Response.Redirect("FH_OrdenCompraDetSerieEdit.aspx");
            }
        }
        private void imgMuestraTodoDetalle_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Clearing the box first means the next load's Page_Load also loads without a filter.
            Ed_BuscarProducto.Text = "";
            CargaGDetalle(lsServidor, lsBase, "Sp_WebOrdenCompraDetApartadoConsulta " + SqlLiteral(lsOrden) + "," + SqlLiteral(lsProducto));
        }

        private void Gr_Detalle_ItemCommand1(object source, DataGridCommandEventArgs e)
        {
            // The first cell's text is taken as the series and kept in session under "Serie".
            lsSerie = e.Item.Cells[0].Text;
            Session.Add("Serie", lsSerie);
            Ed_BuscarProducto.Text = "";
            
        }

        protected void Gr_Detalle_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
            {
                // Each header cell's text is replaced by GetHeader's text for that column index,
                // this page's type name and the grid ID.
                for (int i = 0; i < e.Item.Cells.Count; i++)
                {
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), Gr_Detalle.ID);
                }
            }
        }
        
    }
}
