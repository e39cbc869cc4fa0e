/*
 * Processes an uploaded file and then sends back a log built from that upload's name. Each
 * request, Page_Load points oPers at the server and database held in session and shows the chosen
 * file name in lblProductos. imgGuarda_Click passes the upload, session values and the inventory
 * checkbox to oPers.TelbeDorOs, then streams c:\tmp\log_<name> to the browser as an Excel
 * attachment. imgMuestraError_Click downloads that log on its own. Session keys sServidor, sBase,
 * Id_Persona and Entidad must already be set, because they are read with ToString.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.IO;
using System.Web.Services;
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.Render;
using FlexCel.Pdf;
using FlexCel.XlsAdapter;

namespace SylaLio
{
    public partial class FHL_CargaOSBright : System.Web.UI.Page
    {
        #region Variables
        clsPersLorraVio oPers = new clsPersLorraVio();
        string strSQL = "";
        #endregion

        #region Variables Formas
        FlexCel.Report.FlexCelReport flxlPartidas = null;
        #endregion

        #region "Eventos"
        protected void Page_Load(object sender, EventArgs e)
        {
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();

            // Seeds ErrorAlCargar with "0" only when the session lacks it, so an existing value
            // survives postbacks.
            if (Session["ErrorAlCargar"] == null) Session.Add("ErrorAlCargar", "0");

            if (!Page.IsPostBack)
            {                
            }

            if (fuEntrada.HasFile)
            {
                if (!(fuEntrada.FileName == null))
                {
                    this.fuEntrada.Attributes["filename"] = this.fuEntrada.FileName;
                    lblProductos.Text = this.fuEntrada.Attributes["filename"].ToString();
                }
            }

            // With no file posted, FileName is empty, so the label is cleared.
            if (fuEntrada.FileName.Trim().Length == 0) lblProductos.Text = fuEntrada.FileName;
        }


        protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
        {
            lblProductos.Text = fuEntrada.FileName;
            if (fuEntrada.HasFile)
            {
                if (!(fuEntrada.FileName == null))
                {
                    this.fuEntrada.Attributes["filename"] = this.fuEntrada.FileName;
                    lblProductos.Text = this.fuEntrada.Attributes["filename"].ToString();
                }
            }
            GuardaOS();
        }
        #endregion
        #region metodos

        protected void imgMuestraError_Click(object sender, ImageClickEventArgs e)
        {
            MuestraLogErrores();
        }
        private void MuestraLogErrores()
        {
            Stream Strm = null;
            byte[] ar = new byte[10000];
            int iSize;
            long Len;
            // The log name comes from the upload name. For example, datos.xls maps to
            // c:\tmp\log_datos.xls and downloads as log_datos.xls.
            string sFilePath = @"c:\tmp\log_" + fuEntrada.FileName;
            string sFileName = Path.GetFileName(sFilePath);

            // With no log present, the method returns without ending the response, so the page
            // renders normally.
            if (!File.Exists(sFilePath))
            {
                return;
            }
            try
            {
                Strm = new FileStream(sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                Len = Strm.Length;

                Response.ContentType = "application/vnd.ms-excel";
                Response.AddHeader("Content-Disposition", "attachment; filename=" + sFileName);

                // Each pass sends up to 10000 bytes and subtracts what was read. A 25000-byte log
                // goes out as 10000, 10000 and 5000. If the client disconnects, Len becomes -1,
                // which ends the loop.
                while (Len > 0)
                {
                    if (Response.IsClientConnected)
                    {
                        iSize = Strm.Read(ar, 0, 10000);
                        Response.OutputStream.Write(ar, 0, iSize);
                        Response.Flush();
                        ar = new Byte[10000];
                        Len = Len - iSize;
                    }
                    else
                    {
                        Len = -1;
                    }
                }
            }
            catch (Exception exc)
            {
                Response.Write("Error : " + exc.Message);
            }
            finally
            {
                if (Strm != null)
                {
                    Strm.Close();
                }
            }
            // Ending here keeps page markup out of the downloaded file, including after an error
            // message.
            Response.End();
        }

        private void GuardaOS()
        {
            string msg = "";
            if (fuEntrada.HasFile)
            {
                // Whether TelbeDorOs returns true or false, the log is offered for download.
                if (oPers.TelbeDorOs(Server.MapPath("/"), Session["Id_Persona"].ToString(), fuEntrada, this, Session["sBase"].ToString(), ref msg,chkAfectaInventario.Checked,int.Parse(Session["Entidad"].ToString()) ))
                {
                    MuestraLogErrores();
                }
                else
                    MuestraLogErrores();
            }
            else
                oPers.ShowMessage("Debe de proporcionar el archivo a procesar", this);
        }

        #endregion        
}
}
