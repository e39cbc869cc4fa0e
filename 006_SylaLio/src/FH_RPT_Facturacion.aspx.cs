using System;
using System.Data;
using System.Web.UI.WebControls;

namespace SylaLio {
    /// <summary>
    /// The billing report: runs the query that FH_FacturacionCab's "Imprimir" leaves in
    /// Session["sQry"] and shows its rows under the report name of Session["sReporte"].
    /// </summary>
    public class FH_RPT_Facturacion : System.Web.UI.Page {
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.DataGrid GrResultado;

        clsPersOrdenDistribucion oPers = new clsPersOrdenDistribucion();

        protected void Page_Load(object sender, System.EventArgs e) {
            if (Session["sServidor"] == null)
                Server.Transfer("LogOut.aspx");
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
            lbTitulo.Text = Session["sReporte"].ToString();
            oPers.Sentencia = Session["sQry"].ToString();
            DataSet ds = oPers.BuscaInfo();
            GrResultado.DataSource = ds;
            GrResultado.DataBind();
        }
    }
}
