/*
 * Collects inventory search filters: it fills a warehouse list, limited to the warehouses in
 * Session["glalmacen"] when that value is set. On search it writes each filter to session, storing
 * "-1" or "0" for blank fields. It then registers scripts that reload the parent window's first
 * two frames with inventory pages. Every request also resets Session["Prod"] to "-1" and
 * Session["Existencia"] to "0".
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace SylaLio
{
public partial class Fh_OrdenEntradaFiltro : System.Web.UI.Page
{
    protected HtmlForm form1;
    protected Label lbAlmacen;
    protected DropDownList CBO_Filtro_Almacen;
    protected Label lbLocalidad;
    protected TextBox txtLocalidad;
    protected Label lbProducto;
    protected TextBox txtProducto;
    protected Label lbdescripcion;
    protected TextBox txtDescripcion;
    protected Label lblote;
    protected TextBox txtlote;
    protected Label lbSerie;
    protected TextBox txtSerie;
    protected Label lbcantidad;
    protected TextBox txtcantidad;
    protected ImageButton imgBuscaOrden;

    //----------------Variables-------------
    string strSQL = "";
    string connectionString = "";
    clsPersLorraVio oPers = new clsPersLorraVio();
    clsMensajes oMensajes = new clsMensajes();
    System.Data.DataSet ds = null;
    string Almacenes = "";

    //----------------Eventos---------------
    protected void Page_Load(object sender, EventArgs e)
    {


        oPers.Servidor = Session["sServidor"].ToString();
        oPers.DataBase = Session["sBase"].ToString().Trim();
        string lsServidor = Session["sServidor"].ToString();

        // Drops the first and last character of the trimmed value: ",1,2," becomes "1,2," after
        // Substring(1) and "1,2" after taking length 5 minus 2. A one-character value gives a
        // negative length and Substring throws.
        if (Session["glalmacen"].ToString().Length > 0)
            Almacenes = (Session["glalmacen"].ToString().Trim()).Substring(1).Substring(0, Session["glalmacen"].ToString().Trim().Length - 2);

        Session.Add("Prod", "-1");

        if (!IsPostBack)
        {
            llenaComboAlmacen(CBO_Filtro_Almacen);
        }



        //--------------Valores por default para la ventana en la que no se ocupan-------

        Session["Existencia"] = "0";

    }
    //-------------------Funciones-------------------------------

    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
        connectionString = "server='" + Session["sServidor"].ToString().Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim() + "'";
    }
    private void InitializeComponent()
    {

    }
    /// <summary>
    /// The trimmed warehouse list is placed inside IN (...) as it stands; an empty list shows every
    /// warehouse. "Sel." with value "-1" is appended last and selected.
    /// </summary>
    private void llenaComboAlmacen(DropDownList ocboDatos)
    {
        if (Almacenes.Trim().Length > 0)
        {
            strSQL = "select Almacen, descripcion from Almacen with (nolock) where almacen in (" + Almacenes + ")";
        }
        else
        {
            strSQL = "select Almacen, descripcion from Almacen  with (nolock) ";
        }
        oPers.Sentencia = strSQL;
        ds = oPers.BuscaInfo(); 
        ocboDatos.DataTextField = "descripcion";
        ocboDatos.DataValueField = "almacen";
        ocboDatos.DataSource = ds.Tables[0].DefaultView;
        ocboDatos.DataBind();
        ocboDatos.ClearSelection();
        System.Web.UI.WebControls.ListItem nuevo = new System.Web.UI.WebControls.ListItem("Sel.", "-1");
        nuevo.Selected = true;
        ocboDatos.Items.Add(nuevo);
    }
    //-------------------Acciones--------------------------------
    protected void CBO_Filtro_Almacen_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    protected void cbo_localidad_SelectedIndexChanged(object sender, EventArgs e)
    {

    }

    protected void imgBuscaOrden_Click(object sender, ImageClickEventArgs e)
    {
        // With no warehouse chosen this stores "-1" and the name "Sel.".
        Session["Almacen"] = CBO_Filtro_Almacen.SelectedValue;
        Session["NombreAlmacen"] = CBO_Filtro_Almacen.SelectedItem.Text;
        Session.Add("Localidad", txtLocalidad.Text);
        Session.Add("claveProducto", txtProducto.Text);
        Session.Add("DescripcionPro", txtDescripcion.Text);


        // Serie and lote are trimmed and stored as "-1" when blank; quantity is not trimmed and
        // becomes "0" only when empty.
        if (txtSerie.Text.Trim() == "")
        {
            Session.Add("Serie", "-1");
        }
        else
        {
            Session.Add("Serie", txtSerie.Text.Trim());
        }
        if (txtlote.Text.Trim() == "")
        {
            Session.Add("Lote", "-1");
        }
        else
        {
            Session.Add("Lote", txtlote.Text.Trim());
        }

        if (txtcantidad.Text == "")
        {
            Session["CantidadInv"] = "0";
        }
        else
        {
            Session["CantidadInv"] = txtcantidad.Text;
        }
        if (Session["Prod"] != "-1")
            Session["Prod"] = "-1";
        // Each script uses its own key, so both are emitted; the first passes the chosen warehouse
        // in the query string, because session keys are case-insensitive and "almacen" reads the
        // value set above.
        Page.RegisterStartupScript("FrameRefresh1", "<script languaje=javascript>window.parent.frames[0].location='fh_inventarioPrincipal.aspx?almacen=" + Session["almacen"] + "';</script>");
        Page.RegisterStartupScript("FrameRefresh2", "<script languaje=javascript>window.parent.frames[1].location='fh_InventarioDisponible.aspx';</script>");
    }
}
}
