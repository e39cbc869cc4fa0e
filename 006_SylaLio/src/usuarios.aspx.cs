/*
 * Serves a page for viewing, creating and editing user records. On each request Page_Load first
 * points the shared clsPersMenus helper at the server named in session. On the first request it
 * also loads the role and account lists and fills the form for the user id held in
 * Session["id_Usuario"]. Picking a row in the grid puts that user's id into the same session entry
 * and reloads the form, and the save button validates the form before passing it to GuardaUsuario.
 * Session keys appear in mixed casing, but ASP.NET session keys are case-insensitive, so
 * "id_Usuario" and "id_usuario" name the same entry.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SylaLio
{
	public class Usuarios : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.TextBox txtNombre;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.TextBox txtApPater;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.TextBox txtApMater;
		protected System.Web.UI.WebControls.Label Label5;
		protected System.Web.UI.WebControls.TextBox txtAlias;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.TextBox txtSeguridad;
		protected System.Web.UI.WebControls.Label Label8;
		/// <summary>
		/// Account list; save compares its selected text with the session entity to decide which
		/// entity to send.
		/// </summary>
		protected System.Web.UI.WebControls.DropDownList cmbCuentas;
		protected System.Web.UI.WebControls.Label Label9;
		/// <summary>
		/// Second role list, filled per selected user; at save it is used only when cmbRol has no
		/// real choice.
		/// </summary>
		protected System.Web.UI.WebControls.DropDownList cmbRoles;
		protected System.Web.UI.WebControls.Label Label6;
		protected System.Web.UI.WebControls.DropDownList cmbRol;
		protected System.Web.UI.WebControls.Label Label10;
		protected System.Web.UI.WebControls.DropDownList cboEstatus;
		protected System.Web.UI.WebControls.DataGrid grdUsuario;
		protected System.Web.UI.WebControls.TextBox txtRoll;
		protected System.Web.UI.WebControls.TextBox txtCuenta;
		protected System.Web.UI.WebControls.Label lblPWD;
		/// <summary>
		/// One helper per page instance; every call depends on Servidor being set in Page_Load
		/// first.
		/// </summary>
		clsPersMenus oPers = new clsPersMenus();
		protected System.Web.UI.WebControls.ImageButton imgRegresar;
		protected System.Web.UI.WebControls.ImageButton imgGuardar;
		protected System.Web.UI.WebControls.ImageButton imgReasignar;
		protected System.Web.UI.WebControls.Label lbMensaje;

		
		protected System.Web.UI.WebControls.Label Label7;
		protected System.Web.UI.WebControls.TextBox txtBusqueda;
		protected System.Web.UI.WebControls.ImageButton imgBuscar;
	
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Runs on every request, before any postback event handler, so all handlers can use
			// oPers.
			oPers.Servidor = Session["sServidor"].ToString();
		
			if(!Page.IsPostBack)
			{
				
				oPers.CargaRoles(cmbRol, Session["Entidad"].ToString(), Session ["sRol"].ToString(),Session["id_persona"].ToString());				
				oPers.CargaCuentas(cmbCuentas,"27");				
				
				// The grid is filled only when the session user id is zero or less, for example
				// "-1"; int.Parse throws if the entry is not numeric.
				if(!(int.Parse(Session["id_Usuario"].ToString())>0))
				{
					oPers.MuestraCatUsuario(grdUsuario,txtBusqueda.Text.Trim());  
				} 
				
					System.Web.UI.WebControls.ListItem li ;
					System.Data.DataSet ds = null;
					if(Session["id_persona"].ToString() == "27")
					{
						cmbCuentas.Enabled = true;
					}
					// Fills the form only if the lookup returns a row; otherwise the second role
					// list stays hidden.
					ds = oPers.Buscausuario(int.Parse(Session["id_Usuario"].ToString()) ,Session ["Entidad"].ToString());
				if(ds.Tables[0].Rows.Count>0)
				{
					
					Label9.Visible = true;
					txtAlias.Text = ds.Tables[0].Rows[0]["per_alias"].ToString().Trim();
					txtApMater.Text = ds.Tables[0].Rows[0]["per_Materno"].ToString().Trim();
					txtApPater.Text = ds.Tables[0].Rows[0]["per_Paterno"].ToString().Trim();
					txtNombre.Text = ds.Tables[0].Rows[0]["per_nombre"].ToString().Trim();
					li = cmbCuentas.Items.FindByValue(Session["entidad"].ToString());
					lblPWD.Text = "";
					txtSeguridad.Text = ds.Tables[0].Rows[0]["per_contrasena"].ToString();
					if(li != null)
					{
						li.Selected= true;
					}
					
						// Reloads the second role list for this user before the stored "Rol" value
						// is looked up in it.
						oPers.CargaRoles(Session["id_Usuario"].ToString(),Session["Entidad"].ToString(),cmbRoles);
					
						li = cmbRoles.Items.FindByValue(ds.Tables[0].Rows[0]["Rol"].ToString().Trim());
						if(li != null)
						{
							li.Selected= true;
						}
						
						// The account list ends up selected on the session entity, whatever the
						// earlier lookup chose.
						cmbCuentas.ClearSelection();
						li = cmbCuentas.Items.FindByValue(Session["Entidad"].ToString());
						if(li != null)
						{
							li.Selected= true;
						}
					
						// If no status item has the stored value, IndexOf returns -1, which clears
						// the selection.
						cboEstatus.SelectedIndex = cboEstatus.Items.IndexOf(cboEstatus.Items.FindByValue(ds.Tables[0].Rows[0]["per_estatus"].ToString().Trim()));
				}
				else
					cmbRoles.Visible = false;

				// A user id of "-1" means no stored user, so only the account list is preset to
				// the session entity.
				if(Session["id_usuario"].ToString() == "-1")
				{
					li = cmbCuentas.Items.FindByValue(Session["Entidad"].ToString());
					if(li != null)
					{
						li.Selected= true;
					}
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.grdUsuario.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grdUsuario_ItemCommand);
			this.imgRegresar.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresar_Click);
			this.imgGuardar.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuardar_Click);
			this.imgReasignar.Click += new System.Web.UI.ImageClickEventHandler(this.imgReasignar_Click);
			this.imgBuscar.Click += new System.Web.UI.ImageClickEventHandler(this.imgBuscar_Click);

		}
		#endregion

		/// <summary>
		/// Validates the fields in a fixed order and reports only the first failure. Index 0 of
		/// either role list counts as no choice.
		/// </summary>
		private void imgGuardar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			string sRol="";
			string sEntidad="";
			if(txtNombre.Text.Trim().Length==0)
			lbMensaje.Text = "Debe proporcionar un nombre";
			else if(txtAlias.Text.Trim().Length==0)
				lbMensaje.Text = "Debe proporcionar un alias de usuario";
			else if(txtSeguridad.Text.Trim().Length==0)
				lbMensaje.Text = "Debe proporcionar una contraseña";
			else if((cmbRol.SelectedIndex == -1 || cmbRol.SelectedIndex==0) && (cmbRoles.SelectedIndex==-1||cmbRoles.SelectedIndex ==0))
				lbMensaje.Text = "Debe proporcionar un rol";
			else 		
			{
				// Role choice: if only cmbRoles has a real selection, its value is used. If only
				// cmbRol does, or both do, cmbRol wins. For example, cmbRol at index 2 and
				// cmbRoles at 3 gives cmbRol's value.
				if(cmbRol.SelectedIndex == -1 || cmbRol.SelectedIndex==0)
				{
					sRol = cmbRoles.SelectedValue;
				}
				
				if(cmbRoles.SelectedIndex==-1||cmbRoles.SelectedIndex ==0)
				{
					sRol = cmbRol.SelectedValue;
				}
				if(cmbRoles.SelectedIndex != -1 &&cmbRoles.SelectedIndex !=0 && (cmbRol.SelectedIndex!=-1 &&cmbRol.SelectedIndex!=0))
				{
					sRol = cmbRol.SelectedValue;
				}
				// Compares the session entity with the selected item's text, not its value. When
				// they differ, the selected value is sent; when they match, the session entity is
				// kept.
				if(Session["Entidad"].ToString() != cmbCuentas.SelectedItem.Text)
				{
					sEntidad = cmbCuentas.SelectedValue;
				}else
					sEntidad = Session["Entidad"].ToString();

				// The surnames and alias are trimmed and upper-cased, while the name and password
				// are sent as typed. The session user id tells the save which record to write.
				if(oPers.GuardaUsuario(Session["id_usuario"].ToString(),Session["id_Persona"].ToString(),"2",txtNombre.Text, txtApPater.Text.Trim().ToUpper(), txtApMater.Text.Trim().ToUpper(),txtAlias.Text.Trim().ToUpper(),txtSeguridad.Text,
					sEntidad,sRol,cboEstatus.SelectedValue))
				{
					lbMensaje.Text = "Usuario Guardado";
				}
				else lbMensaje.Text="No se Guardo usuario ";

			}
		}

		private void imgBuscar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			oPers.MuestraCatUsuario(grdUsuario , txtBusqueda.Text.Trim());
		}

		private void imgAgregar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			txtAlias.Text = "";
			txtApMater.Text = "";
			txtApPater.Text = "";
			txtBusqueda.Text = "";
			txtNombre.Text = "";
			txtSeguridad.Text = "";
			Session["id_usuario"] = "-1";
			cmbRol.SelectedIndex = 0;
		}

		protected void cmbCuentas_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			txtCuenta.Text = cmbCuentas.SelectedValue;
		}

		private void cmbRol_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			txtRoll.Text = cmbRol.SelectedValue;
		}

		private void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Runs the catalogue page on the server, so the browser URL stays the same.
			Server.Transfer("fh_catUsuario.aspx");
		}

		private void imgReasignar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Unlocks the account list so that a different account can be picked and then sent by
			// save.
			cmbCuentas.Enabled = true;
		}

		private void grdUsuario_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// Grid cells hold the id at 1, the name at 2, the surnames at 3 and 4, the alias at 5
			// and the status text at 7.
			if(e.CommandName == "Select")
			{
				lbMensaje.Text = "";
				Session["id_Usuario"] = e.Item.Cells[1].Text.Trim();
				txtAlias.Text = e.Item.Cells[5].Text.Trim();
				txtNombre.Text = e.Item.Cells[2].Text.Trim();
				// DataGrid renders empty cells as "&nbsp;", so that text is turned back into an
				// empty field.
				txtApPater.Text = e.Item.Cells[3].Text.Trim()=="&nbsp;"?"":e.Item.Cells[3].Text.Trim();
				txtApMater.Text = e.Item.Cells[4].Text.Trim()=="&nbsp;"?"":e.Item.Cells[4].Text.Trim();
				txtSeguridad.Text = ""; // the list carries no passwords: the chosen user's is read with its row below
				oPers.CargaRoles(cmbRoles,Session["Entidad"].ToString(),Session ["sRol"].ToString(),e.Item.Cells[1].Text.Trim());				
				// The status is matched by its display text here, whereas Page_Load matches it by
				// value.
				cboEstatus.SelectedIndex = cboEstatus.Items.IndexOf(cboEstatus.Items.FindByText(e.Item.Cells[7].Text.Trim()));				
				System.Data.DataSet ds = oPers.Buscausuario(e.Item.Cells[1].Text.Trim());

				cmbRoles.Visible = true;
				
				if(ds.Tables[0].Rows.Count >0)
				{
					txtSeguridad.Text = ds.Tables[0].Rows[0]["per_contrasena"].ToString();
					cmbCuentas.ClearSelection();
					// When ID_Entidad is 0, the account list stays cleared and the role is not
					// preset.
					if(int.Parse(ds.Tables[0].Rows[0]["ID_Entidad"].ToString())!= 0)
					{
						cmbCuentas.Items.FindByValue(ds.Tables[0].Rows[0]["ID_Entidad"].ToString()).Selected= true;
						if(Session["Entidad"].ToString().Trim() == ds.Tables[0].Rows[0]["ID_Entidad"].ToString().Trim())
						{
							lbMensaje.Text = "Este usuario ya pertenece a esta cuenta";
						}else
							lbMensaje.Text = "";

						// Clears any earlier role selection so that only the stored role ends up
						// selected.
						cmbRoles.SelectedIndex = -1;
						System.Web.UI.WebControls.ListItem li = cmbRoles.Items.FindByValue(ds.Tables[0].Rows[0]["Rol"].ToString());
						if(li != null)
						li.Selected = true;

					}
				}	
				else
				{
					lbMensaje.Text = "";
				}
			}
		}
	
	
	}
}
