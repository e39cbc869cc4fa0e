/*
 * Loads rows from an Excel workbook in the upload folder and adds each one as a line of the exit
 * order held in Session["Id_OrdenSalida"]. From row 3 down, column 4 gives the product key and
 * column 2 the quantity. One count query first checks that every key exists in producto. If the
 * count matches, AgregaItem inserts the rows one by one through a stored procedure. If it does not
 * match, the requested keys and the catalogue matches are written straight to the response.
 * Page_Load must build connectionString before any query runs. EjecutaSQL runs whatever strSQL
 * currently holds, so its caller sets strSQL first.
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
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Collections.Generic;
using System.IO;

using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace procesaarchivos
{
    public class ProcesaArchivo : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.Label lblMensaje;
        protected System.Web.UI.WebControls.Image imgProcesando;
        protected System.Web.UI.WebControls.ImageButton imgRegresa;
        protected System.Web.UI.WebControls.Button btnEnviar;

        /// <summary>
        /// This is the command text EjecutaSQL runs, and AgregaItem assigns it before each call.
        /// </summary>
        string strSQL = "";
        string OrdenSalida = "";
        private SylaLio.clsPersLorraVio oPers = new SylaLio.clsPersLorraVio();
        private string connectionString;
        protected void Page_Load(object sender, EventArgs e)
        {
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString().Trim();
            lbTitulo.Text = "Carga de archivo con partidas";
            // BuscaInfo and EjecutaSQL both open connections with this string, which is rebuilt on
            // every request from the session server and database.
            connectionString = @"server='" + Session["sServidor"].ToString().Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim() + "'";
            OrdenSalida = Session["Id_OrdenSalida"].ToString();
            string filepath = Request.QueryString["archivo"];
            imgProcesando.Visible=true;
            // Because of the short-circuit, the file is processed only on the first request and
            // never on a postback. AbreArchivo sets its own error text on failure.
            if (!IsPostBack && AbreArchivo(filepath))
            {
                lblMensaje.ForeColor = System.Drawing.Color.Black;
                lblMensaje.Text = "Se ha procesado el archivo existosamente";
            }
            imgProcesando.Visible = false;
        }
        private bool AbreArchivo(string sArchivo)
        {
            List<string> claves = new List<string>();
            int nencontrados = 0;
            int nSolicitados = 0;

            FlexCel.XlsAdapter.XlsFile xlsarchivo = new FlexCel.XlsAdapter.XlsFile(true);
            try
            {
                string carpeta = Path.GetFullPath("c:/upload/");
                string ruta = Path.GetFullPath(Path.Combine(carpeta, sArchivo));
                if (!ruta.StartsWith(carpeta, StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException("Nombre de archivo no válido");
                }
                xlsarchivo.Open(ruta);
                // FlexCel rows are 1-based, so rows 1 and 2 are skipped.
                for (int nregistro = 3; (nregistro <= xlsarchivo.RowCount); nregistro++)
                {

                    claves.Add(xlsarchivo.GetCellValue(nregistro,4).ToString());
                    nSolicitados++;
                }

                //Verificar que todos los items solicitados existan
                DataSet ds = new DataSet();

                // IN counts each matching product once, so a duplicated key is rejected. Example:
                // keys A, A give 2 requested but 1 found. With no data rows the list is empty, the
                // text becomes "in()", and SQL Server rejects it, which lands in the catch.
                ds = BuscaInfo("select count(*) as Encontrados from producto where claveProducto in(" + ListaClaves(claves.Count) + ")", ParametrosClaves(claves));
                nencontrados = Convert.ToInt32(ds.Tables[0].Rows[0]["Encontrados"]);
                if (nSolicitados == nencontrados)
                {
                    // The keys were added in row order, so restarting at row 3 pairs each key with
                    // the quantity in its own row.
                    int nregistro = 3;
                    foreach (String item in claves)
                    {
                        if (AgregaItem(item, Convert.ToDouble(xlsarchivo.GetCellValue(nregistro, 2))))
                        {

                        }
                        else
                        {
                            // Stops at the first failed insert. Each insert runs on its own
                            // connection, so earlier rows stay added.
                            return false;
                        }
                        nregistro++;
                    }

                } 
                else
                { 
                    //Mostrr Items que no se encontraron
                    Response.Write("<br>No se puede procesar este archivo<br>");
                    Response.Write("<br>debido a que se solicitaron " + nSolicitados.ToString() + " items y se encontraron solo " + nencontrados.ToString() + " <br>");
                    // This second query lists which of the requested keys exist, for comparison
                    // with the full list below.
                    ds = BuscaInfo("select claveproducto  from producto where claveProducto in(" + ListaClaves(claves.Count) + ")", ParametrosClaves(claves));
                    Response.Write("<br>Items solicitados <br>" + HttpUtility.HtmlEncode("'" + String.Join("','", claves) + "'") + "<br>");
                    Response.Write("<br>items en catálogo de productos:<br>");
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        Response.Write(HttpUtility.HtmlEncode(row["claveproducto"].ToString()) + "<br>");
                    }
                    return false;
                }

            }
            catch (Exception ex)
            {
                // Errors from the path check, the workbook and SQL all end here.
                lblMensaje.ForeColor = System.Drawing.Color.Red;
                lblMensaje.Text = "Ocurrio un error al procesar el archivo " + ex.Message;
                return false;
            }

            return true;
            
        }
        /// <summary>
        /// Reads the product's name and then adds the line through sp_webordensalidadetedit.
        /// Rows[0] cannot be missing here because AbreArchivo already confirmed every key exists.
        /// </summary>
        private bool AgregaItem(string Item, Double Cantidad)
        {
            String desc = "";

            strSQL = "select producto from producto where claveproducto = @clave";
            DataSet ds = new DataSet();
            ds = BuscaInfo(strSQL, new SqlParameter[] { new SqlParameter("@clave", Item) });
            desc = ds.Tables[0].Rows[0]["Producto"].ToString();
            // Example: with order 15, quantity 2.5 and person 7, the text becomes "exec
            // sp_webordensalidadetedit 15,@clave,2.5,1,7,'',0,0,0,0".
            strSQL = "exec sp_webordensalidadetedit " + OrdenSalida + ",@clave,";
            strSQL = strSQL + Cantidad.ToString() + ",1," + Session["id_persona"].ToString() + ",'',0,0,0,0";
            int nregistros = 0;
            nregistros = EjecutaSQL(new SqlParameter[] { new SqlParameter("@clave", Item) });
            // ExecuteNonQuery returns -1 when the procedure suppresses row counts, and that value
            // also counts as a failure here.
            return nregistros > 0;
        }
        private static string ListaClaves(int nClaves)
        {
            string[] nombres = new string[nClaves];
            for (int i = 0; i < nClaves; i++)
            {
                nombres[i] = "@clave" + i.ToString();
            }
            return String.Join(",", nombres);
        }
        /// <summary>
        /// A fresh array is built for each query because a SqlParameter already in one command's
        /// collection cannot be added to another.
        /// </summary>
        private static SqlParameter[] ParametrosClaves(List<string> claves)
        {
            SqlParameter[] parametros = new SqlParameter[claves.Count];
            for (int i = 0; i < claves.Count; i++)
            {
                parametros[i] = new SqlParameter("@clave" + i.ToString(), claves[i]);
            }
            return parametros;
        }
        /// <summary>
        /// Fill opens and closes the connection itself, so the method needs no explicit Open.
        /// </summary>
        private DataSet BuscaInfo(string sentencia, SqlParameter[] parametros)
        {
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(connectionString))
            using (SqlCommand command = new SqlCommand(sentencia, conn))
            {
                command.Parameters.AddRange(parametros);
                using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                {
                    adapter.Fill(ds);
                }
            }
            return ds;
        }
        /// <summary>
        /// Runs strSQL with no parameters.
        /// </summary>
        private int EjecutaSQL()
        {
            return EjecutaSQL(new SqlParameter[0]);
        }
        private int EjecutaSQL(SqlParameter[] parametros)
        {

            IDbConnection conn = new SqlConnection(connectionString);
            SqlCommand command = new SqlCommand();
            command.CommandText = strSQL;
            command.Connection = (SqlConnection)conn;
            command.Parameters.AddRange(parametros);
            int n = 0;
            // The connection is opened outside the try, so a failed Open throws before the finally
            // is reached.
            conn.Open();

            try
            {
               n = command.ExecuteNonQuery();
            }

            finally
            {
                // The finally closes the connection even when ExecuteNonQuery throws, and the
                // exception still reaches the caller.
                conn.Close();
            }
            return n;
   
        }

        #region Código generado por el Diseñador de Web Forms
        override protected void OnInit(EventArgs e)
        {
            // The Click handler is wired before base.OnInit runs, so it is already attached when
            // the page raises postback events.
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        ///		Método necesario para admitir el Diseñador, no se puede modificar
        ///		el contenido de este método con el editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            imgRegresa.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresa_Click);

        }
        #endregion

        private void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Response.Redirect("fileupload.aspx");  

        }

    }
}
