/*
 * Maintains outgoing orders: a header grid lists orders and a detail grid lists the products of
 * the chosen order. All reads and writes go through the stored procedure Sp_WebOrdenSalida, whose
 * first argument names the action ('ConsultaCab', 'ConsultaDet', 'GuardaCab', 'GuardaDet') and
 * whose last argument is the person id from session. Writes run through SSQL, and afterwards the
 * matching grid is reloaded through CargaGCabecera or CargaGDetalle. Session keys "OrdenSalida"
 * and "DetPageIndex" carry the chosen order and the detail page between postbacks, so Page_Load
 * can rebuild both grids before the click handlers run.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace BrataTo

{
	public class FH_OrdenSalida : System.Web.UI.Page
	{
		#region Declaración de variables
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.Label label5;
		protected System.Web.UI.WebControls.Label label1;
		protected System.Web.UI.WebControls.Label label6;
		protected System.Web.UI.WebControls.Label label3;
		protected System.Web.UI.WebControls.TextBox Ed_Orden;
		protected System.Web.UI.WebControls.TextBox Ed_FechaSolEnt;
		protected System.Web.UI.WebControls.Label label7;
		protected System.Web.UI.WebControls.TextBox Ed_BuscarOrden;
		protected System.Web.UI.WebControls.Label lbProducto;
		protected System.Web.UI.WebControls.Label lbEstatus;
		protected System.Web.UI.WebControls.Label lbCantidad;
		protected System.Web.UI.WebControls.TextBox Ed_Producto;
		protected System.Web.UI.WebControls.TextBox Ed_Cantidad;
		DataSet dsTemp;
		/// <summary>
		/// Server, database and person id are read from session at the start of every request in
		/// Page_Load, and every handler below relies on those values already being set.
		/// </summary>
		string lsServidor;
		string lsBase;
		string lsIdPersona;
		protected TMSWebControls.DatePicker da_FechaEntrega;
		protected System.Web.UI.WebControls.ImageButton imgBuscaOrden;
		protected System.Web.UI.WebControls.ImageButton imgMuestraTodo;
		protected System.Web.UI.WebControls.ImageButton ImgbuscaProd;
		protected System.Web.UI.WebControls.ImageButton imgGuardaCabecera;
		protected System.Web.UI.WebControls.ImageButton imgGuardaDetalle;
		protected System.Web.UI.WebControls.DataGrid Gr_Cabecera;
		protected System.Web.UI.WebControls.DataGrid Gr_Detalle;
		protected System.Web.UI.WebControls.Label lbBuscarProducto;
		protected System.Web.UI.WebControls.TextBox Ed_BuscarProducto;
		protected System.Web.UI.WebControls.ImageButton imgBuscarProducto;
		protected System.Web.UI.WebControls.ImageButton imgMuestraTodoDetalle;
		protected System.Web.UI.WebControls.Label lbMensaje;
		protected System.Web.UI.WebControls.DropDownList cmbProcedimiento;
		protected System.Web.UI.WebControls.DropDownList cmbEstatus;
		protected System.Web.UI.WebControls.DropDownList cmbProducto;
		protected System.Web.UI.WebControls.DropDownList cmbEstatusDetalle;
		#endregion

		#region Page Load
		protected void Page_Load(object sender, System.EventArgs e)
		{
			lbMensaje.Text="";
			// If any of these session keys is missing, ToString throws, so the page only works
			// inside a session that an earlier page has filled.
			lsServidor = Session["sServidor"].ToString();
			lsBase = Session["sBase"].ToString();
			lsIdPersona = Session["Id_persona"].ToString();


			// The orders shown are those of the search box, so a row chosen after a search is the one shown.
			CargaGCabecera(lsServidor,lsBase,"Sp_WebOrdenSalida 'ConsultaCab','"+Ed_BuscarOrden.Text.Trim().Replace("'","''")+"',0,0,0,0,'',0,"+lsIdPersona);

			// The combos are filled only on the first request. On postbacks they keep their items
			// and selections between requests.
			if (!IsPostBack)
			{
				lbTitulo.Text=Convert.ToString(Session["sTitulo"]);
				LlenaComboEstatus();
				LlenaComboEstatusDetalle();
				LlenaComboProductos();
				LlenaComboProcedimiento();

				// An empty string means no order has been chosen yet. The postback branch below
				// tests for exactly that value.
				Session.Add("OrdenSalida","");
				Session.Add("DetPageIndex","0");
			}
			else
			{
				// Once an order is chosen, each postback reloads its lines at the detail page
				// index stored in session.
				if (Session["OrdenSalida"].ToString()!="")
				{
					CargaGDetalle(lsServidor,lsBase,"Sp_WebOrdenSalida 'ConsultaDet','"+Session["OrdenSalida"].ToString()+"',0,0,'',0,'',0,"+lsIdPersona);
				}
				else
				{
				}
			}
		}
		#endregion

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent attaches every handler before base.OnInit runs, so the handlers are
		/// in place before postback events are raised.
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
		/// Método necesario para admitir el Diseñador. No se puede modificar
		/// el contenido del método con el editor de código.
		/// </summary>
		private void InitializeComponent()
		{    
			this.da_FechaEntrega.OnClick += new TMSWebControls.DatePicker.CalendarDelegate(this.da_FechaEntrega_OnClick);
			this.imgGuardaCabecera.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuardaCabecera_Click);
			this.Gr_Cabecera.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.Gr_Cabecera_ItemCommand);
			this.Gr_Cabecera.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.Gr_Cabecera_PageIndexChanged);
			this.imgBuscaOrden.Click += new System.Web.UI.ImageClickEventHandler(this.imgBuscaOrden_Click);
			this.imgMuestraTodo.Click += new System.Web.UI.ImageClickEventHandler(this.imgMuestraTodo_Click);
			this.ImgbuscaProd.Click += new System.Web.UI.ImageClickEventHandler(this.ImgbuscaProd_Click);
			this.imgGuardaDetalle.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuardaDetalle_Click);
			this.Gr_Detalle.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.Gr_Detalle_ItemCommand);
			this.Gr_Detalle.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.Gr_Detalle_PageIndexChanged);
			this.imgBuscarProducto.Click += new System.Web.UI.ImageClickEventHandler(this.imgBuscarProducto_Click);
			this.imgMuestraTodoDetalle.Click += new System.Web.UI.ImageClickEventHandler(this.imgMuestraTodoDetalle_Click);

		}
		#endregion

		
		#region SSQL
		/// <summary>
		/// Opens a new connection for each call, built from the server and database arguments plus
		/// the credentials in appSettings. It runs the statement and discards any result rows.
		/// </summary>
		private void SSQL(string fsServidor,string fsBase, string fsSentencia)
		{
			System.Data.SqlClient.SqlConnection Conn= new System.Data.SqlClient.SqlConnection("server="+fsServidor+";uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + ";pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + ";database="+fsBase);
			System.Data.SqlClient.SqlCommand    Cmd = new System.Data.SqlClient.SqlCommand(fsSentencia, Conn);
			Conn.Open();
			Cmd.ExecuteNonQuery();
			Conn.Close();
		}
		#endregion
		private void LlenaComboProcedimiento()
		{
			string lsQry;		
			lsQry = "select Id_procedimiento,Pro_Nombre from FH_Gestion..Fh_Procedimiento  with (nolock) ";
			cmbProcedimiento.DataTextField="Pro_Nombre";
			cmbProcedimiento.DataValueField="Id_procedimiento";
			cmbProcedimiento.DataSource=SylaLio.clsPersLorraVio.BuscaInfoTabla(lsServidor,lsBase,lsQry).DefaultView;
			// This is the page's DataBind, so it also rebinds every other control that already has
			// a data source, including the header grid bound in Page_Load.
			DataBind();
			
		}

		private void LlenaComboEstatus()
		{
			string lsQry;		
			// Both status combos read the same list, so a status valid for a header is also
			// offered for a detail line.
			lsQry = "select Id_estatus,Est_Nombre  from FH_Gestion..Fh_estatus  with (nolock) Where Id_estatus <> 3";
			cmbEstatus.DataTextField="Est_Nombre";
			cmbEstatus.DataValueField="Id_estatus";
			cmbEstatus.DataSource=SylaLio.clsPersLorraVio.BuscaInfoTabla(lsServidor,lsBase,lsQry).DefaultView;
			DataBind();
			
		}

		private void LlenaComboEstatusDetalle()
		{
			string lsQry;		
			lsQry = "select Id_estatus,Est_Nombre  from FH_Gestion..Fh_estatus  with (nolock) Where Id_estatus <> 3";
			cmbEstatusDetalle.DataTextField="Est_Nombre";
			cmbEstatusDetalle.DataValueField="Id_estatus";
			cmbEstatusDetalle.DataSource=SylaLio.clsPersLorraVio.BuscaInfoTabla(lsServidor,lsBase,lsQry).DefaultView;
			DataBind();
			
		}

		private void LlenaComboProductos()
		{
			string lsQry;
			// The display text is the trimmed key padded with spaces and cut to 20 characters,
			// then two spaces, then the description. For example, key "AB12" becomes "AB12" plus
			// 16 spaces, plus 2 spaces, plus the description. The union adds a row whose value is
			// 'Sin Seleccion', which the handlers below select when a key is not found. "Order by
			// 3" sorts on that display text.
			lsQry="SELECT p.producto, ltrim(rtrim(claveproducto)) ClaveProducto,Substring(ltrim(rtrim(claveproducto))+'                    ',1,20) + '  ' +ip.descripcion Descripcion FROM producto p  with (nolock)  INNER JOIN idiomaproducto ip  with (nolock) ON p.producto = ip.producto "+
					 "Union Select 88888,'Sin Seleccion','Sin Seleccion' Order by 3";
			cmbProducto.DataTextField="descripcion";
			cmbProducto.DataValueField="claveproducto";
			cmbProducto.DataSource=SylaLio.clsPersLorraVio.BuscaInfoTabla(lsServidor,lsBase,lsQry).DefaultView;
			DataBind();
			if (cmbProducto.SelectedItem != null)
			{
				// Takes the leading characters of the selected item's padded label, the part that
				// holds the product key.
				Ed_Producto.Text=cmbProducto.SelectedItem.Text.Substring(0,19);
			}

		}
		#region GR_Cabecera

		/// <summary>
		/// Expects cell 0 to hold the order key, cell 1 the procedure id, cell 2 the status id and
		/// cell 6 the requested delivery date. Pager rows carry none of these, so they are ignored.
		/// </summary>
		private void Gr_Cabecera_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			string lsdb;
			if (e.Item.ItemType == ListItemType.Pager)
			{
				return;
			}
			lsdb=e.Item.Cells[0].Text;
			Session.Add("OrdenSalida",lsdb);
			Session.Add("Accion","GCabecera");
			cmbProcedimiento.ClearSelection();
			// FindByValue returns null when the procedure id is missing from the combo, so this
			// line requires every listed order's procedure to be among the combo items.
			cmbProcedimiento.Items.FindByValue(e.Item.Cells[1].Text).Selected=true;
			cmbEstatus.ClearSelection();
			// A posted order (status 3) has no entry in the list of statuses.
			if (cmbEstatus.Items.FindByValue(e.Item.Cells[2].Text) != null) cmbEstatus.Items.FindByValue(e.Item.Cells[2].Text).Selected=true;
			da_FechaEntrega.EditText="";
			Ed_FechaSolEnt.Text="";
			// The DataGrid renders an empty cell as "&nbsp;". In that case both date fields stay
			// blank instead of receiving that markup.
			if (e.Item.Cells[6].Text != "&nbsp;")
			{
				da_FechaEntrega.EditText=e.Item.Cells[6].Text;
				Ed_FechaSolEnt.Text=e.Item.Cells[6].Text;
			}
			
			Ed_Orden.Text=e.Item.Cells[0].Text;

			// The detail page resets to the first page, so a page number left from an earlier
			// order does not carry over.
			Session.Add("DetPageIndex","0");
			CargaGDetalle(lsServidor,lsBase,"Sp_WebOrdenSalida 'ConsultaDet','"+e.Item.Cells[0].Text+"',0,0,'',0,'',0,"+lsIdPersona);
		}
		#endregion

		#region CargaGDetalle
		private void CargaGDetalle(string fsServidor, string fsBase, string fsQry)
		{
			// lbProducto serves as the flag here: the detail editing controls are hidden until the
			// first detail load and stay visible afterwards.
			if (!lbProducto.Visible)
			{
				lbProducto.Visible=true;
				lbEstatus.Visible=true;
				lbCantidad.Visible=true;
				Ed_Producto.Visible=true;
				cmbProducto.Visible=true;
				cmbEstatusDetalle.Visible=true;
				Ed_Cantidad.Visible=true;
				imgGuardaDetalle.Visible=true;
				lbBuscarProducto.Visible=true;
				Ed_BuscarProducto.Visible=true;
				imgMuestraTodoDetalle.Visible=true;
				ImgbuscaProd.Visible=true;
				imgBuscarProducto.Visible=true;
			}

			// The page index is set before binding, so the grid renders the page last stored in
			// session.
			Gr_Detalle.CurrentPageIndex=Convert.ToInt32(Session["DetPageIndex"].ToString());
			Gr_Detalle.DataSource=SylaLio.clsPersLorraVio.BuscaInfoTabla(fsServidor,fsBase,fsQry).DefaultView;
			DataBind();
		}
		#endregion

		#region CargaGCabecera
		private void CargaGCabecera(string fsServidor, string fsBase, string fsQry)
		{
			Gr_Cabecera.Visible=true;
			Gr_Cabecera.DataSource=SylaLio.clsPersLorraVio.BuscaInfoTabla(fsServidor,fsBase,fsQry).DefaultView;
			DataBind();
		}
		#endregion

		private void button1_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Cell 0 holds the product key and cell 1 the line's status. The key must match a combo
		/// value, which is the trimmed product key.
		/// </summary>
		private void Gr_Detalle_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			string lsdbcp;
			if (e.Item.ItemType == ListItemType.Pager)
			{
				return;
			}
			lsdbcp=e.Item.Cells[0].Text;
			Session.Add("OrdenSalidaDetalleProducto",lsdbcp);
			Session.Add("Accion","GDetalle");

			cmbProducto.ClearSelection();
			if (cmbProducto.Items.FindByValue(e.Item.Cells[0].Text)!=null)
			{
				cmbProducto.Items.FindByValue(lsdbcp).Selected=true;
				Ed_Producto.Text=cmbProducto.SelectedValue.ToString();
				// A blank status cell leaves the previous status selection in place.
				if (e.Item.Cells[1].Text != "" && e.Item.Cells[1].Text != "&nbsp;")
				{
					cmbEstatusDetalle.ClearSelection();
					cmbEstatusDetalle.Items.FindByValue(e.Item.Cells[1].Text).Selected=true;
				}
			}
			else
			{
				// When the product key is not among the combo items, the 'Sin Seleccion' entry is
				// chosen and both edit boxes are cleared.
				cmbProducto.Items.FindByValue("Sin Seleccion").Selected=true;
				Ed_Producto.Text="";
				Ed_Cantidad.Text="";
			}
		}

		#region Botones aparte
		private void da_FechaEntrega_OnClick(Object Sender, DateTime date)
		{
			// imgGuardaCabecera_Click reads the date from Ed_FechaSolEnt, so a date picked in the
			// calendar only reaches the save after this copy.
			Ed_FechaSolEnt.Text=da_FechaEntrega.EditText.ToString();
		}
		#endregion

		#region Combos aparte
		protected void cmbProducto_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// imgGuardaDetalle_Click reads the product key from Ed_Producto, not from the combo.
			Ed_Producto.Text=cmbProducto.SelectedValue.ToString();
			
		}
		#endregion

		#region ImageButton aparte
		/// <summary>
		/// Works in the opposite direction from cmbProducto_SelectedIndexChanged: it selects the
		/// combo item whose value equals the typed key.
		/// </summary>
		private void ImgbuscaProd_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			cmbProducto.ClearSelection();
			string lsProd;
			lsProd=Ed_Producto.Text;
			if ( cmbProducto.Items.FindByValue(lsProd)!=null)
			{
				cmbProducto.Items.FindByValue(lsProd).Selected=true;
			}
			else
			{
				cmbProducto.Items.FindByValue("Sin Seleccion").Selected=true;
				Ed_Producto.Text="";
				Ed_Cantidad.Text="";
			}

		}
		private void imgBuscaOrden_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// An empty search does nothing here. Page_Load has already bound the header grid with
			// the same empty filter.
			if (Ed_BuscarOrden.Text.Trim() == "")
			{
			}
			else
			{
				CargaGCabecera(lsServidor,lsBase,"Sp_WebOrdenSalida 'ConsultaCab','"+Ed_BuscarOrden.Text.Trim().Replace("'","''")+"',0,0,0,0,'',0,"+lsIdPersona);
				Session.Add("DetPageIndex","0");
				// The search text is also used as the order key for the detail grid, so the detail
				// grid shows lines only when the search text is a complete order key.
				CargaGDetalle(lsServidor,lsBase,"Sp_WebOrdenSalida 'ConsultaDet','"+Ed_BuscarOrden.Text.Trim()+"',0,0,'',0,'',0,"+lsIdPersona);
			}
		}

		private void imgBuscarProducto_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// The product search text goes in the fifth argument, the same position a product key
			// takes when a line is saved.
			CargaGDetalle(lsServidor,lsBase,"Sp_WebOrdenSalida 'ConsultaDet','"+Ed_Orden.Text.Trim()+"',0,0,'"+Ed_BuscarProducto.Text+"',0,'',0,"+lsIdPersona);
		}

		private void imgGuardaDetalle_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// The checks run in order and only the first failure is shown. The quantity must parse
			// under the invariant culture with only a sign and a decimal point allowed: "12.5" and
			// "-3" pass, while "12,5", "1,000" and "1e3" fail.
			decimal ldCantidad;
			if (Ed_Producto.Text.Trim() == "")
			{
				lbMensaje.Text="Es necesario establecer el producto";
			}
			else if ( Ed_Cantidad.Text.Trim() == "")
			{
				lbMensaje.Text="Es necesario establecer la cantidad";
			}
			else if (!decimal.TryParse(Ed_Cantidad.Text.Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out ldCantidad))
			{
				lbMensaje.Text="Es necesario establecer la cantidad";
			}
			else if (Ed_Orden.Text.Trim() == "")
			{
				lbMensaje.Text="Es necesario seleccionar la orden de salida";
			}
			else
			{
				// The quantity is placed into the statement as the trimmed text that passed the
				// check above. The line's status comes from the detail status combo.
				SSQL(lsServidor,lsBase,"Sp_WebOrdenSalida 'GuardaDet','"+Ed_Orden.Text.Trim().Replace("'","''")+"',0,0,'"+Ed_Producto.Text.Replace("'","''")+"',"+Ed_Cantidad.Text.Trim()+",'',"+cmbEstatusDetalle.SelectedValue.ToString()+","+lsIdPersona);
				CargaGDetalle(lsServidor,lsBase,"Sp_WebOrdenSalida 'ConsultaDet','"+Ed_Orden.Text.Trim()+"',0,0,'',0,'',0,"+lsIdPersona);
			}
		}

		private void imgGuardaCabecera_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			if (Ed_Orden.Text.Trim() == "")
			{
				lbMensaje.Text="Es necesario establecer la orden de salida";
			}
			else
			{
				string lsFecha;
				lsFecha=Ed_FechaSolEnt.Text;
				// The procedure and the status come from the combos' selected values. The date is
				// passed as text exactly as it appears in Ed_FechaSolEnt.
				SSQL(lsServidor,lsBase," Sp_WebOrdenSalida 'GuardaCab','"+Ed_Orden.Text.Replace("'","''")+"',"+cmbProcedimiento.SelectedValue.ToString()+" ,"+cmbEstatus.SelectedValue.ToString()+",0,0,'"+lsFecha.Replace("'","''")+"',0,"+lsIdPersona);
				// The search box is cleared so the next Page_Load lists all orders, matching the
				// unfiltered reload on the following line.
				Ed_BuscarOrden.Text="";
				CargaGCabecera(lsServidor,lsBase,"Sp_WebOrdenSalida 'ConsultaCab','',0,0,0,0,'',0,"+lsIdPersona);
			}
		}

		private void imgMuestraTodoDetalle_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
	
			// Reloads the current order's lines without the product filter.
			CargaGDetalle(lsServidor,lsBase,"Sp_WebOrdenSalida 'ConsultaDet','"+Ed_Orden.Text+"',0,0,'',0,'',0,"+lsIdPersona);
		}

		#region Boton Muestra todo
		private void imgMuestraTodo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// The search box is cleared as well, since Page_Load applies its text as the filter on
			// every postback.
			Ed_BuscarOrden.Text="";
			CargaGCabecera(lsServidor,lsBase,"Sp_WebOrdenSalida 'ConsultaCab','',0,0,0,0,'',0,"+lsIdPersona);
		}
		#endregion
		#endregion
		#region Grids
		#region Gr_Cabecera
		private void Gr_Cabecera_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			Gr_Cabecera.CurrentPageIndex = e.NewPageIndex;
			// Reloads with an empty filter, so after paging the grid shows pages of all orders.
			CargaGCabecera(lsServidor,lsBase,"Sp_WebOrdenSalida 'ConsultaCab','',0,0,0,0,'',0,"+lsIdPersona);
			Gr_Cabecera.DataBind();
		}
		#endregion
		#region Gr_Detalle
		private void Gr_Detalle_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			Gr_Detalle.CurrentPageIndex = e.NewPageIndex;
			// Stores the new page in session, because CargaGDetalle and Page_Load take the detail
			// page index from there rather than from the grid.
			Session.Add("DetPageIndex",Gr_Detalle.CurrentPageIndex.ToString());
			CargaGDetalle(lsServidor,lsBase,"Sp_WebOrdenSalida 'ConsultaDet','"+Ed_Orden.Text+"',0,0,'',0,'',0,"+lsIdPersona);
			Gr_Detalle.DataBind();
		}
		#endregion
		#endregion
	}
}
