/*
 * ASP.NET Web Forms page that lists procedures in a grid and hands a selected procedure id to
 * other pages. Each request sets the menu helper's server from session, and the grid is filled
 * only on the first load. Selecting a row stores its id in a label. Edit and process-group buttons
 * put that id into HttpContext.Items and Server.Transfer to another page, while New transfers
 * without an id.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SylaLio
{
    public class fh_catProcedimiento : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.DataGrid grdProcedimiento;
		protected System.Web.UI.WebControls.ImageButton imgRegresar;
		protected System.Web.UI.WebControls.ImageButton imgNuevo;
		protected System.Web.UI.WebControls.ImageButton imgEditar;
		protected System.Web.UI.WebControls.ImageButton imgProcesosGrupo;
		protected System.Web.UI.WebControls.Label lbMensaje;
		protected System.Web.UI.WebControls.Label lblIdProcedimiento;
		
		private clsPersMenus oPers = new clsPersMenus();
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Session "sServidor" must already hold a value, since ToString on a missing entry
			// throws.
			oPers.Servidor = Session["sServidor"].ToString();
			
			if(Page.IsPostBack == false)
			{
				// On postbacks the grid keeps its rows through view state, so it is not reloaded.
				oPers.MuestraCatProcedimiento(grdProcedimiento);
			}			

		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: esta llamada es requerida por el Diseñador de Web Forms ASP.NET.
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
			this.grdProcedimiento.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grdProcedimiento_ItemCommand);
			this.imgNuevo.Click += new System.Web.UI.ImageClickEventHandler(this.imgNuevo_Click);
			this.imgEditar.Click += new System.Web.UI.ImageClickEventHandler(this.imgEditar_Click);
			this.imgProcesosGrupo.Click += new System.Web.UI.ImageClickEventHandler(this.imgProcesosGrupo_Click);

		}
		#endregion

		private void grdProcedimiento_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			 if(e.CommandName == "select")
			{
				// Cells[1] is read as the procedure id; the label keeps it across postbacks for
				// the buttons.
				lblIdProcedimiento.Text = e.Item.Cells[1].Text;
			}
		}

		private void imgEditar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Edit does nothing until a row has been selected.
			if(lblIdProcedimiento.Text.Trim().Length > 0)
			{
				HttpContext thisContext = HttpContext.Current;
				// Items lasts only for this request, which Server.Transfer keeps, so the target
				// page can read the id.
				thisContext.Items.Add("id_Procedimiento", lblIdProcedimiento.Text);
				Server.Transfer("fh_editProcedimiento.aspx");
			}
		}

		private void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			Server.Transfer("fh_editProcedimiento.aspx");
		}

		private void imgProcesosGrupo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			HttpContext thisContext = HttpContext.Current;
			// No empty check here, so an unselected state passes an empty string.
			thisContext.Items.Add("id_Procedimiento", lblIdProcedimiento.Text);
			Server.Transfer("fh_procedimientodetalle.aspx");
		}
	}
}
