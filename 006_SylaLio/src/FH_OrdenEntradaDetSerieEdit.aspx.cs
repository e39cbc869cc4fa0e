/*
 * Edits the job of one serial of a product within an entry order, with the order, product, serial,
 * server and database taken from session. The save button is hidden while the status is PENDIENTE.
 * Saving builds a stored-procedure call with single quotes doubled and reports success only when
 * principal.SSQL returns 0.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using PelvaVia;


namespace SylaLio
{
	public class FH_OrdenEntradaDetSerieEdit : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.ImageButton imgRegresa;
		protected System.Web.UI.WebControls.ImageButton imgGuarda;
		protected System.Web.UI.WebControls.Label lbMensaje;
		string lsServidor, lsBase, lsIdPersona, lsOrden, lsProducto, lsAccion,lsSerie;
		protected System.Web.UI.WebControls.TextBox Ed_Job;
	
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// All of these session keys are read on every request; a missing key makes ToString
			// throw.
			lsOrden = Session["Id_OrdenEntrada"].ToString().Trim();
			lsServidor = Session["sServidor"].ToString();
			lsBase = Session["sBase"].ToString();
			lsIdPersona = Session["Id_persona"].ToString();
			lsSerie = Session["Serie"].ToString();
			lsProducto = Session["Producto"].ToString();

			// This check runs on postbacks too, so the button stays hidden for a pending status.
			if (Session["StatusAsn"].ToString().Trim() == "PENDIENTE")
			{
   				imgGuarda.Visible = false;
			}

			if (!IsPostBack)
			{
				// The title is set once and kept across postbacks by the label.
				lbTitulo.Text = "Detalle de la Orden de Entrada " + lsOrden +  " del producto " + lsProducto;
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
			this.imgRegresa.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresa_Click);
			this.imgGuarda.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuarda_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			
			// A job that is empty or only spaces stops the save before any database call.
			if (Ed_Job.Text.Trim() == "")
			{
				lbMensaje.Text = "Es necesario establecer el job" ;
				return;			
			}
			string lsSQL;
			int liInsert;
			
			// Order "OE1", product "P1", serial "S'9" and job " ab " give
			// Sp_WebOrdenEntradaDetSerieEdit 'OE1','P1','S''9','AB'.
			lsSQL="Sp_WebOrdenEntradaDetSerieEdit '" + lsOrden.Replace("'", "''")  + "','" + lsProducto.Replace("'", "''") + "','" +  lsSerie.Replace("'", "''");
			lsSQL=lsSQL+ "','" +  Ed_Job.Text.ToUpper().Trim().Replace("'", "''") + "'";
			liInsert=principal.SSQL(lsServidor,lsBase, lsSQL) ;
			// Only a return value of 0 counts as saved; any other value shows the failure message.
			if (liInsert==0)
				{
					lbMensaje.Text = "Datos Guardados" ;
				}
			else
				{
					lbMensaje.Text = "No es posible guardar datos" ;
				}
				
		}

		private void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// When the status is INGRESADO the click does nothing; for any other status it goes
			// back to the serial list.
			if (Session["StatusAsn"].ToString().Trim() == "INGRESADO")
			{
			}
			else Response.Redirect ("FH_OrdenEntradaDetSerie.aspx");
		}

	
	}
}
