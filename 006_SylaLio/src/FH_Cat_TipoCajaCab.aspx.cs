/*
 * Runs a search over the GrTipoCaja grid and hands the chosen record to the edit page. Both search
 * buttons go through CargaGrid, which builds an EXECUTE of sp_WebCat_TipoCajaConsulta and binds
 * the result. The new and edit buttons pass their choice to FH_Cat_TipoCajaCabEdit.aspx through
 * Session["ID_TipoCaja"] and Session["Accion"], with 0 meaning new and 1 meaning edit.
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
    public partial class FH_Cat_TipoCajaCab : System.Web.UI.Page
    {
        private clsPersLorraVio oPers = new clsPersLorraVio();
        private clsMensajes oMensajes = new clsMensajes();

        string strSQL = "";
        /// <summary>
        /// The page is rebuilt on every request and this setup runs only on the first load, so on
        /// postbacks oPers has no server or database until CargaGrid sets them.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                oMensajes.Idioma = Session["lang"].ToString();
                oMensajes.Pagina = "FH_TipoCajaCab";
                oPers.Servidor = Session["sservidor"].ToString();
                oPers.DataBase = "FH_GALROLOR";
            }

        }

        /// <summary>
        /// The procedure always gets a numeric argument and a text argument. Filtered numeric text
        /// "12" gives "... 12,''", text abc gives "... 0,'abc'" with single quotes doubled, and an
        /// unfiltered call gives "... 0,''".
        /// </summary>
        private void CargaGrid(string fsServidor, string fsBase, Boolean Filtrado)
        {
            strSQL = "EXECUTE sp_WebCat_TipoCajaConsulta ";

            if (Filtrado)
            {
                if (oPers.IsNumeric(TxtBusqueda.Text.Trim()))
                {
                    strSQL = strSQL + TxtBusqueda.Text.Trim() + ",''";
                }
                else
                {
                    strSQL = strSQL + "0,'" + TxtBusqueda.Text.Trim().Replace("'", "''") + "'";
                }
            }
            else
            {
                strSQL += "0,''";
            }

            oPers.Servidor = fsServidor;
            oPers.DataBase = fsBase;
            oPers.Sentencia = strSQL;
            DataSet oData = oPers.BuscaInfo();

            GrTipoCaja.DataSource = oData;
            // The page-level DataBind binds every control on the page, not only the grid.
            DataBind();
        }

        protected void imgBuscaOrden_Click(object sender, ImageClickEventArgs e)
        {
            // A search with an empty box behaves like show-all.
            CargaGrid(Session["sServidor"].ToString(), "FH_GALROLOR", (TxtBusqueda.Text.Trim().Length > 0));
        }

        protected void imgMuestraTodo_Click(object sender, ImageClickEventArgs e)
        {
            CargaGrid(Session["sServidor"].ToString(), "FH_GALROLOR", false);
        }

        protected void imgNuevo_Click(object sender, ImageClickEventArgs e)
        {
            // "0" as the ID, Accion 0 and id=-1 in the query string all mark a new record for the
            // edit page.
            Session["ID_TipoCaja"] =  "0";
            Session["Accion"] = 0;
            Response.Redirect("FH_Cat_TipoCajaCabEdit.aspx?id=-1");
        }

        protected void imgEdit_Click(object sender, ImageClickEventArgs e)
        {
            // Column 0 must be the check-box column; editing goes ahead only when exactly one row
            // is checked.
            System.Web.UI.WebControls.DataGridColumn dgCol = (GrTipoCaja.Columns[0] as System.Web.UI.WebControls.DataGridColumn);
            DataGridControls.CheckBoxColumn colCheck
                = (DataGridControls.CheckBoxColumn)dgCol;
            if (colCheck.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar un registro.", this);
            }
            else if (colCheck.SelectedIndexes.Length > 1)
            {
                oPers.ShowMessage("Solo puede seleccionar un registro.", this);
            }
            else
            {
                foreach (int intIndex in colCheck.SelectedIndexes)
                {
                    // Cell 1 of the checked row holds the record ID.
                    if (GrTipoCaja.Items[intIndex].Cells[1].Text != null)
                    {                                             
                        Session["ID_TipoCaja"] = GrTipoCaja.Items[intIndex].Cells[1].Text;
                    }
                }

                // A blank ID keeps the user on this page without a message.
                if (Session["ID_TipoCaja"] != null && Session["ID_TipoCaja"].ToString().Trim().Length > 0)
                {
                    Session["Accion"] = 1;
                    Response.Redirect("FH_Cat_TipoCajaCabEdit.aspx");
                }
            }
        }

        protected void GrTipoCaja_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
        }
    }
}
