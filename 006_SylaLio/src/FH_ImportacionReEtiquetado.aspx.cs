/*
 * Takes an uploaded file, hands it to clsImportacionReEtiquetado for import and then streams back
 * a matching log file from c:\tmp. Each request first copies the session's server and database
 * into the importer. On save, imgGuarda_Click puts the file name in the label and calls
 * CargaReEtiquetado, which also sets the user and entity ids before the import. Whatever the
 * import returns, MuestraLogErrores sends c:\tmp\log_ plus the upload's name, if that file exists,
 * and imgMuestraError_Click can request the same file on demand.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SylaLio.App_Data;
using System.IO;
using FlexCel.Report;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Render;


namespace SylaLio
{
    /// <summary>
    /// Code-behind page whose fields match the server controls declared in its markup;
    /// oImpReEtiquetado and oPers are fresh for every request.
    /// </summary>
    public class FH_ImportacionReEtiquetado : System.Web.UI.Page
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
        protected System.Web.UI.WebControls.CheckBox chkAfectaInventario;
        private FlexCelReport flxlPartidas = null;
        clsImportacionReEtiquetado oImpReEtiquetado = new clsImportacionReEtiquetado();
        clsPersLorraVio oPers = new clsPersLorraVio();
        private string strSQL = "";

        protected void Page_Load(object sender, EventArgs e)
        {

            // ======================= //
            // definicion de variables //
            // ======================= //
            oImpReEtiquetado.Pem_Servidor = Session["sServidor"].ToString();
            // Both session keys must be set before this page loads; if either is missing, Session
            // returns null and ToString throws.
            oImpReEtiquetado.Pem_BaseDatos = Session["sBase"].ToString();

            // Sets the flag only when it is absent, so a value stored by an earlier request is
            // kept.
            if (Session["ErrorAlCargar"] == null) Session.Add("ErrorAlCargar", "0");

            // ============================================ //
            // carga nombre del archivo cargado a variables //
            // ============================================ //
            if (fuEntrada.HasFile && fuEntrada.FileName != null)
            {
                // Copies the name into the control's attributes, so it is rendered on the input
                // tag and read back into the label.
                fuEntrada.Attributes["filename"] = fuEntrada.FileName;
                lblProductos.Text = fuEntrada.Attributes["filename"].ToString();
            }
            
            // ==================================== //
            // muestra archivo que se selecciono // 
            // ==================================== //
            if (fuEntrada.FileName.Trim().Length == 0)
            {
                // Reached only when no file was posted, so the label is cleared to an empty name.
                lblProductos.Text = fuEntrada.FileName;
            }
        }

        /// <summary>
        /// Refreshes the label from the posted file before the import so the page shows what was
        /// sent.
        /// </summary>
        protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
        {
            // ==================================== //
            // muestra archivo que se selecciono // 
            // ==================================== //
            lblProductos.Text = fuEntrada.FileName;

            // ============================================ //
            // carga nombre del archivo cargado a variables //
            // ============================================ //
            if (fuEntrada.HasFile && fuEntrada.FileName != null)
            {
                fuEntrada.Attributes["filename"] = fuEntrada.FileName;
                lblProductos.Text = fuEntrada.Attributes["filename"].ToString();
            }

            // Does the validation, import and log download; it ends the response if a log file is
            // found.
            CargaReEtiquetado();
            
        }

        protected void imgMuestraError_Click(object sender, ImageClickEventArgs e)
        {
            // Sends the log for the name of the file posted with this click, so the user must
            // select the file again.
            MuestraLogErrores();
        }

        private void MuestraLogErrores()
        {

            Stream iStream = null;
            
            // Sized to match the 10000-byte reads below.
            Byte[] buffer = new Byte[10000];
            
            int length;
            
            // Total bytes to read: 
            long dataToRead;
        
            // ========================================================//
            // Nombre del archivo de error //
            string strNombreEntrada = fuEntrada.FileName;
            // Path separators are invalid file name characters, so this check keeps the upload
            // name from adding a directory to the log path; on failure nothing is sent.
            if (strNombreEntrada.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            {
                return;
            }
            // For example, an upload named lote.xlsx maps to c:\tmp\log_lote.xlsx.
            string strFileName = "c:\\tmp\\log_" + strNombreEntrada;

            // Obtiene el nombre del archivo sin el directorio
            string strFileTitle = System.IO.Path.GetFileName(strFileName);

            // A missing log returns without sending anything or showing a message.
            if (File.Exists(strFileName) == true)
            {
            }
            else
            {
                return;
            }

            try
            {
                // Open the file.
                iStream = new System.IO.FileStream(strFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);


                // Total bytes to read:
                dataToRead = iStream.Length;

                // Always sent as an Excel attachment named after the log, for example
                // log_lote.xlsx.
                Response.ContentType = "application/vnd.ms-excel";
                Response.AddHeader("Content-Disposition", "attachment; filename=" + strFileTitle);

                // Read the bytes.
                while (dataToRead > 0)
                {
                    // Verify that the client is connected.
                    if (Response.IsClientConnected)
                    {
                        // Read the data in buffer
                        length = iStream.Read(buffer, 0, 10000);

                        // Write the data to the current output stream.
                        Response.OutputStream.Write(buffer, 0, length);

                        // Flush the data to the HTML output.
                        Response.Flush();

                        // A new buffer each pass; only the first length bytes are written anyway.
                        buffer = new Byte[10000];

                        // Read may return fewer bytes than asked; a 25000-byte file goes 10000,
                        // 10000, 5000 and then the loop ends at zero.
                        dataToRead = dataToRead - length;
                    }
                    else
                    {
                        // prevent infinite loop if user disconnects
                        dataToRead = -1;
                    }
                }
            }
            catch (Exception ex)
            {
                // Trap the error, if any. 
                Response.Write("Error : " + ex.Message);
            }
            finally
            {
                // Runs on both success and error so the file handle is always released.
                if (iStream != null)
                {
                    // Close the file.
                    iStream.Close();
                }
            }
            // Ends the request so no page markup follows the file bytes or the error text.
            Response.End();
        }

        private void CargaReEtiquetado()
        {

            if (this.fuEntrada.HasFile == true)
            {
                // Both session values must be integer strings, or int.Parse throws.
                oImpReEtiquetado.ID_PersonaUsuario = int.Parse(Session["Id_Persona"].ToString());
                oImpReEtiquetado.ID_PersonaEntidad = int.Parse(Session["Entidad"].ToString());

                // Both outcomes lead to the log download, so the return value does not change what
                // the user sees.
                if (oImpReEtiquetado.CargaReEtiquetadoGalrolor(this.fuEntrada) == true)
                {
                    MuestraLogErrores();
                }
                else
                {
                    MuestraLogErrores();
                }
            }
            else
            {
                // Without a file the importer is never called and only this message appears.
                oPers.ShowMessage("Debe de proporcionar el archivo a procesar", this);
            }
        }
    }
}
