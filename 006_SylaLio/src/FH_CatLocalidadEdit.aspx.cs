/*
 * Edits or creates one warehouse location record. On first load, Page_Load fills the warehouse
 * drop-down, limited to the session's glAlmacen list when that is set. When the id query value is
 * non-empty, it also loads that location into the form. The shared strSQL and dsDatos fields carry
 * each query to oPers and back, and oPers gets the server and database from session on every load,
 * while OnInit builds connectionString for EjecutaSQL. Saving checks the form and sends one stored
 * procedure call through oPers, adding a group argument only for the FH_GALROLOR database.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Threading;
using System.Globalization;

namespace SylaLio
{
    public partial class FH_CatLocalidadEdit : System.Web.UI.Page
    {
        /// <summary>
        /// Row count returned by oPers.Ejecuta on save; a positive count picks the first of the two
        /// result messages.
        /// </summary>
        int iReg = 0; 
        DataSet dsDatos = null;
        /// <summary>
        /// Shared statement buffer that each database method overwrites before handing it to oPers
        /// or SqlCommand, so its value belongs only to the latest call.
        /// </summary>
        string strSQL = "";
        /// <summary>
        /// Set from the id query value on first load; BuscaLocalidad reads this field rather than
        /// its own argument.
        /// </summary>
        string NoLocalidad = "";
        string connectionString = "";
        string status = "";
        clsPersLorraVio oPers = new clsPersLorraVio();
        clsMensajes oMensajes = new clsMensajes();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Server and database are copied from session on every request, before any query runs
            // through oPers.
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
    
            if(!Page.IsPostBack)
            {
                // The group label and box are shown only for this database; the load and save code
                // handle the Grupo column under the same test.
                if (Session["sBase"].ToString().Trim()=="FH_GALROLOR")
                {
                    LblGrupo.Visible = true ;
                    TxtGrupo.Visible = true;
                }

                oMensajes.Idioma = Session["lang"].ToString();
                oMensajes.Pagina = "FH_CatLocalidadEdit";
                // Loads this page's texts for the session language from mensajes.xml into
                // CBO_Mensajes, which oMensajes.Aviso reads when save results are reported.
                oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);   

                cboAlmacen.ClearSelection(); 
               
                if (Session["glAlmacen"].ToString().Trim() == "")
                {
                    CargaCombo(cboAlmacen, "Almacen", "almacen,Descripcion", "");
                }
                else
                {
                    // The list is cut before use: Substring(1) drops the first character, then
                    // taking the original length minus 2 drops the last, so "(3,7)" becomes "3,7"
                    // and the filter reads where almacen in(3,7).
                    CargaCombo(cboAlmacen, "Almacen", "almacen,Descripcion", "where almacen in(" + Session["glalmacen"].ToString().Trim().Substring(1).Substring(0, Session["glalmacen"].ToString().Trim().Length - 2) + ")");
                }
                // An id of "0" later selects the insert branch on save; any other non-empty value
                // is looked up here.
                NoLocalidad = Request.QueryString["id"].ToString();
                if (NoLocalidad.Trim().Length > 0)
                {
                    BuscaLocalidad(NoLocalidad);
                }
            }
            string LanguageSelected = Session["lang"].ToString();
            cboAlmacen.Enabled = true;
            if (LanguageSelected != null)
            {
                if (Session["lang"] == null) 
                Session.Add("lang",LanguageSelected);
                if (LanguageSelected != "")
                {
                    try
                    {
                        // The culture is applied again after InitializeCulture; an unknown culture
                        // name shows a message and ends Page_Load early.
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(LanguageSelected);
                        System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(LanguageSelected);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado",this);
                        return;  
                    }           
                }
            }
        }
        # region MetodosDataBase
        /// <summary>
        /// Rellena donCat los combos.<BR />
        /// </summary>
        private void CargaCombo(DropDownList ocboDatos, string Tabla, string Campos, string Filtro)
        {
            // Column order matters: the first listed column becomes each item's value and the
            // second its text, so Campos must name at least two columns.
            strSQL = "select " + Campos + " from " + Tabla + " " + Filtro;
            oPers.Sentencia = strSQL;

            dsDatos = oPers.BuscaInfo();

            foreach (DataRow dr in dsDatos.Tables[0].Rows)
            {
                ListItem item = new ListItem(dr[1].ToString().Trim(), dr[0].ToString().Trim());
                ocboDatos.Items.Add(item);
            }
            // The placeholder is appended after the data rows and selected; its value -1 is what
            // imgGuarda_Click1 rejects as no selection.
            ListItem item1 = new ListItem("Sel.", "-1");
            ocboDatos.Items.Add(item1);
            item1.Selected = true;
        }

        /// <summary>
        /// Rellena donCat los combos.<BR />
        /// </summary>
        private void CargaCombo(DropDownList ocboDatos, string Tabla)
        {
            // Same as the overload above but takes every column, so the table's first column is
            // the value and its second the text.
            strSQL = "select * from " + Tabla;
            oPers.Sentencia = strSQL;

            dsDatos = oPers.BuscaInfo();

            foreach (DataRow dr in dsDatos.Tables[0].Rows)
            {
                ListItem item = new ListItem(dr[1].ToString().Trim(), dr[0].ToString().Trim());
                ocboDatos.Items.Add(item);
            }
            ListItem item1 = new ListItem("Sel.", "-1");
            ocboDatos.Items.Add(item1);
            item1.Selected = true;
        }
        
        /// <summary>
        /// Busca la localidad.<BR />
        /// </summary>
        private void BuscaLocalidad(string idLocalidad)
        {
            // Without a warehouse id in session nothing is looked up and the form stays empty.
            if (Session["idAlmacen"] == null)
                return;
            
            strSQL = "select * from localizacion";
            // Single quotes in the location are doubled inside the string literal; the warehouse
            // id is inserted unquoted as a number.
            strSQL += " where localizacion= '" + NoLocalidad.Replace("'", "''") + "' and almacen=" + Session["idAlmacen"].ToString();
            oPers.Sentencia = strSQL;

            dsDatos = oPers.BuscaInfo();

            if (dsDatos.Tables[0].Rows.Count > 0)
            {
                // Only the first returned row is used, and the warehouse is chosen from the
                // session id; if that id is not in the list, no item stays selected.
                ListItem item  = cboAlmacen.Items.FindByValue(Session["idAlmacen"].ToString());
                cboAlmacen.ClearSelection(); 
                if (item != null)
                    item.Selected = true;
                txtLocalidad.Text = dsDatos.Tables[0].Rows[0]["localizacion"].ToString().Trim();
                if (Session["sBase"].ToString().Trim()== "FH_GALROLOR")
                {
                    TxtGrupo.Text = dsDatos.Tables[0].Rows[0]["Grupo"].ToString().Trim();
                }
            }
        }

        /// <summary>
        /// Ejecuta la orden SQL.<BR />
        /// </summary>  
        private int EjecutaSQL()
        {
            // Runs whatever is in strSQL as a non-query over connectionString, which OnInit must
            // already have built; the connection is closed in finally even when the command
            // throws, and the affected-row count is returned.
            System.Data.IDbConnection objConnection = new SqlConnection(connectionString);
            System.Data.IDbCommand objCommand = new SqlCommand();

            objCommand.CommandText = strSQL;
            objCommand.Connection = objConnection;

            int recordsAffected = 0;
            //abre la conexión
            objConnection.Open();
            try
            {
                recordsAffected = objCommand.ExecuteNonQuery(); //ejecuta el comando   
            }
            finally
            {
                objConnection.Close();
            }
            return recordsAffected;
        }

        # endregion

        /// <summary>
        /// Runs early in the page lifecycle, before Page_Load, so the thread culture taken from the
        /// session language is in place for loading and rendering.
        /// </summary>
        protected override void InitializeCulture()
        {
            string LanguageSelected = Session["lang"].ToString();
            if (LanguageSelected != null)
            {
                if (LanguageSelected != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(LanguageSelected);
                        System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(LanguageSelected);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado",this);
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
            // Built after base.OnInit from the session server and database plus the user and
            // password held in app settings; EjecutaSQL is its only reader.
            connectionString = "server='" + Session["sServidor"].ToString().Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim() + "'";
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
        //// *******   Botones  ***********
        protected void imgRegresar_Click1(object sender, ImageClickEventArgs e)
        {
            Server.Transfer("FH_CatLocalidad.aspx");
        }
        protected void imgGuarda_Click1(object sender, ImageClickEventArgs e)
        {

        // Acutalizar (UPDATE)
        string strFecha = "";
			
        // Both "0" and the "-1" placeholder count as no warehouse, and checking stops at the first
        // failing field.
        if (cboAlmacen.SelectedValue.ToString() == "0" || cboAlmacen.SelectedValue.ToString() == "-1")
        {
            oPers.ShowMessage("Es necesario seleccionar el almacen", this);
            return;
        }
        else     if (txtLocalidad.Text.Trim() == "")
        {
            oPers.ShowMessage("Es necesario escribir la localidad", this);
            return;
        }        
        // Any id other than "0" takes the update branch; both branches send the same stored
        // procedure call with location, warehouse and status, and they differ only in the messages
        // shown.
        if (Request.QueryString["id"].ToString().Trim() != "0")
        {
        
        strSQL = "exec sp_WebCat_LocalidadEdit1 '" + txtLocalidad.Text.Replace("'", "''") + "'," 
        + cboAlmacen.SelectedValue +","+ RbStatus.SelectedValue;

        if (Session["sBase"].ToString().Trim()== "FH_GALROLOR")
        {
           // The group goes as a fourth quoted argument only for this database, matching where the
           // group box is made visible.
           strSQL = strSQL + ",'"+TxtGrupo.Text.Trim().Replace("'", "''")+ "'";
        }

        oPers.Sentencia = strSQL;
        iReg = oPers.Ejecuta();

        // A positive row count shows the Err_Actuali text; zero or less shows Err_NoActuali.
        if (iReg > 0)
        {oPers.ShowMessage(oMensajes.Aviso("Err_Actuali",CBO_Mensajes), this);}
        else
        {oPers.ShowMessage(oMensajes.Aviso("Err_NoActuali",CBO_Mensajes), this);}
        }
        else
        {
        // Guardar (INSERT)
        strSQL = "exec sp_WebCat_LocalidadEdit1 '" + txtLocalidad.Text.Replace("'", "''") + "'," 
        + cboAlmacen.SelectedValue + ","+ RbStatus.SelectedValue;
        if (Session["sBase"].ToString().Trim()== "FH_GALROLOR")
        {
           strSQL = strSQL + ",'"+TxtGrupo.Text.Trim().Replace("'", "''")+ "'";
        }

        oPers.Sentencia = strSQL;
        iReg = oPers.Ejecuta();
         // A positive row count shows the Err_Registro text; otherwise err_DataSaving is shown.
         if (iReg > 0)
        {
            oPers.ShowMessage(oMensajes.Aviso("Err_Registro",CBO_Mensajes),this);

        }
        else
        {
            oPers.ShowMessage(oMensajes.Aviso("err_DataSaving",CBO_Mensajes), this);
        }
        }
        }
    }
}
