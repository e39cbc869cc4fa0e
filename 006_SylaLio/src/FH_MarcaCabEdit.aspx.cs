/*
 * Edits one marca record. On first load it fills the manufacturer dropdown, and when the query
 * string carries an id it loads that record's description and manufacturer into the form. The save
 * button validates the form, then inserts a row with the next free marca number or updates the
 * existing row, depending on whether txtIdMarca is empty. Every query goes through oPers, whose
 * server and database are taken from Session at the start of each request. The thread culture is
 * set from Session["lang"] in InitializeCulture and again at the end of Page_Load.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Globalization;
using System.Threading;
using System.Data.SqlClient;

namespace SylaLio
{
    public partial class FH_MarcaCabEdit : System.Web.UI.Page
    {
        /// <summary>
        /// Data access helper: each query sets Sentencia, then calls BuscaInfo to get a DataSet or
        /// Ejecuta to get an int result.
        /// </summary>
        clsPersLorraVio oPers= new clsPersLorraVio();
        /// <summary>
        /// Holds the query-string id during the first load only; it is empty on postbacks because a
        /// new page instance is built for each request.
        /// </summary>
        string sid="";

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Session must already hold sServidor and sBase before any query in this page runs.
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();

            //Realiza cuando la página se compila por primera vez
            if (!this.Page.IsPostBack)
            {
                // Must run before ConsultaMarca, which selects the stored manufacturer among the
                // items bound here.
                MuestraFabricante();
                if (Request.QueryString["id"] != null) 
                {
                    sid = Request.QueryString["id"].ToString();
                    //Realiza cuando tiene la instrucción de mostrar el registro
                    if (sid != null)
                    {
                        // Putting the id in txtIdMarca makes a later save take the update branch
                        // instead of the insert.
                        txtIdMarca.Text=sid;
                        ConsultaMarca();
                    }
                }
            }

            // Repeats the culture setup for the rest of this request; InitializeCulture has
            // already applied it earlier in the page lifecycle.
            string culture = Session["lang"] == null ? null : Session["lang"].ToString();
            if (culture != null)
            {
                if (Session["lang"] == null)
                    Session.Add("lang", culture);
                if (culture != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(culture);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }

        }

        protected override void InitializeCulture()
        {
            // Runs before the page's controls are set up, so culture-sensitive formatting for the
            // whole request follows the session language. An empty value keeps the defaults, and
            // an unknown culture name shows a message instead.
            string culture = Session["lang"] == null ? null : Session["lang"].ToString();
            if (culture != null)
            {
                if (culture != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(culture);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

        private void ConsultaMarca()
        {  
            int iMarca;
            // Only the parsed integer goes into the SQL, so a non-numeric id loads nothing and
            // leaves the form empty.
            if (!int.TryParse(sid, out iMarca))
                return;
            oPers.Sentencia = "select * from marca where marca=" + iMarca.ToString();
            DataSet ds = oPers.BuscaInfo();
            if (ds.Tables[0].Rows.Count > 0)
            {
                txtDescripcion.Text =ds.Tables[0].Rows[0]["descripcion"].ToString().Trim();
                if (ds.Tables[0].Rows[0]["Fabricante"] != null)
                {
                    // Selects the dropdown item whose value matches the stored manufacturer; if
                    // none matches, the dropdown keeps its current selection.
                    ListItem li = cmbFabricante.Items.FindByValue(ds.Tables[0].Rows[0]["Fabricante"].ToString());
                    if (li != null)
                        li.Selected = true;
                }
            }
            ds = null;
        }

        private void MuestraFabricante()
        {
            // The union adds a '-1' / 'Sel...' placeholder row, and imgGuarda_Click refuses -1, so
            // the user has to pick a real manufacturer.
            oPers.Sentencia ="select Fabricante, descripcion from fabricante union select '-1','Sel...' order by 1";
            DataSet ds = oPers.BuscaInfo();
            cmbFabricante.DataSource=ds;
            cmbFabricante.DataTextField="Descripcion";
            cmbFabricante.DataValueField="fabricante";
            cmbFabricante.DataBind();
        }

        #region botones

        //Boton Regresa: redirecciona a la página de busqueda
        protected void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Server.Transfer runs the search page on the server within the same request, without
            // a browser redirect.
            Server.Transfer("fh_MarcaCab.aspx");
        }
        #endregion  

        #region Imagebutton
        protected void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // A description that is blank or only whitespace stops the save with a message.
            if (txtDescripcion.Text.Trim().Length==0)
            {
                oPers.ShowMessage("Debe proporcionar la descripcion de la marca",this);
            }
            else
            {
                int iFabricante;
                // The selected value is parsed with the invariant culture, so the session language
                // cannot change how it is read. A value that is not an integer is reported as not
                // saved.
                if (!int.TryParse(cmbFabricante.SelectedValue.ToString().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out iFabricante))
                {
                    oPers.ShowMessage("No se Guardado", this);
                    return;
                }
                if (iFabricante == -1)
                {
                    oPers.ShowMessage("Debe seleccionar el fabricante", this);
                    return;
                }
                // An empty id means a new brand.
                if (txtIdMarca.Text.Trim().Length == 0)
                {

                    // The batch sets the new key to the highest existing marca plus one, or 1 when
                    // the table is empty. For example, if the maximum is 41, the new row gets 42.
                    oPers.Sentencia="declare @IdMarca int;select @idMarca=isnull(max(marca),0)+1 from marca;";
                    oPers.Sentencia+="insert into marca(Marca,Fabricante,descripcion) ";
                    // Single quotes in the description are doubled so they stay inside the SQL
                    // literal; for example, O'Hara becomes O''Hara.
                    oPers.Sentencia += "values(@idMarca," + iFabricante.ToString(CultureInfo.InvariantCulture) + ",'"+ txtDescripcion.Text.Trim().Replace("'", "''") +"') ";
                }
                else
                {
                    int iMarca;
                    if (!int.TryParse(txtIdMarca.Text.Trim(), out iMarca))
                    {
                        oPers.ShowMessage("No se Guardado", this);
                        return;
                    }
                    oPers.Sentencia = "update marca set fabricante=" + iFabricante.ToString(CultureInfo.InvariantCulture);
                    oPers.Sentencia += ",descripcion='" + txtDescripcion.Text.Trim().Replace("'", "''") +"'";
                    oPers.Sentencia += " where marca=" + iMarca.ToString();
                }
                // A result greater than zero counts as saved; zero or less shows the not-saved
                // message.
                int iRes=oPers.Ejecuta();
                if (iRes > 0)
                {
                    oPers.ShowMessage("Datos Guardados", this);
                }
                else
                {
                    oPers.ShowMessage("No se Guardado", this);
                }
            }

        }
        #endregion  


    }
}
