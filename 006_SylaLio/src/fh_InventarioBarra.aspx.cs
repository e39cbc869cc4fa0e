/*
 * Acts as the filter bar for a framed inventory view. It fills the warehouse list from the allowed
 * warehouses in Session and keeps the current filters (warehouse, stock option, series, lot,
 * search text) in Session. After each change it registers startup scripts that reload parent
 * frames 0 and 1, so those pages read the new Session values. Every load also applies the culture
 * named in Session["lang"].
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Globalization;
using System.Threading;

namespace SylaLio
{
	public class fh_InventarioBarra : System.Web.UI.Page
	{
		protected HtmlForm form1;
		protected ImageButton imgRegresar;
		protected Label lbAlmacen;
		protected DropDownList CBO_Filtro_Almacen;
		protected DropDownList CBO_Existencia;
		protected Label lbMostrar;
		protected TextBox TXT_FiltraItem;
		protected ImageButton imgBuscaOrden;
		protected Label lbSerie;
		protected TextBox TXT_Serie;
		protected Label lbLote;
		protected TextBox TXT_Lote;
		protected ImageButton ImageButton1;

		string strSQL = "";
		
		clsPersLorraVio oPers = new clsPersLorraVio();
		clsMensajes oMensajes = new clsMensajes();
        string Almacenes;

        protected void Page_Load(object sender, EventArgs e)
        {
            string pstrServidor;
            pstrServidor = Session["sServidor"].ToString();
            Almacenes = "";
            // Trims the string and drops its first and last character. For example, "(1,2)"
            // becomes "1,2" after Substring(1) and then Substring(0, 5-2). A one-character value
            // makes the second Substring throw.
            if (Session["glalmacen"].ToString().Trim().Length > 0)
                Almacenes = Session["glalmacen"].ToString().Trim().Substring(1).Substring(0,Session["glalmacen"].ToString().Trim().Length-2) ;
            if (!IsPostBack)
            {
                llenaCombos();
            }
            // This runs on every load, including postbacks, before the event handlers fire.
            Session["Existencia"] = CBO_Existencia.SelectedValue;

            // Frame 0 is reloaded on every request.
            this.Page.RegisterStartupScript("FrameRefresh0", "<script languaje=javascript>window.parent.frames[0].location='fh_inventarioPrincipal.aspx';</script>");

            string _culture = ((String)Session["lang"]).ToString();
            if (_culture != null)
            {

                if (Session["lang"] == null)
                    Session.Add("lang", _culture);
                if (_culture != "")
                {

                    // An unknown culture name throws; the message is shown and the rest of the
                    // load is skipped. CreateSpecificCulture turns a neutral name such as "es"
                    // into "es-ES" for formatting.
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture
                     = new System.Globalization.CultureInfo(_culture);
                        System.Threading.Thread.CurrentThread.CurrentCulture
                            = System.Globalization.CultureInfo.CreateSpecificCulture(_culture);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

		private void llenaCombos()
		{
            //Llena Almacenes
            //CBO_Filtro_Almacen

            if (Almacenes.Trim().Length > 0)
            {
                // The trimmed warehouse list is placed directly inside the IN clause. An empty
                // list loads all warehouses.
                strSQL = "select Almacen, descripcion from Almacen with (nolock) where almacen in (" + Almacenes + ")";
            }
            else
            {
                strSQL = "select Almacen, descripcion from Almacen  with (nolock) ";
            }

			CBO_Filtro_Almacen.DataTextField = "Descripcion";
			CBO_Filtro_Almacen.DataValueField = "Almacen";
            CBO_Filtro_Almacen.DataSource = clsPersLorraVio.BuscaInfoTabla(Session["sServidor"].ToString().Trim(), Session["sBase"].ToString().Trim(), strSQL).DefaultView;
			// DataBind binds the whole page. Item 0 then becomes the default warehouse, and an
			// empty result makes Items[0] throw.
			this.DataBind();
			Session["Almacen"] = CBO_Filtro_Almacen.Items[0].Value;
			Session["NombreAlmacen"] = CBO_Filtro_Almacen.Items[0].Text;
		}

		protected void CBO_Filtro_Almacen_SelectedIndexChanged(object sender, EventArgs e)
		{
			Session["Almacen"] = CBO_Filtro_Almacen.SelectedValue;
			Session["NombreAlmacen"] = CBO_Filtro_Almacen.SelectedItem.Text;
			// Series and lot are saved as well, so the reloaded frames see the current text.
			Session["Serie"] = TXT_Serie.Text;
			Session["Lote"] = TXT_Lote.Text;

			// ASP.NET session keys ignore case, so "almacen" reads the value just stored under
			// "Almacen".
			this.Page.RegisterStartupScript("FrameRefresh1", "<script languaje=javascript>window.parent.frames[0].location='fh_inventarioPrincipal.aspx?almacen=" + Session["almacen"] + "';</script>");
			this.Page.RegisterStartupScript("FrameRefresh5", "<script languaje=javascript>window.parent.frames[1].location='fh_InventarioLote.aspx';</script>");
		}

		protected void CBO_Existencia_SelectedIndexChanged(object sender, EventArgs e)
		{
			Session["Existencia"] = CBO_Existencia.SelectedValue;

			if (Session["Existencia"] == null)
			{
				Session["Existencia"] = "0";
			}

			Session["Serie"] = TXT_Serie.Text;
			Session["Lote"] = TXT_Lote.Text;

			this.Page.RegisterStartupScript("FrameRefresh2", "<script languaje=javascript>window.parent.frames[0].location='fh_inventarioPrincipal.aspx';</script>");
			this.Page.RegisterStartupScript("FrameRefresh5", "<script languaje=javascript>window.parent.frames[1].location='fh_InventarioLote.aspx';</script>");
		}

		protected void imgBuscaOrden_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			Session["Serie"] = TXT_Serie.Text;
			Session["Lote"] = TXT_Lote.Text;
			// Only this handler stores the search text.
			Session["FiltroPrincipal"] = TXT_FiltraItem.Text;

			this.Page.RegisterStartupScript("FrameRefresh3", "<script languaje=javascript>window.parent.frames[0].location='fh_inventarioPrincipal.aspx';</script>");
			this.Page.RegisterStartupScript("FrameRefresh5", "<script languaje=javascript>window.parent.frames[1].location='fh_InventarioLote.aspx';</script>");
		}

		protected void ImageButton1_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			Session["Serie"] = TXT_Serie.Text;
			Session["Lote"] = TXT_Lote.Text;
			// Frame 1 reloads with the product key only when Session holds ClaveProducto;
			// otherwise only series and lot are saved.
			if (Session["ClaveProducto"] != null)
			{
				this.Page.RegisterStartupScript("FrameRefresh4", "<script languaje=javascript>window.parent.frames[1].location='fh_InventarioLote.aspx?id=" + Session["ClaveProducto"].ToString() + "';</script>");
			}

		}
	}
}
