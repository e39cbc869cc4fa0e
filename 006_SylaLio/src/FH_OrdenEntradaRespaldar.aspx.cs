/*
 * Backs up and then clears entry order headers and details by running a stored procedure, and
 * shows the result as a page message. Each load points the data-access object at the session's
 * server and database; the procedure runs only on a postback whose query string has "do".
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using PelvaVia;

namespace SylaLio
{
    public class FH_OrdenEntradaRespaldar : System.Web.UI.Page
    {
        clsPersLorraVio oPers = new clsPersLorraVio();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Both session values must already be set, since they are read on every load.
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
            if (Page.IsPostBack)
            {
                if (Request.QueryString["do"] != null)
                {
                    Session.Remove("do");
                    respaldaYLimpiaOrdenEntrada();
                }
            }
        }

        private void respaldaYLimpiaOrdenEntrada()
        {

            try
            {
                oPers.Sentencia = "EXEC sp_OrdenEntradaCabYDetRespaldaYLimpia";
                DataSet dts = oPers.BuscaInfo();
                // The text comes from the first row's "mensaje" column, and an empty first table
                // counts as an unknown error.
                if (dts.Tables[0].Rows.Count > 0)
                {
                    oPers.ShowMessage(dts.Tables[0].Rows[0]["mensaje"].ToString(), this);
                }
                else
                {
                    oPers.ShowMessage("No se logró respaldar. Error desconocido.", this);
                }
            }
            catch (Exception ex)
            {
                // Any exception is shown to the user with its message and is not rethrown.
                oPers.ShowMessage("No se logró respaldar. " + ex.Message, this);
            }
        }


        protected void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            oPers.ConfirmaAccion("FH_OrdenEntradaRespaldar.aspx", this, "Form1", "Confirma respaldar y limpiar Ordenes de entrada");
        }



    }
}
