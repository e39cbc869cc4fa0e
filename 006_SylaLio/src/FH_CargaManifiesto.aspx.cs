/*
 * Uploads a manifest spreadsheet, passes it to clsPersLorraVio.GuardaManifiesto, and then streams
 * a log file back to the browser as an Excel download. Page_Load points the shared oPers instance
 * at the session's server and database and shows the uploaded file name in lblProductos. The save
 * button goes straight to the import with no client group, and a separate button downloads the log
 * again.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Report;

namespace SylaLio
{
    public class FH_CargaManifiesto : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.FileUpload fuEntrada;
        protected System.Web.UI.WebControls.ImageButton imgRegresa;
        protected System.Web.UI.WebControls.ImageButton imgGuarda;
        protected System.Web.UI.WebControls.Label lblProductos;
        protected System.Web.UI.WebControls.Label lbMensaje;
        protected System.Web.UI.WebControls.HyperLink hlnkArchivoProc;
        protected System.Web.UI.WebControls.ImageButton imgMuestraError;
        FlexCelReport flxlPartidas = null;
        /// <summary>
        /// Page_Load configures this instance before any click handler runs, so GuardaManifiesto
        /// uses the server and database named in session.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        string strSQL = "";
        protected System.Web.UI.WebControls.CheckBox chkAfectaInventario;


        protected void Page_Load(object sender, System.EventArgs e)
        {
            // If Session["sServidor"] or Session["sBase"] is missing, ToString throws
            // NullReferenceException and the page fails at once.
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();

            if (Session["ErrorAlCargar"] == null)
                Session.Add("ErrorAlCargar", "0");
            if (!this.Page.IsPostBack)
            {
                
            }
            if (fuEntrada.HasFile)
            {
                if (fuEntrada.FileName != null)
                {
                    fuEntrada.Attributes["filename"] = fuEntrada.FileName;
                    lblProductos.Text = fuEntrada.Attributes["filename"].ToString();
                }
            }
            // With no file in the request the name is empty, so this clears the label; otherwise
            // the file name set above stays.
            if (fuEntrada.FileName.Trim().Length == 0)
                lblProductos.Text = fuEntrada.FileName;
        }
        
        protected void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            lblProductos.Text = fuEntrada.FileName;
            if (fuEntrada.HasFile)
            {
                if (fuEntrada.FileName != null)
                {
                    fuEntrada.Attributes["filename"] = fuEntrada.FileName;
                    lblProductos.Text = fuEntrada.Attributes["filename"].ToString();
                }
            }
            // No other check happens here; CargaManifiesto itself refuses to run without a file.
            CargaManifiesto();
        }

        protected void imgMuestraError_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            MuestraLogErrores();
        }


        private void MuestraLogErrores()
        {
            
            // The log is looked up at c:\tmp\log_ plus the uploaded name, so manifiesto.xls maps
            // to c:\tmp\log_manifiesto.xls and downloads as log_manifiesto.xls. When no file is
            // selected on this postback the name is empty.
            String _url = "c:\\tmp\\log_" + fuEntrada.FileName;
            

            string realPath = _url;

            String name = System.IO.Path.GetFileName(realPath);

            if (!System.IO.File.Exists(realPath))
            {
                return;
            }

            Stream stream = null;
            byte[] buffer = new byte[10000];
            int bytesRead;
            long bytesToRead;

            try
            {
                stream = new FileStream(realPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                bytesToRead = stream.Length;

                Response.ContentType = "application/vnd.ms-excel";
                Response.AddHeader("Content-Disposition", "attachment; filename=" + name);

                // Sends the file in 10000-byte chunks with a flush after each; a 25000-byte log
                // takes three passes. A disconnected client ends the loop early by setting the
                // counter to -1.
                while (bytesToRead > 0)
                {
                    if (Response.IsClientConnected)
                    {
                        bytesRead = stream.Read(buffer, 0, 10000);
                        Response.OutputStream.Write(buffer, 0, bytesRead);
                        Response.Flush();
                        buffer = new Byte[10000];
                        bytesToRead = bytesToRead - bytesRead;
                    }
                    else
                    {
                        bytesToRead = -1;
                    }
                }
            }
            catch (Exception exc)
            {
                Response.Write("Error : " + exc.Message);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            // Ends the response so that no page markup follows the file, including after an error
            // was written in the catch.
            Response.End();
        }

        private void CargaManifiesto()
        {
            string lsError = "";
            if (fuEntrada.HasFile)
            {
                // No client group is passed, unlike the IMEI page. int.Parse throws if
                // Session["Entidad"] is not an integer string, and the log is streamed whether the
                // call returns true or false.
                if (oPers.GuardaManifiesto(Server.MapPath("/"), Session["Id_Persona"].ToString(), fuEntrada
                    , this, Session["sBase"].ToString(), ref lsError, chkAfectaInventario.Checked, int.Parse(Session["Entidad"].ToString())))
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
    }
}
