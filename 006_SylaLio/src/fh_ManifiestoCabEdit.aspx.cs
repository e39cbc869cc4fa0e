/*
 * Edits a delivery manifest: on first load it fills the dropdowns from catalog queries, lists
 * pending distribution orders and, when Session["NoManifiesto"] is above zero, loads that
 * manifest's header and orders. The chosen orders live as items of cboSolicitud, with text
 * "incidencia|order id|razon social|orden" and the order id as value. Those items carry the
 * selection between postbacks, and myTable is rebuilt from them on each request to bind
 * grSolicitudes. OnInit builds dbConnection from session values before Page_Load runs. Saving
 * opens one transaction in which a stored procedure writes the header and GuardaDetalle syncs
 * detail rows and incidence dates, so both commit or roll back together.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;



using System.Net.Mail;
 
namespace SylaLio
{
	public class fh_ManifiestoCabEdit : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.DropDownList cmbOperador;
		protected System.Web.UI.WebControls.DropDownList cmbUnidadTransporte;
		protected System.Web.UI.WebControls.DropDownList cmbTipoEnvio;
		protected System.Web.UI.WebControls.DropDownList cmbZona;
		protected System.Web.UI.WebControls.DropDownList cmbMontacarguista;
        protected System.Web.UI.WebControls.DropDownList cmbAuxiliar;
		protected System.Web.UI.WebControls.DropDownList cmbEstatus;
		protected System.Web.UI.WebControls.DataGrid grSolicitudes;
		protected System.Web.UI.WebControls.TextBox txtAEliminar;
		protected System.Web.UI.WebControls.Label lblIDIncidencia;
		protected System.Web.UI.WebControls.Label lblIDSolicitud;
		protected System.Web.UI.WebControls.TextBox txtSolicitud_a_Borrar;
		protected System.Web.UI.WebControls.Label lblRazonSocial;
		protected System.Web.UI.WebControls.TextBox txtRazonSocial;
		protected System.Web.UI.WebControls.Label lblOrden;
		protected System.Web.UI.WebControls.DataGrid GrSolicitudesDist;
		protected System.Web.UI.WebControls.DropDownList cboSolicitud;
		protected System.Web.UI.WebControls.ImageButton imgRegresa;
		protected System.Web.UI.WebControls.ImageButton imgGuardar;
		protected System.Web.UI.WebControls.ImageButton imgAgregarSol;
		protected System.Web.UI.WebControls.ImageButton imgBorrar;
		protected System.Web.UI.WebControls.Label lbMensaje;

		protected DropDownList Dropdownlist1;


		

        /// <summary>
        /// Shared statement buffer: every query builder assigns it, and both EjecutaSQL overloads
        /// execute whatever it holds, so a statement must be assigned immediately before each call.
        /// </summary>
        string strSQL="";
        string connectionString="";
        DataSet dsTemp = null;
        /// <summary>
        /// Working copy of the selected orders, keyed on NoSolicitud. The page object is new on
        /// each request, so this table starts empty every time and is refilled from cboSolicitud.
        /// </summary>
        protected DataTable myTable = new DataTable("Solicitudes");
        int NoSolicitud=0;
	        
	
		/// <summary>
		/// Runs the catalog and list queries through Sentencia/BuscaInfo and shows messages;
		/// Servidor is set from the session before its queries.
		/// </summary>
		clsPersOrdenDistribucion oPers= new clsPersOrdenDistribucion();
		/// <summary>
		/// Gets both Servidor and DataBase in Page_Load; only CargaUnidades queries through it.
		/// </summary>
		clsPersLorraVio oBusca = new clsPersLorraVio();

       


    
 
        /// <summary>
        /// Created in OnInit and used by the transactional save path (BuscaInfo, EjecutaSQL).
        /// </summary>
        System.Data.IDbConnection dbConnection = null;


		//*********************************************************************
		protected void Page_Load(object sender, System.EventArgs e)
		{

            // Throws if the session has no sServidor or sBase entry.
            oBusca.Servidor = Session["sServidor"].ToString();
            oBusca.DataBase = Session["sBase"].ToString().Trim();

            string inner = "inner join fh_gestion..fh_personaroll pr on pr.ID_Persona=p.ID_Persona";

			lbTitulo.Text = "Asignacion de Manifiestos";
			lbMensaje.Text = "";
			// Must run on every request because myTable is a fresh field with no columns until
			// this call.
			creatmpTabla();

			
			System.Web.HttpContext oContext = System.Web.HttpContext.Current;

            if (!Page.IsPostBack)
			{
                // HttpContext.Items only lives for one request, so this flag is seen only when the
                // previous page handed control here within the same request, such as through
                // Server.Transfer; "Terminado" hides the save button.
                if (oContext.Items["Estatus"] != null)
                    imgGuardar.Visible = oContext.Items["Estatus"].ToString().Trim() != "Terminado";
                Session.Add("PaginaCab", 0);
                // The " P " alias that CargaCombo adds for cmbOperador is what lets this join
                // refer to p.ID_Persona; only persons with role 12 are listed.
                CargaCombo(cmbOperador, " fh_gestion..FH_persona", "P.id_persona,ltrim(rtrim(isnull(Per_nombre,'')))+' '+ltrim(rtrim(isnull(Per_Paterno,'')))+' '+ltrim(rtrim(isnull(per_Materno,'')))", "id_roll=12", inner);
				CargaCombo(cmbZona,"fh_gestion..FH_ZonaEntrega","id_Zona,Zon_Nombre","","");
                CargaCombo(cmbEstatus, "fh_gestion..FH_estatus", "id_Estatus,est_nombre", "est_tipo=1 and id_Estatus<=3", "");
				Cargamontacarguistas();
                CargaUnidades(cmbUnidadTransporte);
                CargaAuxiliaresMont();

				// Must run before ConsultaManifiesto, because it fills cboSolicitud with the
				// manifest's orders, which MuestraManDetalle later reads.
				MuestraSolicitudes(Session["sServidor"].ToString(),Session["sBase"].ToString(),false);

				// Convert.ToInt32 turns a missing (null) session value into 0, so the page then
				// starts a new manifest.
				if (System.Convert.ToInt32(Session["NoManifiesto"]) > 0)
				{
					lbTitulo.Text += " .-editando manifiesto No. " + System.Convert.ToInt32(Session["NoManifiesto"]);
					ConsultaManifiesto();
						
				}
				else
				{
					MuestraSolSeleccionada();
					lbTitulo.Text += " .-Nuevo manifiesto";
                    cmbEstatus.ClearSelection();
                    // Index 0 is the blank item CargaCombo inserts, so index 1 is the first real
                    // status.
                    cmbEstatus.SelectedIndex = 1;
				}
			}

			// On a postback the selected grid can come back empty while cboSolicitud still holds
			// orders; this rebuilds the grid from those items.
			if (cboSolicitud.Items.Count>0 && grSolicitudes.Items.Count==0)
				MuestraSolSeleccionada();
		}



		/// <summary>
		/// Loads the manifest header, one row per detail order, and uses only the first row to
		/// preselect each dropdown. A value missing from a list leaves that list with nothing
		/// selected.
		/// </summary>
		private void ConsultaManifiesto()
		{
			ListItem oLstItem = null;

            strSQL ="select m.id_manifiesto as  NoManifiesto, convert(char(12),ma_fecha,113) as Fecha, Unt_Nombre as Unidad,";
            strSQL +=" Zon_Nombre as Zona,Est_Nombre,fhl.dbo.NombreCte(id_incidencia) as RazonSocial,md.id_ordenDistribucion,m.id_persona,m.id_UnidadTransporte,";
			strSQL +=" m.id_Zona, ltrim(rtrim(Per_Nombre))+' '+ltrim(rtrim(Per_Paterno))+' '+ltrim(rtrim(Per_Materno)) as Operador, m.id_estatus, id_montacarguista, id_auxiliar,id_tipoenvio ";
			strSQL +=" from fhl..FH_Manifiesto m";
			strSQL +=" inner join fhl..FH_Manifiestodetalle md on md.id_manifiesto=m.id_manifiesto";
			strSQL +=" inner join fh_gestion..FH_TransporteUnidad ut on ut.id_unidadtransporte = m.id_unidadtransporte";
			strSQL +=" inner join fh_gestion..fh_estatus e on m.id_estatus=e.id_estatus";
			strSQL +=" inner join fh_gestion..FH_ZonaEntrega ze on m.id_zona=ze.id_zona";
			strSQL +=" left outer join fh_gestion..FH_persona p on m.id_persona=p.id_persona";
			// All joins to detail and order tables are inner joins, so a manifest without detail
			// rows returns nothing and no dropdown is preselected.
			strSQL +=" inner join fhl..ordenDistribucion ssd on ssd.id_ordendistribucion=md.id_ordendistribucion";

			strSQL += " where m.id_manifiesto=" + SoloNumero(Session["NoManifiesto"]);
			strSQL +=" order by md.id_ordenDistribucion";
            oPers.Servidor =  Session["sServidor"].ToString();

            oPers.Sentencia= strSQL;
			dsTemp = oPers.BuscaInfo();
			if (dsTemp.Tables[0].Rows.Count > 0)
			{
				ListItem oLstItem1 = null;
				cmbOperador.ClearSelection();
				oLstItem1=cmbOperador.Items.FindByValue(dsTemp.Tables[0].Rows[0]["id_persona"].ToString().Trim());
				if (oLstItem1 != null)  oLstItem1.Selected = true;

				ListItem oLstItem2 = null;
				cmbUnidadTransporte.ClearSelection();
				oLstItem2=cmbUnidadTransporte.Items.FindByValue(dsTemp.Tables[0].Rows[0]["id_Unidadtransporte"].ToString().Trim());
				if (oLstItem2 != null) oLstItem2.Selected = true;


				ListItem oLstItem3 = null;
				cmbZona.ClearSelection();
				oLstItem3=cmbZona.Items.FindByValue(dsTemp.Tables[0].Rows[0]["id_Zona"].ToString().Trim());
				if (oLstItem3 != null) oLstItem3.Selected = true;

				oLstItem3 = null;
				cmbEstatus.ClearSelection();
				oLstItem3=cmbEstatus.Items.FindByValue(dsTemp.Tables[0].Rows[0]["id_estatus"].ToString().Trim());
				if (oLstItem3 != null) oLstItem3.Selected = true;


				oLstItem3 = null;
				cmbTipoEnvio.ClearSelection();
				oLstItem3=cmbTipoEnvio.Items.FindByValue(dsTemp.Tables[0].Rows[0]["id_tipoenvio"].ToString().Trim());
				if (oLstItem3 != null) oLstItem3.Selected = true;

                oLstItem3 = null;
                cmbMontacarguista.ClearSelection();
                oLstItem3 = cmbMontacarguista.Items.FindByValue(dsTemp.Tables[0].Rows[0]["id_montacarguista"].ToString().Trim());
                if (oLstItem3 != null) oLstItem3.Selected = true;

                oLstItem3 = null;
                cmbAuxiliar.ClearSelection();
                oLstItem3 = cmbAuxiliar.Items.FindByValue(dsTemp.Tables[0].Rows[0]["id_auxiliar"].ToString().Trim());
                if (oLstItem3 != null) oLstItem3.Selected = true;

				MuestraManDetalle();
			}
		}






		/// <summary>
		/// Lists the orders with status 3 that appear in no manifest detail, newest commitment date
		/// first, then adds the current manifest's orders to cboSolicitud.
		/// </summary>
		private void MuestraSolicitudes(string  fsServidor, string fsBase,bool Filtrado)
		{

			
			ListItem itemSolicitud;


            strSQL = "select id_incidencia as Ticket, fhl.dbo.NombreCte(id_incidencia)  as RazonSocial, Odi_Orden as NoSolicitud, odi_contactodestino as contacto,";
			strSQL +=" 'TipoEnvio'=case when odi_ForaneoLocal=1 then 'Foraneo' else 'Local' end , per_razonsocial as entidad, id_ordendistribucion, ";
            // A customer zone that is null or not above zero shows as "Sin zona"; any other zone
            // is shown as two characters.
            strSQL += " 'Zona' = case  when fhl.dbo.zonaCte(id_incidencia)<=0 then 'Sin zona' when fhl.dbo.zonaCte(id_incidencia) is null then 'Sin zona' else convert(char(2),fhl.dbo.zonaCte(id_incidencia)) end, ";
			strSQL +=" Odi_FechaCompromiso as FechaCompromiso";
			strSQL +=" from FHl..ordendistribucion od";
			// The WHERE is left open here and is always closed by the NOT IN condition below,
			// optionally preceded by the shipping-type filter.
			strSQL +=" inner join fh_gestion..fh_persona p on p.id_persona=od.id_entidad where ";
			
			string sPaginaCab;
			int iTipoEnvio=0;
			// Index 0 gives -1 (no filter), index 1 filters odi_ForaneoLocal=1 and index 2 filters
			// 0. Any other index keeps the initial 0, so index 3 also filters to 0.
			if (Filtrado)
			{
				iTipoEnvio = 0;

                if (cmbTipoEnvio.SelectedIndex == 0)
				{
					iTipoEnvio =-1 ;
				}



                if (cmbTipoEnvio.SelectedIndex == 2)
				{
					iTipoEnvio = 0;
				}


                if (cmbTipoEnvio.SelectedIndex == 1)
				{
					iTipoEnvio = 1;
				}



				if (iTipoEnvio != -1)
					strSQL +="  odi_ForaneoLocal=" + iTipoEnvio + " and "; 
			}

			strSQL +=" not id_ordendistribucion  in(select ID_OrdenDistribucion  from FHL..FH_ManifiestoDetalle)";

			string aSolicitudes = "";
			for (int i=0;i<cboSolicitud.Items.Count;i++)
			{
				aSolicitudes += cboSolicitud.Items[i].Text.Substring(0,cboSolicitud.Items[i].Text.IndexOf(" "))+",";
			}

            strSQL += " and id_estatus=3 order by Odi_FechaCompromiso DESC";

            oPers.Sentencia = strSQL;
            dsTemp = oPers.BuscaInfo();


            GrSolicitudesDist.DataSource = dsTemp;
            GrSolicitudesDist.DataBind();
            sPaginaCab = Session["PaginaCab"].ToString();

            this.DataBind();
 
            // The orders already stored on the manifest; FindByValue on the order id keeps each
            // one from being added twice.
            strSQL="select id_incidencia,md.id_ordendistribucion,fhl.dbo.NombreCte(id_incidencia),odi_orden  from FH_ManifiestoDetalle md";
			strSQL +=" inner join ordendistribucion od on od.id_ordendistribucion=md.id_ordendistribucion";
			strSQL +="  where id_Manifiesto=" + SoloNumero(Session["NoManifiesto"]);
            oPers.Sentencia = strSQL;
            DataSet dsTempe = oPers.BuscaInfo();
			if (dsTempe.Tables[0].Rows.Count>0)
			{
					
					foreach (DataRow Row in dsTempe.Tables[0].Rows)
					{
						itemSolicitud=cboSolicitud.Items.FindByValue(Row[1].ToString().Trim());
						if (itemSolicitud == null)
						{
							// Example: row (1502, 88, Cliente, 4471) becomes text
							// "1502|88|Cliente|4471" with value "88". MuestraManDetalle,
							// MuestraSolSeleccionada and GuardaDetalle split this format on '|',
							// and imgBorrar_Click rebuilds it to find the item.
							itemSolicitud = new ListItem(Row[0].ToString().Trim() + "|" + Row[1].ToString().Trim()+ "|" + Row[2].ToString().Trim()+ "|" + Row[3].ToString().Trim()   , Row[1].ToString().Trim());
							cboSolicitud.Items.Add(itemSolicitud);
						}
					}
			}

		}




		/// <summary>
		/// Rebuilds myTable from every cboSolicitud item, using field 1 (order id) as the key.
		/// Rows.Find is checked first, so a repeated id produces a message instead of a constraint
		/// exception.
		/// </summary>
		private void MuestraManDetalle()
		{
			
			DataRow NewRow;
			string aSolicitud="";
			string aRSocial="";
			string aOrden="";

			for (int i=0;i<cboSolicitud.Items.Count;i++)
			{
				string aSolicitudes = cboSolicitud.Items[i].Text;
				string[] dSolicitud = aSolicitudes.Split('|');
				aSolicitud=dSolicitud[1].Trim();
				aRSocial=dSolicitud[2].Trim();
				aOrden = dSolicitud[3].Trim();

				DataRow oRow = myTable.Rows.Find(aSolicitud.Trim());
				if (oRow == null)
				{
					NewRow = myTable.NewRow();
					NewRow["NoSolicitud"] = aSolicitud.Trim();
					// int.Parse throws if the first field of the item text is not an integer.
					NewRow["id_incidencia"] = int.Parse(dSolicitud[0]);
					NewRow["RazonSocial"] = aRSocial.Trim();
					NewRow["orden"] = aOrden.Trim(); 
					myTable.Rows.Add(NewRow);
				}
				else
					oPers.ShowMessage("Esta solicitud ya esta seleccionado",this);
			}

				grSolicitudes.DataSource=myTable.DefaultView;
				grSolicitudes.DataBind();

			NewRow = null;



		}





		/// <summary>
		/// Adds the order staged in the hidden labels (set by imgAgregarSol_Click) to cboSolicitud
		/// unless its id is already a value there, then rebuilds myTable and rebinds the grid like
		/// MuestraManDetalle.
		/// </summary>
		private void MuestraSolSeleccionada()
		{
			string aSolicitud="";
			string aRSocial="";
			string aOrden="";


			// Nothing staged: returns before touching the list or the grid.
			if (lblIDSolicitud.Text.Trim().Length == 0)	return;
				
				ListItem itemSolicitud=cboSolicitud.Items.FindByValue(lblIDSolicitud.Text.Trim());
				DataRow NewRow;
			if (itemSolicitud == null)
			{
				string aSol = lblIDIncidencia.Text.Trim() + "|" + lblIDSolicitud.Text.Trim()+ "|" + lblRazonSocial.Text.Trim()+ "|"+ lblOrden.Text.Trim();				
				string aSol2 = lblIDSolicitud.Text.Trim();

				itemSolicitud = new ListItem(aSol,aSol2);
				cboSolicitud.Items.Add(itemSolicitud);
			}
			
			
            for (int i = 0; i < cboSolicitud.Items.Count; i++)
            {
                string aSolicitudes = cboSolicitud.Items[i].Text;
                string[] dSolicitud = aSolicitudes.Split('|');
                aSolicitud = dSolicitud[1].Trim();
                aRSocial = dSolicitud[2].Trim();
                aOrden = dSolicitud[3].Trim();

                // Items already added to myTable earlier in the same request are not added again;
                // ShowMessage is called for each of them instead.
                if (myTable.Rows.Find(aSolicitud.Trim()) == null)
                {
                    NewRow = myTable.NewRow();
                    NewRow["NoSolicitud"] = aSolicitud.Trim();
                    NewRow["RazonSocial"] = aRSocial.Trim();
                    NewRow["id_incidencia"] = int.Parse(dSolicitud[0].Trim());
                    NewRow["orden"] = aOrden.Trim();
                    myTable.Rows.Add(NewRow);
                    lbMensaje.Text = "";
                }
                else
                    oPers.ShowMessage("Esta solicitud ya esta seleccionado", this);
            }

			grSolicitudes.DataSource=myTable.DefaultView;
			grSolicitudes.DataBind();

			NewRow = null;




		}


		/// <summary>
		/// Defines myTable's columns unless it already has rows. NoSolicitud, a string, is the
		/// primary key, so Rows.Find works on the order id text.
		/// </summary>
		private void creatmpTabla (){
			if (myTable.Rows.Count>0) return;
			myTable.Clear();
			myTable.Columns.Clear();

			DataColumn[] PrimaryKeyColumns = new DataColumn[1];

			DataColumn myDataColumn;
			myDataColumn = new DataColumn();
			myDataColumn.DataType = System.Type.GetType("System.String");
			myDataColumn.ColumnName = "NoSolicitud";
			myDataColumn.AllowDBNull = true;
			myTable.Columns.Add(myDataColumn);
			PrimaryKeyColumns[0] = myDataColumn;
			myTable.PrimaryKey = PrimaryKeyColumns;
			myTable.PrimaryKey[0].Unique = true;


			myDataColumn = new DataColumn();
			myDataColumn.DataType = System.Type.GetType("System.Int32");
			myDataColumn.ColumnName = "id_incidencia";
			myDataColumn.AllowDBNull = true;
			myTable.Columns.Add(myDataColumn);

			myDataColumn = new DataColumn();
			myDataColumn.DataType = System.Type.GetType("System.String");
			myDataColumn.ColumnName = "RazonSocial";
			myDataColumn.AllowDBNull = true;
			myTable.Columns.Add(myDataColumn);

			myDataColumn = new DataColumn();
			myDataColumn.DataType = System.Type.GetType("System.String");
			// Declared as "Orden" while rows write "orden"; DataTable column lookup falls back to
			// a case-insensitive match, so both refer to this column.
			myDataColumn.ColumnName = "Orden";
			myDataColumn.AllowDBNull = true;
			myTable.Columns.Add(myDataColumn);
		}


		/// <summary>
		/// Fills a dropdown with transport units shown as "vehicle type-economic number". The blank
		/// first item marks "nothing chosen" for imgGuardar_Click.
		/// </summary>
		private void CargaUnidades(DropDownList ocboDatos)
		{
			ListItem oLstItem = null;
			DataSet dsTemp = null;
			ocboDatos.Items.Clear();
			ocboDatos.Items.Add("");

                   strSQL="select id_UnidadTransporte,rtrim(ltrim(tv_Descripcion))+'-'+rtrim(unt_NOEconomico)";
                   strSQL+=" from fhl..fh_transporteunidad tu ";
                   strSQL+=" inner join fhl..fH_tipovehiculo tv on tv.id_tipovehiculo=tu.id_tipovehiculo";
			
				oBusca.Sentencia=strSQL;
				dsTemp=oBusca.BuscaInfo();
				foreach (DataRow Row in dsTemp.Tables[0].Rows)
				{
					oLstItem = new ListItem(Row[1].ToString().Trim(),Row[0].ToString().Trim());
					ocboDatos.Items.Add(oLstItem);
				}
		}

		/// <summary>
		/// Builds "select Campos from Catalago [P] [join] [where Criterio] order by 1", using
		/// column 0 as the item value and column 1 as its text. Example for zones: "select
		/// id_Zona,Zon_Nombre from fh_gestion..FH_ZonaEntrega order by 1". strIner is appended with
		/// no separator, so it must start with a space or follow the " P " alias.
		/// </summary>
		private void CargaCombo(DropDownList ocboDatos, string Catalago,string Campos,string Criterio, string strIner)
		{
			ListItem oLstItem = null;
			DataSet dsTemp = null;
			ocboDatos.Items.Clear();
			ocboDatos.Items.Add("");

			if (ocboDatos.ID == "cmbOperador")
			{
				strSQL="select " + Campos + " from " + Catalago + " P " ;
			}
			else
			{
				strSQL="select " + Campos + " from " + Catalago;
			}

			if (strIner.Trim().Length>0)
			{
				strSQL += strIner;
			}

			if (Criterio.Trim().Length>0)
				strSQL +=" Where " + Criterio ;
			
			strSQL +=" order by 1";

            oPers.Servidor = Session["sservidor"].ToString();
            oPers.Sentencia = strSQL;
            dsTemp = oPers.BuscaInfo();


			foreach (DataRow Row in dsTemp.Tables[0].Rows)
			{
				oLstItem = new ListItem(Row[1].ToString().Trim(),Row[0].ToString().Trim());
				ocboDatos.Items.Add(oLstItem);
			}
		}

        /// <summary>
        /// Runs a query on dbConnection inside the given transaction. SqlDataAdapter.Fill leaves an
        /// already open connection open, so the save path keeps its transaction across calls.
        /// </summary>
        DataSet BuscaInfo(string queryString, IDbTransaction Transaccion)
		{
			IDbCommand dbCommand = new SqlCommand();
			dbCommand.CommandText = queryString;
			dbCommand.Connection = dbConnection;
			dbCommand.Transaction= Transaccion;

			IDbDataAdapter dataAdapter = new SqlDataAdapter();
			dataAdapter.SelectCommand = dbCommand;

			DataSet dataSet = new DataSet();

			dataAdapter.Fill(dataSet);
			return dataSet;
		}

		/// <summary>
		/// Gives back the value as a plain long text, or an empty string for null or non-numeric
		/// input. Example: " 0042 " gives "42" and "12a" gives "". This keeps anything that is not
		/// a number out of the built statements.
		/// </summary>
		private static string SoloNumero(object valor)
		{
			long numero;
			if (valor != null && long.TryParse(valor.ToString().Trim(), out numero))
				return numero.ToString();
			return "";
		}

		
		//------------------------------------------------------------------------
		protected override void OnInit(EventArgs e)
		{
			// Events are wired before base.OnInit so the button and grid handlers fire on
			// postback.
			InitializeComponent();
			base.OnInit(e);
			// Server and database come from the session and credentials from appSettings; the
			// connection is only created here, and the save path opens it.
			connectionString = "server='"  + Session["sServidor"].ToString().Trim()+ "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim()+ "'";

            dbConnection = new System.Data.SqlClient.SqlConnection(connectionString);

		}

		
		//------------------------------------------------------------------------
		private void InitializeComponent()
		{    
			this.grSolicitudes.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grSolicitudes_ItemCommand);
			this.imgRegresa.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresa_Click);
			this.imgGuardar.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuardar_Click);
			this.imgAgregarSol.Click += new System.Web.UI.ImageClickEventHandler(this.imgAgregarSol_Click);
			this.imgBorrar.Click += new System.Web.UI.ImageClickEventHandler(this.imgBorrar_Click);
		}





		private void GrSolicitudesDist_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{

		}

		/// <summary>
		/// Stores the requested page in Session["PaginaCab"] and rebinds the selected grid from the
		/// staged order.
		/// </summary>
		private void grSolicitudes_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			Session["PaginaCab"] = e.NewPageIndex;
			MuestraSolSeleccionada();
		}


		/// <summary>
		/// Checks the dropdowns in order and stops at the first one still on item 0. Once all are
		/// set, it writes the header and details in one transaction on dbConnection.
		/// </summary>
		private void imgGuardar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			int ires=0;

			if (cmbOperador.Items[0].Selected)
			{
				cmbOperador.ClearSelection();
				oPers.ShowMessage("Debe Seleccionar unidad de transporte",this);
			}
			else if (cmbUnidadTransporte.Items[0].Selected)
			{
				cmbUnidadTransporte.ClearSelection();
				oPers.ShowMessage("Debe Seleccionar unidad de transporte",this);
			}
			else if (cmbZona.Items[0].Selected)
			{
				cmbZona.ClearSelection();
				oPers.ShowMessage("Debe Seleccionar Zona de entrega",this);
			}

			else if (cmbMontacarguista.Items[0].Selected)
			{
				oPers.ShowMessage("Debe seleccionar montacarguista",this);
			}
			else if (cmbEstatus.Items[0].Selected)
			{
				oPers.ShowMessage("Debe seleccionar un estatus",this);
			}
			else
			{
				// The existence check below runs inside the transaction, so the header write and
				// the detail writes see the same state.
				dbConnection.Open();
				IDbTransaction oTransaction = dbConnection.BeginTransaction(); 

				strSQL = "select * from fhl..FH_Manifiesto where id_Manifiesto=" + SoloNumero(Session["NoManifiesto"]);

				DataSet dsManifiesto =BuscaInfo(strSQL,oTransaction);

			try
			{
				
				// The manifest exists, so the stored procedure gets its current number. Details
				// are saved only if the server reports affected rows; a procedure that reports
				// none makes ExecuteNonQuery return 0 or -1.
				if (dsManifiesto.Tables[0].Rows.Count>0)
				{
					string aux;
					// An empty auxiliary value is sent as -1.
					if (cmbAuxiliar.SelectedValue.Trim().Length == 0)
					{
						aux = "-1";
					}
					else
					{
						aux = cmbAuxiliar.SelectedValue;
					}

                    // Positional arguments: operator, session entity, unit, zone, shipping type,
                    // forklift operator, auxiliary, manifest number, status, session person. A
                    // value that SoloNumero rejects leaves its slot empty between commas.
                    strSQL = "exec fhl..sp_WebManifiestoAdd " + SoloNumero(cmbOperador.SelectedValue) + "," + SoloNumero(Session["Entidad"]) + "," + SoloNumero(cmbUnidadTransporte.SelectedValue);
                    strSQL = strSQL + "," + SoloNumero(cmbZona.SelectedValue) + "," + SoloNumero(cmbTipoEnvio.SelectedValue) + ",";
					
					strSQL = strSQL + SoloNumero(cmbMontacarguista.SelectedValue) + "," + SoloNumero(aux) + "," +  SoloNumero(Session["NoManifiesto"]) + ",";
                    strSQL = strSQL + SoloNumero(cmbEstatus.SelectedValue) + "," + SoloNumero(Session["id_persona"]);

					ires=EjecutaSQL(oTransaction);
					if (ires>0)
					{
						GuardaDetalle(Convert.ToInt32(Session["NoManifiesto"]),oTransaction);
					}
				}
				else
				{
					lbMensaje.Text = "";
					int maximo=0;
                    // New manifest: the procedure gets 0 as the number and must return a result
                    // set whose first row has "maximo", the new id. That id goes into the session,
                    // so the next save updates instead of inserting.
                    strSQL = "exec fhl..sp_WebManifiestoAdd " + SoloNumero(cmbOperador.SelectedValue) + "," + SoloNumero(Session["Entidad"]) + "," + SoloNumero(cmbUnidadTransporte.SelectedValue);
                    strSQL = strSQL + "," + SoloNumero(cmbZona.SelectedValue) + "," + SoloNumero(cmbTipoEnvio.SelectedValue) + ",";
					// Here the auxiliary value is passed as selected, without the "-1"
					// substitution used for existing manifests.
					strSQL = strSQL + SoloNumero(cmbMontacarguista.SelectedValue) + "," + SoloNumero(cmbAuxiliar.SelectedValue) + "," + maximo.ToString() + ",";
                    strSQL = strSQL + SoloNumero(cmbEstatus.SelectedValue) + "," + SoloNumero(Session["id_persona"]);
					
					dsTemp = BuscaInfo(strSQL,oTransaction);
					if (dsTemp != null)
					{
						maximo =Convert.ToInt32(dsTemp.Tables[0].Rows[0]["maximo"].ToString());
						Session["NoManifiesto"] = maximo.ToString();
						GuardaDetalle(maximo,oTransaction);
					}
				}
				// Commit comes only after the header and all details are written. Any exception
				// rolls back both and shows its message, and finally closes the connection.
				oTransaction.Commit();
				oPers.ShowMessage("Se registro el Manifiesto",this);
			}
			catch (Exception ex)
			{
				if (oTransaction != null) oTransaction.Rollback();
				oPers.ShowMessage("No Se guardo el Manifiesto " + ex.Message,this);

			}
			finally
			{
				dbConnection.Close();

			}
			}
		}
		
		
		/// <summary>
		/// Executes strSQL on dbConnection within the transaction and returns the affected row
		/// count. The connection is left open so later statements in the same transaction can still
		/// use it.
		/// </summary>
		private int EjecutaSQL(IDbTransaction oTransaccion)
		{
			IDbCommand dbCommand = new SqlCommand();
			dbCommand.CommandText = strSQL;
			dbCommand.Connection = dbConnection;
			dbCommand.Transaction = oTransaccion;
			int rows = 0;
			if (dbConnection.State == ConnectionState.Closed)
				dbConnection.Open();
			try
			{
				rows = dbCommand.ExecuteNonQuery();
			}
			finally
			{
			}
			return rows;

		}


		/// <summary>
		/// Closes the connection after running, so it must not be used while a transaction on
		/// dbConnection is pending.
		/// </summary>
		private int EjecutaSQL()
		{
			IDbCommand dbCommand = new SqlCommand();
			dbCommand.CommandText = strSQL;
			dbCommand.Connection = dbConnection;
             
			int rows = 0;
			if (dbConnection.State == ConnectionState.Closed)
				dbConnection.Open();
			try
			{
				rows = dbCommand.ExecuteNonQuery();
			}
			finally
			{
				dbConnection.Close(); 
			}
			return rows;

		}

		/// <summary>
		/// Syncs the manifest detail with cboSolicitud. For orders no longer listed it clears
		/// process 7's end date and process 8's start date and deletes their detail rows. For
		/// listed orders on no manifest it inserts a detail row and stamps those dates.
		/// </summary>
		private void GuardaDetalle(int NoManifiesto,IDbTransaction oTransaccion)
		{
			int ires=0;
			int ires2=0;
			DataSet dsTemp2=null;
			string aSolicitud="";
			string aIncidenciaD="";
			string aIncidencia="";

			foreach (ListItem x in cboSolicitud.Items)
			{
				string[] aSol;
				string xy = x.Text;
				aSol = xy.Split('|');
				aIncidenciaD=aIncidenciaD + aSol[0] +",";
				// Example: items "1502|88|..." and "1600|91|..." give "88,91" once the trailing
				// comma is cut below.
				aSolicitud = aSolicitud + SoloNumero(aSol[1]) +",";
			}

			if (cboSolicitud.Items.Count>0)
			{
				aSolicitud = aSolicitud.Substring(0,aSolicitud.Length-1);
				aIncidenciaD= aIncidenciaD.Substring(0,aIncidenciaD.Length-1);


                strSQL = "update fh_gestion..fh_incidenciadetalle set ide_fechatermino= null  where id_proceso=7 and id_incidencia in (";
				strSQL += " select id_incidencia from fh_manifiestodetalle md";
				strSQL += " inner join ordendistribucion od on od.id_ordendistribucion=md.id_ordendistribucion";
				strSQL += " where id_manifiesto=" + NoManifiesto + " and md.id_ordendistribucion not in (" + aSolicitud + "))";
				ires = EjecutaSQL(oTransaccion);



                strSQL = "update fh_gestion..fh_incidenciadetalle set ide_fechainicio= null  where id_proceso=8 and id_incidencia in (";
				strSQL += " select id_incidencia from fh_manifiestodetalle md";
				strSQL += " inner join ordendistribucion od on od.id_ordendistribucion=md.id_ordendistribucion";
				strSQL += " where id_manifiesto=" + NoManifiesto + " and md.id_ordendistribucion not in (" + aSolicitud + "))";
				ires = EjecutaSQL(oTransaccion);


				// The delete runs after both updates because the updates find the incidences
				// through these detail rows; deleting first would leave them nothing to match.
				strSQL = "delete fhl..fh_manifiestodetalle where id_Manifiesto=" + NoManifiesto + " and id_ordendistribucion in (select md.id_ordendistribucion from fh_manifiestodetalle md";
				strSQL += " inner join ordendistribucion od on od.id_ordendistribucion=md.id_ordendistribucion";
				strSQL += " where id_manifiesto=" + NoManifiesto + " and md.id_ordendistribucion not in (" + aSolicitud + "))";
				ires = EjecutaSQL(oTransaccion);

				

			}
			else
			{
                strSQL = "update fh_gestion..fh_incidenciadetalle set ide_fechatermino= null  where id_proceso=7 and id_incidencia in (";
				strSQL += " select id_incidencia from fh_manifiestodetalle md";
				strSQL += " inner join ordendistribucion od on od.id_ordendistribucion=md.id_ordendistribucion";
				strSQL += " where id_manifiesto=" + NoManifiesto + ")";
				ires = EjecutaSQL(oTransaccion);


                strSQL = "update fh_gestion..fh_incidenciadetalle set ide_fechainicio= null  where id_proceso=8 and id_incidencia in (";
				strSQL += " select id_incidencia from fh_manifiestodetalle md";
				strSQL += " inner join ordendistribucion od on od.id_ordendistribucion=md.id_ordendistribucion";
				strSQL += " where id_manifiesto=" + NoManifiesto + ")";
				ires = EjecutaSQL(oTransaccion);

                strSQL = "delete fhl..fh_manifiestodetalle where id_Manifiesto=" + NoManifiesto + " and id_ordendistribucion in (select md.id_ordendistribucion from fh_manifiestodetalle md\t";
				strSQL += " inner join ordendistribucion od on od.id_ordendistribucion=md.id_ordendistribucion";
				strSQL += " where id_manifiesto=" + NoManifiesto + ")";
				ires = EjecutaSQL(oTransaccion);


			}

			foreach (ListItem xx in cboSolicitud.Items)
			{
				string[] arS;
				string xyz = xx.Text;
				arS = xyz.Split('|');
                // The check covers every manifest, not just this one, so an order already on
                // another manifest is skipped.
                strSQL = "select * from fh_manifiestoDetalle where id_ordendistribucion=" + SoloNumero(arS[1]);
                dsTemp2 = BuscaInfo(strSQL, oTransaccion);

				if (dsTemp2.Tables[0].Rows.Count == 0)
				{
					// The next detail id is max+1 computed inside the same transaction; with no
					// rows yet, isnull gives 0 and the first id is 1.
					strSQL = "declare @max numeric;select @max=isnull(max(ID_ManifiestoDetalle),0)+1 from fhl..fh_manifiestoDetalle;insert into fhl..fh_manifiestoDetalle(ID_ManifiestoDetalle, id_Manifiesto,id_Entidad,id_ordendistribucion)";
					strSQL += " values(@max," + NoManifiesto.ToString() + "," +  SoloNumero(Session["Entidad"]) + "," + SoloNumero(arS[1]) +")";
					ires +=EjecutaSQL(oTransaccion);
	

                    // Closes process 7 for the order's incidence only if it has started and not
                    // finished.
                    strSQL = "declare @id_incidencia numeric;select @id_incidencia=id_incidencia from fhl..ordendistribucion where id_ordendistribucion=" + SoloNumero(arS[1]) + "; update fh_gestion..fh_incidenciadetalle set ide_fechatermino=getdate() where id_incidencia=@id_incidencia and id_proceso=7 and (not ide_fechainicio is null and ide_fechatermino is null)";
                    ires2 = EjecutaSQL(oTransaccion);
                    // Starts process 8 only if it has neither started nor finished.
                    strSQL = "declare @id_incidencia numeric;select @id_incidencia=id_incidencia from fhl..ordendistribucion where id_ordendistribucion=" + SoloNumero(arS[1]) + "; update fh_gestion..fh_incidenciadetalle set ide_fechainicio=getdate() where id_incidencia=@id_incidencia and id_proceso=8 and (ide_fechainicio is null and ide_fechatermino is null)";
                    ires2 = EjecutaSQL(oTransaccion);
				}
				else
					ires++;
			
			}
			dsTemp2 =null;
		}

		private void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Resets the list page index before Server.Transfer hands the request to the manifest
			// list page.
			Session["PaginaCab"] = "0";
			Server.Transfer("fh_manifiestocab.aspx");	

		}

		/// <summary>
		/// Copies the clicked row's cells into the hidden fields imgBorrar_Click reads: cell 1
		/// incidence, 2 order id, 3 orden, 4 razon social. Rows with a single cell are ignored.
		/// </summary>
		private void grSolicitudes_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			if (e.Item.Cells.Count != 1)
			{
				lbMensaje.Text = "";
				txtAEliminar.Text=e.Item.ItemIndex.ToString();
				txtSolicitud_a_Borrar.Text =e.Item.Cells[2].Text.Trim();
				txtRazonSocial.Text=e.Item.Cells[4].Text.Trim();
				lblIDSolicitud.Text=e.Item.Cells[2].Text.Trim();
				lblOrden.Text=e.Item.Cells[3].Text.Trim();
				lblIDIncidencia.Text=e.Item.Cells[1].Text.Trim();
			}


		}

		/// <summary>
		/// Rebuilds the item text from the fields filled by grSolicitudes_ItemCommand and removes
		/// the exact match from cboSolicitud, then rebinds the grid. The deletion message is shown
		/// even when no item matched.
		/// </summary>
		private void imgBorrar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			if (txtSolicitud_a_Borrar.Text.Trim().Length>0)
			{
				if (txtSolicitud_a_Borrar.Text.Trim().Length>0)
				{

					// The DataGrid renders an empty cell as "&nbsp;". It is mapped back to "" so
					// the rebuilt text matches the item stored in cboSolicitud.
					if (txtRazonSocial.Text.Trim() == "&nbsp;")
						txtRazonSocial.Text = "";

					if (lblOrden.Text.Trim() == "&nbsp;")
						lblOrden.Text="";

					ListItem  oitem;
					// The text must match the "incidencia|id|razon social|orden" format character
					// for character, because FindByText compares exactly.
					oitem=cboSolicitud.Items.FindByText(lblIDIncidencia.Text.Trim() + "|" + txtSolicitud_a_Borrar.Text.Trim() + "|" + txtRazonSocial.Text.Trim()+ "|" + lblOrden.Text);


					if (oitem != null)
					{
						cboSolicitud.Items.Remove(oitem);
						oitem = null;
					}
					MuestraManDetalle();

					oPers.ShowMessage("Se borró la solicitud No. " + txtSolicitud_a_Borrar.Text,this);
					lblIDIncidencia.Text = "";
					txtSolicitud_a_Borrar.Text="";
				}
			}
			else
                oPers.ShowMessage("Debe seleccionar una solicitud", this);
		}

		/// <summary>
		/// For each row checked in column 1 of GrSolicitudesDist, it stages the row's values in the
		/// hidden labels and calls MuestraSolSeleccionada. Because the labels are overwritten per
		/// row, each order is added in its own pass.
		/// </summary>
		private void imgAgregarSol_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			DataGridColumn oColumnas = GrSolicitudesDist.Columns[1];
			DataGridControls.CheckBoxColumn oCheckColumn = (DataGridControls.CheckBoxColumn) oColumnas;
            if (cmbTipoEnvio.SelectedIndex == 0)
            {
                oPers.ShowMessage("Debe seleccionar el tipo de envio", this);
            }
            else
            {

                int crow;
                int[] index = oCheckColumn.SelectedIndexes;
                foreach (int i in index)
                {
                    crow = i;
                    lblIDSolicitud.Text = GrSolicitudesDist.Items[crow].Cells[8].Text.Trim();
                    lblOrden.Text = GrSolicitudesDist.Items[crow].Cells[3].Text.Trim();

                    lblRazonSocial.Text = GrSolicitudesDist.Items[crow].Cells[4].Text.Trim();
                    if (lblRazonSocial.Text == "&nbsp;")
                        lblRazonSocial.Text = "";

                    if (lblOrden.Text == "&nbsp;")
                        lblOrden.Text = "";

                    lblIDIncidencia.Text = GrSolicitudesDist.Items[crow].Cells[2].Text.Trim();
                    lbMensaje.Text = "";

                    // Cell 6's text must equal the selected shipping type, ignoring case; index 3
                    // accepts any type.
                    if (GrSolicitudesDist.Items[crow].Cells[6].Text.Trim().ToUpper() == cmbTipoEnvio.SelectedItem.Text.Trim().ToUpper() || cmbTipoEnvio.SelectedIndex == 3)
                    {
                        MuestraSolSeleccionada();
                        oCheckColumn.SeleccionarTodos(false);
                    }
                    else
                        oPers.ShowMessage("El tipo de envio es diferente al seleccionado", this);
                }
            }

		}

		/// <summary>
		/// Lists persons with role 24 after a "-1" placeholder, which is added even when the query
		/// returns no rows. Items are appended without clearing, and Page_Load calls this only on
		/// first load.
		/// </summary>
		private void CargaAuxiliaresMont()
		{
			strSQL="select id_persona, ltrim(rtrim(upper(per_nombre)))+' '+ltrim(rtrim(isnull(per_Paterno,'')))+' '+ltrim(rtrim(isnull(per_Materno,''))) as Operador " ;
			strSQL +=" from fh_gestion..fh_persona where id_persona in (select id_persona from fh_gestion..fh_personaroll where id_roll=24)";

            oPers.Servidor = Session["sservidor"].ToString();
            oPers.Sentencia = strSQL;

            DataSet dsTemp =oPers.BuscaInfo();

            ListItem oLstItem = new ListItem();
            oLstItem.Value = "-1";
            oLstItem.Text = "Elija una opción";
            cmbAuxiliar.Items.Add(oLstItem); 
			if (dsTemp.Tables[0].Rows.Count>0)
			{
				foreach (DataRow Row in dsTemp.Tables[0].Rows)
				{
					oLstItem = new ListItem(); 
					oLstItem.Value=Row["id_persona"].ToString(); 
					oLstItem.Text=Row["Operador"].ToString(); 
					cmbAuxiliar.Items.Add(oLstItem); 
				}  
			}
		}

		/// <summary>
		/// Lists persons with role 23; unlike the auxiliaries, the "-1" placeholder is added only
		/// when the query returns rows.
		/// </summary>
		private void Cargamontacarguistas()
		{
			strSQL="select id_persona, ltrim(rtrim(upper(isnull(per_nombre,''))))+' '+ltrim(rtrim(isnull(per_Paterno,'')))+' '+ltrim(rtrim(isnull(per_Materno,''))) as Operador from fh_gestion..fh_persona";
			strSQL +=" where id_persona in (select id_persona from fh_gestion..fh_personaroll";
			strSQL +=" where id_roll=23)";

            oPers.Servidor = Session["sservidor"].ToString();
			oPers.Sentencia=strSQL;
			DataSet dsTemp=oPers.BuscaInfo();
			if (dsTemp.Tables[0].Rows.Count>0)
			{
				ListItem oLstItem = new ListItem();
				oLstItem.Value="-1"; 
				oLstItem.Text="Elija una opción"; 
				cmbMontacarguista.Items.Add(oLstItem); 
				foreach (DataRow Row in dsTemp.Tables[0].Rows)
				{
					oLstItem = new ListItem(); 
					oLstItem.Value=Row["id_persona"].ToString(); 
					oLstItem.Text=Row["Operador"].ToString(); 
					cmbMontacarguista.Items.Add(oLstItem); 
				}   
			}
		}


    }
}
