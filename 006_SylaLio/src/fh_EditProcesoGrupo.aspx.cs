/*
 * ASP.NET Web Forms page for editing a group process record. On first load it fills the priority
 * and procedure lists through clsPersMenus, then fills the fields either from the stored record
 * for context.Items["idgrupo"] or from context items and session values. HttpContext.Items lasts
 * only for one request, so those values must be set by the page that hands the request over.
 * Guardar sends the form values to GuardaProcesoGrupo and shows the result in lbMensaje, and
 * Regresar transfers to fh_procesogrupo.aspx.
 */
namespace SylaLio
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

    public class fh_EditProcesoGrupo  : System.Web.UI.Page
    {
        #region Controles
        protected HtmlForm Form1;
        protected TextBox txtIdGrupo;
        protected TextBox txtPersona;
        protected DropDownList cmbProcedimiento;
        protected TextBox txtDescripcion;
        protected TextBox txtZona;
        protected DropDownList cmbPrioridades;
        protected TextBox txtSecuencia;
        protected System.Web.UI.WebControls.ImageButton imgRegresar;
        protected System.Web.UI.WebControls.ImageButton imgGuardar;
        protected Label lbMensaje;
        #endregion

        #region Variables
        /// <summary>
        /// Data access for the whole page; every call on it needs Servidor set first, which
        /// Page_Load does.
        /// </summary>
        private clsPersMenus oPers = new clsPersMenus();
        #endregion

        #region Page_Load
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Session["sServidor"] must be set before this page loads, or this throws. oPers is
            // created again on every request, so the save on a postback needs it too.
            oPers.Servidor = Session["sServidor"].ToString();

            // Lists are filled only on first load, since refilling on a postback would replace
            // them and lose the user's choice before the save reads SelectedValue.
            if (!Page.IsPostBack)
            {
                ListItem item=null;

                // Both lists must be filled before the FindByValue lookups below, or no item could
                // be selected.
                oPers.MuestraPrioridades(cmbPrioridades);
                oPers.MuestraProcedimientos(cmbProcedimiento);

                HttpContext context = HttpContext.Current;

                if (context.Items["idgrupo"] != null)
                {
                    DataSet dsPer = oPers.ConsultaProcGpo(context.Items["idgrupo"].ToString());
                    // When the group has no row, every field stays empty, including txtIdGrupo.
                    if (dsPer.Tables[0].Rows.Count > 0)
                    {
                        txtIdGrupo.Text = context.Items["idgrupo"].ToString().Trim();
                        txtPersona.Text = dsPer.Tables[0].Rows[0]["per_Razonsocial"].ToString().Trim();
                        txtDescripcion.Text = dsPer.Tables[0].Rows[0]["Descripcion"].ToString().Trim();
                        txtZona.Text= dsPer.Tables[0].Rows[0]["ID_Zona"].ToString();

                        // A stored priority of -1 is looked up as "0", so -1 selects the item
                        // whose value is "0"; if no item matches, the list keeps its default
                        // selection.
                        item = cmbPrioridades.Items.FindByValue(dsPer.Tables[0].Rows[0]["id_prioridad"].ToString()=="-1"?"0":dsPer.Tables[0].Rows[0]["id_prioridad"].ToString());
                        if (item != null) item.Selected = true;

                        item = cmbProcedimiento.Items.FindByValue(dsPer.Tables[0].Rows[0]["id_procedimiento"].ToString());
                        if (item != null) item.Selected = true;

                        txtSecuencia.Text = dsPer.Tables[0].Rows[0]["Prc_secuencia"].ToString();

                    }
                }
                else
                {
                    // New-record path: txtIdGrupo stays empty, and Session["Entidad"] and the
                    // idProcedimiento, idPrioridad and idZona context items must all exist, or
                    // ToString throws.
                    txtPersona.Text = Session["Entidad"].ToString();

                    item = cmbProcedimiento.Items.FindByValue(context.Items["idProcedimiento"].ToString());
                    if (item != null) item.Selected = true;

					// Same -1 to "0" mapping as the edit path, done here by overwriting the
					// context item.
					if (context.Items["idPrioridad"].ToString()=="-1")
						context.Items["idPrioridad"]="0";
                    item = cmbPrioridades.Items.FindByValue(context.Items["idPrioridad"].ToString());
                    if (item != null) item.Selected = true;

                    txtZona.Text = context.Items["idZona"].ToString();

                }
            }
        }
        #endregion

        #region Código generado por el Diseñador de Web Forms
        override protected void OnInit(EventArgs e)
        {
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
            Server.Transfer("fh_procesogrupo.aspx");
        }

        private void imgGuardar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // The group id comes from txtIdGrupo as posted back, not from the context item, so it
            // is empty when saving a new record.
            if (oPers.GuardaProcesoGrupo(txtIdGrupo.Text,txtPersona.Text,cmbProcedimiento.SelectedValue,txtDescripcion.Text,txtZona.Text,cmbPrioridades.SelectedValue,txtSecuencia.Text))
            {
                lbMensaje.Text = "Informacion guardada";
            }else
                lbMensaje.Text = "Informacion No se guardada";
        }

    }
}
