/*
 * Shows the detail rows of one procedure. On the first request it takes the procedure id from
 * HttpContext.Items, which only the same request can fill, such as a page that hands over with
 * Server.Transfer. It uses that id to fill grdProcesos and stores it in lblNoProcedimiento. On
 * later postbacks that label is where the id comes from: the new button puts it back into Items
 * and transfers to the edit page. Selecting a grid row copies that row's second cell into
 * lblProceso.
 */
namespace SylaLio
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	

	public class fh_ProcedimientoDetalle : System.Web.UI.Page
	{
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.DataGrid grdProcesos;
        protected System.Web.UI.WebControls.ImageButton imgNuevo;
        protected System.Web.UI.WebControls.Label lblNoProcedimiento;
        protected System.Web.UI.WebControls.Label lblProceso;

        private clsPersMenus oPers = new clsPersMenus();

        /// <summary>
        /// Procedimientos de seguridad e higiene
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Items lasts for one request only, so on a postback the id is gone. The grid and
            // label keep their contents from the first load instead.
            if (!Page.IsPostBack)
            {
                // Servidor is assigned before MuestraProcedimientoDetalle is called.
                oPers.Servidor = Session["sServidor"].ToString();
                HttpContext x = HttpContext.Current;
                // If the id was not put in Items, the indexer yields null and ToString throws.
                oPers.MuestraProcedimientoDetalle(x.Items["id_Procedimiento"].ToString(), grdProcesos);
                lblNoProcedimiento.Text = x.Items["id_Procedimiento"].ToString();
            }
         }

		#region Código generado por el Diseñador de Web Forms
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Método necesario para admitir el Diseñador. No se puede modificar
		///		el contenido del método con el editor de código.
		/// </summary>
		private void InitializeComponent()
        {
            this.grdProcesos.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grdProcesos_ItemCommand);
            imgNuevo.Click += new System.Web.UI.ImageClickEventHandler(this.imgNuevo_Click); ;


		}
		#endregion

        private void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
        }
        /// <summary>
        /// Procedimientos de seguridad e higiene
        /// </summary>
        private void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            HttpContext x = HttpContext.Current;
            // Server.Transfer keeps the same HttpContext, so the target page can read this entry.
            x.Items.Add("id_Procedimiento", lblNoProcedimiento.Text);
            Server.Transfer("fh_EditProcedimientoDet.aspx");
        }

        private void grdProcesos_ItemCommand(object source, DataGridCommandEventArgs e)
        {
            if (e.CommandName == "select")
            {
                // Cells[1] is the grid's second column.
                lblProceso.Text = e.Item.Cells[1].Text; 
            }
            
        
        }
	}
}
