/*
 * Login page that checks a user's alias and password against a person table and stores that
 * person's profile fields in Session. It then sends the user on to Default.asp with name, logo and
 * role in the query string, or first asks them to pick a role or set a new password. Page_Load
 * chooses the database server from app settings into pvServidor, which every later handler reads,
 * and seeds empty Session keys on the first request. imgAcceso_Click calls ValidaUsuario, which
 * runs the login query and fills Session and the role dropdown through consultaRoll. The role
 * dropdown and the save-password button finish the redirect.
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
using System.Xml.Linq;
using System.Data.SqlClient;
using System.Drawing ;
using System.Threading;
using System.Globalization ;

namespace SylaLio
{
    public partial class InicioSesion : System.Web.UI.Page
    {
        /// <summary>
        /// Shared data helper: consultaRoll and imgGuardar_Click set its Sentencia, Servidor and
        /// DataBase before calling BuscaInfo. Those properties carry over between calls in the same
        /// request. It also shows the page's pop-up messages.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        /// <summary>
        /// Descripciones loads mensajes.xml into cmbMensajes on the first request. Aviso then looks
        /// up message keys in that dropdown, so on postbacks the texts come from its view state.
        /// </summary>
        clsMensajes oPersMens = new clsMensajes();

        /// <summary>
        /// Set on every request in Page_Load. Handlers compare it with the default server setting
        /// to decide whether the redirect URL gets &amp;Pagina=p.
        /// </summary>
        String pvServidor = "" ;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Session["lang"] is read before the first-load seeding below. InitializeCulture runs
            // earlier in the page cycle and sets it whenever lang is absent or nonempty.
            oPersMens.Pagina = "inicio";
            oPersMens.Idioma = Session["lang"].ToString();

            // Only the presence of Pagina matters, not its value. Any value switches to the
            // alternate server and sets the session marker; without it the marker is removed on
            // every request.
            pvServidor = System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"];
            if (Request.QueryString["Pagina"] != null)
            {
                pvServidor = System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_232"];
                Session.Add("Pagina","P");
            }
            else Session.Remove("Pagina");

            // The profile keys are reset only on the first request, not on postbacks, so values
            // written by ValidaUsuario survive the login click. lang is set to es-MX here, and the
            // query-string block below replaces it when lang is given.
            if (!Page.IsPostBack)
            {
                oPersMens.Descripciones(Server.MapPath("mensajes.xml"), cmbMensajes);

                Session.Add("Per_Nombre", "");
                Session.Add("sServidor", "");
                Session.Add("sBase", "");
                Session.Add("Acc_ClaveDocufy","");//1  Sistema de Docufy
                Session.Add("Id_Permiso", "");
                Session.Add("Per_Imagen", "");
                Session.Add("Id_Persona", "");
                Session.Add("Entidad", "");
                Session.Add("sRol", "");
                Session.Add("Rol_Nombre", "");
                Session.Add("lang", "es-MX");
            }

            // An empty lang is ignored. An unknown culture name makes the constructors throw,
            // which shows err_IdiomaMal and ends the load early, with Session["lang"] already
            // holding that name.
            String idioma = Request.QueryString["lang"];
            if (idioma != null)
            {
                if (idioma != "")
                {
                    Session.Add("lang", idioma);
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(idioma);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(idioma);
                    }
                    catch (System.Exception ex)
                    {
                        oPers.ShowMessage(oPersMens.Aviso("err_IdiomaMal", cmbMensajes).Trim(), this);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Attached in InitializeComponent. An empty alias or password stops with a message before
        /// any database call. When ValidaUsuario found several roles, the dropdown holds more than
        /// one item, so nothing happens here and cmbRoll_SelectedIndexChanged does the redirect.
        /// </summary>
        private void imgAcceso_Click(object sender, ImageClickEventArgs e)
        {
            String Usr;
            String Img;
            String lsVacio = "";

            if (edUname.Text == "")
            {
                oPers.ShowMessage(oPersMens.Aviso("err_SinCapturaUsuario", cmbMensajes).Trim(), this);
                return;
            }
            if (edPasswd.Text == "")
            {
                oPers.ShowMessage(oPersMens.Aviso("err_SinCapturaPwd", cmbMensajes).Trim(), this);
                return;
            }

            lblMensaje.Visible = true;
            if (ValidaUsuario(edUname.Text, edPasswd.Text, pvServidor))
            {
                Usr = Session["Per_Nombre"].ToString();
                Img = Session["Per_Imagen"].ToString();

//Agregar Data usuario
                if (Session["sRol"] == null) { Session.Add("sRol", lsVacio); }
                if (cmbRoll.Items.Count <= 1)
                {
                    // Person id 27 is never redirected from here. The dropdown is refilled from
                    // consultaRoll, which for this id lists every active role with no blank first
                    // entry.
                    if (Session["id_persona"].ToString() != "27")
                    {
                        // txtNvoPwd is visible when the password is older than 30 days. The login
                        // button and role list are then disabled, so the only way on is
                        // imgGuardar_Click.
                        if (txtNvoPwd.Visible == true)
                        {
							imgAcceso.Visible = false;
	                        cmbRoll.Enabled = false;
                        }
                        else {
							// Only the default server leaves out &Pagina=p. Name and image are
							// trimmed and appended to the URL as they are.
							if (pvServidor == System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"])
							{
								Response.Redirect("Default.asp?Usuario=" + Session["Per_Nombre"].ToString().Trim() +
															"&Logo=" + Session["Per_Imagen"].ToString().Trim() +
															"&perm=" + Session["sRol"].ToString());
							}
							else
							{
								Response.Redirect("Default.asp?Usuario=" + Session["Per_Nombre"].ToString().Trim() +
															"&Logo=" + Session["Per_Imagen"].ToString().Trim() +
															"&perm=" + Session["sRol"].ToString()+"&Pagina=p");
							}
                        }
                    }
                    else
                    {
                        DataSet ds = consultaRoll(Session["id_persona"].ToString());
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            cmbRoll.Items.Clear();
                            foreach (DataRow dr in ds.Tables[0].Rows)
                            {
                                ListItem myItem = new ListItem(dr["Rol_Nombre"].ToString(), dr["id_roll"].ToString());
                                cmbRoll.Items.Add(myItem);
                            }
                        }
                    }
                }
            }
            else
            {
                oPers.ShowMessage(oPersMens.Aviso("err_UsuarioNoValido", cmbMensajes).Trim(), this);
            }
        }

        /// <summary>
        /// Returns true when a person whose per_estatus is not 2 matches the alias and password and
        /// has at least one active role. Along the way it fills Session, shows the password-change
        /// controls and the test-data warning, and fills the role list. It returns false when
        /// nothing matches or no role exists.
        /// </summary>
        private bool ValidaUsuario(string AUser, string APass, string fsServer)
        {
            clsPersLorraVio oPersWeb = new clsPersLorraVio();
            String lsSQLPie, lsSQLCode;

            DateTime ldFecha1, ldFecha2;
            TimeSpan liDias;
            ListItem myItem;

            lblMensaje.Text = "";

            // Credentials come from app settings; the catalog is always FH_GESTION on the given
            // server.
            lsSQLCode = "user id=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + ";data source="+fsServer+";persist security info=True;initial catalog=FH_GESTION;password=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

            lsSQLPie = "select *,1 as id_permiso,pa_Almacen1 from fh_persona p inner join fh_personaacceso pa with(nolock) on pa.id_persona=p.id_persona inner join fh_acceso a with(nolock) on a.id_acceso=pa.id_acceso where p.Per_Alias = @Alias and p.Per_Contrasena = @Contrasena and p.per_estatus!=2";

            SqlConnection sq_Con = new SqlConnection(lsSQLCode);
            SqlCommand filcom = new SqlCommand(string.Format(lsSQLPie), sq_Con);
            filcom.Parameters.AddWithValue("@Alias", AUser);
            filcom.Parameters.AddWithValue("@Contrasena", APass);

            // The warning appears whenever the connection's data source differs from the default
            // server setting, for example after Pagina selected the alternate server.
            if (sq_Con.DataSource.Trim() != System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"])
            {
                lblAviso.ForeColor = Color.Red;
                lblAviso.Text = "Aviso. Todos los datos ingresados en esta sesion seran de prueba.";
            }
            sq_Con.Open();
            SqlDataReader Rs_Datos = filcom.ExecuteReader();
            // Only the first matching row is read. If the person has several access rows, the
            // others are ignored.
            Rs_Datos.Read();
            
            if (Rs_Datos.HasRows)
            {
                Session["Per_Nombre"] = Rs_Datos["Per_Nombre"].ToString().Trim();
                Session["sServidor"] = Rs_Datos["Acc_Servidor"].ToString().Trim();
                Session["sBase"] = Rs_Datos["Acc_Base"].ToString().Trim();
                Session["Acc_ClaveDocufy"] = Rs_Datos["Acc_ClaveDocufy"].ToString().Trim();
                Session["Id_Permiso"] = Rs_Datos["Id_Permiso"].ToString().Trim();
                Session["Id_persona"] = Rs_Datos["Id_persona"].ToString().Trim();
                Session["Entidad"] = Rs_Datos["id_entidad1"].ToString().Trim();
                lblFechaPwd.Text = Rs_Datos["per_FechaUltCambioPwd"].ToString().Trim();
                // Parsed under the thread culture set from lang. Example: a change 45 days ago
                // gives TotalDays of 45, over 30, so the three password controls below are shown.
                ldFecha1 = DateTime.Parse(lblFechaPwd.Text);
                liDias = DateTime.Now.Subtract(ldFecha1);
                if (Rs_Datos["pa_Almacen1"] == System.DBNull.Value)
                {
                    Session["GlAlmacen"] = "";
                }
                else
                {
                    Session["GlAlmacen"] = Rs_Datos["pa_Almacen1"].ToString().Trim();
                }
                txtNvoPwd.Visible = liDias.TotalDays > 30;
                lblNvoPwd.Visible = liDias.TotalDays > 30;
                imgGuardar.Visible = liDias.TotalDays > 30;

                // With Pagina present, the server from the access row is replaced by the alternate
                // server, which consultaRoll then reads from Session.
                if (Request.QueryString["Pagina"] != null) { Session["sServidor"] = System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_232"]; }

                oPersWeb.Servidor = Session["sServidor"].ToString();
                oPersWeb.DataBase = Session["sBase"].ToString();

				// The reader's connection is closed before consultaRoll, which queries through
				// oPers.
				sq_Con.Close();

                DataSet Ds_Roll = consultaRoll(Session["id_persona"].ToString());

                // With several roles, the password box is locked and the login button hidden. A
                // blank, selected first entry is added, so picking any real role raises
                // SelectedIndexChanged.
                if (Ds_Roll.Tables[0].Rows.Count > 1)
                {
                    edPasswd.ReadOnly = true;
                    imgAcceso.Visible = false;
                    
                    cmbRoll.Items.Add("");
                    cmbRoll.Items[0].Selected = true;
                    foreach (DataRow dr in Ds_Roll.Tables[0].Rows)
                    {
                        myItem = new ListItem();
                        myItem = new ListItem(dr["Rol_Nombre"].ToString(), dr["id_roll"].ToString());
                        cmbRoll.Items.Add(myItem);
                    }
                    myItem = null;
                }
                else
                {
                    // With exactly one role, its id and name go straight into Session, and the
                    // user's image is looked up on pvServidor. If no image row is found,
                    // sinimagen.gif is used.
                    if (Ds_Roll.Tables[0].Rows.Count == 1)
                    {
                        Session["id_roll"] = Ds_Roll.Tables[0].Rows[0]["id_roll"].ToString().Trim();

                        Session["sRol"] = Ds_Roll.Tables[0].Rows[0]["id_roll"].ToString().Trim();
                        Session["rol_Nombre"] = Ds_Roll.Tables[0].Rows[0]["rol_nombre"].ToString().Trim();

                        lsSQLPie = "select per_imagen from fh_persona where id_persona=" + Session["id_persona"].ToString() + " and not per_imagen is null";
                        oPersWeb.Servidor = pvServidor;
                        oPersWeb.DataBase = "fh_gestion";
                        oPersWeb.Sentencia = lsSQLPie;
                        Ds_Roll = (oPersWeb.BuscaInfo());
                        if (Ds_Roll.Tables[0].Rows.Count > 0)
                        {
                            Session["Per_Imagen"] = Ds_Roll.Tables[0].Rows[0][0].ToString();
                        }
                        else
                        {
                            Session["Per_Imagen"] = "sinimagen.gif";
                        }
                    }
                    else
                    {
                        // With no active role, the profile fields written above stay in Session.
                        // The caller, seeing false, also shows its invalid-user message.
                        oPersWeb.ShowMessage(oPersMens.Aviso("err_SinRoll", cmbMensajes).Trim(), this);
                        return false; 
                    }
                }
                return true;
            }
            else
            {
                sq_Con.Close();
                return false;
            }
        }

        /// <summary>
        /// Lists distinct (id_roll, rol_nombre) pairs whose id_estatus is not 2. The person filter
        /// is taken from Session["id_persona"]. Session keys are case-insensitive, so SsERVIDOR
        /// reads the value stored as sServidor.
        /// </summary>
        private DataSet consultaRoll(String sPersona)
        {
            String Sentencia = "select pr.id_roll,rol_nombre from fh_personaroll pr with(nolock)";
            Sentencia = Sentencia + " inner join fh_roll r  with(nolock) on r.id_roll=pr.id_roll ";
            Sentencia = Sentencia + " where id_estatus!=2";
            // For id 27 no person condition is added, so every active role in the table is listed.
            if (Session["id_persona"].ToString() != "27")
            {
                Sentencia = Sentencia + " and pr.id_persona=" + Session["id_persona"].ToString();
            }
            // Grouping collapses duplicate person-role rows into one entry per role.
            Sentencia = Sentencia + " group by pr.id_roll,rol_nombre ";

            oPers.Sentencia = Sentencia;
            oPers.Servidor = Session["SsERVIDOR"].ToString();
            oPers.DataBase = "FH_Gestion";
            DataSet Ds_Roll = oPers.BuscaInfo();
            return Ds_Roll;
        }

        /// <summary>
        /// Stores the chosen role, and picking the blank first item stores an empty role. It
        /// redirects only when the password-change box is hidden; otherwise the role waits in
        /// Session for imgGuardar_Click.
        /// </summary>
        protected void cmbRoll_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Session["rol_Nombre"] == null) Session.Add("rol_Nombre", "");

            // When sRol is missing, only it is added, and rol_Nombre keeps the empty value from
            // the line above.
            if (Session["sRol"] == null) {
                Session.Add("sRol", cmbRoll.SelectedValue); 
            } else {
                Session["sRol"] =  cmbRoll.SelectedValue;
                Session["rol_Nombre"] =  cmbRoll.SelectedItem.Text.Trim();
            }
            
            if (txtNvoPwd.Visible == false)
            {
                if (pvServidor == System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"])
                {
                    Response.Redirect("Default.asp?Usuario=" + Session["Per_Nombre"].ToString().Trim() +
                                                "&Logo=" + Session["Per_Imagen"].ToString().Trim() +
                                                "&perm=" + Session["sRol"].ToString());
                }
                else
                {
				    Response.Redirect("Default.asp?Usuario=" + Session["Per_Nombre"].ToString().Trim() +
													"&Logo=" + Session["Per_Imagen"].ToString().Trim() +
													"&perm=" + Session["sRol"].ToString()+"&Pagina=p");
                }
            }
        } 

        /// <summary>
        /// Attached in InitializeComponent. Saves the new password for this alias and person id and
        /// stamps the change date with the server time, so the next login falls within the 30-day
        /// limit. A blank box does nothing, and after saving it redirects the same way as the login
        /// path.
        /// </summary>
        private void imgGuardar_Click(object sender, ImageClickEventArgs e)
        {
            if (txtNvoPwd.Text.Trim().Length > 0)
            {
                // Single quotes are doubled so each value stays inside its SQL string literal;
                // BuscaInfo runs the update.
                oPers.Sentencia = "update fh_persona set per_Contrasena='" + txtNvoPwd.Text.Replace("'", "''") + "', per_FechaUltCambioPwd=getdate() where per_alias='" + edUname.Text.Trim().Replace("'", "''") + "' and id_persona='" + Session["Id_persona"].ToString().Replace("'", "''") + "'";
                oPers.Servidor = pvServidor;
                oPers.DataBase = "fh_gestion";
                oPers.BuscaInfo();

                if (pvServidor == System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"])
                {
                    Response.Redirect("Default.asp?Usuario=" + Session["Per_Nombre"].ToString().Trim() +
                                                "&Logo=" + Session["Per_Imagen"].ToString().Trim() +
                                                "&perm=" + Session["sRol"].ToString());
                }
                else
                {
				    Response.Redirect("Default.asp?Usuario=" + Session["Per_Nombre"].ToString().Trim() +
														"&Logo=" + Session["Per_Imagen"].ToString().Trim() +
														"&perm=" + Session["sRol"].ToString()+"&Pagina=p");
                }
            }
        }
        /// <summary>
        /// Runs before Page_Load. Without lang, Session["lang"] is reset to es-MX on every request,
        /// so a chosen language lasts only while the parameter keeps being passed. For a bad name
        /// the session already holds the value, because Add comes before the constructors.
        /// </summary>
        protected override void InitializeCulture()
        {
            //Start by getting the posted language selection.
            String lang = Request.QueryString["lang"];
            //If there is no posted selection, default to es-MX.
            if (lang != null)
            {
                if (lang != "")
                {
                    try
                    {
                        Session.Add("lang", lang);
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(lang);
                    }
                    catch
                    {
                        oPers.ShowMessage(oPersMens.Aviso("err_IdiomaMal", cmbMensajes).Trim(), this);
                    }
                }
            }
            else { if (Session["lang"] == null )Session.Add("lang", "es-MX"); else Session["lang"] = "es-MX"; }
        }

        /// <summary>
        /// InitializeComponent runs before base.OnInit, so the Click handlers are attached before
        /// postback events are raised.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            imgAcceso.Click += new ImageClickEventHandler(imgAcceso_Click);
            imgGuardar.Click += new ImageClickEventHandler(imgGuardar_Click);
        }
    }
}
