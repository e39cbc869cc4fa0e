/*
 * Lists the delivery places of the client whose number is in Session["NoCliente"] in a DataGrid,
 * and lets the user search them by street, add or edit one, or go back. InitializeCulture sets the
 * thread culture from Session["lang"] before Page_Load runs, and Page_Load loads the full list on
 * the first request only. CargaGrid builds the ODBC query, fills a DataSet and binds it, with or
 * without the street filter taken from txtNoCliente. The search and show-all buttons reuse it. The
 * chosen place id reaches fh_cteLugarEntrega.aspx only through Session["idLugarEntrega"], because
 * every redirect URL here carries no query string.
 */
namespace SylaLio
{
	using System;
    using System.Data;
    using System.Data.Odbc;
	using System.Web;
	using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
	using System.Net.Mail;
    using System.Threading;
    using System.Globalization;
    
    /// <summary>
	///		Summary description for fh_catLugarEntregaCte.
	/// </summary>
	public class fh_catLugarEntregaCte : System.Web.UI.Page
	{
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.DataGrid GrLugaresEntrega;
        protected System.Web.UI.WebControls.ImageButton imgRegresar;
        protected System.Web.UI.WebControls.ImageButton imgNuevo;
        protected System.Web.UI.WebControls.ImageButton imgEdit;
        protected System.Web.UI.WebControls.TextBox txtNoCliente;
        protected System.Web.UI.WebControls.ImageButton imgBuscar;
        protected System.Web.UI.WebControls.ImageButton imgMuestraTodo;

        #region Declaracion de variables Locales
        
        String iCliente = "0";
		
		String strSQL = "";
        DataSet dsTemp = null;
        clsPersLorraVio oPers = new clsPersLorraVio();
        #endregion




        protected void Page_Load(object sender, System.EventArgs e)
		{
            // This runs on every request and before any click or command handler, so the grid
            // command and edit handlers later in the same request overwrite this value.
            Session.Add("idLugarEntrega", txtNoCliente.Text);

            iCliente = Convert.ToString(Session["NoCliente"]);
			
			// Only the first request loads the grid here; on postbacks the search and show-all
			// buttons call CargaGrid themselves.
			if (!IsPostBack) CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(),false);
            string lang = Session["lang"].ToString();
            if (lang != null)
            {
                if (Session["lang"] == null)
                {
                    Session.Add("lang", lang);
                }
                if (lang != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
                        // A specific culture is used for CurrentCulture because number and date
                        // formatting needs one, while the UI culture may stay neutral.
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(lang);
                    }
                    catch
                    {

                        // If the culture name is not recognised, the message is shown and the rest
                        // of Page_Load is skipped; the grid has already been loaded by then.
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
		}

        /// <summary>
        /// Reads the client number from session, joins entregalugar with cliente to get
        /// RazonSocial, and sorts by EntregaLugar; when Filtrado is true it also matches the street
        /// against the text box.
        /// </summary>
        private void CargaGrid(string fsServidor, string fsBase, bool Filtrado)
        {
            OdbcConnection conn;
            OdbcDataAdapter cmd;
            string strConn = "";
            String lclNumeroCliente = "";
			
            lclNumeroCliente = Convert.ToString(Session["Nocliente"]);
			
            strSQL = "select el.*,c.RazonSocial from entregalugar  el";
            strSQL += " inner join cliente c on c.cliente=el.cliente";
            // ODBC placeholders are positional, so the parameters added below must follow the
            // order of the question marks: the client number first, then the street.
            strSQL = strSQL + " where numerocliente=?";
            if (Filtrado == true)
                strSQL = strSQL + " and el.calle like ?";

            strSQL += " order by EntregaLugar";
			
            strConn = "Driver={SQL Server}; Server=" + fsServidor + "; Database=" + fsBase + "; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
            conn = new OdbcConnection(strConn);

            cmd = new OdbcDataAdapter(strSQL, conn);
            cmd.SelectCommand.Parameters.AddWithValue("@numerocliente", lclNumeroCliente);
            if (Filtrado == true)
                cmd.SelectCommand.Parameters.AddWithValue("@calle", "%" + txtNoCliente.Text.Trim() + "%");
            conn.Open();
            try
            {
                dsTemp = new DataSet();
                // "tclientes" is the only table filled, so the Tables[0] lookups below refer to
                // it.
                cmd.Fill(dsTemp, "tclientes");
            }
            finally
            {
                conn.Close();
            }

            GrLugaresEntrega.DataSource = dsTemp;
            // Binding the whole page also evaluates any other data-binding expressions in the
            // markup, not just the grid.
            this.DataBind();
            if (dsTemp.Tables[0].Rows.Count > 0)
            {
                // The label's original text is stored once so that later reloads rebuild the title
                // from it instead of appending the client name again.
                if (ViewState["TituloBase"] == null)
                    ViewState["TituloBase"] = lbTitulo.Text;
                // For a base title "Lugares" and a first row whose RazonSocial is "Norte ", the
                // label becomes "Lugares  Norte". When no rows come back, the label keeps whatever
                // it showed before.
                lbTitulo.Text = ViewState["TituloBase"].ToString() + "  " + dsTemp.Tables[0].Rows[0]["RazonSocial"].ToString().Trim();
            }
        }

        /// <summary>
        /// Runs earlier in the page lifecycle than Page_Load, so the culture is already in place
        /// when controls and resources are loaded.
        /// </summary>
        protected override void InitializeCulture()
        {
            string lang = Session["lang"].ToString();
            if (lang != null)
            {
                if (lang != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(lang);
                    }
                    catch
                    {

                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }


		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
            this.GrLugaresEntrega.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.GrLugaresEntrega_ItemCommand);
            this.imgRegresar.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresar_Click);
            this.imgNuevo.Click += new System.Web.UI.ImageClickEventHandler(this.imgNuevo_Click);
            this.imgEdit.Click += new System.Web.UI.ImageClickEventHandler(this.imgEdit_Click);
            this.imgBuscar.Click += new System.Web.UI.ImageClickEventHandler(this.imgBuscar_Click);
            this.imgMuestraTodo.Click += new System.Web.UI.ImageClickEventHandler(this.imgMuestraTodo_Click);
		}
		#endregion

		private void GrLugaresEntrega_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// An item that has only one cell has no id column at index 1, so it is ignored.
			if(e.Item.Cells.Count ==1)
				return;
			// The id in the second cell is copied both to the text box and to session, which makes
			// that row the current place.
			txtNoCliente.Text = e.Item.Cells[1].Text;
			Session["idLugarEntrega"]=  txtNoCliente.Text;
		}
		private void imgEdit_ServerClick(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			DataGridColumn nomColumn; 
			nomColumn = GrLugaresEntrega.Columns[0];
			DataGridControls.CheckBoxColumn cColumn = (DataGridControls.CheckBoxColumn) nomColumn;
			if (cColumn.SelectedIndexes.Length == 0) 
			{
				oPers.ShowMessage("Debe seleccionar el tipo de envio", this);
			}
			else
			{
				int i;

				foreach (int selIndex in cColumn.SelectedIndexes) 
				{
					i = selIndex;
			
					if (GrLugaresEntrega.Items[i].Cells[1].Text != null) 
					{
						Session["NoCondVenta"] = GrLugaresEntrega.Items[i].Cells[1].Text;
					}
				}
				if (Session["NoCliente"] == null)
				{
					return;
				}
				Response.Redirect("fh_cteLugarEntrega.aspx" + Session["NoCondVenta"].ToString().Trim() );
			}
		}
		private void imgNuevo_ServerClick(object sender, System.Web.UI.ImageClickEventArgs e)
		{
            Session["idLugarEntrega"] = 0;
            Response.Redirect("fh_cteLugarEntrega.aspx" );
		}

		private void imgMuestraTodo_ServerClick(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
		}

        private void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Server.Transfer runs the client catalog on the server in this same request, so the
            // browser address does not change.
            Server.Transfer("fhcatclientes.aspx");
        }

        private void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Resetting the id to 0 clears any earlier selection before the shared detail page
            // opens.
            Session["idLugarEntrega"] = 0;
            Response.Redirect("fh_cteLugarEntrega.aspx");
        }

        private void imgEdit_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            DataGridColumn nomColumn;
            nomColumn = GrLugaresEntrega.Columns[0];
            // The first grid column is expected to be the checkbox column; SelectedIndexes holds
            // the indexes of the rows that are ticked.
            DataGridControls.CheckBoxColumn cColumn = (DataGridControls.CheckBoxColumn)nomColumn;
            if (cColumn.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar el tipo de envio", this);
            }
            else
            {
                int i;

                foreach (int selIndex in cColumn.SelectedIndexes)
                {
                    // The loop overwrites the session id for each ticked row, so when several rows
                    // are checked the last index in SelectedIndexes wins.
                    i = selIndex;

                    if (GrLugaresEntrega.Items[i].Cells[1].Text != null)
                    {
                        Session["idLugarEntrega"] = GrLugaresEntrega.Items[i].Cells[1].Text;
                    }
                }
                // These checks only decide whether to return before the redirect; int.Parse
                // expects the stored id to be numeric whenever it is not blank.
                if (Session["idLugarEntrega"] != null)
                {
                    if (Session["idLugarEntrega"].ToString().Trim().Length > 0)
                    {
                        if (int.Parse(Session["idLugarEntrega"].ToString()) > 0)
                        {
                            if (Session["idLugarEntrega"] == null)
                            {
                                return;
                            }
                            if (Session["idLugarEntrega"] == (object)"")
                            {
                                return;
                            }
                        }
                    }
                }
                // The id travels to the detail page only through Session["idLugarEntrega"].
                Response.Redirect("fh_cteLugarEntrega.aspx" );
            }

        }

        private void imgBuscar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), true);
        }

        private void imgMuestraTodo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
        }

        protected void GrLugaresEntrega_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
            {
                for (int i = 0; i < e.Item.Cells.Count; i++)
                {
                    // Each header cell takes its caption from oPers.GetHeader, looked up by column
                    // index, page name and grid id, instead of the captions set in the markup.
                    e.Item.Cells[i].Text = oPers.GetHeader(i, "fh_catLugarEntregaCte.aspx", GrLugaresEntrega.ID);
                }
            }
        }
	}
}
