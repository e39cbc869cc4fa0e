/*
 * Edits a role. On first load it fills the entity and hierarchy lists through clsPersMenus, using
 * the session's server and person id. It then prefills the form from HttpContext.Items, which the
 * calling page sets before a Server.Transfer. Saving checks the description and status, then calls
 * GuardaRol and shows the result in lbMensaje. The back button transfers to usuariorol.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using PelvaVia;

namespace SylaLio
{
    public class fh_EditaUsuarioRol : System.Web.UI.Page
    {
        protected HtmlForm Form1;
        protected TextBox txtRolNo;
        protected TextBox txtDescripcionRol;
        protected DropDownList cmbEstatus;
        protected DropDownList cboNivel;
        protected DropDownList cmbEntidad;
        protected ImageButton ImageButton1;
        protected ImageButton imgGuardar;
        protected Label lbMensaje;

        /// <summary>
        /// A new instance is created for each request, so Servidor must be set from the session
        /// before every call, as Page_Load and imgGuardar_Click both do.
        /// </summary>
        private clsPersMenus oPers = new clsPersMenus();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                oPers.Servidor = Session["sServidor"].ToString();
                oPers.CargaCuentas(cmbEntidad, Session["id_persona"].ToString());
                oPers.CargaJerarquias(cboNivel);
                HttpContext Contexto = HttpContext.Current;
                // Items last only for the current request, so they are present only when another
                // page transferred here with IdRol set; otherwise the form stays blank.
                if (Contexto.Items["IdRol"] != null)
                {
                    txtRolNo.Text =Contexto.Items["IdRol"].ToString();
                    txtDescripcionRol.Text = Contexto.Items["Rol"].ToString();
                    ListItem li = cmbEntidad.Items.FindByValue(Contexto.Items["IdEntidad"].ToString());
                    if (li != null) { li.Selected = true; }
                    // Status is matched by display text, while entity and hierarchy are matched by
                    // value; an unmatched entry leaves the list's current selection unchanged.
                    li = cmbEstatus.Items.FindByText(Contexto.Items["IdEstatusRol"].ToString());
                    if (li != null) li.Selected = true;
                    li = cboNivel.Items.FindByValue(Contexto.Items["Jerarquia"].ToString());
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
            ImageButton1.Click += new ImageClickEventHandler(ImageButton1_Click);
            imgGuardar.Click += new ImageClickEventHandler(imgGuardar_Click);
        }

        protected void txtRolNo_TextChanged(object sender, EventArgs e)
        {

        }
        protected void imgGuardar_Click(object sender, ImageClickEventArgs e)
        {
            if (txtDescripcionRol.Text.Trim().Length == 0)
            {
                lbMensaje.Text = "Debe proporcionar la descripcion del rol";
                return;
            }
            // Index 0 counts as "nothing chosen", so only an item after the first passes this
            // check.
            if (cmbEstatus.SelectedIndex == 0)
            {
                lbMensaje.Text = "Debe proporcionar el Estatus del rol";
                return;
            }
            lbMensaje.Text = "";
            oPers.Servidor = Session["sServidor"].ToString();
            // The description is trimmed and uppercased before saving; the role number goes
            // through exactly as typed, even when empty.
            if (oPers.GuardaRol(txtRolNo.Text, txtDescripcionRol.Text.Trim().ToUpper(), cmbEntidad.SelectedValue, cmbEstatus.SelectedValue, cboNivel.SelectedValue))
            {
                lbMensaje.Text = "rol guardado satisfactoriamente";
            }
            else
                lbMensaje.Text = "No se guardo el rol";
        }
        protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
        {
            Server.Transfer("usuariorol.aspx");
        }
    }
}
