/*
 * Shows a paged grid of persons and sets which buttons the signed-in user can use, based on
 * comma-separated id lists stored in SeldeLinParametro. On the first request, Page_Load resets the
 * saved grid page, loads this page's messages into CBO_Mensajes and checks the user against the
 * Permiso_IMEI and Permiso_Usuario lists. On every request it sets the thread culture from
 * Session["lang"]. CargaGrid builds an EXECUTE call to FHLsp_PersonaCab from the search text and
 * the user's permission, fills GrPersona, and restores the page kept in Session["PaginaCab"]. The
 * edit, telephone and roll buttons take the single checked row, copy its cells into session keys
 * and redirect to the page that handles it.
 */
using System;
using System.Web.UI;
using System.Data;
using System.Globalization;
using System.Threading;
using System.Web;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace SylaLio
{
    public partial class MELVIFEN_Cat_PersonaCab : System.Web.UI.Page
    {
        #region "Variables"

        /// <summary>
        /// Holds the procedure call text; CargaGrid rebuilds it from the start on each call.
        /// </summary>
        string strSQL = "";
        /// <summary>
        /// Wrapping the id in commas makes IndexOf match whole ids only: in the list ",3,12,40,"
        /// the value ",12," is found but ",1," is not.
        /// </summary>
        string sIdPersona = "";
        /// <summary>
        /// Result of the last grid query, which is bound to GrPersona.
        /// </summary>
        DataSet dsTemp = null;
        DataSet ds = null;

        /// <summary>
        /// Runs the text placed in Sentencia through BuscaInfo; Page_Load and CargaGrid set
        /// Servidor and DataBase from session before each lookup.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        clsMensajes oMensajes = new clsMensajes();

        #endregion
        #region "Page"

        /// <summary>
        /// Sets session defaults and button states on the first request, and sets the culture on
        /// every request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Button states set here are carried to postbacks through view state, so they are not
            // recomputed.
            if (!Page.IsPostBack)
            {

                // Session.Add overwrites an existing key, so returning to this page always starts
                // the grid at page 0.
                Session.Add("PaginaCab", 0);
                Session.Add("NoCliente", "-1");

                
                // Session["lang"] must be set, because calling ToString on a missing key throws
                // here.
                oMensajes.Idioma = Session["lang"].ToString();
                oMensajes.Pagina = "MELVIFEN_Cat_PersonaCab";
                oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);


                // Fixing sBase to SeldeLin means the grid handlers that read Session["sBase"]
                // query that database.
                Session["sBase"] = "SeldeLin";
                oPers.Servidor = Session["sServidor"].ToString();
                oPers.DataBase = Session["sBase"].ToString();

                sIdPersona = "," + Session["Id_persona"].ToString() + ",";

                oPers.Sentencia = "SELECT RTRIM(Pag_Valor) FROM SeldeLin..SeldeLinParametro WHERE Pag_Parametro='Permiso_IMEI'";
                DataSet dsIMEI = oPers.BuscaInfo();

                // If there is no Permiso_IMEI row, no button state changes and the markup defaults
                // remain.
                if (dsIMEI.Tables[0].Rows.Count > 0)
                {
                    // A user in the IMEI list gets the telephone and report buttons enabled, and
                    // the other controls keep their markup state.
                    if (dsIMEI.Tables[0].Rows[0][0].ToString().Trim().IndexOf(sIdPersona) >= 0)
                    {
                        ImgTelefono.Enabled = true;
                        ImgReporte.Enabled = true;
                    }
                    else
                    {
                        if (dsIMEI.Tables[0].Rows[0][0].ToString().Trim().IndexOf(sIdPersona) == -1)
                        {
                            oPers.Sentencia = "SELECT RTRIM(Pag_Valor) FROM SeldeLin..SeldeLinParametro WHERE Pag_Parametro='Permiso_Usuario'";
                            DataSet dsUser = oPers.BuscaInfo();

                            // A user in Permiso_Usuario gets the new, edit, roll and search
                            // controls, with telephone and report hidden. Any other user sees only
                            // the report button.
                            if (dsUser.Tables[0].Rows[0][0].ToString().Trim().IndexOf(sIdPersona) >= 0)
                            {
                                imgNuevo.Visible = true;
                                imgEdit.Visible = true;
                                imgRoll.Visible = true;
                                ImgTelefono.Visible = false;
                                ImgReporte.Visible = false;
                                TxtBusqueda.Visible = true;
                                imgBuscaOrden.Visible = true;
                                imgMuestraTodo.Visible = true;
                            }
                            else
                            {
                                imgNuevo.Visible = false;
                                imgEdit.Visible = false;
                                imgRoll.Visible = false;
                                ImgTelefono.Visible = false;
                                ImgReporte.Visible = true;
                                TxtBusqueda.Visible = false;
                                imgBuscaOrden.Visible = false;
                                imgMuestraTodo.Visible = false;
                            }
                        }
                    }
                }
            }

            //Cambiar el texto dependiendo del idioma
            string sLang = Session["lang"].ToString();

            if (sLang != null)
            {
                if (Session["lang"] == null)
                    Session.Add("lang", sLang);

                if (sLang != "")
                {
                    try
                    {
                        // UICulture selects localized resources and Culture drives number and date
                        // formatting. CreateSpecificCulture turns a neutral name such as "es" into
                        // a specific culture such as "es-ES".
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(sLang);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(sLang);
                    }
                    catch
                    {
                        // An unknown culture name throws, so the user is shown a message and the
                        // thread keeps its previous culture.
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

        #endregion
        #region "Llenar Grid"
        /// <summary>
        /// Runs FHLsp_PersonaCab over ODBC and binds the result to GrPersona. For example, if a
        /// user in Permiso_Usuario searches "123", the text is numeric, so the call is EXECUTE
        /// SeldeLin..FHLsp_PersonaCab ?,'-1',27 and "123" fills the ?.
        /// </summary>
        private void CargaGrid(string fsServidor, string fsBase, Boolean Filtrado)
        {

            string strPaginaCab;

            String sConServ;

            // Server and database come from the arguments, and the login comes from the
            // UsuarioBaseDatos and ContrasenaBaseDatos app settings.
            sConServ = "Driver={SQL Server}; Server=" + fsServidor + "; Database=" + fsBase + "; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

            System.Data.Odbc.OdbcConnection Conn;
            System.Data.Odbc.OdbcDataAdapter Cmd;

            Conn = new System.Data.Odbc.OdbcConnection(sConServ);

            sIdPersona = "," + Session["Id_persona"].ToString() + ",";

            // Points oPers at SeldeLin for the permission lookups, while the grid query itself
            // uses fsServidor and fsBase.
            Session["sBase"] = "SeldeLin";
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();

            strSQL = "EXECUTE SeldeLin..FHLsp_PersonaCab ";


            if (Filtrado == true)
            {
                // Numeric search text fills the first argument slot and other text fills the
                // second; the unused slot gets a fixed literal.
                if (oPers.IsNumeric(TxtBusqueda.Text.Trim()) == true)
                {
                    oPers.Sentencia = "SELECT RTRIM(Pag_Valor) FROM SeldeLin..SeldeLinParametro WHERE Pag_Parametro='Permiso_Usuario'";
                    ds = oPers.BuscaInfo();

                    if (ds.Tables[0].Rows[0][0].ToString().Trim().IndexOf(sIdPersona) >= 0)
                    {
                        strSQL = strSQL + "?,'-1',27";
                    }
                    else
                    {
                        strSQL = strSQL + "?,'-1'";
                    }

                }
                else
                {
                    oPers.Sentencia = "SELECT RTRIM(Pag_Valor) FROM SeldeLin..SeldeLinParametro WHERE Pag_Parametro='Permiso_Usuario'";
                    ds = oPers.BuscaInfo();

                    if (ds.Tables[0].Rows[0][0].ToString().Trim().IndexOf(sIdPersona) >= 0)
                    {
                        strSQL = strSQL + "'88888',?,27";
                    }
                    else
                    {
                        strSQL = strSQL + "'88888',?";
                    }
                }
            }
            else
            {
                // When the search is not filtered and the user is not in the list, no argument is
                // appended and the procedure runs with none.
                oPers.Sentencia = "SELECT RTRIM(Pag_Valor) FROM SeldeLin..SeldeLinParametro WHERE Pag_Parametro='Permiso_Usuario'";
                ds = oPers.BuscaInfo();

                if (ds.Tables[0].Rows[0][0].ToString().Trim().IndexOf(sIdPersona) >= 0)
                {
                    strSQL = strSQL + "'88888','-1',27";
                }
            }

            Cmd = new System.Data.Odbc.OdbcDataAdapter(strSQL, Conn);

            if (Filtrado == true)
            {
                // ODBC matches parameters by position, not by name, so this value fills the single
                // ? that the filtered branches put in the text.
                Cmd.SelectCommand.Parameters.AddWithValue("@Busqueda", TxtBusqueda.Text.Trim());
            }

            Conn.Open();

            dsTemp = new DataSet();
            Cmd.Fill(dsTemp, "tpersona");
            Conn.Close();

            // The page-wide DataBind must run first so that GrPersona.PageCount reflects the new
            // rows before the saved index is checked.
            GrPersona.DataSource = dsTemp;
            DataBind();

            //Carga la página del DataGrid en que estubo la ultima vez

            strPaginaCab = Session["PaginaCab"].ToString();
            // An empty saved index falls back to page 0.
            if (strPaginaCab == "")
            {
                Session.Add("PaginaCab", "0");
                strPaginaCab = "0";
            }
            // CurrentPageIndex is zero-based, so a saved index must be below PageCount; with 3
            // pages, only 0 to 2 are assigned.
            if (Convert.ToInt32(strPaginaCab) < GrPersona.PageCount)
            {
                GrPersona.CurrentPageIndex = Convert.ToInt32(strPaginaCab);
            }
            // This second bind renders the page index that was just restored.
            DataBind();
        }
        /// <summary>
        /// Saves the new page index, then reloads with the filter only if the search box holds text
        /// that is not blank.
        /// </summary>
        private void GrPersona_PageIndexChanged(Object source, DataGridPageChangedEventArgs e)
        {
            Session["PaginaCab"] = e.NewPageIndex;

            Boolean blFiltrado = (TxtBusqueda.Text.Trim().Length > 0) ? true : false;
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), blFiltrado);
        }
        /// <summary>
        /// Stores the second cell's text as NoPersona, skipping items that have only one cell.
        /// </summary>
        private void GrPersona_ItemCommand(Object source, DataGridCommandEventArgs e)
        {
            if (e.Item.Cells.Count != 1)
            {
                Session["NoPersona"] = e.Item.Cells[1].Text;
            }

        }
        /// <summary>
        /// Replaces header texts with the values from GetHeader, looked up by column index. Because
        /// of the Count - 1 bound, the last header cell keeps its markup text.
        /// </summary>
        protected void GrPersona_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
            {
                //Recorrido de los querys para los nombres de las columnas del encabezado
                for (int i = 0; i < e.Item.Cells.Count - 1; i++)
                {
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), GrPersona.ID);
                }
            }
        }
        #endregion
        #region "Imagebutton"
        /// <summary>
        /// Resets the page both in session and on the grid, so a search always opens at its first
        /// page.
        /// </summary>
        protected void imgBuscaOrden_Click(object sender, ImageClickEventArgs e)
        {
            Session["PaginaCab"] = 0;
            GrPersona.CurrentPageIndex = 0;
            DataBind();
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), (TxtBusqueda.Text.Length > 0));

        }
        /// <summary>
        /// Reloads without the filter but keeps the saved page, which CargaGrid applies only if it
        /// is still within the new page count.
        /// </summary>
        protected void imgMuestraTodo_Click(object sender, ImageClickEventArgs e)
        {
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
        }
        /// <summary>
        /// Sends the detail page NoPersona "0" and Accion "0", where imgEdit_Click sends the row's
        /// id and Accion "1".
        /// </summary>
        protected void imgNuevo_Click(object sender, ImageClickEventArgs e)
        {
            Session["NoPersona"] = "0";
            Session["Accion"] = "0";
            Session["AccionD"] = "1";
            Response.Redirect("FHL_Cat_PersonaDet.aspx");
        }
        /// <summary>
        /// Column 0 must be the DataGridControls checkbox column. Exactly one checked row is
        /// required, and its cells 1 and 3 go to session as NoPersona and Tipo.
        /// </summary>
        protected void imgEdit_Click(object sender, ImageClickEventArgs e)
        {

            DataGridColumn column = GrPersona.Columns[0];

            DataGridControls.CheckBoxColumn col = (DataGridControls.CheckBoxColumn)column;

            if (col.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar una Persona", this);
                return;
            }
            if (col.SelectedIndexes.Length > 1)
            {
                oPers.ShowMessage("Solo puede seleccionar una Persona", this);
                return;
            }

            int i;
            // With one selected index the loop runs once. Response.Redirect ends the request, so
            // nothing after it runs.
            foreach (int intItem in col.SelectedIndexes)
            {
                i = intItem;
                if (GrPersona.Items[i].Cells[1].Text != null)
                {
                    Session["NoPersona"] = GrPersona.Items[i].Cells[1].Text;
                    Session["Tipo"] = GrPersona.Items[i].Cells[3].Text;
                    Session["Accion"] = "1";
                    Session["AccionD"] = "1";
                    Response.Redirect("FHL_Cat_PersonaDet.aspx");
                }
            }
        }
        /// <summary>
        /// Uses the same single-selection rule as imgEdit_Click, and passes cells 1 and 2 plus
        /// AccionTel "Insert" to the telephone page.
        /// </summary>
        protected void ImgTelefono_Click(object sender, ImageClickEventArgs e)
        {

            DataGridColumn column = GrPersona.Columns[0];

            DataGridControls.CheckBoxColumn col = (DataGridControls.CheckBoxColumn)column;

            if (col.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar una Persona", this);
                return;
            }
            if (col.SelectedIndexes.Length > 1)
            {
                oPers.ShowMessage("Solo puede seleccionar una Persona", this);
                return;
            }

            int i;
            foreach (int intItem in col.SelectedIndexes)
            {
                i = intItem;
                if (GrPersona.Items[i].Cells[1].Text != null)
                {
                    Session["NoPersona"] = GrPersona.Items[i].Cells[1].Text;
                    Session["RazonSocial"] = GrPersona.Items[i].Cells[2].Text;
                    Session["AccionTel"] = "Insert";
                    Response.Redirect("FHL_Cat_PersonaTelefonoCab.aspx");
                }
            }

        }
        protected void imgRoll_Click(object sender, ImageClickEventArgs e)
        {

            DataGridColumn column = GrPersona.Columns[0];

            DataGridControls.CheckBoxColumn col = (DataGridControls.CheckBoxColumn)column;

            if (col.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar una Persona", this);
                return;
            }
            if (col.SelectedIndexes.Length > 1)
            {
                oPers.ShowMessage("Solo puede seleccionar una Persona", this);
                return;
            }

            int i;
            foreach (int intItem in col.SelectedIndexes)
            {
                i = intItem;
                if (GrPersona.Items[i].Cells[1].Text != null)
                {
                    // Only a row whose cell 3 text is exactly "Persona Fisica" continues; any
                    // other type gets a message and the user stays on the page.
                    if(GrPersona.Items[i].Cells[3].Text=="Persona Fisica"){
                        Session["NoPersona"] = GrPersona.Items[i].Cells[1].Text;
                        Session["RazonSocial"] = GrPersona.Items[i].Cells[2].Text;
                        Response.Redirect("FHL_Cat_PersonaRollCab.aspx");
                    }
                    else
                    {
                        oPers.ShowMessage("Solo se puede asignar un roll a Personas Físicas", this);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Redirects to the report page without setting any session values.
        /// </summary>
        protected void ImgReporte_Click(object sender, ImageClickEventArgs e)
        {
            Response.Redirect("MELVIFEN_Rpt_AsignacionPersonaIMEI.aspx");
        }
        #endregion
    }
}
