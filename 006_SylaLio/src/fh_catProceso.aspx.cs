/*
 * Lists processes in a grid loaded by MuestraProcesos on first load. Selecting a row copies its
 * cells into labels. View state keeps those labels across postbacks for the Edit button. New and
 * Edit put id, description and status into HttpContext.Items and Server.Transfer to
 * fh_editaProceso.aspx, which can read them within the same request.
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
    public class fh_catProceso : System.Web.UI.Page
    {
        protected HtmlForm Form1;
        protected DataGrid grdProceso;
        protected ImageButton imgRegresar;
        protected ImageButton imgNuevo;
        protected ImageButton imgEditar;
        protected Label lblEstatus;
        protected Label lblDescripcion;
        protected Label lblIdproceso;
        protected TextBox TextBox1;
        protected ImageButton imgBuscar;

        private clsPersMenus oPers = new clsPersMenus();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                oPers.Servidor = Session["sServidor"].ToString();
                oPers.MuestraProcesos(grdProceso);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            grdProceso.ItemCommand += new DataGridCommandEventHandler(grdProceso_ItemCommand);
            imgNuevo.Click += new ImageClickEventHandler(imgNuevo_Click);
            imgEditar.Click += new ImageClickEventHandler(imgEditar_Click);
        }

        private void grdProceso_ItemCommand(object source, DataGridCommandEventArgs e)
        {
            if (e.CommandName == "select")
            {
                // Cell indexes 1 to 3 must match the grid's column order for id, description and
                // status.
                lblIdproceso.Text = e.Item.Cells[1].Text;
                lblDescripcion.Text = e.Item.Cells[2].Text;
                lblEstatus.Text = e.Item.Cells[3].Text;
            }
        }

        private void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            HttpContext Contexto = HttpContext.Current;
            // Empty strings are passed for a new process. Items.Add throws if the key is already
            // present in this request.
            Contexto.Items.Add("idProceso", "");
            Contexto.Items.Add("Descripcion", "");
            Contexto.Items.Add("id_estatus", "");

            Server.Transfer("fh_editaProceso.aspx");
        }
        private void imgEditar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            HttpContext Contexto = HttpContext.Current;
            // If no row was selected, the labels still hold their initial text, and that text is
            // passed on.
            Contexto.Items.Add("idProceso", lblIdproceso.Text);
            Contexto.Items.Add("Descripcion", lblDescripcion.Text);
            Contexto.Items.Add("id_estatus", lblEstatus.Text);
            Server.Transfer("fh_editaProceso.aspx");
        }
    }
}
