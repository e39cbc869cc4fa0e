/*
 * Edits a single box-type record (description and three dimensions). On the first request it sets
 * up the message and persistence objects from Session. If Session holds a nonzero ID_TipoCaja and
 * Accion, it loads that record into the text boxes. Saving validates the fields and calls an edit
 * stored procedure with the session ID, the person ID and the typed values. On success it writes
 * the returned ID back to both the text box and Session, so the next save updates the same record.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace SylaLio
{
    public class FH_Cat_TipoCajaCabEdit : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected ScriptManager ScriptManager1;
        protected UpdatePanel UpdatePanel1;
        protected Label lblTitulo;
        protected Label lbTipoCaja;
        protected Label LblID_TipoCaja;
        protected TextBox TxtID_TipoCaja;
        protected Label LblTc_Descripcion;
        protected TextBox TxtTc_Descripcion;
        protected Label LblTc_Alto;
        protected TextBox TxtTc_Alto;
        protected Label LblTc_Largo;
        protected TextBox TxtTc_Largo;
        protected Label LblTc_Ancho;
        protected TextBox TxtTc_Ancho;
        protected ImageButton imgRegresa;
        protected ImageButton imgGuarda;
        protected DropDownList CBO_Mensajes;

        /// <summary>
        /// oPers is configured in Page_Load and reused by CargaTipoCaja and the save handler; its
        /// DataBase is replaced before each save.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        clsMensajes oMensajes = new clsMensajes();
        string strSQL = "";
        DataSet ds = new DataSet();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                // Session keys lang, sservidor, ID_TipoCaja and Accion must exist before the first
                // load, or ToString throws.
                oMensajes.Idioma = Session["lang"].ToString();
                oMensajes.Pagina = "FH_Cat_TipoCajaCabEdit";

                oPers.Servidor = Session["sservidor"].ToString();
                oPers.DataBase = "FH_Gestion";

                // "0" in either key means a new record, so the form is left empty.
                if (Session["ID_TipoCaja"].ToString().Trim() != "0" && Session["Accion"].ToString().Trim() != "0")
                {
                    CargaTipoCaja(Session["ID_TipoCaja"].ToString().Trim());
                }
            }
        }

        private void CargaTipoCaja(string ID_TipoCaja)
        {
            // The procedure name is qualified with the Session["sBase"] database. The ID is
            // appended unquoted and followed by an empty string argument.
            strSQL = "EXECUTE " + Session["sBase"].ToString() + "..sp_WebCat_TipoCajaConsulta " + ID_TipoCaja.Trim() + ",''";
            oPers.Sentencia = strSQL;
            ds = oPers.BuscaInfo();

            // Only the first row is read; with no rows the text boxes keep their current values.
            if (ds.Tables[0].Rows.Count > 0)
            {
                Session["ID_TipoCaja"] = ds.Tables[0].Rows[0]["ID_TipoCaja"].ToString().Trim();
                TxtID_TipoCaja.Text = ds.Tables[0].Rows[0]["ID_TipoCaja"].ToString().Trim();
                TxtTc_Descripcion.Text = ds.Tables[0].Rows[0]["Tc_Descripcion"].ToString().Trim();
                TxtTc_Alto.Text = ds.Tables[0].Rows[0]["Tc_Alto"].ToString().Trim();
                TxtTc_Largo.Text = ds.Tables[0].Rows[0]["Tc_Largo"].ToString().Trim();
                TxtTc_Ancho.Text = ds.Tables[0].Rows[0]["Tc_Ancho"].ToString().Trim();
            }
        }

        private bool EsNumero(string fsValor)
        {
            decimal ldValor;
            // The value accepts only an optional sign and a decimal point, parsed in the invariant
            // culture. "-3" and "12.5" pass, while "12,5", "1,000", "1e3" and an empty string
            // fail.
            return decimal.TryParse(fsValor.Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out ldValor);
        }

        protected void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // The checks stop at the first failure, so only one message is shown. The description
            // check uses the untrimmed length, so "  " passes it.
            if (TxtTc_Descripcion.Text.Length == 0)
            {
                oPers.ShowMessage("Ingrese Descripción.", this);
            }
            else if (TxtTc_Alto.Text.Length == 0 || !EsNumero(TxtTc_Alto.Text))
            {
                oPers.ShowMessage("Ingrese Alto.", this);
            }
            else if (TxtTc_Largo.Text.Length == 0 || !EsNumero(TxtTc_Largo.Text))
            {
                oPers.ShowMessage("Ingrese Largo.", this);
            }
            else if (TxtTc_Ancho.Text.Length == 0 || !EsNumero(TxtTc_Ancho.Text))
            {
                oPers.ShowMessage("Ingrese Ancho.", this);
            }
            else
            {
                // An empty ID box is treated as a new record, so 0 is sent as the ID.
                if (TxtID_TipoCaja.Text.Trim().Length == 0)
                {
                    Session["Accion"] = "0";
                    Session["ID_TipoCaja"] = "0";
                }

                // Arguments go in this order: ID, person, Alto, Largo, Ancho, description. The
                // numbers are unquoted because they have already passed EsNumero. Quotes in the
                // description are doubled, so O'Neil becomes 'O''Neil'.
                oPers.Sentencia = "EXECUTE sp_WebCat_TipoCajaEdit " + Session["ID_TipoCaja"].ToString().Trim() +  "," + Session["Id_Persona"].ToString().Trim();
                oPers.Sentencia += "," + TxtTc_Alto.Text.Trim() + "," + TxtTc_Largo.Text.Trim() + "," + TxtTc_Ancho.Text.Trim() + ",'" + TxtTc_Descripcion.Text.Trim().Replace("'", "''") + "'";
                oPers.DataBase = Session["sBase"].ToString();
                DataSet ds = new DataSet();
                ds = oPers.BuscaInfo();

                // The first row must carry Error, Mensaje and ID_TipoCaja. Error "0" marks success
                // and sets Accion to "1". Mensaje is shown whether or not the save succeeded.
                if (ds.Tables[0].Rows[0]["Error"].ToString().Trim() == "0")
                {
                    Session["Accion"] = "1";
                    TxtID_TipoCaja.Text = ds.Tables[0].Rows[0]["ID_TipoCaja"].ToString().Trim();
                    Session["ID_TipoCaja"] = TxtID_TipoCaja.Text.Trim();
                }

                oPers.ShowMessage(ds.Tables[0].Rows[0]["Mensaje"].ToString().Trim(), this);
            }
        }

        protected void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Server.Transfer runs the list page on the server, so the browser URL does not
            // change.
            Server.Transfer("FH_Cat_TipoCajaCab.aspx");
        }
    }
}
