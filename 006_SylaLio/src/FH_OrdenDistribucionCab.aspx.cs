/*
 * Lists the distribution orders of the Session entity in Gr_Cabecera, with an optional search.
 * Each action button reads the ticked rows through Seleccion, copies their cell text by position
 * into Session keys through Celda, and redirects to the page for that action. The grid is bound
 * only on the first request and on a search, so ticked boxes survive the postback that a button
 * click causes.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SylaLio
{
    /// <summary>
    /// Ordenes de distribucion de la entidad. Con la orden marcada abre sus partidas, documentos, pallets,
    /// la autorizacion de Long Distance o la impresion, dejando en Session lo que esas paginas leen.
    /// </summary>
    public partial class FH_OrdenDistribucionCab : System.Web.UI.Page
    {
        protected DataGrid Gr_Cabecera;
        protected TextBox Ed_BuscarOrden;
        clsPersOrdenDistribucion oPers = new clsPersOrdenDistribucion();

        protected void Page_Load(object sender, EventArgs e)
        {
            // oPers is created again on every request, so Servidor must be set on every request
            // before CargaGrid or ShowMessage use it.
            oPers.Servidor = Session["sServidor"].ToString();
            if (!IsPostBack)
                CargaGrid();
        }

        private void CargaGrid()
        {
            // An empty @Busca returns every order of the entity. Otherwise the text must equal the
            // incidence, the order number or the reference exactly. Unlike the purchase order
            // page, the database name here is always FHL.
            string sSql = "select o.Id_Incidencia, o.Odi_Orden, o.Odi_Referencia, o.Odi_RazonSocialDestino, o.Odi_DireccionDestino, e.Est_Nombre,"
                + " o.Odi_FechaCompromiso, o.Id_OrdenDistribucion, o.Odi_Base from ordendistribucion o"
                + " left join fh_gestion..fh_estatus e on e.id_estatus = o.id_estatus where o.id_entidad = @Entidad"
                + " and (@Busca = '' or convert(varchar(20), o.Id_Incidencia) = @Busca or o.Odi_Orden = @Busca or o.Odi_Referencia = @Busca)"
                + " order by o.Id_OrdenDistribucion desc";
            // The using block disposes the connection, and Fill opens and closes it around the
            // query.
            using (SqlConnection cnx = new SqlConnection("server='" + oPers.Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='FHL'"))
            {
                SqlDataAdapter da = new SqlDataAdapter(sSql, cnx);
                da.SelectCommand.Parameters.AddWithValue("@Entidad", Session["Entidad"].ToString());
                da.SelectCommand.Parameters.AddWithValue("@Busca", Ed_BuscarOrden.Text.Trim());
                DataSet ds = new DataSet();
                da.Fill(ds);
                Gr_Cabecera.DataSource = ds;
                Gr_Cabecera.DataBind();
            }
        }

        /// <summary>Renglones marcados; sin ninguno (o con varios cuando solo se admite uno) avisa y regresa null.</summary>
        private int[] Seleccion(bool Varios)
        {
            // With 0 rows ticked it warns "Debe seleccionar". With 2 rows ticked and Varios false
            // it warns "Seleccione solo una". With 2 rows ticked and Varios true it returns both
            // indexes.
            int[] sel = ((DataGridControls.CheckBoxColumn)Gr_Cabecera.Columns[0]).SelectedIndexes;
            if (sel.Length == 0 || (sel.Length > 1 && !Varios))
            {
                oPers.ShowMessage(sel.Length == 0 ? "Debe seleccionar una orden" : "Seleccione solo una orden", this);
                return null;
            }
            return sel;
        }

        private string Celda(int Renglon, int Columna)
        {
            // An empty cell renders as &nbsp;. HtmlDecode turns that into a non-breaking space,
            // which Trim removes, so the result is "".
            return Server.HtmlDecode(Gr_Cabecera.Items[Renglon].Cells[Columna].Text).Trim();
        }

        /// <summary>Deja en Session el ticket de la orden marcada y abre la pagina.</summary>
        private void AbreConTicket(string Pagina)
        {
            int[] sel = Seleccion(false);
            if (sel == null) return;
            // Only the ticket from cell 1 is passed on to the documents, pallets and Long Distance
            // pages.
            Session["Id_Incidencia"] = Celda(sel[0], 1);
            Response.Redirect(Pagina);
        }

        protected void imgBuscaOrden_Click(object sender, ImageClickEventArgs e)
        {
            CargaGrid();
        }

        protected void imgNuevo_Click(object sender, ImageClickEventArgs e)
        {
            // Clears the status and the ticket list so that no value from an earlier order remains
            // for the edit page.
            Session["Id_Estatus_Orden"] = "";
            Session.Remove("TicketsSalida");
            Response.Redirect("FH_OrdenDistribucionCabEdit.aspx");
        }

        protected void imgPartidas_Click(object sender, ImageClickEventArgs e)
        {
            int[] sel = Seleccion(false);
            if (sel == null) return;
            int i = sel[0];
            // Cell 1 feeds both id_Ticket and E_Incidencia. Changing the grid's column order
            // changes every value stored here.
            Session["id_Ticket"] = Celda(i, 1);
            Session["No_Orden"] = Celda(i, 2);
            Session["Id_OrdenDistribucion"] = Celda(i, 8);
            Session["Cuenta"] = Celda(i, 9);
            Session["E_Incidencia"] = Celda(i, 1);
            Session["E_OdiReferencia"] = Celda(i, 3);
            Session["E_Cliente"] = Celda(i, 4);
            Session["E_Direccion"] = Celda(i, 5);
            Response.Redirect("FH_OrdenDistribucionDet.aspx");
        }

        protected void imgDocumentos_Click(object sender, ImageClickEventArgs e)
        {
            AbreConTicket("fh_OrdenDistribucionDocumentoFrames.aspx");
        }

        protected void imgPallets_Click(object sender, ImageClickEventArgs e)
        {
            AbreConTicket("FH_AsigacionPallets.aspx");
        }

        protected void imgLongDistance_Click(object sender, ImageClickEventArgs e)
        {
            AbreConTicket("FH_AutorizaLDD.aspx");
        }

        protected void imgImprime_Click(object sender, ImageClickEventArgs e)
        {
            // Printing accepts several rows. Their tickets are joined with a trailing comma, for
            // example tickets 10 and 12 give "10,12,".
            int[] sel = Seleccion(true);
            if (sel == null) return;
            string sTickets = "";
            foreach (int i in sel)
                sTickets += Celda(i, 1) + ",";
            Session["Tickets"] = sTickets;
            Response.Redirect("FH_Impresion.aspx");
        }
    }
}
