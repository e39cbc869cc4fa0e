/*
 * Edits one warehouse row: an id in the query string loads that row for update, while an empty id
 * leaves the form blank for a new warehouse. OnInit builds the connection string that EjecutaSQL
 * uses. Reads and the insert go through oPers, pointed at the session's server and database on
 * every load. Saving checks the description and the time-zone difference, then either runs a
 * parameterized UPDATE keyed on txtAlmacen or calls sp_WebCat_AlmacenEdit with quote-escaped
 * literals and shows the highest warehouse number as the new key. Culture comes from
 * Session["lang"].
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace SylaLio
{
    public partial class FH_CatAlmacenEdit : System.Web.UI.Page
    {
        /// <summary>
        /// Page fields like these start over on every request, so each value here lasts only for
        /// the postback that sets it.
        /// </summary>
        int iReg = 0;
        string dgi = "";
        DataSet ds = null;
        string strSQL = "";
        string NoAlmacen = "";
        string connectionString = "";
        clsPersLorraVio oPers = new clsPersLorraVio();
        clsMensajes oMensajes = new clsMensajes();

        protected void Page_Load(object sender, EventArgs e)
        {
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
            if (!Page.IsPostBack)
            {
                oMensajes.Idioma = Session["lang"].ToString();
                oMensajes.Pagina = "FH_CatFamiliaEdit";
                // Message texts are read from mensajes.xml under the page key given above and in
                // the session language, then kept in CBO_Mensajes for the notices shown when
                // saving.
                oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);

                // The id key must be present in the query string, because a missing key is null
                // and ToString on it throws; an empty id leaves the form in new-record mode.
                NoAlmacen = Request.QueryString["id"].ToString();
                if (NoAlmacen.Trim().Length > 0)
                {
                    txtAlmacen.ReadOnly = true;
                    this.BuscaAlmacen(int.Parse(NoAlmacen));
                }
            }
            string language = Session["lang"].ToString();
            txtAlmacen.Enabled = true;
            if (language != null)
            {
                if (Session["lang"] == null) Session.Add("lang", language);
                if (language != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(language);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(language);
                    }
                    catch
                    {
                        // An unknown culture name makes the CultureInfo constructor throw, so the
                        // user sees this notice instead and the current culture stays unchanged.
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

        private void BuscaAlmacen(int idAlmacen)
        {
            strSQL = "select * from almacen";
            strSQL = strSQL + " where almacen=" + NoAlmacen;
            oPers.Sentencia = strSQL;
            ds = oPers.BuscaInfo();
            txtAlmacen.ReadOnly = true;
            // When no row matches, the boxes stay as they were and no message is shown.
            if (ds.Tables[0].Rows.Count > 0)
            {
                txtAlmacen.Text = ds.Tables[0].Rows[0]["almacen"].ToString().Trim();
                txtDescripcion.Text = ds.Tables[0].Rows[0]["descripcion"].ToString().Trim();
                txtCalle.Text = ds.Tables[0].Rows[0]["calle"].ToString().Trim();
                txtColonia.Text = ds.Tables[0].Rows[0]["colonia"].ToString().Trim();
                txtCiudad.Text = ds.Tables[0].Rows[0]["ciudad"].ToString().Trim();
                txtCp.Text = ds.Tables[0].Rows[0]["cp"].ToString().Trim();
                txtTelefono.Text = ds.Tables[0].Rows[0]["telefono"].ToString().Trim();
                txtDiferencia.Text = ds.Tables[0].Rows[0]["diferenciazonahoraria"].ToString().Trim();
                txtColeccion.Text = ds.Tables[0].Rows[0]["collection"].ToString().Trim();
            }
        }

        /// <summary>
        /// Runs whatever is in strSQL at the moment of the call against connectionString and
        /// returns the number of rows the statement affected, so callers must set strSQL first.
        /// </summary>
        private int EjecutaSQL(params System.Data.SqlClient.SqlParameter[] parametros)
        {
            System.Data.IDbConnection connection = new System.Data.SqlClient.SqlConnection(connectionString);
            System.Data.IDbCommand commandOne = new System.Data.SqlClient.SqlCommand();

            commandOne.CommandText = strSQL;
            foreach (System.Data.SqlClient.SqlParameter parametro in parametros)
                commandOne.Parameters.Add(parametro);
            commandOne.Connection = connection;
            int Rows = 0;
            // Open sits outside the try: if it fails there is nothing to close, and once it
            // succeeds the finally block closes the connection even if the command throws.
            connection.Open();
            try
            {
                Rows = commandOne.ExecuteNonQuery();
            }
            finally
            {
                connection.Close();
            }
            return Rows;
        }

        protected override void InitializeCulture()
        {
            string language = Session["lang"].ToString();
            if (language != null)
            {
                if (language != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(language);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(language);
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
            InitializeComponent();
            base.OnInit(e);
            // This is built after base.OnInit and again on every request, since the field does not
            // outlive the request.
            connectionString = "server='" + Session["sServidor"].ToString().Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim() + "'";
        }

        private void InitializeComponent()
        {
        }

        protected void imgRegresar_Click(object sender, ImageClickEventArgs e)
        {
            Server.Transfer("FH_CatAlmacen.aspx");
        }


        protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
        {
            if (txtDescripcion.Text.Trim() == "")
            {
                oPers.ShowMessage("Es necesario escribir la descripción", this);
            }
            else if (txtDiferencia.Text.Trim() == "")
            {
                oPers.ShowMessage("Es necesario escribir el número de la Diferencia de Zona Horaria", this);
            }
            else if (txtAlmacen.Text.Trim().Length > 0)
            {
                // Update Record
                strSQL = "update almacen set descripcion=@descripcion,calle=@calle,colonia=@colonia,ciudad=@ciudad,cp=@cp,telefono=@telefono,";
                strSQL = strSQL + "diferenciazonahoraria=@diferencia,collection=@coleccion where almacen=@almacen";
                iReg = EjecutaSQL(new System.Data.SqlClient.SqlParameter("@descripcion", txtDescripcion.Text.Trim()),
                    new System.Data.SqlClient.SqlParameter("@calle", txtCalle.Text.Trim()), new System.Data.SqlClient.SqlParameter("@colonia", txtColonia.Text.Trim()),
                    new System.Data.SqlClient.SqlParameter("@ciudad", txtCiudad.Text.Trim()), new System.Data.SqlClient.SqlParameter("@cp", txtCp.Text.Trim()),
                    new System.Data.SqlClient.SqlParameter("@telefono", txtTelefono.Text.Trim()), new System.Data.SqlClient.SqlParameter("@diferencia", txtDiferencia.Text.Trim()),
                    new System.Data.SqlClient.SqlParameter("@coleccion", txtColeccion.Text.Trim()), new System.Data.SqlClient.SqlParameter("@almacen", txtAlmacen.Text.Trim()));
                // Zero affected rows, for example when no warehouse has that number, selects the
                // "not updated" notice rather than the success one.
                oPers.ShowMessage(oMensajes.Aviso(iReg > 0 ? "Err_Actuali" : "Err_NoActuali", CBO_Mensajes), this);
            }
            else
            {
                // dgi is set here only if chkdgi_CheckedChanged ran in this same postback (change
                // events fire before the button click); otherwise the box's current state is read,
                // giving "1" or "0".
                if (dgi == "")
                {
                    dgi = chkdgi.Checked ? "1" : "0";
                }
                // Add Record
                strSQL = "exec sp_WebCat_AlmacenEdit '" + Texto(txtDescripcion.Text) + "','" + Texto(txtCalle.Text) + "',";
                strSQL = strSQL + "'" + Texto(txtColonia.Text) + "','" + Texto(txtCiudad.Text) + "','" + Texto(txtCp.Text) + "','";
                strSQL = strSQL + Texto(txtTelefono.Text) + "','" + Texto(txtDiferencia.Text) + "','" + dgi + "','" + Texto(txtColeccion.Text) + "','" + Session["id_persona"].ToString() + "'";
                oPers.Sentencia = strSQL;
                iReg = oPers.Ejecuta();
                if (iReg > 0)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_Registro", CBO_Mensajes), this);
                    // After a successful insert, the largest warehouse number is taken as the new
                    // key. Because it then fills txtAlmacen, a second Guardar updates this row
                    // instead of inserting another.
                    strSQL = "Select Max(Isnull(almacen,0)) Maximo from almacen ";
                    oPers.Sentencia = strSQL;
                    ds = oPers.BuscaInfo();
                    txtAlmacen.Text = ds.Tables[0].Rows[0]["Maximo"].ToString().Trim();
                }
                else
                {
                    oPers.ShowMessage(oMensajes.Aviso("err_DataSaving", CBO_Mensajes), this);
                }
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its SQL string literal, for example
        /// O'Neil becomes O''Neil.
        /// </summary>
        private string Texto(string valor)
        {
            return valor.Replace("'", "''");
        }

        /// <summary>
        /// The flag is kept only for the current request; a later postback without a change event
        /// reads the checkbox again.
        /// </summary>
        protected void chkdgi_CheckedChanged(object sender, EventArgs e)
        {
            if (chkdgi.Checked)
                dgi = "1";
            else
                dgi = "0";
        }
    }
}
