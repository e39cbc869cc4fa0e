/*
 * Lists the series recorded for one product of an inbound order and passes the chosen one to the
 * edit page. On the first request, the order and product from session fill the title and a
 * parameterized query whose rows are bound to the grid. Postbacks skip the query and keep the grid
 * from view state. A grid command stores the first cell of the clicked row in Session["Serie"] and
 * redirects to FH_OrdenEntradaDetSerieEdit.aspx, and InitializeCulture applies the session
 * language before any of this runs.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Threading;

namespace SylaLio
{
	/// <summary>
	/// Series de un producto de la orden de entrada; al elegir una se edita su job.
	/// </summary>
	public class FH_OrdenEntradaDetSerie : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.DataGrid Gr_Detalle;

		private void Page_Load(object sender, System.EventArgs e)
		{
			string lsOrden = Session["Id_OrdenEntrada"].ToString().Trim();
			string lsProducto = Session["Producto"].ToString().Trim();
			if (!IsPostBack)
			{
				lbTitulo.Text = "Series de la Orden de Entrada " + lsOrden + " del producto " + lsProducto;
				// Rows whose series is null, empty or only spaces are left out, so every listed
				// row has a series to pick; both session values go in as parameters rather than as
				// text in the query.
				SqlDataAdapter loDa = new SqlDataAdapter("select Oed_Serie Serie, Oed_Job Job from OrdenEntradaDetalle where ID_OrdenEntrada = @Orden and Producto = @Producto and ltrim(rtrim(isnull(Oed_Serie, ''))) <> '' order by Oed_Serie",
					"server='" + Session["sServidor"].ToString().Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim() + "'");
				loDa.SelectCommand.Parameters.AddWithValue("@Orden", lsOrden);
				loDa.SelectCommand.Parameters.AddWithValue("@Producto", lsProducto);
				DataTable loTabla = new DataTable();
				loDa.Fill(loTabla);
				Gr_Detalle.DataSource = loTabla;
				Gr_Detalle.DataBind();
			}
		}

		protected override void InitializeCulture()
		{
			string lsV = Session["lang"].ToString();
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
			this.Gr_Detalle.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.Gr_Detalle_ItemCommand);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		private void Gr_Detalle_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			Session.Add("Serie", e.Item.Cells[0].Text.Trim());
			Response.Redirect("FH_OrdenEntradaDetSerieEdit.aspx");
		}
	}
}
