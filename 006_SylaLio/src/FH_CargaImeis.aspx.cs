/*
 * Lets a user upload an IMEI spreadsheet, choose a client group and a load type, and hand the file
 * to one of five clsPersLorraVio import methods. Page_Load points the shared oPers instance at the
 * server and database stored in session, fills the client group list on the first request and
 * shows the uploaded file name in lblProductos. The save button checks the group, then dispatches
 * on the radio button value. Each import routine passes the upload, the session user and entity,
 * and the group to oPers, then streams a log file whose path is built from the uploaded file name
 * back as an Excel download.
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
    public class FH_CargaImeis : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.FileUpload fuEntrada;
        protected System.Web.UI.WebControls.DropDownList cmbClienteGrupo;
        protected System.Web.UI.WebControls.RadioButtonList rbTipoIme;
        protected System.Web.UI.WebControls.ImageButton imgGuarda;
        protected System.Web.UI.WebControls.Label lblProductos;
        protected System.Web.UI.WebControls.Label lbMensaje;
        protected System.Web.UI.WebControls.HyperLink hlnkArchivoProc;
        protected System.Web.UI.WebControls.ImageButton imgMuestraError;
        protected System.Web.UI.WebControls.CheckBox chkAfectaInventario;
        
        FlexCelReport flxlPartidas = null;
        /// <summary>
        /// One instance per page request. Page_Load sets its server and database, and ASP.NET
        /// raises Load before postback click events, so every query and import below goes to the
        /// database named in session.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        string strSQL = "";


        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Session["sServidor"] and Session["sBase"] must already be set; if either is missing,
            // ToString throws NullReferenceException before anything else on the page runs.
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();

            // Adds "0" only when the key is absent, so a value already in the session is kept.
            if (Session["ErrorAlCargar"] == null)
                Session.Add("ErrorAlCargar", "0");
            if (!this.Page.IsPostBack)
            {
                // Runs only on the first request; on postbacks the dropdown keeps its items
                // through view state, so the chosen group is still selected when imgGuarda_Click
                // runs.
                CargaClienteGrupo();
            }
            if (fuEntrada.HasFile)
            {
                if (fuEntrada.FileName != null)
                {
                    fuEntrada.Attributes["filename"] = fuEntrada.FileName;
                    lblProductos.Text = fuEntrada.Attributes["filename"].ToString();
                }
            }
            // With no file in the request the name is empty, so this clears the label; with a file
            // the name is nonblank and the label set above stays.
            if (fuEntrada.FileName.Trim().Length == 0)
                lblProductos.Text = fuEntrada.FileName;
        }

        private void CargaClienteGrupo()
        {
            // The union adds a placeholder row with value -1 and text 'Sel.'; imgGuarda_Click
            // treats -1 as no group chosen.
            oPers.Sentencia = "select id_clientegrupo,clientegrupo_razonsocial from fh_clientegrupo with(nolock) union select -1,'Sel.' ";
            cmbClienteGrupo.DataTextField = "clientegrupo_razonsocial";
            cmbClienteGrupo.DataValueField = "id_clientegrupo";
            cmbClienteGrupo.DataSource = oPers.BuscaInfo();
            // Binds the whole page, which loads the query result into cmbClienteGrupo using the
            // text and value fields set just above.
            this.DataBind();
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

            // Stops before any import while the placeholder row is selected, and shows the message
            // through oPers instead.
            if (cmbClienteGrupo.SelectedValue == "-1")
            {
                oPers.ShowMessage("Es necesario el grupo cliente",this);
                return;
            }

            // Each radio value picks one routine: 0 goes to GuardaImeisRecolectados, 1 to
            // GuardaImeisNuevos, 2 to GuardaImeis, 3 to GuardaImeisStock and 4 to
            // GuardaImeisAccesorios. With no selection SelectedValue is an empty string, so no
            // branch runs and the click ends here.
            if (rbTipoIme.SelectedValue == "0")
            {
                CargaImeisSwap();
            }
            if (rbTipoIme.SelectedValue == "1")
            {
                CargaImeisDoa();
            }
            if (rbTipoIme.SelectedValue == "2")
            {
                CargaImeisRecolecciones();
            }
            if (rbTipoIme.SelectedValue == "3")
            {
                CargaImeisStock();
            }
            if (rbTipoIme.SelectedValue == "4")
            {
                CargaImeisAccesorios();
            }
        }

        /// <summary>
        /// A FileUpload does not keep its file across postbacks, so if the box is empty on this
        /// click, FileName is empty and the log path becomes c:\tmp\log_ alone.
        /// </summary>
        protected void imgMuestraError_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            MuestraLogErrores();
        }

        /// <summary>
        /// The log path is c:\tmp\log_ plus the uploaded file name. For an upload named imeis.xls
        /// it reads c:\tmp\log_imeis.xls, and the download is offered as log_imeis.xls. When no
        /// file exists there, the method returns and the page renders normally.
        /// </summary>
        private void MuestraLogErrores()
        {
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
                // The length is read once, and the loop counts down from it instead of waiting for
                // Read to return zero.
                bytesToRead = stream.Length;

                Response.ContentType = "application/vnd.ms-excel";
                Response.AddHeader("Content-Disposition", "attachment; filename=" + name);

                // Copies in 10000-byte chunks and flushes each one. For a 25000-byte log the reads
                // return 10000, 10000 and 5000, which leaves 0 after three passes.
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
                        // A disconnected client ends the loop by forcing the counter negative, so
                        // no more of the file is read.
                        bytesToRead = -1;
                    }
                }
            }
            catch (Exception exc)
            {
                // The attachment headers may already be set at this point, so the error text goes
                // into the same response body.
                Response.Write("Error : " + exc.Message);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            // Ends the response after the file so that the page markup is not appended to the
            // download. It runs after the catch as well.
            Response.End();
        }
        private void CargaImeisDoa()
        {
            string lsError = "";
            if (fuEntrada.HasFile)
            {
                // Server.MapPath("/") gives the site's physical root. int.Parse throws if
                // Session["Entidad"] is not an integer string. The group value can't be -1 here,
                // because imgGuarda_Click returned earlier in that case.
                if (oPers.GuardaImeisNuevos(Server.MapPath("/"), Session["Id_Persona"].ToString(), fuEntrada
                    , this, Session["sBase"].ToString(), ref lsError, chkAfectaInventario.Checked, int.Parse(Session["Entidad"].ToString())
                    , int.Parse(cmbClienteGrupo.SelectedValue.ToString())))
                {
                    // The log is streamed whether GuardaImeisNuevos returns true or false, so the
                    // user gets it in both outcomes.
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

        private void CargaImeisSwap()
        {
            string lsError = "";
            if (fuEntrada.HasFile)
            {
                // Same arguments and log handling as CargaImeisDoa, but the upload goes to
                // GuardaImeisRecolectados.
                if (oPers.GuardaImeisRecolectados(Server.MapPath("/"), Session["Id_Persona"].ToString(), fuEntrada
                    , this, Session["sBase"].ToString(), ref lsError, chkAfectaInventario.Checked, int.Parse(Session["Entidad"].ToString())
                    , int.Parse(cmbClienteGrupo.SelectedValue.ToString())))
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

        private void CargaImeisRecolecciones()
        {
            string lsError = "";
            if (fuEntrada.HasFile)
            {
                // Same arguments and log handling as CargaImeisDoa, but the upload goes to
                // GuardaImeis.
                if (oPers.GuardaImeis(Server.MapPath("/"), Session["Id_Persona"].ToString(), fuEntrada
                    , this, Session["sBase"].ToString(), ref lsError, chkAfectaInventario.Checked, int.Parse(Session["Entidad"].ToString())
                    , int.Parse(cmbClienteGrupo.SelectedValue.ToString())))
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


        private void CargaImeisStock()
        {
            string lsError = "";
            if (fuEntrada.HasFile)
            {
                // Same arguments and log handling as CargaImeisDoa, but the upload goes to
                // GuardaImeisStock.
                if (oPers.GuardaImeisStock(Server.MapPath("/"), Session["Id_Persona"].ToString(), fuEntrada
                    , this, Session["sBase"].ToString(), ref lsError, chkAfectaInventario.Checked, int.Parse(Session["Entidad"].ToString())
                    , int.Parse(cmbClienteGrupo.SelectedValue.ToString())))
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

        private void CargaImeisAccesorios()
        {
            string lsError = "";
            if (fuEntrada.HasFile)
            {
                // Same arguments and log handling as CargaImeisDoa, but the upload goes to
                // GuardaImeisAccesorios.
                if (oPers.GuardaImeisAccesorios(Server.MapPath("/"), Session["Id_Persona"].ToString(), fuEntrada
                    , this, Session["sBase"].ToString(), ref lsError, chkAfectaInventario.Checked, int.Parse(Session["Entidad"].ToString())
                    , int.Parse(cmbClienteGrupo.SelectedValue.ToString())))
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
