/*
 * Lists brand rows (marca, Descripcion) from the session's database in a DataGrid and offers
 * search, show all, new and edit. Page_Load and InitializeCulture both apply the culture held in
 * session "lang". CargaGrid builds the query in oPers.Sentencia, optionally filtered by txtBusca,
 * and binds the result of oPers.BuscaInfo, while header texts come from oPers.GetHeader. Editing
 * reads the rows checked in the first column and redirects to fh_MarcaCabEdit.aspx with the chosen
 * marca.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;

namespace SylaLio
{
    public class FH_MarcaCab : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.DataGrid GrMarca;
        protected System.Web.UI.WebControls.ImageButton imgRegresa;
        protected System.Web.UI.WebControls.ImageButton imgNuevo;
        protected System.Web.UI.WebControls.ImageButton imgEdit;
        protected System.Web.UI.WebControls.ImageButton imgBuscaOrden;
        protected System.Web.UI.WebControls.ImageButton imgMuestraTodo;
        protected System.Web.UI.WebControls.TextBox txtBusca;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.TextBox txtNoCliente;
        protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
        /// <summary>
        /// Shared helper; Page_Load sets its server and database before CargaGrid or ShowMessage
        /// use it.
        /// </summary>
        private clsPersLorraVio oPers = new clsPersLorraVio();

        protected void Page_Load(object sender, EventArgs e)
        {
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();

            // Loads the full list only on the first request; on postbacks the button handlers
            // reload it.
            if (!Page.IsPostBack)
            {
                CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
            }

            // revisa que exista la variable de sesión "Lang", en pargina que viene
            if(Session["lang"] != null)
            { 
                if (Session["lang"] == null)
                    Session.Add("lang", Session["lang"].ToString());

                // si existe la variable de sesión no debe estar vacia
                if (Session["lang"].ToString() != "")
                {
                    try
                    {
                        // The UI culture takes the exact name, while CreateSpecificCulture turns a
                        // neutral name such as "es" into a specific one such as "es-ES" for number
                        // and date formats.
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Session["lang"].ToString());
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(Session["lang"].ToString());
                    }
                   catch
                   {
                       // An unknown culture name throws, and the user gets this message instead of
                       // an error page.
                       oPers.ShowMessage("Idioma no soportado", this);
                        return;
                   }
                 }
           }
           
       }
        /// <summary>
        /// Runs before Page_Load in the page life cycle, so the culture is already set while
        /// controls load and render.
        /// </summary>
        protected override void InitializeCulture()
        {     
            // si  existe la variable de sesión no debe estar vacia
            if(Session["lang"] != null)
            { 
            if (Session["lang"].ToString() != "")
            {
                try
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Session["lang"].ToString());
                    System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(Session["lang"].ToString());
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
        /// Procedimiento para Carga Grid de acuerdo al manejo seleccionado
        /// </summary>
        private void CargaGrid(string fsServidor, string fsBase, bool Filtrar)
       {

            // The database name from session goes before "..", which in SQL Server names the table
            // in that database's default schema.
            oPers.Sentencia = "select marca, Descripcion from " + Session["sBase"].ToString() + "..marca";
            if (Filtrar == true)
            {
                // Doubles single quotes so the text fits inside a quoted SQL literal, for example
                // O'Neil becomes O''Neil.
                string sBusca = txtBusca.Text.Replace("'", "''");
                // Numeric text matches either the code or the description: "12" gives where Marca
                // =12 or descripcion like '%12%'.
                if (oPers.IsNumeric(txtBusca.Text))
                {
                    oPers.Sentencia = oPers.Sentencia + " where Marca =" + sBusca + " or descripcion like '%" + sBusca + "%'";
                }
                else
                {
                    oPers.Sentencia = oPers.Sentencia + " where descripcion like '%" + sBusca + "%'";
                }
            }
             
           
            
             // BuscaInfo runs the statement built above, and the grid shows its result.
             GrMarca.DataSource =oPers.BuscaInfo();
             GrMarca.DataBind();
       }

        protected void imgMuestraTodo_Click(object sender, ImageClickEventArgs e)
        {
            // Passes false, so no filter and all brands are shown.
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
        }

        protected void imgEdit_Click(object sender, ImageClickEventArgs e)
        {
            
        }

        protected void imgNuevo_Click(object sender, ImageClickEventArgs e)
        {
            // Both new handlers open the edit page with no id, which starts a new brand.
            Response.Redirect("fh_MarcaCabEdit.aspx");
        }

        protected void imgNuevo_Click1(object sender, ImageClickEventArgs e)
        {
            Response.Redirect("fh_MarcaCabEdit.aspx");
        }

        /// <summary>
        /// Replaces each header cell's text with the one GetHeader returns for the column index,
        /// this page's type name and the grid's ID.
        /// </summary>
        protected void GrMarca_ItemDataBound1(object sender, DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
              {
                 for (int i = 0; i < e.Item.Cells.Count; i++)
                 {
                   e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), GrMarca.ID);
                }
             }
      }

        protected void imgBuscaOrden_Click1(object sender, ImageClickEventArgs e)
        {
            // Passes true, so the list is filtered by the search text.
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), true);
        }

        protected void imgMuestraTodo_Click1(object sender, ImageClickEventArgs e)
        {
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
        }

        protected void imgEdit_Click1(object sender, ImageClickEventArgs e)
        {
            int intIndex = 0;
            // Column 0 must be a DataGridControls.CheckBoxColumn, or the cast throws.
            DataGridControls.CheckBoxColumn c = (DataGridControls.CheckBoxColumn)GrMarca.Columns[0];
            if (c.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar la marca a editar", this);
            }
            else
            {
                // Each checked row overwrites the previous one, so with rows 2 and 5 checked, row
                // 5's marca is used; cell 1 holds marca because cell 0 is the checkbox.
                foreach (int indice in c.SelectedIndexes)
                {
                    intIndex = indice;
                    if (GrMarca.Items[intIndex].Cells[1].Text != null)
                    {
                        Session["NoCondVenta"] = GrMarca.Items[intIndex].Cells[1].Text;
                        txtBusca.Text = Session["NoCondVenta"].ToString();
                    }
                }
                // Redirects only when a non-blank marca was found, for example
                // fh_MarcaCabEdit.aspx?id=12.
                if (txtBusca.Text.Trim() != "")
                {
                    Response.Redirect("fh_MarcaCabEdit.aspx?id=" + txtBusca.Text);
                }
            }
        }
    }
}
