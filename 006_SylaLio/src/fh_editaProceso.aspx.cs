/*
 * Adds or edits a process. On the first request it fills cmbEstatus, then copies the id,
 * description and status that the transferring page left in HttpContext.Items. Saving checks the
 * description and status before calling GuardaProceso, and the outcome is shown in lbMensaje.
 */
using System;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SylaLio
{
    /// <summary>
    /// Alta y edicion de un proceso; llega por Server.Transfer desde fh_catProceso con idProceso, Descripcion e id_estatus.
    /// </summary>
    public class fh_editaProceso : System.Web.UI.Page
    {
        protected HtmlForm Form1;
        protected TextBox txtIdProceso;
        protected TextBox txtDescripcion;
        protected DropDownList cmbEstatus;
        protected ImageButton imgRegresar;
        protected ImageButton imgGuardar;
        protected Label lbMensaje;

        private clsPersMenus oPers = new clsPersMenus();

        protected void Page_Load(object sender, EventArgs e)
        {
            // oPers is created anew for each request, so the server must be set again before any
            // handler uses it.
            oPers.Servidor = Session["sServidor"].ToString();
            if (!Page.IsPostBack)
            {
                // The list must be loaded before the FindByText lookup below can match anything.
                oPers.CargaEstatus(cmbEstatus);
                HttpContext Contexto = HttpContext.Current;
                // Items only survive within one request, so they are present only when the page is
                // reached by Server.Transfer. A direct request leaves the fields empty, which
                // means a new process with a blank id.
                if (Contexto.Items["idProceso"] != null)
                {
                    txtIdProceso.Text = Contexto.Items["idProceso"].ToString().Trim();
                    txtDescripcion.Text = Contexto.Items["Descripcion"].ToString().Trim();
                    // The status is matched by its display text, not its value. When nothing
                    // matches, the list keeps its default selection.
                    ListItem li = cmbEstatus.Items.FindByText(Contexto.Items["id_estatus"].ToString().Trim());
                    if (li != null) li.Selected = true;
                }
            }
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            imgRegresar.Click += new System.Web.UI.ImageClickEventHandler(imgRegresar_Click);
            imgGuardar.Click += new System.Web.UI.ImageClickEventHandler(imgGuardar_Click);
        }

        private void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Server.Transfer("fh_catProceso.aspx");
        }

        private void imgGuardar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            if (txtDescripcion.Text.Trim().Length == 0)
                lbMensaje.Text = "Debe proporcionar la descripcion del proceso";
            else if (cmbEstatus.SelectedIndex <= 0)
                lbMensaje.Text = "Debe proporcionar el estatus del proceso";
            else if (oPers.GuardaProceso(txtIdProceso.Text, cmbEstatus.SelectedValue, txtDescripcion.Text))
                lbMensaje.Text = "Proceso guardado exitosamente";
            else
                lbMensaje.Text = "No se guardo el proceso";
        }
    }
}
