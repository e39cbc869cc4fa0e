/*
 * Edits the header of a service order tied to an incident. On first load it fills the status,
 * procedure, priority and responsible-person lists, and in EDIT mode it loads the stored order
 * into the form. Server, database, user, action, incident id and service status all come from
 * Session, and the thread culture is set from Session["lang"] before Page_Load runs. The save
 * button calls GuardaServicio, which opens one SQL transaction, checks the procedure's priority
 * rule, turns both delivery dates into yyyyMMdd strings plus hour:minute, and calls
 * Sp_WebOrdenServicioCabEdit. EjecutaLectura runs each of those queries with positional @p
 * parameters.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SylaLio
{	
	public class FH_OrdenServicioCabEdit : System.Web.UI.Page
	{
      string lsEstatus="-1";
		 string lsServidor;
		 string lsBase;
		 string lsIdPersona;
		 string lsAccion;
		 string  lsOrden;
         string lsEntidad;
         string ls_Id_Incidencia;
         string ls_Id_OrdenServicio;
		 /// <summary>
		 /// Shared helper: Page_Load gives it the server and database, GuardaServicio gives it the
		 /// open connection and transaction, and every user message goes through its ShowMessage.
		 /// </summary>
		 clsPersLorraVio oPers=new clsPersLorraVio();
         clsMensajes oMensajes = new clsMensajes();
         protected System.Web.UI.WebControls.DropDownList cmbProcedimiento;
         protected System.Web.UI.WebControls.TextBox Ed_Referencia;
         protected System.Web.UI.WebControls.DropDownList cmbEstatus;
         protected System.Web.UI.WebControls.TextBox Ed_IVA;
         protected System.Web.UI.WebControls.DropDownList cmbIngeniero;
         protected System.Web.UI.WebControls.TextBox Ed_Subotal;
         protected System.Web.UI.WebControls.ImageButton imgRegresa;
         protected System.Web.UI.WebControls.ImageButton imgGuarda;
         protected System.Web.UI.WebControls.Label lbTitulo;
         protected System.Web.UI.WebControls.ImageButton imageButton1;
         protected System.Web.UI.WebControls.TextBox Ed_Orden;
         protected System.Web.UI.WebControls.TextBox Ed_Consecutivo;
         protected System.Web.UI.WebControls.DropDownList cmbImgeniero;
         protected System.Web.UI.WebControls.TextBox Ed_Obs;
         protected System.Web.UI.WebControls.TextBox Ed_Total;
         protected System.Web.UI.WebControls.TextBox Ed_CargoAdicional;
         protected System.Web.UI.WebControls.TextBox Ed_Identificador;
         protected System.Web.UI.WebControls.DropDownList cmbIncidencia;
         protected System.Web.UI.WebControls.ImageButton imgGeneraServicio;
         protected System.Web.UI.WebControls.DropDownList cmbPrioridad;
         protected System.Web.UI.WebControls.DropDownList cmbLugarEntrega;
         protected System.Web.UI.WebControls.DropDownList cmbClienteTipo;
         protected System.Web.UI.WebControls.DropDownList cmbClienteCondicionesVenta;
         protected System.Web.UI.WebControls.TextBox Ed_Cliente;
         protected System.Web.UI.WebControls.DropDownList cmbCliente;
         protected System.Web.UI.WebControls.TextBox Ed_ClienteValue;
         protected System.Web.UI.WebControls.TextBox Ed_FechaAlta;
         protected System.Web.UI.WebControls.TextBox Ed_Calle;
         protected System.Web.UI.WebControls.TextBox Ed_Colonia;
         protected System.Web.UI.WebControls.TextBox Ed_Cp;
         protected System.Web.UI.WebControls.TextBox Ed_Estado;
         protected System.Web.UI.WebControls.TextBox Ed_Zona;
         protected Westwind.Web.Controls.jQueryDatePicker da_FechaEntrega;
         protected TMSWebControls.AdvTimeEdit Ed_TimeEntrega;
         protected System.Web.UI.WebControls.DropDownList cmbAlmacen;
         protected System.Web.UI.WebControls.TextBox textBox1;
         protected System.Web.UI.HtmlControls.HtmlForm frmOrdenservicioCabEdit;
         protected System.Web.UI.WebControls.Label lbServicio;
         protected System.Web.UI.WebControls.Label lbTicket;
         protected System.Web.UI.WebControls.Label lbFechaalta;
         protected System.Web.UI.WebControls.Label lbTipo;
         protected System.Web.UI.WebControls.Label lbServicioJobPedido;
         protected System.Web.UI.WebControls.Label lbEstatus;
         protected System.Web.UI.WebControls.Label lbPrioridad;
         protected System.Web.UI.WebControls.Label LbResponsable;
         protected System.Web.UI.WebControls.DropDownList cmbResponsable;
         protected System.Web.UI.WebControls.Label lbFecha;
         protected System.Web.UI.WebControls.Label LbSolicitante;
         protected System.Web.UI.WebControls.TextBox Ed_Solicitante;
         protected System.Web.UI.WebControls.Label LbDepartamento;
         protected System.Web.UI.WebControls.TextBox Ed_Deapartamento;
         protected System.Web.UI.WebControls.Label LbFechaSolicitaEntrega;
         protected Westwind.Web.Controls.jQueryDatePicker da_FechaEntragaSolicita;
         protected TMSWebControls.AdvTimeEdit Ed_TimeEntregaSolicita;
         protected System.Web.UI.WebControls.Label LbRequerimiento;
         protected System.Web.UI.WebControls.Label LbEncuesta;
         protected System.Web.UI.WebControls.Label LbTiempoServicio;
         protected System.Web.UI.WebControls.CheckBoxList CheckBoxList1;
         protected System.Web.UI.WebControls.Label LbCumplimiento;
         protected System.Web.UI.WebControls.CheckBoxList ChCumplimiento;
         protected System.Web.UI.WebControls.Label LbTrato;
         protected System.Web.UI.WebControls.CheckBoxList ChTrato;
         protected System.Web.UI.WebControls.Label LbTiempoRespuesta;
         protected System.Web.UI.WebControls.CheckBoxList ChTiemporespuesta;
         protected System.Web.UI.WebControls.Label LbConocimiento;
         protected System.Web.UI.WebControls.CheckBoxList Ch_Conocimiento;
         protected System.Web.UI.WebControls.Label LbGeneral;
         protected System.Web.UI.WebControls.CheckBoxList ChGeneral;
         protected System.Web.UI.WebControls.Label lbObsMetrica;
         protected System.Web.UI.WebControls.TextBox Ed_ObsMetrica;
         protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
         /// <summary>
         /// Holds the status id loaded by LLenaObjetos, or an empty string when that id is not
         /// among the cmbEstatus items.
         /// </summary>
         protected System.Web.UI.WebControls.Label lblStatusOriginal;
	
	
		

        private void Page_Load(object sender, System.EventArgs e)
        {
			// Each Session value here is read with a direct ToString call, so sServidor, sBase,
			// lang, Id_persona, Accion, Entidad, Id_Incidencia and EstatusServicio must already be
			// in the session or the page throws.
			oPers.Servidor=Session["sServidor"].ToString();
			oPers.DataBase=Session["sBase"].ToString();         
			oMensajes.Idioma = Session["lang"].ToString();
            oMensajes.Pagina = "FH_OrdenServicioCabEdit";
            // The message list is reloaded into CBO_Mensajes on every request, postbacks included,
            // because GuardaServicio later passes this same control to oMensajes.Aviso to look a
            // message up by key.
            oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);

			lsServidor=Session["sServidor"].ToString();
			lsBase=Session["sBase"].ToString();
			lsIdPersona=Session["Id_persona"].ToString();
			lsAccion=Session["Accion"].ToString();
			lsEntidad = Session["Entidad"].ToString().Trim();
            ls_Id_Incidencia = Session["Id_Incidencia"].ToString().Trim();
            // Because && binds tighter than ||, the EDIT check applies only to the two cancelled
            // values, so a processed status hides the save button whatever the action is.
            if (Session["EstatusServicio"].ToString().Trim() == "PROCESADA" || Session["EstatusServicio"].ToString().Trim() == "PROCESSED" || (Session["EstatusServicio"].ToString().Trim() == "CANCELADA" || Session["EstatusServicio"].ToString().Trim() == "CANCELED") && lsAccion == "EDIT")
            {
                imgGuarda.Visible = false;
            }
			// The lists are filled only on the first request; on postbacks ViewState keeps their
			// items and selections. They must be filled before LLenaObjetos, which selects items
			// in them by value.
			if (!IsPostBack)
			{
				LlenaComboEstatus();
				LlenaComboProcedimiento();
				LlenaComboOrdenprioridad();
                LlenaComboResponsable();
				if(lsAccion=="INSERT")
				{
					// An insert has no stored order yet, so "0" is stored under ID_Incidencia.
					Session.Add("ID_Incidencia","0");
				}
				if(lsAccion=="EDIT")
				{
					LLenaObjetos();
                    // In edit mode the procedure and the identifier are shown but locked.
                    cmbProcedimiento.Enabled = false;
                    Ed_Identificador.Enabled = false;
				}
			}

			// Si en la llamada viene el parametro "do", la operacion actual se trata como edicion
			if (Request.QueryString["do"] != null)
			{
				lsAccion = "EDIT";
			}

            // Does the same culture step as InitializeCulture; by the time this runs, the earlier
            // date parsing and formatting have already used the culture that InitializeCulture
            // set.
            string p_Lang = Session["lang"].ToString();
            if (p_Lang != null)
            {
                if (Session["lang"] == null)
                    Session.Add("lang", p_Lang);
                if (p_Lang != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(p_Lang);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(p_Lang);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
		}
		private void LlenaComboProcedimiento()
		{
			string lssql;
			string StrNombre="Pro_Nombre";
			// The text column depends on the language: en-US reads Pro_Nombre_En_US, anything else
			// reads Pro_Nombre. DataTextField must name the same column that the query selects.
			if(Session["Lang"].ToString().Trim()=="en-US")
			{
				StrNombre = "Pro_Nombre_En_US";
			}
			// Procedures with Id_estatus 2 are left out, and only rows with Pro_Tipo 'P' are
			// offered.
			lssql="select Id_procedimiento,"+ StrNombre +" from FH_Gestion..Fh_Procedimiento  with (nolock) Where Id_estatus <> 2  And Pro_Tipo = 'P'";
			cmbProcedimiento.DataTextField=StrNombre;
			cmbProcedimiento.DataValueField="Id_procedimiento";
			cmbProcedimiento.DataSource=clsPersLorraVio.BuscaInfoTabla(lsServidor,"FH_Gestion",lssql).DefaultView;
			// This is the page's DataBind, so it binds every control that already has a
			// DataSource, not only this list; each Llena method repeats it.
			DataBind();
		}
		private void LlenaComboEstatus()
		{
			string lssql;
			string StrNombre="Est_Nombre";
			if(Session["Lang"].ToString().Trim()=="en-US")
			{
				StrNombre ="Est_Nombre_ES_US";
			}
            
			// Only status rows with Est_tipo 1 are offered, under a language-dependent column, as
			// in LlenaComboProcedimiento.
			lssql="select Id_estatus,"+ StrNombre +" from FH_Gestion..Fh_estatus  with (nolock) Where Est_tipo = 1 ";
            // For a service that is not processed or cancelled, ids below 3 are offered. For a
            // processed or cancelled one, id 3 is also offered, so LLenaObjetos can find and
            // select the stored status.
            if(Session["EstatusServicio"].ToString().Trim() != "PROCESADA" && Session["EstatusServicio"].ToString().Trim() != "PROCESSED" && Session["EstatusServicio"].ToString().Trim() != "CANCELADA" && Session["EstatusServicio"].ToString().Trim() != "CANCELED")
            {
                lssql += "and id_estatus<3";
            }
            else
                lssql += " and id_estatus<=3";
            cmbEstatus.DataTextField = StrNombre;
			cmbEstatus.DataValueField="Id_estatus";
			cmbEstatus.DataSource=clsPersLorraVio.BuscaInfoTabla(lsServidor,"FH_Gestion",lssql).DefaultView;
			DataBind();
		}
		private void LlenaComboOrdenprioridad()
		{
			string lssql;
			lssql="select  Id_Prioridad,Pri_Nombre from Fh_Gestion..FH_Prioridad with (nolock)  order by Id_Prioridad";
			cmbPrioridad.DataTextField="Pri_Nombre";
			cmbPrioridad.DataValueField="Id_Prioridad";
			cmbPrioridad.DataSource=clsPersLorraVio.BuscaInfoTabla(lsServidor,lsBase,lssql).DefaultView;
			DataBind();
		}
        private void LlenaComboResponsable()
        {
            string lssql;
            // The shown name is the first name plus the surname, with ISNULL turning either
            // missing part into an empty string, so a person without a surname shows the first
            // name followed by a space.
            lssql = "select  Id_Persona,Isnull(RTrim(Per_Nombre),'') +' '+Isnull(Rtrim(Per_Paterno),'') Nombre  from Fh_Gestion..FH_Persona with (nolock)  order by Id_Persona";
            cmbResponsable.DataTextField = "Nombre";
            cmbResponsable.DataValueField = "Id_Persona";
            cmbResponsable.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, lssql).DefaultView;
            DataBind();
        }
		

        /// <summary>
        /// Inicializa el archivo de recursos (globalización, mensajes)
        /// </summary>
        protected override void InitializeCulture()
        {
            // ASP.NET calls this before OnInit and Page_Load, so the date parsing in LLenaObjetos
            // and GuardaServicio and ToShortDateString follow this culture. A language name that
            // CultureInfo rejects throws, and the catch shows a message instead.
            string p_Lang = Session["lang"].ToString();
            if (p_Lang != null)
            {
                if (p_Lang != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(p_Lang);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(p_Lang);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }


		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent must run before base.OnInit, so the click and Load handlers are
		/// attached before the page raises Load.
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
			this.imgRegresa.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresa_Click);
			this.imgGuarda.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuarda_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	
		private void imgGuardaCabecera_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{			
		}
	
		/// <summary>
		/// The button is hidden before saving so it can't be clicked again during the same
		/// response. GuardaServicio shows it again on a validation failure or an exception, and
		/// leaves it hidden after a commit.
		/// </summary>
		private void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			imgGuarda.Visible=false;
			GuardaServicio();			
		}
		private void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
		  // Returns to the service order list without saving anything.
		  Response.Redirect("FH_OrdenServicioCab.aspx");
        }
		//########################################################
		private void LLenaObjetos()
		{			
			System.Data.DataTable lodtTable;
			string lssql;					
			// Joins the service order in the lsBase database to its incident in FH_Gestion by the
			// incident id from the session. The aliases Fentrega and FentregaSolicita are the
			// names read below.
			lssql="Select " +
					"	s.Id_Procedimiento,Ose_Orden,Ose_Referencia, " +
					"	s.Id_Estatus,Ose_FechaCompromisoEntrega  Fentrega,  " +
					"	Ose_Observaciones,  " +
					"	Ose_Orden as Orden,  " +
					"	Inc_Identificador,   i.Id_Prioridad, Ose_fecha, s.Id_Incidencia,ID_PersonaResponsable, " +
					"	Ose_PersonaSolicita,Ose_PersonaDepartamento,Ose_FechaSolicitaEntrega FentregaSolicita,Ose_ObservacionesMetrica "+
					"From " + lsBase + "..OrdenServicio  s with (nolock)  " +
					"	Inner Join FH_Gestion..FH_Incidencia i  with (nolock) On " +
					"s.Id_Incidencia = i.Id_Incidencia  " +
					"Where " +
					"s.Id_Incidencia = " + ls_Id_Incidencia;
			
			lodtTable=clsPersLorraVio.BuscaInfoTabla(lsServidor,lsBase,lssql);
			
			// Only the first row is used; with no rows the form keeps the values the list-filling
			// methods gave it.
			if(lodtTable.Rows.Count > 0)
				{
                textBox1.Text = Session["Id_Incidencia"].ToString().Trim();					
                cmbProcedimiento.ClearSelection();
					// Each list is cleared first and the stored value is selected only if an item
					// has that value, so a missing id leaves nothing selected instead of throwing.
					if(cmbProcedimiento.Items.FindByValue(lodtTable.Rows[0]["Id_Procedimiento"].ToString().Trim())!=null)
					{
						cmbProcedimiento.Items.FindByValue(lodtTable.Rows[0]["Id_Procedimiento"].ToString().Trim()).Selected=true;
					}
					
					Ed_Identificador.Text=lodtTable.Rows[0]["Inc_Identificador"].ToString().Trim();
					cmbEstatus.ClearSelection();
                    lblStatusOriginal.Text = lodtTable.Rows[0]["Id_Estatus"].ToString().Trim();
					if(cmbEstatus.Items.FindByValue(lodtTable.Rows[0]["Id_Estatus"].ToString().Trim())!=null)
					{
						cmbEstatus.Items.FindByValue(lodtTable.Rows[0]["Id_Estatus"].ToString().Trim()).Selected=true;
                        lblStatusOriginal.Text = lodtTable.Rows[0]["Id_Estatus"].ToString().Trim();
					}
                    else
                        lblStatusOriginal.Text = "";
                    // Parses the stored commitment date with the current culture and splits it
                    // between the date picker and the time editor. An empty value makes
                    // DateTime.Parse throw, and nothing in this method catches it.
                    da_FechaEntrega.Text = DateTime.Parse(lodtTable.Rows[0]["Fentrega"].ToString().Trim()).ToShortDateString();
					Ed_TimeEntrega.Time = DateTime.Parse(lodtTable.Rows[0]["Fentrega"].ToString().Trim());
					Ed_Obs.Text=lodtTable.Rows[0]["Ose_Observaciones"].ToString().Trim();
					cmbPrioridad.ClearSelection();
					if(cmbPrioridad.Items.FindByValue(lodtTable.Rows[0]["Id_Prioridad"].ToString().Trim())!=null)
					{
						cmbPrioridad.Items.FindByValue(lodtTable.Rows[0]["Id_Prioridad"].ToString().Trim()).Selected=true;
					}
					cmbResponsable.ClearSelection();					
					if(cmbResponsable.Items.FindByValue(lodtTable.Rows[0]["ID_PersonaResponsable"].ToString().Trim())!=null)
					{
						cmbResponsable.Items.FindByValue(lodtTable.Rows[0]["ID_PersonaResponsable"].ToString().Trim()).Selected=true;
					}
					Ed_FechaAlta.Text = lodtTable.Rows[0]["Ose_fecha"].ToString().Trim();
					// Session.Add replaces any existing value under the key, so the session keeps
					// the incident id of the order just loaded.
					Session.Add("ID_Incidencia",lodtTable.Rows[0]["Id_Incidencia"].ToString().Trim());
					Ed_Solicitante.Text=lodtTable.Rows[0]["Ose_PersonaSolicita"].ToString().Trim();
					Ed_Deapartamento.Text=lodtTable.Rows[0]["Ose_PersonaDepartamento"].ToString().Trim();
                    da_FechaEntragaSolicita.Text = DateTime.Parse(lodtTable.Rows[0]["FentregaSolicita"].ToString().Trim()).ToShortDateString();
					Ed_TimeEntregaSolicita.Time = DateTime.Parse(lodtTable.Rows[0]["FentregaSolicita"].ToString().Trim());					
					Ed_ObsMetrica.Text=lodtTable.Rows[0]["Ose_ObservacionesMetrica"].ToString().Trim();

				}
		}
		
		//######################################################
		private int GuardaServicio()
		{
			
			string lssql;
			string ldtFechaCompromiso;
			string ldtFechaSolicita;
			string ldtTodasFecha;
			string lsFechaConvertida;
			string lsFechaCompromisoEntregaFormatoBd;
			string lsFechaCompromisoEntregaFormatoBdSolicita;
			string lsConection;
			System.Data.SqlClient.SqlConnection SqlCon;
			System.Data.SqlClient.SqlTransaction SqlTran;
			System.Data.SqlClient.SqlDataReader dr = null;
			int iResultado = 0;
			ldtFechaCompromiso="";
			string HH;

			//validacion de metricas
			string lsSql_TiempoMetrica;
			string lsFechaIni;
			string lsFechaFin;
			string lsTiempoServicio;
			string lsFechaValidacionCompromiso;

			string lsMetrica="0";


			// Both the user name and the password come from appSettings; the server and database
			// are the ones read from the session.
			lsConection="user id=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + ";data source="+lsServidor+" ;persist security info=True;initial catalog="+lsBase+";password=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

			SqlCon = new System.Data.SqlClient.SqlConnection(lsConection);
			SqlCon.Open();
			// Every query in this method runs on this one connection and transaction, so the
			// priority check and the save are committed or rolled back together.
			SqlTran = SqlCon.BeginTransaction();
			
			try
			{
				
				oPers.Coneccion = SqlCon;
				oPers.Transaccion =SqlTran;

			
				lsSql_TiempoMetrica="select pro_ValidaPrioridad,pro_ValidaZona,pro_FechaEntregaCalculada from fh_gestion..fh_procedimiento with (nolock) Where id_Procedimiento = @p0";
				// EjecutaLectura returns the reader already moved to its first row, so the columns
				// can be read right after HasRows.
				dr=EjecutaLectura(SqlCon, SqlTran, lsSql_TiempoMetrica, cmbProcedimiento.SelectedValue.ToString());
				if(dr.HasRows)
				{
					// When the procedure requires a priority and the priority value "0" is
					// selected, the save stops. The transaction is rolled back, the button is
					// shown again, and 0 is returned, the same value a commit returns; only the
					// catch returns 1.
					if((dr["pro_ValidaPrioridad"].ToString()=="1") & (cmbPrioridad.SelectedValue.ToString().Trim()=="0"))
					{
                        imgGuarda.Visible = true;
                        
                        oPers.ShowMessage(oMensajes.Aviso("Err_Prioridad", CBO_Mensajes), this);
                        dr.Close();
                        SqlTran.Rollback();
                        SqlCon.Close();
                        return 0;
					}

				}
				//fin de validacion

				HH = Ed_TimeEntrega.Hour.ToString().Trim() + ":" + Ed_TimeEntrega.Minute.ToString().Trim();
				// Date text from the picker plus hour:minute from the time editor. Hour and minute
				// are not padded, so hour 9 and minute 5 give "9:5".
				ldtFechaCompromiso = da_FechaEntrega.Text.ToString() + " " + HH;				
				
			
				//calculo automatico de Fecha Compromiso
				if(lsMetrica=="1")
				{

					lsSql_TiempoMetrica="select fh_gestion.dbo.TiempoMetrica (-1,@p0,@p1 ,@p2,@p3 ,@p4 ,";
						
						if(Ed_FechaAlta.Text.Trim()!="")
						{							
							lsFechaConvertida=DateTime.Parse(Ed_FechaAlta.Text.Trim()).Year.ToString() 
								+ DateTime.Parse(Ed_FechaAlta.Text.Trim()).Month.ToString().PadLeft(2,'0') 
								+ DateTime.Parse(Ed_FechaAlta.Text.Trim()).Day.ToString().PadLeft(2,'0') 
								+ " " 
								+ DateTime.Parse(Ed_FechaAlta.Text.Trim()).Hour.ToString().PadLeft(2,'0') 
								+ ":" 
								+ DateTime.Parse(Ed_FechaAlta.Text.Trim()).Minute.ToString().PadLeft(2,'0');;
							lsSql_TiempoMetrica= lsSql_TiempoMetrica + "'" + lsFechaConvertida+ "'," ;
						}
						else
						{
							lsSql_TiempoMetrica=lsSql_TiempoMetrica + "Getdate()," ;
						}

					
					lsSql_TiempoMetrica=lsSql_TiempoMetrica
						+ "-1,1,0,1 ) as TiempoDeServicioMetrica";

					dr.Close();

					dr=EjecutaLectura(SqlCon, SqlTran, lsSql_TiempoMetrica,
						lsEntidad,
						cmbProcedimiento.SelectedValue.ToString(),
						cmbPrioridad.SelectedValue.ToString(),
						cmbCliente.SelectedValue.ToString(),
						cmbLugarEntrega.SelectedValue.ToString());

					if(dr.HasRows)
						{						
							ldtFechaCompromiso=dr["TiempoDeServicioMetrica"].ToString().Trim();					

						}
					
					
				}

				// Builds yyyyMMdd. PadLeft(2) pads with spaces, so month 3 and day 7 become " 3"
				// and " 7", and the Replace below turns them into "03" and "07".
				lsFechaCompromisoEntregaFormatoBd=DateTime.Parse(ldtFechaCompromiso).Year.ToString() 
					+ DateTime.Parse(ldtFechaCompromiso).Month.ToString().PadLeft(2) 
					+ DateTime.Parse(ldtFechaCompromiso).Day.ToString().PadLeft(2);
				
				lsFechaCompromisoEntregaFormatoBd = lsFechaCompromisoEntregaFormatoBd.Replace(" ","0");
				// Hour and minute are appended without padding, for example " 9:5" for hour 9 and
				// minute 5.
				lsFechaCompromisoEntregaFormatoBd = lsFechaCompromisoEntregaFormatoBd + " " 
					+ DateTime.Parse(ldtFechaCompromiso).Hour.ToString() 
					+ ":" 
					+ DateTime.Parse(ldtFechaCompromiso).Minute.ToString();

				//Fecha Solicitada

				HH = Ed_TimeEntregaSolicita.Hour.ToString().Trim() + ":" + Ed_TimeEntregaSolicita.Minute.ToString().Trim();
				ldtFechaSolicita = da_FechaEntragaSolicita.Text.ToString() + " " + HH;

				// Same yyyyMMdd plus hour:minute format, built from the date the requester asked
				// for.
				lsFechaCompromisoEntregaFormatoBdSolicita=DateTime.Parse(ldtFechaSolicita).Year.ToString() 
					+ DateTime.Parse(ldtFechaSolicita).Month.ToString().PadLeft(2) 
					+ DateTime.Parse(ldtFechaSolicita).Day.ToString().PadLeft(2);

				lsFechaCompromisoEntregaFormatoBdSolicita = lsFechaCompromisoEntregaFormatoBdSolicita.Replace(" ","0");
				lsFechaCompromisoEntregaFormatoBdSolicita = lsFechaCompromisoEntregaFormatoBdSolicita + " " 
					+ DateTime.Parse(ldtFechaSolicita).Hour.ToString() 
					+ ":" 
					+ DateTime.Parse(ldtFechaSolicita).Minute.ToString();
				
				// The earlier reader must be closed before another command runs on this
				// connection, since a SqlConnection allows only one open reader at a time unless
				// MARS is on.
				dr.Close();
				lssql="exec Sp_WebOrdenServicioCabEdit @p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13";
				
				// Parameters bind by position: @p0 procedure, @p1 status, @p2 commitment date, @p3
				// user, @p4 identifier, @p5 notes, @p6 priority, @p7 action, @p8 incident id, @p9
				// responsible, @p10 requester, @p11 department, @p12 requested date and @p13
				// metric notes. Free-text fields are trimmed and upper-cased.
				dr=EjecutaLectura(SqlCon, SqlTran, lssql,
					cmbProcedimiento.SelectedValue.ToString(),
					cmbEstatus.SelectedValue.ToString(),
					lsFechaCompromisoEntregaFormatoBd,
					lsIdPersona,
					Ed_Identificador.Text.Trim().ToUpper(),
					Ed_Obs.Text.Trim().ToUpper(),
					cmbPrioridad.SelectedValue.ToString(),
					lsAccion,
					Session["Id_Incidencia"].ToString().Trim(),
					cmbResponsable.SelectedValue.ToString(),
					Ed_Solicitante.Text.Trim().ToUpper(),
					Ed_Deapartamento.Text.Trim().ToUpper(),
					lsFechaCompromisoEntregaFormatoBdSolicita,
					Ed_ObsMetrica.Text.Trim().ToUpper());
				dr.Close();
				
				SqlTran.Commit();
				iResultado=0;	
			
			}
			catch(Exception ex)
			{
				// Closes the reader before the rollback, since it is still tied to the
				// transaction's connection.
				if(dr!=null) dr.Close();
				if(SqlTran!=null)SqlTran.Rollback();
				iResultado=1;
				imgGuarda.Visible = true;
				// The exception text is shown to the user as it is, and the button is shown again
				// so the save can be retried.
				oPers.ShowMessage(ex.Message, this);

			}
			
			// Reached after both a commit and a caught exception.
			SqlCon.Close();
			return iResultado;

		}

		private System.Data.SqlClient.SqlDataReader EjecutaLectura(System.Data.SqlClient.SqlConnection con, System.Data.SqlClient.SqlTransaction tran, string sql, params string[] valores)
		{
			System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql, con, tran);
			for (int i = 0; i < valores.Length; i++)
			{
				cmd.Parameters.AddWithValue("@p" + i, valores[i]);
			}
			System.Data.SqlClient.SqlDataReader lector = cmd.ExecuteReader();
			lector.Read();
			return lector;
		}
		//########################################################
		protected void imgGuarda_Click1(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			
		}

		protected void DropDownList1_SelectedIndexChanged(object sender, System.EventArgs e)
		{

		}

		protected void TextBox3_TextChanged(object sender, System.EventArgs e)
		{

		}

		protected void CheckBoxList3_SelectedIndexChanged(object sender, System.EventArgs e)
		{

		}

        
	}
}
