/*
 * Lists location records joined to their warehouse description in a paged grid, optionally
 * filtered by a warehouse text box, and leads to an edit page for new or selected records. On
 * every request Page_Load stores the server and database names in session and calls CargaGrid,
 * which queries over ODBC, binds the grid and restores the page index kept in session "PaginaCab".
 * The click handlers run after that load: the show-all button reloads unfiltered, and the edit
 * button reads the checked rows and redirects with the chosen id.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

namespace SylaLio
{
	public class fh_CatLocalizaciones : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.DataGrid Gr_Localizacion;
        protected System.Web.UI.WebControls.ImageButton imgNuevo;
        protected System.Web.UI.WebControls.ImageButton imgEdit;
        protected System.Web.UI.HtmlControls.HtmlInputText TXT_Almacen;
        protected System.Web.UI.WebControls.ImageButton imgBuscaOrden;
        protected System.Web.UI.WebControls.ImageButton imgMuestraTodo;

        private string strSQL = "";
        DataSet dsTemp = null;
        clsPersLorraVio oPers = new clsPersLorraVio();

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				Session.Add("PaginaCab","0");
				Session.Add("NoCondVenta","0");
            }

            // A non-empty filter forces the first page, so a filtered result never opens on a page
            // index left over from the unfiltered list.
            if (TXT_Almacen.Value.Trim() != "") {
                Session["PaginaCab"] = "0";
            }

            // Both values are rewritten on every request, and the show-all handler reads them back
            // from session.
            Session["sServidor"] = System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_94"];
            Session["sBase"] = "FH_Calranex";

            // The grid is loaded here on postbacks too, so button handlers that reload it do so a
            // second time.
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), (TXT_Almacen.Value.Trim().Length > 0));
     }

        void CargaGrid(string fsServidor, string fsBase, Boolean Filtrar)
        {
            string PagActual = "";
            OdbcConnection Con;
            OdbcDataAdapter dtCommand;
            string cad = "";

            strSQL = " select localizacion.almacen, almacen.descripcion as DescripcionA, localizacion, localizacion.descripcion as DescripcionL, piso, pasillo, localizacion.status from localizacion inner join almacen on localizacion.almacen = almacen.almacen";
            // The positional ODBC placeholder is filled by the single parameter added below.
            if (Filtrar)
                strSQL = strSQL + " where localizacion.almacen like ?";

            strSQL = strSQL + " order by almacen.almacen";


            cad = "Driver={SQL Server}; Server=" + fsServidor + "; Database=" + fsBase + "; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
            Con = new OdbcConnection(cad);
            dtCommand = new OdbcDataAdapter(strSQL, Con);
            if (Filtrar)
                dtCommand.SelectCommand.Parameters.AddWithValue("almacen", "%" + TXT_Almacen.Value + "%");
			// Open runs before the try, so only Fill is guarded and the finally block closes the
			// connection even when Fill throws.
			Con.Open();
            dsTemp = new DataSet();
            try
            {
                dtCommand.Fill(dsTemp, "tCondVenta");
            }
            finally
            {
                Con.Close();
            }
            Gr_Localizacion.DataSource = dsTemp;
            DataBind();

            // The session value may be the string "0" or the integer 0 set by the show-all
            // handler; ToString yields "0" in both cases.
            PagActual = Session["PaginaCab"].ToString(); 
            if (PagActual == "")
            {
                Session.Add("PaginaCab","0");
                PagActual = "0";
            }
            // A stored index larger than PageCount leaves the grid on the page from the first
            // bind; otherwise it is applied and rebound, so a stored "2" with five pages shows the
            // third page.
            if (Convert.ToInt32(PagActual) > Gr_Localizacion.PageCount)
            {
            }
            else
            {
                Gr_Localizacion.CurrentPageIndex = Convert.ToInt32(PagActual);
                DataBind();	
            }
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
            this.imgNuevo.Click += new System.Web.UI.ImageClickEventHandler(this.imgNuevo_ServerClick);
            this.imgEdit.Click += new System.Web.UI.ImageClickEventHandler(this.imgEdit_ServerClick);
            this.imgBuscaOrden.Click += new System.Web.UI.ImageClickEventHandler(this.imgBuscaOrden_Click);
            this.imgMuestraTodo.Click += new System.Web.UI.ImageClickEventHandler(this.imgMuestraTodo_ServerClick);

        }
		#endregion

        private void imgMuestraTodo_ServerClick(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            TXT_Almacen.Value = "";
            Session["PaginaCab"] = 0;
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
        }


		private void imgEdit_ServerClick(object sender, System.Web.UI.ImageClickEventArgs e)
		{
            DataGridColumn dgc = Gr_Localizacion.Columns[0];
            DataGridControls.CheckBoxColumn dgc1 = (DataGridControls.CheckBoxColumn)dgc;

            if (dgc1.SelectedIndexes.Length == 0) {
                oPers.ShowMessage("Debe seleccionar el tipo de Localización", this);
            }
            else {
                // Each checked row overwrites the session value, so when several are checked the
                // last index in SelectedIndexes wins.
                foreach (int i in dgc1.SelectedIndexes) {
                    if (Gr_Localizacion.Items[i].Cells[1].Text != null)
                        Session["NoCondVenta"] = Gr_Localizacion.Items[i].Cells[1].Text;
                }

                // int.Parse needs numeric cell text and throws otherwise; only ids above zero
                // redirect.
                if (Session["NoCondVenta"] != null && Session["NoCondVenta"].ToString().Trim().Length > 0 && int.Parse(Session["NoCondVenta"].ToString()) > 0)
                    Response.Redirect("fh_CatLocalizacionesEdit.aspx?id=" + Session["NoCondVenta"].ToString().Trim());
            }

		}

		private void imgNuevo_ServerClick(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Id 0 is never sent by the edit handler, which requires an id above zero.
			Response.Redirect("fh_CatLocalizacionesEdit.aspx?id=0");
		}

		private void imgBuscaOrden_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			
		}

        protected void Gr_Localizacion_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
            {
                for (int i = 0; i < e.Item.Cells.Count; i++)
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), Gr_Localizacion.ID);
            }
        }
	}
}
