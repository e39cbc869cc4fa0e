/*
 * Registers an uploaded file through oPers.OrdenDeEntradaArchivo, using a warehouse and a client
 * picked from drop-downs, and then sends the resulting log file back as a download. Page_Load
 * points oPers at the server and database held in session. On the first request only, it fills
 * both drop-downs with a "-1" placeholder followed by database rows. The save button rejects a
 * file name already stored in ordenentradaarchivo and any placeholder selection before processing
 * the upload. MuestraLogErrores then streams c:\tmp\log_ plus the file name, and the error button
 * streams the same file on demand.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using FlexCel.Core;
using System.Globalization;
using System.Threading;
using System.IO;

namespace SylaLio
{
	public class FH_CargaArchivoTaltedex : System.Web.UI.Page
	{
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.FileUpload fuEntrada;
        protected System.Web.UI.WebControls.ImageButton imgGuarda;
        protected System.Web.UI.WebControls.Label lblAlmacen;
        protected System.Web.UI.WebControls.DropDownList cboAlmacen;
        protected System.Web.UI.WebControls.Label lbCliente;
        protected System.Web.UI.WebControls.DropDownList cboCliente;
        protected System.Web.UI.WebControls.Label lbReferencia;
        protected System.Web.UI.WebControls.TextBox txtReferencia;
        protected System.Web.UI.WebControls.Label lblProductos;
        protected System.Web.UI.WebControls.Label lbMensaje;
        protected System.Web.UI.WebControls.HyperLink hlnkArchivoProc;
        protected System.Web.UI.WebControls.ImageButton imgMuestraError;
        protected System.Web.UI.WebControls.CheckBox chkAfectaInventario;

        /// <summary>
        /// Shared by every handler on the page; Page_Load sets Servidor and DataBase from session
        /// on each request, before any handler assigns Sentencia and calls BuscaInfo.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        FlexCel.Report.FlexCelReport flxlPartidas = null;
        string strSQL = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();

            // Seeds ErrorAlCargar with "0" only when the session has no value yet, so a value
            // stored earlier is kept.
            if (Session["ErrorAlCargar"] == null) Session.Add("ErrorAlCargar", "0");

            // On postbacks the drop-downs keep their items through view state, and calling the
            // loaders again would add every item a second time.
            if (!Page.IsPostBack)
            {
                CargaAlmacen(Session["sBase"].ToString());
                CargaClientes(Session["sBase"].ToString());
            }
          

            if (fuEntrada.HasFile && fuEntrada.FileName!=null)
            {
                fuEntrada.Attributes["filename"] = fuEntrada.FileName;
            }

            // With no file posted, FileName is empty, so the label is set to empty text.
            if (fuEntrada.FileName.Trim().Length == 0)
                lblProductos.Text = fuEntrada.FileName;
            
            // Repeats the culture setup from InitializeCulture; an unsupported culture name shows
            // a message and ends Page_Load at that point.
            string idioma = Session["lang"].ToString();
            if (idioma != null)
            {
                if (Session["lang"] == null) Session.Add("lang", idioma);
                if (idioma != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(idioma);
                        System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(idioma);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Runs early in the page lifecycle, so formatting for the rest of the request follows the
        /// session's lang value; an empty value leaves the thread culture unchanged.
        /// </summary>
        protected override void InitializeCulture()
        {
            string idioma="";
            idioma = Session["lang"].ToString();
            if (idioma != null)
            {
                if (idioma != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(idioma);
                        System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(idioma);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
		}

        /// <summary>
        /// Checks run in order and stop at the first failure: duplicate file name, then warehouse,
        /// then client. "-1" is the value the loaders give their placeholder item.
        /// </summary>
        protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
        {
            // Single quotes are doubled so the name stays inside the SQL literal; for example,
            // a'b.xlsx becomes 'a''b.xlsx'. Only whether a row exists matters.
            oPers.Sentencia = "select top 1 * from " + Session["sBase"].ToString() + "..ordenentradaarchivo where oea_archivoNombre='" + fuEntrada.FileName.Trim().Replace("'", "''") + "'";
            DataSet DsTmp = oPers.BuscaInfo();
            if (DsTmp.Tables[0].Rows.Count > 0)
            {
                oPers.ShowMessage("El nombre del archivo ya fue dado de alta", this);
            }
            else
                if (cboAlmacen.SelectedValue == "-1")
                {
                    oPers.ShowMessage("Es necesario seleccionar el almacen", this);
                }
                else
                    if (cboCliente.SelectedValue == "-1")
                    {
                        oPers.ShowMessage("Es necesario seleccionar el cliente", this);
                    }
                    else
                    {
                        if (fuEntrada.HasFile && fuEntrada.FileName != null)
                        {
                            fuEntrada.Attributes["filename"] = fuEntrada.FileName;
                            lblProductos.Text = fuEntrada.Attributes["filename"].ToString();
                        }
                        OrdenDeEntradaArchivo();
                    }
        }

        protected void imgMuestraError_Click(object sender, ImageClickEventArgs e)
        {
            MuestraLogErrores();
        }

        /// <summary>
        /// Returns without output if the log is absent. Otherwise it sends the file as an Excel
        /// attachment in 10000-byte chunks, flushing after each one. A 25000-byte file goes out as
        /// 10000, 10000 and 5000 bytes, with Length going 25000, 15000, 5000, 0.
        /// </summary>
        private void MuestraLogErrores()
        {
            Stream myStream = null;
            Byte[] buffer = new Byte[10000];
            int lengthRead;
            long Length;
            string sFile = "c:\\tmp\\log_" + fuEntrada.FileName;
            string sNomFile = System.IO.Path.GetFileName(sFile);
            if (!System.IO.File.Exists(sFile))
            {
                return;
            }

            try
            {
                myStream = new FileStream(sFile, FileMode.Open,FileAccess.Read,FileShare.Read);

                Length = myStream.Length;
                Response.ContentType = "application/vnd.ms-excel";
                Response.AddHeader("Content-Disposition", "attachment; filename=" + sNomFile);

                // Length falls by the bytes actually read; a disconnected client forces it to -1
                // so the loop exits without reading the rest.
                while (Length > 0)
                {
                    if (Response.IsClientConnected)
                    {
                        lengthRead = myStream.Read(buffer, 0, 10000);
                        Response.OutputStream.Write(buffer, 0, lengthRead);
                        Response.Flush();
                        buffer = new Byte[10000];
                        Length = Length - lengthRead;
                    }
                    else
                    {
                        Length = -1;
                    }
                }
            }
            catch (System.Exception ex)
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
            // Ends the response after the stream is closed, so page markup is not appended to the
            // downloaded bytes; this also happens after a partial send or an error message.
            Response.End();
        }

        /// <summary>
        /// The call gets the site root path, user id, upload control, page, database name,
        /// inventory checkbox, numeric Entidad, trimmed file name, both selections and the
        /// reference with quotes removed; sError is passed by reference.
        /// </summary>
        private void OrdenDeEntradaArchivo()
        {
            string sError = "";
            if (fuEntrada.HasFile)
            {
                if (oPers.OrdenDeEntradaArchivo(Server.MapPath("/"), Session["Id_Persona"].ToString(),
                    fuEntrada, this, Session["sBase"].ToString(), ref sError,
                    chkAfectaInventario.Checked, Int32.Parse(Session["Entidad"].ToString()),
                    fuEntrada.FileName.Trim(),this.cboAlmacen.SelectedValue,this.cboCliente.SelectedValue,this.txtReferencia.Text.Replace("'","").Trim()))
                {
                    // Both results of the call lead to the same log download.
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
        /// Entidad serves as the database prefix in Entidad..cliente. After the placeholder come
        /// active clients sorted by RazonSocial, with trimmed razonsocial as text and trimmed
        /// cliente as value.
        /// </summary>
        private void CargaClientes(String Entidad)
        {
            oPers.Sentencia = "select cliente,razonsocial from " + Entidad + "..cliente with (nolock) where status='ACTIVO' order by RazonSocial";
            DataSet DsTmp = oPers.BuscaInfo();
            ListItem li = new ListItem("Selecciona una opcion", "-1");
            li.Selected = true;
            cboCliente.Items.Add(li);
            if (DsTmp.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow Row in DsTmp.Tables[0].Rows)
                {
                    li = new ListItem(Row["razonsocial"].ToString().Trim(), Row["cliente"].ToString().Trim());
                    cboCliente.Items.Add(li);
                }
            }
            // Clears the Selected flag set on the placeholder; with nothing selected, the
            // drop-down shows its first item, which is the placeholder.
            cboCliente.ClearSelection();
        }
        /// <summary>
        /// Same pattern for almacen, taking every row with no sort order.
        /// </summary>
        private void CargaAlmacen(String Entidad)
        {
            oPers.Sentencia = "select almacen,descripcion from " + Entidad + "..almacen with (nolock)";
            DataSet DsTmp = oPers.BuscaInfo();
            ListItem li = new ListItem("Selecciona una opcion", "-1");
            li.Selected = true;
            cboAlmacen.Items.Add(li);
            if (DsTmp.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow Row in DsTmp.Tables[0].Rows)
                {
                    li = new ListItem(Row["descripcion"].ToString().Trim(), Row["almacen"].ToString().Trim());
                    cboAlmacen.Items.Add(li);
                }
            }
            cboAlmacen.ClearSelection();
        }
    }
}
