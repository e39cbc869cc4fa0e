/*
 * Takes an uploaded initial-stock file, hands it to oPers for loading, and then streams back a log
 * file named after the upload. Page_Load sets the connection from session and mirrors the chosen
 * file name into lblProductos. The save button picks the FH_GALROLOR loader or the general loader
 * depending on the session database, and both paths end by sending the log whether the load
 * succeeded or not. The log is read from c:\tmp\log_ followed by the upload's name, so a download
 * happens only if a file exists at that path.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using FlexCel.Report;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Pdf;
using System.IO;


namespace SylaLio
{
    public partial class fh_EntradaInicial : System.Web.UI.Page
    {
        FlexCelReport flxlPartidas = null;
        clsPersLorraVio oPers = new clsPersLorraVio();
        string strSQL = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            lbTitulo.Text = "";

            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();

            // Set to "0" only when the session has no value yet; it is not read anywhere in this
            // class.
            if (Session["ErrorAlCargar"] == null) Session.Add("ErrorAlCargar", "0");

            if (fuEntrada.HasFile && fuEntrada.FileName != null)
            {
                fuEntrada.Attributes["filename"] = fuEntrada.FileName;
                lblProductos.Text = fuEntrada.Attributes["filename"];
            }

            // When no file was posted, the label gets the empty name, which clears any earlier
            // text.
            if (fuEntrada.FileName.Trim().Length == 0) lblProductos.Text = fuEntrada.FileName;
        }

        protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
        {
            lblProductos.Text = fuEntrada.FileName;

            if (fuEntrada.HasFile && fuEntrada.FileName != null)
            {
                fuEntrada.Attributes["filename"] = fuEntrada.FileName;
                lblProductos.Text = fuEntrada.Attributes["filename"];
            }

            if (Session["sBase"].ToString() == "FH_GALROLOR")
            {
                GeneraEntradaInicialGalrolor();
            }
            else
            {
                GeneraEntradaInicial();
            }
        }
        protected void imgMuestraError_Click(object sender, ImageClickEventArgs e)
        {
            MuestraLogErrores();
        }
        private void MuestraLogErrores()
        {
            Stream fs = null;
            byte[] buffer = new byte[10000];
            int bytesRead;
            long bytesNotSent;

            // Names holding characters that are invalid in file names are rejected before the log
            // path is built.
            if (fuEntrada.FileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return;

            string ruta = @"c:\tmp\log_" + fuEntrada.FileName;
            string nombre = Path.GetFileName(ruta);

            if (!File.Exists(ruta)) return;

            try
            {
                fs = new FileStream(ruta, FileMode.Open, FileAccess.Read, FileShare.Read);
                // bytesNotSent counts down as chunks go out: a 25000-byte log is sent as 10000,
                // 10000 and 5000 bytes. Setting it to -1 stops the loop if the client disconnects.
                bytesNotSent = fs.Length;

                Response.ContentType = "application/vnd.ms-excel";
                Response.AddHeader("Content-Disposition", "attachment; filename=" + nombre);

                while (bytesNotSent > 0)
                {
                    if (Response.IsClientConnected)
                    {
                        bytesRead = fs.Read(buffer, 0, 10000);
                        Response.OutputStream.Write(buffer, 0, bytesRead);
                        Response.Flush();
                        buffer = new Byte[10000];
                        bytesNotSent -= bytesRead;
                    }
                    else
                    {
                        bytesNotSent = -1;
                    }
                }
            }
            catch (Exception f)
            {
                // A read or write failure is written into the response, after any bytes already
                // sent.
                Response.Write("Error : " + f.Message);
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
            // Ending the response here stops any page HTML from being added after the file; it is
            // reached only when the log file exists.
            Response.End();

        }

        private void GeneraEntradaInicialGalrolor()
        {
            string sUltError = "";

            if (fuEntrada.HasFile)
            {
                // sUltError is passed by reference but not read afterwards. Both branches call
                // MuestraLogErrores, so the loader's result does not change what happens on this
                // page.
                if (oPers.GuardaEntradaInicialGalrolor(Server.MapPath("/"), Session["Id_Persona"].ToString(), fuEntrada, this, Session["sBase"].ToString(), ref sUltError, chkAfectaInventario.Checked))
                {
                    MuestraLogErrores();

                }
                else
                {
                    MuestraLogErrores();
                }
            }
            else
                oPers.ShowMessage("Debe de proporcionar el archivo a procesar", this);


        }
        private void GeneraEntradaInicial()
        {
            string sUltError = "";

            if (fuEntrada.HasFile)
            {
                // Same arguments as the FH_GALROLOR loader: site root path, person id, upload
                // control, page, database name, error text and the inventory flag.
                if (oPers.GuardaEntradaInicial(Server.MapPath("/"), Session["Id_Persona"].ToString(), fuEntrada, this, Session["sBase"].ToString(), ref sUltError, chkAfectaInventario.Checked))
                {
                    MuestraLogErrores();
                    
                }
                else
                {
                    MuestraLogErrores();
                }
            }
            else
                oPers.ShowMessage("Debe de proporcionar el archivo a procesar", this);


        }

    }
}
