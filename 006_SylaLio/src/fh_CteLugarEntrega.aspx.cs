/*
 * Backs a web form that shows, creates or edits one delivery place of the client held in session,
 * and saves it through the stored procedure sp_EntregalugarCliente. OnInit builds the connection
 * string and InitializeCulture sets the thread culture from the session language before Page_Load
 * runs. Page_Load points both data-access objects at the session server and database and reads the
 * place id into iLugarEntrega, which every later handler relies on. On the first request it fills
 * the country, state, zone and postal-zone lists, then loads the stored place when the id is
 * positive. The save handler validates the selections and runs the procedure. The remaining
 * handlers look up colonies and municipalities, copy selections into text boxes, or go back to the
 * list page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls; 
using System.Data.SqlClient;
using System.Globalization;
using System.Resources;
using System.Threading;
namespace SylaLio
{
    /// <summary>
    /// Page whose lookup and save handlers share the session values and the two data-access objects
    /// declared below.
    /// </summary>
    public class fh_CteLugarEntrega : System.Web.UI.Page
    {
        protected HtmlForm Form1;
        protected Label lbTitulo;
        protected Label lbLugarentrega;
        protected Label lbNumCliente;
        protected TextBox txtNoCte;
        protected Label lbRazonsocial;
        protected TextBox txtRazonSocial;
        protected Label lbDireccion;
        protected TextBox txtDireccion;
        protected Label lbCodigopostal;
        protected TextBox txtCPCliente;
        protected ImageButton btnBuscaCP;
        protected DropDownList cboColonias;
        protected Label lbColonia;
        protected TextBox txtColonia;
        protected Label lbEstado;
        protected DropDownList cmbEstado;
        protected Label lbEntiDele;
        protected TextBox txtCiudad;
        protected Label lbTelefono;
        protected TextBox txtTelefonoCte;
        protected Label lbFax;
        protected TextBox txtFax;
        protected Label lbPais;
        protected DropDownList cmbPais;
        /// <summary>
        /// Text copies of the chosen state and country, set from the stored record or by the
        /// SelectedIndexChanged handlers; for an existing place the save reads these instead of the
        /// dropdowns.
        /// </summary>
        protected TextBox txtEstado;
        protected TextBox txtPais;
        protected Label lbContacto;
        protected TextBox txtContacto;
        protected Label lbTipo;
        protected DropDownList cmbTipoCliente;
        protected Label lbZona;
        protected DropDownList cmbZona;
        protected Label lbZonaCodigoPostal;
        protected DropDownList cmbZonaCodPos;
        protected Label lblDia;
        protected DropDownList cmbDias;
        protected Label lblFechaInicio;
        /// <summary>
        /// Start date text; the save parses it with the current thread culture.
        /// </summary>
        protected Westwind.Web.Controls.jQueryDatePicker da_FechaInicio;
        protected Label lblHoraInicio;
        protected TMSWebControls.AdvTimeEdit Ed_TimeInicio;
        protected Label lblFechaTermino;
        protected Westwind.Web.Controls.jQueryDatePicker da_FechaTermino;
        protected Label lblHoraTermino;
        protected TMSWebControls.AdvTimeEdit Ed_TimeFin;
        protected Label lblConfirmada;
        protected CheckBox Confirmada;
        protected DataGrid Gr_LugarEntrega;
        protected DataGrid Grd_ClienteVentanilla;
        protected ImageButton imgRegresar;
        protected ImageButton imgGuarda;
        /// <summary>
        /// Receives the page's message texts from oMensajes.Descripciones; each Aviso call passes
        /// it in to look up a message key.
        /// </summary>
        protected DropDownList CBO_Mensajes;

        /// <summary>
        /// Stays empty until OnInit builds it; EjecutaSQL opens its connection with it, so the save
        /// depends on OnInit having run.
        /// </summary>
        string connectionString = "";
        /// <summary>
        /// Command text that EjecutaSQL runs; imgGuarda_Click assigns it just before the call.
        /// </summary>
        private string strSQL = "";
        /// <summary>
        /// Save dates in yyyymmdd form; they stay empty when no start date is entered, and are then
        /// sent as empty strings.
        /// </summary>
        private string lsFecIni="";
        private string lsFecFin = "";
        private string horaIn = "";
        private string HoraFin = "";
        /// <summary>
        /// Read from session on every request; a value of 0 or less means a new place is being
        /// added, a positive value means an existing one is edited.
        /// </summary>
        private int iLugarEntrega = 0;
        /// <summary>
        /// oPers runs the service-window query and shows messages; oBusca runs the lookups and list
        /// loads. Both get the same server and database in Page_Load.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        clsPersLorraVio oBusca = new clsPersLorraVio();
        clsMensajes oMensajes = new clsMensajes();
        #region PageLoad
        
        /// <summary>
        /// Runs on every request, including postbacks, so the setup before the IsPostBack test is
        /// repeated on each click.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {                        
            // Each of these session keys must already be set, since ToString is called on them
            // without a null check.
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
            
            oBusca.Servidor = Session["sServidor"].ToString();
            oBusca.DataBase = Session["sBase"].ToString();
            
            oMensajes.Idioma = Session["lang"].ToString();
            oMensajes.Pagina = "FH_CteLugarEntrega";
            
            // Language and page name are assigned first so Descripciones can use them when it
            // fills CBO_Mensajes from mensajes.xml.
            oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);

                        
            
            // Convert.ToInt32 throws if the session value is not numeric, so the page needs a
            // numeric place id.
            iLugarEntrega = Convert.ToInt32(Session["idLugarEntrega"].ToString());
            
            if (iLugarEntrega > 0) 
            {
                // Under the FH_DALROTRO database the client number goes into the query quoted, as
                // text; under any other database it goes in unquoted, as a number.
                if (Session["sbase"].ToString().ToUpper() == "FH_DALROTRO")
                {
                    oBusca.Sentencia = "select RazonSocial from cliente where numerocliente='" + Session["noCliente"].ToString().Trim() + "'";   
                }
                else
                {
                    oBusca.Sentencia = "select RazonSocial from cliente where numerocliente=" + Session["noCliente"].ToString().Trim();
                }
                // The first table of the DataSet holds the result; the title is only extended when
                // a row is found.
                System.Data.DataSet DsCliente= oBusca.BuscaInfo();
                if (DsCliente.Tables[0].Rows.Count>0)
                {
                    lbTitulo.Text += "  " +  Session["idLugarEntrega"] + DsCliente.Tables[0].Rows[0]["RazonSocial"].ToString();
                }
            }

            // List contents are loaded only on the first request; on postbacks the controls keep
            // their items through view state.
            if (!Page.IsPostBack)
            {
                // CargaCombo takes the value from the first listed column and the text from the
                // second, so the country code is the value and its description is shown.
                CargaCombo(cmbPais, "pais", "pais,descripcion");
                // The same column is used for value and text, so the state's stored value is also
                // what appears in the list.
                CargaCombo(cmbEstado, "Estado", "Estado,estado");
                //Carga zonas(para que se agregen antes de la condicion)      
                ListItem li = new ListItem("Seleccione una zona","-1");
                cmbZona.Items.Add(li);
                                
                // The four-argument CargaCombo clears the list and inserts a blank entry at index
                // 0 before loading zones with id_Zona below 5; the save treats index 0 as no zone
                // chosen.
                CargaCombo(cmbZona, "fh_gestion..fh_ZonaEntrega", "Id_zona,Zon_Nombre", "id_Zona<5");

                
                // Fills cmbZonaCodPos with every zone row whose id_entidad equals the session
                // Entidad, with the zone id as value and its key as text.
                CargaEntidadZona(txtCPCliente.Text);  
                
                CargaCombo(cmbEstado, "Estado", "Estado,estado");   
             
                if (iLugarEntrega > 0)
                {

                    // Shows the stored place; the dropdown lists must already be loaded so its
                    // FindByValue calls can select items.
                    MuestraInfoLugarEntregaCte();
                    

                }
                else
                {
                    //Para poder agregar un nuevo Lugar de entrega 
                    //Se carga el numero y razon social del cliente 
                    txtNoCte.ReadOnly = true;
                    // New place: the client number is shown read-only and the business name comes
                    // from the cliente row for the session idCliente, which must exist because
                    // Rows[0] is read without a count check.
                    txtNoCte.Text = Session["idCliente"].ToString();

                    oBusca.Sentencia = "select * from cliente where cliente=" + Session["idcliente"];


                    System.Data.DataSet rsCte = oBusca.BuscaInfo();


                    txtRazonSocial.Text = rsCte.Tables[0].Rows[0]["RazonSocial"].ToString();


                    lbTitulo.Text = lbTitulo.Text + " " + rsCte.Tables[0].Rows[0]["RazonSocial"].ToString();
                }
            
            }


            // Applies the session language again after InitializeCulture; an unsupported culture
            // name throws, and the catch shows a message instead.
            string Idioma = Session["lang"].ToString();
            if (Idioma != null)
            {
                if (Session["lang"] == null)
                    Session.Add("lang", Idioma);

                if (Idioma != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(Idioma);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(Idioma);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }


                
            }

        }     
        #endregion

        #region MuestraInfoLugarEntregaCte

        /// <summary>
        /// Loads the place joined with its client, filtered by both the place id and the session
        /// idCliente, and copies the first row into the form. It then reloads the service-window
        /// grid and selects the postal zone of the stored postal code.
        /// </summary>
        private void MuestraInfoLugarEntregaCte()
        {
            oBusca.Sentencia = "select * from  entregalugar el";
            oBusca.Sentencia += " inner join cliente c  on c.cliente=el.cliente";
            oBusca.Sentencia += " where entregaLugar=" + iLugarEntrega.ToString() + " and c.cliente=" + Session["idCliente"].ToString();

            System.Data.DataSet rs = oBusca.BuscaInfo();


            if (rs.Tables[0].Rows.Count > 0)
            {
                if (iLugarEntrega > 0)
                {
                }
                else
                {
                    //Se muestra el titulo con la razon social del cliente 
                    lbTitulo.Text = lbTitulo.Text + "  " + rs.Tables[0].Rows[0]["RazonSocial"].ToString().Trim();
                }
                // The client number shown comes from session, not from the query row.
                txtNoCte.Text = Session["Nocliente"].ToString();
                txtCiudad.Text = rs.Tables[0].Rows[0]["ciudad"].ToString().Trim();
                txtColonia.Text = rs.Tables[0].Rows[0]["colonia"].ToString().Trim();
                txtColonia.Visible = true;
                txtCPCliente.Text = rs.Tables[0].Rows[0]["cp"].ToString().Trim();
                txtDireccion.Text = rs.Tables[0].Rows[0]["calle"].ToString().Trim();
                ListItem oli = null;
                // Each lookup column follows the same rule: DBNull clears the list selection, and
                // a value selects the matching item only when one exists.
                if (rs.Tables[0].Rows[0]["pais"] != System.DBNull.Value)
                {
                    oli = cmbPais.Items.FindByValue(Convert.ToString(rs.Tables[0].Rows[0]["pais"]).Trim());
                    if (oli!=null)
                        oli.Selected = true;
                    // The raw stored country is also kept in txtPais, which the save sends for
                    // existing places.
                    txtPais.Text = Convert.ToString(rs.Tables[0].Rows[0]["pais"]).Trim();
                    
                }
                else
                {
                    cmbPais.SelectedIndex = -1;
                }



                if (rs.Tables[0].Rows[0]["ForaneoLocal"] != System.DBNull.Value)
                {
                    oli = cmbTipoCliente.Items.FindByValue(Convert.ToString(rs.Tables[0].Rows[0]["ForaneoLocal"]).Trim());
                    if (oli != null)
                        oli.Selected = true;

                }
                else
                {
                    cmbTipoCliente.SelectedIndex = -1;
                }


                if (rs.Tables[0].Rows[0]["Estado"] != System.DBNull.Value)
                {
                    oli = cmbEstado.Items.FindByValue(Convert.ToString(rs.Tables[0].Rows[0]["Estado"]).Trim());
                    if (oli != null)
                        oli.Selected = true;
                    
                    // Likewise the stored state goes to txtEstado for use by the save.
                    txtEstado.Text = Convert.ToString(rs.Tables[0].Rows[0]["Estado"]).Trim();
                }
                else
                {
                    cmbEstado.SelectedIndex = -1;
                }



                if (rs.Tables[0].Rows[0]["Zona"] != System.DBNull.Value)
                {
                    oli = cmbZona.Items.FindByValue(Convert.ToString(rs.Tables[0].Rows[0]["zona"]).Trim());
                    if (oli != null)
                        oli.Selected = true;
                }
                else
                {
                    cmbZona.SelectedIndex = -1;
                }

                txtRazonSocial.Text = rs.Tables[0].Rows[0]["Razonsocial"].ToString();
                txtCiudad.Text = rs.Tables[0].Rows[0]["Ciudad"].ToString();
                txtTelefonoCte.Text = rs.Tables[0].Rows[0]["telefono"].ToString();
                txtFax.Text = rs.Tables[0].Rows[0]["fax"].ToString();
                txtContacto.Text = rs.Tables[0].Rows[0]["Contacto"].ToString();
                
                int verConfirmada = 0;
                // Checked only when the column parses as an integer equal to 1; for example "1"
                // checks the box, while "0", an empty string or DBNull leave it clear.
                if (int.TryParse(rs.Tables[0].Rows[0]["Confirmada"].ToString(), out verConfirmada) && verConfirmada == 1)
                {
                    Confirmada.Checked = true;
                }
                else
                {
                    Confirmada.Checked = false;
                }
              
            }

            //Manda llamar a la busqueda para llenar datagrid de ventanilla de lugar de entrega
            CargaGridVentanilla(); 
            
            
            //Busqueda de la zona de CP para mostar en dropdown 
            oBusca.Sentencia = "select e.id_entidadZona,e.ezo_clavezona ";
            // Finds the zone linked to the postal code for the session Entidad by joining
            // fh_EntidadZona with codigopostal on the zone key.
            oBusca.Sentencia +="from fhl..fh_EntidadZona e ";
            oBusca.Sentencia +="inner join fhl..codigopostal cp with(nolock) ON cp.cod_entidadzona = e.ezo_clavezona ";
            // The postal code has its quotes doubled by EscapaTexto because it is placed inside a
            // quoted literal.
            oBusca.Sentencia +=" where Cod_CP ='" + EscapaTexto(txtCPCliente.Text.Trim()) + "' and id_entidad=" + Session["Entidad"];
            
            System.Data.DataSet dsc = oBusca.BuscaInfo();

            if (dsc.Tables[0].Rows.Count > 0)
            {
                if (dsc.Tables[0].Rows[0]["EZO_ClaveZona"] != null)
                {
                    // The list was filled by CargaEntidadZona with ID_EntidadZona as value, so the
                    // lookup uses that column.
                    ListItem oli = cmbZonaCodPos.Items.FindByValue(dsc.Tables[0].Rows[0]["ID_EntidadZona"].ToString());
                    if (oli != null)
                        oli.Selected = true;

                }
                else
                {
                    cmbZonaCodPos.SelectedIndex = -1;
                }
            }
                                    
        
    
        }

        #region Muestra informacion de Clienteventanaservicio

        /// <summary>
        /// Fills the service-window grid for the session client and the current place id.
        /// </summary>
        private void CargaGridVentanilla()
        {
            //Se obtine informacion de la ventanilla de servicio
            oPers.Sentencia = "select case \t";
            // cvs_dia is stored with commas around a single digit; ',1,' to ',7,' become day names
            // and any other value gives NULL.
            oPers.Sentencia += "when cvs_dia = ',1,' then 'Lunes' ";
            oPers.Sentencia += "when cvs_dia = ',2,' then 'Martes'\t";
            oPers.Sentencia += "when cvs_dia = ',3,' then 'Miercoles' ";
            oPers.Sentencia += "when cvs_dia = ',4,' then 'Jueves'\t";
            oPers.Sentencia += "when cvs_dia = ',5,' then 'Viernes'\t";
            oPers.Sentencia += "when cvs_dia = ',6,' then 'Sabado'\t";
            oPers.Sentencia += "when cvs_dia = ',7,' then 'Domingo'\t";
            oPers.Sentencia += "end dia, ";
            // With style 120 a datetime reads as yyyy-mm-dd hh:mi:ss; when the date part is
            // 1900-01-01 only the text from position 12 is kept, so 1900-01-01 08:30:00 shows as
            // 08:30:00, and any other date shows in full.
            oPers.Sentencia += "case when convert(char(10),cvs_HrInicio,120) = '1900-01-01' then substring(convert(char(20),cvs_HrInicio,120),12,14) ";
            oPers.Sentencia += "else convert(char(20),cvs_hrinicio,120) ";
            oPers.Sentencia += "end horainicio ";
            oPers.Sentencia += ",case when convert(char(10),cvs_HrTermino,120) = '1900-01-01' then substring(convert(char(20),cvs_HrTermino,120),12,14) ";
            oPers.Sentencia += "else convert(char(20),cvs_hrtermino,120) ";
            oPers.Sentencia += "end horaTermino ";
            oPers.Sentencia += "from clienteventanaservicio ";
            oPers.Sentencia += " where id_cliente =" + Session["idCliente"].ToString();
            oPers.Sentencia += " and id_entregalugar =" + iLugarEntrega;

            System.Data.DataSet dss = oPers.BuscaInfo();

            // The DataGrid binds to the first table of the DataSet.
            Grd_ClienteVentanilla.DataSource = dss;
            Grd_ClienteVentanilla.DataBind();
        }

        #endregion

        #endregion       

        #region funciones 
        
        #region EjecutaSQL 
        /// <summary>
        /// Procedimiento que Ejecuta un Sp
        /// </summary>
        private int EjecutaSQL()
        {
            // Runs strSQL with no parameters.
            return EjecutaSQL(new SqlParameter[0]);
        }

        /// <summary>
        /// Opens a new connection for each call, runs strSQL as text with the given parameters, and
        /// returns the rows-affected count that ExecuteNonQuery reports. When the statement reports
        /// no row counts ExecuteNonQuery returns -1, which the save shows as not updated.
        /// </summary>
        private int EjecutaSQL(params SqlParameter[] parametros)
        {

            IDbConnection dbcon = new SqlConnection(connectionString);
            SqlCommand addCommand = new SqlCommand();
            addCommand.CommandText = strSQL;
            addCommand.Connection = (SqlConnection)dbcon;
            addCommand.Parameters.AddRange(parametros);

            int iNoReg = 0;
            // The connection is opened before the try, so an open failure goes straight to the
            // caller; once open, finally closes it even if the command throws.
            dbcon.Open();
            try
            {
                iNoReg = addCommand.ExecuteNonQuery();
            }

            finally
            {

                dbcon.Close();
            }

            return iNoReg;

        }
        #endregion

        #region EscapaTexto
        /// <summary>
        /// Duplica las comillas simples de un valor que va dentro de una cadena SQL
        /// </summary>
        private static string EscapaTexto(string valor)
        {
            // Doubles each single quote so the value stays one SQL string literal, e.g. a'b
            // becomes a''b; null is returned as null.
            return valor == null ? null : valor.Replace("'", "''");
        }
        #endregion

        #region  CargaCombo
        /// <summary>
        /// Procedimiento para cargar combos
        /// </summary>
        private void CargaCombo(DropDownList ocboDatos, string Catalago, string Campos)
        {
            // Clears the list, adds a blank first item, then adds one item per row of "select
            // Campos from Catalago order by 1", with column 1 as value and column 2 as text.
            ListItem li = null;
            System.Data.DataSet rsCboDatos = null;

            ocboDatos.Items.Clear();
            ocboDatos.Items.Add("");
            oBusca.Sentencia = "select " + Campos + " from " + Catalago + " order by 1";
            rsCboDatos = oBusca.BuscaInfo();
            foreach (DataRow row in rsCboDatos.Tables[0].Rows)
            {
                li = new ListItem(row[1].ToString().Trim(), row[0].ToString().Trim());
                ocboDatos.Items.Add(li);
            }
        }
        #endregion

        #region CargaEntidadZona

        /// <summary>
        /// Loads the zone keys of the session Entidad into cmbZonaCodPos after a blank first item;
        /// the query does not filter on the cp argument.
        /// </summary>
        private void CargaEntidadZona(string cp)
        {
            ListItem li = null;
            System.Data.DataSet rsCboDatos = null;

            cmbZonaCodPos.Items.Clear();
            cmbZonaCodPos.Items.Add("");

            oBusca.Sentencia = " select e.id_entidadZona,e.ezo_clavezona ";
            oBusca.Sentencia += " from fhl..fh_EntidadZona e ";
            oBusca.Sentencia += " where id_entidad=" + Session["Entidad"];
            
            rsCboDatos = oBusca.BuscaInfo();
            

            foreach (DataRow row in rsCboDatos.Tables[0].Rows)
            {
                // Text is the zone key and value is the zone id;
                // cmbZonaCodPos_SelectedIndexChanged queries by the text.
                li = new ListItem(row[1].ToString().Trim(), row[0].ToString().Trim());
                cmbZonaCodPos.Items.Add(li);
            }

        }

        #endregion
        #region  CargaCombo
        /// <summary>
        /// Procedimiento para cargar combos, con una determinada condición
        /// </summary>
        private void CargaCombo(DropDownList ocboDatos, string Catalago, string Campos, string Filtro)
        {
            ListItem li = null;
            System.Data.DataSet rsCboDatos = null;
            ocboDatos.Items.Clear();
            ocboDatos.Items.Add("");


            oBusca.Sentencia = "select " + Campos + " from " + Catalago + " where " + Filtro + " order by 1";
            rsCboDatos = oBusca.BuscaInfo();
            foreach (DataRow row in rsCboDatos.Tables[0].Rows)
            {
                li = new ListItem(row[1].ToString().Trim(), row[0].ToString().Trim());
                ocboDatos.Items.Add(li);
            }
        }
        #endregion

        #endregion

        #region INIT

        /// <summary>
        /// Runs earlier in the page life cycle than Load, so posted values and dates are parsed
        /// under the session culture.
        /// </summary>
        protected override void InitializeCulture()
        {

            string Idioma = Session["lang"].ToString();
            if (Idioma != null)
            {
                if (Idioma != "")
                {
                    try
                    {
                        // The UI culture can be neutral, but CurrentCulture needs a specific
                        // culture, which CreateSpecificCulture derives, e.g. "es" gives es-ES.
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(Idioma);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(Idioma);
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
        /// Control events are wired before base.OnInit, and the connection string is built from the
        /// session server and database plus the user and password from application settings.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            InitializeComponent();
            base.OnInit(e);
            connectionString = "server='" + Session["sServidor"].ToString().Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim() + "'";
            

        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.imgRegresar.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresar_Click);
            this.imgGuarda.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuarda_Click);
            this.btnBuscaCP.Click += new System.Web.UI.ImageClickEventHandler(this.btnBuscaCP_Click);

        }
        #endregion

        /// <summary>
        /// Validates in order zone, state, country, postal code and client type; the first failure
        /// shows its message and nothing is saved. Otherwise it builds and runs the procedure call
        /// and reports the outcome.
        /// </summary>
        private void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            string psPaisSeleccionado = "";
            string psEstadoSeleccionado = "";
            int iNoReg = 0;

            // Index 0 is the blank item CargaCombo inserts, so it counts as no zone chosen.
            if (cmbZona.SelectedIndex == -1 || cmbZona.SelectedIndex==0)
            {
                oPers.ShowMessage( oMensajes.Aviso("err_Zona",CBO_Mensajes),  this);
            }
            else if (cmbEstado.SelectedIndex == -1 || cmbEstado.SelectedValue.Trim().Length==0)
            {
                oPers.ShowMessage( oMensajes.Aviso("err_Estado",CBO_Mensajes),  this);
            }
            else if (cmbPais.SelectedIndex == -1 || cmbPais.SelectedValue.Trim().Length == 0)
            {
                oPers.ShowMessage( oMensajes.Aviso("err_Pais",CBO_Mensajes),  this);
            }
            else
            {   //Comprueba cp
                // An empty postal code is saved as "0"; any other text must parse as an integer,
                // e.g. "06600" passes and "A1" stops the save.
                if (txtCPCliente.Text.Trim().Length == 0)
                {
                    txtCPCliente.Text = "0";
                }
                else
                {
                    try
                    {
                        int.Parse(txtCPCliente.Text);
                    }
                    catch
                    {
                        oPers.ShowMessage( oMensajes.Aviso("err_CP",CBO_Mensajes),  this);
                        return;
                    }

                }

                if (cmbTipoCliente.SelectedValue == "-1" || cmbTipoCliente.SelectedValue.Trim().Length == 0)
                {
                    oPers.ShowMessage( oMensajes.Aviso("err_Entrega",CBO_Mensajes),  this);
                }
                else
                {

                    // For an existing place the state and country come from the text copies; for a
                    // new one they come from the dropdown values.
                    if (iLugarEntrega > 0)
                    {
                        psEstadoSeleccionado = txtEstado.Text;
                        psPaisSeleccionado = txtPais.Text;
                    }
                    else
                    {
                        psEstadoSeleccionado = cmbEstado.SelectedValue;
                        psPaisSeleccionado = cmbPais.SelectedValue;
                    }
                                        

                    // Both dates are parsed only when a start date is entered; an empty or invalid
                    // end date then throws and its message is shown. PadLeft(2) pads with spaces
                    // that Replace turns into zeros, so month 3 and day 5 become 03 and 05, giving
                    // yyyy0305.
                    if (da_FechaInicio.Text.Length > 0)
                    {
                        try
                        {
                            lsFecIni = DateTime.Parse(da_FechaInicio.Text).Year.ToString() + DateTime.Parse(da_FechaInicio.Text).Month.ToString().PadLeft(2) + DateTime.Parse(da_FechaInicio.Text).Day.ToString().PadLeft(2);
                            lsFecIni = lsFecIni.Replace(" ", "0");
                            lsFecFin = DateTime.Parse(da_FechaTermino.Text).Year.ToString() + DateTime.Parse(da_FechaTermino.Text).Month.ToString().PadLeft(2) + DateTime.Parse(da_FechaTermino.Text).Day.ToString().PadLeft(2);
                            lsFecFin = lsFecFin.Replace(" ", "0");
                        }
                        catch (Exception exc)
                        {
                            oPers.ShowMessage(exc.Message, this);
                            return;
                        }
                    }

                    // Times are sent as hh:mm from the time editors, e.g. hour 8 and minute 5 give
                    // 08:05.
                    horaIn=Ed_TimeInicio.Hour.ToString().PadLeft(2,'0') + ":" +Ed_TimeInicio.Minute.ToString().PadLeft(2,'0');
                    HoraFin = Ed_TimeFin.Hour.ToString().PadLeft(2, '0') + ":" + Ed_TimeFin.Minute.ToString().PadLeft(2, '0');
                    
                    string psNocteActual = "";
                    try
                    {
                        // A numeric client number is sent unquoted and normalised by int.Parse, so
                        // "007" becomes 7; anything else is sent as a quoted string with its
                        // quotes doubled.
                        psNocteActual = int.Parse(Session["NoCliente"].ToString()).ToString();
                    }
                    catch (Exception exc)
                    {
                        psNocteActual = "'" + EscapaTexto(Session["NoCliente"].ToString()) + "'";
                    }
                    //Actualizacion de lugar de entrega para que se guarden los cambios en la tabla original
                    
                    strSQL = "execute sp_EntregalugarCliente " + psNocteActual + "," + Session["idCliente"];
                    strSQL += ","+iLugarEntrega.ToString(); ;
                    // Arguments in the order the procedure receives them: client number, client
                    // id, place id, street, colony, city, postal code, state, country, fax,
                    // contact, phone, client type, zone, postal zone, day, start date and time,
                    // end date and time, and 1 or NULL for the confirmed flag.
                    strSQL += ",'" + EscapaTexto(txtDireccion.Text) + "','" + EscapaTexto(txtColonia.Text) + "','" + EscapaTexto(txtCiudad.Text) + "','" + EscapaTexto(txtCPCliente.Text) + "','" + EscapaTexto(psEstadoSeleccionado) + "','" + EscapaTexto(psPaisSeleccionado) + "','" + EscapaTexto(txtFax.Text) + "','" + EscapaTexto(txtContacto.Text) + "','" + EscapaTexto(txtTelefonoCte.Text) + "',@TipoCliente,@Zona,'"+ EscapaTexto(cmbZonaCodPos.SelectedValue) + "','" + EscapaTexto(cmbDias.SelectedValue) + "','" + EscapaTexto(lsFecIni) + "','" + horaIn + "','" + EscapaTexto(lsFecFin) + "','" + HoraFin + "', " + ((Confirmada.Checked) ? "1" : "NULL");
                    try
                    {
                        // Only the client type and zone go in as SqlParameters; every other
                        // argument is already in the text.
                        iNoReg = EjecutaSQL(
                            new SqlParameter("@TipoCliente", cmbTipoCliente.SelectedValue),
                            new SqlParameter("@Zona", cmbZona.SelectedValue.Trim()));

                        // A positive row count counts as saved, and the grid is reloaded so it
                        // reflects the stored service windows.
                        if (iNoReg > 0)
                        {
                            oPers.ShowMessage( oMensajes.Aviso("err_Actualizado",CBO_Mensajes),  this);

                            CargaGridVentanilla();

                        }
                        else
                        {
                            oPers.ShowMessage( oMensajes.Aviso("err_NoActualizado",CBO_Mensajes),  this);
                        }


                    }
                    catch (Exception exc)
                    {
                        // Any database error is shown to the user as its message text.
                        oPers.ShowMessage(exc.Message,this);
                    }



                }

            }


        }

        /// <summary>
        /// Looks up the colonies of the entered postal code: one row fills the text box, several
        /// fill cboColonias after a blank first item, and none clears the colony and shows the text
        /// box.
        /// </summary>
        private void btnBuscaCP_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            //Busca las colinias a traves del CP 
            oBusca.Sentencia = "select Colonia from codigopostal where codigopostal='" + EscapaTexto(txtCPCliente.Text) + "'";


            System.Data.DataSet rs =oBusca.BuscaInfo();

            if (rs.Tables[0].Rows.Count > 0)
            {
                if (rs.Tables[0].Rows.Count == 1)
                {
                    txtColonia.Visible = true;
                    cboColonias.Visible = false;
                    txtColonia.Text = rs.Tables[0].Rows[0][0].ToString();
                }
                else
                {
                    //Llenar cmb de colonias si hay mas de 1

                    cboColonias.Items.Clear();

                    cboColonias.Items.Add("");
                    cboColonias.SelectedIndex = 0;
                    cboColonias.Visible = true;
                    txtColonia.Visible = false;

                    foreach (DataRow dr in rs.Tables[0].Rows)
                    {
                        // A ListItem made from text alone uses that text as its value, so
                        // SelectedValue gives the colony name.
                        ListItem oli = new ListItem(dr[0].ToString());
                        cboColonias.Items.Add(oli);
                    }
                }
            }
            else
            {
                
                cboColonias.Items.Clear();
                txtColonia.Text = "";
                cboColonias.Visible = false;
                txtColonia.Visible = true;
            }

        }

        protected void cmbEstado_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Keeps txtEstado matching the chosen state, since the save reads it for existing
            // places.
            txtEstado.Text = cmbEstado.SelectedValue;

        }
        protected void cmbPais_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Keeps txtPais matching the chosen country for the same reason.
            txtPais.Text = cmbPais.SelectedValue;

        }
        private void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Server.Transfer runs the list page on the server within the same request, so the
            // browser URL does not change.
            Server.Transfer("fh_catlugarentregacte.aspx");

        }
        protected void cboColonias_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Copies the chosen colony into the text box whose value the save sends.
            txtColonia.Text = cboColonias.SelectedValue;

        }

        protected void txtDireccion_TextChanged(object sender, EventArgs e)
        {

        }
        protected void imgGuarda_Click1(object sender, System.Web.UI.ImageClickEventArgs e)
        {

        }
        /// <summary>
        /// Lists the distinct municipalities for the chosen postal zone in Gr_LugarEntrega, using
        /// its own ODBC connection built from oPers's server and database.
        /// </summary>
        protected void cmbZonaCodPos_SelectedIndexChanged(object sender, EventArgs e)
        {
            System.Data.Odbc.OdbcConnection cn;
            System.Data.Odbc.OdbcDataAdapter da;
            string strCnn = "";
            // The filter uses the item's text, which is the zone key, not the id held in its
            // value.
            string strSQL = "select distinct cod_delegacion_municipio from fhl..codigopostal where cod_entidadzona='" + EscapaTexto(cmbZonaCodPos.SelectedItem.ToString().Trim()) + "'";
            System.Data.DataSet ds;
            strCnn = "Driver={SQL Server}; Server=" + oPers.Servidor + "; Database=" + oPers.DataBase + "; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
            cn = new System.Data.Odbc.OdbcConnection(strCnn);
            da = new System.Data.Odbc.OdbcDataAdapter(strSQL, cn);
            // Open happens before the try, so only a failure after opening reaches the finally
            // that closes the connection.
            cn.Open();
            try
            {
                ds = new System.Data.DataSet();
                da.Fill(ds);
            }
            finally
            {
                cn.Close();
            }

            Gr_LugarEntrega.DataSource = ds;
            Gr_LugarEntrega.DataBind();

        }

    }

}
