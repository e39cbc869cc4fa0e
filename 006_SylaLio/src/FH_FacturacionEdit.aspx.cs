/*
 * Lets a user edit the invoice number of one record, chosen by the "id" query string. Page_Load
 * gives the data helper the server and database from session and, on the first request only, loads
 * the ticket, invoice and sales order into the text boxes. It also keeps the loaded invoice in a
 * label. Saving checks the order and invoice, then runs a stored procedure with the new and
 * previous invoice and reloads the fields. The session "lang" value sets the thread culture, and
 * the return button transfers to the invoice list page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using AjaxControlToolkit;
using System.Data.SqlClient;


namespace SylaLio
{
    public class FH_FacturacionEdit : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected Label lbTitulo;
        protected Label lbFacturacion;
        protected Label lbTicket;
        protected TextBox txtTicket;
        protected Label lbFactura;
        protected TextBox txtFactura;
        protected Label lbPedido;
        protected TextBox txtPedido;
        protected ImageButton imgRegresar;
        protected ImageButton imgGuarda;
        protected DropDownList CBO_Mensajes;
        protected Label lblId;
        protected Label lblFacturaAnt;

        /// <summary>
        /// Servidor and DataBase must be set before a Sentencia is run, and Page_Load sets them on
        /// every request.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        private string Entidad = "";
        private string lsServidor = "";
        private string lsBase = "";
        private string strSQL = "";
        private string connectionString = "";
        /// <summary>
        /// Holds the count returned by Ejecuta; only a value above zero is reported as saved.
        /// </summary>
        private int iReg = 0;
        protected void Page_Load(object sender, EventArgs e)
        {
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
            lsServidor = Session["sServidor"].ToString();
            lsBase = Session["sBase"].ToString();
            // The record key sits in a label so postbacks can use it; a missing "id" parameter
            // throws here.
            lblId.Text = Request.QueryString["id"].ToString();
            // Fields are loaded only on the first request, so a postback does not overwrite what
            // the user typed.
            if (!this.Page.IsPostBack)
            {
                cargaCampos();
            }
            string vl_leng = Session["lang"] == null ? null : Session["lang"].ToString();
            if (vl_leng != null)
            {
                if (Session["lang"] == null)
                {
                    Session.Add("lang", vl_leng);
                }
                if (vl_leng != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(vl_leng);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(vl_leng);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Runs before the controls are built, so formatting follows the session language; a null
        /// or empty value keeps the default culture.
        /// </summary>
        protected override void InitializeCulture()
        {
            string vl_leng = Session["lang"] == null ? null : Session["lang"].ToString();
            if (vl_leng != null)
            {
                if (vl_leng != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(vl_leng);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(vl_leng);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }
        override protected void OnInit(EventArgs e)
        {            
            InitializeComponent();
            base.OnInit(e);
            // Server and database come from session, and the user and password come from
            // appSettings; each value is wrapped in single quotes.
            connectionString = "server='" + Session["sServidor"].ToString().Trim()  + 
                "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim() + "'";
        }
        private void InitializeComponent()
        {
        }
        /// <summary>
        /// Doubles single quotes so the text can sit inside a quoted SQL literal; for example,
        /// O'Neil becomes O''Neil.
        /// </summary>
        private static string TextoSql(string valor)
        {
            return valor.Replace("'", "''");
        }
        /// <summary>
        /// Trims and parses the value as a long, so " 42 " gives 42, while "abc" or an empty string
        /// gives NULL; only digits or NULL reach the statement.
        /// </summary>
        private static string NumeroSql(string valor)
        {
            long numero;
            return long.TryParse(valor.Trim(), out numero) ? numero.ToString() : "NULL";
        }
        private void cargaCampos()
        {   
            // With id "15" the query ends in "=15"; a non-numeric id gives "=NULL", which matches
            // no row, so the text boxes stay unchanged.
            oPers.Sentencia = "select id_incidencia,c3b18_Factura,c3b18_salesOrderNumber from b2b_3b18cab where id_b2b_3b18_cab=" +
                           NumeroSql(lblId.Text);
            DataSet DS = oPers.BuscaInfo();
            if (DS.Tables.Count > 0 && DS.Tables[0].Rows.Count > 0)
            {
                txtTicket.Text = DS.Tables[0].Rows[0]["id_incidencia"].ToString();
                txtFactura.Text = DS.Tables[0].Rows[0]["C3b18_factura"].ToString();
                txtPedido.Text = DS.Tables[0].Rows[0]["c3b18_salesOrderNumber"].ToString();
                // Keeps the invoice as loaded, so saving can send both the old and the new value.
                lblFacturaAnt.Text = DS.Tables[0].Rows[0]["C3b18_factura"].ToString();
            }   
         }
        protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
        {
            // The order is checked first, then the invoice; the ticket is not checked, and an
            // empty ticket is sent as NULL.
            if (txtPedido.Text == "")
            {
                oPers.ShowMessage("Es Necesario el Pedido", this);
            }
            else
            {
                if (txtFactura.Text == "")
                {
                    oPers.ShowMessage("Es Necesario la Factura", this);
                }
                else
                {
                    // For example, ticket 7, order "P1", invoice "F2", previous "F1" and id 15
                    // give: execute sp_actualizaNumFactura 7,'P1','F2','F1',15.
                    oPers.Sentencia = "execute sp_actualizaNumFactura " + NumeroSql(txtTicket.Text) +
                                        ",'" + TextoSql(txtPedido.Text.Trim()) +
                                        "','" + TextoSql(txtFactura.Text.Trim()) +
                                        "','" + TextoSql(lblFacturaAnt.Text.Trim()) +
                                        "'," + NumeroSql(lblId.Text) ;
                    iReg = oPers.Ejecuta();
                    if (iReg > 0)
                    {
                        oPers.ShowMessage("Datos Guardados", this);
                        // Reloading updates lblFacturaAnt, so the next save sends the just-saved
                        // invoice as the previous one.
                        cargaCampos();
                    }
                    else
                    {
                        oPers.ShowMessage("No se guardaron los datos", this);
                    }
                }
            }
        }
        protected void imgRegresar_Click(object sender, ImageClickEventArgs e)
        {
            // Server.Transfer renders the list page in the same request, and the browser URL does
            // not change.
            Server.Transfer("fh_FacturasCab.aspx");
        }
    }
}
