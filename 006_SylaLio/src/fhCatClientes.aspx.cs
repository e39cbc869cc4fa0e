/*
 * Lists customers in a paged DataGrid, filled by a stored procedure called over ODBC against the
 * server and database named in Session["sServidor"] and Session["sBase"]. The search button
 * filters by the text in txtNoCliente and the show-all button loads with no filter; paging stores
 * the new index in Session["PaginaCab"] and reloads. The edit and delivery-place buttons read the
 * rows checked in the grid's first column, copy cell values into session and redirect. The culture
 * comes from Session["lang"], and Page_Load fills CBO_Mensajes with per-language texts that later
 * Aviso calls look up.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using PelvaVia;
using System.Data.Odbc;

namespace SylaLio
{
    public class fhCatClientes : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.DataGrid GrClientes;
        protected System.Web.UI.WebControls.ImageButton imgRegresa;
        protected System.Web.UI.WebControls.ImageButton imgNuevo;
        protected System.Web.UI.WebControls.ImageButton imgEdit;

        /// <summary>
        /// strSQL holds the command text built by CargaGrid, and dsTemp holds the result set bound
        /// to the grid.
        /// </summary>
        private string strSQL = "";
        private System.Data.DataSet dsTemp = null;
        protected System.Web.UI.WebControls.TextBox txtNoCliente;
        protected System.Web.UI.WebControls.ImageButton imgBuscaOrden;
        protected System.Web.UI.WebControls.ImageButton imgMuestraTodo;
        protected System.Web.UI.WebControls.ImageButton imgLugaresEntrega;
        protected System.Web.UI.HtmlControls.HtmlInputImage imgPartidas;

        /// <summary>
        /// oMensajes needs Idioma and Pagina set before Descripciones is called, which Page_Load
        /// does on the first request.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        clsMensajes oMensajes = new clsMensajes();
        protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (!(this.Page.IsPostBack)) //consdicion para cargar informacion.
            {
                // PaginaCab is stored as an int here and as a string elsewhere; CargaGrid reads it
                // through ToString, so either form works.
                Session.Add("PaginaCab", 0);
                Session["NoCliente"] = "-1";
                oMensajes.Idioma = Session["lang"].ToString();
                oMensajes.Pagina = "fhCatClientes";
                oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);

                // On the first request the grid is loaded only if the text box already holds text;
                // otherwise it stays empty until search or show-all is pressed.
                if (txtNoCliente.Text.Trim().Length > 0) 
                    CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), true);
                else
                {
                }
            }

            // Runs on every request, postbacks included, so the culture is applied again after
            // InitializeCulture.
            string lang = Session["lang"].ToString();

            if (lang != null)
            {
                if (Session["lang"] == null)
                    Session.Add("lang", lang);

                if (lang != "")
                {
                    try
                    {
                        //Al configurar CultureInfo con el valor almacenado en Session() aseguro que 
                        //sin importar el idioma que tenga configurado el navegador en la PC del usuario,
                        //la página será desplegada siempre en el idioma de la sesión seleccionado por el usuario
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lang);
                    }
                    catch (Exception ex)
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
       }

        /// <summary>
        /// Runs the search, binds the grid, then restores the saved page; the page index can only
        /// be checked after the first bind, because PageCount depends on how many rows came back.
        /// </summary>
        private void CargaGrid(string fsServidor, string fsBase, bool Filtrado)
        {
            //Filtra de acuerdo al numero de orden introducido. 
            string strPagina;
            OdbcConnection cnn;
            OdbcDataAdapter dAdaptador;
            string connectionString = "";
            int Tipo ;
            int Cliente;
            // With Filtrado false the search text is empty, which takes the Tipo 2 branch below.
            string sBusca = Filtrado ? txtNoCliente.Text.Trim() : "";

            try
            {
                // Tipo is chosen by whether the text parses as an integer: "123" gives Tipo 1,
                // while "Lopez" or "" throws and gives Tipo 2. The text itself is always sent as a
                // string.
                Cliente = Int32.Parse(sBusca);
                Tipo = 1;
            }
            catch
            {
                Tipo = 2;
            }
            
            // ODBC binds "?" markers by position, not by name, so the parameter names below are
            // ignored and the Add order must stay search text first, then Tipo.
            strSQL = "Execute SP_BuscaCliente ?, ?";

            // User and password come from the UsuarioBaseDatos and ContrasenaBaseDatos app
            // settings; server and database come from the session values passed in.
            connectionString = "Driver={SQL Server}; Server=" + fsServidor + "; Database=" + fsBase + "; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
            cnn = new OdbcConnection(connectionString);

            dAdaptador = new OdbcDataAdapter(strSQL, cnn);
            dAdaptador.SelectCommand.Parameters.AddWithValue("@Cliente", sBusca);
            dAdaptador.SelectCommand.Parameters.AddWithValue("@Tipo", Tipo);

            #region Conenta a base de datos
            // The connection is opened explicitly, so the finally block closes it even when Fill
            // throws; an exception from Open itself leaves CargaGrid uncaught.
            cnn.Open();
  
            dsTemp = new System.Data.DataSet();

            try
            {
                dAdaptador.Fill(dsTemp, "tclientes");
            }
            finally
            {
                cnn.Close();
            }

            GrClientes.DataSource = dsTemp;
            // This first page-wide bind refreshes PageCount for the new row count before the saved
            // page is compared with it.
            DataBind();

            #endregion

            // Example: PaginaCab "2" with PageCount 3 moves the grid to index 2; with PageCount 2
            // the check fails and the current index stays.
            strPagina = Session["PaginaCab"].ToString();
            // An empty saved value is reset to "0" in session and used as page 0.
            if (strPagina == "")
            {
                Session.Add("PaginaCab", "0");
                strPagina = "0";
            }

            // The saved page is applied only when it is below PageCount. Otherwise the grid
            // keeps its current page index.
            if (System.Convert.ToInt32(strPagina) < GrClientes.PageCount)
                GrClientes.CurrentPageIndex = System.Convert.ToInt32(strPagina);
            
            // Binds again so the grid renders the page chosen above.
            DataBind();
        }

        /// <summary>
        /// Called early in the page lifecycle, so the session culture is already in effect when
        /// controls load and Page_Load runs.
        /// </summary>
        protected override void InitializeCulture()
        {
            string lang = Session["lang"].ToString();

            if (lang != null)
            {
                if (lang != "")
                {
                    try
                    {
                        //Al configurar CultureInfo con el valor almacenado en Session() aseguro que 
                        //sin importar el idioma que tenga configurado el navegador en la PC del usuario,
                        //la página será desplegada siempre en el idioma de la sesión seleccionado por el usuario
      

                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lang);
                    }
                    catch (Exception ex)
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Event handlers are attached in InitializeComponent before base.OnInit runs.
        /// </summary>
        protected override void OnInit(EventArgs e)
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
            this.GrClientes.ItemCommand += new DataGridCommandEventHandler(GrClientes_ItemCommand);
            this.GrClientes.PageIndexChanged += new DataGridPageChangedEventHandler(GrClientes_PageIndexChanged);
            this.GrClientes.DeleteCommand += new DataGridCommandEventHandler(GrClientes_DeleteCommand);
            imgRegresa.Click += new ImageClickEventHandler(imgRegresa_Click);
            imgNuevo.Click += new ImageClickEventHandler(imgNuevo_Click);
            imgEdit.Click += new ImageClickEventHandler(imgEdit_Click);
            imgBuscaOrden.Click += new ImageClickEventHandler(imgBuscaOrden_Click);
            imgMuestraTodo.Click += new ImageClickEventHandler(imgMuestraTodo_Click);
            imgLugaresEntrega.Click += new ImageClickEventHandler(imgLugaresEntrega_Click);
        }

        /// <summary>
        /// The filter is reapplied only if the text box still holds text, so paging keeps the
        /// current search.
        /// </summary>
        private void GrClientes_PageIndexChanged(Object source, DataGridPageChangedEventArgs e)
        {
            Session["PaginaCab"] = e.NewPageIndex;
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), (txtNoCliente.Text.Trim().Length > 0));
        }

        /// <summary>
        /// Marks the session customer as "0" and sends id=-1 in the query string.
        /// </summary>
        private void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Session["NoCliente"] = "0";
            Response.Redirect("fh_cliente.aspx?id=-1");
        }

        private void GrClientes_DeleteCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
        {
        }

        /// <summary>
        /// Rows with exactly one cell are ignored; other rows copy cell 1 into NoCliente and cell 5
        /// into IdCliente.
        /// </summary>
        private void GrClientes_ItemCommand(Object sender, DataGridCommandEventArgs e)
        {
            if (e.Item.Cells.Count == 1)
                return;
            else
            {
                    Session["NoCliente"] = e.Item.Cells[1].Text;
                    Session["IdCliente"] = e.Item.Cells[5].Text;
            }
        }

        /// <summary>
        /// Uses the grid's first column as a checkbox column; with nothing checked it shows the
        /// Err_TipoCliente message.
        /// </summary>
        private void imgEdit_ServerClick(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            DataGridColumn dg = GrClientes.Columns[0];

            DataGridControls.CheckBoxColumn cc = (DataGridControls.CheckBoxColumn)dg;

            if (cc.SelectedIndexes.Length == 0)
                oPers.ShowMessage(oMensajes.Aviso("Err_TipoCliente", CBO_Mensajes), this);
            else
            {
                int i;
                // Each checked row overwrites NoCondVenta, so the last index in SelectedIndexes
                // wins.
                foreach (int index in cc.SelectedIndexes)
                {
                    i = index;
                    if (GrClientes.Items[i].Cells[1].Text != null)
                    {
                        Session["NoCondVenta"] = GrClientes.Items[i].Cells[1].Text;
                    }
                }

                // Redirects only when the stored value is non-blank and parses to an integer above
                // zero.
                if(Session["NoCondVenta"]!=null && Session["NoCondVenta"].ToString().Trim().Length>0 && int.Parse(Session["NoCondVenta"].ToString()) > 0)
                    Response.Redirect("fh_cliente.aspx" + Session["NoCondVenta"].ToString().Trim());
            }
        }

        private void imgNuevo_ServerClick(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Session["NoCliente"] = "";
            Response.Redirect("fh_cliente.aspx");
        }

        private void imgBuscaOrden_ServerClick(object sender, System.Web.UI.ImageClickEventArgs e)
        {
        }

        private void imgMuestraTodo_ServerClick(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
        }
        protected void GrClientes_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Same selection pattern as the edit handlers, but it fills the customer id and number and
        /// goes to the delivery-places page.
        /// </summary>
        private void imgLugaresEntrega_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            DataGridColumn dg = GrClientes.Columns[0];

            DataGridControls.CheckBoxColumn cc = (DataGridControls.CheckBoxColumn)dg;

            if (cc.SelectedIndexes.Length == 0)
                oPers.ShowMessage(oMensajes.Aviso("Err_TipoCliente", CBO_Mensajes), this);
            else
            {
                int i;
                foreach (int index in cc.SelectedIndexes)
                {
                    i = index;
                    if (GrClientes.Items[i].Cells[1].Text != null)
                    {
                        // ASP.NET session keys are case-insensitive, so "idcliente" and
                        // "Nocliente" name the same entries as "IdCliente" and "NoCliente"
                        // elsewhere on this page.
                        Session["idcliente"] = GrClientes.Items[i].Cells[5].Text;
                        Session["Nocliente"] = GrClientes.Items[i].Cells[1].Text;
                    }
                }

                // The id goes in the query string only if it parses to a positive integer;
                // otherwise the page stays.
                if (Session["idcliente"] != null && Session["idcliente"].ToString().Trim().Length > 0 && int.Parse(Session["idcliente"].ToString()) > 0)
                    Response.Redirect("fh_catLugarEntregaCte.aspx?id=" + Session["idcliente"].ToString().Trim());
            }
        }

        private void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
        }

        /// <summary>
        /// The edit target gets no query string, so the customer number is handed over in
        /// Session["NoCliente"]. An empty selection shows Err_TipoEnvio here, not Err_TipoCliente.
        /// </summary>
        private void imgEdit_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            
            DataGridColumn dg = GrClientes.Columns[0];

            DataGridControls.CheckBoxColumn cc = (DataGridControls.CheckBoxColumn)dg;

            if (cc.SelectedIndexes.Length == 0)
                oPers.ShowMessage(oMensajes.Aviso("Err_TipoEnvio", CBO_Mensajes), this);
            else
            {
                int i;
                foreach (int index in cc.SelectedIndexes)
                {
                    i = index;
                    if (GrClientes.Items[i].Cells[1].Text != null)
                    {
                        // With several rows checked, the last one in SelectedIndexes decides
                        // NoCliente.
                        Session["NoCliente"] = GrClientes.Items[i].Cells[1].Text;
                    }
                }

                if (Session["NoCliente"] != null && Session["NoCliente"].ToString().Trim().Length > 0)
                    Response.Redirect("fh_cliente.aspx");
            }
            
        }

        /// <summary>
        /// Resetting PaginaCab and the index to 0 first means a new search always opens on page 0.
        /// Without it, an old index that is still below the new PageCount would be kept.
        /// </summary>
        private void imgBuscaOrden_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Session["PaginaCab"] = 0;
            GrClientes.CurrentPageIndex = 0;
            DataBind();
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), true);
        }

        private void imgMuestraTodo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
        }

        protected void imgNuevo_Click1(object sender, System.Web.UI.ImageClickEventArgs e)
        {

        }

        /// <summary>
        /// Header texts are replaced for every cell but the last, each looked up by column index,
        /// the page object's ToString value and the grid's ID.
        /// </summary>
        protected void GrClientes_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
            {
                for (int i = 0; i < (e.Item.Cells.Count - 1); i++)
                {

                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), GrClientes.ID);
                }
            }
        }

        protected void imgEdit_Click1(object sender, System.Web.UI.ImageClickEventArgs e)
        {

        }
    }
}
