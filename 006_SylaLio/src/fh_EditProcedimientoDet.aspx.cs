/*
 * Lets a user set sequence numbers for processes not yet assigned to a procedure and save them.
 * The procedure id arrives in HttpContext.Items on the first load and is kept in
 * lblIdProcedimiento across postbacks. clsPersMenus loads and saves the grid. Saving first checks
 * that the positive sequence numbers, once sorted, have no gap larger than one.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SylaLio
{
	/// <summary>
	/// Summary description for fh_EditProcedimientoDet.
	/// </summary>
	public class fh_EditProcedimientoDet : System.Web.UI.Page
	{
		#region "Controles"
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.DataGrid grdProceso;
		protected System.Web.UI.WebControls.ImageButton imgRegresar;
		protected System.Web.UI.WebControls.ImageButton imgGuardar;
		protected System.Web.UI.WebControls.Label lblIdProcedimiento;
		protected System.Web.UI.WebControls.Label lbMensaje;
		protected System.Web.UI.WebControls.Label lblNoProceso;
		#endregion

		private clsPersMenus oPers = new clsPersMenus();

		protected void Page_Load(object sender, System.EventArgs e)
		{
			//Put user code to initialize the page here
			oPers.Servidor = Session["sServidor"].ToString();

			if(!this.Page.IsPostBack)
			{
				System.Web.HttpContext context = System.Web.HttpContext.Current; 
				// HttpContext.Items lasts one request, so the id must come with the request that
				// reaches this page first, as a Server.Transfer does. The label's view state then
				// carries it to postbacks.
				lblIdProcedimiento.Text = context.Items["id_Procedimiento"].ToString();
				oPers.MuestraProcesosNoAsignados(grdProceso, lblIdProcedimiento.Text);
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
			this.grdProceso.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grdProceso_ItemCommand);
			this.imgRegresar.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresar_Click);
			this.imgGuardar.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuardar_Click);

		}
		#endregion

		#region "Eventos Page"
		private void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			System.Web.HttpContext context = System.Web.HttpContext.Current; 
			context.Items.Add("id_Procedimiento", lblIdProcedimiento.Text);
			// Both keys get the id label's text and travel with the request through
			// Server.Transfer.
			context.Items.Add("NombreProcedimiento", lblIdProcedimiento.Text);
			Server.Transfer("fh_procedimientodetalle.aspx");
		}
		#endregion
		#region "Eventos DataGrid"
		private void grdProceso_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			if (e.CommandName == "select")
			{
				lblNoProceso.Text = e.Item.Cells[1].Text;
				// Cell 5 holds the txtSecuencia box, and its current text is echoed in lbMensaje.
				TextBox txtSecuencia = (TextBox)e.Item.Cells[5].FindControl("txtSecuencia");
				lbMensaje.Text = txtSecuencia.Text;
			}
		}

		private void imgGuardar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			ArrayList arrSecuencia = new ArrayList();
			for (int i=0; i < grdProceso.Items.Count;i++)
			{
				TextBox txtSecuencia = (TextBox)grdProceso.Items[i].Cells[5].FindControl("txtSecuencia");
				// Any non-numeric entry stops the save with a message. Values of zero or less pass
				// but are left out of the gap check.
				if (oPers.IsNumeric(txtSecuencia.Text.Trim()))
				{
					if (txtSecuencia.Text.Trim().Length > 0)
					{
						if (Convert.ToInt32(txtSecuencia.Text.Trim()) > 0)
							arrSecuencia.Add(Convert.ToInt32(txtSecuencia.Text.Trim()));
					}

				}
				else 
				{
					lbMensaje.Text = "Valor incorrecto " + txtSecuencia.Text.Trim();
					return;
				}
			}
			arrSecuencia.Sort();
			lbMensaje.Text = "";
			// After sorting, neighbors may differ only by 0 or 1. So 1,2,2,3 and 3,4,5 pass, while
			// 1,2,4 fails because 4 minus 2 is 2. The lowest value need not be 1.
			for (int i=0; i < arrSecuencia.Count; i++)
			{
				if (i < (arrSecuencia.Count - 1))
				{
					if ( (Convert.ToInt32(arrSecuencia[i+1].ToString()) - (Convert.ToInt32(arrSecuencia[i].ToString()))) >1)
					{
						lbMensaje.Text = "La secuencia incorrecta, verifique por favor";
						return;
					}
				}
			}

			// The grid is written through GuardaProcesosNoAsignados only after every check passes,
			// and its boolean picks the message.
			if (oPers.GuardaProcesosNoAsignados(grdProceso, lblIdProcedimiento.Text))
			{
				lbMensaje.Text = "Informacion guardada";
			}
			else
				lbMensaje.Text = "No se guardo la informacion";
		}
		#endregion
	}
}
