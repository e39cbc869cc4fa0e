/*
 * Saves an uploaded file into c:\tmp and passes it to oPers.CargaArchivoAvaya_eDocumento with the
 * session's person id. It then reports success or the collected error text. If a Log_ file named
 * after the upload exists, it is sent back as an attachment.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using CrystalDecisions.Shared;
using CrystalDecisions.Web;
using System.Net.NetworkInformation;
using System.Data.SqlClient;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Report;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.ReportSource;

namespace SylaLio
{
    public partial class FH_CargaeDocument : System.Web.UI.Page
    {
        clsPersLorraVio oPers = new clsPersLorraVio();
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
        protected global::System.Web.UI.WebControls.Label lblPedidos;
        protected global::System.Web.UI.WebControls.FileUpload fuPedidos;
        protected global::System.Web.UI.WebControls.ImageButton imgRegresar;
        protected global::System.Web.UI.WebControls.ImageButton imgGuardar;

        protected void Page_Load(object sender, EventArgs e)
        {
      
        }

        protected void imgGuardar_Click(object sender, ImageClickEventArgs e)
        {
            bool bearchivosGenerados = false;

            if (fuPedidos.HasFile)
            {
                string carpetaTmp = Path.GetFullPath("c:\\tmp\\.");
                // GetFileName drops any folders from the client-supplied name, and GetFullPath
                // normalises the combined path before the prefix check.
                string rutaArchivo = Path.GetFullPath(Path.Combine(carpetaTmp, Path.GetFileName(fuPedidos.FileName)));
                // If the resolved path does not fall under c:\tmp, the handler stops without
                // saving or reporting anything.
                if (!rutaArchivo.StartsWith(carpetaTmp, StringComparison.OrdinalIgnoreCase))
                    return;

                fuPedidos.SaveAs(rutaArchivo);

                // Only the database is set here; the session must hold sBase and id_Persona, or
                // ToString throws.
                oPers.DataBase = Session["sBase"].ToString();
                
                bearchivosGenerados = oPers.CargaArchivoAvaya_eDocumento(fuPedidos, int.Parse(Session["id_Persona"].ToString()));
                 
                if (!bearchivosGenerados)
                {
                    // On failure the message shown is whatever the data object collected in its
                    // Errores property.
                    oPers.ShowMessage(oPers.Errores, this);
                }
                    else
                {
                    oPers.ShowMessage("Archivo procesado", this);
                }

                 // The log is optional; when it is absent, the page just shows the message above.
                 if (File.Exists(@"c:\tmp\Log_" + fuPedidos.FileName))
                     DescargaArchivoLog(@"c:\tmp\Log_" + fuPedidos.FileName);
                
            }
        }

        private void DescargaArchivoLog(string Archivo)
        {
            byte[] bytes = null; 
            using (MemoryStream ms = new MemoryStream())
            {
                using (FileStream fs = File.Open(Archivo, FileMode.Open))
                {
                    // The stream is sized to the file first so that GetBuffer exposes enough room;
                    // ToArray then copies exactly that many bytes.
                    ms.SetLength(fs.Length);
                    fs.Read(ms.GetBuffer(), 0, (int)fs.Length);
                    bytes = ms.ToArray();
                    fs.Close();
                }
            }

            Response.Clear();
            Response.AddHeader("Content-Disposition", "attachment; filename=" + System.IO.Path.GetFileName(Archivo));
            // Content-Length matches the byte array, so the client knows the full size of the
            // download.
            Response.AddHeader("Content-Length", bytes.Length.ToString());

            Response.ContentType = "application/excel";


            Response.BinaryWrite(bytes);
            // Stops the request after the file bytes are sent, so the page HTML is not added to
            // the download.
            Response.End();
        }


    }
}
