using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Threading;
using System.Globalization; 

namespace SylaLio
{
	/// <summary>
	/// Pagina con la lista de transportistas.
	/// </summary>
	public class FH_CarrierCab : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
	
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.TextBox txtNoCliente; //Textbox con el número del cliente
		protected System.Web.UI.WebControls.ImageButton imgMuestraTodo; //Boton para todo
		protected System.Web.UI.WebControls.DropDownList CBO_Mensajes; //Combo de mensajes
		protected System.Web.UI.WebControls.DataGrid GrCarrier; //DataGrid que muestra las ordenes
        protected System.Web.UI.WebControls.ImageButton imgRegresa;
        protected System.Web.UI.WebControls.ImageButton imgNuevo;
        protected System.Web.UI.WebControls.ImageButton imgEdit;
        protected System.Web.UI.WebControls.ImageButton imgBuscaOrden;

        System.Data.DataSet dsTemp = null;
        string strSQL = "";

        clsPersLorraVio oPers = new clsPersLorraVio();
        clsMensajes oMensajes = new clsMensajes();

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
			{	    
                oMensajes.Idioma = Session["lang"].ToString();
                oMensajes.Pagina = "FH_CarrierCab";

                // ASP.NET session keys are case-insensitive, so "sservidor" here and "sServidor"
                // below name the same entry.
                oPers.Servidor = Session["sservidor"].ToString(); 
                oPers.DataBase = Session["sBase"].ToString(); 
			}

			//Inicia aplicaion de lenguaje
			string sMyCulture = Session["lang"].ToString();
			if (sMyCulture != null)
			{
                if (Session["lang"] == null)
                    Session.Add("lang", sMyCulture); 

                if (sMyCulture != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(sMyCulture);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(sMyCulture);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
			}			
			//Termina aplicacion de lenguaje
		}

		protected void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{

		} //Fin de imgGuarda_Click

		/// <summary>
		/// Fills GrCarrier from the carrier table. With Filtrar false every carrier is listed. With
		/// true the rows are limited by the text in txtNoCliente, matched as a number and a
		/// description, or only as a description.
		/// </summary>
		private void CargaGrid(string fsServidor,string fsBase, bool Filtrar)
        {
			//Creamos la conexion
			string connString = "";

            strSQL = "select * from fhl..carrier";

            //confirmamos que tengamos descripcion del Carrier
            if (txtNoCliente.Text.Length < 0)
            {
                string sColocaTexto = "Ingresa un transporte ";
                oPers.ShowMessage(sColocaTexto, this);
            }
		    //si Filtrar = True entonces  no se muestra todo, se muestra lo que se quiere buscar
			if (Filtrar == true) 
			{
                if (oPers.IsNumeric(txtNoCliente.Text))
                {
                    // ODBC binds "?" placeholders by position, not by name, so the parameters
                    // added below must keep this order: the number first, then the description
                    // pattern.
                    strSQL = strSQL + " where id_carrier=? or car_descripcion like ?";
                }
                else{
					strSQL = strSQL + " where car_descripcion like ?";
				}

				strSQL = strSQL + " order by id_carrier";
            } //Fin de Filtrar == true

            OdbcDataAdapter dsAdapter = null; //Provee los datos para el DataSet
            OdbcConnection myConnection = null;
            //En connString monteamos la base de datos que deseamos accesar
            connString = "Driver={SQL Server}; Server=" + fsServidor + "; Database=" + fsBase + "; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
            // create the data adapter
            myConnection = new OdbcConnection(connString); //Realiza la conexion
            dsAdapter = new OdbcDataAdapter(strSQL, myConnection);
            if (Filtrar == true)
            {
                if (oPers.IsNumeric(txtNoCliente.Text))
                {
                    // The same text fills both placeholders. For "12" the query becomes id_carrier
                    // = 12 or car_descripcion like '%12%'.
                    dsAdapter.SelectCommand.Parameters.AddWithValue("@id", txtNoCliente.Text);
                }
                // Wrapping the untrimmed text in % makes this a "contains" match anywhere in the
                // description.
                dsAdapter.SelectCommand.Parameters.AddWithValue("@desc", "%" + txtNoCliente.Text + "%");
            }
            try
            {
            myConnection.Open();
            dsTemp = new DataSet();
            // this.DataBind binds the whole page, which also raises GrCarrier's ItemDataBound for
            // the localized headers.
            dsAdapter.Fill(dsTemp, "tclientes");
            }
            finally
            {
                dsAdapter.Dispose();
                myConnection.Dispose();
            }
            GrCarrier.DataSource = dsTemp;
            
            this.DataBind();
		} //Fin de la funcion FN_CARGAGRID

        //Funcion para cambiar el lenguaje en la pagina
        protected override void InitializeCulture()
        {
            //Inicia aplicaion de lenguaje
            string sMyCulture = Session["lang"].ToString();
            if (sMyCulture != null)
            {

                if (sMyCulture != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(sMyCulture);
                        // CurrentUICulture accepts a neutral name such as "es". Number and date
                        // formatting needs a specific culture, which CreateSpecificCulture
                        // derives, for example "es" becoming "es-ES".
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(sMyCulture);
                    }
                    catch
                    {
                        // An unknown culture name throws. The message is shown and the thread
                        // keeps its previous culture.
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
            //Termina aplicacion de lenguaje
        }
 
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
            this.imgNuevo.Click += new System.Web.UI.ImageClickEventHandler(this.imgNuevo_Click);
            this.imgEdit.Click += new System.Web.UI.ImageClickEventHandler(this.imgEdit_Click);
            this.imgBuscaOrden.Click += new System.Web.UI.ImageClickEventHandler(this.imgBuscaOrden_Click);
		}
		#endregion

        private void imgMuestraTodo_ServerClick(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            //Muestra todos
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
        }

		private void imgBuscaOrden_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			//busca Cliente
			CargaGrid(Session["sServidor"].ToString(),Session["sBase"].ToString(),(txtNoCliente.Text.Trim().Length > 0));//filtra por descripcion
		} //Fin de imgBuscaOrden_Click

		private void imgEdit_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			//Vemos a cual checkbox se le eligio la opcion de editar
			DataGridControls.CheckBoxColumn colum = (DataGridControls.CheckBoxColumn) GrCarrier.Columns[0];
			string sColocaTexto;

			//Verificamos que se seleccione algun check para editar, si no se seleccina nada
			//colocamos un mensaje indicando esto
			if (colum.SelectedIndexes.Length == 0)
			{
                sColocaTexto = "Debe seleccionar el transportista a editar";

                oPers.ShowMessage(sColocaTexto, this);
			}
			else
			{

			int iItemSel;

			// Each ticked row overwrites the session value and the text box, so when several are
			// ticked the last one wins.
			foreach(int i in colum.SelectedIndexes)
			{
				iItemSel = i;
				// Cell 1 holds the carrier number that is passed to the edit page.
				if (GrCarrier.Items[iItemSel].Cells[1].Text != null)
				{
					//Indica en la variable de sesion NoCondVenta el valor del transportista
					Session["NoCondVenta"] = GrCarrier.Items[iItemSel].Cells[1].Text;
					txtNoCliente.Text =  Session["NoCondVenta"].ToString();
				}
			}

			//Verificamos que el textbox del nocliente tenga contenido si esto se cumple
			//entonces llamamos a la pagina de edicion del transportista
			if (txtNoCliente.Text.Trim() != "")
			{
				//Redireccionamos a pagina de edicion
				Response.Redirect("fh_CarrierCabEdit.aspx?id="+txtNoCliente.Text);
			}
			}
		} //Fin de imgEdit_Click

		private void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Without an id, the edit page is opened for a new carrier.
			Response.Redirect("fh_CarrierCabEdit.aspx");
		} //Fin de imgNuevo_Click

        protected void GrCarrier_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
        {
            //Encabezados de los campos del grid
            if (e.Item.ItemType == System.Web.UI.WebControls.ListItemType.Header)
            {
                for (int i = 0; i < e.Item.Cells.Count; i++)
                {
                    // Each header cell gets its caption by column index, page name and grid ID, so
                    // headers follow the user's language rather than the column names.
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), GrCarrier.ID); //Agrega el valor para cada columna del grid
                }
            }
            ////Termina encabezado de los campos del grid
        }

        protected void imgMuestraTodo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            //Muestra todos
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
        }
        protected void GrCarrier_ItemDataBound1(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
        {
            //Encabezados de los campos del grid
            if (e.Item.ItemType == System.Web.UI.WebControls.ListItemType.Header)
            {
                for (int i = 0; i < e.Item.Cells.Count; i++)
                {
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), GrCarrier.ID); //Agrega el valor para cada columna del grid
                }
            }
            ////Termina encabezado de los campos del grid
        }

        protected void imgNuevo_Click1(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Response.Redirect("FH_CarrierCabEdit.aspx");
        }
	}
}
