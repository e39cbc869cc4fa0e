/*
 * Lists the rows of the TipoCliente table in a paged DataGrid, lets the user narrow them by a text
 * match on descripcion, and sends them to fh_TipoCliente.aspx to create a row (id=0) or edit the
 * checked one. Every request, including postbacks, loads the full list in OnInit before Page_Load
 * and the click handlers run. Search and paging then reload it through CargaGrid, which saves the
 * filter flag in ViewState so later page changes keep the same filter. The culture comes from
 * Session["lang"] and is applied in both InitializeCulture and Page_Load. Messages come from an
 * XML file loaded into the CBO_Mensajes list.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DataGridControls;
using System.Data.Odbc;
using System.Threading;
using System.Globalization;

namespace SylaLio
{
    /// <summary>
    /// Web form code-behind whose server controls below are bound to the markup by their field
    /// names.
    /// </summary>
    public class fh_CatTipoCliente : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.DataGrid GrClientes;

        protected System.Web.UI.WebControls.ImageButton imgRegresar;
        protected System.Web.UI.WebControls.ImageButton imgNuevo;

        protected System.Web.UI.WebControls.ImageButton imgEdit;
        protected System.Web.UI.WebControls.TextBox txtNoCliente;
        protected System.Web.UI.WebControls.ImageButton imgBuscaOrden;
        protected System.Web.UI.WebControls.ImageButton imgMuestraTodo;
        protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
      

        /// <summary>
        /// Holds the SELECT text built by the latest CargaGrid call.
        /// </summary>
        private string strSQL = "";
        /// <summary>
        /// Replaced by a new DataSet on every CargaGrid call and used as the grid's data source.
        /// </summary>
        private DataSet dsTemp = null;
        clsPersLorraVio oPers = new clsPersLorraVio();
        clsMensajes oMensajes = new clsMensajes();
        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                // Fills CBO_Mensajes from the message file only on the first request.
                oMensajes.Descripciones(Server.MapPath("Mensajes.xml"), CBO_Mensajes);
            }

            oMensajes.Idioma = Convert.ToString(Session["lang"]);
            oMensajes.Pagina = "fh_CatTipoCliente";
            // Reloads the descriptions after Idioma and Pagina are set, so message lookups later
            // in the request use this page and language.
            oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);
           
            // Convert.ToString turns a missing session value into an empty string, so no culture
            // is applied when "lang" is absent.
            String language = Convert.ToString(Session["lang"]);
            


            if (language != null)
            {
                if (Session["lang"] == null)
                    Session.Add("lang", language);

                if (language != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
                        // CreateSpecificCulture maps a neutral name to a specific culture (for
                        // example "es" to "es-ES") so numbers and dates get a full regional
                        // format.
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(language);
                    }
                    catch
                    {
                        // An unknown culture name throws, so the user sees this message and the
                        // rest of Page_Load is skipped.
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the grid from the database on fsServidor/fsBase, optionally filtered by the
        /// text in txtNoCliente, and rebinds the whole page.
        /// </summary>
        private void CargaGrid(string fsServidor, string fsBase, bool Filtrado)
        {
            OdbcConnection sqlConn;
            OdbcDataAdapter sqlDAdapter;
            string STRCONN = "";

            // Example with Filtrado true and "abc" typed: select * from TipoCliente where
            // descripcion like ? order by descripcion, bound to "%abc%".
            strSQL = "select * from TipoCliente";
                
            if (Filtrado)
                strSQL = strSQL + " where descripcion like ?";

            strSQL = strSQL + " order by descripcion";

            // The server and database come from the caller; the user and password come from the
            // UsuarioBaseDatos and ContrasenaBaseDatos app settings.
            STRCONN = "Driver={SQL Server}; Server=" + fsServidor + "; Database=" + fsBase + "; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
            sqlConn = new OdbcConnection(STRCONN);
            sqlDAdapter = new OdbcDataAdapter(strSQL, sqlConn);
            // ODBC matches parameters by the position of ?, so only the order of this value
            // matters, not its name.
            if (Filtrado)
                sqlDAdapter.SelectCommand.Parameters.AddWithValue("@descripcion", "%" + txtNoCliente.Text + "%");

            // Stored so GrClientes_PageIndexChanged can reload with the same filter.
            ViewState["Filtrar"] = Filtrado;
            // Open sits outside the try, so a failed open leaves no connection to close; once it
            // is open, finally closes it even if Fill throws.
            sqlConn.Open();
            dsTemp = new DataSet();
            try
            {
                sqlDAdapter.Fill(dsTemp, "tclientes");
            }
            finally
            {
                sqlConn.Close();
            }
            GrClientes.DataSource = dsTemp;
            // Binds every control on the page, not only the grid, so GrClientes_ItemDataBound runs
            // again for the header.
            this.DataBind();

        }
        /// <summary>
        /// Runs early in the request, before Page_Load, so the Session["lang"] culture already
        /// applies while controls are built.
        /// </summary>
        protected override void InitializeCulture()
        {
            String language = Convert.ToString(Session["lang"]);
            if (language != null)
            {
                if (language != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
                        Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(language);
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

            // Loads the unfiltered list on every request, so the grid has rows before postback
            // events read or page through them; it needs Session["sServidor"] and Session["sBase"]
            // to be set.
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.GrClientes.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.GrClientes_ItemCommand);
            this.GrClientes.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.GrClientes_PageIndexChanged);
            this.imgNuevo.Click += new System.Web.UI.ImageClickEventHandler(this.imgNuevo_ServerClick);
            this.imgEdit.Click += new System.Web.UI.ImageClickEventHandler(this.imgEdit_ServerClick);
            this.imgBuscaOrden.Click += new System.Web.UI.ImageClickEventHandler(this.imgBuscaOrden_ServerClick);
            this.imgMuestraTodo.Click += new System.Web.UI.ImageClickEventHandler(this.imgMuestraTodo_ServerClick);
        }
        #endregion

        private void GrClientes_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
        {
            GrClientes.CurrentPageIndex = e.NewPageIndex;
            // Keeps the filter from the last load; a missing ViewState flag counts as unfiltered.
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), ViewState["Filtrar"] != null && (bool)ViewState["Filtrar"]);
        }

        private void GrClientes_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
        {
            // Rows with a single cell are skipped; otherwise the second cell's text is copied into
            // the search box.
            if (e.Item.Cells.Count != 1)
            {
                txtNoCliente.Text = e.Item.Cells[1].Text;
            }
            
        }

        private void imgMuestraTodo_ServerClick(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
        }

        private void imgBuscaOrden_ServerClick(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Returns to the first page so the filtered, possibly shorter list is shown from its
            // start.
            GrClientes.CurrentPageIndex = 0;
            this.DataBind();

            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), true);
        }

        /// <summary>
        /// Works with the checkbox column in grid column 0 and redirects to the editor for the
        /// selected row's key in cell 1.
        /// </summary>
        private void imgEdit_ServerClick(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            DataGridColumn col = GrClientes.Columns[0];
            CheckBoxColumn cb = (CheckBoxColumn)col;
            if (cb.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_TipCliente", CBO_Mensajes), this);
                return;
            }

            // With several rows checked, the last selected index wins; for example indexes {0, 3}
            // keep row 3's key.
            foreach (int SelIdx in cb.SelectedIndexes)
            {
                if (GrClientes.Items[SelIdx].Cells[1].Text != null)
                {
                    Session["NoCondVenta"] = GrClientes.Items[SelIdx].Cells[1].Text;
                }

            }
            // Session["NoCondVenta"] may still hold a value stored by an earlier request.
            if (Session["NoCondVenta"] != null && Session["NoCondVenta"].ToString().Trim().Length > 0)
            {
                
                // The key must parse as an integer; only a positive one leads to the editor, for
                // example "12" gives fh_TipoCliente.aspx?id=12.
                if (int.Parse(Session["NoCondVenta"].ToString()) > 0)
                {
                    Response.Redirect("fh_TipoCliente.aspx?id=" + Session["NoCondVenta"].ToString().Trim());
                }
            }

        }

        /// <summary>
        /// The editor page receives id=0 when a new row is to be created.
        /// </summary>
        private void imgNuevo_ServerClick(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Response.Redirect("fh_TipoCliente.aspx?id=0");
        }


        protected void GrClientes_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
            {
                for (int i = 0; i < e.Item.Cells.Count; i++)
                {
                    // Replaces each header cell's text with the value oPers.GetHeader returns for
                    // the column index, this page's ToString text and the grid's ID.
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), GrClientes.ID);
                }
            }
        }
        /// <summary>
        /// Redirects the same way as imgNuevo_ServerClick.
        /// </summary>
        protected void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Response.Redirect("fh_TipoCliente.aspx?id=0");
        }
        /// <summary>
        /// Follows the same steps as imgEdit_ServerClick: it requires a checked row, keeps the last
        /// one's key and redirects only for a positive integer.
        /// </summary>
        protected void imgEdit_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            DataGridColumn col = GrClientes.Columns[0];
            CheckBoxColumn cb = (CheckBoxColumn)col;
            if (cb.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_TipCliente", CBO_Mensajes), this);
                return;
            }

            foreach (int SelIdx in cb.SelectedIndexes)
            {
                if (GrClientes.Items[SelIdx].Cells[1].Text != null)
                {
                    Session["NoCondVenta"] = GrClientes.Items[SelIdx].Cells[1].Text;
                }

            }
            if (Session["NoCondVenta"] != null && Session["NoCondVenta"].ToString().Trim().Length > 0)
            {
                
                if (int.Parse(Session["NoCondVenta"].ToString()) > 0)
                {
                    Response.Redirect("fh_TipoCliente.aspx?id=" + Session["NoCondVenta"].ToString().Trim());
                }
            }
        }
        /// <summary>
        /// Same steps as imgBuscaOrden_ServerClick: go back to page 0, then reload filtered by the
        /// text in txtNoCliente.
        /// </summary>
        protected void imgBuscaOrden_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            GrClientes.CurrentPageIndex = 0;
            this.DataBind();
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), true);
        }
        /// <summary>
        /// Reloads the full unfiltered list, which also clears the saved filter flag.
        /// </summary>
        protected void imgMuestraTodo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
        }


    }
}
