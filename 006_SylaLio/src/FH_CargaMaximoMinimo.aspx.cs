/*
 * Handles the upload of a single file and runs it through the data object's MaximoMinimo
 * processing. That processing uses the server, database, person and entity values taken from the
 * session, and the state of the inventory checkbox. Page_Load sets the connection values on oPers
 * before any click handler runs. After processing, the page sends the matching log file,
 * c:\tmp\log_ plus the uploaded file name, back as an Excel attachment. The error button can
 * request that log again later.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using CrystalDecisions.Shared;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.ReportSource;
using CrystalDecisions.Web;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Report;

namespace SylaLio
{
    public partial class FH_CargaMaximoMinimo : System.Web.UI.Page
    {
        /// <summary>
        /// A new instance is built on every request, so its server and database must be set again
        /// in each Page_Load.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        string strSQL = "";
        private FlexCelReport flxlPartidas = null;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
        protected global::System.Web.UI.WebControls.FileUpload fuEntrada;
        protected global::System.Web.UI.WebControls.ImageButton imgRegresa;
        protected global::System.Web.UI.WebControls.ImageButton imgGuarda;
        protected global::System.Web.UI.WebControls.Label lblProductos;
        protected global::System.Web.UI.WebControls.Label lbMensaje;
        protected global::System.Web.UI.WebControls.HyperLink hlnkArchivoProc;
        protected global::System.Web.UI.WebControls.ImageButton imgMuestraError;
        protected global::System.Web.UI.WebControls.CheckBox chkAfectaInventario;


        protected void Page_Load(object sender, EventArgs e)
        {
            // The session must already hold sServidor and sBase; if either key is missing,
            // ToString throws before the page can load.
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
            // The flag is set to "0" only the first time, so a value stored later by other code
            // survives postbacks.
            if (Session["ErrorAlCargar"] == null)
                Session.Add("ErrorAlCargar", "0");


            if (fuEntrada.HasFile && fuEntrada.FileName != null)
            {

                fuEntrada.Attributes["filename"] = fuEntrada.FileName;
                lblProductos.Text = fuEntrada.Attributes["filename"].ToString();
            }


            // With no file posted, FileName is empty, so the label is cleared to an empty string.
            if (fuEntrada.FileName.Trim().Length == 0)     //limpiar el control
                lblProductos.Text = fuEntrada.FileName;
        }

        protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
        {
            lblProductos.Text = fuEntrada.FileName;

            if (fuEntrada.HasFile && fuEntrada.FileName != null)
            {

                fuEntrada.Attributes["filename"] = fuEntrada.FileName;
                lblProductos.Text = fuEntrada.Attributes["filename"].ToString();
            }
            // Processing runs even when the label logic above is skipped; MaximoMinimo itself
            // checks HasFile again.
            MaximoMinimo();
        }

        protected void imgMuestraError_Click(object sender, ImageClickEventArgs e)
        {
            MuestraLogErrores();
        }

        private void MuestraLogErrores()
        {

            Stream iStream = null;
            Byte[] buffer = new Byte[10000];
            int length;
            long dataToRead;
            // The log path depends only on the current upload's file name, so with no file posted
            // this becomes c:\tmp\log_ and usually does not exist.
            string filepath = @"c:\tmp\log_" + fuEntrada.FileName;
            string filename = Path.GetFileName(filepath);
            // With no log present the method returns quietly and the page renders normally.
            if (!File.Exists(filepath)) return;

            try
            {
                iStream = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.Read);
                dataToRead = iStream.Length;
                Response.ContentType = "application/vnd.ms-excel";
                Response.AddHeader("Content-Disposition", "attachment; filename=" + filename);

                while (dataToRead > 0)
                {
                    if (Response.IsClientConnected)
                    {
                        // Read may return fewer than 10000 bytes, so dataToRead falls by the
                        // actual count; a 25000-byte log goes out as 10000, 10000 and 5000.
                        length = iStream.Read(buffer, 0, 10000);
                        Response.OutputStream.Write(buffer, 0, length);
                        Response.Flush();
                        buffer = new Byte[10000];
                        dataToRead = dataToRead - length;
                    }
                    else
                    {
                        dataToRead = -1; //prevent infinite loop if user disconnects
                    }
                }
            }
            catch (Exception ex)
            {
                // The error text is written into the same response, after any bytes already
                // flushed.
                Response.Write("Error : " + ex.Message);
            }
            finally
            {
                if (iStream != null)
                {
                    iStream.Close();
                }
            }
            // Ends the request so no page markup is appended to the downloaded file.
            Response.End();
        }

        private void MaximoMinimo()
        {
            string Errores = "";
            if (fuEntrada.HasFile)
            {
                // Both the success and failure branches show the log, so the returned flag does
                // not change what the user receives.
                if (oPers.MaximoMinimo(Server.MapPath("/"), Session["Id_Persona"].ToString(), fuEntrada, this, Session["sBase"].ToString(), ref Errores, chkAfectaInventario.Checked, int.Parse(Session["Entidad"].ToString())))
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
