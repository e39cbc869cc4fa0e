/*
 * Edits one process-group detail: on first load it reads the group id, and optionally a detail id,
 * from HttpContext.Items, which only holds values set earlier in the same request. With a detail
 * id it fills the process list, selects the stored process and shows its attention time; without
 * one it loads the list with the group id and enables the time box. Saving sends the text boxes
 * and selected process to clsPersMenus and shows a message, while returning hands the group id
 * back through Items.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SylaLio
{
	public class fh_EditProcGpoDet : System.Web.UI.Page
	{
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.TextBox txtIdProcesoGrupoDetalle;
        protected System.Web.UI.WebControls.TextBox txtIdGrupo;
        protected System.Web.UI.WebControls.DropDownList cmbProceso;
        protected System.Web.UI.WebControls.TextBox txtTiempoAtencion;
        protected System.Web.UI.WebControls.ImageButton imgRegresar;
        protected System.Web.UI.WebControls.ImageButton imgGuardar;
        protected System.Web.UI.WebControls.Label lblIdGrupo;
        protected System.Web.UI.WebControls.Label lbMensaje;
   
        protected void Page_Load(object sender, System.EventArgs e)
        {
            System.Web.HttpContext H = System.Web.HttpContext.Current;
            if (!Page.IsPostBack)
            {
                // The idgrupo item must be present on first load, otherwise ToString on null
                // throws.
                this.lblIdGrupo.Text = H.Items["idgrupo"].ToString();
                //si no es null trae los datos para modificar
                if (H.Items["idProcesoGrupoDetalle"] != null)
                {
                    this.txtIdProcesoGrupoDetalle.Text = H.Items["idProcesoGrupoDetalle"].ToString();
                    this.txtIdGrupo.Text = H.Items["idgrupo"].ToString();
                    // The list is filled before the stored row is read, so FindByValue below can
                    // locate the saved id_proceso.
                    oPers.CargaProcesos(cmbProceso, false, "");
                    DataSet Datos = oPers.MuestraProcesoGrupoDetalle(H.Items["idProcesoGrupoDetalle"].ToString(), this.lblIdGrupo.Text);
                    if (Datos.Tables[0].Rows.Count > 0)
                    {
                        ListItem li = this.cmbProceso.Items.FindByValue(Datos.Tables[0].Rows[0]["id_proceso"].ToString());
                        // If the stored process is not in the list, no item is marked and the list
                        // keeps its default selection.
                        if (li != null) li.Selected = true;
                        this.txtTiempoAtencion.Text = Datos.Tables[0].Rows[0]["TiempoDeAtencion"].ToString();
                    }

                }
                else
                {   //si no trae los datos y en el combo de procesos los saca
                    cmbProceso.Enabled = true;
                    // The group id is passed here so the list can be loaded for a new detail of
                    // this group.
                    oPers.CargaProcesos(cmbProceso, true, H.Items["idgrupo"].ToString());
                    this.txtIdGrupo.Text = H.Items["idgrupo"].ToString();
                    txtTiempoAtencion.Enabled = true;
                    this.txtTiempoAtencion.ReadOnly = false;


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
        /// Método necesario para admitir el Diseñador, no se puede modificar
        /// el contenido del método con el editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.imgRegresar.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresar_Click);
            this.imgGuardar.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuardar_Click);

        }
        #endregion
        private clsPersMenus oPers = new clsPersMenus();
        
        private void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            System.Web.HttpContext Hc = System.Web.HttpContext.Current;
            
            // Items is empty on this postback, so Add meets no existing key; Server.Transfer runs
            // in the same request, so the target page can read idgrupo.
            Hc.Items.Add("idgrupo", lblIdGrupo.Text);
            
            Server.Transfer("fh_Procesogrupodetalle.aspx");
        }

        private void imgGuardar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // For a new detail the id box is still empty as Page_Load left it; the returned bool
            // picks the message shown.
            if (oPers.GuardaProcesoGrupoDetalle(this.txtIdProcesoGrupoDetalle.Text, this.txtIdGrupo.Text, cmbProceso.SelectedValue,
               txtTiempoAtencion.Text)){
               
                this.lbMensaje.Text = "Informacion guardada";
                }
            else this.lbMensaje.Text ="No se guardo la informacion";
        }
    }
}
