/*
 * Lists menu options and hands the chosen one to an edit page. On the first load the grid shows
 * all options and the module list is filled. Later, choosing a module filters the grid to that
 * module. Clicking a grid row copies its cells into labels, whose text survives postbacks in view
 * state. The edit button passes those label values through HttpContext.Items to
 * fh_EditaMenuopcion.aspx with Server.Transfer. The new button transfers without them.
 */
namespace SylaLio
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	public class fh_CatOpcion : System.Web.UI.Page
	{
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.DataGrid grdOpcion;
        protected System.Web.UI.WebControls.ImageButton imgNuevo;
        protected System.Web.UI.WebControls.ImageButton imgEditar;
        protected System.Web.UI.WebControls.DropDownList cboModulos;
        protected System.Web.UI.WebControls.Label lblIdOpcion;
        protected System.Web.UI.WebControls.Label lblIdModulo;
        protected System.Web.UI.WebControls.Label lblDescripcionOpcion;
        protected System.Web.UI.WebControls.Label lblOpcNombre;
        protected System.Web.UI.WebControls.Label lblOpcEstatus;
	
		#region Variables Locales
		private clsPersMenus oPers = new clsPersMenus();
		#endregion


		protected void Page_Load(object sender, System.EventArgs e)
		{
            oPers.Servidor = Session["sServidor"].ToString();
			// The grid and module list are loaded only once; on postbacks they come back from view
			// state.
			if(!Page.IsPostBack) 
			{
				oPers.MuestraCatOpciones(grdOpcion);
				oPers.CargaModulos("", cboModulos, true,"");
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
            this.grdOpcion.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grdOpcion_ItemCommand);
            this.imgNuevo.Click += new System.Web.UI.ImageClickEventHandler(this.imgNuevo_Click);
            this.imgEditar.Click += new System.Web.UI.ImageClickEventHandler(this.imgEditar_Click);
		}
		#endregion

		protected void cboModulos_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Replaces the grid contents with the options of the selected module value.
			oPers.MuestraOpciones(grdOpcion, cboModulos.SelectedValue);
		}


        private void imgEditar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // HttpContext.Items lasts only for the current request. It still reaches the target
            // page because Server.Transfer runs that page within the same request.
            HttpContext.Current.Items.Add("idOpcion", lblIdOpcion.Text);
            HttpContext.Current.Items.Add("OpcDescripcion", lblDescripcionOpcion.Text);
            HttpContext.Current.Items.Add("OpcModulo", lblIdModulo.Text);
            HttpContext.Current.Items.Add("Opc_Nombre", lblOpcNombre.Text);
            HttpContext.Current.Items.Add("Opc_Estatus", lblOpcEstatus.Text);
            Server.Transfer("fh_EditaMenuopcion.aspx");
        }

        private void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Unlike imgEditar_Click, no context items are added, so the target page receives none
            // of the selected option's values.
            lblIdOpcion.Text = "";
            Server.Transfer("fh_EditaMenuopcion.aspx");
        }

        private void grdOpcion_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
        {
            // Cells 1, 2, 4, 5 and 6 are copied, and cell 3 is skipped. The labels keep these
            // values until another row is clicked.
            lblIdOpcion.Text = e.Item.Cells[1].Text;
            lblIdModulo.Text = e.Item.Cells[2].Text;
            lblDescripcionOpcion.Text = e.Item.Cells[4].Text;
            lblOpcNombre.Text = e.Item.Cells[5].Text;
            lblOpcEstatus.Text = e.Item.Cells[6].Text;
        }

        protected void grdOpcion_SelectedIndexChanged(object sender, System.EventArgs e)
        {
        }
	}
}
