/*
 * Shows a grid of users and keeps the chosen user's id in the session key id_Usuario, which a
 * redirect to usuarios.aspx then follows. The grid is filled on first load and refilled by a
 * search. Selecting a row stores its id. New and edit both send the user to the same page, each
 * with a different value in that key.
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
	public class fh_catUsuario : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.DataGrid grdUsuarios;
		protected System.Web.UI.WebControls.ImageButton imgRegresa;
		protected System.Web.UI.WebControls.ImageButton imgNuevo;
		protected System.Web.UI.WebControls.ImageButton imgEdit;		
		clsPersMenus oPers = new clsPersMenus ();
		protected System.Web.UI.WebControls.TextBox txtBusqueda;
		protected System.Web.UI.WebControls.ImageButton imgBuscaOrden;
		protected System.Web.UI.WebControls.ImageButton imgMuestraTodo;
	
		protected void Page_Load(object sender, System.EventArgs e)
		{
			if(!Page.IsPostBack)
			{
				// Only the first request fills the grid, using the server, entity and person saved
				// in session; postbacks keep the grid as it is.
				oPers.Servidor = Session["sServidor"].ToString();			 
				oPers.MuestraCatUsuario(grdUsuarios, Session["Entidad"].ToString(),Session["id_Persona"].ToString());				
				// Starts with an empty selection, so editing does nothing until a row is chosen.
				Session.Add("id_Usuario","");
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.grdUsuarios.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grdUsuarios_ItemCommand);
			this.imgNuevo.Click += new System.Web.UI.ImageClickEventHandler(this.imgNuevo_Click);
			this.imgEdit.Click += new System.Web.UI.ImageClickEventHandler(this.imgEdit_Click);
			this.imgBuscaOrden.Click += new System.Web.UI.ImageClickEventHandler(this.imgBuscaOrden_Click);

		}
		#endregion

		private void grdUsuarios_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			if(e.CommandName == "Select")
			{
				// The second cell's text is taken as the user id.
				Session["id_Usuario"] = e.Item.Cells[1].Text;
			}
		}

		private void imgBuscaOrden_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			oPers.Servidor = Session["sServidor"].ToString();
			// The search passes only the trimmed text, not the entity or person filter.
			oPers.MuestraCatUsuario(grdUsuarios, txtBusqueda.Text.Trim());
		}

		private void imgEdit_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// An empty id means no row was selected, so no redirect happens.
			if(Session["id_Usuario"].ToString().Trim().Length>0)
			{
				this.Response.Redirect("usuarios.aspx");
			
			}
		}
		private void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Stores -1 rather than a row id before making the same redirect that editing uses.
			Session["id_Usuario"] = "-1";
			this.Response.Redirect("usuarios.aspx");
		}
	
	
	}
}
