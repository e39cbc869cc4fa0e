/*
 * Lists the priorities from fh_gestion..fh_prioridad in a paged grid, optionally filtered by name,
 * and sends the user to fh_prioridad.aspx to edit a checked row or to start a new one. CargaGrid
 * builds the query, fills a new DataSet on each call and binds it, and it stores in ViewState
 * whether the filter was on so that paging reloads with the same filter. The session supplies the
 * server, the database and the language, and the culture is applied both in InitializeCulture and
 * in Page_Load. GrPrioridades_ItemDataBound fills the header text through GetHeader.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.Odbc;

namespace SylaLio
{
	/// <summary>
	/// Descripción breve de WebForm1.
	/// </summary>
	public class fh_catprioridad : System.Web.UI.Page
    {
		/// <summary>
		/// Replaced on every CargaGrid call, so it holds only the rows from the latest fill.
		/// </summary>
		private System.Data.DataSet dsTemp=null;
		string strSQL = "";
		
		private clsPersLorraVio oPers = new clsPersLorraVio();
		protected System.Web.UI.HtmlControls.HtmlInputText txtprioridad;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.DataGrid GrPrioridades;
		
		protected System.Web.UI.WebControls.ImageButton imgRegresa;
		protected System.Web.UI.WebControls.ImageButton imgNuevo;
		protected System.Web.UI.WebControls.ImageButton imgEdit;
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected System.Web.UI.WebControls.ImageButton imgBuscaOrden;
		protected System.Web.UI.WebControls.ImageButton imgMuestraTodo;
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!this.Page.IsPostBack)
			{
				CargaGrid(Session["sServidor"].ToString(),Session["sBase"].ToString(),false);
			}


            string loPerReg = Session["lang"].ToString();

            //Establece el idioma guardado en la sesión
            if (loPerReg != null)
            {
                if ((Session["lang"] == null)) this.Session.Add("lang", loPerReg);

                //Valida que el idioma no esté vacío
                if (loPerReg != "")
                {
                    try
                    {
                        // The UI culture selects resources, while the specific culture drives
                        // number and date formatting; for example "es" becomes "es-ES".
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(loPerReg);
                        System.Threading.Thread.CurrentThread.CurrentCulture =
                                System.Globalization.CultureInfo.CreateSpecificCulture(loPerReg);
                    }
                    catch
                    {
                        // An unknown culture name shows a message and skips the rest of the load,
                        // but on a first request the grid was already bound above.
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
		}

		private void CargaGrid( string fsServidor , string fsBase, bool Filtrar)
		{
			OdbcConnection MyConnection;
			OdbcDataAdapter MyCommand;
			//Se establece la conexión
			string conn = "";
			// The server and database come from the session, and the credentials come from
			// appSettings.
			conn = "Driver={SQL Server}; Server=" + fsServidor+ "; Database=" + fsBase + "; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
			MyConnection = new OdbcConnection(conn);
			
			//se establece la sentencia sql a ejecutar
			strSQL = "select * from fh_gestion..fh_prioridad";
			// ODBC binds "?" placeholders by position, so only the order of the added parameters
			// matters, not the name "@pri_nombre".
			if (Filtrar)
				strSQL = strSQL + " where pri_nombre like ?";
				
			// The order clause is appended after the optional where clause so the statement stays
			// valid in both cases.
			strSQL += " order by id_prioridad";

			//se submete la sentencia llenando los datos en dataset
			MyCommand = new OdbcDataAdapter(strSQL, MyConnection);
			if (Filtrar)
				MyCommand.SelectCommand.Parameters.AddWithValue("@pri_nombre", "%" + TextBox1.Text + "%");
			// This keeps the filter choice across postbacks, and GrPrioridades_PageIndexChanged
			// reads it back.
			ViewState["Filtrar"] = Filtrar;
			try
			{
				MyConnection.Open();
				dsTemp = new DataSet();
				MyCommand.Fill(dsTemp, "tclientes");
			}
			finally
			{
				// Dispose closes the connection even when Fill throws; the exception then
				// propagates and the grid is not rebound.
				MyConnection.Dispose();
			}
			
			GrPrioridades.DataSource=dsTemp;
			// Binding the page binds every control on it, including the grid that was just given
			// its data source.
			this.DataBind();
		}

        /// <summary>
        /// Runs before the controls are created, so the chosen culture applies to resource lookups
        /// for the whole request.
        /// </summary>
        protected override void InitializeCulture()
        {
            string loPerReg = Session["lang"].ToString();

            //Establece el idioma guardado en la sesión
            if (loPerReg != null)
            {
                if (loPerReg != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(loPerReg);
                        System.Threading.Thread.CurrentThread.CurrentCulture =
                                System.Globalization.CultureInfo.CreateSpecificCulture(loPerReg);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

		#region Código generado por el Diseñador de Web Forms
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Método necesario para admitir el Diseñador, no se puede modificar
		/// el contenido del método con el editor de código.
		/// </summary>
		private void InitializeComponent()
		{    
			GrPrioridades.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(GrPrioridades_ItemCommand);
			GrPrioridades.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(GrPrioridades_PageIndexChanged);
			imgNuevo.Click += new System.Web.UI.ImageClickEventHandler(imgNuevo_Click);
			imgEdit.Click += new System.Web.UI.ImageClickEventHandler(imgEdit_Click);
			imgBuscaOrden.Click += new System.Web.UI.ImageClickEventHandler(imgBuscaOrden_Click);
			imgMuestraTodo.Click += new System.Web.UI.ImageClickEventHandler(imgMuestraTodo_ServerClick);

		}
		#endregion

		private void GrPrioridades_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			GrPrioridades.CurrentPageIndex = e.NewPageIndex;
			// The new index is set before reloading so the bind shows that page; when no filter
			// flag is stored, the reload is unfiltered.
			CargaGrid(Session["sServidor"].ToString(),Session["sBase"].ToString(),ViewState["Filtrar"] != null && (bool)ViewState["Filtrar"]);
		}

		private void GrPrioridades_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// Rows with a single cell, such as the pager row, carry no data, so they are ignored.
			if(e.Item.Cells.Count==1)
			{
				return;
			}

			
			TextBox1.Text=e.Item.Cells[1].Text;
			
		}

		private void imgMuestraTodo_ServerClick(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			CargaGrid(Session["sServidor"].ToString(),Session["sBase"].ToString(),false);
		}

		

		private void imgBuscaOrden_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
		
			CargaGrid(Session["sServidor"].ToString(),Session["sBase"].ToString(),true);
		}

		
		private void imgEdit_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			//Valida si seleccionó una prioridad
			DataGridColumn myC = GrPrioridades.Columns[0];
			// The cast requires the first grid column to be a DataGridControls.CheckBoxColumn.
			DataGridControls.CheckBoxColumn myCC = (DataGridControls.CheckBoxColumn)myC;
			
			if (myCC.SelectedIndexes.Length == 0)
			{
				oPers.ShowMessage("Debe seleccionar la Prioridad", this);
				return;
			}
			int lokey;
			// Each checked row overwrites the session value and the search box, so the last one
			// wins; with rows 0 and 2 checked, row 2's key is used.
			foreach(int li in myCC.SelectedIndexes)
			{
				lokey = li;
				if (GrPrioridades.Items[lokey].Cells[1].Text != null)
				{
					Session["NoCondVenta"] = GrPrioridades.Items[lokey].Cells[1].Text;
					
					TextBox1.Text=Session["NoCondVenta"].ToString();
				}
			}
			if(TextBox1.Text.Trim() != "")
			{
				Response.Redirect("fh_prioridad.aspx?id=" + TextBox1.Text);
			}
		}

		private void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Opens the edit page with id 0 instead of an existing key.
			Response.Redirect("fh_prioridad.aspx?id=0");
		}

        protected void GrPrioridades_ItemDataBound(object sender, DataGridItemEventArgs e)
        {         
            if (e.Item.ItemType == ListItemType.Header)
            {
                // Each header cell gets its text from GetHeader, keyed by the column index, the
                // page type name and the grid ID.
                for (int i = 0; i < e.Item.Cells.Count; i++)
                {                   
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), GrPrioridades.ID);
                             
                }
            }
        }



	}
}
