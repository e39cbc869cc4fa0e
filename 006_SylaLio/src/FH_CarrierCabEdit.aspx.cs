/*
 * An ASP.NET page for editing or creating a carrier row, made of an id and a description. Database
 * server and name come from session, and the record id comes from the query string. A missing id
 * gives 0, which means new-record mode. When the id is above zero, OnInit and the first Page_Load
 * both load the row and lock the id box. On save, a non-empty id box updates that row's
 * description. An empty one computes the next id as the current maximum plus one and inserts a
 * row. Both InitializeCulture and Page_Load set the thread culture from session "lang".
 */
namespace SylaLio
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.Globalization;
using System.Threading;

    public class FH_CarrierCabEdit : System.Web.UI.Page
    {
        protected DropDownList CBO_Mensajes;
        protected ImageButton imgGuarda;
        protected ImageButton imgRegresar;
        protected TextBox txtDescripcionCondVta;
        protected TextBox txtNoCondicionVta;
        protected Label lbDescripcion;
        protected Label lbClave;
        protected Label lbPrioridad;
        protected Label lbTitulo;
        protected HtmlForm form1;

        /// <summary>
        /// Record id taken from the query string; 0 means a new record. BuscaPrioridad builds its
        /// WHERE clause from this field rather than from its argument, and both callers set it
        /// first.
        /// </summary>
        int NoPrioridad = 0;
        int iReg = 0;
        DataSet ds = null;
        /// <summary>
        /// Statement currently being built; it is shared by the loader, EjecutaSQL and the save
        /// handler.
        /// </summary>
        String strSQL = "";
        String connectionString = "";
        clsPersLorraVio oPers = new clsPersLorraVio();
        clsMensajes oMensajes = new clsMensajes();

        protected void Page_Load(Object sender, EventArgs e)
        {
            // Session["sServidor"], Session["sBase"] and Session["lang"] must already exist, since
            // ToString on a missing entry throws.
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
            if (!Page.IsPostBack)
            {
                // ------- Mensajes
                oMensajes.Idioma = Session["lang"].ToString();
                oMensajes.Pagina = "FH_CatCarrierCabEdit";
                // Message texts are loaded into CBO_Mensajes only on the first request. The save
                // handler later looks up its notices in this dropdown's items.
                oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);

                // Convert.ToInt32 turns a missing value into 0, but a non-numeric value throws.
                NoPrioridad = System.Convert.ToInt32(Request.QueryString["ID"]);
                txtNoCondicionVta.Enabled = true;

                if (NoPrioridad > 0)
                {
                    BuscaPrioridad(NoPrioridad);
                }
            }
            String language = Session["lang"].ToString();
            txtNoCondicionVta.Enabled = true;
            if (language != null)
            {
                if (Session["lang"] == null)
                    Session.Add("lang", language);
                if (language != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(language);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(language);
                    }
                    catch
                    {
                        // An unknown culture name such as "xx-YY" makes CultureInfo throw. The
                        // message is shown and the rest of the load is skipped.
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

        private void BuscaPrioridad(int idPrioridad)
        {
            strSQL = "select * from fhl..carrier";

            strSQL = strSQL + " where id_carrier=" + NoPrioridad.ToString();

            oPers.Sentencia = strSQL;
            ds = oPers.BuscaInfo();
            
            // Locks the id box once a lookup is done, so the id the save handler reads is the one
            // that was loaded. If no row matches, the boxes stay empty and a save inserts a new
            // row.
            txtNoCondicionVta.ReadOnly = true;
            if (ds.Tables[0].Rows.Count > 0)
            {
                txtNoCondicionVta.Text = ds.Tables[0].Rows[0]["id_carrier"].ToString().Trim();
                txtDescripcionCondVta.Text = ds.Tables[0].Rows[0]["car_descripcion"].ToString().Trim();
            }
        }

        /// <summary>
        /// Runs strSQL on a new connection built from connectionString and returns the affected row
        /// count. The finally block closes the connection even if execution throws. A failed Open
        /// is not caught here.
        /// </summary>
        private int EjecutaSQL()
        {
            IDbConnection myConnection = new
                System.Data.SqlClient.SqlConnection(connectionString);
            IDbCommand myCommand = new System.Data.SqlClient.SqlCommand();
            myCommand.CommandText = strSQL;

            myCommand.Connection = myConnection;

            int rowsAffected = 0;

            myConnection.Open();

            try
            {
                rowsAffected = myCommand.ExecuteNonQuery();
            }
            finally
            {
                myConnection.Close();
            }
            return rowsAffected;
        }

        // InitializeCulture is set at page level and used to set the 
        // current culture and UI culture for the request.        
        protected override void InitializeCulture()
        {
            // InitializeCulture runs before OnInit, so culture-dependent parsing and formatting on
            // this request already use the session language.
            String language = Session["lang"].ToString();
            if (language != null)
            {
                if (language != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(language);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(language);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);

            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
            // Connection string built from the session server and database plus the user and
            // password held in appSettings. EjecutaSQL depends on it being set here.
            connectionString = "server='" + Session["sServidor"].ToString().Trim() +
                "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim() + "'";

            // This lookup runs on postbacks too. Because posted form values are applied after
            // Init, a description the user edited replaces the text loaded here.
            NoPrioridad = System.Convert.ToInt32(Request.QueryString["id"]);

            if (NoPrioridad > 0)
            {
                txtNoCondicionVta.ReadOnly = true;
                BuscaPrioridad(NoPrioridad);
            }
        }


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }

        private void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {

        }
        protected void imgRegresar_Click1(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Server.Transfer hands the request to the list page on the server, so the browser
            // address does not change.
            Server.Transfer("FH_CarrierCab.aspx");
        }

        protected void imgGuarda_Click1(object sender, System.Web.UI.ImageClickEventArgs e)
        {
           
            string MaxPrioridad = "";

            // A filled id box means an existing record. It is filled by loading through ?id=, or
            // by an earlier insert on this page.
            if (txtNoCondicionVta.Text.Trim().Length > 0)
            {
                int idCarrier = 0;
                // If TryParse fails, idCarrier stays 0, so the update targets id_carrier=0 and the
                // second message is shown.
                int.TryParse(txtNoCondicionVta.Text.Trim(), out idCarrier);
                // Doubling single quotes keeps a description such as Joe's as one string literal.
                strSQL = "update fhl..carrier set car_descripcion='" + txtDescripcionCondVta.Text.Replace("'", "''") + "' where id_carrier=" + idCarrier.ToString();

                oPers.Sentencia = strSQL;
                iReg = oPers.Ejecuta();
                // A positive row count selects the first message key and zero selects the second.
                // The same pattern is used in the insert branch.
                if (iReg > 0)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_Actuali", CBO_Mensajes), this);
                }
                else
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_NoActuali", CBO_Mensajes), this);
                }
            }
            else
            {
                // ISNULL makes an empty table give 1. If the largest id is 7, Maximo is 8.
                strSQL = "Select Isnull(Max(Id_carrier),0)+1 Maximo from fhl..carrier ";
                oPers.Sentencia = strSQL;
                ds = oPers.BuscaInfo();
                if (ds.Tables[0].Rows.Count > 0)
                {
                    MaxPrioridad = ds.Tables[0].Rows[0]["Maximo"].ToString().Trim();
                }

                strSQL = "insert into fhl..carrier (Id_carrier,car_descripcion,Car_Tipo) values(" + MaxPrioridad + ",'" + txtDescripcionCondVta.Text.Replace("'", "''") + "',1)";

                oPers.Sentencia = strSQL;
                // The new id goes into the box before the insert runs, so a later click updates
                // this row instead of inserting a second one.
                txtNoCondicionVta.Text = MaxPrioridad;
                iReg = oPers.Ejecuta();
                if (iReg > 0)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_Registro", CBO_Mensajes), this);
                }
                else
                {
                    oPers.ShowMessage(oMensajes.Aviso("err_DataSaving", CBO_Mensajes), this);
                }
            }
            
        }
    }
}
