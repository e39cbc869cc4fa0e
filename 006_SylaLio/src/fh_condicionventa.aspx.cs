/*
 * Edits one row of the ordencondicion table, chosen by the query string value "id". OnInit runs
 * first: it wires the buttons, builds the SqlClient connection string from the session and
 * appSettings, and on the first request loads the row's name when the id is above zero. Save then
 * updates that name, or, when the id is 0, takes the current maximum id plus one, inserts a row
 * with that key, and shows it. Reads go through oPers, while writes go through EjecutaSQL on the
 * shared connectionString and strSQL fields.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace SylaLio
{
    public class fh_condicionventa : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.Label lbCondicionesVenta;
        protected System.Web.UI.WebControls.Label lbClave;
        protected System.Web.UI.WebControls.TextBox txtNoCondicionVta;
        protected System.Web.UI.WebControls.Label lbDescripcion;
        protected System.Web.UI.WebControls.TextBox txtDescripcionCondVta;
        protected System.Web.UI.WebControls.ImageButton imgRegresar;
        protected System.Web.UI.WebControls.ImageButton imgGuarda;
        protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
        protected System.Web.UI.WebControls.ImageButton btnBuscaCte;
        protected System.Web.UI.WebControls.ImageButton imgEditar;

        /// <summary>
        /// Re-read from the query string in OnInit on every request; a missing id converts to 0 and
        /// means a new record, while non-numeric text makes Convert.ToInt32 throw.
        /// </summary>
        private int Nocondicion = 0;
        private DataSet ds = null;
        private string strSQL = "";
        /// <summary>
        /// Built in both OnInit and Page_Load from the same session and appSettings values;
        /// EjecutaSQL depends on it.
        /// </summary>
        private string connectionString = "";
        private clsPersLorraVio oPers = new clsPersLorraVio();
        private clsMensajes oMensajes = new clsMensajes();
        //----------------------------------------------------------------------------------
        protected void Page_Load(object sender, EventArgs e)
        {
            // Page_Load runs after OnInit on every request, postbacks included.
            connectionString = "server='" + Session["sServidor"].ToString().Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim() + "'";
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString().Trim();
            oMensajes.Idioma = Session["lang"].ToString();
            oMensajes.Pagina = "fh_condicionventa";
            // Loads this page's messages into CBO_Mensajes; the later oMensajes.Aviso calls look
            // their keys up in this list.
            oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);
            System.String sLang = Session["lang"].ToString();

            if (sLang != null)
            {
                if (Session["lang"] == null)
                {
                    Session.Add("lang", sLang);
                }

                if (sLang != "")
                {

                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture =
                                new System.Globalization.CultureInfo(sLang);

                        System.Threading.Thread.CurrentThread.CurrentCulture =
                                System.Globalization.CultureInfo.CreateSpecificCulture(sLang);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }

        }
        //----------------------------------------------------------------------------------
        private int EjecutaSQL()
        {
            // Runs strSQL as a non-query on a new SqlClient connection and returns the number of
            // affected rows, which the callers treat as success when it is above zero; the
            // connection is closed even if the command throws.
            System.Data.IDbConnection conn =
                     new System.Data.SqlClient.SqlConnection(connectionString);

            System.Data.IDbCommand cmd = new System.Data.SqlClient.SqlCommand();

            cmd.CommandText = strSQL;
            cmd.Connection = conn;
            int afectados = 0;
            conn.Open();
            try
            {
                afectados = cmd.ExecuteNonQuery();
            }
            finally
            {
                conn.Close();
            }
            return afectados;
        }
        //---------------------------------------------------------------------------------------
        private void BuscaCondicion(int idCondicion)
        {
            oPers.Sentencia = "select * from ordencondicion";
            oPers.Sentencia = oPers.Sentencia + " where id_ordenCondicion=" + idCondicion.ToString();
            ds = oPers.BuscaInfo();

            if (ds.Tables[0].Rows.Count > 0)
            {
                txtNoCondicionVta.Text = ds.Tables[0].Rows[0]["id_ordenCondicion"].ToString().Trim();
                txtDescripcionCondVta.Text = ds.Tables[0].Rows[0]["oco_Nombre"].ToString().Trim();
            }
        }
        //--------------------------------------------------------------------------
        protected override void InitializeCulture()
        {
            System.String idioma;

            idioma = Session["lang"].ToString();

            if (idioma != null)
            {
                if (idioma != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture =
                                new System.Globalization.CultureInfo(idioma);

                        System.Threading.Thread.CurrentThread.CurrentCulture =
                                System.Globalization.CultureInfo.CreateSpecificCulture(idioma);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }
        //-------------------------------------------------------------------------
        override protected void OnInit(EventArgs e)
        {
            this.InitializeComponent();
            base.OnInit(e);
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString().Trim();
            connectionString = "server='" + Session["sServidor"].ToString().Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim() + "'";
            Nocondicion = System.Convert.ToInt32(Request.QueryString["id"]);
            // The key box is read-only: the key comes only from the query string or from the
            // insert.
            txtNoCondicionVta.ReadOnly = true;

            if (!this.Page.IsPostBack)
            {

                if (Nocondicion > 0)
                {
                    BuscaCondicion(Nocondicion);
                }

            }
        }
        //-------------------------------------------------------------------------
        private void InitializeComponent()
        {
            this.imgGuarda.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuarda_Click);
            this.imgRegresar.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresar_Click);
        }
        //--------------------------------------------------------------------------
        private void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            System.Int32 Clave = -1;

            if (Nocondicion > 0)
            {
                //actualizar nombre en ordencondicion
                oPers.Sentencia = "select * from ordencondicion where id_ordencondicion=" + Nocondicion.ToString();
                ds = oPers.BuscaInfo();
                // The update runs only if the row still exists; otherwise nothing is saved and no
                // message is shown.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // Single quotes in the name are doubled, so a name O'A is stored as O'A and
                    // not cut short.
                    strSQL = "update ordencondicion set oco_nombre='" + txtDescripcionCondVta.Text.Replace("'", "''") +
                            "' where id_ordencondicion=" + Nocondicion;
                    Clave = EjecutaSQL();
                    if (Clave > 0)
                    {
                        oPers.ShowMessage(oMensajes.Aviso("Err_Actuali", CBO_Mensajes), this);
                    }
                    else
                    {
                        oPers.ShowMessage(oMensajes.Aviso("Err_NoActuali", CBO_Mensajes), this);
                    }
                }
            }
            else
            {
                // The next key is the highest id plus one, or 1 when the table is empty; for ids
                // 1, 2 and 5 it gives 6.
                oPers.Sentencia = "select 'Maximo'= case when max(id_ordencondicion) is null then 1 else max(id_ordencondicion)+1  end " +
                                " from ordencondicion";
                ds = oPers.BuscaInfo();
                Clave = System.Convert.ToInt32(ds.Tables[0].Rows[0]["Maximo"]);
                strSQL = "insert into ordencondicion (id_ordencondicion,oco_nombre)";
                strSQL = strSQL + " values(" + Clave + ",'" + txtDescripcionCondVta.Text.Replace("'", "''") + "')";
                Clave = EjecutaSQL();
                if (Clave > 0)
                {
                    // The new key is read again from ds because Clave now holds the row count.
                    txtNoCondicionVta.Text = ds.Tables[0].Rows[0]["Maximo"].ToString();
                    oPers.ShowMessage(oMensajes.Aviso("err_Ok", CBO_Mensajes), this);
                }
                else
                {
                    oPers.ShowMessage(oMensajes.Aviso("err_DataSaving", CBO_Mensajes), this);
                }
            }
        }
        //--------------------------------------------------------------------------
        private void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Server.Transfer runs the list page on the server, so the browser keeps this page's
            // URL.
            Server.Transfer("fh_catcondicionventa.aspx");
        }
    }
}
