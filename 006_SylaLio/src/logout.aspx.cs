using System;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;

using System.Data.SqlClient;
using System.Data.Sql;
using SylaLio;

namespace SylaLio 
{
	/// <summary>
	/// Ends the session and sends the user to inicio.aspx, carrying over the language and page
	/// flag.
	/// </summary>
	public class logout : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Both values are read before the session is cleared below; afterwards they would be
            // gone.
            string sIdioma = "";
            string sParametros = "";
            if (Session["lang"] != null)
            {
                sIdioma = Session["lang"].ToString().Trim();
            }
            if (Session["sServidor"] != null)
            {
                if (Session["sServidor"].ToString().Trim() != System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"])
                {
                    sParametros = "Pagina=p";
                }
            }

            //Cerrar y eliminar sesión de usuario
            Session.RemoveAll();
            Session.Abandon();

            //Redirigir la página
            string Itemurl = "inicio.aspx";
            // Lang goes first, then Pagina, e.g. inicio.aspx?lang=en&Pagina=p; with neither value
            // the URL stays bare.
            if (sParametros.Trim().Length > 0 && sIdioma.Trim().Length == 0)
            {
                Itemurl = Itemurl + "?" + sParametros;
            }
            if (sParametros.Trim().Length == 0 && sIdioma.Trim().Length > 0)
            {
                Itemurl = Itemurl + "?lang=" + sIdioma;
            }
            if (sParametros.Trim().Length > 0 && sIdioma.Trim().Length > 0)
            {
                Itemurl = Itemurl + "?lang=" +sIdioma + "&" + sParametros;
            }
            Response.Redirect(Itemurl);
        }

		#region Código generado por el Diseñador de Web Forms
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: esta llamada es requerida por el Diseñador de Web Forms.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Método necesario para admitir el Diseñador. No se puede modificar
		/// el contenido del método con el editor de código.
		/// </summary>
		private void InitializeComponent()
		{    
		}
		#endregion
	}
}
