/*
 * Shows one module record for editing and saves it back. On the first request it loads the record
 * through clsPersMenus, using the ID placed in the request context and the server name held in
 * Session. The save button sends the form values back through the same object and shows the
 * outcome in lbMensaje.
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
	public class fh_Modulo : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		/// <summary>
		/// One instance per page request; Servidor must be set from Session["sServidor"] before
		/// each call.
		/// </summary>
		private clsPersMenus oPers = new clsPersMenus();
		protected System.Web.UI.WebControls.TextBox txtIdModulo;
		protected System.Web.UI.WebControls.TextBox txtNombreModulo;
		protected System.Web.UI.WebControls.TextBox txtDescripcionModulo;
		protected System.Web.UI.WebControls.DropDownList cmbEstatus;
		protected System.Web.UI.WebControls.ImageButton imgRegresar;
		protected System.Web.UI.WebControls.ImageButton imgGuardar;
		protected System.Web.UI.WebControls.Label lbMensaje;

		protected void Page_Load(object sender, System.EventArgs e)
		{
            // Fields are filled only on the first request, so a postback keeps what the user
            // typed.
            if (!Page.IsPostBack)
            {
                HttpContext ctx = HttpContext.Current;

                // HttpContext.Items lasts for one request only, so the ID is present only when
                // another page has put it there, as with Server.Transfer; otherwise every field
                // stays blank.
                if (ctx.Items["id_Modulo"] != null)
                {
                    //Iniciando Variables 
                    oPers.Servidor = Session["sServidor"].ToString();
                    //Llamando la Clase
                    DataSet oData = oPers.BuscaModulo(ctx.Items["id_Modulo"].ToString());
                    // If the lookup returns no rows, the form stays empty.
                    if (oData.Tables[0].Rows.Count > 0)
                    {
                        txtNombreModulo.Text = oData.Tables[0].Rows[0]["mod_Nombre"].ToString().Trim();
                        txtDescripcionModulo.Text = oData.Tables[0].Rows[0]["mod_alias"].ToString().Trim();
                        txtIdModulo.Text = ctx.Items["id_Modulo"].ToString().Trim();
                        System.Web.UI.WebControls.ListItem item = 
                            cmbEstatus.Items.FindByValue(oData.Tables[0].Rows[0]["mod_estatus"].ToString().Trim());
                        // If the stored status matches no list value, the default selection is
                        // kept.
                        if (item != null)
                            item.Selected = true;
                    }
                }
            }
		}

		#region Código generado por el Diseñador de Web Forms
		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Método necesario para admitir el Diseñador, no se puede modificar
		///		el contenido del método con el editor de código.
		/// </summary>
		private void InitializeComponent()
		{    
			this.imgRegresar.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresar_Click);
			this.imgGuardar.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuardar_Click);
		}
		#endregion

		private void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
            Server.Transfer("fh_catModulos.aspx");
		}

        private void imgGuardar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            oPers.Servidor = Session["sServidor"].ToString();
            // The ID comes from txtIdModulo, which was filled on load. The returned bool chooses
            // which message is shown.
            if (oPers.GuardaModulo(txtIdModulo.Text, txtNombreModulo.Text, 
                    txtDescripcionModulo.Text, cmbEstatus.SelectedValue))
            {
                lbMensaje.Text = "modulo guardado exitosamente";
            } else lbMensaje.Text = "Modulo No  guardado";
        }
	}
}
