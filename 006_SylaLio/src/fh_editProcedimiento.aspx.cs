/*
 * Edits one procedure record. On the first request it fills the status list, and when the calling
 * page left id_Procedimiento in HttpContext.Items, it loads that record into the form. Save sends
 * all fields to oPers.GuardaProcedimiento and reports the result in lbMensaje. The detail button
 * passes the id on the same way before transferring.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

namespace SylaLio
{
	/// <summary>
	/// Descripción breve de WebForm1.
	/// </summary>
	public class fh_editProcedimiento : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		
		private clsPersMenus oPers = new clsPersMenus();

		protected System.Web.UI.WebControls.TextBox txtIdProcedimiento;
		protected System.Web.UI.WebControls.TextBox txtDescripcion;
		protected System.Web.UI.WebControls.DropDownList cmbEstatus;
		protected System.Web.UI.WebControls.DropDownList cmbTipoProcedimiento;
		protected System.Web.UI.WebControls.CheckBox chkValidaPrioridad;
		protected System.Web.UI.WebControls.CheckBox chkValidaZona;
		protected System.Web.UI.WebControls.CheckBox chkFechaCalculada;
		protected System.Web.UI.WebControls.ImageButton imgRegresar;
		protected System.Web.UI.WebControls.ImageButton imgGuardar;
		protected System.Web.UI.WebControls.ImageButton imgDetalleProcedimiento;
		protected System.Web.UI.WebControls.Label lbMensaje;
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Poner aquí el código de usuario para inicializar la página
			oPers.Servidor = Session["sServidor"].ToString();
			
			if (!this.Page.IsPostBack)
			{
				//Cargar combo de Estatus
				oPers.CargaEstatus(cmbEstatus);
				

				//verificar si es modificación o creación
				HttpContext ol_Contexto = HttpContext.Current;
				// HttpContext.Items lasts for a single request, so the id arrives only through a
				// Server.Transfer from the caller; otherwise the form stays blank.
				if (ol_Contexto.Items["id_Procedimiento"] != null)
				{
					//cargar información
					txtIdProcedimiento.Text = ol_Contexto.Items["id_Procedimiento"].ToString();
					DataSet lds_Resultado = oPers.BuscaProcedimiento(txtIdProcedimiento.Text);
					ListItem lli_actual = null;


					if (lds_Resultado != null)
					{
						//poblar combos
						txtDescripcion.Text = lds_Resultado.Tables[0].Rows[0]["Pro_Nombre"].ToString();
						// FindByValue returns null when no item matches, and the list then keeps
						// its current selection.
						lli_actual = cmbEstatus.Items.FindByValue(lds_Resultado.Tables[0].Rows[0]["ID_Estatus"].ToString());
						if (lli_actual != null)
							lli_actual.Selected = true;
						
						lli_actual = cmbTipoProcedimiento.Items.FindByValue(lds_Resultado.Tables[0].Rows[0]["Pro_Tipo"].ToString());
						if (lli_actual != null)
							lli_actual.Selected = true;
						
						
						// Flags are read as text, and only "1" checks a box; "0", "True" or an
						// empty value leave it unchecked.
						chkValidaPrioridad.Checked = lds_Resultado.Tables[0].Rows[0]["pro_ValidaPrioridad"].ToString()=="1"?true:false;
						chkValidaZona.Checked =  lds_Resultado.Tables[0].Rows[0]["pro_Validazona"].ToString()=="1"?true:false;
						chkFechaCalculada.Checked =  lds_Resultado.Tables[0].Rows[0]["pro_fechaentregacalculada"].ToString()=="1"?true:false;
												
					}
				}
			}

			
		}

		


		#region Código generado por el Diseñador de Web Forms
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		#endregion
		
		/// <summary>
		/// Método necesario para admitir el Diseñador, no se puede modificar
		/// el contenido del método con el editor de código.
		/// </summary>
		private void InitializeComponent()
		{
			imgRegresar.Click += new System.Web.UI.ImageClickEventHandler(imgRegresar_Click);
			imgGuardar.Click += new System.Web.UI.ImageClickEventHandler(imgGuardar_Click);
			imgDetalleProcedimiento.Click += new System.Web.UI.ImageClickEventHandler(imgDetalleProcedimiento_Click);
		}
		
		private void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Server.Transfer runs the catalog page within this same request, so the browser
			// address stays on this page.
			Server.Transfer("fh_catprocedimiento.aspx");
		}

		private void imgGuardar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Checkbox states are sent as Boolean.ToString text, "True" or "False", not the "1"
			// and "0" read on load.
			if (oPers.GuardaProcedimiento(txtIdProcedimiento.Text, cmbEstatus.SelectedValue, txtDescripcion.Text, cmbTipoProcedimiento.SelectedValue,chkValidaPrioridad.Checked.ToString(),chkValidaZona.Checked.ToString(),chkFechaCalculada.Checked.ToString()))
			{
				lbMensaje.Text="Procedimiento guardado exitosamente";
			}
			else lbMensaje.Text="Procedimiento no se guardo";

		}

		private void imgDetalleProcedimiento_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			HttpContext ol_Contexto = HttpContext.Current;
			// The id is stored in this request's Items right before Server.Transfer, so the detail
			// page reads it from the same request.
			ol_Contexto.Items.Add("id_Procedimiento",txtIdProcedimiento.Text);
			Server.Transfer("fh_Procedimientodetalle.aspx");
		}
    }
}
