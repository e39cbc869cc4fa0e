/*
 * Adds a line to the purchase order in Session["Id_OrdenCompra"], or edits one. In EDIT mode the
 * first request fills the fields from the line of Session["Id_Producto"]. Saving checks the
 * quantity and cost, then calls Sp_WebOrdenCompraDetEdit through FH_OrdenCompraCab.Consulta. On
 * success it returns to FH_OrdenCompraDet. Session["lang"] sets both the message language and the
 * thread culture, and InitializeCulture runs before OnInit and Page_Load.
 */
using System;
using System.Data;
using System.Globalization;
using System.Threading;

namespace SylaLio
{
	/// <summary>
	/// Agrega (Accion NUEVO) o cambia (Accion EDIT, la partida elegida en FH_OrdenCompraDet) una partida de la orden de compra en sesion.
	/// </summary>
	public class FH_OrdenCompraDetEdit : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
		protected System.Web.UI.WebControls.TextBox Ed_Producto;
		protected System.Web.UI.WebControls.TextBox Ed_Cantidad;
		protected System.Web.UI.WebControls.TextBox Ed_Costo;
		protected System.Web.UI.WebControls.DropDownList cmbTipoSurtido;
		protected System.Web.UI.WebControls.ImageButton imgGuarda;
		protected System.Web.UI.WebControls.ImageButton imgRegresa;

		private clsPersLorraVio oPers = new clsPersLorraVio();
		private clsMensajes oMensajes = new clsMensajes();

		private void Page_Load(object sender, System.EventArgs e)
		{
			oMensajes.Idioma = Session["lang"].ToString();
			oMensajes.Pagina = "FH_OrdenCompraDetEdit";
			// Runs on every request, postbacks included, before imgGuarda_Click passes
			// CBO_Mensajes to Aviso.
			oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);
			// Filling only on the first request matters because Page_Load runs before the click
			// handler. Refilling on the save postback would overwrite the user's edits. NUEVO
			// leaves the fields blank.
			if (!IsPostBack && Session["Accion"].ToString() == "EDIT")
			{
				DataTable loTabla = FH_OrdenCompraCab.Consulta(Session, "select p.ClaveProducto, d.Ocd_Cantidad, d.Ocd_Costo, d.Ocd_TipoSurtido from OrdenCompraDetalle d inner join Producto p on p.Producto = d.Producto " +
					"where d.Id_OrdenCompra = @p0 and d.Producto = @p1", Session["Id_OrdenCompra"].ToString(), Convert.ToString(Session["Id_Producto"]));
				if (loTabla.Rows.Count > 0)
				{
					Ed_Producto.Text = loTabla.Rows[0][0].ToString().Trim();
					// The line is found by its product, so the key is locked while editing.
					Ed_Producto.ReadOnly = true;
					Ed_Cantidad.Text = loTabla.Rows[0][1].ToString();
					Ed_Costo.Text = loTabla.Rows[0][2].ToString();
					// Requires the stored code to be one of cmbTipoSurtido's values, because the
					// setter throws otherwise.
					cmbTipoSurtido.SelectedValue = loTabla.Rows[0][3].ToString();
				}
			}
		}

		protected override void InitializeCulture()
		{
			string lsV = Session["lang"].ToString();
			if (lsV != "")
			{
				Thread.CurrentThread.CurrentUICulture = new CultureInfo(lsV);
				// CurrentCulture needs a specific culture, and it governs decimal.TryParse in
				// imgGuarda_Click. For example, "es" gives es-ES, so "12,50" parses as 12.50.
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
			this.imgGuarda.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuarda_Click);
			this.imgRegresa.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresa_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		private void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			int liCantidad;
			decimal ldCosto;
			// Sp_WebOrdenCompraDetEdit devuelve 0 si la clave no es de un producto.
			if (!int.TryParse(Ed_Cantidad.Text.Trim(), out liCantidad) || liCantidad <= 0 || !decimal.TryParse(Ed_Costo.Text.Trim(), out ldCosto)
				|| Convert.ToInt32(FH_OrdenCompraCab.Consulta(Session, "exec Sp_WebOrdenCompraDetEdit @p0, @p1, @p2, @p3, @p4", Session["Id_OrdenCompra"].ToString(), Ed_Producto.Text.Trim(), liCantidad, ldCosto, cmbTipoSurtido.SelectedValue).Rows[0][0]) == 0)
			{
				oPers.ShowMessage(oMensajes.Aviso("Err_Partida", CBO_Mensajes), this);
				return;
			}
			Response.Redirect("FH_OrdenCompraDet.aspx");
		}

		private void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			Response.Redirect("FH_OrdenCompraDet.aspx");
		}
	}
}
