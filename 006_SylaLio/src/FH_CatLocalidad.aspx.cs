/*
 * Lists storage locations (rows of localizacion joined to their almacen) in the GrLocalidad grid,
 * optionally filtered by the text in txtLocalidad, and sends the user to Fh_CatLocalidadEdit.aspx
 * to edit a checked row or create a new one. InitializeCulture and Page_Load set the thread
 * cultures from Session["lang"], and Page_Load also points oPers at the server and database kept
 * in session. The search buttons call CargaGrid, which builds the SQL, fills dsTemp over ODBC and
 * binds the page. The edit handlers read the checked rows from the first grid column, put their
 * keys into session and redirect.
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
using DataGridControls;

namespace SylaLio
{
    public partial class FH_CatLocalidad : System.Web.UI.Page
    {
        /// <summary>
        /// Holds the query last built by CargaGrid; a new page object is created per request, so it
        /// does not survive postbacks.
        /// </summary>
        string strSQL = "";

        /// <summary>
        /// DataSet last filled by CargaGrid and bound to GrLocalidad.
        /// </summary>
        DataSet dsTemp = null;

        clsPersLorraVio oPers = new clsPersLorraVio();
        clsMensajes oMensajes = new clsMensajes();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Idioma is set only on the first, non-postback request; Pagina is set on every
            // request.
            if (!(Page.IsPostBack)) oMensajes.Idioma = Session["lang"].ToString();
            oMensajes.Pagina = "FH_CatLocalidad";

            oPers.Servidor = Session["sservidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();

            String selectedLanguage = Session["lang"].ToString();
            if (selectedLanguage != null)
            {
                if (Session["lang"] == null) Session.Add("lang", selectedLanguage);
                if (selectedLanguage != "")
                {
                    try
                    {
                        // The UI culture selects localized resources, while CreateSpecificCulture
                        // turns a neutral name such as "es" into "es-ES" for number and date
                        // formatting.
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(selectedLanguage);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(selectedLanguage);
                    }
                    catch
                    {
                        // An unknown culture name makes the CultureInfo calls throw; the message
                        // is shown and the rest of the load is skipped.
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Runs early in the page lifecycle, before controls are built, so resource lookups for the
        /// whole request already use the session language.
        /// </summary>
        protected override void InitializeCulture()
        {
            String selectedLanguage = Session["lang"].ToString();
            if (selectedLanguage != null)
            {
                if (selectedLanguage != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(selectedLanguage);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(selectedLanguage);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

        private void CargaGrid(string fsServidor, string fsBase, bool Filtrar)
        {
            OdbcConnection conecP;
            OdbcDataAdapter Sqldap;

            string strConnP = "";

            // The column aliases, including the bracketed "id almacen", fix the column names the
            // grid binds to.
            strSQL = "select a.descripcion almacen,a.almacen [id almacen],l.localizacion,l.descripcion,l.grupo  from localizacion l";
            strSQL += " inner join almacen a on a.almacen=l.almacen";
            if (Filtrar)
            {
                // Numeric text matches either a warehouse number or part of a description, so two
                // ? markers are needed; otherwise only the description is matched.
                if (oPers.IsNumeric(txtLocalidad.Text))
                {
                    strSQL = strSQL + " where l.almacen=? or l.descripcion like ?";
                }
                else
                {
                    strSQL = strSQL + " where l.descripcion like ?";
                }
            }
            strSQL += " order by l.almacen";

            // For this database, rows are sorted by the parts of codes like "A-12-3". orden1 is
            // the text before the first hyphen ("A") and orden2 is up to two characters after it
            // ("12", or "1" for "A-1-3"). orden3 is the text after the second hyphen ("3"). Codes
            // without a hyphen get 'ZZ' for orden1 and orden3. ORDEN22 converts orden2 to an
            // integer when it is numeric, otherwise 0, so "12" sorts after "9".
            if (fsBase== "FH_VIASTARA")
            {
                strSQL = "select tabla.almacen,tabla.id_almacen [id almacen],  tabla.Localizacion,tabla.descripcion,tabla.grupo,tabla.orden1\t, case when isnumeric(TABLA.orden2) = 1 then CONVERT(INT,TABLA.orden2) else 0 end ORDEN22 ,tabla.orden3\tfrom ";
                strSQL += "(select  a.descripcion almacen, a.almacen id_almacen,l.descripcion,l.grupo, case  when l.localizacion not like '%-%'  then 'ZZ' else SUBSTRING(l.localizacion ,0,CHARINDEX('-',l.localizacion,0)) end orden1,CASE WHEN (case  when l.localizacion not like '%-%' then '99' else SUBSTRING(l.localizacion ,CHARINDEX('-',l.localizacion,0) + 1 ,2)end ) ";
                strSQL += "LIKE '%-%' THEN SUBSTRING(l.localizacion , CHARINDEX('-',l.localizacion,0) + 1 ,1) ELSE SUBSTRING(l.localizacion , CHARINDEX('-',l.localizacion,0) + 1 ,2) END orden2,case  when l.localizacion not ";
                strSQL += "like '%-%'  then 'ZZ' else SUBSTRING(l.localizacion ,CHARINDEX('-',l.localizacion,CHARINDEX('-',l.localizacion,0)+1)+1 ,LEN(l.localizacion))enD orden3,localizacion from localizacion l inner join almacen a on a.almacen=l.almacen";
                 // The filter goes inside the derived table and uses the same ? markers as the
                 // simple query, so the parameter code below serves both forms.
                 if (Filtrar)
                {
                    if (oPers.IsNumeric(txtLocalidad.Text))
                    {
                        strSQL = strSQL + " where l.almacen=? or l.descripcion like ?";
                    }
                    else
                    {
                        strSQL = strSQL + " where l.descripcion like ?";
                    }
                }
                strSQL += ") tabla Order by almacen, orden1, orden22,orden3 "; 

            }

            // The server and database come from the caller, and the login comes from the
            // UsuarioBaseDatos and ContrasenaBaseDatos app settings.
            strConnP = "Driver={SQL Server}; " +
                           "Server=" + (fsServidor) + "; " +
                           "Database=" + (fsBase) + "; " +
                           "Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

            conecP = new OdbcConnection(strConnP);
            Sqldap = new OdbcDataAdapter(strSQL, conecP);
            // ODBC binds parameters by position, not by name, so they must be added in the same
            // order as the ? markers: the warehouse number first, then the %text% pattern.
            if (Filtrar)
            {
                if (oPers.IsNumeric(txtLocalidad.Text))
                {
                    Sqldap.SelectCommand.Parameters.AddWithValue("almacen", txtLocalidad.Text);
                }
                Sqldap.SelectCommand.Parameters.AddWithValue("descripcion", "%" + txtLocalidad.Text + "%");
            }
            // The connection is opened before the try, so the finally block only closes a
            // connection that actually opened, even when Fill throws.
            conecP.Open();
            try
            {
                dsTemp = new DataSet();

                Sqldap.Fill(dsTemp, "tLocalidad");
            }
            finally
            {
                conecP.Close();
            }

            GrLocalidad.DataSource = dsTemp;
            // Binding the whole page also binds the grid, which raises GrLocalidad_ItemDataBound
            // for the header row.
            this.DataBind();           
        }

        protected void imgBuscaOrden_Click(object sender, ImageClickEventArgs e)
        {
            // Filtering applies only when the trimmed search text is not empty; otherwise all rows
            // are loaded.
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), (txtLocalidad.Text.Trim().Length > 0));
        }
        
        private void imgMuestraTodo_ServerClick(object sender, ImageClickEventArgs e)
        {
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
        }

        /// <summary>
        /// Takes cell 1 of each checked row. When several rows are checked, the last one overwrites
        /// the earlier ones, and that value is sent as the id.
        /// </summary>
        private void imgEdit_Click(object sender, ImageClickEventArgs e)
        {
            DataGridColumn dgcCol = GrLocalidad.Columns[0];

            CheckBoxColumn myEditCol;
            myEditCol = (CheckBoxColumn)dgcCol;

            if (myEditCol.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar la Localidad a editar", this);
                return;
            }

            int intIndex;
            foreach (int intIndex_loopVariable in myEditCol.SelectedIndexes)
            {
                intIndex = intIndex_loopVariable;
                if (GrLocalidad.Items[intIndex].Cells[1].Text != null)
                {
                    Session["NoCondVenta"] = GrLocalidad.Items[intIndex].Cells[1].Text;
                    txtLocalidad.Text = Session["NoCondVenta"].ToString();
                }
            }
            if (txtLocalidad.Text.Trim() != "")
            {
                Response.Redirect("Fh_CatLocalidadEdit.aspx?id=" + txtLocalidad.Text);
            }
            
        }

        protected void imgNuevo_Click(object sender, ImageClickEventArgs e)
        {
            // Clears any warehouse id left in session by an earlier edit selection before opening
            // the edit page with id 0.
            Session["idAlmacen"] = null;            
            Response.Redirect("Fh_CatLocalidadEdit.aspx?id=0");
        }

        protected void GrLocalidad_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
            {
                for (int i = 0; i < e.Item.Cells.Count; i++)
                {
                    // Each header cell's text is looked up by its column index, the page's type
                    // name and the grid ID.
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), GrLocalidad.ID);
                }
            }
        }

        protected void imgMuestraTodo_Click(object sender, ImageClickEventArgs e)
        {
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
        }

        /// <summary>
        /// Sends cell 2 of the checked row as the id and stores cell 5 in Session["idAlmacen"];
        /// with several rows checked, the last row's values win.
        /// </summary>
        protected void imgEdit_Click1(object sender, ImageClickEventArgs e)
        {
            DataGridColumn dgcCol = GrLocalidad.Columns[0];

            CheckBoxColumn myEditCol;
            myEditCol = (CheckBoxColumn)dgcCol;

            if (myEditCol.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar la Localidad a editar", this);
                return;
            }

            int intIndex;
            foreach (int intIndex_loopVariable in myEditCol.SelectedIndexes)
            {
                intIndex = intIndex_loopVariable;
                if (GrLocalidad.Items[intIndex].Cells[1].Text != null)
                {
                    Session["NoCondVenta"] = GrLocalidad.Items[intIndex].Cells[2].Text;
                    txtLocalidad.Text = Session["NoCondVenta"].ToString();
                }
                // Both branches end with the cell 5 text stored under idAlmacen, whether or not
                // the key already existed.
                if (Session["idAlmacen"] != null)
                {
                    Session["idAlmacen"] = (GrLocalidad.Items[intIndex].Cells[5].Text);
                }
                else Session.Add("idAlmacen", GrLocalidad.Items[intIndex].Cells[5].Text);
                
            }
            
           
            // Redirects only if a checked row supplied a non-blank value.
            if (txtLocalidad.Text.Trim() != "")
            {
                Response.Redirect("Fh_CatLocalidadEdit.aspx?id=" + txtLocalidad.Text);
            }
        }
    }
}
