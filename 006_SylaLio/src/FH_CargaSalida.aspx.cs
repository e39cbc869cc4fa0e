/*
 * Uploads a file and, depending on the service chosen in cmbGenera, has oPers generate either an
 * entry order (value "1") or an exit order (value "2") from it. It then offers the matching log
 * from c:\tmp for download. Page_Load mirrors the chosen file name into a label, imgGuarda_Click
 * checks the choice and dispatches, and imgMuestraError_Click downloads the log again. Both
 * generators receive the same arguments: site root, user, database, upload control, page, entity
 * and the inventory checkbox.
 */
using System;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using FlexCel.Report;
using FlexCel.Core;

namespace SylaLio
{
    public class FH_CargaSalida : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected Label lbTitulo;
        protected FileUpload fuEntrada;
        protected ImageButton imgRegresa;
        protected DropDownList cmbGenera;
        protected ImageButton imgGuarda;
        protected Label lblProductos;
        protected Label lbMensaje;
        protected HyperLink hlnkArchivoProc;
        protected ImageButton imgMuestraError;
        protected CheckBox chkAfectaInventario;

        private FlexCel.Report.FlexCelReport flxlPartidas = null;
        private clsPersLorraVio oPers = new clsPersLorraVio();
        private string strSQL = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // Read from session on every request; a missing entry throws.
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
            // Set to "0" only when the entry is absent.
            if (Session["ErrorAlCargar"] == null) Session.Add("ErrorAlCargar", "0");
            if (!(this.Page.IsPostBack))
            {
            }
            if (fuEntrada.HasFile)
                if (fuEntrada.FileName != null)
                {
                    fuEntrada.Attributes["filename"] = fuEntrada.FileName;
                    lblProductos.Text = fuEntrada.Attributes["filename"].ToString();
                }
            // An empty FileName means nothing was uploaded, so the label is cleared.
            if (fuEntrada.FileName.Trim().Length == 0)
                lblProductos.Text = fuEntrada.FileName;


        }//fin: page load
        
        protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
        {
            
            lblProductos.Text = fuEntrada.FileName;

            //Agregar Archivo al METADATA
            if (fuEntrada.HasFile)
                if (fuEntrada.FileName != null)
                {
                    fuEntrada.Attributes["filename"] = fuEntrada.FileName;
                    lblProductos.Text = fuEntrada.Attributes["filename"].ToString();
                }


            //Verificar si se selecciono un Archivo
            if (cmbGenera.SelectedValue=="-1") {
                oPers.ShowMessage("Es necesario seleccionar el tipo de servicio",this);
            }
            else {
                if (cmbGenera.SelectedValue == "1")
                {
                    GeneraOrdenEntrada();
                }
                if (cmbGenera.SelectedValue == "2")
                {
                    GeneraOrdensalida();
                }
            }

        }//fin: imgGuarda_Click
        protected void imgMuestraError_Click(object sender, ImageClickEventArgs e)
        {
            MuestraLogErrores();
        }
        /// <summary>
        /// Streams c:\tmp\log_ plus the uploaded name as an Excel attachment. When the file is
        /// missing, the method returns without writing anything.
        /// </summary>
        private void MuestraLogErrores() {
            Stream myStream = null;
            byte[] bytes = new byte[10000];
            int bytesRead;
            long fileSize;

            String filename = @"c:\tmp\log_" + fuEntrada.FileName;
            string documentName = Path.GetFileName(filename);
            if (File.Exists(filename))
            {
                try
                {
                    myStream = new FileStream(filename, FileMode.Open,
                    FileAccess.Read, FileShare.Read);
                    fileSize = myStream.Length;
                    Response.ContentType = "application/vnd.ms-excel";
                    Response.AddHeader("Content-Disposition", "attachment; filename=" + documentName);

                    // Sends the file in 10000-byte chunks, flushing each one, so a 25000-byte log
                    // goes out as 10000, 10000 and 5000 bytes. A disconnected client makes
                    // fileSize -1, which stops the loop.
                    while (fileSize > 0)
                    {
                        if (Response.IsClientConnected)
                        {
                            bytesRead = myStream.Read(bytes, 0, 10000);
                            Response.OutputStream.Write(bytes, 0, bytesRead);
                            Response.Flush();
                            bytes = new Byte[10000];
                            fileSize -= bytesRead;
                        }
                        else
                        {
                            fileSize = -1;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Response.Write("Error : " + ex.Message);
                }
                finally
                {
                    if (myStream != null)
                    {
                        myStream.Close();
                    }
                }
                // Ends the response after either the download or the error text, so no page markup
                // follows it.
                Response.End();
            }
        }
        
        /// <summary>
        /// Without an upload, only a message is shown. The log is offered whether generation
        /// returns true or false, and Session["Entidad"] must parse as an integer.
        /// </summary>
        private void GeneraOrdensalida()
        {
            string mensaje = "";

            if (fuEntrada.HasFile)
            {
              
                if (oPers.GenSalidaQuabeza(Server.MapPath("/"), Session["Id_Persona"].ToString(), fuEntrada, this, Session["sBase"].ToString(), ref mensaje, chkAfectaInventario.Checked,int.Parse(Session["Entidad"].ToString())))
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
        /// <summary>
        /// Follows the same flow as GeneraOrdensalida but calls GenEntradaQuabeza.
        /// </summary>
        private void GeneraOrdenEntrada()
        {
            string mensaje = "";

            if (fuEntrada.HasFile)
            {
                if (oPers.GenEntradaQuabeza(Server.MapPath("/"), Session["Id_Persona"].ToString(), fuEntrada, this, Session["sBase"].ToString(), ref mensaje,chkAfectaInventario.Checked,int.Parse(Session["Entidad"].ToString())))
                {
                    MuestraLogErrores();
                }
                else {
                    MuestraLogErrores();
                    
                }
            }
            else
                oPers.ShowMessage("Debe de proporcionar el archivo a procesar", this);
        }
      
    }
}
