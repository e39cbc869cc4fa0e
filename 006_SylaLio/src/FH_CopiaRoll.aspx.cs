/*
 * Copies an existing role's options into a new role, optionally under a different entity. On the
 * first request, Page_Load reads the source role's name and id from HttpContext.Items, fills the
 * hierarchy, status and account lists, and shows the current entity's business name. Clicking save
 * validates the form and then passes the stored role id, current entity and the user's choices to
 * ClonarRol. Clicking back transfers to usuariorol.aspx.
 */
using System;
using System.Web.UI;  
  
namespace SylaLio
{

public class FH_CopiaRoll : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    protected System.Web.UI.WebControls.Label lblTitulo;
    protected System.Web.UI.WebControls.TextBox ed_RolActual;
    protected System.Web.UI.WebControls.TextBox ed_NuevoRoll;
    protected System.Web.UI.WebControls.TextBox ed_EntidadActual;
    protected System.Web.UI.WebControls.DropDownList cmbNuevaEntidad;
    protected System.Web.UI.WebControls.DropDownList cmbJerarquia;
    protected System.Web.UI.WebControls.DropDownList cmbEstatus;
    protected System.Web.UI.WebControls.ImageButton imgRegresar;
    protected System.Web.UI.WebControls.ImageButton imgGuardar;
    protected System.Web.UI.WebControls.Label lbMensaje;
    protected System.Web.UI.WebControls.Label lblIDRoll;
    protected System.Web.UI.WebControls.Label lblEntidadActual;

    /// <summary>
    /// A new helper is created for each request, so Page_Load sets its Servidor before any handler
    /// uses it.
    /// </summary>
    clsPersMenus oPers = new clsPersMenus();

    protected void Page_Load(object sender, System.EventArgs e)
    {

        // A session without a server value is sent to logout before any data access runs.
        if (Session["sServidor"] == null)
        {
            Response.Redirect("logout.asp");
            return;
        }

        System.Web.HttpContext vThisPage = System.Web.HttpContext.Current;

        oPers.Servidor = Session["sServidor"].ToString();

        if (!this.Page.IsPostBack)
        {
                // HttpContext.Items lasts only for the current request, so the page must be
                // reached in the same request that set NombreRol and IdRol. Otherwise ToString
                // fails on null.
                lblTitulo.Text = " Copia de opciones del rol  " + vThisPage.Items["NombreRol"].ToString();
                // The labels keep the role id and entity in view state, so they survive the
                // postback when save is clicked.
                lblIDRoll.Text = vThisPage.Items["IdRol"].ToString();
                

                //Carga los datos de filtro
                oPers.CargaJerarquias(this.cmbJerarquia);
                oPers.CargaEstatus(this.cmbEstatus);
                oPers.CargaCuentas(this.cmbNuevaEntidad, "27");

               
                ed_RolActual.Text = vThisPage.Items["NombreRol"].ToString();
                lblEntidadActual.Text = Session["Entidad"].ToString();
                // Throws if Buscausuario returns no row for the session entity.
                ed_EntidadActual.Text = 
                 oPers.Buscausuario(Session["Entidad"].ToString()).Tables[0].Rows[0]["per_RazonSocial"].ToString().Trim();
               

             }




    }

    protected override void OnInit(System.EventArgs e)
    {
        // Handlers are attached during Init, which is before postback events are raised.
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.imgRegresar.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresar_Click);
        this.imgGuardar.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuardar_Click);
    }

    private void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {
        Server.Transfer("usuariorol.aspx");

    }

    private void imgGuardar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {
        if (ValidaCaptura())
        {
           
            // The new role name is stored in upper case.
            if (oPers.ClonarRol(lblIDRoll.Text, ed_NuevoRoll.Text.ToUpper(), cmbJerarquia.SelectedValue, lblEntidadActual.Text, cmbNuevaEntidad.SelectedValue, cmbEstatus.SelectedValue))
            {
                lbMensaje.Text = "Rol generado existosamente";
            }
            else lbMensaje.Text = "No se genero rol";
        }
    }

    private bool ValidaCaptura()
    {
        // Every check runs, so when several fail, lbMensaje shows only the last one. For example,
        // an empty new role plus no status selected shows "Se requiere un Estatus".
        bool valida = true;
        if (ed_NuevoRoll.Text.Trim().Length==0)
        {
            lbMensaje.Text = "Se requiere un Nuevo Rol";
            valida = false;
        }

         if (lblEntidadActual.Text.Trim().Length == 0)
        {
            lbMensaje.Text = "Se requiere una Entidad actual";
            valida = false;
        }

        // Index 0 counts as no choice in each list.
        if (cmbNuevaEntidad.SelectedIndex == 0)
        {
            lbMensaje.Text = "Se requiere una nueva Entidad";
            valida = false;
        }

         if (ed_RolActual.Text.Trim().Length == 0)
        {
            lbMensaje.Text = "Se requiere el Rol actual";
            valida = false;
        }

        
        if (cmbJerarquia.SelectedIndex == 0)
        {
            lbMensaje.Text = "Se requiere un Nivel";
            valida = false;
        }


        if (cmbEstatus.SelectedIndex == 0)
        {
            lbMensaje.Text = "Se requiere un Estatus";
            valida = false;
        }
        return valida;
    }

    public FH_CopiaRoll()
    {
    }

}
}
