/*
 * Lists the detail rows of one process group and routes the user to a page for adding or editing a
 * row. On first load the group id comes from HttpContext.Items, which the previous page fills
 * before its Server.Transfer here, and it fills the grid and the group label. Selecting a grid row
 * stores its id in a label. The edit and new buttons hand the ids onward the same way, through
 * Items and Server.Transfer.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SylaLio
{
	public class fh_ProcesoGrupoDetalle : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.DataGrid grdProcesoGpoDet;
		protected System.Web.UI.WebControls.ImageButton imgRegresar;
		protected System.Web.UI.WebControls.ImageButton imgNuevo;
		protected System.Web.UI.WebControls.ImageButton imgEditar;
		protected System.Web.UI.WebControls.Label lblIdGrupoProcesoDet;
		protected System.Web.UI.WebControls.Label lblIdGrupo;
		private clsPersMenus oPers= new clsPersMenus();

		protected void Page_Load(object sender, System.EventArgs e)
		{
 		   // Session["sServidor"] must already be set, since calling ToString on a missing entry
 		   // throws.
 		   oPers.Servidor = Session["sServidor"].ToString();
            if (!Page.IsPostBack) {
                HttpContext objclngrupo = HttpContext.Current;
                // Items lives for one request only, so the group id exists only when this page was
                // reached by a transfer; a direct request binds nothing.
                if (objclngrupo.Items["idgrupo"]!=null) {
                    oPers.MuestraProcesoGrupoDetalle(grdProcesoGpoDet,objclngrupo.Items["idgrupo"].ToString());
                    lblIdGrupo.Text=objclngrupo.Items["idgrupo"].ToString();
                    
                }
            }
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
            this.grdProcesoGpoDet.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grdProcesoGpoDet_ItemCommand);
            this.imgRegresar.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresar_Click);
            this.imgNuevo.Click += new System.Web.UI.ImageClickEventHandler(this.imgNuevo_Click);
            this.imgEditar.Click += new System.Web.UI.ImageClickEventHandler(this.imgEditar_Click);

		}
		#endregion

        private void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Server.Transfer("fh_procesogrupo.aspx");
        }

        private void grdProcesoGpoDet_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
        {
           if (e.CommandName=="select") {
               // The second column of the grid is read as the id of the detail row.
               lblIdGrupoProcesoDet.Text= e.Item.Cells[1].Text;
               lblIdGrupo.Text=lblIdGrupo.Text;
           }
        }

        private void imgEditar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
          // Editing needs a selected row; with an empty label the click does nothing.
          if (lblIdGrupoProcesoDet.Text.Trim().Length>0){
                HttpContext objclngrupo = HttpContext.Current;
                objclngrupo.Items.Add("idProcesoGrupoDetalle",lblIdGrupoProcesoDet.Text);
                objclngrupo.Items.Add("idgrupo",lblIdGrupo.Text);
                Server.Transfer("fh_EditProcGpoDet.aspx");
            }
        }

        private void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            HttpContext objclngrupo = HttpContext.Current;
            // Only the group id is passed, so the edit page gets no detail id for a new row.
            objclngrupo.Items.Add("idgrupo",lblIdGrupo.Text);
            Server.Transfer("fh_EditProcGpoDet.aspx");
        }
    }
}
