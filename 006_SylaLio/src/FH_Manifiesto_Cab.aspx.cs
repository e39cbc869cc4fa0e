/*
 * Lists manifest headers in a grid, filtered by a date range, a description text and the session
 * entity. On first load it reads a day-count setting, sets the range to end today and start that
 * many days earlier, and fills the grid. The toolbar buttons work on exactly one row checked in
 * checkbox column 0. They pass the manifest id in cell 1 through Session["id_manifiesto"] to the
 * edit, lines, report or delete actions. The UI language comes from Session["lang"] and is applied
 * in InitializeCulture and again in Page_Load.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace SylaLio
{
    public partial class FH_Manifiesto_Cab : System.Web.UI.Page
    {
        string strSQL = "";
        /// <summary>
        /// Filled by CargaGrid as yyyyMMdd strings for the stored procedure.
        /// </summary>
        string lsFecIni = "";
        string lsFecFin = "";
        string lsServidor = "";
        string lsBase = "";
        string lsIdPersona = "";
        string lsEntidad = "";

        /// <summary>
        /// Page_Load points this object at the session server and database before any query;
        /// imgEliminar changes its database only for the current request's page instance.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();

        protected void Page_Load(object sender, EventArgs e)
        {
            lsServidor = Session["sServidor"].ToString();
            lsBase = Session["sBase"].ToString();
            lsIdPersona = Session["Id_persona"].ToString();
            lsEntidad = Session["Entidad"].ToString();

            oPers.Servidor = lsServidor;
            oPers.DataBase = lsBase;

            // Postbacks keep the posted filter text. The grid is reloaded only by the search
            // button and after a delete.
            if (!Page.IsPostBack)
            {
                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro  with (nolock) where pag_parametro='ID_Dias_FiltroOrdenSalida'";

                DataSet ds = oPers.BuscaInfo();

                if (ds != null)
                {
                    this.da_Fin.Text = System.DateTime.Now.ToShortDateString();
                    // The parameter is a day count; e.g. 30 puts the start date 30 days before
                    // today, written in the current culture's short date format.
                    this.da_Ini.Text = System.DateTime.Now.AddDays(-int.Parse(ds.Tables[0].Rows[0][0].ToString())).ToShortDateString();
                }
                
                CargaGrid();
            }

            string lang = Session["lang"] == null ? null : Session["lang"].ToString();

            if (lang != null)
            {
                if (Session["lang"] == null)
                {
                    Session.Add("lang", lang);
                }

                if (lang != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);
                        // CreateSpecificCulture turns a neutral name such as "es" into a specific
                        // culture, so dates and numbers format with a region.
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lang);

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
        /// Runs before controls are built, so date parsing and resources for the whole request use
        /// the session language; an unknown name falls back to showing a message.
        /// </summary>
        protected override void InitializeCulture()
        {

            string lang = Session["lang"] == null ? null : Session["lang"].ToString();
            if (lang != null)
            {
                if (lang != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lang);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }

        }

        private void CargaGrid()
        {
            // Month and day are space-padded to two characters and the spaces then become zeros,
            // e.g. month 3 and day 5 give "03" and "05". Parsing uses the current culture, the
            // same one that wrote the text.
            lsFecIni = System.DateTime.Parse(da_Ini.Text).Year.ToString() + System.DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2) + System.DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
            lsFecIni = lsFecIni.Replace(" ", "0");

            lsFecFin = System.DateTime.Parse(da_Fin.Text).Year.ToString() + System.DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2) + System.DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
            lsFecFin = lsFecFin.Replace(" ", "0");

            // Single quotes in the description are doubled to stay inside the SQL literal; the
            // entity id is appended unquoted as a number.
            oPers.Sentencia = "execute fhl..sp_WebManifiestoCabConsulta '" + lsFecIni + "','" + lsFecFin + "','" + txtDescripcion.Text.Replace("'", "''") + "'," + lsEntidad;
            
            DataSet dsEncabezado = oPers.BuscaInfo();

            GrManifiestos.DataSource = dsEncabezado;
            this.DataBind();

        }

        protected void GrManifiestos_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
            {
                for (int i = 0; i < e.Item.Cells.Count; i++)
                {
                    // Header text for each column comes from GetHeader by position, keyed by this
                    // page and the grid id.
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), GrManifiestos.ID);
                }
            }

        }

        protected void imgNuevo_Click(object sender, ImageClickEventArgs e)
        {
            // Session.Add replaces existing keys, so an id of 0 with Accion Insert tells the edit
            // page to create a record.
            Session.Add("Accion", "Insert");
            Session.Add("id_manifiesto", "0");
            Response.Redirect("fh_ManifiestoCab_Edit.aspx");
        }

        protected void imgEdit_Click(object sender, ImageClickEventArgs e)
        {
            int li = -1;

            DataGridControls.CheckBoxColumn cbf;
            // Column 0 is the checkbox column; SelectedIndexes holds the grid item positions that
            // are checked.
            cbf = (DataGridControls.CheckBoxColumn)GrManifiestos.Columns[0];

            if (cbf.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debes seleccionar un manifiesto", this);
            }
            else if (cbf.SelectedIndexes.Length > 1)
            {
                oPers.ShowMessage("Debes seleccionar una solo manifiesto", this);
            }
            else
            {
                li = int.Parse(cbf.SelectedIndexes[0].ToString());

                Session.Add("Accion", "Edit");
                // Server.Transfer runs the edit page in this same request with these session
                // values.
                Session.Add("id_manifiesto", GrManifiestos.Items[li].Cells[1].Text.Trim());
                Server.Transfer("fh_ManifiestoCab_Edit.aspx");
            }
        }

        protected void imgBuscaOrden_Click(object sender, ImageClickEventArgs e)
        {
            CargaGrid();
        }

        protected void imgPartidas_Click(object sender, ImageClickEventArgs e)
        {
            int li = -1;

            DataGridControls.CheckBoxColumn cbf;

            cbf = (DataGridControls.CheckBoxColumn)GrManifiestos.Columns[0];

            if (cbf.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debes seleccionar un manifiesto", this);
            }
            else if (cbf.SelectedIndexes.Length > 1)
            {
                oPers.ShowMessage("Debes seleccionar un solo manifiesto", this);
            }
            else
            {

                li = int.Parse(cbf.SelectedIndexes[0].ToString());

                // FH_ManifiestoDet_Edit reads this session id to bind its detail list.
                Session.Add("id_manifiesto", GrManifiestos.Items[li].Cells[1].Text.Trim());
                Response.Redirect("FH_ManifiestoFrames.aspx");
            }


        }

        protected void imgManifiesto_Click(object sender, ImageClickEventArgs e)
        {
            int li = -1;

            DataGridControls.CheckBoxColumn cbf;

            cbf = (DataGridControls.CheckBoxColumn)GrManifiestos.Columns[0];

            if (cbf.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debes seleccionar un manifiesto", this);
            }
            else if (cbf.SelectedIndexes.Length > 1)
            {
                oPers.ShowMessage("Debes seleccionar un solo manifiesto", this);
            }
            else
            {
                li = int.Parse(cbf.SelectedIndexes[0].ToString());
                
                // An empty bound cell may render as "&nbsp;", which this check does not treat as
                // blank.
                if (GrManifiestos.Items[li].Cells[3].Text.Trim() == "")
                {
                    oPers.ShowMessage("No se ha asignado el operador", this);
                }
                else
                {
                    Session.Add("id_manifiesto", GrManifiestos.Items[li].Cells[1].Text.Trim());
                    Response.Redirect("FH_Reporte.aspx?Reporte=Manifiesto");  
                }
            }
        }

        protected void imgEliminar_Click(object sender, ImageClickEventArgs e)
        {
            int li = -1;
            DataGridColumn dgc = null;
            dgc = GrManifiestos.Columns[0];
            DataGridControls.CheckBoxColumn chb = (DataGridControls.CheckBoxColumn)dgc;
            if (chb.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar un manifiesto. ", this);
            }
            else if (chb.SelectedIndexes.Length > 1)
            {
                oPers.ShowMessage("Debe seleccionar solo un manifiesto", this);
            }
            else
            {
                string vlFecha = "";
                string vlHoy = "";

                li = int.Parse(chb.SelectedIndexes[0].ToString());

                // Cell 10 holds the manifest date. Comparing the dd/MM/yyyy strings compares only
                // the calendar day and ignores the time.
                vlFecha = DateTime.Parse(GrManifiestos.Items[li].Cells[10].Text.Trim()).ToString("dd/MM/yyyy");
                vlHoy = DateTime.Now.ToString("dd/MM/yyyy");

                if (vlFecha == vlHoy)
                {
                    // The delete targets the FHL database for the rest of this request.
                    oPers.DataBase = "FHL";
                    // Parsing to long means the id cell must hold plain digits; InvariantCulture
                    // keeps the number free of group separators in the statement.
                    long llIdManifiesto = long.Parse(GrManifiestos.Items[li].Cells[1].Text.Trim());
                    oPers.Sentencia = "DELETE FROM FHL..FH_Manifiesto WHERE Id_Manifiesto=" + llIdManifiesto.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    oPers.Ejecuta();

                    // Reloading rebuilds the grid with the current filters, so the deleted row
                    // disappears.
                    CargaGrid();
                }
                else
                {
                    oPers.ShowMessage("Solo se pueden eliminar manifiestos del día de hoy", this);
                }
            }
            
        }
    }
}
