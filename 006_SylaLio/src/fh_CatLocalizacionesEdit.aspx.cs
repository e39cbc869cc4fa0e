/*
 * Edits a storage location that belongs to a warehouse. OnInit wires the two image buttons and
 * points the data helper at the server and database held in the session. It also builds the
 * connection string, fills the warehouse list and, on the first request with a positive id in the
 * query string, preselects that warehouse. Page_Load loads the page's messages for the session
 * language. Saving writes the location through EjecutaSQL, which runs whatever command is in
 * strSQL, so strSQL must be set before each call; the return button hands the request to the
 * location list page.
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

namespace SylaLio
{
    public partial class fh_CatLocalizacionesEdit : System.Web.UI.Page
    {
        /// <summary>
        /// Warehouse number taken from the query string id; Convert.ToInt32 turns a missing id into
        /// 0, which skips the preselection, and a non-numeric id throws.
        /// </summary>
        int Nocondicion = 0;
        System.Data.DataSet ds=null;
        /// <summary>
        /// Command text shared with EjecutaSQL, which reads it instead of taking it as an argument.
        /// </summary>
        string strSQL = "";
        string connectionString = "";
        /// <summary>
        /// Data helper that runs the text placed in Sentencia through BuscaInfo, returning a
        /// DataSet, and shows messages on the page; its server and database are set in OnInit.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        clsMensajes oMensajes = new clsMensajes();
        protected void Page_Load(object sender, EventArgs e)
        {
    
            // Built again with the same values as in OnInit: the user and password come from the
            // application settings, the server and database from the session.
            connectionString = "server='" + Session["sServidor"].ToString().Trim() + "'" +
                        "; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim() + "'";
            oMensajes.Idioma = Session["lang"].ToString();
            oMensajes.Pagina = "fh_CatLocalizacionesEdit";
            // Fills CBO_Mensajes with this page's texts for the session language; Aviso later
            // looks message keys up in it.
            oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);

        }
        /// <summary>
        /// Runs strSQL with the given parameters and returns the rows affected as ExecuteNonQuery
        /// reports them, summed over every statement in a batch. Open sits before the try, so a
        /// failed open leaves nothing to close; the finally closes the connection even when the
        /// command throws, and the exception still reaches the caller.
        /// </summary>
        private int EjecutaSQL(params SqlParameter[] parametros)
        {
            SqlConnection myConnection = new SqlConnection(connectionString);
            SqlCommand myCommand = new SqlCommand();
            myCommand.CommandText = strSQL;
            myCommand.Parameters.AddRange(parametros);
            myCommand.Connection = myConnection;
            int reg = 0;

            myConnection.Open();
            try
            {
                reg = myCommand.ExecuteNonQuery();
            }
            finally
            {
                myConnection.Close();
            }
            return reg;

        }
        /// <summary>
        /// Looks up the warehouse row whose almacen equals the id. Setting Text on the list selects
        /// the item with that value; if no row is found, the list and description keep their
        /// current contents.
        /// </summary>
        private void BuscaCondicion(int idCondicion)
        {
            oPers.Sentencia = "select * from almacen";
            oPers.Sentencia += " where almacen=" + idCondicion.ToString();
            
            ds = oPers.BuscaInfo();
          

            if (ds.Tables[0].Rows.Count > 0)
            {
                Cbo_Almacen.Text = ds.Tables[0].Rows[0]["almacen"].ToString().Trim();
                TXT_DesAlma.Text = ds.Tables[0].Rows[0]["descripcion"].ToString().Trim();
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
          
            Nocondicion = Convert.ToInt32 ( Request.QueryString["id"]);
            // The warehouses are listed on every request, before the posted choice is read.
            oPers.Sentencia = "select almacen, descripcion from almacen order by almacen";
            Cbo_Almacen.DataSource = oPers.BuscaInfo();
            Cbo_Almacen.DataTextField = "descripcion";
            Cbo_Almacen.DataValueField = "almacen";
            Cbo_Almacen.DataBind();
            // Only on the first request, so a postback keeps the warehouse the user picked instead
            // of the one from the query string.
            if (! this.Page.IsPostBack)
            {
                if (Nocondicion > 0)
                {
                    BuscaCondicion(Nocondicion);
                }
            }
        }
        private void InitializeComponent()
        {
            this.imgGuarda.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuarda_Click);
            this.imgRegresar.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresar_Click);
        }
        private void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // The location of the warehouse chosen is changed, or added when it is new.
            strSQL = "update localizacion set descripcion=@descripcion,piso=@piso,pasillo=@pasillo,status=@status where almacen=@almacen and localizacion=@localizacion;";
            // Both statements run as one batch with the same parameters. If the update matches a
            // row, the insert's not exists check fails; otherwise the update touches nothing and
            // the insert adds the row. Either way a successful save reports 1.
            strSQL += "insert into localizacion (almacen,localizacion,descripcion,piso,pasillo,status) select @almacen,@localizacion,@descripcion,@piso,@pasillo,@status";
            strSQL += " where not exists (select * from localizacion where almacen=@almacen and localizacion=@localizacion)";
            int reg = EjecutaSQL(new SqlParameter("@almacen", Cbo_Almacen.SelectedValue), new SqlParameter("@localizacion", TXT_Localizacion.Text.Trim()),
                new SqlParameter("@descripcion", TXT_DesLocali.Text.Trim()), new SqlParameter("@piso", TXT_Piso.Text.Trim()),
                new SqlParameter("@pasillo", TXT_Pasillo.Text.Trim()), new SqlParameter("@status", Cbo_Status.SelectedValue));
            // 0 means neither statement wrote a row.
            if (reg > 0)
            {
                oPers.ShowMessage(oMensajes.Aviso("err_Ok", CBO_Mensajes), this);
            }
            else
            {
                oPers.ShowMessage(oMensajes.Aviso("err_DataSaving", CBO_Mensajes), this);
            }
        }
        private void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Server.Transfer("fh_CatLocalizaciones.aspx");
        }
        /// <summary>
        /// Refreshes the warehouse description shown beside the list after another warehouse is
        /// picked; the selected value is appended to the query text.
        /// </summary>
        protected void Cbo_Almacen_SelectedIndexChanged(object sender, EventArgs e)
        {
            strSQL = "Select almacen, descripcion from Almacen";
            strSQL = strSQL + " where almacen =" + Cbo_Almacen.SelectedValue;

            oPers.Sentencia = strSQL;
            ds = oPers.BuscaInfo();
            if (ds.Tables[0].Rows.Count > 0)
            {
                TXT_DesAlma.Text = ds.Tables[0].Rows[0]["descripcion"].ToString().Trim();
            }
        }
    }
}
