/*
 * Code-behind for the manifest detail editor. Each load, including postbacks, copies the session
 * connection and identity values into fields and the persistence object. It then feeds the
 * session's manifest id and server into the ObjectDataSource behind the ReorderList, which selects
 * and updates only that manifest's lines.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using AjaxControlToolkit;
using System.ComponentModel;
using System.Data.SqlClient;

namespace SylaLio
{
    public partial class FH_ManifiestoDet_Edit : System.Web.UI.Page
    {
        private string lsServidor = "";
        private string lsBase = "";
        private string lsIdPersona = "";
        private string lsEntidad = "";
        private string lsFecIni = "";
        private string lsFecFin = "";

        clsPersLorraVio oPers = new clsPersLorraVio();

        ReorderClass Reorder = new ReorderClass();

        protected void Page_Load(object sender, EventArgs e)
        {
            lsServidor = Session["sServidor"].ToString();
            lsBase = Session["sBase"].ToString();
            lsIdPersona = Session["Id_persona"].ToString();
            lsEntidad = Session["Entidad"].ToString();

            oPers.Servidor = lsServidor;
            oPers.DataBase = lsBase;

            // Parameters are addressed by position, so the data source's parameter lists must keep
            // these slots: select 0 and update 6 for the manifest id, select 1 and update 5 for
            // the server.
            ObjectDataSource1.SelectParameters[0].DefaultValue = Session["id_manifiesto"].ToString();
            ObjectDataSource1.SelectParameters[1].DefaultValue = Session["sServidor"].ToString();

            ObjectDataSource1.UpdateParameters[5].DefaultValue = Session["sServidor"].ToString();
            ObjectDataSource1.UpdateParameters[6].DefaultValue = Session["id_manifiesto"].ToString();
        }

    }
}
