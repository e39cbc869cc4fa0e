/*
 * Shows the stock held for one product and lets the user release part of a held row. On every
 * request the grid is filled from Sp_WebApartadoConsulta, using the incident id and product key
 * from session and the lot and serial boxes. Clicking a grid row copies that row's values into
 * session and the quantity box. imgAparta_Click reads those session keys, so a row must be chosen
 * before the button is pressed. After a release it calls sp_WebApartaProducto with 'DESAPARTA',
 * reloads three sibling frames and re-queries the grid.
 */
namespace SylaLio
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	public class FH_Apartado : System.Web.UI.Page
	{
        protected System.Web.UI.WebControls.DataGrid Gr_Cabecera;
        protected System.Web.UI.WebControls.TextBox Ed_Cantidad;
        protected System.Web.UI.WebControls.ImageButton imgAparta;
        protected System.Web.UI.WebControls.ImageButton ImgbuscaProd;
        protected System.Web.UI.WebControls.Label label1;
        protected System.Web.UI.WebControls.Label LblLote;
        protected System.Web.UI.WebControls.TextBox Ed_Lote;
        protected System.Web.UI.WebControls.Label LblSerie;
        protected System.Web.UI.WebControls.TextBox Ed_Serie;

		#region Declaracion de variables Locales

        clsPersLorraVio oPers = new clsPersLorraVio();
        #endregion


        private void Page_Load(object sender, System.EventArgs e)
        {
            // The server must be set before any other call on oPers; a missing "sServidor" session
            // entry throws here.
            oPers.Servidor = Session["sServidor"].ToString(); 
           // Permissions are applied only on the first request, not on postbacks.
           if (!Page.IsPostBack) 
		   {
               oPers.PermisosxPersona(this, Session["sRol"].ToString(), Session["Entidad"].ToString(), Session["Id_persona"].ToString());
		   }
            // This check runs on every request, so the button stays hidden across postbacks while
            // the status is "PROCESADA".
            if (Session["EstatusSalida"].ToString().Trim()=="PROCESADA")
           {
               imgAparta.Visible = false;
           }

           // On a postback this runs before the click handlers, so the grid is bound with the
           // current lot and serial filters. imgAparta_Click binds it again after its change.
           if (Session["ClaveProducto"]!=null)
           CargaGCabecera("Sp_WebApartadoConsulta " + Session["Id_incidencia"].ToString() + ",'" + EscapaTexto(Session["ClaveProducto"].ToString()) +"','" + EscapaTexto(Ed_Lote.Text.Trim()) + "','" + EscapaTexto(Ed_Serie.Text.Trim()) + "'");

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
                        // CreateSpecificCulture turns a neutral name such as "es" into a specific
                        // culture like "es-ES", which number and date formatting need.
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lang);
                    }
                    catch
                    {

                        // An unsupported name leaves the thread culture as it was and stops the
                        // rest of Page_Load.
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }


        /// <summary>
        /// Runs before the page's controls are built, so the culture from session applies to the
        /// whole request. It repeats the culture logic in Page_Load.
        /// </summary>
        protected override void InitializeCulture()
        {
            String lang = Session["lang"].ToString();
            if (lang != null)
            {
                if (lang != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lang);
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
            this.Gr_Cabecera.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.Gr_Cabecera_ItemCommand);
            this.imgAparta.Click += new System.Web.UI.ImageClickEventHandler(this.imgAparta_Click);
            this.ImgbuscaProd.Click += new System.Web.UI.ImageClickEventHandler(this.ImgbuscaProd_Click);
            this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion


		/// <summary>
		/// Runs the given query text against the session's server and database and binds the rows.
		/// The grid is hidden when no rows come back.
		/// </summary>
		private void CargaGCabecera(string fsQry)
		{
			Gr_Cabecera.DataSource= clsPersLorraVio.BuscaInfoTabla(Session["sServidor"].ToString(), Session["sBase"].ToString(), fsQry).DefaultView;
			Gr_Cabecera.DataBind();
			Gr_Cabecera.Visible = Gr_Cabecera.Items.Count > 0;
		}

        /// <summary>
        /// Doubles single quotes so a value stays inside its quoted literal; O'Neil becomes
        /// O''Neil.
        /// </summary>
        private static string EscapaTexto(string fsTexto)
        {
            return fsTexto.Replace("'", "''");
        }

        private void ImgbuscaProd_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            
        }

        /// <summary>
        /// Uses cells 1, 2, 3 and 6 of the clicked row. Session.Add replaces an existing key, so
        /// only the last chosen row is kept for imgAparta_Click.
        /// </summary>
        private void Gr_Cabecera_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
        {
            Session.Add("AConsecutivo", e.Item.Cells[1].Text);
            Session.Add("ACantidadActual", e.Item.Cells[2].Text);
            Ed_Cantidad.Text = e.Item.Cells[2].Text;
            Session.Add("ALocalizacion", e.Item.Cells[3].Text);
            Session.Add("AlmacenSCab", e.Item.Cells[6].Text);
        }

        private void imgAparta_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {

            String lclQuery;

            try
            {
                // Both parses use the thread culture set from the "lang" session value. For
                // example, with a current quantity of 5, entering 3 leaves 2 and passes, while
                // entering 7 gives -2 and is refused.
                double lclCantidad = double.Parse(Ed_Cantidad.Text.Trim());
                if (double.Parse(Session["ACantidadActual"].ToString()) - lclCantidad < 0)
                {
                    oPers.ShowMessage("La cantidad no debe exceder el apartado actual", this);
                    // This early return skips the grid reload and the clearing of the quantity box
                    // at the end of the method.
                    return;
                }

                // The "R" format with the invariant culture writes 2.5 as "2.5" even under a
                // culture that uses a comma, so the argument list keeps its shape.
                lclQuery = "sp_WebApartaProducto  'DESAPARTA'," + Session["AlmacenSCab"].ToString() + "," + Session["Id_Producto"].ToString() + "," + Session["AConsecutivo"].ToString() + ",'" + EscapaTexto(Session["ALocalizacion"].ToString().Trim()) + "'," + lclCantidad.ToString("R", System.Globalization.CultureInfo.InvariantCulture) + ",'SALIDA'," + Session["Id_OrdenSalidaDetalle"].ToString();
                // The returned table is not used; the call is made for the procedure's effect.
                clsPersLorraVio.BuscaInfoTabla(Session["sServidor"].ToString(), Session["sBase"].ToString(), lclQuery);
                // Each script has its own key because a second registration under the same key is
                // ignored. The three scripts reload parent frames 1, 3 and 2.
                this.Page.RegisterStartupScript("FrameRefresh5", "<script languaje=javascript>window.parent.frames[1].location='FH_ordensalidadet.aspx';</script>");
                this.Page.RegisterStartupScript("FrameRefresh6", "<script languaje=javascript>window.parent.frames[3].location='FH_disponible.aspx';</script>");
                this.Page.RegisterStartupScript("FrameRefresh7", "<script languaje=javascript>window.parent.frames[2].location='FH_apartado.aspx';</script>");

                oPers.ShowMessage("Datos guardados", this);
            }
            catch
            {
                // Any failure lands here, including a bad number, a session key that was never set
                // (no row chosen) or a database error.
                oPers.ShowMessage("No es posible realizar el cambio", this);
            }

            // Runs after a success and after a caught failure.
            CargaGCabecera("Sp_WebApartadoConsulta " + Session["Id_incidencia"].ToString() + ",'" + EscapaTexto(Session["ClaveProducto"].ToString()) + "','" + EscapaTexto(Ed_Lote.Text.Trim()) + "','" + EscapaTexto(Ed_Serie.Text.Trim()) + "'");
            Ed_Cantidad.Text = "";
        }

        protected void Gr_Cabecera_SelectedIndexChanged(object sender, System.EventArgs e)
        {
        }

        protected void Gr_Cabecera_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
        {
            // Only the header row is relabelled. The loop stops one short, so the last column
            // keeps its header text.
            if (e.Item.ItemType == ListItemType.Header)
            {
                for (int i = 0; i < e.Item.Cells.Count - 1; i++)
                {
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), Gr_Cabecera.ID);
                }
            }
        }

   }
}
