/*
 * Shows the detail lines of an inbound order in a grid, filtered by product key, and records which
 * line the user picked so the page in the parent's first frame can work on it. Server, database,
 * person, order status, incident id and language all come from session state. The grid is filled
 * by building a stored-procedure call string and passing it to clsPersLorraVio.BuscaInfoTabla. The
 * edit button and grid commands write "Producto", "Consecutivo" and "Accion" into session. The new
 * button writes "Accion" and "Consecutivo". Culture is set from Session["lang"] both in
 * InitializeCulture and again in Page_Load.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Globalization;
using System.Resources;





namespace SylaLio
{
	public class FH_OrdenEntradaDet : System.Web.UI.Page
	{
		private string lsServidor;
		private string lsBase;
		private string lsIdPersona;
		private string lsOrden;
		private string lsProducto;
		private string lsStatusAsn;
		private string lsSubtitulo;
		protected System.Web.UI.WebControls.Label lbTitulo;
		private clsPersOrdenDistribucion oPers = new  clsPersOrdenDistribucion();
		protected System.Web.UI.WebControls.DataGrid Gr_Detalle;
		protected System.Web.UI.WebControls.ImageButton imgNuevo;
		protected System.Web.UI.WebControls.ImageButton imgEdit;
		protected System.Web.UI.WebControls.TextBox Ed_BuscarProducto;
		protected System.Web.UI.WebControls.ImageButton imgBuscarProducto;
		protected System.Web.UI.WebControls.ImageButton imgSeries;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
	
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
			this.Gr_Detalle.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.Gr_Detalle_ItemCommand);
			this.imgNuevo.Click += new System.Web.UI.ImageClickEventHandler(this.imgNuevo_Click);
			this.imgEdit.Click += new System.Web.UI.ImageClickEventHandler(this.imgEdit_Click);
			this.imgBuscarProducto.Click += new System.Web.UI.ImageClickEventHandler(this.imgBuscarProducto_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Each of these session keys must exist, because calling ToString on a missing entry
			// throws NullReferenceException.
			lsServidor = Session["sServidor"].ToString();
			lsBase = Session["sBase"].ToString();
			lsIdPersona = Session["Id_persona"].ToString();
			lsStatusAsn = Session["StatusAsn"].ToString();

			// This runs on every request, including postbacks, so the parent's first frame reloads
			// the edit page each time this page posts back.
			this.Page.RegisterStartupScript("FrameRefresh5", "<script languaje=javascript>window.parent.frames[0].location='FH_ordenEntradadetedit.aspx';</script>");
			if(!IsPostBack)
			{
				// The query string only seeds the search box on the first request; after that the
				// textbox keeps what the user typed.
				Ed_BuscarProducto.Text = Request.QueryString["EntradaClaveProducto"];
				if(Session["StatusAsn"].ToString().Trim() == "INGRESADO")
				{
					imgEdit.Visible  = false;
					imgNuevo.Visible  = false;
				}
				lbTitulo.Text = lbTitulo.Text + " " + HttpUtility.HtmlEncode(Ed_BuscarProducto.Text);
			}	
			if(Session["Id_Incidencia"] != null && Session["Id_Incidencia"].ToString().Trim() != "")
			{
				// This builds a call such as Sp_WebOrdenEntradaDetConsulta 12,'O''Neil','Detalle',
				// doubling single quotes inside the search text. The grid reloads on every
				// request, but only when an incident id is set.
				CargaGDetalle(lsServidor,lsBase,"Sp_WebOrdenEntradaDetConsulta " + Session["Id_Incidencia"].ToString().Trim() + ",'" + Ed_BuscarProducto.Text.Replace("'","''") + "','Detalle'");
			}

			// These lines hide both buttons on every request, whatever the status checked above.
			imgEdit.Visible  = false;
			imgNuevo.Visible  = false;	

						
			string c = Session["lang"].ToString();
			if(c!=null)
			{
				if(Session["lang"] == null) 
					Session.Add("lang",c);
				if(c!="")
				{
					try 
					{
						// An unknown culture name throws, so the catch shows a message and ends
						// Page_Load early.
						System.Threading.Thread.CurrentThread.CurrentUICulture =  new CultureInfo(c);
						System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(c);
					}
					catch 
					{
						oPers.ShowMessage("Idioma no soportado",this);
						return;
					}
				}
			}

		}    // PAGE_ LOAD


		/// <summary>
		/// ASP.NET calls this before controls are created, so the culture is already in place when
		/// the page is built.
		/// </summary>
		protected override void InitializeCulture() 
		{
			string c=Session["lang"].ToString();
			if(c!=null)
			{	
				if(c!="")
				{
					try 
					{
						System.Threading.Thread.CurrentThread.CurrentUICulture =  new CultureInfo(c);
						System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(c);
					}
					catch 
					{
						oPers.ShowMessage("Idioma no soportado",this);
						return;
					}
				}
			}
		}	



		private void CargaGDetalle(string fsServidor,string fsBase, string fsQry)
		{					
			// The lookup uses the fields lsServidor and lsBase, not the fsServidor and fsBase
			// parameters.
			this.Gr_Detalle.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor,lsBase,fsQry).DefaultView;
			// DataBind on the page binds every control, the grid among them.
			this.DataBind();
		}
		private void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Only an order that is still pending, in Spanish or English, can get a new line. The
			// consecutive "0" is stored along with the NUEVO action.
			if(Session["StatusAsn"].ToString().Trim()== "PENDIENTE" || Session["StatusAsn"].ToString().Trim()=="PENDING")
			{	
				Session.Add("Accion","NUEVO");
				Session.Add("Consecutivo","0");
				this.Page.RegisterStartupScript("FrameRefresh5", "<script languaje=javascript>window.parent.frames[0].location='FH_ordenEntradadetedit.aspx';</script>");
			}
		}

		private void imgBuscarProducto_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			CargaGDetalle(lsServidor,lsBase,"Sp_WebOrdenEntradaDetConsulta " + Session["Id_Incidencia"].ToString().Trim() + ",'" + Ed_BuscarProducto.Text.Replace("'","''") + "','Detalle'");

		}

		private void imgEdit_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			DataGridColumn dgCol = Gr_Detalle.Columns[0];
			// Column 0 must be a CheckBoxColumn, or this cast throws InvalidCastException.
			DataGridControls.CheckBoxColumn chkBx  = (DataGridControls.CheckBoxColumn)dgCol;

			if (chkBx.SelectedIndexes.Length ==0)
			{
				oPers.ShowMessage("Debe seleccionar almenos un producto",this);
				return;				
			}

			if (chkBx.SelectedIndexes.Length > 1 )
			{
				oPers.ShowMessage("Seleccione solo un producto",this);
				return;				
			}

			
			// The checks above leave exactly one index, so this loop runs once. Cell 1 holds the
			// product and cell 2 holds the consecutive.
			foreach (int i in chkBx.SelectedIndexes)
			{
				Session.Add("Producto", Gr_Detalle.Items[i].Cells[1].Text.Trim());
				Session.Add("Consecutivo", Gr_Detalle.Items[i].Cells[2].Text.Trim());

			}
			
			// Product and consecutive are stored even when the order is no longer pending; only
			// the EDIT action depends on status.
			if(Session["StatusAsn"].ToString().Trim()=="PENDIENTE" || Session["StatusAsn"].ToString().Trim()=="PENDING")
			{
				Session.Add("Accion","EDIT");
			}
			else
				oPers.ShowMessage("Orden ya procesada",this);				
		}


		private void Gr_Detalle_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// Unlike imgEdit_Click, this stores the cell text untrimmed. It also clears the
			// product filter box.
			Session.Add("Producto", e.Item.Cells[1].Text);
			Session.Add("Consecutivo", e.Item.Cells[2].Text);
			Ed_BuscarProducto.Text="";
			if(Session["StatusAsn"].ToString().Trim()=="PENDIENTE" || Session["StatusAsn"].ToString().Trim()=="PENDING")
			{
				Session.Add("Accion","EDIT");
			}
		}



		protected void Gr_Detalle_ItemDataBound(object sender, DataGridItemEventArgs e)
		{
			if (e.Item.ItemType == ListItemType.Header) 
			{
				// Each header cell's text is replaced by oPers.GetHeader, keyed by the column
				// index, the page's type name and the grid id.
				for(int i=0;i<e.Item.Cells.Count;i++)
				{e.Item.Cells[i].Text = oPers.GetHeader(i,this.ToString(),Gr_Detalle.ID);}
			}

		}
		
	}
}
