/*
 * Shows an inventory grid filtered by a warehouse and other criteria kept in session, with totals
 * of stock, available and reserved quantities. On first load CargaGrid runs a stored procedure
 * over ODBC with the session filters, binds the result to Gr_Inventario and sums three columns
 * into labels. Checking exactly one row and clicking the search button writes that row's warehouse
 * and product to session. It then points the parent frameset's second frame at
 * fh_InventarioDisponible.aspx. Header texts come from oPers.GetHeader, and the thread culture is
 * set from Session["lang"] on each request.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Globalization;
using System.Threading;
using DataGridControls;

namespace SylaLio
{
///
/// Informe Preliminar Inventario
/// 
public partial class fh_InventarioPrincipal : System.Web.UI.Page
{
    string strSQL = "";
    /// <summary>
    /// Holds the last query result; it is only set when CargaGrid finds a warehouse in session.
    /// </summary>
    DataSet dsTemp = null;

    clsPersLorraVio oPers = new clsPersLorraVio();
    clsMensajes oMensajes = new clsMensajes();

    string ClaveProducto;
    string Almacenes;

    /// Carga de valores
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            // Runs only on the first request; on postbacks the grid is not re-queried here.
            // CargaGrid runs before the culture lines below, so on first load the totals use the
            // thread's earlier culture.
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
        }
        else
        {
        }

        string lang = Session["lang"].ToString();
        if (lang != null)
        {
            if (Session["lang"] == null)
                Session.Add("lang", lang);

            if (lang != "")
            {
                try
                {
                    // The UI culture takes the name as given. CreateSpecificCulture turns a
                    // neutral name such as "es" into a specific culture for numbers and dates. An
                    // unknown name throws, and Page_Load ends with a message.
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);
                    System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lang);
                }
                catch
                {
                    oPers.ShowMessage("Idioma no soportado", this);
                    return;
                }
            }
        }
    }

    /// Creacion de Grid para la presentacion del Inventario
    private void CargaGrid( string fsServidor, string fsBase, bool Filtrar)
    {

        double DispoTotal = 0;
        double ExisTotal = 0;
        double AparTotal = 0;


              // Without a warehouse in session nothing is queried or bound.
              if (Session["Almacen"] != null)
              {

          
                     // Missing filters get defaults: "0" for quantity, empty text for location,
                     // product and description, and "-1" for lot and series. imgBuscaOrden resets
                     // lot and series to the same "-1".
                     if (Session["CantidadInv"] == null)
                        Session["CantidadInv"] = "0";
                     if (Session["Localidad"] == null)
                        Session["Localidad"] = "";
                     if (Session["claveProducto"] == null)
                        Session["claveProducto"] = "";
                     if (Session["DescripcionPro"] == null)
                        Session["DescripcionPro"] = "";
                     if (Session["Lote"] == null)
                        Session["Lote"] = "-1";
                     if (Session["Serie"] == null)
                        Session["Serie"] = "-1";

            string cadena = "";





            // ODBC call syntax with positional ? markers. The parameter names below are not
            // matched, so the order of the AddWithValue calls must follow the procedure's
            // parameter order.
            strSQL = "{call sp_WebInventarioFiltro(?, ?, ?, ?, ?, ?, ?)}";

            // The user and password come from the UsuarioBaseDatos and ContrasenaBaseDatos app
            // settings; server and database come from the arguments.
            cadena = "Driver={SQL Server}; Server=" + fsServidor + "; Database=" + fsBase + "; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

            OdbcConnection conn = new OdbcConnection(cadena);
            OdbcDataAdapter myCommand = new OdbcDataAdapter(strSQL, conn);
            myCommand.SelectCommand.Parameters.AddWithValue("@Almacen", Session["Almacen"].ToString());
            myCommand.SelectCommand.Parameters.AddWithValue("@Localidad", Session["Localidad"].ToString());
            myCommand.SelectCommand.Parameters.AddWithValue("@ClaveProducto", Session["claveProducto"].ToString());
            myCommand.SelectCommand.Parameters.AddWithValue("@DescripcionPro", Session["DescripcionPro"].ToString());
            myCommand.SelectCommand.Parameters.AddWithValue("@Lote", Session["Lote"].ToString());
            myCommand.SelectCommand.Parameters.AddWithValue("@Serie", Session["Serie"].ToString());
            myCommand.SelectCommand.Parameters.AddWithValue("@CantidadInv", Session["CantidadInv"].ToString());

            try
            {
            conn.Open();
            dsTemp = new DataSet();
            // Fill names the table tCondVenta, and the loop below reads that same table as
            // Tables[0].
            myCommand.Fill(dsTemp, "tCondVenta");

            Gr_Inventario.DataSource = dsTemp;
            // The page-level DataBind binds every control on the page, the grid included.
            DataBind();


            // Each row's three quantities are parsed from text and summed, so rows with Existencia
            // 5 and 7.5 give 12.5. A null field becomes empty text, which makes double.Parse
            // throw; the finally block still closes the connection.
            foreach (DataRow dr_InventarioPrinci in dsTemp.Tables[0].Rows)
            {
                ExisTotal = ExisTotal + double.Parse(dr_InventarioPrinci["Existencia"].ToString());
                DispoTotal = DispoTotal + double.Parse(dr_InventarioPrinci["Disponible"].ToString());
                AparTotal = AparTotal + double.Parse(dr_InventarioPrinci["Apartado"].ToString());
            }
            lbl_ToExis.Text = ExisTotal.ToString();
            lbl_ToDispo.Text = DispoTotal.ToString();
            lbl_ToApar.Text = AparTotal.ToString();
            }
            finally
            {
                // Runs after success or any exception, so the connection is closed on every path.
                conn.Close();
            }


        }

    }

    /// OnSelectedIndexChanged del DropDownList de las opciones de existencias
    protected void CBO_Existencia_SelectedIndexChanged(object sender, EventArgs e)
    {
        Gr_Inventario.SelectedIndex = -1;
        Session["ClaveProducto"] = null;
        Session["Consecutivo"] = null;

        Page_Load(null, null);
    }

    /// Seleccion del click de la lupa de los productos en inventario
    protected void imgBuscaOrden_Click(object sender, ImageClickEventArgs e)
    {

        int X                = -1;
           // Column 0 is the grid's checkbox column; its SelectedIndexes are the checked row
           // indexes.
           DataGridControls.CheckBoxColumn chkbEdit = (DataGridControls.CheckBoxColumn)Gr_Inventario.Columns[0];

        if (chkbEdit.SelectedIndexes.Length == 0)
        {
            oPers.ShowMessage("Debe seleccionar un producto", this);
        }
        else
        {
            // Exactly one checked row is required; none or several only show a message.
            if (chkbEdit.SelectedIndexes.Length == 1)
            {
                X = int.Parse(chkbEdit.SelectedIndexes[0].ToString());
               
                    // Cell 8 holds the warehouse and cell 2 the product. Lot and series return to
                    // "-1", the default CargaGrid uses.
                    Session["Almacen"] = Gr_Inventario.Items[X].Cells[8].Text.Trim();
                    Session.Add("Prod",Gr_Inventario.Items[X].Cells[2].Text.Trim());
                    Session["Lote"] = "-1";
                    Session["Serie"] = "-1";
                   
                    // The registered script runs when the page reaches the browser. It loads the
                    // availability page into the parent's second frame, which picks up the session
                    // values just set.
                    Page.RegisterStartupScript("FrameRefresh2", "<script languaje=javascript>" +
                    "window.parent.frames[1].location='fh_InventarioDisponible.aspx';</script>");

            }
            else
            {
                oPers.ShowMessage("Debes seleccionar un solo producto", this);
            }

        }

    }

    protected void Gr_Inventario_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        // Only the header row is rewritten. Each cell's text comes from oPers.GetHeader, looked up
        // by column index, the page's ToString text and the grid's ID.
        if (e.Item.ItemType == ListItemType.Header)
        {
            for (int i = 0; i < e.Item.Cells.Count; i++)
            {
                e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), Gr_Inventario.ID);
            }
        }
    }
}
}
