/*
 * Shows the detail rows of an entry order for the incident id held in session, optionally filtered
 * by the search box. Every request, postbacks included, reads the server and database names from
 * session, rebuilds the stored-procedure call with single quotes doubled, and rebinds Gr_Producto.
 * Header cells get localized text from oPers.GetHeader during data binding. The culture is taken
 * from Session["lang"] both in InitializeCulture and again in Page_Load.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using PelvaVia;

namespace SylaLio
{
	public class FH_OrdenEntradaDetCab : System.Web.UI.Page
	{
		clsPersOrdenDistribucion oPers = new clsPersOrdenDistribucion();
		clsMensajes oMensajes = new clsMensajes();
		protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
		string lsServidor, lsBase;
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.DataGrid Gr_Producto;
		protected System.Web.UI.WebControls.ImageButton imgBuscarProducto;
		protected System.Web.UI.WebControls.TextBox Ed_BuscarProducto;
		protected System.Web.UI.WebControls.ImageButton imgRegresar;
	
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
	
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// These session values are read on every request; ToString throws if a key is missing.
			lsServidor = Session["sServidor"].ToString();
			lsBase = Session["sBase"].ToString();

			if (!IsPostBack)
			{
				// Message texts for this page and language are loaded into CBO_Mensajes only on
				// the first request.
				oMensajes.Idioma = Session["lang"].ToString();
				oMensajes.Pagina="FH_OrdenEntradaDetCab";
				oMensajes.Descripciones(Server.MapPath("mensajes.xml") , CBO_Mensajes );
				// Appending only on the first request stops the id from being added again on each
				// postback, since the label text carries over between requests.
				lbTitulo.Text = lbTitulo.Text + " " + Session["Id_Incidencia"].ToString();
			}

 			// The query is rebuilt on every request so that the current search text is applied.
 			if (Session["Id_Incidencia"].ToString()!= null && Session["Id_Incidencia"].ToString()!="")
 			{
				// With id "A'1" and an empty search box, the call is Sp_WebOrdenEntradaDetConsulta
				// 'A''1','',''.
				CargaGDetalleAgrupado(lsServidor, lsBase, "Sp_WebOrdenEntradaDetConsulta '" + Session["Id_Incidencia"].ToString().Trim().Replace("'", "''") + "','" + Ed_BuscarProducto.Text.Replace("'", "''") + "','" + "'" );						 			
			}

			// The return button is hidden on every load.
			imgRegresar.Visible = false;

			String csname1;
			csname1 = Session["lang"] .ToString();
			if ( csname1 != null )
			{
				if (Session["lang"] == null) Session.Add("lang", csname1);
				if (csname1!="")
				{
					try
					{
						// CreateSpecificCulture turns a neutral name such as "es" into a specific
						// culture, which CurrentCulture needs for formatting dates and numbers.
						System.Threading.Thread.CurrentThread.CurrentUICulture  = new System.Globalization.CultureInfo(csname1);
						System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(csname1);
					}
					catch
					{
						// For an unknown culture name, a message is shown and the rest of the
						// handler is skipped.
						oPers.ShowMessage("Idioma no soportado",this);
						return;
					}

				}
			}
		}

		/// <summary>
		/// InitializeCulture runs before the controls are built, so the culture applies to the
		/// whole request.
		/// </summary>
		protected override void InitializeCulture()
		{
		
			String csname1;
			csname1 = Session["lang"] .ToString();
			if ( csname1 != null )
				if (csname1!="")
				{
					try
					{
						System.Threading.Thread.CurrentThread.CurrentUICulture  = new System.Globalization.CultureInfo(csname1);
						System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(csname1);
					}
					catch
					{
						oPers.ShowMessage("Idioma no soportado",this);
						return;
					}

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
			this.Gr_Producto.ItemCreated += new System.Web.UI.WebControls.DataGridItemEventHandler(this.Gr_Producto_ItemCreated);
			this.imgRegresar.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresar_Click);
			this.Load += new System.EventHandler(this.Page_Load);
			}

		#endregion
		
		private void CargaGDetalleAgrupado(string fsServidor, string fsBase, string fsQry)
		{
			// Page-level DataBind binds every control, which raises the grid's item binding
			// events, including the header relabeling.
			Gr_Producto.DataSource=clsPersLorraVio.BuscaInfoTabla(lsServidor,lsBase,fsQry).DefaultView;
			DataBind();
	
		}

		private void Gr_Producto_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// Stores the text of the third cell (index 2) of the chosen row under a session key.
			Session.Add("EntradaDetalleClaveProducto", e.Item.Cells[2].Text  );
			
		}
		
		private void Gr_Producto_ItemCreated(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
		}

		// Retornamos el encabezado por idioma
		protected void Gr_Producto_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			if ( e.Item.ItemType == ListItemType.Header )
			{
				// The loop stops before the last cell, so with 5 header cells, columns 0 to 3 are
				// relabeled and column 4 keeps its markup text.
				for(int Col=0;Col< e.Item.Cells.Count - 1; Col ++)
				{
					e.Item.Cells[Col].Text=oPers.GetHeader(Col, this.ToString(), Gr_Producto.ID);
				}
			} 

		}
	
		private void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Server.Transfer runs the header page within the same request and keeps the current
			// URL.
			Server.Transfer ("FH_OrdenEntradaCab.aspx");
		}
	}
}
