/*
 * Lists the documents attached to a distribution order for the incident held in
 * Session["id_Incidencia"], and lets the user add, edit or delete one of them. Edit and new do not
 * change this page: they send the first frame of the parent window to
 * FH_OrdenDistribucionDocumentos.aspx. Delete happens in two steps. imgEliminar_Click shows a
 * confirmation that reloads this page with "do=<id>". Page_Load then sees that parameter and runs
 * the delete, scoped to the same incident. Every request needs Session["sBase"] and
 * Session["sServidor"] set, because oPers reads them before any query runs.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace SylaLio
{
public partial class FH_OrdeDistribucionDocumentosCab : System.Web.UI.Page
{
    protected HtmlForm form1;
    protected Label lbTitulo;
    protected DataGrid Gr_Cabecera;
    protected ImageButton imgNuevo;
    protected ImageButton imgEditar;
    protected ImageButton imgEliminar;

    clsPersLorraVio oPers = new clsPersLorraVio();
    protected void Page_Load(object sender, EventArgs e)
    {
        
        // These run on every request, before the delete branch and before CargaGrid. If either
        // session key is missing, ToString throws.
        oPers.DataBase = Session["sBase"].ToString();
        oPers.Servidor = Session["sServidor"].ToString();

        if (Request.QueryString["do"] != null)
        {
            //eliminará el documento proporcionado
            long idDocumento;
            // If the value is not a number, TryParse leaves idDocumento at 0, so the delete then
            // looks for id 0.
            long.TryParse(Request.QueryString["do"], out idDocumento);
            oPers.Sentencia = "delete fhl..ordendistribuciondocumentos where id_ordendistribuciondoc="+idDocumento+" and id_incidencia=" + Session["id_Incidencia"].ToString(); 
            // Any result above zero from Ejecuta is reported as a successful removal.
            if (oPers.Ejecuta() > 0)
            {
                oPers.ShowMessage("Se dio de baja el documento",this);
                CargaGrid();
            }
            else
                oPers.ShowMessage("No fue posible dar de baja el documento",this);
            
        }

        // The grid is bound only on the first load. Postbacks keep the bound items, so the
        // checkbox indexes read in the click handlers still point at the same rows.
        if (!this.Page.IsPostBack)
        {
            CargaGrid();
        }
    }

    private void CargaGrid()
    {
        // The incident id from the session limits both this list and the delete to one incident's
        // documents.
        oPers.Sentencia = "select id_OrdenDistribucionDoc,id_ordenDistribucion, odidoc_documentos Documentos,odidoc_referencia Referencia from fhl..ordendistribuciondocumentos  with (nolock) where id_incidencia=" + Session["id_Incidencia"].ToString();
        Gr_Cabecera.DataSource = oPers.BuscaInfo();
        Gr_Cabecera.DataBind();
    }
    protected void imgEditar_Click(object sender, ImageClickEventArgs e)
    {
        int Indice = -1;
        // This assumes the grid's first column is a CheckBoxColumn; if it is not, the cast throws.
        DataGridControls.CheckBoxColumn dgCol = (DataGridControls.CheckBoxColumn)Gr_Cabecera.Columns[0];
        // Exactly one row must be checked. Zero and more than one are each rejected with their own
        // message.
        if (dgCol.SelectedIndexes.Length == 0)
        {
            oPers.ShowMessage("debe seleccionar almenos un ticket", this);
            return;
        }
        if (dgCol.SelectedIndexes.Length > 1)
        {
            oPers.ShowMessage("seleccione solo un ticket", this);
            return;
        }
        Indice = int.Parse(dgCol.SelectedIndexes[0].ToString());

        // Cell 4 of the chosen row is read as the document id and passed as "id" to the detail
        // page.
        string idDocumentoOD = Gr_Cabecera.Items[Indice].Cells[4].Text.Trim(); ;

        // The startup script retargets window.parent.frames[0], so the page only works when hosted
        // inside a frameset.
        Page.RegisterStartupScript("FrameRefresh5", "<script languaje=javascript>window.parent.frames[0].location='FH_OrdenDistribucionDocumentos.aspx?id=" + idDocumentoOD + "';</script>");
    }
    protected void imgNuevo_Click(object sender, ImageClickEventArgs e)
    {
        //abrira el documento para crear nuevo documento en la order de distribucion
        Page.RegisterStartupScript("FrameRefresh5", "<script languaje=javascript>window.parent.frames[0].location='FH_OrdenDistribucionDocumentos.aspx';</script>");
    }
    protected void imgEliminar_Click(object sender, ImageClickEventArgs e)
    {
        int Indice = -1;
        DataGridControls.CheckBoxColumn dgCol = (DataGridControls.CheckBoxColumn)Gr_Cabecera.Columns[0];
        if (dgCol.SelectedIndexes.Length == 0)
        {
            oPers.ShowMessage("debe seleccionar almenos un ticket", this);
            return;
        }
        if (dgCol.SelectedIndexes.Length > 1)
        {
            oPers.ShowMessage("seleccione solo un ticket", this);
            return;
        }
        Indice = int.Parse(dgCol.SelectedIndexes[0].ToString());
        // Cell 2 holds the document text shown in the confirmation message.
        string documento = Gr_Cabecera.Items[Indice].Cells[2].Text.Trim();
        string Mensaje = "Va eliminar definitvamente el documento: " + documento;
        // When the user accepts, this same page is requested with do=<cell 4 id>, and the
        // Page_Load branch performs the delete.
        oPers.ConfirmaAccionxPagina("FH_OrdeDistribucionDocumentosCab.aspx", this, "form1", Mensaje, "do=" + Gr_Cabecera.Items[Indice].Cells[4].Text.Trim());
    }
}
}
