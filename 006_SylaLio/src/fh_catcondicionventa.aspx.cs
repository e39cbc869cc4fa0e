using System;

namespace SylaLio
{
    /// <summary>
    /// The sales conditions (ordencondicion): each opens fh_condicionventa.aspx?id=N to be edited,
    /// and "Nuevo" opens it with id=0 for a new one; its "Regresar" comes back here.
    /// </summary>
    public class fh_catcondicionventa : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.DataGrid GrCondiciones;

        private clsPersLorraVio oPers = new clsPersLorraVio();

        protected void Page_Load(object sender, EventArgs e)
        {
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString().Trim();
            oPers.Sentencia = "select id_ordencondicion, oco_nombre from ordencondicion order by id_ordencondicion";
            GrCondiciones.DataSource = oPers.BuscaInfo();
            GrCondiciones.DataBind();
        }
    }
}
