/*
 * Runs the Sp_CopiaIncidencia procedure for the RMA number typed in TxtBoxBuscaRMA and reports the
 * result through oData.ShowMessage. The click handler builds the statement text with EscapaSql,
 * runs it through BuscaInfo, and reads the Error and Ierror columns of the first returned row. An
 * empty box stops before any query is run.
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
    public partial class FH_BuscaRMA : System.Web.UI.Page
    {
        clsPersLorraVio oData = new clsPersLorraVio();
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        protected void imgCopiaRMA_Click(object sender, ImageClickEventArgs e)
        {
            if (TxtBoxBuscaRMA.Text == "")
            {
                oData.ShowMessage("Es necesario el numero de RMA", this);
            }
            else
            {
                DataSet dsDatos = new DataSet();


                // Doubling single quotes keeps the typed value inside one quoted literal, so an
                // input of O'Neil is sent as 'O''Neil'.
                oData.Sentencia = "execute FH_CALRANEX.. Sp_CopiaIncidencia'" + EscapaSql(TxtBoxBuscaRMA.Text) + "'";

                dsDatos = oData.BuscaInfo();
                if (dsDatos.Tables[0].Rows.Count > 0)
                {
                    // An Error value of "0" means success. Any other value shows the Ierror text
                    // instead.
                    if (dsDatos.Tables[0].Rows[0]["Error"].ToString() == "0")
                    {
                        oData.ShowMessage("Datos guardados", this);
                    }
                    else
                    {
                        oData.ShowMessage(dsDatos.Tables[0].Rows[0]["Ierror"].ToString(), this);
                    }
                }
                else
                {
                    oData.ShowMessage("No se pudo realizar", this);
                }
                
            }
            
            
        }

        private static string EscapaSql(string sValor)
        {
            return sValor == null ? "" : sValor.Replace("'", "''");
        }
        
    }
}
