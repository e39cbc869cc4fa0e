/*
 * Handles user sign-in. InitializeCulture and Page_Load set the culture and clear session values,
 * then the access button checks alias and password against the fh_gestion database through
 * clsPersLorraVio and copies the user's profile into Session. A user with one account with a role
 * is redirected to Default.asp at once. A user with several accounts goes through two more
 * postbacks: choosing an account fills the role list, and choosing a role loads that account's
 * image, key, server and warehouse before redirecting. If the last password change is more than 30
 * days old, the change-password controls appear and imgGuardar_Click saves the new password before
 * redirecting.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using TMSWebControls;

namespace SylaLio
{
	/// <summary>
	/// Descripción breve de WebForm1.
	/// </summary>
	/// 
	// Descripcion:		Pagina para controlar inicio de sesión de usuario
	//					ambiente web
	// Fecha:			24/09/2003
	/***************************************************/
	
	public class WebForm1 : System.Web.UI.Page
	{
		/***************************************************/
		//Archivo Codigo:	WebForm1.aspx.cs
		//Descripcion:		Determina el ambiente del usuario y lo ubica en la opcion
		//					especifica para su modulo en el sistema
		//Fecha:			24/09/2003
		/***************************************************/

		protected System.Web.UI.WebControls.Panel PnlContenedor;
		protected System.Web.UI.WebControls.Panel PnlContenidoTab;
		protected System.Web.UI.WebControls.Label lblTitulo;
		protected System.Web.UI.WebControls.Label lblAviso;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.TextBox edUname;
		protected System.Web.UI.WebControls.Label lblPwd;
		protected System.Web.UI.WebControls.TextBox edPasswd;

		protected System.Web.UI.WebControls.LinkButton linkButton1;
		protected System.Web.UI.WebControls.ImageButton imgAcceso;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.DropDownList cmbCuenta;
		protected System.Web.UI.WebControls.Label lblRoll;
		protected System.Web.UI.WebControls.DropDownList cmbRoll;
		protected System.Web.UI.WebControls.Label lblNvoPwd;
		protected System.Web.UI.WebControls.TextBox txtNvoPwd;
		protected System.Web.UI.WebControls.ImageButton imgGuardar;
		protected System.Web.UI.WebControls.Label lblMensaje;
		protected System.Web.UI.WebControls.DropDownList cmbMensajes;
		protected System.Web.UI.WebControls.Panel PnlPie;
		protected System.Web.UI.WebControls.HyperLink HyperLink1;
		protected System.Web.UI.HtmlControls.HtmlHead Head1;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		/// <summary>
		/// Query helper shared by the event handlers; Servidor, DataBase and Sentencia are set
		/// before each BuscaInfo call, and callers read the result through Tables[0].
		/// </summary>
		private clsPersLorraVio oPers=new clsPersLorraVio();
		private clsMensajes oPersMens=new clsMensajes();
		private string strSQL="";
		private string strMensaje="";
		protected System.Web.UI.WebControls.Label lblFechaPwd;
		protected System.Web.UI.WebControls.Label lblsg;
		/// <summary>
		/// Server for the fh_gestion queries. Page fields are rebuilt on each request, so Page_Load
		/// assigns it again on every postback.
		/// </summary>
		private string pvServidor;
		

		/// <summary>
		/// Runs after InitializeCulture, which has already stored Session["lang"], so the read
		/// below depends on that earlier step.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
        {
			oPersMens.Pagina="inicio";
			oPersMens.Idioma = Session["lang"].ToString();
			pvServidor = System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"];
			// A "Pagina" query value marks the session with "P"; without one the mark is removed,
			// so the mark reflects only the current request.
			if(Request.QueryString["Pagina"]!=null)
			{
				pvServidor=System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"];				
				Session.Add("Pagina","P");
			}
			else
				Session.Remove("Pagina");
					
				
			// Only on the first request: loads the message texts and blanks the profile keys, so
			// values from an earlier login in the same session do not carry over.
			if(!this.IsPostBack)
			{
				// Descripciones fills cmbMensajes from mensajes.xml; each later Aviso call is
				// given a message key together with this list.
				oPersMens.Descripciones(Server.MapPath("mensajes.xml"),cmbMensajes);			
				//SESSIONES PARA PAGINA PUBLICA
				Session.Add("Per_Nombre","");
				Session.Add("sServidor","");
				Session.Add("sBase","");
				Session.Add("Acc_ClaveDocufy","");
				Session.Add("Id_Permiso","");
				Session.Add("Per_Imagen","");
				Session.Add("Id_Persona","");
				Session.Add("Entidad","");
				Session.Add("sRol","");
				Session.Add("Rol_Nombre","");
				// Session.Add replaces an existing entry, so this resets the language to es-MX; a
				// non-empty lang query value below overrides it again.
				Session.Add("lang", "es-MX");
			}

			//asignacion de cultura
			string lang = Request.QueryString["lang"];
			// Repeats the culture switch from InitializeCulture, because Page_Load runs after it.
			// An invalid culture name throws and shows err_IdiomaMal, and an empty lang value ends
			// Page_Load early.
			if (lang!=null)
			{
				if (lang!="")
				{
					Session.Add("lang", lang);
					try
					{

						Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);
						Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lang);
					}
					catch
					{
						oPers.ShowMessage(oPersMens.Aviso("err_IdiomaMal",cmbMensajes).Trim(),this);
						return;
					}
				}
				else
				{
					return;
				}
			}
		}

		/// <summary>
		/// ASP.NET calls this before the page's controls are initialized, so the culture set here
		/// already applies when ValidaUsuario later parses the password date. Example: ?lang=en-US
		/// sets UI culture and specific culture to en-US, while an unknown name throws inside the
		/// try and shows the error message. Without a lang query value, the session language is set
		/// back to es-MX on every request.
		/// </summary>
		protected override void InitializeCulture()
		{
			string lang = Request.QueryString["lang"];
			//asignacion de cultura
			if (lang!=null)
			{
				if (lang!="")
				{
					try
					{
						Session.Add("lang", lang);
						Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);
						Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lang);
					}
					catch
					{
						oPers.ShowMessage(oPersMens.Aviso("err_IdiomaMal",cmbMensajes).Trim(),this);
						return;
					}
				}
			}
			else
			{
				// se evalua el tipo de idioma para acceso al sistema
				if (Session["lang"]==null)
					Session.Add("lang","es-MX");
				else
					Session["lang"] = "es-MX";
			}
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Wires the click handlers of the two image buttons through InitializeComponent, then runs
		/// the base initialization.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.imgAcceso.Click += new System.Web.UI.ImageClickEventHandler(this.imgAcceso_Click);
			this.imgGuardar.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuardar_Click);
		}
		#endregion
		/// <summary>
		/// Returns true when the credentials match and the user has either several accounts, which
		/// are left for the user to pick, or exactly one account with at least one role. Returns
		/// false when no user row matches, or when the single-account path finds no account or no
		/// role. On success the profile values are in Session and the visibility of the
		/// change-password controls has been set.
		/// </summary>
		private bool ValidaUsuario(string AUser,string APass,string fsServer)
		{
			//envia a la BD en curso la orden de verificar existencia de usuario
			clsPersLorraVio oFunciones=new clsPersLorraVio();
			DataSet dsPer;
			dsPer = new DataSet();
			lblMensaje.Text="";
			String sql,sql1;
			string sBase,sNdUsuario;
			DateTime dtPwd;
			TimeSpan tsDias;
			DataSet ds;
			ListItem ListItem;
			
			// Matches alias and password together and excludes persons with per_estatus 2. Single
			// quotes are doubled so the typed text stays inside the SQL string literals.
			sql="select *,1 as id_permiso,pa_Almacen1,pa.Id_ClienteGrupo from fh_persona p inner join fh_personaacceso pa on pa.id_persona=p.id_persona inner join fh_acceso a on a.id_acceso=pa.id_acceso where p.Per_Alias ='";
			sql += AUser.Replace("'", "''") + "' and p.Per_Contrasena = '" + APass.Replace("'", "''") + "' and p.per_estatus!=2";


			// Shows a notice that the session's data is test data when the server in use matches
			// neither of the two configured server settings.
			if (pvServidor != System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"] && pvServidor!= System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_12"])
			{
				lblAviso.ForeColor = Color.Red ;
				lblAviso.Text = "Aviso. Todos los datos ingresados en esta sesion seran de prueba.";
			}
			//valida con la base de datos de question entre fh_gstion--fh_persona
			oFunciones.Servidor=pvServidor;
			// The credential check always goes to fh_gestion on pvServidor, whatever server the
			// user's profile names.
			oFunciones.DataBase="fh_gestion";
			oFunciones.Sentencia=sql;
			dsPer = oFunciones.BuscaInfo();
			
			// If several rows come back, only the first one is used.
			if(dsPer.Tables[0].Rows.Count  > 0)
			{
				// ASP.NET compares session keys without regard to case, so "Id_persona" here is
				// the same entry that is later read as "id_persona".
				Session["Per_Nombre"]=dsPer.Tables[0].Rows[0]["Per_Nombre"].ToString().Trim();
				Session["sServidor"]=dsPer.Tables[0].Rows[0]["Acc_Servidor"].ToString().Trim();
				Session["sBase"]=dsPer.Tables[0].Rows[0]["Acc_Base"].ToString().Trim();
				Session["Acc_ClaveDocufy"]=dsPer.Tables[0].Rows[0]["Acc_ClaveDocufy"].ToString().Trim();
				Session["Id_Permiso"]=dsPer.Tables[0].Rows[0]["Id_Permiso"].ToString().Trim();
				Session["Id_persona"]=dsPer.Tables[0].Rows[0]["Id_persona"].ToString().Trim();
				Session["ClienteGlobal"]=dsPer.Tables[0].Rows[0]["ClienteGlobal"].ToString().Trim();	

				lblFechaPwd.Text = dsPer.Tables[0].Rows[0]["per_FechaUltCambioPwd"].ToString().Trim();

				dtPwd = DateTime.Parse(lblFechaPwd.Text);
				tsDias = System.DateTime.Now.Subtract(dtPwd);

				// A null warehouse becomes an empty string, the same value
				// cmbRoll_SelectedIndexChanged sets before it looks the warehouse up again.
				if(dsPer.Tables[0].Rows[0]["pa_Almacen1"]==System.DBNull.Value)
				{
					Session["GlAlmacen"]="";
				}
				else
				{
					Session["GlAlmacen"]=dsPer.Tables[0].Rows[0]["pa_Almacen1"].ToString().Trim();
				}
				// This outer if has no braces, so the following if/else is its only statement;
				// ClienteGpo is set only for that one base name and is otherwise left unchanged.
				if (Session["sBase"].ToString().ToUpper()=="FH_BRIGHTSTAR")
					if(dsPer.Tables[0].Rows[0]["Id_ClienteGrupo"]==System.DBNull.Value)
					{
						Session["ClienteGpo"]="";
					}
					else
					{
						Session["ClienteGpo"]=dsPer.Tables[0].Rows[0]["Id_ClienteGrupo"].ToString().Trim();
					}


				// Example: a change 40 days ago gives TotalDays of about 40, which is over 30, so
				// the new-password box, its label and the save button appear. At 30 days or less
				// they stay hidden. The redirecting handlers check txtNvoPwd.Visible.
				if (tsDias.TotalDays  > 30)
				{
					txtNvoPwd.Visible = true;
					lblNvoPwd.Visible = true;
					imgGuardar.Visible = true;
				}
				else
				{
					txtNvoPwd.Visible = false;
					lblNvoPwd.Visible = false;
					imgGuardar.Visible = false;
				}
				
				// a partir de aca se crean las direcciones para verificar 
				//los accesos a bd así como los roles del usuario en curso
				if(Request.QueryString["Pagina"]!=null)
				{
					// When a "Pagina" query value is present, the profile's server is replaced by
					// the configured one before the account lookup, which reads
					// Session["sServidor"].
					Session["sServidor"]=System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"];
				}
				oFunciones.Servidor=Session["sServidor"].ToString();
				oFunciones.DataBase=Session["sBase"].ToString();
				// consultaCuentas queries through oPers and Session["sServidor"], not through
				// oFunciones.
				ds = consultaCuentas(Session["Id_persona"].ToString());
				// With several accounts, the password box becomes read-only and the access button
				// is hidden, so the account list is the next step. The blank first item means that
				// picking a real account raises the change event.
				if(ds.Tables[0].Rows.Count >1)
				{
					edPasswd.ReadOnly=true;
					imgAcceso.Visible=false;
					cmbCuenta.Items.Add("");
					cmbCuenta.Items[0].Selected = true;
					foreach(DataRow renglon in ds.Tables[0].Rows)
					{
						ListItem =new ListItem();
						ListItem = new ListItem(renglon["Acc_base"].ToString(),renglon["id_persona"].ToString());
						cmbCuenta.Items.Add(ListItem);
					}
					ListItem=null;
				}
				else
				{
					// With exactly one account, that account becomes the entity, and its first
					// role, image and key go straight into Session. With zero accounts the code
					// falls through to the err_SinCuenta message.
					if(ds.Tables[0].Rows.Count==1)
					{
						Session["id_entidad"]=ds.Tables[0].Rows[0]["id_persona"].ToString();

						Session["Entidad"]=ds.Tables[0].Rows[0]["id_persona"].ToString();
						// Lists the roles the user holds on that entity, skipping id_estatus 2;
						// the grouping folds duplicate rows, and only the first role is used.
						sql="select pr.id_roll,rol_nombre from fh_personaroll pr";
						sql += " inner join fh_roll r on r.id_roll=pr.id_roll ";
						sql += " where id_estatus!=2 and pr.id_entidad=" + Session["id_entidad"];
						sql += " and pr.id_persona=" + Session["id_persona"].ToString();
						sql += " group by pr.id_roll,rol_nombre ";
						oFunciones.Sentencia=sql;
						oFunciones.Servidor=pvServidor;
						oFunciones.DataBase="fh_gestion";
						ds = oFunciones.BuscaInfo();
						if(ds.Tables[0].Rows.Count >0)
						{
							
							Session["id_roll"]=ds.Tables[0].Rows[0]["id_roll"].ToString().Trim();
							Session["sRol"]=ds.Tables[0].Rows[0]["id_roll"].ToString().Trim();
							Session["rol_Nombre"]=ds.Tables[0].Rows[0]["rol_nombre"].ToString().Trim();
							// Only Sentencia changes here, so oFunciones still targets fh_gestion
							// on pvServidor from the role query. With no stored image,
							// sinimagen.gif is used.
							sql="select per_imagen from fh_persona where id_persona=" + Session["id_entidad"].ToString() + " and not per_imagen is null";
							oFunciones.Sentencia=sql;
							ds = oFunciones.BuscaInfo();
							if(ds.Tables[0].Rows.Count > 0)
							{
						
								Session["Per_Imagen"]=ds.Tables[0].Rows[0][0].ToString();
							}
							else
							{
							
								Session["Per_Imagen"]="sinimagen.gif";
							}
							//aca se guarda la clave documufy
							sql="select Acc_ClaveDocufy from fh_persona pa ";
							// Reads the key from the entity's access entry whose id_Padre is null.
							// If no row comes back, the value taken from the login row stays.
							sql += " inner join fh_acceso a on a.id_acceso=pa.id_acceso ";
							sql += " where id_Padre is null and id_persona=" + Session["id_entidad"].ToString();
							oFunciones.Sentencia=sql;
							ds = oFunciones.BuscaInfo();
							if(ds.Tables[0].Rows.Count >0)
							{
								Session["Acc_ClaveDocufy"]=ds.Tables[0].Rows[0][0].ToString();
							}
						}
						else
						{
							//sin rol
								oFunciones.ShowMessage(oPersMens.Aviso("err_SinRoll",cmbMensajes).Trim(),this);
							// Returning false also makes imgAcceso_Click show its invalid-user
							// message.
							return false;
						}
					}
					else
					{
						//sin cuenta
						
						oFunciones.ShowMessage(oPersMens.Aviso("err_SinCuenta",cmbMensajes).Trim(),this);
						return false;
					}
				}

			}
			else
			{
				return false;//se encontro problema de acceso al usuario
			}
			return true; 
		}
		protected void button1_Click(object sender, System.EventArgs e)
		{
		}
		private void edPasswd_TextChanged(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Last login step for users with several accounts. It stores the chosen role, then the
		/// base name and entity from cmbCuenta, and then loads the image, key, server, warehouse
		/// and client group for that account. It redirects only when no password change is pending.
		/// </summary>
		protected void cmbRoll_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			//se asigna la sesion con el rol seleccionado
			if(Session["rol_Nombre"]==null)
				Session.Add("rol_Nombre","");
			// When sRol was absent, only the role id is stored; rol_Nombre keeps the empty value
			// added just above.
			if(Session["sRol"]==null)
			{
				Session.Add("sRol",cmbRoll.SelectedValue);
			}
			else
			{
				Session["sRol"]=cmbRoll.SelectedValue;
				Session["rol_Nombre"]=cmbRoll.SelectedItem.Text.Trim();
			}
			//las siguientes sentencias son por si e aversiona al entrar a cartas de instrucción
			Session["sBase"]=cmbCuenta.SelectedItem.Text.Trim();
			// The session entity is set before the numeric check, so it changes even when the
			// handler returns early.
			Session["Entidad"]=cmbCuenta.SelectedValue;
			long idCuenta;
			// The account id goes into the SQL only after it parses as a whole number in the
			// invariant culture. A blank or non-numeric value ends the handler. Example: "105"
			// parses to 105 and is written back as "105".
			if(!long.TryParse(cmbCuenta.SelectedValue, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out idCuenta))
				return;
			string sCuenta=idCuenta.ToString(System.Globalization.CultureInfo.InvariantCulture);
			string sql="select Per_Imagen from fh_persona where id_persona=" + sCuenta + " and not per_imagen is null";
			oPers.Sentencia=sql;
			oPers.Servidor=pvServidor;
			oPers.DataBase="fh_gestion";
			DataSet ds = oPers.BuscaInfo();
			if(ds.Tables[0].Rows.Count > 0)
			{
						
				Session["per_imagen"]=ds.Tables[0].Rows[0]["per_imagen"].ToString();
			}
			//obtiene la clave del usuario para envio a documentos y movimientos de la bodega
			sql="select Acc_ClaveDocufy,acc_servidor from fh_persona pa ";
			// Also replaces the session server with the account's acc_servidor, which later
			// lookups read from Session["sServidor"].
			sql += " inner join fh_acceso a on a.id_acceso=pa.id_acceso ";
			sql += " where id_Padre is null and id_persona=" + sCuenta;
			oPers.Sentencia=sql;
			ds = oPers.BuscaInfo();
			if(ds.Tables[0].Rows.Count >0)
			{
				Session["Acc_ClaveDocufy"]=ds.Tables[0].Rows[0][0].ToString();
				Session["sServidor"]=ds.Tables[0].Rows[0]["acc_servidor"].ToString().Trim();
			}
			Session["GlAlmacen"]="";
			// Finds the user's access rows whose access entry belongs to the chosen account,
			// matching acc_base to the account's razon social with surrounding spaces trimmed. The
			// warehouse comes from the first row.
			sql="select pa_almacen1,id_clientegrupo from fh_gestion..fh_personaacceso where id_acceso in (";
			sql += "select a.Id_Acceso  from fh_gestion..fh_persona p ";
			sql += " inner join fh_gestion..fh_personaacceso pa on p.id_persona=pa.id_persona";
			sql += " inner join fh_gestion..fh_acceso a on rtrim(ltrim(a.acc_base))=rtrim(ltrim(p.per_razonsocial))";
			sql += " where p.id_persona=" + sCuenta;
			sql += ") and id_persona=" +  Session["id_persona"].ToString();
			oPers.Sentencia=sql;
			ds = oPers.BuscaInfo();
			if(ds.Tables[0].Rows.Count > 0)
			{
				Session["GlAlmacen"]=ds.Tables[0].Rows[0][0].ToString().Trim();
				if (Session["sBase"].ToString().ToUpper()=="FH_BRIGHTSTAR")
				{
					Session["ClienteGpo"]=ds.Tables[0].Rows[0]["id_clientegrupo"].ToString().Trim();
				}
			}
			else
			{
				if (Session["sBase"].ToString().ToUpper()=="FH_BRIGHTSTAR")
				{
					// When there is no access row, that base's client group becomes the
					// two-character text of two single quotes, not an empty string.
					Session["ClienteGpo"]="''";
				}
			}
			
			// A visible new-password box means the password is more than 30 days old; no redirect
			// happens then, and the user has to save a new password with imgGuardar.
			if(!txtNvoPwd.Visible)
			{
				// The same redirect appears in imgAcceso_Click and imgGuardar_Click: name, image
				// and role go into the query string, and "&Pagina=p" is added when the server is
				// not the first configured one.
				if(pvServidor==System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"])
				{
					Response.Redirect("Default.asp?Usuario="+Session["Per_Nombre"].ToString().Trim()+"&Logo="+Session["Per_Imagen"].ToString().Trim()+"&perm="+Session["sRol"].ToString());
				}
				else
				{
					Response.Redirect("Default.asp?Usuario="+Session["Per_Nombre"].ToString().Trim()+"&Logo="+Session["Per_Imagen"].ToString().Trim()+"&perm="+Session["sRol"].ToString()+"&Pagina=p");
				}
			}
		}
		/// <summary>
		/// Lists the accounts linked to a person: distinct entities reached through id_entidad1
		/// that have a razon social and no per_nombre, skipping access rows with status 2, sorted
		/// by razon social. Callers put Acc_base into cmbCuenta as the text and id_persona as the
		/// value. It reads Session["sServidor"], so that key must be set before the call.
		/// </summary>
		private DataSet consultaCuentas(string sPersona)
		{

			//instrucciones de busqueda hacia un servidor externo
			string sql="select distinct(pp.id_Persona)as id_persona, per_Razonsocial as Acc_base from fh_gestion..fh_personaacceso p";
			sql += " inner join fh_gestion..fh_acceso A on p.id_Acceso=a.id_Acceso";
			sql += " inner join fh_gestion..fh_persona pp on p.id_entidad1=pp.id_persona";
			sql += " where p.Id_Estatus <> 2 And p.id_persona=" + sPersona + " and per_Razonsocial is  not null and per_nombre is null";
			sql += " Order by per_Razonsocial";
			//fin instrucciones de busqueda hacia un servidor externo
			oPers.Sentencia=sql;
			oPers.Servidor=Session["sServidor"].ToString();
			oPers.DataBase="Fh_Gestion";
			oPers.Sentencia=sql;
			DataSet ds = oPers.BuscaInfo();
			return ds;
		}
		/// <summary>
		/// Clears and refills cmbRoll with the roles of the chosen account and stores that account
		/// in Session["Entidad"]. The blank first item means that picking any role raises
		/// cmbRoll_SelectedIndexChanged.
		/// </summary>
		protected void cmbCuenta_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			string sql="";

				cmbRoll.Items.Clear();
				long idCuenta;
				// A non-numeric value, such as the blank first item, returns here with the role
				// list left empty.
				if(!long.TryParse(cmbCuenta.SelectedValue, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out idCuenta))
					return;
				sql="select pr.id_roll,rol_nombre from fh_personaroll pr";
				sql += " inner join fh_roll r on r.id_roll=pr.id_roll ";
				sql += " where id_estatus!=2 and pr.id_entidad=" + idCuenta.ToString(System.Globalization.CultureInfo.InvariantCulture);
				// For one fixed person id the person filter is left out, so every role on the
				// entity is listed.
				if (Session["id_persona"].ToString()!="27")
				{
					sql += " and pr.id_persona=" + Session["id_persona"].ToString();
				}
				sql += " group by pr.id_roll,rol_nombre ";
				Session["Entidad"]=cmbCuenta.SelectedValue.ToString().Trim();
				oPers.Servidor=Session["sServidor"].ToString();
				oPers.DataBase="FH_Gestion";
				oPers.Sentencia=sql;
				DataSet ds = oPers.BuscaInfo();
				if(ds.Tables[0].Rows.Count >0)
				{
					cmbRoll.Items.Add("");
					cmbRoll.SelectedIndex=0;
					ListItem ListItem;
					//Determina el roll que se asignará al usuario
					
					foreach(DataRow renglon in ds.Tables[0].Rows)
					{
						ListItem = new ListItem(renglon["Rol_Nombre"].ToString(),renglon["id_roll"].ToString() );
						cmbRoll.Items.Add(ListItem);
					}
				}
		}

		/// <summary>
		/// Login button: requires both fields, runs ValidaUsuario, and then redirects, waits for an
		/// account choice, or locks the form for a password change.
		/// </summary>
		private void imgAcceso_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			//logon
			string sUsuario,sLogo;
			string srol="";
			
			if(edUname.Text=="")
			{
				oPers.ShowMessage(oPersMens.Aviso("err_SinCapturaUsuario",cmbMensajes).Trim(),this);
				return;
			}
			else
			{
				if(edPasswd.Text=="")
				{
					oPers.ShowMessage(oPersMens.Aviso("err_SinCapturaPwd",cmbMensajes).Trim(),this);
					return;
				}
			}
			lblMensaje.Visible=true;
			if(ValidaUsuario(edUname.Text, edPasswd.Text,pvServidor))
			{
				// The typed password is kept in Session["sg"] because imgGuardar_Click matches the
				// old password in the WHERE clause of its update.
				Session["sg"]=edPasswd.Text;
				sUsuario=Session["Per_Nombre"].ToString();
				sLogo=Session["Per_Imagen"].ToString();
				if(Session["sRol"]==null)
				{
					Session.Add("sRol",srol);
				}

				// When ValidaUsuario has filled cmbCuenta, nothing more happens here; login
				// continues through the account and role lists.
				if(cmbCuenta.Items.Count > 1)
				{
				}
				else
				{
					if(Session["id_persona"].ToString()!="27")
					{
						
						//se redirecciona a página default
						if(txtNvoPwd.Visible)
						{
							// A password change is pending, so the access button and both lists
							// are disabled and only the save button leads on.
							imgAcceso.Visible=false;
							cmbCuenta.Enabled=false;
							cmbRoll.Enabled=false;
						}
						else
						{
							if(pvServidor==System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"])
							{
								Response.Redirect("Default.asp?Usuario="+Session["Per_Nombre"].ToString().Trim()+"&Logo="+Session["Per_Imagen"].ToString().Trim()+"&perm="+Session["sRol"].ToString());
							}
							else
							{
								Response.Redirect("Default.asp?Usuario="+Session["Per_Nombre"].ToString().Trim()+"&Logo="+Session["Per_Imagen"].ToString().Trim()+"&perm="+Session["sRol"].ToString()+"&Pagina=p");

							}

						}
					}
					else
					{
						// For the fixed person id, the accounts from consultaCuentas replace the
						// list's items, with no blank first item.
						DataSet ds = consultaCuentas(Session["id_persona"].ToString());
						ListItem ListItem;
						if(ds.Tables[0].Rows.Count > 0)
						{
							cmbCuenta.Items.Clear();
							foreach(DataRow renglon in ds.Tables[0].Rows)
							{
								ListItem = new ListItem(renglon["Acc_base"].ToString(),renglon["id_persona"].ToString() );
								cmbCuenta.Items.Add(ListItem);
							}
						}
					}

				}
			}
			else
			{
				//Usuario no valido
				oPers.ShowMessage(oPersMens.Aviso("err_UsuarioNoValido",cmbMensajes).Trim(),this);
			}
		}
		/// <summary>
		/// Saves a new password only when the trimmed box is not empty. The update matches the
		/// alias and the password kept in Session["sg"], and sets per_FechaUltCambioPwd to the
		/// server's current time, so the 30-day count starts again. It runs through BuscaInfo and
		/// is followed by the usual redirect.
		/// </summary>
		private void imgGuardar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			//guarda la nueva contraseña
			if(txtNvoPwd.Text.Trim().Length >0)
			{
				//sentencia de modificación de password por vencimiento en su vigencia
				oPers.Sentencia="update fh_persona set per_Contrasena='" + txtNvoPwd.Text.Replace("'", "''") + "', per_FechaUltCambioPwd=getdate() where per_alias='" + edUname.Text.Trim().Replace("'", "''") + "' and per_contrasena='" + Convert.ToString(Session["sg"]).Replace("'", "''") + "'";
				oPers.Servidor=pvServidor;
				oPers.DataBase="fh_gestion";
				oPers.BuscaInfo();
				
				if(pvServidor==System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"])
				{
					Response.Redirect("Default.asp?Usuario="+Session["Per_Nombre"].ToString().Trim()+"&Logo="+Session["Per_Imagen"].ToString().Trim()+"&perm="+Session["sRol"].ToString());
				}
				else
				{
					Response.Redirect("Default.asp?Usuario="+Session["Per_Nombre"].ToString().Trim()+"&Logo="+Session["Per_Imagen"].ToString().Trim()+"&perm="+Session["sRol"].ToString()+"&Pagina=p");
				}
			}
		}
	}
}
