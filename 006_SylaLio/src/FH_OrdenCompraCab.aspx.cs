/*
 * Lists the purchase orders of the warehouse chosen in cmbAlmacen in Gr_Cabecera, filtered by the
 * search box. The new, edit and lines buttons store values in Session and redirect to the edit or
 * detail page. Page_Load loads the message list on every request, but binds the warehouse list and
 * the grid only on the first request, so on a postback the grid is rebuilt from view state and the
 * checkbox column can report what was ticked. Every query goes through Consulta, which connects to
 * the server and database kept in Session.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Threading;
using System.Web.UI.WebControls;
using DataGridControls;

namespace SylaLio
{
	/// <summary>
	/// Ordenes de compra de la cuenta por almacen: nueva, editar la cabecera y sus partidas.
	/// </summary>
	public class FH_OrdenCompraCab : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
		protected System.Web.UI.WebControls.DropDownList cmbAlmacen;
		protected System.Web.UI.WebControls.TextBox Ed_BuscarOrden;
		protected System.Web.UI.WebControls.ImageButton imgBuscaOrden;
		protected System.Web.UI.WebControls.ImageButton imgNuevo;
		protected System.Web.UI.WebControls.ImageButton imgEdit;
		protected System.Web.UI.WebControls.ImageButton imgPartidas;
		protected System.Web.UI.WebControls.DataGrid Gr_Cabecera;

		private clsPersLorraVio oPers = new clsPersLorraVio();
		private clsMensajes oMensajes = new clsMensajes();

		private void Page_Load(object sender, System.EventArgs e)
		{
			// A missing "lang" entry in Session throws here, and it throws again in
			// InitializeCulture, which runs before this.
			oMensajes.Idioma = Session["lang"].ToString();
			oMensajes.Pagina = "FH_OrdenCompraCab";
			oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);
			if (!IsPostBack)
			{
				cmbAlmacen.DataTextField = "Descripcion";
				cmbAlmacen.DataValueField = "Almacen";
				cmbAlmacen.DataSource = Consulta(Session, "select Almacen, Descripcion from Almacen order by Descripcion");
				cmbAlmacen.DataBind();
				// The grid is bound after the warehouse list, so on the first load SelectedValue
				// is the first warehouse in description order.
				CargaGCabecera();
			}
		}

		protected override void InitializeCulture()
		{
			string lsV = Session["lang"].ToString();
			// An empty language keeps the server's culture. CreateSpecificCulture turns a neutral
			// code into a specific culture, so dates and numbers can be formatted.
			if (lsV != "")
			{
				Thread.CurrentThread.CurrentUICulture = new CultureInfo(lsV);
				Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(lsV);
			}
		}

		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.imgBuscaOrden.Click += new System.Web.UI.ImageClickEventHandler(this.imgBuscaOrden_Click);
			this.imgNuevo.Click += new System.Web.UI.ImageClickEventHandler(this.imgNuevo_Click);
			this.imgEdit.Click += new System.Web.UI.ImageClickEventHandler(this.imgEdit_Click);
			this.imgPartidas.Click += new System.Web.UI.ImageClickEventHandler(this.imgPartidas_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		internal static DataTable Consulta(System.Web.SessionState.HttpSessionState foSesion, string fsQry, params object[] foValores)
		{
			SqlDataAdapter loDa = new SqlDataAdapter(fsQry, "server='" + foSesion["sServidor"].ToString().Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + foSesion["sBase"].ToString().Trim() + "'");
			for (int i = 0; i < foValores.Length; i++)
				loDa.SelectCommand.Parameters.AddWithValue("@p" + i, foValores[i]);
			DataTable loTabla = new DataTable();
			loDa.Fill(loTabla);
			return loTabla;
		}

		private void CargaGCabecera()
		{
			// An empty search (@p1) returns every order of the warehouse. Otherwise it matches the
			// exact order number or any reference containing the text.
			Gr_Cabecera.DataSource = Consulta(Session, "select o.Id_Incidencia, o.Oco_Orden, o.Oco_Fecha Fecha, e.Est_Nombre Estatus, o.Oco_Referencia, a.Descripcion, o.Id_OrdenCompra, o.Almacen " +
				"from OrdenCompra o inner join Almacen a on a.Almacen = o.Almacen left join FH_Gestion..Fh_Estatus e on e.Id_Estatus = o.Id_Estatus " +
				"where o.Almacen = @p0 and (@p1 = '' or o.Oco_Orden = @p1 or o.Oco_Referencia like '%' + @p1 + '%') order by o.Id_OrdenCompra desc",
				cmbAlmacen.SelectedValue, Ed_BuscarOrden.Text.Trim());
			Gr_Cabecera.DataBind();
		}

		private void imgBuscaOrden_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			CargaGCabecera();
		}

		private void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Session.Add replaces an existing key, so values left by an earlier edit are
			// overwritten with zero ids and the current warehouse.
			Session.Add("Accion", "INSERT");
			Session.Add("Id_OrdenCompra", "0");
			Session.Add("Id_Incidencia", "0");
			Session.Add("Id_Almacen", cmbAlmacen.SelectedValue);
			Response.Redirect("FH_OrdenCompraCabEdit.aspx");
		}

		// Deja en sesion la orden marcada; false si no hay exactamente una.
		private bool Selecciona()
		{
			// Column 0 must be the CheckBoxColumn, or the cast throws. SelectedIndexes walks the
			// grid on every read, and it is read twice here.
			CheckBoxColumn ChkId = (CheckBoxColumn)Gr_Cabecera.Columns[0];
			if (ChkId.SelectedIndexes.Length != 1)
			{
				oPers.ShowMessage(oMensajes.Aviso("Err_SelOrdCompra", CBO_Mensajes), this);
				return false;
			}
			DataGridItem loRow = Gr_Cabecera.Items[ChkId.SelectedIndexes[0]];
			// Cells 1, 2, 7 and 8 are read by position, so the grid's column order must keep these
			// positions.
			Session.Add("Id_Incidencia", loRow.Cells[1].Text.Trim());
			Session.Add("Oco_OrdenCompra", loRow.Cells[2].Text.Trim());
			Session.Add("Id_OrdenCompra", loRow.Cells[7].Text.Trim());
			Session.Add("Id_Almacen", loRow.Cells[8].Text.Trim());
			// Status 3 stores PROCESADA and any other status stores PENDIENTE. If the order no
			// longer exists, Rows[0] throws.
			Session.Add("StatusAsn", Consulta(Session, "select case when Id_Estatus = 3 then 'PROCESADA' else 'PENDIENTE' end from OrdenCompra where Id_OrdenCompra = @p0", loRow.Cells[7].Text.Trim()).Rows[0][0]);
			return true;
		}

		private void imgEdit_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// When the selection is not exactly one row, a message has already been shown and
			// Session is left unchanged.
			if (!Selecciona()) return;
			Session.Add("Accion", "EDIT");
			Response.Redirect("FH_OrdenCompraCabEdit.aspx");
		}

		private void imgPartidas_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			if (!Selecciona()) return;
			Response.Redirect("FH_OrdenCompraDet.aspx");
		}
	}
}
