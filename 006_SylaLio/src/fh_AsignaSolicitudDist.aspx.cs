/*
 * Builds a new delivery manifest, or edits an existing one, from distribution orders. Page_Load
 * reads the server and database from session and recreates the in-memory order table. On first
 * load it also fills the dropdowns and binds the grid of unassigned orders. Then it either loads
 * the manifest whose number is in Session["NoManifiesto"] or starts an empty one. The chosen
 * orders live in cboSolicitud as "incidencia|orden|razon social" text, with the order id as value;
 * myTable is rebuilt from that list on each request and bound to grSolicitudes. Saving calls a
 * stored procedure for the header, then deletes and reinserts the detail rows from cboSolicitud.
 */
namespace SylaLio
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.SqlClient;
	using DataGridControls;
	public class fh_AsignaSolicitudDist : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DropDownList Dropdownlist1;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.DropDownList cmbOperador;
		protected System.Web.UI.WebControls.DropDownList cmbUnidadTransporte;
		protected System.Web.UI.WebControls.DropDownList cmbTipoEnvio;
		protected System.Web.UI.WebControls.DropDownList cmbZona;
		protected System.Web.UI.WebControls.DropDownList cmbMontacarguista;
		protected System.Web.UI.WebControls.DropDownList cmbAuxiliar;
		protected System.Web.UI.WebControls.DropDownList cmbEstatus;
		/// <summary>
		/// Shared command text: each query builder overwrites it and EjecutaSQL runs whatever it
		/// holds at call time, so it must be set immediately before each execution.
		/// </summary>
		string strSQL="";
		/// <summary>
		/// Filled in OnInit from the session server and database; EjecutaSQL is its only user.
		/// </summary>
		string connectionString="";
		System.Data.DataSet dsTemp=null;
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
		/// <summary>
		/// Selected orders for the current request, keyed by NoSolicitud. As a page field it starts
		/// empty on every request and is refilled from cboSolicitud.
		/// </summary>
		protected  DataTable myTable = new DataTable("Solicitudes");
		int NoSolicitud=0;
		/// <summary>
		/// oPers runs most queries and gets only Servidor assigned here; oBusca gets both server
		/// and database in Page_Load.
		/// </summary>
		clsPersOrdenDistribucion  oPers = new clsPersOrdenDistribucion();
		clsPersLorraVio oBusca = new clsPersLorraVio();
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Session must already hold sServidor and sBase; ToString on a missing entry throws
			// before anything else runs.
			oBusca.Servidor= Session["sServidor"].ToString();
			oBusca.DataBase=Session["sBase"].ToString().Trim();
			// Join fragment for the operator list; it refers to alias p, which CargaCombo adds
			// only for cmbOperador.
			string ls_FH_Gestion="inner join fh_gestion..fh_personaroll pr on pr.ID_Persona=p.ID_Persona";
			lbTitulo.Text="Asignacion de Manifiestos";
			lbMensaje.Text="";
			// Must run on every request, because myTable is recreated empty with each page
			// instance and needs its columns and key before any Find.
			creatmpTabla(); 
			HttpContext HTTPContext = HttpContext.Current;
			if (!this.Page.IsPostBack)
			{
				// HttpContext.Items only lives for the current request, so this status exists only
				// when a page in the same request put it there; a "Terminado" value hides the save
				// button.
				if(HTTPContext.Items["Estatus"]!=null)
					imgGuardar.Visible=HTTPContext.Items["Estatus"].ToString().Trim()!="Terminado";
				// Resets the stored grid page index that MuestraSolicitudes reads back.
				Session.Add("PaginaCab",0);
				CargaCombo(cmbOperador," fh_gestion..FH_persona","P.id_persona,ltrim(rtrim(Per_nombre))+' '+ltrim(rtrim(Per_Paterno))+' '+ltrim(rtrim(per_Materno))","id_roll=12",ls_FH_Gestion);
				CargaCombo(cmbZona,"fh_gestion..FH_ZonaEntrega","id_Zona,Zon_Nombre","","");
				CargaCombo(cmbEstatus,"fh_gestion..FH_estatus","id_Estatus,est_nombre","est_tipo=1 and id_Estatus<3","");
				Cargamontacarguistas();
				CargaUnidades(cmbUnidadTransporte);
				CargaAuxiliaresMont();
				// Runs before the manifest branch because it also loads the manifest's saved
				// orders into cboSolicitud, which ConsultaManifiesto and MuestraSolSeleccionada
				// then read.
				MuestraSolicitudes(Session["sServidor"].ToString(),Session["sBase"].ToString(),false);
				// A missing session value converts to 0, so the page treats it as a new manifest;
				// any positive number means edit mode.
				if(Convert.ToInt32(Session["NoManifiesto"])>0)
				{
					lbTitulo.Text+=" .-editando manifiesto No. "+Convert.ToInt32(Session["NoManifiesto"]);
					ConsultaManifiesto();						
				}
				else
				{
					MuestraSolSeleccionada();
					lbTitulo.Text+=" .-Nuevo manifiesto";
				}
			}
			// On postbacks the list keeps its items but myTable starts empty; this rebinds the
			// selected-orders grid when it shows nothing while the list has entries.
			if(cboSolicitud.Items.Count>0 && grSolicitudes.Items.Count==0)
				   MuestraSolSeleccionada();
		}

		/// <summary>
		/// Loads the header of the manifest in session. The detail join yields one row per order,
		/// and only the first row is used to preselect each dropdown by value. A value not found in
		/// a dropdown leaves it with no selection. No rows at all, such as a manifest without
		/// details, leaves every dropdown untouched.
		/// </summary>
		private void ConsultaManifiesto()
		{
			ListItem Li=null;
			strSQL="select m.id_manifiesto as  NoManifiesto, convert(char(12),ma_fecha,113) as Fecha, Unt_Nombre as Unidad," ;
			strSQL+=" Zon_Nombre as Zona,Est_Nombre,fhl.dbo.NombreCte(id_incidencia) as RazonSocial,md.id_ordenDistribucion,m.id_persona,m.id_UnidadTransporte,";
			strSQL+=" m.id_Zona, ltrim(rtrim(Per_Nombre))+' '+ltrim(rtrim(Per_Paterno))+' '+ltrim(rtrim(Per_Materno)) as Operador, m.id_estatus, id_montacarguista, id_auxiliar,id_tipoenvio " ;
			strSQL+=" from fhl..FH_Manifiesto m";
			strSQL+=" inner join fhl..FH_Manifiestodetalle md on md.id_manifiesto=m.id_manifiesto";
			strSQL+=" inner join fh_gestion..FH_TransporteUnidad ut on ut.id_unidadtransporte = m.id_unidadtransporte";
			strSQL+=" inner join fh_gestion..fh_estatus e on m.id_estatus=e.id_estatus";
			strSQL+=" inner join fh_gestion..FH_ZonaEntrega ze on m.id_zona=ze.id_zona";
			strSQL+=" left outer join fh_gestion..FH_persona p on m.id_persona=p.id_persona";
			strSQL+=" inner join fhl..ordenDistribucion ssd on ssd.id_ordendistribucion=md.id_ordendistribucion";
			strSQL+=" where m.id_manifiesto="+Session["NoManifiesto"].ToString();
			strSQL+=" order by md.id_ordenDistribucion";
			oPers.Servidor=Session["sServidor"].ToString();
			oPers.Sentencia=strSQL;
			dsTemp=oPers.BuscaInfo();
			if (dsTemp.Tables[0].Rows.Count >0)
			{
				cmbOperador.ClearSelection();
				Li=cmbOperador.Items.FindByValue(dsTemp.Tables[0].Rows[0]["id_persona"].ToString().Trim());
				if(Li!=null) Li.Selected=true;
				cmbUnidadTransporte.ClearSelection();
				Li=cmbUnidadTransporte.Items.FindByValue(dsTemp.Tables[0].Rows[0]["id_Unidadtransporte"].ToString().Trim());
				if(Li!=null) Li.Selected=true;
				cmbZona.ClearSelection();
				Li=cmbZona.Items.FindByValue(dsTemp.Tables[0].Rows[0]["id_Zona"].ToString().Trim());
				if(Li!=null)Li.Selected=true;
				Li=null;
				cmbEstatus.ClearSelection();
				Li=cmbEstatus.Items.FindByValue(dsTemp.Tables[0].Rows[0]["id_estatus"].ToString().Trim());
				if(Li!=null)Li.Selected=true;
				Li=null;
				cmbTipoEnvio.ClearSelection();
				Li=cmbTipoEnvio.Items.FindByValue(dsTemp.Tables[0].Rows[0]["id_tipoenvio"].ToString().Trim());
				if(Li!=null)Li.Selected=true;
				Li=null;					
				cmbMontacarguista.ClearSelection();
				Li=cmbMontacarguista.Items.FindByValue(dsTemp.Tables[0].Rows[0]["id_montacarguista"].ToString().Trim());
				if(Li!=null)Li.Selected=true;
				Li=null;					
				cmbAuxiliar.ClearSelection();
				Li=cmbAuxiliar.Items.FindByValue(dsTemp.Tables[0].Rows[0]["id_auxiliar"].ToString().Trim());
				if(Li!=null)Li.Selected=true;
				// Builds the grid from cboSolicitud, which MuestraSolicitudes already filled with
				// this manifest's orders.
				MuestraManDetalle();
			}
		}
		/// <summary>
		/// Binds the orders still available for a manifest, then merges the saved orders of the
		/// current manifest into cboSolicitud.
		/// </summary>
		private void MuestraSolicitudes(string fsServidor, string fsBase,bool Filtrado)
		{
			strSQL="select id_incidencia as Ticket, fhl.dbo.NombreCte(id_incidencia)  as RazonSocial, Odi_Orden as NoSolicitud, odi_contactodestino as contacto,";       
			strSQL+=" 'TipoEnvio'=case when odi_ForaneoLocal=1 then 'Foraneo' else 'Local' end , per_razonsocial as entidad, id_ordendistribucion";
			strSQL+=" from FHl..ordendistribucion od";
			strSQL+=" inner join fh_gestion..fh_persona p on p.id_persona=od.id_entidad where ";
			if(Filtrado)
			{
				// Maps the shipping-type dropdown to the flag: index 0 adds no filter, index 1
				// filters on 1 and index 2 on 0. For example index 1 appends "odi_ForaneoLocal=1
				// and ", the rows this query labels 'Foraneo'.
				int valor=0;
				if(cmbTipoEnvio.SelectedIndex==0){valor=-1;}
				if(cmbTipoEnvio.SelectedIndex==2){valor=0;}
				if(cmbTipoEnvio.SelectedIndex==1){valor=1;}
				if(valor!=-1)
					strSQL+="  odi_ForaneoLocal="+valor+" and ";
			}
			// Leaves out orders already present in any manifest detail, so an order can only be
			// offered while unassigned.
			strSQL+=" not id_ordendistribucion  in(select ID_OrdenDistribucion  from FHL..FH_ManifiestoDetalle)";
			string lsSeleccionados ="";
			if(cboSolicitud.Items.Count>0)
			{
				for(int i=0;i<cboSolicitud.Items.Count;i++)
					lsSeleccionados+=cboSolicitud.Items[i].Text.Substring(0,cboSolicitud.Items[i].Text.IndexOf(" "))+",";
			}
			strSQL+=" and id_estatus=3 order by id_ordendistribucion DESC";
			oPers.Sentencia=strSQL;
			dsTemp=oPers.BuscaInfo();
			GrSolicitudesDist.DataSource =dsTemp;
			GrSolicitudesDist.DataBind();
			string lsBorrar=Session["PaginaCab"].ToString();
			this.DataBind();
			// Unqualified table names here resolve in the default database of oPers' connection,
			// unlike the fhl.. prefixes above.
			strSQL="select id_incidencia,md.id_ordendistribucion,fhl.dbo.NombreCte(id_incidencia)  from FH_ManifiestoDetalle md";
			strSQL+=" inner join ordendistribucion od on od.id_ordendistribucion=md.id_ordendistribucion";
			strSQL+=" where id_Manifiesto="+ Session["NoManifiesto"].ToString().Trim();
			oPers.Sentencia=strSQL;
			DataSet DsSol=oPers.BuscaInfo();
			if(DsSol.Tables[0].Rows.Count>0)
			{
				ListItem Li;
				foreach (DataRow  item in  DsSol.Tables[0].Rows)
				{
					// Deduplicates by order id (the item value), so repeated loads do not add the
					// same order twice. The text keeps the pipe format that the Split('|') calls
					// elsewhere rely on.
					Li=cboSolicitud.Items.FindByValue(item[1].ToString().Trim());
					if (Li==null)
					{
						Li=new ListItem(item[0].ToString().Trim()+"|"+item[1].ToString().Trim()+"|"+item[2].ToString().Trim(),item[1].ToString().Trim());
						cboSolicitud.Items.Add(Li);
					}
				}
			}
		}
		/// <summary>
		/// Turns each list entry into a myTable row and rebinds grSolicitudes. For
		/// "1520|87|Cliente", s[0]=1520 becomes id_incidencia, s[1]="87" the key NoSolicitud and
		/// s[2] the name. A key already in myTable shows a message instead of adding a row. An
		/// entry with fewer than three parts, or a non-numeric first part, throws.
		/// </summary>
		private void MuestraManDetalle()
		{
			DataRow objRow;
			string lsNumPaquete="",lsRazonSocial=""; 
			for(int i=0;i<cboSolicitud.Items.Count;i++)
			{
				string[] s=cboSolicitud.Items[i].Text.Split('|');
				lsNumPaquete=s[1].Trim();
				lsRazonSocial=s[2].Trim();
				DataRow drFoundResult =myTable.Rows.Find(lsNumPaquete.Trim());				
				if(drFoundResult==null)
				{
					objRow=myTable.NewRow();
					objRow["NoSolicitud"]=lsNumPaquete.Trim();
					objRow["id_incidencia"]=int.Parse(s[0]);
					objRow["RazonSocial"]=lsRazonSocial.Trim();
					myTable.Rows.Add(objRow);
				}
				else
					oPers.ShowMessage("Esta solicitud ya esta seleccionado",this);
			}			
			grSolicitudes.DataSource=myTable.DefaultView;				
			grSolicitudes.DataBind();
			objRow=null;
		}
		/// <summary>
		/// Adds the order currently held in lblIDSolicitud, lblIDIncidencia and lblRazonSocial to
		/// cboSolicitud if its id is not there yet, then rebuilds myTable and the grid the same way
		/// as MuestraManDetalle.
		/// </summary>
		private void MuestraSolSeleccionada()
		{
			string lsNumPaquete="",lsRazonSocial=""; 
			// With no order id in the label, nothing is added and the grid is not rebound.
			if(lblIDSolicitud.Text.Trim().Length==0) return;
				DataRow objRow;
				ListItem item= cboSolicitud.Items.FindByValue(lblIDSolicitud.Text.Trim());			
				if(item==null)
				{
					string text=lblIDIncidencia.Text.Trim()+"|"+lblIDSolicitud.Text.Trim()+"|"+lblRazonSocial.Text.Trim();
					string value=lblIDSolicitud.Text.Trim();
					item=new ListItem(text,value);
					cboSolicitud.Items.Add(item);
				}
				for(int i=0;i<cboSolicitud.Items.Count;i++)
				{
					string[] s=cboSolicitud.Items[i].Text.Split('|');
					lsNumPaquete=s[1].Trim();
					lsRazonSocial=s[2].Trim();
					DataRow drFoundResult =myTable.Rows.Find(lsNumPaquete.Trim());				
					if(drFoundResult==null)
					{
						objRow=myTable.NewRow();
						objRow["NoSolicitud"]=lsNumPaquete.Trim();
						objRow["RazonSocial"]=lsRazonSocial.Trim();
						objRow["id_incidencia"]=int.Parse(s[0].Trim());
						myTable.Rows.Add(objRow);
						lbMensaje.Text="";
					}
					else
						oPers.ShowMessage("Esta solicitud ya esta seleccionado",this);
				}			
				grSolicitudes.DataSource=myTable.DefaultView;				
				grSolicitudes.DataBind();
				objRow=null;
		}

		/// <summary>
		/// Defines the three columns of myTable. NoSolicitud is the primary key so that Rows.Find
		/// can detect duplicate orders.
		/// </summary>
		private void creatmpTabla()
		{
			DataColumn[] myPk = new DataColumn[1];
			// Returns early once rows exist, so calling it again within a request never wipes
			// selected orders.
			if (myTable.Rows.Count > 0) return; 
			myTable.Clear();
			myTable.Columns.Clear();

			DataColumn myDataColumn = new DataColumn();
			myDataColumn.DataType = System.Type.GetType("System.String");
			myDataColumn.ColumnName = "NoSolicitud";
			myDataColumn.AllowDBNull = true;
			myTable.Columns.Add(myDataColumn);
			myPk[0] =myDataColumn; 
			myTable.PrimaryKey=myPk;		                            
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
		}

		/// <summary>
		/// Fills a transport-unit dropdown with "unit vehicle-type" text and the unit id as value.
		/// The blank first item is what imgGuardar_Click treats as nothing chosen.
		/// </summary>
		private void CargaUnidades(DropDownList ocboDatos)           
		{
			ListItem li=null;
			DataSet DS=null;
			ocboDatos.Items.Clear();
			ocboDatos.Items.Add("");
			oPers.BuscaInfo();
			string str="select id_UnidadTransporte,rtrim(unt_nombre)+' '+rtrim(tv_Descripcion) from fh_Gestion..fh_transporteunidad tu"; 
			str+=" inner join fh_Gestion..fH_tipovehiculo tv on tv.id_tipovehiculo=tu.id_tipovehiculo;";
			// Runs through oBusca, which has both server and database set.
			oBusca.Sentencia=str;
			DS=oBusca.BuscaInfo();
			foreach(DataRow dr in DS.Tables[0].Rows)
			{
				li=new ListItem(dr[1].ToString().Trim(),dr[0].ToString().Trim());
				ocboDatos.Items.Add(li);
			}           
		}
		/// <summary>
		/// Generic catalog loader. It builds "select Campos from Catalago", adds the optional join
		/// and the Where criterio, and orders by the first column. Column 0 of each row becomes the
		/// value and column 1 the text, after a blank first item.
		/// </summary>
		private void  CargaCombo(DropDownList ocboDatos, string Catalago, string Campos, string Criterio,string strIner)
		{
			ListItem li=null;
			DataSet DS=null;
			ocboDatos.Items.Clear();
			ocboDatos.Items.Add("");
			// Only the operator query gets the P alias, matching the p used in its join fragment.
			if(ocboDatos.ID=="cmbOperador")
				strSQL="select "+Campos+" from "+ Catalago+" P ";
			else
				strSQL="select "+Campos+" from "+ Catalago;
			if(strIner.Trim().Length>0)
			{
				strSQL+=strIner;
			}
			if (Criterio.Trim().Length > 0)
				strSQL+=" Where "+ Criterio;
			strSQL+=" order by 1";
			// Session keys are case-insensitive, so "sservidor" reads the same entry as
			// "sServidor".
			oPers.Servidor=Session["sservidor"].ToString();
			oPers.Sentencia =strSQL;
			DS=oPers.BuscaInfo();
			foreach(DataRow dr in DS.Tables[0].Rows)
			{
				li=new ListItem(dr[1].ToString().Trim(),dr[0].ToString().Trim());
				ocboDatos.Items.Add(li);
			}           
		}

		#region Código generado por el Diseñador de Web Forms
		/// <summary>
		/// Wires the control events before the base init, then builds the connection string from
		/// the session server and database.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
			connectionString="server='"+Session["sServidor"].ToString().Trim()+"'; user id='<user>'; password='<password>'; database='"+Session["sBase"].ToString().Trim()+"'";
		}
		/// <summary>
		///		M‚todo necesario para admitir el Diseñador, no se puede modificar
		///		el contenido del mismo con el editor de código.
		/// </summary>
		private void InitializeComponent()
		{    
			this.grSolicitudes.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grSolicitudes_ItemCommand);
			this.GrSolicitudesDist.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.GrSolicitudesDist_ItemCommand);
			this.imgRegresa.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresa_Click);
			this.imgGuardar.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuardar_Click);
			this.imgAgregarSol.Click += new System.Web.UI.ImageClickEventHandler(this.imgAgregarSol_Click);
			this.imgBorrar.Click += new System.Web.UI.ImageClickEventHandler(this.imgBorrar_Click);
		}
		#endregion

		private void GrSolicitudesDist_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			
		}

		/// <summary>
		/// Keeps the requested grid page in session and rebuilds the selected-orders grid.
		/// </summary>
		private void grSolicitudes_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{			
			Session["PaginaCab"]=e.NewPageIndex;
			MuestraSolSeleccionada();
		}

		/// <summary>
		/// Validates that each dropdown has something other than its first item selected, stopping
		/// at the first failure with a message. If the manifest in session already exists, it
		/// updates the header through the stored procedure, then deletes and reinserts the details.
		/// Otherwise it creates the header and reads back the new number.
		/// </summary>
		private void imgGuardar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			int liNoManif=0;			
			if(cmbOperador.Items[0].Selected )
			{
				cmbOperador.ClearSelection();
				oPers.ShowMessage("Debe Seleccionar operador",this);
			}
			else if(cmbUnidadTransporte.Items[0].Selected )
			{
				cmbUnidadTransporte.ClearSelection();
				oPers.ShowMessage("Debe Seleccionar unidad de transporte",this);
			}
			else if(cmbZona.Items[0].Selected)
			{
				cmbZona.ClearSelection();
				oPers.ShowMessage("Debe Seleccionar Zona de entrega",this);
			}
			else if(cmbMontacarguista.Items[0].Selected)
			{
				oPers.ShowMessage("Debe seleccionar montacarguista",this);
			}
			else if(cmbAuxiliar.Items[0].Selected)
			{
				oPers.ShowMessage("Debe seleccionar un auxiliar",this);
			}
			else if(cmbEstatus.Items[0].Selected)
			{
				oPers.ShowMessage("Debe seleccionar un estatus",this);
			}else
			{
				// The existence check decides between updating (the manifest number is passed) and
				// creating (0 is passed as that argument).
				oBusca.Sentencia="select * from fhl..FH_Manifiesto where id_Manifiesto="+Session["NoManifiesto"].ToString();
				DataSet  dsman=oBusca.BuscaInfo();
				if( dsman.Tables[0].Rows.Count>0)
				{
					strSQL="exec fhl..sp_WebManifiestoAdd "+cmbOperador.SelectedItem.Value
											+ "," + Session["Entidad"].ToString()+","+cmbUnidadTransporte.SelectedItem.Value  
											+ "," + cmbZona.SelectedItem.Value+ "," +cmbTipoEnvio.SelectedValue + ","
											+ cmbMontacarguista.SelectedValue+","+cmbAuxiliar.SelectedValue+","+Session["NoManifiesto"].ToString()+","+cmbEstatus.SelectedValue;
					// Details are replaced only when the procedure reports affected rows. With no
					// count reported, the old detail rows stay as they were.
					if(EjecutaSQL()>0)
					{
						// se elimina y se vuelve a guardar.
						strSQL="delete fhl..fh_manifiestodetalle where id_Manifiesto="+Session["NoManifiesto"].ToString();
						liNoManif=EjecutaSQL();						
						GuardaDetalle(Convert.ToInt32(Session["NoManifiesto"]));
					}
				}
				else
				{					
					lbMensaje.Text="";
					liNoManif=0;					
					oBusca.Sentencia="exec fhl..sp_WebManifiestoAdd "+cmbOperador.SelectedItem.Value
								+ "," + Session["Entidad"].ToString()+","+cmbUnidadTransporte.SelectedItem.Value  
								+ "," + cmbZona.SelectedItem.Value + "," + cmbTipoEnvio.SelectedValue +"," 
								+ cmbMontacarguista.SelectedValue + "," + cmbAuxiliar.SelectedValue+","+liNoManif+","+cmbEstatus.SelectedValue;
					dsTemp=oBusca.BuscaInfo();
					if(dsTemp!=null)
					{
						// The new number comes from the "maximo" column of the procedure's first
						// row. Storing it in session makes a later save on this page take the
						// update path.
						liNoManif=Convert.ToInt32(dsTemp.Tables[0].Rows[0]["maximo"].ToString());
						Session["NoManifiesto"]=liNoManif.ToString();
						GuardaDetalle(liNoManif);						
					}
				}
			}
		}
		
		/// <summary>
		/// Runs strSQL on a new connection, closes it even when the command throws, and returns the
		/// affected-row count from ExecuteNonQuery.
		/// </summary>
		int EjecutaSQL()
		{
			IDbConnection cn=new SqlConnection(connectionString);
			IDbCommand cmdr=new SqlCommand();
			cmdr.CommandText=strSQL;
			cmdr.Connection=cn;
			int liNo=0;
			cn.Open();
			try
			{
				liNo=cmdr.ExecuteNonQuery();
			}
			finally
			{
				cn.Close();
			}
			return liNo;
		}
		
		/// <summary>
		/// Inserts one detail row per list entry, taking the order id from s[1]. Each insert
		/// computes its own key as the current maximum plus one within the same batch. Each
		/// successful insert adds 1 to liCont, so 3 entries that all insert give 3 and the success
		/// message.
		/// </summary>
		void GuardaDetalle(int NoManifiesto)
		{
			int liCont=0;	
			foreach (ListItem item in cboSolicitud.Items)
			{
				string [] s=item.Text.Split('|');
				strSQL="declare @max numeric;select @max=isnull(max(ID_ManifiestoDetalle),0)+1 from fhl..fh_manifiestoDetalle;insert into fhl..fh_manifiestoDetalle(ID_ManifiestoDetalle, id_Manifiesto,id_Entidad,id_ordendistribucion)"+
                         " values(@max,"+NoManifiesto.ToString()+","+Session["Entidad"].ToString()+","+s[1].Trim()+")";
				liCont+=EjecutaSQL();				
			}
			if(liCont==cboSolicitud.Items.Count)
				oPers.ShowMessage("Se registraron todas las solicitudes",this);
			else
				oPers.ShowMessage("No se registraron todas las solicitudes",this);
		}

		/// <summary>
		/// Clears the stored page index before moving to the manifest catalog.
		/// </summary>
		private void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			Session["PaginaCab"]="0";
			Server.Transfer("fh_catmanifiestos.aspx");
		}

		/// <summary>
		/// Rows with a single cell are ignored. Otherwise it copies the clicked row's incidencia
		/// (cell 1), order (cell 2) and name (cell 3) into the fields imgBorrar_Click uses.
		/// </summary>
		private void grSolicitudes_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			if(e.Item.Cells.Count==1)
				return;
			else
			{
				lbMensaje.Text="";
				txtAEliminar.Text=e.Item.ItemIndex.ToString();
				txtSolicitud_a_Borrar.Text=e.Item.Cells[2].Text.Trim();
				txtRazonSocial.Text=e.Item.Cells[3].Text.Trim();
				lblIDSolicitud.Text=e.Item.Cells[2].Text.Trim();
				lblIDIncidencia.Text=e.Item.Cells[1].Text.Trim();
			}
		}

		private void imgBorrar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			if(txtSolicitud_a_Borrar.Text.Trim().Length>0)
			{
				if(txtSolicitud_a_Borrar.Text.Trim().Length>0)
				{
					// An empty DataGrid cell renders as "&nbsp;"; resetting it lets the rebuilt
					// text match list entries whose name is empty.
					if(txtRazonSocial.Text.Trim()=="&nbsp;") txtRazonSocial.Text="";
					ListItem item;
					// Removal finds the item by its full "incidencia|orden|razon social" text, so
					// all three parts must match exactly.
					item=cboSolicitud.Items.FindByText(lblIDIncidencia.Text.Trim()+"|"+txtSolicitud_a_Borrar.Text.Trim()+"|"+txtRazonSocial.Text.Trim());
					if(item!=null)
					{
						cboSolicitud.Items.Remove(item);
						item=null;
					}
					// Rebuilds the grid from the reduced list. The confirmation shows whether or
					// not an entry was found.
					MuestraManDetalle();					
					oPers.ShowMessage("Se borró la solicitud "+txtSolicitud_a_Borrar.Text,this);
				}
			}
			else
				lbMensaje.Text="Debe seleccionar una solicitud";
		}

		/// <summary>
		/// Adds every checked row of the available-orders grid. The checkbox column at index 1
		/// supplies the checked row indexes, and the cells are copied into the labels
		/// MuestraSolSeleccionada reads.
		/// </summary>
		private void imgAgregarSol_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			DataGridColumn dColumn  =GrSolicitudesDist.Columns[1];
			CheckBoxColumn ckTemp=(CheckBoxColumn )dColumn;
			int[]liTemp=ckTemp.SelectedIndexes;
			foreach (int  liNum in  liTemp)
			{
				lblIDSolicitud.Text=GrSolicitudesDist.Items[liNum].Cells[8].Text.Trim();
				lblOrden.Text=GrSolicitudesDist.Items[liNum].Cells[3].Text.Trim();
				lblRazonSocial.Text=GrSolicitudesDist.Items[liNum].Cells[4].Text.Trim();
				if(lblRazonSocial.Text=="&nbsp;") lblRazonSocial.Text="";
				lblIDIncidencia.Text=GrSolicitudesDist.Items[liNum].Cells[2].Text.Trim();
				lbMensaje.Text="";				
				// Compares the row's shipping type with the selected one, ignoring case, so
				// "Foraneo" matches "FORANEO"; only matching rows are added.
				if(GrSolicitudesDist.Items[liNum].Cells[6].Text.Trim().ToUpper() == cmbTipoEnvio.SelectedItem.Text.Trim().ToUpper())
				{ 
					MuestraSolSeleccionada();
				}
				else
					oPers.ShowMessage("El tipo de envio es diferente al seleccionado",this);
			}

		}
		/// <summary>
		/// Fills cmbAuxiliar with the persons having role 21, names trimmed and the first name
		/// uppercased. The "-1" prompt item goes first only when the query returns rows. The list
		/// is not cleared, so this expects a single call per first load.
		/// </summary>
		void CargaAuxiliaresMont()
		{
			strSQL="select id_persona, ltrim(rtrim(upper(per_nombre)))+' '+ltrim(rtrim(per_Paterno))+' '+ltrim(rtrim(per_Materno)) as Operador ";
			strSQL+=" from fh_gestion..fh_persona where id_persona in (select id_persona from fh_gestion..fh_personaroll where id_roll=21)";
			oPers.Servidor=Session["sservidor"].ToString();
			oPers.Sentencia =strSQL;
			DataSet  dataSetOperador=oPers.BuscaInfo();
			if(dataSetOperador.Tables[0].Rows.Count>0)
			{
				ListItem 	item =new ListItem();
				item.Value="-1";
				item.Text="Elija una opción";
				cmbAuxiliar.Items.Add(item);
				foreach (DataRow dr in dataSetOperador.Tables[0].Rows)
				{
					item=new ListItem();
					item.Value= dr["id_persona"].ToString();
					item.Text = dr["Operador"].ToString();
					cmbAuxiliar.Items.Add(item);
				}
			}         
		}
		/// <summary>
		/// Same pattern as CargaAuxiliaresMont for cmbMontacarguista, using role 23: a "-1" prompt
		/// item first, only when rows exist, and no clearing beforehand.
		/// </summary>
		void Cargamontacarguistas()
		{
			strSQL="select id_persona, ltrim(rtrim(upper(per_nombre)))+' '+ltrim(rtrim(per_Paterno))+' '+ltrim(rtrim(per_Materno)) as Operador from fh_gestion..fh_persona";
			strSQL+=" where id_persona in (select id_persona from fh_gestion..fh_personaroll";
			strSQL+=" where id_roll=23)";
			oPers.Servidor=Session["sservidor"].ToString();
			oPers.Sentencia =strSQL;
			DataSet  dataSetOperador=oPers.BuscaInfo();
			if(dataSetOperador.Tables[0].Rows.Count>0)
			{
				ListItem 	item =new ListItem();
				item.Value="-1";
				item.Text="Elija una opción";
				cmbMontacarguista.Items.Add(item);
				foreach (DataRow dr in dataSetOperador.Tables[0].Rows)
				{
					item=new ListItem();
					item.Value= dr["id_persona"].ToString();
					item.Text = dr["Operador"].ToString();
					cmbMontacarguista.Items.Add(item);
				}
			}         
		}		
	}
}
