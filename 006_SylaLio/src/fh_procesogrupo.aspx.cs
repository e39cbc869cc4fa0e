/*
 * Lists process groups and the procedures and priorities for a new one. A row's "select" command
 * stores its group id in lblIdGrupo, which view state keeps across postbacks. Editar and Procesos
 * need that id, and pass it as Items["idgrupo"] through Server.Transfer. Nuevo passes the chosen
 * procedure, priority and zone instead.
 */
using System;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SylaLio
{
    /// <summary>
    /// Grupos de procesos por procedimiento, prioridad y zona: alta, edicion y sus procesos.
    /// </summary>
    public class fh_procesogrupo : System.Web.UI.Page
    {
        protected HtmlForm Form1;
        protected DataGrid grdProcesoGrupo;
        protected DropDownList cmbProcedimiento;
        protected DropDownList cmbPrioridades;
        protected TextBox txtZona;
        protected ImageButton imgNuevo;
        protected ImageButton imgEditar;
        protected ImageButton imgProcesos;
        protected Label lblIdGrupo;

        private clsPersMenus oPers = new clsPersMenus();

        protected void Page_Load(object sender, EventArgs e)
        {
            oPers.Servidor = Session["sServidor"].ToString();
            // The lists are filled only once, so rebinding on a postback does not reset the user's
            // choices.
            if (!Page.IsPostBack)
            {
                oPers.MuestraProcedimientos(cmbProcedimiento);
                oPers.MuestraPrioridades(cmbPrioridades);
                oPers.MuestraCatProcesoGrupo(grdProcesoGrupo);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            grdProcesoGrupo.ItemCommand += new DataGridCommandEventHandler(grdProcesoGrupo_ItemCommand);
            imgNuevo.Click += new System.Web.UI.ImageClickEventHandler(imgNuevo_Click);
            imgEditar.Click += new System.Web.UI.ImageClickEventHandler(imgEditar_Click);
            imgProcesos.Click += new System.Web.UI.ImageClickEventHandler(imgProcesos_Click);
        }

        private void grdProcesoGrupo_ItemCommand(object source, DataGridCommandEventArgs e)
        {
            // The command name must be exactly lowercase "select". Cells[1], the second column,
            // holds the group id.
            if (e.CommandName == "select")
                lblIdGrupo.Text = e.Item.Cells[1].Text;
        }

        private void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            HttpContext Contexto = HttpContext.Current;
            Contexto.Items.Add("idProcedimiento", cmbProcedimiento.SelectedValue);
            Contexto.Items.Add("idPrioridad", cmbPrioridades.SelectedValue);
            Contexto.Items.Add("idZona", txtZona.Text.Trim());
            // The target page must read these Items during this same request, because they are
            // gone on its next postback.
            Server.Transfer("fh_EditProcesoGrupo.aspx");
        }

        private void imgEditar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // With no group chosen, the click does nothing and shows no message.
            if (lblIdGrupo.Text.Trim().Length > 0)
            {
                HttpContext.Current.Items.Add("idgrupo", lblIdGrupo.Text);
                Server.Transfer("fh_EditProcesoGrupo.aspx");
            }
        }

        private void imgProcesos_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            if (lblIdGrupo.Text.Trim().Length > 0)
            {
                HttpContext.Current.Items.Add("idgrupo", lblIdGrupo.Text);
                Server.Transfer("fh_Procesogrupodetalle.aspx");
            }
        }
    }
}
