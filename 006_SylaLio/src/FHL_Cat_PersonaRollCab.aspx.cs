/*
 * Lists the active roles linked to the person held in session, and lets the user filter them by
 * role name, open the detail page to add or edit one, or delete the checked ones. Every data
 * access goes through oPers, whose server and database are set again on each request in Page_Load
 * before any handler runs. Handlers reload the grid through CargaGrid. They hand data to the
 * detail page through session keys: AccionRoll is "0" for a new role and "1" for an edit, along
 * with the person, role id and role name of the chosen row.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

namespace SylaLio
{
    public partial class FHL_Cat_PersonaRollCab : System.Web.UI.Page
    {
        #region VariablesGlobales
        /// <summary>
        /// Holds the last result of CargaGrid, and it is bound to the grid.
        /// </summary>
        DataSet ds=null;
        clsPersLorraVio oPers = new clsPersLorraVio();
        clsMensajes oMensajes = new clsMensajes();
        #endregion

        #region Eventos
        protected void Page_Load(object sender, EventArgs e)
        {
            // This runs on postbacks too, so the click handlers find oPers already pointed at the
            // session's server. A missing session key throws here.
            oPers.Servidor = Session["sServidor"].ToString().Trim();
            oPers.DataBase = "FH_Gestion";
            if (!Page.IsPostBack)
            {
                oMensajes.Idioma = Session["lang"].ToString();
                oMensajes.Pagina = "FHL_Cat_PersonaRollCab";
                // Message texts are loaded only on the first request, in the session's language.
                oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);
                CargaGrid(Session["sServidor"].ToString().Trim(), "FH_Gestion", false);
                lbTitulo.Text = "Asignar Roles a " + Session["RazonSocial"].ToString().Trim();
            }
        }
        #endregion

        #region Metodos
        /// <summary>
        /// fsServidor and fsBase are not read; the connection comes from oPers as set in Page_Load.
        /// </summary>
        void CargaGrid(string fsServidor,string fsBase, bool Filtrado)
        {
            oPers.Sentencia =  "SELECT pr.ID_Persona,pr.ID_Roll,r.Rol_Nombre Roll ";
            oPers.Sentencia += "FROM FH_PersonaRoll pr WITH(NOLOCK) ";
            oPers.Sentencia += "INNER JOIN FH_Roll r WITH(NOLOCK) ON r.ID_Roll=pr.ID_Roll ";
            oPers.Sentencia += "WHERE pr.ID_Estatus=1 AND pr.ID_Persona=" + Session["NoPersona"].ToString().Trim();
            if (Filtrado)
            {
                // Doubling single quotes keeps the typed text inside the LIKE literal; for
                // example, O'Neil becomes O''Neil.
                oPers.Sentencia += " AND r.Rol_Nombre LIKE '%" + TxtBusqueda.Text.Trim().Replace("'", "''") + "%'";
            }
            // Grouping on all three selected columns folds duplicate person–role rows into one
            // grid row.
            oPers.Sentencia+=" GROUP BY pr.ID_Roll,r.Rol_Nombre,pr.ID_Persona";
            ds = oPers.BuscaInfo();
            GrPersonaRoll.DataSource = ds;
            // Page-level DataBind binds every control on the page, the grid among them.
            DataBind();
        }
        #endregion

        #region EventosControles
        protected void imgBuscaOrden_Click(object sender, ImageClickEventArgs e)
        {
            // An empty search box reloads the unfiltered list.
            CargaGrid(Session["sServidor"].ToString().Trim(), "FH_Gestion", TxtBusqueda.Text.Length > 0);
        }
        protected void imgMuestraTodo_Click(object sender, ImageClickEventArgs e)
        {
            CargaGrid(Session["sServidor"].ToString().Trim(), "FH_Gestion", false);
        }
        protected void imgNuevo_Click(object sender, ImageClickEventArgs e)
        {
            Session["AccionRoll"] = "0";
            Response.Redirect("FHL_Cat_PersonaRollDet.aspx");
        }
        protected void imgEdit_Click(object sender, ImageClickEventArgs e)
        {
            DataGridColumn dg_Column = GrPersonaRoll.Columns[0];
            // The first column must be the checkbox column, or this cast throws.
            DataGridControls.CheckBoxColumn dg_checkBoxColumn = (DataGridControls.CheckBoxColumn)dg_Column;
            // Editing needs exactly one checked row: none or several only show a message.
            if (dg_checkBoxColumn.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar un Roll",this);
            }
            else
                if (dg_checkBoxColumn.SelectedIndexes.Length > 1)
                {
                    oPers.ShowMessage("Solo puede seleccionar un Roll", this);
                }
                else
                {                                       
                    int dg_RowValue;
                    foreach (int dg_RowValue_loopVariable in dg_checkBoxColumn.SelectedIndexes)
                    {
                        dg_RowValue = dg_RowValue_loopVariable;
                        if (!(GrPersonaRoll.Items[dg_RowValue].Cells[1].Text==null))
                        {
                            // Cells 1 to 3 are read as person, role id and role name. The person
                            // key is overwritten with the row's value.
                            Session["NoPersona"] = GrPersonaRoll.Items[dg_RowValue].Cells[1].Text;
                            Session["ID_Roll"] = GrPersonaRoll.Items[dg_RowValue].Cells[2].Text;
                            Session["Roll"] = GrPersonaRoll.Items[dg_RowValue].Cells[3].Text;
                            Session["AccionRoll"] = "1";
                            // Redirect ends the response, so the loop stops after the first row.
                            Response.Redirect("FHL_Cat_PersonaRollDet.aspx");
                        }                       
                    }
                }
        }
        protected void imgRegresar_Click(object sender, ImageClickEventArgs e)
        {
            Response.Redirect("MELVIFEN_Cat_PersonaCab.aspx");
        }
        protected void imgEliminar_Click(object sender, ImageClickEventArgs e)
        {
            DataGridColumn dg_Column = GrPersonaRoll.Columns[0];
            DataGridControls.CheckBoxColumn dg_checkBoxColumn = (DataGridControls.CheckBoxColumn)dg_Column;
            if (dg_checkBoxColumn.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar un Roll", this);
            }
            else
            {
                int dg_RowValue;
                // Each checked row is deleted by its person and role pair, and the grid is then
                // reloaded once.
                foreach (int dg_RowValue_loopVariable in dg_checkBoxColumn.SelectedIndexes)
                {
                    dg_RowValue = dg_RowValue_loopVariable;
                    if (!(GrPersonaRoll.Items[dg_RowValue].Cells[1].Text==null))
                    {
                        oPers.Sentencia = "DELETE FH_PersonaRoll WHERE ID_Persona=" + GrPersonaRoll.Items[dg_RowValue].Cells[1].Text + " AND ID_Roll=" + GrPersonaRoll.Items[dg_RowValue].Cells[2].Text;
                        oPers.Ejecuta();
                    }
                }
                CargaGrid(Session["sServidor"].ToString().Trim(), "FH_Gestion", false);
            }
        }
        #endregion        
}
}
