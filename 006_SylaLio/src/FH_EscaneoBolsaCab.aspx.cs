/*
 * Links a scanned bag to a ticket by running a stored procedure once both boxes hold text, with
 * connection settings taken from session on every load. The procedure's first row carries an
 * "error" column: "Correcto" means success and clears only the bag box, so several bags can be
 * scanned against the same ticket.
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
    public partial class FH_EscaneoBolsaCab : System.Web.UI.Page
    {
        clsPersLorraVio oPers = new clsPersLorraVio();

        protected void Page_Load(object sender, EventArgs e)
        {
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
        }

        protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
        {
            // Values are trimmed first, so input made only of spaces counts as empty.
            if (txtTicket.Text.Trim() == "")
            {
                oPers.ShowMessage("Es necesario el ticket", this);
                return;
            }
            if (txtBolsa.Text.Trim() == "")
            {
                oPers.ShowMessage("Es necesario el numero bolsa", this);
                return;
            }
            oPers.Sentencia = "execute sp_scaneoBolsa '" + txtTicket.Text.Trim().Replace("'", "''") + "','" + txtBolsa.Text.Trim().Replace("'", "''") + "'";
            DataSet dsDatosCta = oPers.BuscaInfo();
            // When the procedure returns no rows, no message appears and both boxes keep their
            // text.
            if (dsDatosCta.Tables[0].Rows.Count > 0)
            {

                if (dsDatosCta.Tables[0].Rows[0]["error"].ToString().Trim() != "Correcto")
                {
                    oPers.ShowMessage(dsDatosCta.Tables[0].Rows[0]["error"].ToString().Trim(), this);
                }
                else
                {
                    txtBolsa.Text = "";
                    txtBolsa.Focus();
                }
            }
        }
    }
}
