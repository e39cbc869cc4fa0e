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
        int Nocondicion = 0;
        System.Data.DataSet ds=null;
        string strSQL = "";
        string connectionString = "";
        clsPersLorraVio oPers = new clsPersLorraVio();
        clsMensajes oMensajes = new clsMensajes();
        protected void Page_Load(object sender, EventArgs e)
        {
    
            connectionString = "server='" + Session["sServidor"].ToString().Trim() + "'" +
                        "; user id='sa'; password='PLACEHOLDER_PASSWORD'; database='" + Session["sBase"].ToString().Trim() + "'";

        }
        private int EjecutaSQL()
        {
            SqlConnection myConnection = new SqlConnection(connectionString);
            SqlCommand myCommand = new SqlCommand();
            myCommand.CommandText = strSQL;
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
        private void BuscaCondicion(int idCondicion)
        {
            oPers.Sentencia = "select * from almacen";
            oPers.Sentencia += " where almacen=" + idCondicion.ToString();
            
            ds = oPers.BuscaInfo();
          

            if (ds.Tables[0].Rows.Count > 0)
            {
                Cbo_Almacen.Text = ds.Tables[0].Rows[0]["id_ordenCondicion"].ToString().Trim();
            }
        }
          
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString().Trim();
            connectionString = "server='" + Session["sServidor"].ToString().Trim() + "'" +
                        "; user id='sa'; password='PLACEHOLDER_PASSWORD'; database='" + Session["sBase"].ToString().Trim() + "'";
          
            Nocondicion = Convert.ToInt32 ( Request.QueryString["id"]);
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
            int reg = -1;

            if (Nocondicion > 0)
            {
                oPers.Sentencia = "select * from ordencondicion where id_ordencondicion=" + Nocondicion.ToString();
              
                ds = oPers.BuscaInfo();
               

                if (ds.Tables[0].Rows.Count > 0)
                {
                    if (reg > 0)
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
                oPers.Sentencia = "select 'Maximo'= case when max(id_ordencondicion) is null then 1 else max(id_ordencondicion)+1  end  from ordencondicion";
               
                ds = oPers.BuscaInfo();
                

                reg = Convert.ToInt32(ds.Tables[0].Rows[0]["Maximo"]);
                strSQL = "insert into ordencondicion (id_ordencondicion,oco_nombre)";
                strSQL += " values("+reg+")";
                reg = EjecutaSQL();

                if (reg > 0)
                {
                    Cbo_Almacen.Text = reg.ToString();
                    oPers.ShowMessage(oMensajes.Aviso("err_Ok",CBO_Mensajes),this);
                }
                else
                {
                    oPers.ShowMessage(oMensajes.Aviso("err_DataSaving",CBO_Mensajes), this);
                }
            }
        }
        private void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Server.Transfer("fh_catcondicionventa.aspx");
        }
        protected void Cbo_Almacen_SelectedIndexChanged(object sender, EventArgs e)
        {
            strSQL = "Select almacen from Almacen";
            strSQL = strSQL + "where almacen =" + Cbo_Almacen;

            int reg = EjecutaSQL();
            if (reg > 0)
            {
                TXT_DesAlma.Text = ds.Tables[0].Rows[0]["Almacen"].ToString().Trim();
            }
        }
    }
}
