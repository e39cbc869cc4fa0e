/*
 * Shows the lines of an order in a grid and lets the user pick a line to open its series page,
 * toggle its supply type, or open the line editor. Every request, postbacks included, rebinds the
 * grid from Sp_WebOrdencompraDetConsulta with session Id_Incidencia. When the search box is not
 * blank, its text is added as a product filter. Handlers pass the chosen line to other pages
 * through the session keys Producto and Id_Producto, and the new and edit buttons pass their mode
 * through Accion. Messages come from mensajes.xml, loaded into CBO_Mensajes for the session
 * language.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;



namespace SylaLio
{
	/// <summary>
	/// Descripción breve de WebForm1.
	/// </summary>
	public class FH_OrdenCompraDet : System.Web.UI.Page
	{
        protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
        private clsPersLorraVio oPers = new clsPersLorraVio();
        /// <summary>
        /// Message lookup tied to this page name and the session language in Page_Load. Aviso is
        /// then given the CBO_Mensajes list filled there.
        /// </summary>
        private clsMensajes oMensajes = new clsMensajes();
        private string lsIdPersona;
        private string lsProducto;
        private string lsStatusAsn;
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.DataGrid Gr_Detalle;
        protected System.Web.UI.WebControls.ImageButton imgRegresa;
        protected System.Web.UI.WebControls.TextBox Ed_BuscarProducto;
        protected System.Web.UI.WebControls.ImageButton imgBuscarProducto;
        protected System.Web.UI.WebControls.ImageButton imgMuestraTodoDetalle;
        protected System.Web.UI.WebControls.ImageButton imgSeries;
        protected System.Web.UI.WebControls.ImageButton img_TipoSurtido;
        protected System.Web.UI.WebControls.ImageButton imgNuevo;
        protected System.Web.UI.WebControls.ImageButton imgEdit;

        private void Page_Load(object sender, System.EventArgs e)
        {
            lsIdPersona = Session["Id_persona"].ToString();
            oMensajes.Idioma = Session["lang"].ToString();
            oMensajes.Pagina = "FH_OrdenCompraDet";
            // Fills CBO_Mensajes on every request, before any click handler calls oMensajes.Aviso.
            oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);
            
            if (!IsPostBack)
            {
                lbTitulo.Text = lbTitulo.Text + " "+Session["Oco_OrdenCompra"].ToString().Trim();
            }

             

            // The grid is bound here, before the click events run, so the handlers read rows from
            // freshly bound data. Single quotes in the search text are doubled: searching for
            // O'Ring sends 'O''Ring' as the second procedure argument.
            if( Ed_BuscarProducto.Text.Trim()==""){

                CargaGDetalle("Sp_WebOrdencompraDetConsulta "+Session["Id_Incidencia"].ToString().Trim());        

            }

            //Buscar por producto desde Ed_BuscarProducto
            else{
                        CargaGDetalle("Sp_WebOrdencompraDetConsulta "+Session["Id_Incidencia"].ToString().Trim()+",'"+Ed_BuscarProducto.Text.Replace("'", "''")+"'");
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
        /// <summary>
        /// Runs before Page_Load and the control events, so the session language is in force for
        /// the whole request; Page_Load repeats the same setting.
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
            this.imgRegresa.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresa_Click);
            this.imgSeries.Click += new System.Web.UI.ImageClickEventHandler(this.imgSeries_Click);
            this.img_TipoSurtido.Click += new System.Web.UI.ImageClickEventHandler(this.img_TipoSurtido_Click);
            this.imgNuevo.Click += new System.Web.UI.ImageClickEventHandler(this.imgNuevo_Click);
            this.imgEdit.Click += new System.Web.UI.ImageClickEventHandler(this.imgEdit_Click);
            this.Load += new System.EventHandler(this.Page_Load);

		}
        #endregion

        /// <summary>
        /// Binds the grid to the query result on the session server and database. this.DataBind
        /// binds the whole page, so every data-binding expression on it is evaluated again, not
        /// just the grid.
        /// </summary>
        private void CargaGDetalle(string fsQry)
        {

            Gr_Detalle.DataSource = clsPersLorraVio.BuscaInfoTabla(Session["sServidor"].ToString(), Session["sBase"].ToString(), fsQry).DefaultView;
            this.DataBind();
        }
        private void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Response.Redirect("FH_OrdencompraCab.aspx");
        }

        /// <summary>
        /// Lines can be added only when session StatusAsn trims to PENDIENTE; any other status
        /// ignores the click without a message. Accion tells the editor page to open in new mode.
        /// </summary>
        private void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            
               if(Session["StatusAsn"].ToString().Trim()=="PENDIENTE"){
                
                    Session.Add("Accion", "NUEVO");
                    Response.Redirect("FH_OrdencompraDetEdit.aspx");

                }

        }

        /// <summary>
        /// Same status rule as imgNuevo_Click, opening the editor with Accion set to EDIT.
        /// </summary>
        private void imgEdit_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
           
            if (Session["StatusAsn"].ToString().Trim() == "PENDIENTE")
            {

                Session.Add("Accion", "EDIT");
                Response.Redirect("FH_OrdencompraDetEdit.aspx");

            }
        }

        /// <summary>
        /// Column 0 must be a DataGridControls.CheckBoxColumn, and its SelectedIndexes lists the
        /// checked rows. With several rows checked, each one overwrites the session keys in turn,
        /// so the last entry wins. Cell 1 holds the product text and cell 10 its id.
        /// </summary>
        private void imgSeries_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {

            //Valida si seleccionó un producto
            DataGridColumn myC = Gr_Detalle.Columns[0];
            DataGridControls.CheckBoxColumn myCC = (DataGridControls.CheckBoxColumn)myC;

            if (myCC.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_OrdenCompra", CBO_Mensajes), this);
                return;
            }
            int lokey;
            foreach (int li in myCC.SelectedIndexes)
            {
                lokey = li;
                if (Gr_Detalle.Items[lokey].Cells[1].Text != null)
                {
                    lsProducto = Gr_Detalle.Items[lokey].Cells[1].Text;
                    Session.Add("Producto", lsProducto);
                    Session.Add("Id_Producto", Gr_Detalle.Items[lokey].Cells[10].Text);

                }
            }

            if(Session["Producto"]!=null)  Response.Redirect("FH_OrdencompraDetApartado.aspx");      
        }
        /// <summary>
        /// Flips Ocd_TipoSurtido for the line named by session Id_OrdenCompra and Id_Producto: '1'
        /// becomes '0', and '0' or any other value becomes '1'. Both ids are inserted without
        /// quotes, so they must be numeric. The grid is then reloaded without the search filter.
        /// </summary>
        private void img_TipoSurtido_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
                string lsqry;
                    //alterna el tipo de surtido de la línea
                    lsqry = "Update OrdenCompraDetalle Set Ocd_TipoSurtido =  (Select Case Ocd_TipoSurtido When '1' Then '0' Else '1' End From OrdenCompraDetalle "+ 
                        " Where Id_OrdenCompra = "+Session["Id_OrdenCompra"].ToString()+" And Producto = "+Session["Id_Producto"].ToString()+")"+ 
                        "  Where Id_OrdenCompra= "+Session["Id_OrdenCompra"].ToString()+" And Producto = "+Session["Id_Producto"].ToString()+"";

                principal.SSQL(Session["sServidor"].ToString(), Session["sBase"].ToString(), lsqry);

                CargaGDetalle("Sp_WebOrdencompraDetConsulta " + Session["Id_Incidencia"].ToString());
        }
        /// <summary>
        /// Records the clicked row as the current product for later handlers. Page_Load has already
        /// bound the grid with the old search text, so clearing the box only changes the query of
        /// the next request.
        /// </summary>
        protected void Gr_Detalle_ItemCommand1(object source, DataGridCommandEventArgs e)
        {
            lsProducto = e.Item.Cells[1].Text;
            Session.Add("Producto", lsProducto);
            Session.Add("Id_Producto", e.Item.Cells[10].Text);
            //clean 
            Ed_BuscarProducto.Text = "";
        }
        /// <summary>
        /// Replaces each header cell's text with the caption oPers.GetHeader returns for that
        /// column index, this page's type name and the grid ID; data rows are left as bound.
        /// </summary>
        protected void Gr_Detalle_ItemDataBound(object sender, DataGridItemEventArgs e)
        {         
            if (e.Item.ItemType == ListItemType.Header)
            {
                for (int i = 0; i < e.Item.Cells.Count; i++)
                {                   
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), Gr_Detalle.ID);
                             
                }
            }
        }


    }
}
