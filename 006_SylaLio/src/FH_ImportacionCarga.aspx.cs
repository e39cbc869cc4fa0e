/*
 * Runs a web page that imports an uploaded file as one of three loads chosen by a radio list
 * (header, detail, or price and label update), then sends the resulting error log back as an Excel
 * download. Page_Load and InitializeCulture take the server, database and language from session,
 * and the first request fills the warehouse list. The save click first rejects a file name already
 * recorded in ImportacionCab and applies checks for the chosen option. For one database name it
 * then calls the matching import method. Each import method hands the upload and form values to
 * oPers and then calls MuestraLogErrores, which streams c:\tmp\log_ plus the file name and ends
 * the response.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using FlexCel.Core;
using FlexCel.Report;
using System.IO;
using System.Xml.Xsl;

    namespace SylaLio
    {
	/// <summary>
	/// Descripción breve de WebForm1.
	/// </summary>
	public class FH_ImportacionCarga : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.Label lbTitulo;
        
		protected System.Web.UI.WebControls.FileUpload fuEntrada;
		protected System.Web.UI.WebControls.ImageButton imgGuarda;
        
		protected System.Web.UI.WebControls.RadioButtonList rbArchivo;
		
		
        private FlexCelReport flxlPartidas = null;
        /// <summary>
        /// Data access helper shared by every handler. Page_Load sets its Servidor and DataBase
        /// from session at the start of each request, and the click handlers run after that, so
        /// their queries already target the session database.
        /// </summary>
        private clsPersLorraVio oPers = new clsPersLorraVio();
      
        string strSQL = "";
        protected System.Web.UI.WebControls.DropDownList cboAlmacen;
        protected System.Web.UI.WebControls.DropDownList cboCliente;
        protected System.Web.UI.WebControls.Label lbCliente;
        protected System.Web.UI.WebControls.Label lblAlmacen;
        protected System.Web.UI.WebControls.Label lbMensaje;
        protected System.Web.UI.WebControls.HyperLink hlnkArchivoProc;
		protected System.Web.UI.WebControls.ImageButton imgMuestraError;
		protected System.Web.UI.WebControls.CheckBox chkAfectaInventario;
		protected System.Web.UI.WebControls.Label lbReferencia;
        protected System.Web.UI.WebControls.TextBox txtReferencia;
        protected System.Web.UI.WebControls.Label lblProductos;
        protected void Page_Load(object sender, System.EventArgs e)
        {

            //carga sbase y servidor desde la sesión
            oPers.Servidor= Session["sServidor"].ToString();
            oPers.DataBase=  Session["sBase"].ToString();


            // Creates the ErrorAlCargar session flag as "0" only on the first request of a
            // session; later requests keep whatever value it holds.
            if(Session["ErrorAlCargar"]==null) Session.Add("ErrorAlCargar", "0");

            
            // Warehouses are loaded only on the first request. On postbacks the list keeps its
            // items through view state, so loading again would add every warehouse a second time.
            if (!this.Page.IsPostBack)
            {
                CargaAlmacen(Session["sBase"].ToString());
            }

            if (this.fuEntrada.HasFile && this.fuEntrada.FileName != null)
            {
                // Copies the posted file name into a rendered attribute of the upload control on
                // each request that carries a file.
                this.fuEntrada.Attributes["filename"] = this.fuEntrada.FileName;
            }

            // For this one database name the client, reference, product, message and link controls
            // are hidden. This comparison is case-sensitive, unlike the ones in imgGuarda_Click.
            if (Session["sBase"].ToString() == "FH_Dalrotro")
            {
                lblAlmacen.Visible = false;
                lbCliente.Visible = false; 
                lbReferencia.Visible = false;
                lblProductos.Visible = false;
                lbMensaje.Visible = false;
                hlnkArchivoProc.Visible = false;
                cboCliente.Visible = false;
                txtReferencia.Visible = false;
            }

            // When the posted file name is empty or blank, the products label is set to that name,
            // which blanks it.
            if( this.fuEntrada.FileName.Trim().Length == 0 )
                this.lblProductos.Text = this.fuEntrada.FileName;

            // Session["lang"] must exist: calling ToString on a missing entry throws before any
            // culture is set.
            string loPerReg = Session["lang"].ToString();

            //Establece el idioma guardado en la sesión
            if (loPerReg != null)
            {
                if ((Session["lang"] == null)) this.Session.Add("lang", loPerReg);

                //Valida que el idioma no esté vacío
                if (loPerReg != "")
                {
                    try
                    {
                        // The UI culture drives resource lookup and the specific culture drives
                        // number and date formatting; CreateSpecificCulture turns a neutral code
                        // such as "es" into a specific one such as "es-ES".
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(loPerReg);
                        System.Threading.Thread.CurrentThread.CurrentCulture =
                                System.Globalization.CultureInfo.CreateSpecificCulture(loPerReg);
                    }
                    catch
                    {
                        // An unknown culture code shows a message, and the thread keeps its
                        // previous cultures.
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }




        }
        /// <summary>
        /// Runs early in the page life cycle, before Page_Load and the control events, so parsing
        /// and resources already use the session language; Page_Load then applies the same setting
        /// again.
        /// </summary>
        protected override void InitializeCulture()
        {
            string loPerReg = Session["lang"].ToString();

            //Establece el idioma guardado en la sesión
            if (loPerReg != null)
            {
                if (loPerReg != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(loPerReg);
                        System.Threading.Thread.CurrentThread.CurrentCulture =
                                System.Globalization.CultureInfo.CreateSpecificCulture(loPerReg);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }
		#region Código generado por el Diseñador de Web Forms
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Método necesario para admitir el Diseñador, no se puede modificar
		/// el contenido del método con el editor de código.
		/// </summary>
		private void InitializeComponent()
		{    
			
		}
		#endregion


        /// <summary>
        /// Checks run in order, and each failure shows a message and stops. Option "0" imports the
        /// header file. Option "1" imports the detail file after requiring a warehouse and checking
        /// ImportacionDet for the name. Option "2" runs the price update after
        /// SP_ImportacionInfoEtiquetas accepts the file. The import itself runs only when the
        /// session database matches the one name, compared case-insensitively; other databases get
        /// no action and no message.
        /// </summary>
        protected void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // VALIDAR QUE NO SE HAYA GRABADO EL NOMBRE DEL ARCHIVO 
            oPers.Sentencia = "select top 1 * from " +Session["sBase"].ToString()+ "..ImportacionCab where imp_Archivo='" + fuEntrada.FileName.Trim().Replace("'", "''") + "'";
            DataSet loCOnsultaNomArchivo = oPers.BuscaInfo();

            if (loCOnsultaNomArchivo.Tables[0].Rows.Count > 0)
            {
                oPers.ShowMessage("El nombre del archivo ya fue dado de alta", this);
                return;
            }

            if (rbArchivo.SelectedValue == "0")
            {
                if (Session["sBase"].ToString().ToUpper() == "FH_Dalrotro".ToUpper())
                {
                    ImportacionCabDalrotro();
                }
            }//
            else if (rbArchivo.SelectedValue == "1")
            {
                // "-1" is the placeholder value that CargaAlmacen adds first, so this value means
                // no warehouse was picked.
                if (cboAlmacen.SelectedValue == "-1")
                {
                    oPers.ShowMessage("Es necesario seleccionar el almacen", this);
                    return;
                }

                 // VALIDAR QUE NO SE HAYA GRABADO EL NOMBRE DEL ARCHIVO 
                oPers.Sentencia = "select top 1 * from " +Session["sBase"].ToString()+ "..Importaciondet where impdet_Archivo='" + fuEntrada.FileName.Trim().Replace("'", "''") + "'";
                loCOnsultaNomArchivo = oPers.BuscaInfo();
                if (loCOnsultaNomArchivo.Tables[0].Rows.Count > 0)
                {
                    oPers.ShowMessage("El archivo ya fue dado de alta", this);
                    return;
                }

                if (Session["sBase"].ToString().ToUpper() == "FH_Dalrotro".ToUpper())
                {
                    ImportacionDetDalrotro();
                }

            }//
            else if (rbArchivo.SelectedValue == "2")
            {
                if (Session["sBase"].ToString().ToUpper() == "FH_Dalrotro".ToUpper())
                {
                    // ACTUALIZACION DE PRECIOS
                    oPers.Sentencia = " exec "+Session["sBase"].ToString()+"..SP_ImportacionInfoEtiquetas 0,'" + fuEntrada.FileName.Trim().Replace("'", "''") + "'";
                    DataSet loValEtiquetas = oPers.BuscaInfo();
                    if (loValEtiquetas.Tables[0].Rows[0]["error"].ToString().Trim() != "0")
                    {
                        oPers.ShowMessage(loValEtiquetas.Tables[0].Rows[0]["descerror"].ToString().Trim(), this);
                        return;
                    }

                    ImportacionActualizacionPHDalrotro();
                }
            }//
        }

        protected void imgMuestraError_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
		    MuestraLogErrores();
        }

		/// <summary>
		/// Sends the log written for the upload to the browser as an Excel attachment; for an
		/// upload named carga.xls it reads c:\tmp\log_carga.xls. When the path check fails or the
		/// file does not exist, it returns quietly and the page renders normally. Otherwise
		/// Response.End stops the page after the download.
		/// </summary>
		private void MuestraLogErrores()
		{
       	    const int ChunkSize = 10000;
			System.IO.Stream iStream = null;
			
			byte[] buffer = new byte[ChunkSize];
			int length;
			long dataToRead;
			
			//asigna archivo log_
			string filepath = "c:\\tmp\\" + "log_" + System.IO.Path.GetFileName(fuEntrada.FileName);

			// GetFileName drops any folder part of the uploaded name. The comparison below returns
			// without output when the combined full path does not start with the c:\tmp directory.
			string logDir = System.IO.Path.GetFullPath("c:\\tmp\\.");
			if (!System.IO.Path.GetFullPath(System.IO.Path.Combine(logDir, System.IO.Path.GetFileName(filepath))).StartsWith(logDir, StringComparison.OrdinalIgnoreCase))
			{
				return;
			}
			
			string filename = System.IO.Path.GetFileName(filepath);

					
			//valida si el archivo existe
			if (!System.IO.File.Exists(filepath))
			{
				return;
			}
				
			try
			{
				// FileShare.Read lets other readers open the log while it is being sent.
				iStream = new System.IO.FileStream(filepath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
				dataToRead = iStream.Length;
				Response.ContentType = "application/vnd.ms-excel";
				Response.AddHeader("Content-Disposition", "attachment; filename=" + filename);
			
				// Sends the file in chunks of at most ChunkSize bytes. A 25000-byte log goes out
				// as 10000, 10000 and 5000 bytes, with dataToRead going 25000, 15000, 5000, 0.
				// Flush after each chunk pushes it to the client instead of holding the whole file
				// in the buffer.
				while (dataToRead > 0)
				{
					//Verifica si el cliente todavía está conectado.
					if (Response.IsClientConnected)
					{
						length = iStream.Read(buffer, 0, ChunkSize);
						Response.OutputStream.Write(buffer, 0, length);
						Response.Flush();
						buffer = new byte[ChunkSize];
						dataToRead = dataToRead - length;
					}
					else
					{
						//forza al ciclo de repetición a cerrar
						dataToRead = -1;
					}
				}
			}
			catch (System.Exception ex)
			{
				// A read or write error is written into the response body, after any chunks
				// already sent.
				Response.Write("Error : " + ex.Message);
			}
			finally
			{
				if (iStream != null)
				{
					iStream.Close();
				}
			}
			// Ends the response even when streaming failed, so no page markup follows the file
			// bytes.
			Response.End();
		}
     
        
        /// <summary>
        /// Both branches call MuestraLogErrores, so the user gets the log whatever
        /// oPers.ImportacionCabDalrotro returns. Its arguments are the site root path, session
        /// Id_Persona and Entidad, the upload control, the inventory flag, the trimmed file name,
        /// the chosen warehouse and client, and the reference with single quotes removed. int.Parse
        /// throws if Entidad is not an integer. psLog is passed by reference but not read here.
        /// </summary>
        private void ImportacionCabDalrotro()
        {
            string psLog = "";
            if (fuEntrada.HasFile )
            {
                if (oPers.ImportacionCabDalrotro(Server.MapPath("/"), Session["Id_Persona"].ToString(), fuEntrada, this, Session["sBase"].ToString(), ref psLog, chkAfectaInventario.Checked, int.Parse(Session["Entidad"].ToString()), fuEntrada.FileName.Trim()
                    , this.cboAlmacen.SelectedValue, this.cboCliente.SelectedValue, this.txtReferencia.Text.Replace("'", "").Trim()))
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
                oPers.ShowMessage("Debe de proporcionar el archivo a procesar", this);
            }


        }

        /// <summary>
        /// Same flow as ImportacionCabDalrotro but calls the detail import; imgGuarda_Click has
        /// already required a warehouse for this path.
        /// </summary>
        private void ImportacionDetDalrotro()
        {
            string psLog = "";
            if (fuEntrada.HasFile )            
            {
                if (oPers.ImportacionDetDalrotro(Server.MapPath("/"), Session["Id_Persona"].ToString(), fuEntrada, this, Session["sBase"].ToString(), ref psLog, chkAfectaInventario.Checked, int.Parse(Session["Entidad"].ToString()), fuEntrada.FileName.Trim(), this.cboAlmacen.SelectedValue, this.cboCliente.SelectedValue, this.txtReferencia.Text.Replace("'", "").Trim()))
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
                oPers.ShowMessage("Debe de proporcionar el archivo a procesar", this);
            }
        }

        /// <summary>
        /// Same flow for the price update option, which is called only after
        /// SP_ImportacionInfoEtiquetas returned error "0".
        /// </summary>
        private void ImportacionActualizacionPHDalrotro()
        {
            string psLog = "";
            if (fuEntrada.HasFile )
            {
                if (oPers.ImportacionActualizacionPHDalrotro(Server.MapPath("/"), Session["Id_Persona"].ToString(), fuEntrada, this, Session["sBase"].ToString(), ref psLog, chkAfectaInventario.Checked, int.Parse(Session["Entidad"].ToString()), fuEntrada.FileName.Trim(), this.cboAlmacen.SelectedValue, this.cboCliente.SelectedValue, this.txtReferencia.Text.Replace("'", "").Trim()))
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
                oPers.ShowMessage("Debe de proporcionar el archivo a procesar", this);
            }
        }


        /// <summary>
        /// Entidad receives the session database name, which prefixes the almacen table. The list
        /// gets the "-1" placeholder first, then one item per row, with its text from descripcion
        /// and its value from almacen, both trimmed.
        /// </summary>
        private void CargaAlmacen(string Entidad)
        {
            oPers.Sentencia = "Select almacen,descripcion from " + Entidad + "..almacen with (nolock)";
            DataSet dsAlmacen = oPers.BuscaInfo();
            ListItem myItem = new ListItem("Selecciona una opcion", "-1");
            myItem.Selected = true;
            this.cboAlmacen.Items.Add(myItem);
            if (dsAlmacen.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in dsAlmacen.Tables[0].Rows)
                {
                    myItem = new ListItem(dr["descripcion"].ToString().Trim(), dr["almacen"].ToString().Trim());
                    cboAlmacen.Items.Add(myItem);
                }
            }
            // Clearing the selection leaves no item marked, so the drop-down list shows its first
            // item, the placeholder.
            this.cboAlmacen.ClearSelection();
        }

    }
}
