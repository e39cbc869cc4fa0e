/*
 * Looks up a bag by the number scanned into TxtNoBolsa and, when a matching row exists, runs a
 * stored procedure with that bag's id, scan number and incident id, then clears the box for the
 * next scan. The server name comes from session, while the database is always FHL.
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
    public partial class FH_EscaneoBolsa : System.Web.UI.Page
    {
        clsPersLorraVio oPers = new clsPersLorraVio();

        protected void Page_Load(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// These fields are filled from the first matching row and read only within the same
        /// TxtNoBolsa_TextChanged call; each request gets a new page instance, so they never carry
        /// values between postbacks.
        /// </summary>
        string ID_Bolsa;
        string Bol_NoBolsaCelScan;
        string ID_Incidencia;
        
        protected void TxtNoBolsa_TextChanged(object sender, EventArgs e)
        {
            
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = "FHL";
            
            DataSet ds = new DataSet();
            
            // Doubling single quotes keeps the scanned text inside its SQL string literal; if
            // several rows share the number, only the first is used.
            oPers.Sentencia = "SELECT ID_Bolsa, ID_Incidencia, Bol_NoBolsaCelScan, Bol_FechaCel, Bol_NoBolsaApliScan, Bol_FechaApli " + 
                                "FROM FHL..FH_Bolsa WITH(NOLOCK) " +
                                "WHERE Bol_NoBolsaCelScan='" + TxtNoBolsa.Text.Trim().Replace("'", "''") + "'";

            ds = oPers.BuscaInfo();

            if (ds.Tables[0].Rows.Count > 0)
            {
                try
                {
                    ID_Incidencia = ds.Tables[0].Rows[0]["ID_Incidencia"].ToString().Trim();
                    ID_Bolsa = ds.Tables[0].Rows[0]["ID_Bolsa"].ToString().Trim();
                    Bol_NoBolsaCelScan = ds.Tables[0].Rows[0]["Bol_NoBolsaCelScan"].ToString().Trim();
                    oPers.Sentencia = "EXECUTE FHL..SP_WebTerminoXBolsa '" + Bol_NoBolsaCelScan.Replace("'", "''") + "'," + ID_Bolsa + "," + ID_Incidencia;

                    oPers.Ejecuta();
                    
                    TxtNoBolsa.Text = "";
                    TxtNoBolsa.Focus();
                }
                catch (Exception ex)
                {
                    // A failure while reading the row or running the procedure shows the full
                    // exception text and leaves the typed number in the box, so it can be retried.
                    LblError.Text = ex.ToString();
                }
            }
            else
            {
                // The message is built before the box is cleared, so it still shows the number
                // that was not found.
                LblError.Text = "No se encontro el registro con el No. de bolsa " + TxtNoBolsa.Text.Trim();
                TxtNoBolsa.Focus();
                TxtNoBolsa.Text = "";
            }
        }
    }
}
