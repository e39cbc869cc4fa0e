/*
 * Web Forms page that edits one menu option. On the first load it fills the module list and, if
 * the request's HttpContext.Items carry option values, pre-fills the text boxes and selects the
 * matching module and status. The save button passes the fields to the persistence object and
 * shows the result in a label. The return button hands the request to the option catalog page. The
 * persistence object's server name is read from session on every request, before any other call.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using PelvaVia;
using System.Data.SqlClient;

namespace SylaLio
{
	public class fh_EditaMenuOpcion : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.TextBox txtIdOpcion;
		protected System.Web.UI.WebControls.TextBox txtNombre;
		protected System.Web.UI.WebControls.TextBox txtAliasOpcion;
		protected System.Web.UI.WebControls.DropDownList cmbModulo;
		protected System.Web.UI.WebControls.DropDownList cmbEstatus;
		protected System.Web.UI.WebControls.ImageButton imgRegresar;
		protected System.Web.UI.WebControls.ImageButton imgGuardar;
		protected System.Web.UI.WebControls.Label lbMensaje;
		private clsPersMenus oPers = new clsPersMenus();

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Runs on postbacks too, so a save uses the same server. A missing "sServidor" session
			// entry throws here.
			oPers.Servidor = Session["sServidor"].ToString();
			if(!Page.IsPostBack)
			{
				HttpContext vCont = HttpContext.Current;
				oPers.MuestraModulos(cmbModulo);
				// HttpContext.Items lives for one request only, so these values exist only when
				// whatever handled this same request set them. Only idOpcion is checked, so any
				// other missing key throws.
				if(vCont.Items["idOpcion"]!= null)
				{
					txtIdOpcion.Text = vCont.Items["idOpcion"].ToString().Trim();
					txtNombre.Text = vCont.Items["Opc_Nombre"].ToString().Trim();
					txtAliasOpcion.Text = vCont.Items["OpcDescripcion"].ToString().Trim();
					ListItem li = cmbModulo.Items.FindByValue(vCont.Items["OpcModulo"].ToString().Trim());
					if (li!=null) li.Selected = true;
					// The status is matched by its displayed text, while a save sends the selected
					// value.
					li = cmbEstatus.Items.FindByText(vCont.Items["Opc_Estatus"].ToString().Trim());
					if (li!=null) li.Selected = true;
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
			this.imgRegresar.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresar_Click);
			this.imgGuardar.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuardar_Click);

		}
		#endregion

		private void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			Server.Transfer("fh_catopcion.aspx");
		}

		private void imgGuardar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// The fifth argument is the literal string "null", not a null reference.
			if (oPers.GuardaOpcion(txtIdOpcion.Text, txtNombre.Text, txtAliasOpcion.Text, cmbModulo.SelectedValue, "null", cmbEstatus.SelectedValue))
			{
				
				lbMensaje.Text = "Opcion guardada exitosamente";
			}
			else
				lbMensaje.Text = "No se guardo opcion";

		}
	}
}
