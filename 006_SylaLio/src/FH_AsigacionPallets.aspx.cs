/*
 * Manages the pallets assigned to one incident. The incident id comes from session, the grid lists
 * that incident's pallets, and the form below edits one pallet at a time. Every database call goes
 * through the shared oPers object, whose server and database are set again from session before
 * each statement. Session["ID_OrdenDistribucionPallet"] carries the pallet record being edited
 * between postbacks and is sent as the first argument of the save procedure. It is "0" after a
 * load or a clear, and it holds a grid row's id after Edit. Edit fills the form from the selected
 * row, Save validates the form and sends it, and Delete removes every checked row and then reloads
 * the grid.
 */
using System;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace SylaLio
{
public class FH_AsigacionPallets : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected HtmlForm form1;
    protected ScriptManager ScriptManager1;
    protected UpdatePanel UpdatePanel1;
    protected Label lblTitulo;
    protected Label LblID_IncidenciaT;
    protected Label LblID_Incidencia;
    protected Label LblOdp_NumPallet;
    protected Label LblOdp_TipoPallet;
    protected Label LblOdp_Largo;
    protected Label LblOdp_Ancho;
    protected Label LblOdp_Alto;
    protected Label LblOdp_Peso;
    protected TextBox TxtOdp_NumPallet;
    protected DropDownList DdlOdp_TipoPallet;
    protected TextBox TxtOdp_Largo;
    protected TextBox TxtOdp_Ancho;
    protected TextBox TxtOdp_Alto;
    protected TextBox TxtOdp_Peso;
    protected DataGrid GrPallet;
    protected ImageButton imgGuardar;
    protected ImageButton imgNuevo;
    protected ImageButton imgEdit;
    protected ImageButton imgEliminar;
    protected DropDownList CBO_Mensajes;

    #region Variables
    /// <summary>
    /// Shared by every method here. Each caller sets Servidor, DataBase and Sentencia before
    /// calling BuscaInfo or Ejecuta, so the last assignment is the one that runs.
    /// </summary>
    clsPersLorraVio oPers = new clsPersLorraVio();
    clsMensajes oMensajes = new clsMensajes();
    string strSQL = "";
    /// <summary>
    /// Holds the last single-pallet result read by CargaPallet; CargaGrid uses its own local
    /// DataSet instead.
    /// </summary>
    DataSet ds = new DataSet();
    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        // Setup runs only on the first request, and postbacks rely on view state for the label and
        // the grid. Session["lang"], Session["sServidor"] and Session["sBase"] must all be
        // present, because ToString on a missing entry throws.
        if (!IsPostBack)
        {
            oMensajes.Idioma = Session["lang"].ToString();
            oMensajes.Pagina = "FH_AsigacionPallets";

            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString().Trim();
            // Without an incident in session the page stays empty. The incident id is read with
            // int.Parse, so a non-integer value throws FormatException.
            if (Session["Id_Incidencia"] != null)
            {
                LblID_Incidencia.Text = Session["Id_Incidencia"].ToString().Trim();
                CargaGrid(int.Parse(Session["Id_Incidencia"].ToString().Trim()));
                Session.Add("ID_OrdenDistribucionPallet", "0");
            }
        } //fin: if
    }//fin: Page_Load
      
    private void CargaGrid(int ID_Incidencia)
    {
        // With only the incident id, the procedure is called in its list form and returns every
        // pallet of that incident, e.g. "EXECUTE FHL..sp_WebOrdenDistribucionPalletConsulta 57".
        strSQL = "EXECUTE FHL..sp_WebOrdenDistribucionPalletConsulta " + ID_Incidencia.ToString().Trim();
        oPers.Servidor = Session["sServidor"].ToString().Trim();
        oPers.DataBase = Session["sBase"].ToString().Trim();
        oPers.Sentencia = strSQL;
        DataSet ds = oPers.BuscaInfo();
        GrPallet.DataSource = ds;
        // Binds the whole page, not only GrPallet, so every data-bound control on the page is
        // rebound.
        this.DataBind();
    }

    private void CargaPallet(int ID_Incidencia, int NumPallet)
    {
        // A pallet number passed as the second argument narrows the same procedure to one pallet.
        // Only the first row of the first table is read, and an empty result leaves the form
        // unchanged.
        strSQL = "EXECUTE fhl..sp_WebOrdenDistribucionPalletConsulta " + ID_Incidencia.ToString().Trim() + "," + NumPallet.ToString().Trim();
        oPers.Servidor = Session["sServidor"].ToString().Trim();
        oPers.DataBase = Session["sBase"].ToString().Trim();
        oPers.Sentencia = strSQL;
        ds = oPers.BuscaInfo();
        if (ds.Tables[0].Rows.Count > 0)
        {
            TxtOdp_NumPallet.Text = ds.Tables[0].Rows[0]["Odp_NumPallet"].ToString().Trim();
            TxtOdp_Peso.Text = ds.Tables[0].Rows[0]["Odp_Peso"].ToString().Trim();
            TxtOdp_Ancho.Text = ds.Tables[0].Rows[0]["Odp_Ancho"].ToString().Trim();
            TxtOdp_Largo.Text = ds.Tables[0].Rows[0]["Odp_Largo"].ToString().Trim();
            TxtOdp_Alto.Text = ds.Tables[0].Rows[0]["Odp_Alto"].ToString().Trim();
            // The pallet type is matched by the item's display text, not its value. When no item
            // matches, the selection stays cleared and the list falls back to its first item.
            ListItem li = DdlOdp_TipoPallet.Items.FindByText(ds.Tables[0].Rows[0]["Odp_TipoPallet"].ToString().Trim());
            DdlOdp_TipoPallet.ClearSelection();
            if (li != null)
                li.Selected = true;
        }
    }

    /// <summary>
    /// Empties the form and resets the edited record id to "0", so a later save no longer carries
    /// the id of a previously edited pallet.
    /// </summary>
    private void RefreshControl()
    {
        TxtOdp_NumPallet.Text = "";
        DdlOdp_TipoPallet.ClearSelection();        
        TxtOdp_Peso.Text = "";
        TxtOdp_Ancho.Text = "";
        TxtOdp_Largo.Text = "";
        TxtOdp_Alto.Text = "";
        Session["ID_OrdenDistribucionPallet"] = "0";
    }
    /// <summary>
    /// Both checks must pass: oPers.IsNumeric and an invariant-culture decimal parse with
    /// NumberStyles.Float. That parse accepts "12.5" and "1e3" but rejects "12,5", because
    /// thousands separators are not allowed.
    /// </summary>
    private bool EsNumero(string texto)
    {
        decimal valor;
        return oPers.IsNumeric(texto) && decimal.TryParse(texto, NumberStyles.Float, CultureInfo.InvariantCulture, out valor);
    }

    /// <summary>
    /// Rewrites an already validated number in invariant form for the SQL text, e.g. "1e3" becomes
    /// "1000" and "012.50" becomes "12.50". It throws on any text that EsNumero would reject.
    /// </summary>
    private static string NumeroSql(string texto)
    {
        return decimal.Parse(texto, NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Estatus is appended unchanged as the last procedure argument; the Save button passes 1.
    /// </summary>
    private void GuardaAsignacionPallet(int Estatus)
    {
        string nip="";
        // Checks run in a fixed order: width, length, height, weight, then pallet number. Only the
        // first failure is reported, and nothing is sent until all of them pass.
        if (!EsNumero(TxtOdp_Ancho.Text.Trim()))
        {
            oPers.ShowMessage("Ancho debe de ser un dato númerico.", this);
        }
        else
            if (!EsNumero(TxtOdp_Largo.Text.Trim()))
            {
                oPers.ShowMessage("Largo debe de ser un dato númerico.", this);
            }
            else
                if (!EsNumero(TxtOdp_Alto.Text.Trim()))
                {
                    oPers.ShowMessage("Alto debe de ser un dato númerico.", this);
                }
                else
                    if (!EsNumero(TxtOdp_Peso.Text.Trim()))
                    {
                        oPers.ShowMessage("Peso debe de ser un dato númerico.", this);
                    }
                    else
                    if (TxtOdp_NumPallet.Text.Trim().Length > 0 && !EsNumero(TxtOdp_NumPallet.Text.Trim()))
                    {
                        oPers.ShowMessage("Pallet debe de ser un dato númerico.", this);
                    }
                    else
                    {
                        if (TxtOdp_NumPallet.Text.Trim().Length == 0)
                        {
                            nip = "0";
                        }
                        else
                            nip = NumeroSql(TxtOdp_NumPallet.Text.Trim());
                        // Arguments in order: the record id from session, the incident from the
                        // label, the user from Session["Id_Persona"], the pallet number, the
                        // pallet type quoted with its single quotes doubled, then width, length,
                        // height, weight and status.
                        oPers.Sentencia = "EXECUTE fhl..sp_WebOrdenDistribucionPalletConsultaEdit " + Session["ID_OrdenDistribucionPallet"].ToString().Trim() + ",";
                        oPers.Sentencia = oPers.Sentencia + int.Parse(LblID_Incidencia.Text.Trim()).ToString() + "," + Session["Id_Persona"].ToString().Trim() + "," + nip.Trim() + ",'";
                        oPers.Sentencia = oPers.Sentencia + DdlOdp_TipoPallet.SelectedItem.ToString().Trim().Replace("'", "''") + "',";
                        oPers.Sentencia = oPers.Sentencia + NumeroSql(TxtOdp_Ancho.Text.Trim()) + "," + NumeroSql(TxtOdp_Largo.Text.Trim()) + ",";
                        oPers.Sentencia = oPers.Sentencia + NumeroSql(TxtOdp_Alto.Text.Trim()) + "," + NumeroSql(TxtOdp_Peso.Text.Trim()) + "," + Estatus.ToString().Trim();
                        oPers.Servidor = Session["sServidor"].ToString().Trim();
                        oPers.DataBase = Session["sBase"].ToString().Trim();
                        DataSet Ds2 = oPers.BuscaInfo();
                        // The procedure answers with one row holding Error and Mensaje. On "0" the
                        // grid is reloaded and the form cleared; on any other value the form keeps
                        // the entered data. Mensaje is shown in both cases.
                        if (Ds2.Tables[0].Rows[0]["Error"].ToString().Trim() == "0")
                        {
                            CargaGrid(int.Parse(Session["Id_Incidencia"].ToString().Trim()));
                            RefreshControl();
                        }
                        oPers.ShowMessage(Ds2.Tables[0].Rows[0]["Mensaje"].ToString().Trim(), this);
                    }
    }
    protected void imgNuevo_Click(object sender, ImageClickEventArgs e)
    {
        RefreshControl();
    }
    protected void imgGuardar_Click(object sender, ImageClickEventArgs e)
    {
        GuardaAsignacionPallet(1);
    }
    /// <summary>
    /// Editing requires exactly one checked row in the custom checkbox column at index 0.
    /// </summary>
    protected void imgEdit_Click(object sender, ImageClickEventArgs e)
    {
        int itemindex = -1;
        DataGridControls.CheckBoxColumn cbc;
        cbc = (DataGridControls.CheckBoxColumn)GrPallet.Columns[0];

        if (cbc.SelectedIndexes.Length == 0)
        {
            oPers.ShowMessage("Debe seleccionar al menos un registro.", this);
        }
        else
            if (cbc.SelectedIndexes.Length > 1)
            {
                oPers.ShowMessage("Seleccione solo un registro.", this);

            }
            else
            {

                itemindex = cbc.SelectedIndexes[0];
                // Cell 1 holds the record id, which is kept in session for the next save. Cell 2
                // holds the pallet number, which is used to reload the pallet's details.
                Session["ID_OrdenDistribucionPallet"] = GrPallet.Items[itemindex].Cells[1].Text.Trim();
                CargaPallet(int.Parse(LblID_Incidencia.Text.Trim()), int.Parse(GrPallet.Items[itemindex].Cells[2].Text.Trim()));
            }
    }
    protected void imgEliminar_Click(object sender, ImageClickEventArgs e)
    {
        DataGridColumn d = GrPallet.Columns[0];
        DataGridControls.CheckBoxColumn cbc = (DataGridControls.CheckBoxColumn)d;

        if (cbc.SelectedIndexes.Length == 0)
        {
            oPers.ShowMessage("Debe seleccionar al menos un registro.", this);
        }
        else
        {
            int itemidx;
            // Each checked row is deleted by its id from cell 1 together with the session incident
            // id, and the form is cleared for each row.
            foreach (int itemindex in cbc.SelectedIndexes)
            {
                itemidx = itemindex;
                if (GrPallet.Items[itemidx].Cells[1].Text != null)
                {
                    RefreshControl();
                    Session["ID_OrdenDistribucionPallet"] = GrPallet.Items[itemidx].Cells[1].Text.Trim();
                    strSQL = "EXECUTE fhl..sp_WebOrdenDistribucionPalletConsultaElimina " + Session["ID_OrdenDistribucionPallet"].ToString().Trim() + " , " + Session["Id_Incidencia"].ToString().Trim();
                    oPers.Servidor = Session["sServidor"].ToString().Trim();
                    oPers.DataBase = Session["sBase"].ToString().Trim();
                    oPers.Sentencia = strSQL;
                    oPers.Ejecuta();
                }
            }
            // The grid is reloaded once, after all deletions, so it shows only the pallets that
            // remain.
            CargaGrid(int.Parse(LblID_Incidencia.Text.Trim()));
        }
    }
}
}
