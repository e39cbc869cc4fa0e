/*
 * Web page class that declares a form, a reorderable list and a SQL data source control, and holds
 * empty string fields and a persistence helper instance. Its load handler is empty, so no code
 * here fills or binds the controls.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


namespace SylaLio
{
	/// <summary>
	/// Descripción breve de FH_Manifiesto_Det.
	/// </summary>
	public partial class FH_Manifiesto_Det : System.Web.UI.Page
	{
		string lsServidor="";
		string lsBase="";
		string lsIdPersona="";
		string lsEntidad="";
		string lsFecIni="";
		string lsFecFin="";
		clsPersLorraVio oPers = new clsPersLorraVio();

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected AjaxControlToolkit.ReorderList ReorderList1;
		protected System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
	}
}
