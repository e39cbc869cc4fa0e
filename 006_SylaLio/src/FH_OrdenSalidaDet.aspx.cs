/*
 * Shows the detail rows for the incidence id kept in session, optionally filtered by a product
 * search text, in a DataGrid, and applies the session language as the thread culture. Page_Load
 * builds a stored-procedure call string and hands it to CargaGDetalle. CargaGDetalle fetches the
 * rows through clsPersLorraVio.BuscaInfoTabla, using the server and database names from session,
 * binds them, and hides the grid when nothing comes back. Header cells get their text per column
 * from GetHeader. The search button and a row's Select command both reload two sibling frames of
 * the parent window.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Threading;
using System.Globalization;

namespace SylaLio
{
    public class FH_OrdenSalidaDet : System.Web.UI.Page
    {
        protected DataGrid Gr_Detalle;
        protected TextBox Ed_BuscarProducto;
        protected ImageButton imgBuscarProducto;
        protected Label lblProducto;
        protected Label lbTitulo;

        clsPersLorraVio oPers = new clsPersLorraVio();
        #region "Load,Culture,and Init"
        private void Page_Load(object sender, EventArgs e)
        {
            // The grid is reloaded on every request, postbacks included. With an empty search box
            // the procedure gets only the incidence id; otherwise the text is added as a second
            // quoted argument with each single quote doubled, so O'Neil becomes 'O''Neil'.
            if (Ed_BuscarProducto.Text.Trim() == "")
            {
                CargaGDetalle("Sp_WebOrdenSalidaDetConsulta " + Session["Id_Incidencia"].ToString());
            }
            else
            {
                CargaGDetalle("Sp_WebOrdenSalidaDetConsulta " + Session["Id_Incidencia"].ToString() + ",'" + Ed_BuscarProducto.Text.Replace("'", "''") + "'");
            }

            // A missing or empty session language leaves the thread culture unchanged; a name that
            // CultureInfo rejects shows a message and ends the load early.
            string lang = Session["lang"] == null ? null : Session["lang"].ToString();
            if (lang != null)
            {
                if (Session["lang"] == null)
                    Session.Add("lang", lang);
                if (lang != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(lang);
                    }
                    catch{
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }                    
                }
                
            }
        }
        /// <summary>
        /// ASP.NET calls this before Load, so controls built during the request already format with
        /// the session language.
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
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(lang);
                    }
                    catch {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }                    
                }
            }
        }
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(Page_Load);
        }

        #endregion

        private void CargaGDetalle(string fsQry)
        {
            // Session must hold sServidor, sBase and Id_Incidencia, or the ToString calls here and
            // in Page_Load fail.
            Gr_Detalle.DataSource = clsPersLorraVio.BuscaInfoTabla(Session["sServidor"].ToString(), Session["sBase"].ToString(), fsQry).DefaultView;
            // The whole page is bound, not only the grid, and Items.Count is read afterwards to
            // decide visibility.
            this.DataBind();
            if (Gr_Detalle.Items.Count > 0)
                Gr_Detalle.Visible = true;
            else
                Gr_Detalle.Visible = false;

        }
        protected void Gr_Detalle_ItemDataBound(object sender, DataGridItemEventArgs e)
        {

            if (e.Item.ItemType == ListItemType.Header)
            {
                for (int i = 0; i < e.Item.Cells.Count; i++)
                {
                    // Each header cell is relabeled by its column index, this page's type name and
                    // the grid ID.
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), Gr_Detalle.ID);
                }
            }
        }
        protected void imgBuscarProducto_Click(object sender, ImageClickEventArgs e)
        {
            // Frames are addressed by position in the parent frameset, so index 2 and 3 must stay
            // those pages.
            this.Page.RegisterStartupScript("FrameRefresh5", "<script languaje=javascript>window.parent.frames[2].location='FH_apartado.aspx';</script>");
            this.Page.RegisterStartupScript("FrameRefresh6", "<script languaje=javascript>window.parent.frames[3].location='FH_disponible.aspx';</script>");
        }
        protected void Gr_Detalle_ItemCommand(object source, DataGridCommandEventArgs e)
        {
            // Only the Select command triggers the frame reload; other commands are ignored.
            if (e.CommandName == "Select")
            {

                this.Page.RegisterStartupScript("FrameRefresh6", "<script languaje=javascript>window.parent.frames[2].location='FH_apartado.aspx';</script>");
                this.Page.RegisterStartupScript("FrameRefresh7", "<script languaje=javascript>window.parent.frames[3].location='FH_disponible.aspx';</script>");
            }
        }
    }
}
