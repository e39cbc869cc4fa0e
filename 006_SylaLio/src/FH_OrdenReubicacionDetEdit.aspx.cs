using System;
using System.Data;
using System.Data.SqlClient;

namespace SylaLio
{
    /// <summary>
    /// The lower frame of FH_OrdenReubicacionFrames: the lines of the relocation order of
    /// Session["id_incidencia"], loaded again by FH_Reubicacion after each line it saves.
    /// </summary>
    public class FH_OrdenReubicacionDetEdit : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.DataGrid Gr_Detalle;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["sServidor"] == null)
                Server.Transfer("LogOut.aspx");
            // The report of the order answers its header, then its lines.
            SqlDataAdapter da = new SqlDataAdapter("exec sp_WebRptReubicacionReporte @p0", "server='" + Session["sServidor"].ToString().Trim()
                + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim() + "'");
            da.SelectCommand.Parameters.AddWithValue("@p0", Session["id_incidencia"].ToString().Trim());
            DataSet ds = new DataSet();
            da.Fill(ds);
            Gr_Detalle.DataSource = ds.Tables[1];
            Gr_Detalle.DataBind();
        }
    }
}
