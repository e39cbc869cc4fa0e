/*
 * Lets a user pick menu options from a grid for the role in Session["Rol"] and save them, with the
 * grid filtered by a module dropdown. Page_Load points the shared oPers helper at the server in
 * Session["sServidor"] and, on the first request only, fills the grid, the role labels and the
 * module list. Saving walks the checked rows of two checkbox columns, writes each through
 * AgregaOpcion and rebinds the grid. The return button hands role and origin to Menus.aspx through
 * HttpContext.Items.
 */
namespace SylaLio {
    using System;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls.WebParts;
    using DataGridControls;


    public class fh_AsignaMenus : System.Web.UI.Page {
        /// <summary>
        /// One helper per page instance, so per request; handlers can use it because Page_Load,
        /// which sets its Servidor, runs before postback events.
        /// </summary>
        clsPersMenus oPers = new clsPersMenus();

        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Label lblOpcionesDisponibles;
        protected System.Web.UI.WebControls.Label lblRoll;
        protected System.Web.UI.WebControls.CheckBox chkSelTodosLeer;
        protected System.Web.UI.WebControls.CheckBox chkSelTodosGuardar;
        protected System.Web.UI.WebControls.DataGrid grdMenusDisponibles;
        protected System.Web.UI.WebControls.ImageButton imgRegresar;
        protected System.Web.UI.WebControls.ImageButton Guardar;
        protected System.Web.UI.WebControls.ImageButton imgQuitar;
        protected System.Web.UI.WebControls.Label lbMensaje;
        protected System.Web.UI.WebControls.DropDownList cmbModDisponibles;
        protected System.Web.UI.WebControls.Label lblIdRoll;
        protected System.Web.UI.WebControls.Label lblOrigen;

        protected void Page_Load(object sender, System.EventArgs e) {
            // Session["sServidor"] and Session["Rol"] must exist before this page is reached, or
            // ToString throws a NullReferenceException.
            oPers.Servidor = Session["sServidor"].ToString();

            HttpContext pag = HttpContext.Current;
            
            if (!(Page.IsPostBack)) {
                oPers.MuestraMenusNoAsignados(grdMenusDisponibles, Session["Rol"].ToString(), "");
                // lblIdRoll and lblOrigen are set only on the first request and read later by
                // imgRegresar_Click, so their text must survive postbacks in view state.
                lblIdRoll.Text = Session["Rol"].ToString();
                lblRoll.Text = oPers.BuscaRoll(Session["Rol"].ToString());
                // Items["origen"] and Items["Rol"] exist only when another page transferred here,
                // so a direct first request falls back to an empty origin and the session role.
                lblOrigen.Text = Convert.ToString(pag.Items["origen"]);
                oPers.CargaModulos((pag.Items["Rol"] ?? Session["Rol"]).ToString(), cmbModDisponibles, false, "*");
            }

            lblOpcionesDisponibles.Text = grdMenusDisponibles.Items.Count.ToString();
        }
        protected override void OnInit(EventArgs e)
        {
            // Attaches the click handlers before base.OnInit, so they are in place before postback
            // events are raised.
            InitializeComponent();
            base.OnInit(e);
        }
        private void InitializeComponent() {
            imgRegresar.Click += new System.Web.UI.ImageClickEventHandler(imgRegresar_Click);
            Guardar.Click += new System.Web.UI.ImageClickEventHandler(Guardar_Click);
        }

        private void Guardar_Click(object sender, System.Web.UI.ImageClickEventArgs e) {
            int[] indicesSeleccionados;
            int indice;
            // A row checked in column 1 is saved with "S" as the third argument, one checked in
            // column 2 with "S" as the fourth; a row checked in both gets two calls. Each call
            // sends the row's fourth cell text. Indexes {0, 2} in column 1 give two calls, for
            // rows 0 and 2.
            System.Web.UI.WebControls.DataGridColumn colum = grdMenusDisponibles.Columns[1];
            DataGridControls.CheckBoxColumn mycolumn = (CheckBoxColumn)colum;
            indicesSeleccionados = mycolumn.SelectedIndexes;
            foreach (int i in indicesSeleccionados) {
                indice = i;
                if (oPers.AgregaOpcion(Session["Rol"].ToString(), grdMenusDisponibles.Items[indice].Cells[3].Text, "S", "", Session["Entidad"].ToString())) {
                    // lbMensaje is overwritten per row, so it ends with the last call's result and
                    // is unchanged when nothing is checked.
                    lbMensaje.Text = "Menu actualizado";
                }
                else
                    lbMensaje.Text = "No guardo la opcion";
            }

            colum = grdMenusDisponibles.Columns[2];
            mycolumn = (CheckBoxColumn)colum;
            indicesSeleccionados = mycolumn.SelectedIndexes;
            foreach (int i in indicesSeleccionados) {
                indice = i;
                if (oPers.AgregaOpcion(Session["Rol"].ToString(), grdMenusDisponibles.Items[indice].Cells[3].Text, "", "S", Session["Entidad"].ToString())) {
                    lbMensaje.Text = "Menu actualizado";
                }
                else
                    lbMensaje.Text = "No guardo la opcion";
            }

            // Rebinds with an empty module value, as on the first request, not with
            // cmbModDisponibles.SelectedValue.
            oPers.MuestraMenusNoAsignados(grdMenusDisponibles, Session["Rol"].ToString(), "");
        }
        private void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e) {
            HttpContext pag = HttpContext.Current;

            // Server.Transfer keeps this HttpContext, so Menus.aspx can read these keys the way
            // Page_Load reads them here.
            pag.Items.Add("Rol", lblIdRoll.Text);
            pag.Items.Add("origen", lblOrigen.Text);
            Server.Transfer("Menus.aspx");
        }
        protected void chkSelTodosGuardar_CheckedChanged(object sender, System.EventArgs e) {
            DataGridControls.CheckBoxColumn mycolumn;

            // Only checks or clears the column's boxes; nothing is saved until Guardar_Click.
            System.Web.UI.WebControls.DataGridColumn colum = grdMenusDisponibles.Columns[2];
            mycolumn = (CheckBoxColumn)colum;
            mycolumn.SeleccionarTodos(chkSelTodosGuardar.Checked);
        }
        protected void chkSelTodosLeer_CheckedChanged(object sender, System.EventArgs e) {
            System.Web.UI.WebControls.DataGridColumn colum = grdMenusDisponibles.Columns[1];
            DataGridControls.CheckBoxColumn mycolumn = (CheckBoxColumn)colum;
            mycolumn.SeleccionarTodos(chkSelTodosLeer.Checked);
        }
        protected void cmbModDisponibles_SelectedIndexChanged(object sender, System.EventArgs e) {
            // Recounts because the count in Page_Load was taken before this rebind.
            oPers.MuestraMenusNoAsignados(grdMenusDisponibles, Session["Rol"].ToString(), cmbModDisponibles.SelectedValue);
            lblOpcionesDisponibles.Text = grdMenusDisponibles.Items.Count.ToString();
        }

        private void grdMenusDisponibles_ItemCreated(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e){
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.SelectedItem){
                e.Item.Attributes.Add("onClick", "__doPostBack('grdMenusDisponibles$_ctl" + (e.Item.ItemIndex + 2).ToString() + "$_ctl0','')");
            }
        }
   }
}
