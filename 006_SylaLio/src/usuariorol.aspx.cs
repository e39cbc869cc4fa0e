/*
 * Lists roles in a grid and sends the selected role to editing, cloning or menu-option pages. A
 * request with no server in session is redirected to logout.asp. Otherwise the grid is filled with
 * all roles on first load, and the add and edit buttons get the client-side FocusCtrl. Selecting a
 * row copies its cells into text boxes and labels. The other buttons put those values into
 * HttpContext.Items and call Server.Transfer, which runs the target page within the same request
 * so it can read the items.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace SylaLio
{
    public class UsuarioRol : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.TextBox txtIdRol;
        protected System.Web.UI.WebControls.TextBox txtRolDescripcion;
        protected System.Web.UI.WebControls.DataGrid grdRoles;
        protected System.Web.UI.WebControls.ImageButton imgAgregar;
        protected System.Web.UI.WebControls.ImageButton imgQuitar;
        protected System.Web.UI.WebControls.ImageButton imgEditar;
        protected System.Web.UI.WebControls.ImageButton imgVerOpciones;
        protected System.Web.UI.WebControls.ImageButton imgClonar;
        protected System.Web.UI.WebControls.Label lbMensaje;
        protected System.Web.UI.WebControls.Label Label7;
        protected System.Web.UI.WebControls.TextBox txtBusqueda;
        protected System.Web.UI.WebControls.ImageButton imgBuscar;
        protected System.Web.UI.WebControls.ImageButton imgTodos;
        protected System.Web.UI.WebControls.TextBox txtIdroll;
        protected System.Web.UI.WebControls.Label lblEntidad;
        protected System.Web.UI.WebControls.Label lblStatus;
        protected System.Web.UI.WebControls.Label lblRoll;
        protected System.Web.UI.WebControls.Label lblJerarquia;

        clsPersMenus oPers = new clsPersMenus();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["sServidor"] == null)
            {
                Response.Redirect("logout.asp");
            }
            else
            {
                oPers.Servidor = Session["sServidor"].ToString();
                if (!Page.IsPostBack)
                {
                    oPers.MuestraRoles(grdRoles, "");
                    // On first load, miCookie is echoed back if the browser sent it and created
                    // empty otherwise, so the response carries it either way.
                    HttpCookie cookieSeleccion = Request.Cookies["miCookie"];
                    if (cookieSeleccion != null)
                    {
                        Response.Cookies.Set(Request.Cookies["miCookie"]);
                    }
                    else
                    {
                        HttpCookie newCookie = new HttpCookie("miCookie", "");
                        Response.Cookies.Set(newCookie);
                    }
                }

                imgAgregar.Attributes.Add("onclick", "FocusCtrl()");
                imgEditar.Attributes.Add("onclick", "FocusCtrl()");
            }
        }

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
            this.grdRoles.ItemCreated += new System.Web.UI.WebControls.DataGridItemEventHandler(this.grdRoles_ItemCreated);
            this.grdRoles.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grdRoles_ItemCommand);
            this.imgAgregar.Click += new System.Web.UI.ImageClickEventHandler(this.imgAgregar_Click);
            this.imgEditar.Click += new System.Web.UI.ImageClickEventHandler(this.imgEditar_Click);
            this.imgVerOpciones.Click += new System.Web.UI.ImageClickEventHandler(this.imgVerOpciones_Click);
            this.imgBuscar.Click += new System.Web.UI.ImageClickEventHandler(this.imgBuscar_Click);
            this.imgTodos.Click += new System.Web.UI.ImageClickEventHandler(this.imgTodos_Click);
            this.imgClonar.Click += new System.Web.UI.ImageClickEventHandler(this.imgClonar_Click);
		}

        /// <summary>
        /// Only "select" is handled. Cell 1, the role id, fills both txtIdRol and txtIdroll; cell 2
        /// is the description, cell 3 the status and cell 4 the hierarchy. The description box is
        /// disabled so the selected text cannot be edited.
        /// </summary>
        private void grdRoles_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
        {
            if (e.CommandName == "select")
            {
                txtIdRol.Text = e.Item.Cells[1].Text.Trim();
                txtRolDescripcion.Text = e.Item.Cells[2].Text.Trim();
                txtRolDescripcion.Enabled = false;

                txtIdroll.Text = e.Item.Cells[1].Text.Trim();
                lblRoll.Text = e.Item.Cells[2].Text.Trim();
                lblStatus.Text = e.Item.Cells[3].Text.Trim();
                lblJerarquia.Text = e.Item.Cells[4].Text.Trim();
            }
        }

        private void imgAgregar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Transfers with the form preserved but adds no Items, so the edit page gets no IdRol
            // from this button.
            Server.Transfer("fh_editausuariorol.aspx", true);
        }

        /// <summary>
        /// Para pasar valores de pagina a pagina utilizamos HttpContext para que no 
        /// passe de la vista del usuario, asi en la pagina destino, en el page_load
        /// Extraemos los datos que correspondan a cada variable.
        /// 
        /// Para Regresar desde la página destino solo se llama un Server.Transfer 
        /// desde el botón correspondiente
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgEditar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Does nothing until a row selection has filled txtIdroll. Here "Rol" carries the
            // description label, whereas imgVerOpciones stores the id under that key.
            if (txtIdroll.Text.Trim().Length > 0)
            {
                HttpContext objContexto = HttpContext.Current;
                objContexto.Items.Add("IdRol", txtIdroll.Text);
                objContexto.Items.Add("IdEntidad", lblEntidad.Text);
                objContexto.Items.Add("IdEstatusRol", lblStatus.Text);
                objContexto.Items.Add("Rol", lblRoll.Text);
                objContexto.Items.Add("Jerarquia", lblJerarquia.Text);
                Server.Transfer("fh_editausuariorol.aspx", true);
            }
        }

        private void imgVerOpciones_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Clears any earlier message so only the current result is shown.
            lbMensaje.Text = "";
            if (txtIdRol.Text.Trim().Length == 0)
            {
                lbMensaje.Text = "Debe seleccionar un rol";
            }
            else
            {
                // Carga las variables de la página UsuarioRol.aspx
                // para que pueda ser leída desde otra página.
                HttpContext objContexto = HttpContext.Current;
                // The id goes both into Items under "Rol" and into the op query string; origen
                // records this page's name.
                objContexto.Items.Add("Rol", txtIdRol.Text);
                objContexto.Items.Add("origen", "UsuarioRol.aspx");

                // Redirecciona hacia la página de menus
                Server.Transfer("Menus.aspx?op=" + txtIdRol.Text);
            }
        }

        private void grdRoles_ItemCreated(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
        {
        }

        /// <summary>
        /// Filters the grid by the search text; an empty box makes the same MuestraRoles call as
        /// imgTodos.
        /// </summary>
        private void imgBuscar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            txtRolDescripcion.Enabled = false;
            oPers.MuestraRoles(grdRoles, txtBusqueda.Text);
        }

        private void imgTodos_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            txtBusqueda.Text = "";
            oPers.MuestraRoles(grdRoles, "");
        }

        /// <summary>
        /// Runs only after a row selection has set lblRoll; the role name and id go to
        /// fh_Copiaroll.aspx through Items.
        /// </summary>
        private void imgClonar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            if (lblRoll.Text.Trim().Length > 0)
            {
                HttpContext objContexto = HttpContext.Current;
                objContexto.Items.Add("NombreRol", lblRoll.Text);
                objContexto.Items.Add("IdRol", txtIdroll.Text);
                Server.Transfer("fh_Copiaroll.aspx");
            }
        }
    }
}
