/*
 * Creates or edits a client type, which is a number key with a description. InitializeCulture and
 * Page_Load set the thread's culture from the session language, and Page_Load also loads the
 * page's message texts into CBO_Mensajes. OnInit builds the connection string, locks the key box
 * and, when the query string id is positive, loads that type's values into the boxes. Saving
 * updates or inserts under a known key; with no key, it takes the next number after the largest
 * stored one. All writes go through EjecutaSQL, which runs the command held in strSQL.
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
using PelvaVia;
using System.Data.SqlClient;
using System.Globalization;
using System.Threading;

namespace SylaLio
{
    public partial class fh_TipoCliente : System.Web.UI.Page
    {
        /// <summary>
        /// Key of the type being edited, as text; a missing id gives null, which Convert.ToInt32
        /// reads as 0, meaning a new type.
        /// </summary>
        string noTipoCliente = "";
        System.Data.DataSet ds;
        /// <summary>
        /// Command text shared with EjecutaSQL, which reads it rather than taking it as an
        /// argument.
        /// </summary>
        string strSQL = "";
        string connectionString = "";
        clsPersLorraVio oPers = new clsPersLorraVio();
        /// <summary>
        /// Message lookup filled in Page_Load; Aviso turns a message key into the text for the
        /// session language.
        /// </summary>
        clsMensajes oMensajes = new clsMensajes();
        protected void Page_Load(object sender, EventArgs e)
        {
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString().Trim();
            oMensajes.Idioma  = Session["lang"].ToString();
            oMensajes.Pagina = "fh_TipoCliente";
            oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);
            String selectedLanguge = Session["lang"].ToString();
            if (selectedLanguge != null)
            {
                if (Session["lang"] == null)
                    Session.Add("lang", selectedLanguge);
                if (selectedLanguge != "")
                {
                    // An unknown culture name makes CultureInfo throw; the catch shows a message
                    // and ends the method. CurrentUICulture selects resources, CurrentCulture the
                    // formatting of numbers and dates.
                    try {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(selectedLanguge);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(selectedLanguge);
                    }catch{
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Reads the type row for the key. The first two columns are taken by position as key and
        /// description, so the result depends on the table's column order.
        /// </summary>
        private void BuscaTipoCliente()
        {
            oPers.Sentencia = "Select * from tipoCliente where TipoCliente=" + Convert.ToInt32(noTipoCliente).ToString();
            DataSet ds = oPers.BuscaInfo();
            if (ds.Tables[0].Rows.Count > 0)
            {
                txtTipoCte.Text = Convert.ToString(ds.Tables[0].Rows[0][0]);
                txtDescripcion.Text = Convert.ToString(ds.Tables[0].Rows[0][1]);
            }
        }
        /// <summary>
        /// Runs strSQL with the given parameters and returns the affected row count. The connection
        /// is closed in finally even when the command throws, and the exception reaches the caller.
        /// </summary>
        private int EjecutaSQL(params SqlParameter[] parametros)
        {
            SqlConnection myConnection = new SqlConnection(connectionString);
            SqlCommand myCommand = new SqlCommand();
            myCommand.CommandText = strSQL;
            myCommand.Connection = myConnection;
            myCommand.Parameters.AddRange(parametros);
            int reg = 0;

            myConnection.Open();
            try {
                reg = myCommand.ExecuteNonQuery();
            }finally {
                myConnection.Close();
            }
            return reg;

        }
        /// <summary>
        /// Called before the controls are built, so the culture set here applies to the rest of the
        /// request; Page_Load sets the same culture again.
        /// </summary>
        protected override void InitializeCulture()
        {
            String selectedLanguge = Session["lang"].ToString();
            if (selectedLanguge != null)
            {
                if (selectedLanguge != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(selectedLanguge);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(selectedLanguge);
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
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString().Trim();
            connectionString = "server='" + Session["sServidor"].ToString().Trim() + "'" +
                        "; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim() + "'";
            
            noTipoCliente  = Request.QueryString["id"];
            // The user cannot edit the key; it comes from the query string or from the number
            // chosen on the first save.
            txtTipoCte.ReadOnly = true;
            // A positive id loads the stored values; 0 leaves the boxes empty for a new type.
            if (Convert.ToInt32(noTipoCliente) > 0)
            {
            
                BuscaTipoCliente();
            }

         }
        private void InitializeComponent()
        {
            this.imgRegresar.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresar_Click);
            this.imgGuarda.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuarda_Click);
        }
        private void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            int reg = 0;
            // A new type saved before keeps its key in txtTipoCte, so saving again changes it.
            if (txtTipoCte.Text.Trim().Length > 0) noTipoCliente = txtTipoCte.Text;

            // With a positive key, a lookup decides between update and insert. A zero key means a
            // new type that still needs a number.
            if (Convert.ToInt32(noTipoCliente) > 0)
            {
                int tipoCliente = Convert.ToInt32(txtTipoCte.Text);
                oPers.Sentencia = "select * from tipocliente where tipocliente="+ tipoCliente.ToString() +"";
                
                ds = oPers.BuscaInfo();
                if (ds.Tables[0].Rows.Count > 0)
                {
                
                    // The row exists, so only the description changes. Any exception here is
                    // reported with the same not-updated message as a zero count.
                    strSQL = "Update tipocliente set descripcion=@descripcion where tipocliente=@tipocliente";
                    try
                    {
                        reg = EjecutaSQL(new SqlParameter("@descripcion", txtDescripcion.Text),
                                         new SqlParameter("@tipocliente", tipoCliente));
                
                        if (reg > 0)
                        {
                            oPers.ShowMessage(oMensajes.Aviso("Err_Actuali",CBO_Mensajes),this);
                        }
                        else
                        {
                            oPers.ShowMessage(oMensajes.Aviso("Err_NoActuali",CBO_Mensajes), this);
                        }
                    }
                    catch (Exception ex)
                    {
                        oPers.ShowMessage(oMensajes.Aviso("Err_NoActuali", CBO_Mensajes), this);
                    }
                }
                else
                {
                    // The key is known but no row has it yet, so the row is inserted under that
                    // key.
                    strSQL = "insert into tipocliente (TipoCliente,Descripcion)";
                    strSQL += "values(@tipocliente,@descripcion)";
                    reg = EjecutaSQL(new SqlParameter("@descripcion", txtDescripcion.Text),
                                     new SqlParameter("@tipocliente", tipoCliente));
                   
                    if (reg > 0)
                    {
                        oPers.ShowMessage(oMensajes.Aviso("Err_Registro", CBO_Mensajes), this);
                    }
                    else
                    {
                        oPers.ShowMessage(oMensajes.Aviso("Err_NoRegis", CBO_Mensajes), this);
                    }
                }
            }
            else
            {
                // The next key is one past the largest stored key, or 1 on an empty table; with
                // keys 1, 2 and 5 it gives 6.
                oPers.Sentencia = "select 'Maximo'= case when max(tipocliente) is null then 1 else max(tipocliente)+1  end  from tipocliente";
               
                ds = oPers.BuscaInfo();
                

                reg = Convert.ToInt32(ds.Tables[0].Rows[0]["Maximo"]);
                // reg holds the new key here and is reused below for the row count.
                txtTipoCte.Text = reg.ToString();
                strSQL = "insert into tipocliente (TipoCliente,Descripcion)";
                // The computed key is written into the command text; only the description is
                // passed as a parameter.
                strSQL += "values(" + reg.ToString() + ",@descripcion)";
                reg = EjecutaSQL(new SqlParameter("@descripcion", txtDescripcion.Text));
                if (reg > 0)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_Registro", CBO_Mensajes), this);
                }
                else
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_NoRegis", CBO_Mensajes), this);
                }
            }
        }
        private void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Server.Transfer("fh_catTipoCliente.aspx");
        }
    }
}
