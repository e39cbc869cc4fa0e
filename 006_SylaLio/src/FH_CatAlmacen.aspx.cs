/*
 * Lists rows of the almacen table in a DataGrid and sends the user to an edit page for a new entry
 * or a selected row. On the first request, Page_Load fills the grid without a filter, using the
 * server and database names held in session. The search button reloads it filtered by the
 * description box when that box is not blank. The edit button reads the checkbox column, copies
 * the chosen row's second cell into session and the text box, then redirects with that value as
 * id. Thread culture comes from the session "lang" value.
 */
namespace SylaLio
{
    using System;
    using System.Data;
    using System.Data.Odbc;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
	public class FH_CatAlmacen : System.Web.UI.Page
	{
        protected HtmlForm form1;
        protected Label lbTitulo;
        protected DataGrid GrAlmacen;
        protected ImageButton imgRegresa;
        protected ImageButton imgNuevo;
        protected ImageButton imgEdit;
        protected TextBox txtDescripcion;
        protected ImageButton imgBuscaOrden;
        protected ImageButton imgMuestraTodo;
        protected DropDownList CBO_Mensajes;

        /// <summary>
        /// Holds the DataSet from the latest CargaGrid call; it is the grid's data source.
        /// </summary>
        private DataSet dsTemp = null;
        private String strSQL = "";
        clsPersLorraVio oPers = new clsPersLorraVio();
		//This method is used to initialize the page language.
		#region Page Culture(overriding the method)

        protected override void InitializeCulture()
        {
            //get the lang from session and set it
            string lang = Session["lang"].ToString();
            if (lang != null)
            {
                if (lang != "")
                {
                    try
                    {
                        // UI culture drives resource lookup, while CreateSpecificCulture gives a
                        // concrete culture for number and date formatting even when lang is a
                        // neutral code.
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lang);
                    }
                    catch
                    { this.oPers.ShowMessage("Idioma no soportado", this); return; }
                }
            }
        }
        #endregion

        
        protected void Page_Load(object sender, System.EventArgs e)
		{
            // Only the first request queries the database; on postbacks the grid keeps its rows
            // from view state unless a search reloads it.
            if (!Page.IsPostBack)
                CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);//Carga grid sin filtro
            string lang = Session["lang"].ToString();
            if (lang != null)
            {
                if (Session["lang"] == null)
                    Session.Add("lang", lang);
                if (lang != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lang);

                    }
                    catch
                    { this.oPers.ShowMessage("Idioma no soportado", this); return; }
                }
            }
        }
        private void CargaGrid(String fsServidor, String fsBase, Boolean Filtrar)
        {
            OdbcConnection MyConnection;
            OdbcDataAdapter MyCommand;
            String sConn = "";
            strSQL = "select * from almacen" ;
            if (Filtrar)
            {
                //descripciones
                if (oPers.IsNumeric(txtDescripcion.Text))//valida si el valor es numerico
                    strSQL = strSQL + " where descripcion=? or descripcion like ?";
                else
                    strSQL = strSQL + " where descripcion like ?";
            }
            strSQL = strSQL + " order by almacen";
            // Server and database come from session, and the credentials come from the appSettings
            // keys UsuarioBaseDatos and ContrasenaBaseDatos.
            sConn = "Driver={SQL Server}; Server=" + fsServidor + "; Database=" + fsBase + "; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
            MyConnection = new OdbcConnection(sConn);
            MyCommand = new OdbcDataAdapter(strSQL, MyConnection);
            if (Filtrar)
            {
                if (oPers.IsNumeric(txtDescripcion.Text))
                    MyCommand.SelectCommand.Parameters.AddWithValue("@descripcion", txtDescripcion.Text);
                MyCommand.SelectCommand.Parameters.AddWithValue("@patron", "%" + txtDescripcion.Text + "%");
            }
            // The connection is opened before the try, so the finally block closes it only after a
            // successful open, even if Fill throws.
            MyConnection.Open();
            try
            {
                dsTemp = new DataSet();
                MyCommand.Fill(dsTemp, "tAlmacen");
            }
            finally
            {
                MyConnection.Close();
            }
            GrAlmacen.DataSource = dsTemp;
            // Page-level DataBind binds every control, which raises GrAlmacen_ItemDataBound for
            // the header row.
            DataBind();
        }

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
            
            // The handlers are wired in InitializeComponent before base.OnInit, so they exist
            // before any postback events are raised.
            base.OnInit(e);
        }
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
            this.imgNuevo.Click += new System.Web.UI.ImageClickEventHandler(this.imgNuevo_Click);
            this.imgEdit.Click += new System.Web.UI.ImageClickEventHandler(this.imgEdit_Click);
            this.imgBuscaOrden.Click += new System.Web.UI.ImageClickEventHandler(this.imgBuscaOrden_Click);
        }
		#endregion

        protected void GrAlmacen_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
            {
                for (int i = 0; i < e.Item.Cells.Count; i++)
                {
                    // Each header cell text is replaced by a lookup keyed by column index, this
                    // page's type name and the grid ID.
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), GrAlmacen.ID);
                }
            }
        }

        protected void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Opens the edit page with id 0 instead of a selected row's value.
            Response.Redirect("Fh_CatAlmacenEdit.aspx?id=0");
        }

        protected void imgEdit_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            DataGridColumn objCol = GrAlmacen.Columns[0];
            // The cast requires column 0 to be a DataGridControls.CheckBoxColumn; any other column
            // type throws.
            DataGridControls.CheckBoxColumn objCheckCol = (DataGridControls.CheckBoxColumn)objCol;
            if (objCheckCol.SelectedIndexes.Length == 0)
            {
                this.oPers.ShowMessage("Debe seleccionar el almacen a editar", this);
                return;
            }
            // When several rows are checked, each one overwrites the session value and the text
            // box, so the last index in SelectedIndexes decides the id.
            foreach (int curRow in objCheckCol.SelectedIndexes)
            {
                if (GrAlmacen.Items[curRow].Cells[1].Text!=null)
                {
                    Session["NoCondVenta"] = GrAlmacen.Items[curRow].Cells[1].Text;
                    txtDescripcion.Text = Session["NoCondVenta"].ToString();
                }
            }
            // Nothing happens if the copied cell text is blank, so the page stays without
            // redirecting.
            if (txtDescripcion.Text.Trim()!="")
            {
                Response.Redirect("Fh_CatAlmacenEdit.aspx?id=" + txtDescripcion.Text);
            }
        }

        protected void imgBuscaOrden_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Filtering is on only when the trimmed box has text; a blank box reloads the full
            // list, but the pattern itself uses the untrimmed text.
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), ((txtDescripcion.Text.Trim().Length>0)? true : false));
        }
    }
}
