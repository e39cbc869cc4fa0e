/*
 * Uploads an orders file and a boxes or series file, saves each under c:\tmp, and passes it to the
 * loaders of the shared oPers object chosen by the session's database name. Page_Load points oPers
 * at the session server and database, and the click handler depends on that having run first.
 * Which of the three closing branches runs depends on which uploads were sent. Each branch may
 * send back a log file named after the upload.
 */
using System;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace SylaLio
{
    public partial class FH_CargaPedidos : System.Web.UI.Page
    {
        /// <summary>
        /// Created with each page instance, so every request gets its own object, which Page_Load
        /// configures before the button event uses it.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        protected void Page_Load(object sender, EventArgs e)
        {
            // Requires sServidor and sBase in session; if either key is missing, ToString throws
            // here.
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();

            // This check is case-sensitive, unlike the ToUpper checks in the click handler. For
            // FH_AVAYA the boxes upload carries series and the orders upload carries the Do file.
            if (Session["sBase"].ToString() == "FH_AVAYA")
            {

                lblCajas.Text = "Archivo de series:";
                lblPedidos.Text = "Archivo Do";
            }
        }

        protected void imgGuardar_Click(object sender, ImageClickEventArgs e)
        {
            bool lbOk = false;
            bool lbOk2 = false;
            string lsMsg = "";
            // The movement type is required only when an orders file is sent and the base is not
            // FH_AVAYA, so a boxes-only load skips this check.
            if (cboTipoMovimiento.SelectedValue == "-1" && fuPedidos.HasFile && Session["sBase"].ToString().ToUpper() != "FH_AVAYA")
            {
                oPers.ShowMessage("Debe proporcionar el tipo de movimiento a realizar", this);

                return;
            }

            // Only the names are compared, so two different files with the same name are also
            // rejected.
            if (fuCajas.FileName == fuPedidos.FileName) { oPers.ShowMessage("Los archivo no pueden ser los mismos", this); return; }
            if (fuPedidos.HasFile)
            { //Guardado temporal de archivo de pedidos

                // Saved with the client's file name; the log files checked below are looked up in
                // this same folder.
                fuPedidos.SaveAs("c:\\tmp\\" + fuPedidos.FileName);
                // Only FH_DYCLASS and FH_AVAYA call a loader; for any other base the file is saved
                // and lbOk stays false.
                if (Session["sBase"].ToString().ToUpper() == "FH_DYCLASS")
                lbOk = oPers.CargaPedidos(fuPedidos,Session["sBase"].ToString(),cboTipoMovimiento.SelectedValue);
                else if (Session["sBase"].ToString().ToUpper() == "FH_AVAYA")
                {
                    // The Avaya path reports success itself instead of relying on a log download.
                    lbOk = oPers.CargaArchivoAvayaDo(fuPedidos, Session["sBase"].ToString());
                    if(lbOk)
                        oPers.ShowMessage("Archivo procesado", this);
                }
                    
            }
            // Mirrors the orders step: DYCLASS sets lbOk2, while Avaya loads series with the app
            // root, person id and entity from session.
            if (fuCajas.HasFile)
            { //Guardado temporal de archivo de cajas
                fuCajas.SaveAs("c:\\tmp\\" + fuCajas.FileName);
                if (Session["sBase"].ToString().ToUpper() == "FH_DYCLASS")
                lbOk2 = oPers.CargaCajas(fuCajas, Session["sBase"].ToString()); 
                else if (Session["sBase"].ToString().ToUpper() == "FH_AVAYA")
                    oPers.CargaSeriesAvaya(Server.MapPath("~/"), Session["Id_Persona"].ToString(), fuCajas, this, Session["sBase"].ToString(), ref lsMsg, true, int.Parse(Session["Entidad"].ToString()));
            }

            // With both files and DYCLASS, the detail log named after the boxes file is sent only
            // when both loads succeeded.
            if (fuPedidos.HasFile && fuCajas.HasFile)
            {
                if (Session["sBase"].ToString().ToUpper() == "FH_DYCLASS")
                    if (lbOk && lbOk2)
                    {
                        if (System.IO.File.Exists("c:\\tmp\\LogDetallePedido" + fuCajas.FileName)) DescargaArchivoLog("c:\\tmp\\LogDetallePedido" + fuCajas.FileName);
                    }
                    else if (Session["sBase"].ToString().ToUpper() == "FH_AVAYA")
                    {
                        if (System.IO.File.Exists("c:\\tmp\\LogDetallePedido" + fuCajas.FileName)) DescargaArchivoLog("c:\\tmp\\LogDetallePedido" + fuCajas.FileName);
                    }
            }

            // Orders only: the orders log is sent on success and also on failure, unless Errores
            // is "1", which is reported as an already processed file.
            if (fuPedidos.HasFile && !fuCajas.HasFile)
            {
                if (Session["sBase"].ToString().ToUpper() == "FH_DYCLASS")
                    if (lbOk)
                    {
                        if (System.IO.File.Exists("c:\\tmp\\logPedidos" + fuPedidos.FileName)) DescargaArchivoLog("c:\\tmp\\logPedidos" + fuPedidos.FileName);
                    }
                    else
                    {
                        if (oPers.Errores == "1")
                        {
                            oPers.ShowMessage("No se guardo la informacion de pedidos, el archivo que intenta guardar ya se proceso", this);
                        }
                        else
                        {
                            if (System.IO.File.Exists("c:\\tmp\\logPedidos" + fuPedidos.FileName)) DescargaArchivoLog("c:\\tmp\\logPedidos" + fuPedidos.FileName);
                        }
                    }
            }

            // Boxes only follows the same rule as orders only, using the detail log and lbOk2.
            if (!fuPedidos.HasFile && fuCajas.HasFile)
            {
                if (Session["sBase"].ToString().ToUpper() == "FH_DYCLASS")
                    if (lbOk2)
                    {
                        if (System.IO.File.Exists("c:\\tmp\\LogDetallePedido" + fuCajas.FileName)) DescargaArchivoLog("c:\\tmp\\LogDetallePedido" + fuCajas.FileName);
                    }
                    else
                    {
                        if (oPers.Errores == "1")
                        {
                            oPers.ShowMessage("No se guardo la informacion de cajas, el archivo que intenta guardar ya se proceso", this);
                        }
                        else
                        {
                            if (System.IO.File.Exists("c:\\tmp\\LogDetallePedido" + fuCajas.FileName)) DescargaArchivoLog("c:\\tmp\\LogDetallePedido" + fuCajas.FileName);
                        }
                    }
            }
        }

        /// <summary>
        /// Reads the whole log into memory and sends it as an attachment under its own file name.
        /// </summary>
        private void DescargaArchivoLog(String Archivo)
        {
            Byte[] buffer = null;
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                using (System.IO.FileStream fs = System.IO.File.Open(Archivo, System.IO.FileMode.Open))
                {
                    // Sizing the stream first lets the single Read fill its buffer, and ToArray
                    // then copies exactly fs.Length bytes.
                    stream.SetLength(fs.Length);
                    fs.Read(stream.GetBuffer(), 0, (int)fs.Length);
                    buffer = stream.ToArray();
                    fs.Close();
                }
            }

            Response.Clear();
            Response.AddHeader("Content-Disposition", "attachment; filename=" + System.IO.Path.GetFileName(Archivo));
            Response.AddHeader("Content-Length", buffer.Length.ToString());
            Response.ContentType = "application/excel";
            Response.BinaryWrite(buffer);
            // Response.End ends the request here, so one postback can send at most one log.
            Response.End();
        }
    }
}
