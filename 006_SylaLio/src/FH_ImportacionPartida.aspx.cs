/*
 * Takes an uploaded file and passes it to oPers.ImportacionPartida along with session values and
 * the inventory checkbox. It then streams back a log file from c:\tmp named after the upload.
 * Page_Load sets the connection on every request and stores the uploaded file name in Session.
 * That lets MuestraLogErrores find the log on a later postback that carries no file. imgGuarda
 * imports and then shows the log, while imgMuestraError only shows it.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.IO.Ports;
using System.IO;
using System.Data.SqlClient;


namespace SylaLio
{
    public partial class FH_ImportacionPartida : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The flag is set to "0" only when the session does not have it yet.
            if (Session["ErrorAlCargar"] == null) Session.Add("ErrorAlCargar", "0");

            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();

            if ((fuEntrada.HasFile) && (fuEntrada.FileName != null))
            {
                fuEntrada.Attributes["filename"] = fuEntrada.FileName;
                lblProductos.Text = fuEntrada.Attributes["filename"].ToString();
                // The stored name is the fallback MuestraLogErrores uses when no file is posted.
                Session["ArchivoPartida"] = fuEntrada.FileName;
            }

            // When no file was posted, FileName is empty and the label is cleared.
            if (fuEntrada.FileName.Trim().Length == 0) lblProductos.Text = fuEntrada.FileName;

           
        }

        private void MuestraLogErrores()
        {
            Stream MiArchivo = null;
            byte[] Buffer = new byte[10000];
            int Longitud;
            long Tamanio;

            // The posted name takes precedence, so the log found is always "log_" plus the most
            // recent file name.
            string st_nombre = fuEntrada.HasFile ? fuEntrada.FileName : Convert.ToString(Session["ArchivoPartida"]);
            string st_file = @"c:\tmp\log_" + st_nombre;
            string FileName = Path.GetFileName(st_file);

            // A missing log ends the method silently, without ending the response.
            if (!File.Exists(st_file)) return;

            try
            {
                MiArchivo = new FileStream(st_file, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                Tamanio = MiArchivo.Length;

                Response.ContentType = "application/vnd.ms-excel";
                Response.AddHeader("Content-Disposition", "attachment; filename=" + FileName);

                // Reads 10,000-byte chunks until the remaining size reaches zero; a 25,000-byte
                // log goes out as 10,000, 10,000, then 5,000. A client disconnect sets the size to
                // -1 so the loop stops.
                while (Tamanio > 0)
                {

                    if (Response.IsClientConnected)
                    {
                        Longitud = MiArchivo.Read(Buffer, 0, 10000);
                        Response.OutputStream.Write(Buffer, 0, Longitud);
                        Response.Flush();
                        Buffer = new Byte[10000];
                        Tamanio = Tamanio - Longitud;
                    }
                    else
                    {
                        Tamanio = -1;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error text is written after the attachment headers, so it becomes part of
                // the download.
                Response.Write("Error : " + ex.Message);
            }
            finally
            {
                if (MiArchivo != null)
                {
                    MiArchivo.Close();
                }
            }
            // The response ends once the stream is closed, whether or not the copy succeeded.
            Response.End();	
        }


        private void ImportacionPartidas()
        {
            string cuantosProductosGuardo = "";
            if (fuEntrada.HasFile)
            {
                // Session "Id_Persona", "sBase" and "Entidad" must be set, and "Entidad" must
                // parse as an integer. The upload control and this page are handed over whole.
                oPers.ImportacionPartida(Server.MapPath("/"), Session["Id_Persona"].ToString(), fuEntrada, this, Session["sBase"].ToString(), ref cuantosProductosGuardo, chkAfectaInventario.Checked, Int32.Parse(Session["Entidad"].ToString()));
                //se carga el log de errores encontrados
                MuestraLogErrores();
             }
            else
                oPers.ShowMessage("Debe de proporcionar el archivo a procesar", this);


        }

 
        private FlexCel.Report.FlexCelReport flxlPartidas = null;
        private clsPersLorraVio oPers = new clsPersLorraVio();
        private string strSQL = "";


        protected void imgMuestraError_Click(object sender, ImageClickEventArgs e)
        {
            MuestraLogErrores();
        }
        protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
        {
            // The label is reset to the posted name before the import, so it shows an empty name
            // when no file was sent.
            lblProductos.Text = fuEntrada.FileName;
            if ((fuEntrada.HasFile) && (fuEntrada.FileName != null))
            {
                fuEntrada.Attributes["filename"] = fuEntrada.FileName;
                lblProductos.Text = fuEntrada.Attributes["filename"].ToString();
            }

            ImportacionPartidas();
            
        }
    }
}
