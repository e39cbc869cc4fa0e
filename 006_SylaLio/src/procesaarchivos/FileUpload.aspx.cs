using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.Sql;

namespace procesaarchivos 
{
	public class fileupload : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm frmUp;
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.Label lbArchivoPartidas;
		protected System.Web.UI.HtmlControls.HtmlInputFile txtFile;
		protected System.Web.UI.HtmlControls.HtmlGenericControl txtMsg; 

		protected System.Web.UI.HtmlControls.HtmlInputButton Button1;
		protected System.Web.UI.WebControls.ImageButton imgRegresa; 

		protected System.Web.UI.HtmlControls.HtmlInputText txtIncidencia;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
   

        /// <summary>
        /// Requires Session["Id_OrdenSalida"] to be set; if it is missing, ToString throws and the
        /// page fails to load.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Hidden server control is not rendered, yet keeps the order number in Value for
            // server-side use.
            txtIncidencia.Visible = false;
            txtIncidencia.Value = Session["Id_OrdenSalida"].ToString().Trim();
            lbTitulo.Text = lbTitulo.Text + " " + Session["Id_OrdenSalida"].ToString();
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
			this.imgRegresa.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresa_Click);
		}
		#endregion

		/// <summary>
		/// Server.Transfer runs the target page in the same request, so the browser URL still shows
		/// this page.
		/// </summary>
		private void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			Server.Transfer("../FH_OrdenSalidaCab.aspx");
		}

		/// <summary>
		/// Guarda el archivo en c:\upload y lo pasa a procesaarchivos.aspx, que agrega sus partidas a la orden.
		/// </summary>
		protected void Button1_ServerClick(object sender, System.EventArgs e)
		{
			if (!Page.IsValid || txtFile.PostedFile == null || txtFile.PostedFile.ContentLength == 0) return;
			string lsArchivo = System.IO.Path.GetFileName(txtFile.PostedFile.FileName);
			txtFile.PostedFile.SaveAs("c:\\upload\\" + lsArchivo);
			Response.Redirect("procesaarchivos.aspx?archivo=" + Server.UrlEncode(lsArchivo));
		}
	}
}
