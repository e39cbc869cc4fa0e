/*
 * Takes an uploaded product-entry file, passes it to the clsPersLorraVio object for processing,
 * and then sends back a log file as an Excel attachment. Page_Load points that object at the
 * server and database held in session and keeps the upload's name in session. imgGuarda_Click
 * sends the upload down one of two processing routes, chosen by the session Entidad value. The
 * save path and the error button both reach MuestraLogErrores, which finds the log through that
 * stored name.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using FlexCel.Core;
using FlexCel.Report;

namespace SylaLio
{
    public class FH_EntradaProductos : System.Web.UI.Page
    {
        #region controles
        protected HtmlForm form1;
        protected Label lbTitulo;
        protected FileUpload fuEntrada;
        protected ImageButton imgRegresa;
        protected ImageButton imgGuarda;
        protected CheckBox chkPrecios;
        protected CheckBox chkAfectaInventario;
        protected Label lbMensaje;
        protected Label lblProductos;
        protected HyperLink hlnkArchivoProc;
        protected ImageButton imgMuestraError;
        #endregion

        #region variables
        FlexCel.Report.FlexCelReport flxlPartidas = null;
        /// <summary>
        /// Shared by every handler; its Servidor and DataBase are set in Page_Load before any event
        /// handler calls it.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        string strSQL="";
        #endregion

        #region eventos
        protected void Page_Load(object sender, EventArgs e)
        {
            // Assumes sServidor and sBase are already in session; calling ToString on a missing
            // entry throws.
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
            // The price checkbox is shown only for this database name.
            if (Session["sBase"].ToString() == "FH_TALTEDEX")
            {
                chkPrecios.Visible = true;
                chkPrecios.Text = "Actualiza Precios";
            }

            // Seeds the session flag once, so it keeps any later value across requests.
            if (Session["ErrorAlCargar"] == null) Session.Add("ErrorAlCargar", "0");
            if (fuEntrada.HasFile) {
                if (fuEntrada.FileName != null) {
                    // Keeping the name in session lets MuestraLogErrores find the log on a later
                    // postback, such as the error button, when the upload control is empty.
                    Session["ArchivoEntrada"] = fuEntrada.FileName;
                    fuEntrada.Attributes["filename"] = fuEntrada.FileName;
                    lblProductos.Text = fuEntrada.Attributes["filename"].ToString();
                }
            }
            // With nothing posted FileName is empty, so the label is cleared.
            if (fuEntrada.FileName.Trim().Length == 0) lblProductos.Text = fuEntrada.FileName;
        }
        protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
        {
            lblProductos.Text = fuEntrada.FileName;
            if (fuEntrada.HasFile)
            {
                if (fuEntrada.FileName != null) {
                    fuEntrada.Attributes["filename"] = fuEntrada.FileName;
                    lblProductos.Text = fuEntrada.Attributes["filename"].ToString();
                }
            }
            // Only an Entidad of exactly 2679, after trimming, takes the CargaProductoDalrotro
            // route; every other value goes through GeneraEntradaInicial.
            if (Session["Entidad"].ToString().Trim() == "2679")
            {
                string Entrada="";
                if (fuEntrada.HasFile)
                {
                    oPers.CargaProductoDalrotro(Server.MapPath("/"), Session["Id_Persona"].ToString(), fuEntrada, this, Session["sBase"].ToString(), ref Entrada, chkAfectaInventario.Checked, int.Parse(Session["Entidad"].ToString()));
                    // When Errores is "1" only the format message is shown; otherwise the log is
                    // downloaded.
                    if (oPers.Errores == "1")
                    {
                        oPers.ShowMessage("Archivo con formato incorrecto.", this);
                    }
                    else
                    {
                        MuestraLogErrores();
                    }
                }
                else
                    oPers.ShowMessage("Debe de proporcionar el archivo a procesar.", this);
            }
            else
            {

                GeneraEntradaInicial();
            }


        }//
        #endregion
        #region funciones - subrutinas

        protected void imgMuestraError_Click(object sender, ImageClickEventArgs e)
        {
            MuestraLogErrores();
        }

        /// <summary>
        /// Builds the log path from the current upload name, or the session name if the upload is
        /// empty. For example, entradas.xls gives c:\tmp\log_entradas.xls, sent as
        /// log_entradas.xls. If that file does not exist, the method does nothing and the page
        /// renders normally.
        /// </summary>
        private void MuestraLogErrores()
        {
            Stream stream = null;
            byte[] buffer = new byte[10000];
            int length;
            long dataToRead;
            string nombreArchivo = fuEntrada.FileName;
            if (nombreArchivo.Trim().Length == 0 && Session["ArchivoEntrada"] != null) nombreArchivo = Session["ArchivoEntrada"].ToString();
            string filepath = "c:\\tmp\\log_" + nombreArchivo;
            string filename = Path.GetFileName(filepath);
            if (File.Exists(filepath))
            {
                try
                {
                    stream = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.Read);
                    dataToRead = stream.Length;
                    Response.ContentType = "application/vnd.ms-excel";
                    Response.AddHeader("Content-Disposition", "attachment; filename=" + filename);
                    // Copies in chunks of up to 10000 bytes. A 25000-byte log goes as 10000, 10000
                    // and 5000, leaving 0. A client disconnect sets -1 to stop the loop.
                    while (dataToRead > 0)
                    {
                        if (Response.IsClientConnected)
                        {
                            length = stream.Read(buffer, 0, 10000);
                            Response.OutputStream.Write(buffer, 0, length);
                            Response.Flush();
                            buffer = new byte[10000];
                            dataToRead = dataToRead - length;
                        }
                        else
                        {
                            dataToRead = -1;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Runs after the headers are set, so the error text goes out as the body of
                    // the attachment.
                    Response.Write("Error : " + ex.Message);
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
                // Ends the request so no page markup follows the file bytes.
                Response.End();
            }
        }

        /// <summary>
        /// iPrecios becomes 1 only when the database is FH_TALTEDEX or FH_CALRANEX and the price
        /// box is checked; in all other cases it stays -1.
        /// </summary>
        private void GeneraEntradaInicial()
        {
            string sEntrada = "";
            int iPrecios = -1;

            if (fuEntrada.HasFile)
            {
                if (Session["sBase"].ToString() == "FH_TALTEDEX")
                {
                    if (chkPrecios.Checked)
                    {
                        iPrecios = 1;
                    }
                    else
                    {
                        iPrecios = -1;
                    }

                }

                if (Session["sBase"].ToString() == "FH_CALRANEX")
                {
                    if (chkPrecios.Checked)
                    {
                        iPrecios = 1;
                    }
                    else
                    {
                        iPrecios = -1;
                    }
                    
                }

                // The log is shown whether GuardaEntradaProductos returns true or false.
                if (oPers.GuardaEntradaProductos(Server.MapPath("/"), Session["Id_Persona"].ToString(), fuEntrada, this, Session["sBase"].ToString(),ref sEntrada, chkAfectaInventario.Checked,iPrecios))
                {                    
                    MuestraLogErrores();
                }
                else
                {                    
                    MuestraLogErrores();
                }
            }
            else
                oPers.ShowMessage("Debe de proporcionar el archivo a procesar",this);
        }
        #endregion

    }
}
