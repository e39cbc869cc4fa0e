/*
 * Maintains relations between a parent ticket and child tickets through the stored procedure
 * sp_FHL_IncidenciaRelacion, which takes an operation number as its first argument: 0 lists the
 * relations of a parent ticket into the grid, 2 lists the statuses for the drop-down, and 1 saves
 * one relation. The first request reads server, database and language from the session, fills the
 * grid and the status list, and sets the thread culture. Checking exactly one grid row and
 * pressing edit copies that row's cells into the edit fields. Save sends those fields with
 * operation 1, and when the result's Error column reads "0" it clears the fields and reloads the
 * grid.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace SylaLio
{
    /// <summary>
    /// Code-behind whose edit fields (hidden id, child ticket, reference, status) are filled either
    /// by limpiar for a new relation or by imgEdit_Click1 from a grid row, and are then read by
    /// imgGuarda_Click.
    /// </summary>
    public class FH_Cat_IncidenciaRelacion : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.Label lblTicketPadre;
        protected System.Web.UI.WebControls.TextBox txtTicketPadre;
        protected System.Web.UI.WebControls.Label LblTicketHijo;
        protected System.Web.UI.WebControls.TextBox TxtTicketHijo;
        protected System.Web.UI.WebControls.Label lbReferencia;
        protected System.Web.UI.WebControls.TextBox txtReferencia;
        protected System.Web.UI.WebControls.Label lbEstatus;
        protected System.Web.UI.WebControls.DropDownList cboEstatus;
        protected System.Web.UI.WebControls.ImageButton imgRegresa;
        protected System.Web.UI.WebControls.ImageButton imgNuevo;
        protected System.Web.UI.WebControls.ImageButton imgEdit;
        protected System.Web.UI.WebControls.ImageButton imgGuarda;
        protected System.Web.UI.WebControls.ImageButton imgBuscaOrden;
        protected System.Web.UI.WebControls.ImageButton imgMuestraTodo;
        protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
        protected System.Web.UI.WebControls.TextBox txtID_IncidenciaRelacion;
        protected System.Web.UI.WebControls.DataGrid GrLocalidad;
        protected System.Web.UI.HtmlControls.HtmlInputImage imgPartidas;

        /// <summary>
        /// Holds the last command text built by CargaGrid or CargaEstatus; each call overwrites it.
        /// </summary>
        private string strSQL = "";
        /// <summary>
        /// Error code from the last save result; it starts as "", so a save that returns no rows
        /// never triggers the clear-and-reload step.
        /// </summary>
        private string ErrorPaso = "";
        /// <summary>
        /// Shared by both loaders: each replaces it with a new DataSet, and the grid is bound
        /// before CargaEstatus replaces it again.
        /// </summary>
        private DataSet dsTemp = null;
        /// <summary>
        /// Helper used here to run queries (Servidor, Sentencia, BuscaInfo) and to show messages on
        /// the page.
        /// </summary>
        private clsPersLorraVio oPers = new clsPersLorraVio();
        private clsMensajes oMensajes = new clsMensajes();

        /// <summary>
        /// Loads data only on the first request; on postbacks the button handlers reload the grid
        /// themselves.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                oMensajes.Idioma = Session["lang"].ToString();
                oMensajes.Pagina = "FH_CatLocalidad";
                oPers.Servidor = Session["sservidor"].ToString();
                oPers.DataBase = Session["sBase"].ToString();

                // The calling page may leave the parent ticket in Session["Ticket"]; without it
                // the ticket is typed and searched.
                txtTicketPadre.Text = Convert.ToString(Session["Ticket"]);

                // The grid is loaded for whatever parent ticket came from the session, including
                // an empty one.
                CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(),(txtTicketPadre.Text.Trim().Length>0));
                // The status list must be loaded because limpiar and imgGuarda_Click select the
                // values "0" and "1", and those must be among the loaded ids for the selection to
                // work.
                CargaEstatus(Session["sServidor"].ToString(), Session["sBase"].ToString(), true);
                System.String sLang = Session["lang"].ToString();

                if (sLang != null)
                {
                    if (Session["lang"] == null)
                    {
                        Session.Add("lang", sLang);
                    }

                    if (sLang != "")
                    {

                        try
                        {
                            System.Threading.Thread.CurrentThread.CurrentUICulture =
                                    new System.Globalization.CultureInfo(sLang);

                            // CreateSpecificCulture turns a neutral name into a specific one (for
                            // example "es" becomes a culture such as "es-ES"), so that number and
                            // date formatting have a region.
                            System.Threading.Thread.CurrentThread.CurrentCulture =
                                    System.Globalization.CultureInfo.CreateSpecificCulture(sLang);
                        }
                        catch
                        {
                            // An unknown culture name makes the CultureInfo calls throw; the
                            // message is shown and the rest of the load is skipped.
                            oPers.ShowMessage("Idioma no soportado", this);
                            return;
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Runs on every request, postbacks included, before the controls are created, so
        /// formatting follows Session["lang"]; the session entry must exist or ToString throws.
        /// </summary>
        protected override void InitializeCulture()
        {
            System.String idioma;

            idioma = Session["lang"].ToString();

            if (idioma != null)
            {
                if (idioma != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture =
                                new System.Globalization.CultureInfo(idioma);

                        System.Threading.Thread.CurrentThread.CurrentCulture =
                                System.Globalization.CultureInfo.CreateSpecificCulture(idioma);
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
        /// Runs operation 0 for the typed parent ticket through the ODBC SQL Server driver, using
        /// credentials from appSettings; single quotes are doubled, so a ticket O'A is sent as
        /// 'O''A'.
        /// </summary>
        private void CargaGrid(string fsServidor, string fsBase,bool Filtrar)
        {
            System.Data.Odbc.OdbcConnection conn;
            System.Data.Odbc.OdbcDataAdapter da;
            string connetionString = null;

          
                strSQL = "FHL..sp_FHL_IncidenciaRelacion 0,0,'" + txtTicketPadre.Text.Trim().Replace("'", "''") + "' ";
           
            connetionString = "Driver={SQL Server}; Server=" + fsServidor + "; Database=" + fsBase + "; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
            conn = new System.Data.Odbc.OdbcConnection(connetionString);

            da = new System.Data.Odbc.OdbcDataAdapter(strSQL, conn);
            // The connection is opened here and closed once Fill has run; Fill does not close a
            // connection it did not open.
            conn.Open();
            try
            {
                dsTemp = new System.Data.DataSet();
                da.Fill(dsTemp, "tLocalidad");
            }
            finally
            {
                conn.Close();
            }
            GrLocalidad.DataSource = dsTemp;
            // Page.DataBind binds every control on the page, not only the grid.
            this.DataBind();
        }
        /// <summary>
        /// Runs operation 2 and binds its Descripcion column as text and its id column as value in
        /// the status drop-down.
        /// </summary>
        private void CargaEstatus(string fsServidor, string fsBase,bool Filtrar)
        {
            System.Data.Odbc.OdbcConnection conn;
            System.Data.Odbc.OdbcDataAdapter da;
            string connetionString = null;

          
                strSQL = "FHL..sp_FHL_IncidenciaRelacion 2 ";
           
            connetionString = "Driver={SQL Server}; Server=" + fsServidor + "; Database=" + fsBase + "; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
            conn = new System.Data.Odbc.OdbcConnection(connetionString);

            da = new System.Data.Odbc.OdbcDataAdapter(strSQL, conn);
            conn.Open();
            try
            {
                dsTemp = new System.Data.DataSet();
                da.Fill(dsTemp, "tLocalidad");
            }
            finally
            {
                conn.Close();
            }
            cboEstatus.DataTextField = "Descripcion";
            cboEstatus.DataValueField = "id";
            cboEstatus.DataSource = dsTemp;
            cboEstatus.DataBind();
        }

        /// <summary>
        /// Reloads the grid for the parent ticket currently typed in the box.
        /// </summary>
        protected void imgBuscaOrden_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), (txtTicketPadre.Text.Trim().Length > 0));
        }
        /// <summary>
        /// Same reload as imgMuestraTodo_Click, using the current parent ticket text.
        /// </summary>
        private void imgMuestraTodo_ServerClick(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
 
        }
        /// <summary>
        /// Takes the text of cell 1 of each checked row into Session["NoCondVenta"] and the parent
        /// ticket box, so the last checked row wins, then redirects with that value as the id.
        /// </summary>
        private void imgEdit_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            System.Web.UI.WebControls.DataGridColumn genericCol = GrLocalidad.Columns[0];
            // Column 0 of the grid must be a DataGridControls.CheckBoxColumn, or the cast throws.
            DataGridControls.CheckBoxColumn chkbxCol = (DataGridControls.CheckBoxColumn)genericCol;

            if (chkbxCol.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar la Localidad a editar", this);
            }
            else
            {
                int x;
                int[] positions = chkbxCol.SelectedIndexes;
                foreach (int i in positions)
                {
                    x = i;

                    if (GrLocalidad.Items[x].Cells[1].Text != null)
                    {

                        Session["NoCondVenta"] = GrLocalidad.Items[x].Cells[1].Text;
                        txtTicketPadre.Text = Session["NoCondVenta"].ToString();
                    }
                }

                if (txtTicketPadre.Text.Trim() != "")
                {
                    Response.Redirect("Fh_CatLocalidadEdit.aspx?id=" + txtTicketPadre.Text);
                }
            }
        }

        /// <summary>
        /// Clears only the relation fields; the parent ticket stays, so the next save adds a child
        /// to the same parent.
        /// </summary>
        protected void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            limpiar();
        }
        private void limpiar()
        {
            TxtTicketHijo.Text = "";
            txtReferencia.Text = "";
            // An id of "0" marks the record as new for imgGuarda_Click, which then forces the
            // status to 1.
            txtID_IncidenciaRelacion.Text = "0";
            cboEstatus.SelectedValue = "0";
        }

        protected void GrLocalidad_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
        {
 
        }

        protected void imgMuestraTodo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
  
        }
        /// <summary>
        /// Loads exactly one checked row into the edit fields, refusing zero or several. Grid cells
        /// map as 1 = relation id, 2 = status id, 3 = child ticket and 4 = reference.
        /// </summary>
        protected void imgEdit_Click1(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            System.Web.UI.WebControls.DataGridColumn genericCol = GrLocalidad.Columns[0];
            DataGridControls.CheckBoxColumn chkbxCol = (DataGridControls.CheckBoxColumn)genericCol;

            if (chkbxCol.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar el registro a editar", this);
            }
            else
            {
                if (chkbxCol.SelectedIndexes.Length > 1)
                {
                    oPers.ShowMessage("Debe seleccionar solo un registro", this);
                }
                else
                {
                    int x;
                    int[] positions = chkbxCol.SelectedIndexes;
                    foreach (int i in positions)
                    {
                        x = i;

                       
                       
                            // Grid cell text is HTML-encoded when rendered, so it is decoded
                            // before being put back in the boxes, for example "&amp;" becomes "&".
                            txtID_IncidenciaRelacion.Text = System.Web.HttpUtility.HtmlDecode(GrLocalidad.Items[x].Cells[1].Text);
                            txtReferencia.Text = System.Web.HttpUtility.HtmlDecode(GrLocalidad.Items[x].Cells[4].Text);
                            TxtTicketHijo.Text= System.Web.HttpUtility.HtmlDecode(GrLocalidad.Items[x].Cells[3].Text);
                            // Setting SelectedValue requires the status id in the row to exist in
                            // cboEstatus.
                            cboEstatus.SelectedValue = System.Web.HttpUtility.HtmlDecode(GrLocalidad.Items[x].Cells[2].Text);

                       
                    }

                }
            }
        }

        protected void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Response.Redirect("FH_OrdenDistribucionCab.aspx");
        }
        /// <summary>
        /// Saves the edit fields with operation 1. The relation id is 0 for a new record; otherwise
        /// it is the id loaded by imgEdit_Click1.
        /// </summary>
        protected void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            string TSQL;
            if (txtID_IncidenciaRelacion.Text.Trim()=="" || txtID_IncidenciaRelacion.Text.Trim() == "0")
            {
                cboEstatus.SelectedValue = "1";
            }

            if (txtID_IncidenciaRelacion.Text.Trim() =="")
            {
                txtID_IncidenciaRelacion.Text = "0";
            }
            
            int idRelacion;
            // A non-numeric id leaves idRelacion at 0 through TryParse, so the record is sent as
            // new.
            int.TryParse(txtID_IncidenciaRelacion.Text.Trim(), out idRelacion);
            int idEstatus;
            int.TryParse(cboEstatus.SelectedValue.Trim(), out idEstatus);
            // Arguments in order: operation 1, relation id, parent ticket, child ticket,
            // reference, the user's id from Session["id_Persona"], and the status id; text values
            // have single quotes doubled.
            TSQL = "exec fhl..sp_FHL_IncidenciaRelacion 1," + idRelacion.ToString() + ",'" + txtTicketPadre.Text.Trim().Replace("'", "''") + "','" + TxtTicketHijo.Text.Trim().Replace("'", "''") + "','" + txtReferencia.Text.Trim().Replace("'", "''") + "'," + Session["id_Persona"].ToString() +"," + idEstatus.ToString() ;
            // oPers is created again on every request and Page_Load sets its server only on the
            // first one, so the server is set here before the query runs.
            oPers.Servidor = Session["sServidor"].ToString().Trim();
            oPers.Sentencia = TSQL ;
            DataSet ds=oPers.BuscaInfo();
            try
            {
                // Every result row shows its ErrorDesc; ErrorPaso keeps the Error value of the
                // last row.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    foreach (System.Data.DataRow reg in ds.Tables[0].Rows)
                    {
                        ErrorPaso = reg["Error"].ToString();
                        oPers.ShowMessage(reg["ErrorDesc"].ToString(), this);
                    }
                }
            }
            catch(System.Exception theException)
            {
                oPers.ShowMessage(theException.Message, this);
            }
            // Only the code "0" counts as success; any other code, or no result, leaves the fields
            // as typed so they can be corrected.
            if (ErrorPaso.Trim()=="0")
            {
                limpiar();
                 CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), (txtTicketPadre.Text.Trim().Length > 0));

            }
         
        }
    }
}
