/*
 * Lists service tariffs in GrTasas and sends the user to the edit page, either blank or for the
 * checked tariff. On the first request the grid loads only when the session database is
 * FH_GALROLOR, while the show-all button reloads it for any database. oPers must get its server
 * and database before each CargaGrid call.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace SylaLio
{
    public partial class FH_Fac_CatTarifaServiciosCab : System.Web.UI.Page
    {
        DataSet ds = null;
        clsPersLorraVio oPers = new clsPersLorraVio();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                lbTitulo.Text = "Tarifa Servicios";
                if (Session["sBase"].ToString() == "FH_GALROLOR")
                {
                    oPers.Servidor = Session["sservidor"].ToString();
                    oPers.DataBase = Session["sBase"].ToString();
                    CargaGrid();
                }
            }
        }

        private void CargaGrid()
        {
            // The current person's session id is the third argument; the other arguments are
            // passed as zeros and an empty string.
            oPers.Sentencia = "sp_FHL_SalidasEstatusFacturacionTasas 0,0," + Session["Id_Persona"].ToString().Trim() + ",0,0,0,0,''";
            ds = oPers.BuscaInfo();
            GrTasas.DataSource = ds.Tables[0];
            // Binding the whole page also binds GrTasas to the table just assigned.
            DataBind();
        }

        protected void imgNuevo_Click(object sender, ImageClickEventArgs e)
        {
            // Clears any previously chosen tariff; Server.Transfer serves the edit page within
            // this request, so the browser address does not change.
            Session["idTasa"] = "";
            Server.Transfer("FH_Fac_CatTarifaServiciosCabEdit.aspx?id=");
        }

        protected void imgMuestraTodo_Click(object sender, ImageClickEventArgs e)
        {
            oPers.Servidor = Session["sservidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
            CargaGrid();
        }

        protected void imgEdit_Click(object sender, ImageClickEventArgs e)
        {
            DataGridColumn column = GrTasas.Columns[0];
            string sTasa = "";
            DataGridControls.CheckBoxColumn cbc = ((DataGridControls.CheckBoxColumn)column);
            if (cbc.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar la tasa a editar", this);
                return;
            }

            int i;
            // When several rows are checked, each one overwrites sTasa, so the last selected index
            // wins; the tariff id is read from the grid's second cell.
            foreach (int n in cbc.SelectedIndexes)
            {
                i = n;
                if (GrTasas.Items[i].Cells[1].Text != null)
                {
                    sTasa = GrTasas.Items[i].Cells[1].Text;
                }
            }
            // The redirect happens only when the chosen row gave a non-blank id; otherwise the
            // page stays as it is with no message.
            if (sTasa.Trim() != "")
            {
                Session["idTasa"] = sTasa;
                Response.Redirect("FH_Fac_CatTarifaServiciosCabEdit.aspx?id=" + sTasa);
            }
        }
    }

}
