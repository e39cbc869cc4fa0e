/*
 * Lists modules and passes a chosen one to fh_Modulo.aspx. All modules are shown on the first
 * load. The "select" grid command puts the row's id in a label, which the edit button requires
 * before it transfers the id through HttpContext.Items. The new button transfers with no id. The
 * search button binds the results for the trimmed search text, and the show-all button clears that
 * text and reloads the full list.
 */
namespace SylaLio
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	public class fh_catModulos : System.Web.UI.Page
	{
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.DataGrid grdModulo;
        protected System.Web.UI.WebControls.ImageButton imgRegresar;
        protected System.Web.UI.WebControls.ImageButton imgNuevo;
        protected System.Web.UI.WebControls.ImageButton imgEditar;
        protected System.Web.UI.WebControls.Label lblIdModulo;
        protected System.Web.UI.WebControls.Label lblEstatusmod;
        protected System.Web.UI.WebControls.TextBox txtBuscar;
        protected System.Web.UI.WebControls.ImageButton imgBuscar;
        protected System.Web.UI.WebControls.ImageButton imgMostrarTodo;
	
		#region Variables Locales
		private clsPersMenus oPers = new clsPersMenus();
		#endregion


		protected void Page_Load(object sender, System.EventArgs e)
		{
			oPers.Servidor = Session["sServidor"].ToString();
			// The full list loads only on the first request; postbacks keep whatever a search left
			// in the grid.
			if (!Page.IsPostBack) 
			{
                oPers.MuestraCatModulos(grdModulo);
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
            this.grdModulo.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grdModulo_ItemCommand);
            this.imgNuevo.Click += new System.Web.UI.ImageClickEventHandler(this.imgNuevo_Click);
            this.imgEditar.Click += new System.Web.UI.ImageClickEventHandler(this.imgEditar_Click);
            this.imgBuscar.Click += new System.Web.UI.ImageClickEventHandler(this.imgBuscar_Click);
            this.imgMostrarTodo.Click += new System.Web.UI.ImageClickEventHandler(this.imgMostrarTodo_Click);
		}
		#endregion

        private void grdModulo_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
        {
			// The comparison is case-sensitive; any other command name leaves the selection
			// unchanged.
			if(e.CommandName =="select")
			{
                lblIdModulo.Text = e.Item.Cells[1].Text;
			}
        }

        private void imgEditar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Without a selected id nothing happens, so the edit page is never opened with an
            // empty id.
            if (lblIdModulo.Text.Trim().Length > 0)
            {
                HttpContext.Current.Items.Add("id_Modulo", lblIdModulo.Text);
                Server.Transfer("fh_Modulo.aspx");
            }
        }

        private void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // No id is placed in HttpContext.Items, which the edit page receives as a new-module
            // request.
            Server.Transfer("fh_Modulo.aspx");
        }

        private void imgBuscar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {

            // An empty or blank search leaves the grid as it is, not showing all rows.
            if (txtBuscar.Text.Trim().Length > 0)
            {
                grdModulo.DataSource = oPers.BuscaModulos(txtBuscar.Text.Trim());
                grdModulo.DataBind();
            }
        }

        private void imgMostrarTodo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Clears the box so the next search starts empty and the grid matches the full list
            // shown.
            txtBuscar.Text = "";
            oPers.MuestraCatModulos(grdModulo);
        }

	}
}
