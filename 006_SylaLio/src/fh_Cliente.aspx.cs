/*
 * Backs a customer maintenance page. It loads one customer by number into the form, validates the
 * fields, and then either updates the existing row or inserts a new customer together with its
 * first delivery place. Page_Load fills the lookup lists on the first request, and when the
 * session holds a NoCliente other than 0 it calls BuscaCliente to fill the fields; later postbacks
 * only reload the message texts. Reads go through oPers.Sentencia and BuscaInfo, while writes
 * build a statement in the shared strSQL field and run it with EjecutaSQL over connectionString,
 * which OnInit builds. The session database name selects the SQL: FH_TELBEDOR adds the customer
 * group, and FH_DALROTRO compares the customer number as quoted text.
 */
namespace SylaLio
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    
    using System.Threading;
    using System.Globalization;


    /// <summary>
    /// The page reads the session keys sbase, sservidor, lang, NoCliente and Entidad and calls
    /// ToString on each value, so all of them must be set before the page runs; a missing key gives
    /// null and the ToString call throws.
    /// </summary>
    public class fh_Cliente : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.Label lbCliente;
        protected System.Web.UI.WebControls.Label lbNumero;
        protected System.Web.UI.WebControls.TextBox txtNoCte;
        protected System.Web.UI.WebControls.Label lbRazonSocial;
        protected System.Web.UI.WebControls.TextBox txtRazonSocial;
        protected System.Web.UI.WebControls.Label lblRFC;
        protected System.Web.UI.WebControls.TextBox txtRFC;
        protected System.Web.UI.WebControls.Label lbEstatus;
        protected System.Web.UI.WebControls.DropDownList cmbEstatusCliente;
        protected System.Web.UI.WebControls.Label lbDireccion;
        protected System.Web.UI.WebControls.TextBox txtDireccion;
        protected System.Web.UI.WebControls.Label lbCodigoPostal;
        protected System.Web.UI.WebControls.TextBox txtCPCliente;
        protected System.Web.UI.WebControls.ImageButton btnBuscaCP;
        protected System.Web.UI.WebControls.DropDownList cboColonias;
        protected System.Web.UI.WebControls.Label lbColonia;
        protected System.Web.UI.WebControls.TextBox txtColonia;
        protected System.Web.UI.WebControls.Label lbEstado;
        protected System.Web.UI.WebControls.DropDownList cmbEstado;
        protected System.Web.UI.WebControls.Label lbEntiDelega;
        protected System.Web.UI.WebControls.TextBox txtCiudad;
        protected System.Web.UI.WebControls.Label lbTelefono;
        protected System.Web.UI.WebControls.TextBox txtTelefonoCte;
        protected System.Web.UI.WebControls.TextBox txtFax;
        protected System.Web.UI.WebControls.Label lbPais;
        protected System.Web.UI.WebControls.DropDownList cmbPais;
        protected System.Web.UI.WebControls.TextBox txtTipoCte;
        protected System.Web.UI.WebControls.TextBox txtPais;
        protected System.Web.UI.WebControls.TextBox txtCteLocal;
        protected System.Web.UI.WebControls.Label lbTipoCliente;
        protected System.Web.UI.WebControls.DropDownList cmbClienteTipo;
        protected System.Web.UI.WebControls.Label lbContacto;
        protected System.Web.UI.WebControls.TextBox txtContacto;
        protected System.Web.UI.WebControls.Label lblZona;
        protected System.Web.UI.WebControls.TextBox txtZona;
        protected System.Web.UI.WebControls.Label lblClienteGrupo;
        protected System.Web.UI.WebControls.DropDownList cmbClienteGrupo;
        protected System.Web.UI.WebControls.Label lblMensajexxx;
        protected System.Web.UI.WebControls.ImageButton imgSi;
        protected System.Web.UI.WebControls.ImageButton imgNo;
        protected System.Web.UI.WebControls.ImageButton imgSiActualiza;
        protected System.Web.UI.WebControls.ImageButton imgNoAcutaliza;
        protected System.Web.UI.WebControls.ImageButton imgRegresar;
        protected System.Web.UI.WebControls.ImageButton imgGuarda;
        /// <summary>
        /// List filled by oMensajes.Descripciones from mensajes.xml on postbacks; it is passed,
        /// together with a message key, to every oMensajes.Aviso call in the page.
        /// </summary>
        protected System.Web.UI.WebControls.DropDownList CBOMensajes;
        
        /// <summary>
        /// Shared statement buffer. Each writing method assigns it just before calling EjecutaSQL,
        /// which runs whatever it holds, so a fresh statement must be assigned before every
        /// EjecutaSQL call.
        /// </summary>
        private string strSQL ="";
        /// <summary>
        /// Holds the result of the last read made by BuscaCliente, CargaCombo, btnBuscaCP_Click or
        /// the customer lookup in imgGuarda_Click; each of these overwrites it.
        /// </summary>
        private System.Data.DataSet dsDatos = new DataSet();
        /// <summary>
        /// Scratch item used while matching loaded values to list entries; FindByValue and
        /// FindByText return null when nothing matches, so each use is null-checked before Selected
        /// is set.
        /// </summary>
        private System.Web.UI.WebControls.ListItem liSeleccionado = null;
        private string sPais ="";
        private string sTipoCte ="";
        private bool bYaExiste = false;
        /// <summary>
        /// Internal customer key for a new insert, computed in imgGuarda_Click as the table maximum
        /// plus one and reused as the Cliente of the first delivery place.
        /// </summary>
        private int NoCteLocal = 0;
        
        // Declaraciones y variables del modulo de seguridad
        private string lsServidor ;
        private string lsBase;
        private string lsIdPersona;
        //Connection string de la base de datos para borrado que incluye la BD en la que nos encontramos
    
        private string connectionString;

        /// <summary>
        /// Data helper shared by every read in the page: Page_Load sets its DataBase and Servidor,
        /// then each read sets Sentencia and calls BuscaInfo, and the code uses the first table of
        /// the returned DataSet.
        /// </summary>
        clsPersLorraVio oPers = new SylaLio.clsPersLorraVio();
        /// <summary>
        /// Message lookup; Page_Load sets Idioma and Pagina on postbacks, and the text returned by
        /// Aviso is what ShowMessage displays.
        /// </summary>
        clsMensajes oMensajes = new clsMensajes();
        protected System.Web.UI.WebControls.ImageButton inmgAgregaEntregaLugar;
      
        
        
        /// <summary>
        /// Sets the helper's database and server on every request before anything else, because
        /// both branches below query through oPers. A postback only reloads the message texts,
        /// while the first request fills the lookup lists and loads the customer named in the
        /// session.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Otorgamos los valores de conexion
            oPers.DataBase = Session["sbase"].ToString();
            oPers.Servidor = Session["sservidor"].ToString();
            if( this.Page.IsPostBack )
            {
                oMensajes.Idioma = Session["lang"].ToString();
                oMensajes.Pagina = "fh_cliente";
                oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBOMensajes);
            }
            else             
            {
                // The customer group list and its label are shown only for the FH_TELBEDOR
                // database.
                if( Session["sbase"].ToString() == "FH_TELBEDOR")
                {
                    LlenaComboClienteGrupo();
                    cmbClienteGrupo.Visible = true;
                    lblClienteGrupo.Visible = true;
                }
                // Each lookup list starts with a blank first entry, so index 0 means nothing
                // chosen; imgGuarda_Click and DatosCompletos treat SelectedIndex 0 as a missing
                // value.
                cmbPais.Items.Clear();
                cmbPais.Items.Add(" ");
                CargaCombo(cmbPais,"pais","descripcion,pais");

                cmbClienteTipo.Items.Clear();
                cmbClienteTipo.Items.Add(" ");
                // After this load, the entry whose value is 5 is preselected; if no such row
                // exists FindByValue returns null and setting Selected on it throws.
                CargaCombo(cmbClienteTipo,"tipocliente","Descripcion,TipoCliente");
                // Fijamos CATALOGO CORPORATIVO COMO VALOR POR DEFAULT
                cmbClienteTipo.Items.FindByValue("5").Selected = true;
                // State entries carry the state code as value, so BuscaCliente matches the stored
                // estado by value, while country and customer type are matched by their displayed
                // text.
                cmbEstado.Items.Clear();
                cmbEstado.Items.Add("");
                CargaCombo(cmbEstado,"Estado","Descripcion,Estado");
                LlenaComboEstatusCliente();
                // With NoCliente 0 the form opens empty for a new customer. Any other value loads
                // that customer and then writes the number into txtNoCte, after BuscaCliente has
                // cleared the other fields. imgGuarda_Click reads the same value: with 0 an
                // existing number is rejected as a duplicate, otherwise it is updated.
                if (  Session["NoCliente"] != System.DBNull.Value && Session["NoCliente"].ToString() != "0" )
                {
                    BuscaCliente(Session["NoCliente"].ToString().Trim());
                    txtNoCte.Text = Session["NoCliente"].ToString().Trim();
                }

            }

            // Manejo del Idioma
            String csname2 = Session["lang"].ToString();                
            // Applies the session language to the thread for this request, as InitializeCulture
            // already does earlier in the page cycle. An empty name leaves the culture unchanged,
            // and an unknown name makes CultureInfo throw, which shows a message and ends
            // Page_Load.
            if (!(csname2 == null))
            {
                if (Session["lang"] == null)
                    Session.Add("lang", csname2);

                if (csname2 != "")
                {
                    try
                    {
                        // The UI culture selects resources, while CreateSpecificCulture turns a
                        // neutral name into a specific one (for example "es" becomes es-ES) so
                        // that number and date formatting can use it.
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(csname2);
                        System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(csname2);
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
        /// Fills the status list from Fh_estatus in the SeldeLin database, limited to ids 1 and 2.
        /// Names are trimmed and upper-cased, so BuscaCliente can match the stored status text
        /// exactly and imgGuarda_Click can write the selected text back as status.
        /// </summary>
        private void LlenaComboEstatusCliente()
        {
            // Genera SQL
            oPers.Sentencia = "select Id_estatus,rTrim(Upper(Est_Nombre)) Est_Nombre "+
                              " from SeldeLin..Fh_estatus Where Id_estatus in (1,2)";
            cmbEstatusCliente.DataTextField = "Est_Nombre";
            cmbEstatusCliente.DataValueField = "Id_estatus";
            cmbEstatusCliente.DataSource = oPers.BuscaInfo();
            // Page-level DataBind binds every control that has a data source, not only this list,
            // so the group list is rebound here as well.
            this.DataBind();
        }

        /// <summary>
        /// Loads the customer group list from fh_clientegrupo, with the group id as value and the
        /// group's name as text; Page_Load calls it only for FH_TELBEDOR.
        /// </summary>
        private void LlenaComboClienteGrupo()
        {
            // The UNION adds the -1 "Sel." row. Saving in FH_TELBEDOR checks for this -1 as "no
            // group chosen".
            oPers.Sentencia = "select id_clientegrupo,clientegrupo_razonsocial from fh_clientegrupo with(nolock) "+
                              "union select -1,'Sel.' ";
            cmbClienteGrupo.DataTextField = "clientegrupo_razonsocial";
            cmbClienteGrupo.DataValueField = "id_clientegrupo";
            cmbClienteGrupo.DataSource = oPers.BuscaInfo();
            // As in LlenaComboEstatusCliente, this binds the whole page, so the status list is
            // rebound too.
            this.DataBind();
        }

        /// <summary>
        /// Clears the form except the number, then reads the customer with its type, country and
        /// delivery zone using the query for the session database, and copies the first row into
        /// the fields. With no row the form stays cleared. A customer with several delivery places
        /// yields one row per place, and only the first row's ZonaCliente is shown.
        /// </summary>
        private void BuscaCliente(string NoCliente)
        {
            
            NuevoCte(true);
            if (Session["sbase"].ToString() == "FH_TELBEDOR")
            {
                // FH_TELBEDOR also selects the group id and name, and reads the lookup tables
                // WITH(NOLOCK).
                strSQL = "select RazonSocial,RFC,c.Telefono,c.Calle,c.colonia,c.cp,tc.Descripcion as tipocliente,";
				strSQL = strSQL + " status as Estatus,p.Descripcion as pais,c.estado,c.ciudad,c.telefono,c.fax1,c.contacto,c.cliente noctelocal, el.ZonaCliente,"; 
			    strSQL = strSQL + "clg.id_clientegrupo,clientegrupo_razonsocial from cliente  c";
				strSQL = strSQL + " left outer join TipoCliente tc WITH(NOLOCK) on tc.TipoCliente=c.TipoCliente";
				strSQL = strSQL + " left outer join pais p WITH(NOLOCK) on p.pais=c.pais";
				strSQL = strSQL + " left outer join estado e WITH(NOLOCK)on e.estado=c.estado";
				strSQL = strSQL + " inner join fh_clientegrupo clg with(nolock) on c.id_clientegrupo=clg.id_clientegrupo ";
                // The inner join means a customer with no delivery place returns no row, and the
                // form then stays blank. In FH_TELBEDOR the same applies to a customer without a
                // group.
                strSQL = strSQL + " INNER JOIN EntregaLugar el WITH(NOLOCK) ON el.Cliente=c.Cliente";
				// Numero turns a non-numeric entry into NULL. For example "12a" builds
				// "numeroCliente=NULL", which matches no row, so the form stays blank.
				strSQL = strSQL + " where c.numeroCliente="+ Numero(NoCliente);
            }
            else if (Session["sbase"].ToString().ToUpper() == "FH_DALROTRO")
            {
                // Same columns as the FH_TELBEDOR query except the group, with no group join.
                strSQL = "select RazonSocial,RFC,c.Telefono,c.Calle,c.colonia,c.cp,tc.Descripcion as tipocliente,";
            	strSQL = strSQL + " status as Estatus,p.Descripcion as pais,c.estado,c.ciudad,c.telefono,c.fax1,c.contacto,c.cliente noctelocal," + 
                                  " el.ZonaCliente from cliente  c";
				strSQL = strSQL + " left outer join TipoCliente tc on tc.TipoCliente=c.TipoCliente";
				strSQL = strSQL + " left outer join pais p on p.pais=c.pais";
				strSQL = strSQL + " left outer join estado e on e.estado=c.estado";
                strSQL = strSQL + " INNER JOIN EntregaLugar el WITH(NOLOCK) ON el.Cliente=c.Cliente";
				// FH_DALROTRO stores numeroCliente as text, so the number is quoted instead of
				// passed through Numero.
				strSQL = strSQL + " where c.numeroCliente='"+ Texto(NoCliente)+"'";
            }
            else
            {
                // Every database other than FH_TELBEDOR and FH_DALROTRO uses this query, which
                // matches the FH_DALROTRO one except that the number passes through Numero.
                strSQL = "select RazonSocial,RFC,c.Telefono,c.Calle,c.colonia,c.cp,tc.Descripcion as tipocliente,";            			  
				strSQL = strSQL + " status as Estatus,p.Descripcion as pais,c.estado,c.ciudad,c.telefono,c.fax1,c.contacto,c.cliente noctelocal," + 
                                  " el.ZonaCliente from cliente  c";
				strSQL = strSQL + " left outer join TipoCliente tc on tc.TipoCliente=c.TipoCliente";
				strSQL = strSQL + " left outer join pais p on p.pais=c.pais";
				strSQL = strSQL + " left outer join estado e on e.estado=c.estado";
                strSQL = strSQL + " INNER JOIN EntregaLugar el WITH(NOLOCK) ON el.Cliente=c.Cliente";
				strSQL = strSQL + " where c.numeroCliente="+ Numero(NoCliente);
            }
            oPers.Sentencia = strSQL;
            dsDatos = oPers.BuscaInfo();
            if( dsDatos.Tables[0].Rows.Count>0)
            {
                if (Session["sbase"].ToString() == "FH_TELBEDOR")
                {
                    // Busca Grupo Cliente
                    cmbClienteGrupo.ClearSelection();                    
                    // The stored group id is converted to text and matched against the list
                    // values, which hold the ids as text; an id missing from the list leaves
                    // nothing selected.
                    liSeleccionado = cmbClienteGrupo.Items.FindByValue(Convert.ToString(dsDatos.Tables[0].Rows[0]["id_clientegrupo"]).ToUpper().Trim());	                    		                    
                    if (liSeleccionado != null)
                        liSeleccionado.Selected = true;
                }
                // txtCteLocal receives the internal cliente key (aliased noctelocal), which
                // inmgAgregaEntregaLugar_Click later stores in the session.
                txtCteLocal.Text=Convert.ToString(dsDatos.Tables[0].Rows[0]["noctelocal"]);
                txtRazonSocial.Text=Convert.ToString(dsDatos.Tables[0].Rows[0]["RazonSocial"]);
                txtRFC.Text= Convert.ToString(dsDatos.Tables[0].Rows[0]["RFC"]);
                txtTelefonoCte.Text= Convert.ToString(dsDatos.Tables[0].Rows[0]["Telefono"]);
                
                txtTelefonoCte.Text= Convert.ToString(dsDatos.Tables[0].Rows[0]["estatus"]).ToUpper().Trim();	            
                
                
	           // Status is matched by text after trimming and upper-casing, the same form the
	           // status list shows, so a stored "activo " matches "ACTIVO".
	           liSeleccionado = cmbEstatusCliente.Items.FindByText(Convert.ToString(dsDatos.Tables[0].Rows[0]["estatus"]).ToUpper().Trim());	           	           
                if (liSeleccionado != null)
                    liSeleccionado.Selected = true;
                txtDireccion.Text=Convert.ToString(dsDatos.Tables[0].Rows[0]["calle"]); 
                txtCPCliente.Text=Convert.ToString(dsDatos.Tables[0].Rows[0]["cp"]); 
                txtColonia.Text=Convert.ToString(dsDatos.Tables[0].Rows[0]["colonia"]);
                txtTelefonoCte.Text=Convert.ToString(dsDatos.Tables[0].Rows[0]["telefono"]);
                // Country and customer type come back as descriptions from the joins, so they are
                // matched by item text rather than by code.
                liSeleccionado = cmbPais.Items.FindByText(Convert.ToString(dsDatos.Tables[0].Rows[0]["pais"]).Trim());
                if (liSeleccionado != null)
                    liSeleccionado.Selected = true;
                liSeleccionado = cmbClienteTipo.Items.FindByText(Convert.ToString(dsDatos.Tables[0].Rows[0]["Tipocliente"]).Trim());
                if (liSeleccionado != null)
                    liSeleccionado.Selected = true;
                // The description text boxes keep the same values as the matched list entries.
                txtPais.Text = Convert.ToString(dsDatos.Tables[0].Rows[0]["pais"]).Trim();
                txtTipoCte.Text = Convert.ToString(dsDatos.Tables[0].Rows[0]["Tipocliente"]).Trim();
                liSeleccionado = cmbEstado.Items.FindByValue(Convert.ToString(dsDatos.Tables[0].Rows[0]["Estado"]).Trim());
                if (liSeleccionado != null)
                    liSeleccionado.Selected = true;
                txtCiudad.Text = Convert.ToString(dsDatos.Tables[0].Rows[0]["ciudad"]).Trim();

                // txtTelefonoCte is assigned several times above; this trimmed phone is the value
                // that remains.
                txtTelefonoCte.Text = Convert.ToString(dsDatos.Tables[0].Rows[0]["Telefono"]).Trim();
                txtFax.Text = Convert.ToString(dsDatos.Tables[0].Rows[0]["fax1"]).Trim();
                txtContacto.Text = Convert.ToString(dsDatos.Tables[0].Rows[0]["contacto"]).Trim();
                // Zone of the joined delivery place, the first one when there are several.
                txtZona.Text = Convert.ToString(dsDatos.Tables[0].Rows[0]["ZonaCliente"]).Trim();
            }
        }
        
        /// <summary>
        /// Resets the customer fields; Buscar true keeps txtNoCte so that a lookup by number can
        /// clear the rest without losing the number. SelectedIndex -1 clears the selection.
        /// txtCteLocal and the group list are not reset here.
        /// </summary>
        private void NuevoCte(bool Buscar)
        {
            if(!Buscar)
                txtNoCte.Text ="";
            txtRazonSocial.Text="";
            txtRFC.Text="";
            txtDireccion.Text="";
            txtCPCliente.Text="";
            txtTelefonoCte.Text="";
            cmbPais.SelectedIndex =-1;
            cmbClienteTipo.SelectedIndex=-1;
            cmbEstado.SelectedIndex=-1;
            txtPais.Text ="";
            txtTipoCte.Text="";
            txtColonia.Text="";
            txtContacto.Text="";
            txtFax.Text="";
            txtCiudad.Text="";
            cmbEstatusCliente.SelectedIndex=-1;
            txtZona.Text="";
        }

        /// <summary>
        /// ASP.NET calls this before controls are built and before Page_Load, so the culture set
        /// here applies to the whole request's resources and formatting; an empty language name
        /// leaves the culture unchanged.
        /// </summary>
        override protected void InitializeCulture()
        {       
            
            String csname1 = Session["lang"].ToString();
            if (!(csname1 == null))
            {
                // Manejo del Idioma
                 if (csname1 != "")
                    {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(csname1);
                        System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(csname1);
                    }

                    catch
                    {
                        oPers.ShowMessage(oMensajes.Aviso("Err_IdiomaMal", CBOMensajes), this);
                        return;
                    }
                }
            }
        }
				
        /// <summary>
        /// Wires the button handlers and builds the connection string used by EjecutaSQL from the
        /// session server and database plus the user and password in the appSettings keys
        /// UsuarioBaseDatos and ContrasenaBaseDatos. ASP.NET session keys are case-insensitive, so
        /// sServidor and sBase are the same entries as sservidor and sbase in Page_Load.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            this.connectionString = @"server='" + this.Session["sServidor"].ToString().Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + this.Session["sBase"].ToString().Trim() + "'";
            
            base.OnInit(e);
        }

        /// <summary>
        /// Wires the image buttons' click events; it runs from OnInit, before postback events are
        /// raised, so each click reaches its handler.
        /// </summary>
        private void InitializeComponent()
        {    
            this.imgRegresar.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresar_Click);
            this.imgGuarda.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuarda_Click);
            this.btnBuscaCP.Click += new System.Web.UI.ImageClickEventHandler(this.btnBuscaCP_Click);
            this.imgSi.Click += new System.Web.UI.ImageClickEventHandler(this.imgSi_Click);
            this.imgNo.Click += new System.Web.UI.ImageClickEventHandler(this.imgNo_Click);
            this.imgSiActualiza.Click += new System.Web.UI.ImageClickEventHandler(this.imgSiActualiza_Click);
            this.imgNoAcutaliza.Click += new System.Web.UI.ImageClickEventHandler(this.imgNoAcutaliza_Click);
            this.inmgAgregaEntregaLugar.Click += new System.Web.UI.ImageClickEventHandler(this.inmgAgregaEntregaLugar_Click);
        }

        // Escapa un valor para usarlo dentro de una literal de texto SQL
        private static string Texto(string valor)
        {
            // Doubling each quote keeps the value inside its SQL literal, so ab'c becomes ab''c;
            // null becomes an empty string, which gives ''.
            return valor == null ? "" : valor.Replace("'", "''");
        }

        // Devuelve el valor solo si es numerico; en otro caso NULL
        private static string Numero(string valor)
        {
            // Returns the trimmed text when it parses as a long, so " 42 " gives 42, while "4x2",
            // an empty box or a number beyond the range of long gives NULL.
            long n;
            if (valor != null && long.TryParse(valor.Trim(), out n))
                return valor.Trim();
            return "NULL";
        }
        
        /// <summary>
        /// Appends one item per row of the given table, reading the given columns ordered by the
        /// first. With two or more columns, the first is the text and the second the value; with
        /// one column, both use it. Callers add the blank first entry themselves. This also
        /// overwrites dsDatos.
        /// </summary>
        private void CargaCombo(System.Web.UI.WebControls.DropDownList ocboDatos,string Catalago,string Campos)
        {	
            strSQL = "select "+ Campos +" from "+ Catalago +" order by 1";
            oPers.Sentencia = strSQL;
            dsDatos = oPers.BuscaInfo();
            System.Web.UI.WebControls.ListItem li ;

            foreach (System.Data.DataRow row in dsDatos.Tables[0].Rows) 
            {
                // ItemArray.Length is the column count: for example "descripcion,pais" gives 2, so
                // the item's text is the description and its value the country code.
                if(row.ItemArray.Length >1)
                {
                    li = new System.Web.UI.WebControls.ListItem(row[0].ToString().Trim(),row[1].ToString().Trim());
                }
                else
                {
                         li = new System.Web.UI.WebControls.ListItem(row[0].ToString().Trim(),row[0].ToString().Trim());
                }

                ocboDatos.Items.Add(li);
            }	
        }
        
        /// <summary>
        /// Transfers on the server to the customer catalogue page; the browser keeps this page's
        /// URL.
        /// </summary>
        private void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Server.Transfer("fh_catclientes.aspx");
        }

        /// <summary>
        /// Looks up the number typed in txtNoCte; BuscaCliente keeps that number while clearing the
        /// other fields.
        /// </summary>
        private void btnBuscaCte_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            BuscaCliente(txtNoCte.Text);
        }

        /// <summary>
        /// Clears every field, including the number, to start a new customer.
        /// </summary>
        private void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            NuevoCte(false);
        }
        
        /// <summary>
        /// Looks up the colonia names for the typed postal code. One match fills txtColonia
        /// directly. Several matches show cboColonias with a blank first entry, and
        /// cboColonias_SelectedIndexChanged copies the choice into txtColonia. No match clears the
        /// fields and shows the text box for manual entry.
        /// </summary>
        private void btnBuscaCP_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            strSQL= "select Colonia from codigopostal where codigopostal='"+ Texto(txtCPCliente.Text) +"'";
            oPers.Sentencia = strSQL;
            dsDatos = oPers.BuscaInfo();
            if( dsDatos.Tables[0].Rows.Count>0)
            {
                if(dsDatos.Tables[0].Rows.Count==1)
                {
                    txtColonia.Visible = true;
                    cboColonias.Visible = false;
                    txtColonia.Text = dsDatos.Tables[0].Rows[0][0].ToString();
                }
                else
                {
                    // The blank entry is selected first, so nothing is picked until the user
                    // chooses, and choosing raises the change event.
                    cboColonias.Items.Clear();
                    cboColonias.Items.Add("");
                    cboColonias.SelectedIndex = 0;
                    cboColonias.Visible = true;
                    txtColonia.Visible = false;
                    System.Web.UI.WebControls.ListItem li ;
                    foreach (System.Data.DataRow row in dsDatos.Tables[0].Rows) 
                    {
                        // ListItem with only text uses that text as value, so the SelectedValue
                        // read in cboColonias_SelectedIndexChanged is the colonia name.
                        li = new System.Web.UI.WebControls.ListItem(row[0].ToString());
                        cboColonias.Items.Add(li);
                    }
                }
            }
            else
            {
                cboColonias.Items.Clear();
                txtColonia.Text="";
                cboColonias.Visible = false;
                txtColonia.Visible = true;
            }
        }

        /// <summary>
        /// Asks for confirmation only when both the number and the colonia are filled, by showing
        /// the err_Baja text and the imgSi and imgNo buttons; imgSi_Click then performs the delete.
        /// </summary>
        private void imgEliminar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            if (txtNoCte.Text.Trim().Length > 0 && txtColonia.Text.Trim().Length>0 )
            {

                oPers.ShowMessage(oMensajes.Aviso("err_Baja", CBOMensajes), this);
                imgSi.Visible = true;
                imgNo.Visible = true;
            }
        }

        /// <summary>
        /// Runs the statement in strSQL on a new connection and returns the affected row count from
        /// ExecuteNonQuery. Errors pass to the caller, and the finally block closes the connection
        /// after a failed execute. Each call has its own connection, so consecutive calls, such as
        /// the two deletes in imgSi_Click, do not share a transaction.
        /// </summary>
        private int EjecutaSQL()
        {
            SqlConnection objConnection = new SqlConnection(connectionString);
            IDbCommand dbCommand = new SqlCommand();
            dbCommand.CommandText = strSQL;
            dbCommand.Connection = objConnection;
            int iRecords = 0;
            objConnection.Open();
            try
            {
                iRecords = dbCommand.ExecuteNonQuery();
            }
            finally
            {
                objConnection.Close();
            }
            return iRecords;
        }        

        /// <summary>
        /// Cancels the delete by hiding the confirmation buttons.
        /// </summary>
        private void imgNo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            imgSi.Visible = false;
            imgNo.Visible = false;
        }

        /// <summary>
        /// Deletes the customer's delivery places first, then the customer row. The subquery maps
        /// the customer number to the internal cliente key that entregalugar uses. The customer
        /// delete runs only if at least one delivery place was removed, so a customer without
        /// places is left in place. Any exception hides the buttons without a message.
        /// </summary>
        private void imgSi_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            strSQL = "delete entregalugar where cliente in (select cliente from cliente where numerocliente="+ Numero(txtNoCte.Text) + ")";
            try
            {
                if( EjecutaSQL() >0)
                {
                    strSQL = "delete Cliente where numerocliente=" + Numero(txtNoCte.Text);
                    if(EjecutaSQL() >0)
                    {
                        NuevoCte(false);
                        oPers.ShowMessage(oMensajes.Aviso("err_BajaExi", CBOMensajes),this);
                        imgSi.Visible = false;
                        imgNo.Visible = false;
                    }
                }
            }
            catch (Exception)
            {
                imgSi.Visible = false;
                imgNo.Visible = false;
            }

        }

        /// <summary>
        /// Replaces an existing customer: it deletes its delivery places and customer row, then
        /// calls imgGuarda_Click. After the deletes, that save finds no row with the number, so it
        /// inserts the customer with a new internal key and a new first delivery place. Incomplete
        /// data skips the deletes and goes straight to imgGuarda_Click so its validation message
        /// appears.
        /// </summary>
        private void imgSiActualiza_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            if (!DatosCompletos())
            {
                imgGuarda_Click(sender, e);
                return;
            }
            strSQL = "delete entregalugar where cliente in (select cliente from cliente where numerocliente="+ Numero(txtNoCte.Text) + ")";
            try
            {
                // Unlike imgSi_Click, the count of deleted delivery places is ignored, so a
                // customer without places is still replaced.
                EjecutaSQL();     
                strSQL="delete cliente where numerocliente="+ Numero(txtNoCte.Text);                           
                if(EjecutaSQL() >0)
                {
                    imgGuarda_Click(sender,e);
                    oPers.ShowMessage(oMensajes.Aviso("Err_IdiomaMal", CBOMensajes),this);
                    imgSiActualiza.Visible = false;
                    imgNoAcutaliza.Visible = false;
                    bYaExiste = false;
                }
            }
            catch (Exception)
            {
                imgSi.Visible = false;
                imgNo.Visible = false;
            }

        }

        /// <summary>
        /// Repeats imgGuarda_Click's checks without messages, so imgSiActualiza_Click deletes only
        /// when the save that follows would pass validation. For example, FH_TELBEDOR with the
        /// "Sel." group (-1) returns false, and entity 2695 may leave the postal code empty.
        /// </summary>
        private bool DatosCompletos()
        {
            if (Session["sbase"].ToString() == "FH_TELBEDOR" && cmbClienteGrupo.SelectedValue == "-1")
                return false;
            if (txtNoCte.Text.Trim().Length == 0 || txtRazonSocial.Text.Trim().Length == 0)
                return false;
            if (Session["Entidad"].ToString().Trim() != "2695" && txtCPCliente.Text.Trim().Length == 0)
                return false;
            return cmbEstado.SelectedIndex != 0 && cmbPais.SelectedIndex != 0 && cmbClienteTipo.SelectedIndex != 0 && cmbEstado.SelectedValue.Trim() != "";
        }

        /// <summary>
        /// Validates in a fixed order and shows the first failure: group (FH_TELBEDOR), number,
        /// company name, postal code, state, country, type. It then either updates the row with
        /// this number or inserts a new customer and its first delivery place.
        /// </summary>
        private void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            if(Session["sbase"].ToString() == "FH_TELBEDOR")
            {
                if (cmbClienteGrupo.SelectedValue == "-1")
                {
                    oPers.ShowMessage("Es necesario el grupo cliente", this);
                    return;
                }
            }
	        if (txtNoCte.Text.Trim().Length == 0)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_NoCli", CBOMensajes),this);
            }
            else if ( txtRazonSocial.Text.Trim().Length==0)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_RazonSocial", CBOMensajes),this);
            }
            // El Codigo Postal se puede omitir para la entidad 2695
            else
            {
                if(Session["Entidad"].ToString().Trim() != "2695")
                {
                    if( txtCPCliente.Text.Trim().Length==0)
                    {
                        oPers.ShowMessage(oMensajes.Aviso("Err_CodPostal", CBOMensajes),this);
                        return;
                    }
                }
                // Index 0 is the blank first entry added in Page_Load.
                if ( cmbEstado.SelectedIndex==0)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_Estado", CBOMensajes),this);
                }
                else if ( cmbPais.SelectedIndex==0)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_Pais", CBOMensajes),this);
                }
                else if ( cmbClienteTipo.SelectedIndex==0)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_TipoCli", CBOMensajes),this);
                }
                else 
                {
                    DataSet ds = null;
                    int iRegs=0;
                    int iEntrega=-1;
                    int iPais=-1;
                    int iTipo=-1;
                    // Also rejects a selected state whose code is blank, which the index check
                    // alone would not catch.
                    if (cmbEstado.SelectedValue.Trim()=="")
                    {
                        oPers.ShowMessage(oMensajes.Aviso("Err_Estado", CBOMensajes),this);
                    }
                    else
                    {
                        // Country code looked up by the selected description; iPais stays -1 when
                        // no row matches, and the insert below then writes -1.
                        strSQL = "select pais from pais where Descripcion='"+ Texto(cmbPais.SelectedItem.Text) +"'";
                        oPers.Sentencia = strSQL;
                        ds = oPers.BuscaInfo();
                        if( ds.Tables[0].Rows.Count>0)
                        {
                            iPais = Convert.ToInt32(ds.Tables[0].Rows[0]["pais"]);
                        }

                        if ( txtNoCte.Text.Trim().Length > 0)
                        {
                            // In FH_DALROTRO the customer number is compared as quoted text.
                            // Elsewhere it goes through Numero and is compared as a number.
                            if (Session["sbase"].ToString().ToUpper() == "FH_DALROTRO")
                            {
                                strSQL = "select * from cliente where numerocliente='" + Texto(txtNoCte.Text.Trim()) + "'";
                            }
                            else
                            {
                                strSQL = "select * from cliente where numerocliente=" + Numero(txtNoCte.Text);
                            }
                            oPers.Sentencia = strSQL;
                            dsDatos = oPers.BuscaInfo();
                            // With NoCliente 0 the form is in new-customer mode, so an existing
                            // number is rejected; with any other NoCliente an existing row is
                            // updated.
                            if ( dsDatos.Tables[0].Rows.Count >0 && Session["NoCliente"].ToString().Trim()=="0")
                            {
                                oPers.ShowMessage(oMensajes.Aviso("Err_ClienExis", CBOMensajes), this);
                                return;
                            }
                            
                            if(dsDatos.Tables[0].Rows.Count > 0)
                            { 
                                try
                                {
                                    // Writes every form field. Country and type go in unquoted
                                    // through Numero, so a blank value becomes NULL, and status
                                    // stores the displayed status text; unlike the insert, the
                                    // country comes from the list value rather than iPais.
                                    strSQL = "update Cliente set RazonSocial='" + Texto(txtRazonSocial.Text.Trim()) + "',calle='" + Texto(txtDireccion.Text.Trim()) + "',contacto='" + Texto(txtContacto.Text.Trim()) + "',";
                                    strSQL = strSQL + "Estado='" + Texto(cmbEstado.SelectedValue.Trim()) + "',Pais= " + Numero(cmbPais.SelectedItem.Value) + ",rfc='" + Texto(txtRFC.Text.Trim()) + "',";
                                    strSQL = strSQL + "status='" + Texto(cmbEstatusCliente.SelectedItem.Text.ToUpper().Trim()) + "',TipoCliente=" + Numero(cmbClienteTipo.SelectedValue);
                                    strSQL = strSQL + ",cp='" + Texto(txtCPCliente.Text.Trim()) + "', colonia='" + Texto(txtColonia.Text.Trim()) + "',ciudad='" + Texto(txtCiudad.Text.Trim())+"'";
                                    strSQL = strSQL + ",telefono='" + Texto(txtTelefonoCte.Text.Trim()) + "',fax1='" + Texto(txtFax.Text.Trim()) + "'";
                                    if (Session["sbase"].ToString().ToUpper() == "FH_DALROTRO")
                                    {
                                        strSQL = strSQL + " where numerocliente='" + Texto(txtNoCte.Text.Trim()) + "'";
                                    }
                                    else
                                    {
                                        strSQL = strSQL + " where numerocliente=" + Numero(txtNoCte.Text);
                                    }
                                    iRegs += EjecutaSQL();
                                    if (iRegs >= 1)
                                    {
                                        // For entity 2695 the zone is also saved: the internal key
                                        // is read by number and the zone is written to every
                                        // delivery place of that customer.
                                        if (Session["Entidad"].ToString().Trim() == "2695")//Solo para la entidad 2695
                                        {
                                            oPers.Sentencia = "Select Cliente From Cliente With(nolock) Where numerocliente=" + Numero(txtNoCte.Text);
                                            DataSet ds2 = oPers.BuscaInfo();
                                            string sgIdCte = ds2.Tables[0].Rows[0][0].ToString().Trim();
                                            strSQL = "Update EntregaLugar Set ZonaCliente='" + Texto(txtZona.Text.Trim())
                                                   + "' Where Cliente=" + sgIdCte;
                                            iRegs += EjecutaSQL();
                                            if (iRegs >= 1)
                                            {
                                                oPers.ShowMessage(oMensajes.Aviso("Err_Actuali", CBOMensajes), this);
                                            }
                                        }
                                        else
                                        {
                                            oPers.ShowMessage(oMensajes.Aviso("Err_Actuali", CBOMensajes), this);
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                // Ends the save after an update whether or not it succeeded, so
                                // the insert below runs only when no row has this number;
                                // exceptions from the update are swallowed without a message.
                                return;
                            }
                        }
                        // New internal key is the current maximum cliente plus one, or 1 for an
                        // empty table: with keys up to 57 the new customer gets 58.
                        oPers.Sentencia ="select 'Maximo'= case when Max(cliente) is null then 1 else Max(cliente) +1 end  from cliente";
                        ds = oPers.BuscaInfo();
                        NoCteLocal = Convert.ToInt32(ds.Tables[0].Rows[0]["Maximo"].ToString());
                        // Customer type code looked up by the selected description; iTipo stays -1
                        // when nothing matches.
                        oPers.Sentencia = "select * from tipocliente where descripcion='"+ Texto(cmbClienteTipo.SelectedItem.Text) +"'";
                        ds = oPers.BuscaInfo();
                        if( ds.Tables[0].Rows.Count>0)
                        {
                            iTipo = Convert.ToInt32(ds.Tables[0].Rows[0]["TipoCliente"]);
                        }
                        if (Session["sbase"].ToString() == "FH_TELBEDOR")
                        {
                            // The batch reads the first clienteglobal row into @CteGlob and
                            // inserts the customer with it, accionpermitida TODAS, zero credit
                            // limit and opening balance, and status ACTIVO.
                            strSQL = "declare @CteGlob int;select top 1 @CteGlob=clienteglobal from clienteglobal;insert into cliente (Numerocliente,cliente,RazonSocial,clienteglobal,accionpermitida,LimiteCredito,Saldoinicial,pais,Tipocliente,rfc,calle,contacto,estado,cp,telefono,fax1,colonia,Status,ciudad,id_clientegrupo)";
                            strSQL = strSQL + " values(" + Numero(txtNoCte.Text) + "," + NoCteLocal.ToString().Trim() + ",'" + Texto(txtRazonSocial.Text.Trim())  + "',@CteGlob,'TODAS',0,0," + iPais + "," + iTipo;
                            strSQL = strSQL +",'"+ Texto(txtRFC.Text.Trim()) +"','"+ Texto(txtDireccion.Text) +"','"+ Texto(txtContacto.Text) +"','"+ Texto(cmbEstado.SelectedValue) +"','";
                            strSQL = strSQL + Texto(txtCPCliente.Text) + "','" + Texto(txtTelefonoCte.Text)+"','";
                            // Only FH_TELBEDOR stores a customer group. The -1 "Sel." entry is
                            // rejected earlier, so a real group id reaches this point.
                            strSQL = strSQL +Texto(txtFax.Text)+"','"+ Texto(txtColonia.Text.Trim()) +"','ACTIVO','"+ Texto(txtCiudad.Text) +"',"+ Numero(cmbClienteGrupo.SelectedValue)+")";
                        }

                        else  // FH DALROTRO Y COSMETICOS
                        {
                            // For the other databases the insert is the same, but without
                            // id_clientegrupo; FH_DALROTRO's number goes in as quoted text.
                            strSQL = "declare @CteGlob int;select top 1 @CteGlob=clienteglobal from clienteglobal;insert into cliente (Numerocliente,cliente,RazonSocial,clienteglobal,accionpermitida,LimiteCredito,Saldoinicial,pais,Tipocliente,rfc,calle,contacto,estado,cp,telefono,fax1,colonia,Status,ciudad)";
                            // FH_DALROTRO's number goes in as quoted text, while other databases
                            // pass it through Numero.
                            strSQL = strSQL + " values(" + (Session["sbase"].ToString().ToUpper() == "FH_DALROTRO" ? "'" + Texto(txtNoCte.Text.Trim()) + "'" : Numero(txtNoCte.Text)) + "," + NoCteLocal.ToString().Trim() + ",'" + Texto(txtRazonSocial.Text.Trim()) + "',@CteGlob,'TODAS',0,0," + iPais + "," + iTipo;
                            strSQL = strSQL + ",'" + Texto(txtRFC.Text.Trim()) + "','" + Texto(txtDireccion.Text) + "','" + Texto(txtContacto.Text) + "','" + Texto(cmbEstado.SelectedValue) + "','";
                            strSQL = strSQL + Texto(txtCPCliente.Text) + "','" + Texto(txtTelefonoCte.Text) + "','";
                            strSQL = strSQL + Texto(txtFax.Text) + "','" + Texto(txtColonia.Text.Trim()) + "','ACTIVO','" + Texto(txtCiudad.Text) + "')";
                        }
                        // The first delivery place is added only when the customer insert affected
                        // rows.
                        iRegs = EjecutaSQL();
                        if ( iRegs > 0)
                        {
                            // Shows the new internal key so that inmgAgregaEntregaLugar_Click can
                            // add more places for this customer.
                            txtCteLocal.Text = NoCteLocal.ToString();
                            // Next place number for this customer; a new customer has none yet, so
                            // this gives 1.
                            oPers.Sentencia = "select 'Maximo'= case when Max(entregalugar) is null then 1 else Max(entregalugar)+1 end  from entregalugar where cliente="+ NoCteLocal.ToString();
                            ds = oPers.BuscaInfo();
                            iEntrega = Convert.ToInt32(ds.Tables[0].Rows[0]["Maximo"]);
                            // Copies the form's address, contact, country code and zone into the
                            // first delivery place, with almacen fixed at 1.
                            strSQL =  "Insert into entregalugar(Cliente,Entregalugar,Calle,Colonia,Ciudad,CP,"; 
                            strSQL = strSQL +" Estado,Telefono,Fax, Contacto,almacen,Pais,ZonaCliente)";

                            strSQL = strSQL +" Values(" + NoCteLocal.ToString()+","; 
                            strSQL = strSQL + iEntrega.ToString().Trim() +",'";
                            strSQL = strSQL +Texto(txtDireccion.Text.Trim()) +"','";
                            strSQL = strSQL + Texto(txtColonia.Text.Trim()) +"','";
                            strSQL = strSQL + Texto(txtCiudad.Text.Trim()) +"','";
                            strSQL = strSQL + Texto(txtCPCliente.Text.Trim()) +"','";
                            strSQL = strSQL + Texto(cmbEstado.SelectedValue.Trim()) +"','";
                            strSQL = strSQL + Texto(txtTelefonoCte.Text.Trim())+"','";
                            strSQL = strSQL + Texto(txtFax.Text.Trim()) +"','";
                            strSQL = strSQL + Texto(txtContacto.Text)+"',1,"; 
                            strSQL = strSQL + iPais +",'";
                            strSQL = strSQL + Texto(txtZona.Text.Trim()) +"')";

                            // Err_Registro reports success and Err_NoRegis a failed place insert.
                            iRegs = EjecutaSQL();
                            if ( iRegs >0)
                            {
                                oPers.ShowMessage(oMensajes.Aviso("Err_Registro", CBOMensajes),this);
                            }
                            else
                            {
                                oPers.ShowMessage(oMensajes.Aviso("Err_NoRegis", CBOMensajes),this);
                            }
                        }
                        
                    }
                }
            }
        }
        /// <summary>
        /// Keeps the chosen country text in sPais; page fields start over on each request, so the
        /// value lasts only for this request.
        /// </summary>
        protected void cmbPais_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            sPais = cmbPais.SelectedItem.Text.Trim();
        }

        /// <summary>
        /// Keeps the chosen type text in sTipoCte for this request only.
        /// </summary>
        protected void cmbClienteTipo_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            sTipoCte = cmbClienteTipo.SelectedItem.Text.Trim();
        }

        /// <summary>
        /// Cancels the replace by hiding its confirmation buttons.
        /// </summary>
        private void imgNoAcutaliza_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            imgSiActualiza.Visible = false;
            imgNoAcutaliza.Visible = false;
        }

        private void inmgAgregaEntregaLugar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // A new place of this client, as the list of places opens it.
            Session["idLugarEntrega"] = 0;
            // idCliente receives the internal key from txtCteLocal, not the customer number; it is
            // empty when no customer has been loaded or saved. Response.Redirect then ends this
            // response.
            Session["idCliente"] = txtCteLocal.Text;
            Response.Redirect("fh_cteLugarEntrega.aspx");
        }

        private void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Transfers on the server to the catalogue page; the browser keeps this page's URL.
            Server.Transfer("fhcatclientes.aspx");	
        }

        protected void cboColonias_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Copies the chosen colonia into txtColonia, which the update and insert statements
            // read even while it is hidden.
            txtColonia.Text = cboColonias.SelectedValue;	
        }
        
    }
}
