/*
 * Uploads a client inventory file and then requests a comparison report on it. Page_Load points
 * the data helper at the session's server and database. A successful upload leaves the file name
 * in txtArchivo, and the report button quotes that name into a stored-procedure call held in
 * strSQL for GeneraResultados to hand on.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Report;
using System.Net.Mail;

namespace SylaLio 
{
    public partial class FH_Inventario_Cliente : System.Web.UI.Page
    {
        private FlexCelReport flxlPartidas = null;
        clsPersLorraVio oPers = new clsPersLorraVio( );
        string strSQL = "";        

        protected void Page_Load(object sender, EventArgs e)
        {
            // Both session keys must already be set, or ToString throws here.
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
        }

        protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
        {
            if ( fuEntrada.HasFile )
            {
                if( oPers.GuardaInventarioCliente( Server.MapPath( "/" ), Session["Id_Persona"].ToString( ), fuEntrada, this, Session["sBase"].ToString() ) )
                {
                    oPers.ShowMessage( "Archivo Procesado", this );
                    txtArchivo.Text = fuEntrada.FileName;
                }
                else
                    oPers.ShowMessage( "No es posible procesar el Archivo", this );
            }
            else
                oPers.ShowMessage( "Debe de proporcionar el archivo a procesar", this );
        }

        protected void imgReporte_Click(object sender, ImageClickEventArgs e)
        {
            // Single quotes are doubled for the SQL literal, so O'Brien.xls becomes
            // 'O''Brien.xls'.
            strSQL = "Execute Sp_WebRpt_Inventario_vs_Cliente '" + txtArchivo.Text.Replace("'", "''") + "'";
            GeneraResultados("Inventario FENRADEX vs Cliente", "");
        }

        private void GeneraResultados(string AStrQry, string salida)
        {
            // Works from the strSQL field set by the caller; an empty value leaves this page in
            // place.
            if (strSQL != "")
            {
                Session.Add("sQry", strSQL);
                Session.Add("sReporte", "Inventario FH vs Cliente");
                // Transfer ends this page's processing and runs Consulta.aspx in the same request
                // without this form's values.
                Server.Transfer("Consulta.aspx", false);
            }
        }         
    }
}
