using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SylaLio
{
	/// <summary>
	/// Descripción breve de FH_RsltDetIncidencia.
	/// </summary>
	/// 
	// Fecha:			04/Julio/2007
	/***************************************************/
	public class FH_RsltDetIncidencia : System.Web.UI.Page
	{
		/***************************************************/
		//Archivo Codigo:	FH_RsltDetIncidencia.aspx
		//Descripcion:		Coordenadas donde se Localizó el Ticket
		//Fecha:			04/Julio/2007
		/***************************************************/
		protected System.Web.UI.HtmlControls.HtmlForm form1;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Session["Noincidencia"] must be set by the calling page. A missing key throws
			// NullReferenceException here, before any markup is built.
			this.Page.Title = "Localización Ticket " +  Session["Noincidencia"].ToString().Trim();
			
			// Session["Ide_Latitud"] is used as a complete URL, both for the link and for the
			// iframe source, so it must hold an address and not a bare coordinate.
			string html = "<div align='center'>" +
						  "<img src='images/localizacion.png' width='32px' height='32px' unselectable='off'/>&nbsp;&nbsp;" +
						  "<b><a href='" + Session["Ide_Latitud"].ToString().Trim() + "' target='_blank' style='color:#FFFFFF;text-align:left'>Ver mapa más grande</a></b></div></br>" + 
						  "<div align='center'> ";
			html += "<iframe id='Iframe1' width='100%' height='700px' frameborder='0' scrolling='no' marginheight='0' marginwidth='0' src=" + Session["Ide_Latitud"].ToString().Trim() + "></iframe>"; 
			html += "</div>";
			// A block already registered under the key "OnLoad" on this page keeps the first
			// content, and this one is dropped.
			this.Page.RegisterClientScriptBlock("OnLoad", html);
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

		}
		#endregion
	}
}
