/*
 * Code-behind for a page that lists incidents in a DataGrid and passes a chosen one on to other
 * pages. On every request Page_Load points two clsPersLorraVio helpers at the server and database
 * held in session; on the first request it also seeds session keys, sets a default date window and
 * fills the status list. The search buttons call CargaGrid, which builds a call to
 * Sp_WebDetalleIncidencias from the session entity, the search text, the language, the status and
 * the dates. The action buttons read the rows ticked in the grid's checkbox column, and some check
 * status or procedure type first. They then write the incident number to Session["Noincidencia"],
 * and sometimes the order to Session["No_orden"], before redirecting or transferring to the page
 * that acts on it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;
using System.Web.Hosting;
using System.Security.Cryptography.X509Certificates;
using Westwind.Web.Controls;
using System.Web.Services;
using SelroLin;
using System.Data.SqlClient;
using PelvaVia;


namespace SylaLio
{
	public class fh_DetalleIncidencias : System.Web.UI.Page
	{
        /// <summary>
        /// Holds the last statement built by CargaGrid or IMG_Edit_Click; each of them assigns it
        /// fresh before use.
        /// </summary>
        String strSQL = "";
        private DataSet dsTemp = null;

        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.DataGrid grIncidencias;
        protected System.Web.UI.WebControls.ImageButton imgRegresa;
        protected System.Web.UI.WebControls.ImageButton imgMuestraTodo;
        protected System.Web.UI.WebControls.ImageButton imgDetalle;
        protected System.Web.UI.WebControls.ImageButton IMG_Edit;
        protected System.Web.UI.WebControls.ImageButton IMG_BorraRMA;
        protected System.Web.UI.WebControls.ImageButton imgGeneraPOD;
        protected System.Web.UI.WebControls.ImageButton imgGeneraOND;
        protected System.Web.UI.WebControls.ImageButton imgLlegadaSitio;
        protected System.Web.UI.WebControls.ImageButton imgRegistraAviso;
        protected System.Web.UI.WebControls.ImageButton imgBuscaOrden;
        protected System.Web.UI.WebControls.TextBox txtBusqueda;
        protected System.Web.UI.WebControls.DropDownList cboStatus;
        protected Westwind.Web.Controls.jQueryDatePicker dtInicio;
        protected Westwind.Web.Controls.jQueryDatePicker dtTermino;
        protected System.Web.UI.WebControls.CheckBox chkBuscaGuia;
        /// <summary>
        /// Starts on FH_GESTION and may be switched to the session base in Page_Load; most queries,
        /// messages, permissions and grid headers go through it.
        /// </summary>
        private clsPersLorraVio oPers = new clsPersLorraVio();
        /// <summary>
        /// Always uses the session server and base; only IMG_Edit_Click queries through it.
        /// </summary>
        private clsPersLorraVio oBusca = new clsPersLorraVio();
        
        
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Session must already hold these keys; calling ToString on a missing key throws
            // NullReferenceException. ASP.NET session keys are case-insensitive, so "sservidor",
            // "entidad" and "Lang" elsewhere read the same entries.
            oBusca.Servidor = Session["sServidor"].ToString();
            oBusca.DataBase = Session["sBase"].ToString().Trim();
            oPers.Servidor = Session["sservidor"].ToString();
            oPers.DataBase = "FH_GESTION";
            // Looks up acc_base for the session entity and person, joining access and person
            // tables in FH_GESTION.
            oPers.Sentencia = "select a.acc_base from fh_personaacceso pa with (nolock) ";
            oPers.Sentencia += " inner join fh_acceso a  with (nolock) on pa.id_acceso=a.id_acceso";
            oPers.Sentencia += " inner join fh_persona p  with (nolock) on p.id_persona=pa.id_entidad1";
            oPers.Sentencia += " where id_entidad1=" + Session["entidad"].ToString() + " and pa.id_persona=" + Session["id_persona"].ToString();
            DataSet dsTemp = oPers.BuscaInfo();
            // Expects at least one row, because Rows[0] on an empty table throws. A non-blank
            // acc_base moves oPers to the session base; a blank one leaves it on FH_GESTION.
            if (dsTemp.Tables[0].Rows[0][0].ToString().Trim().Length > 0) oPers.DataBase = Session["sBase"].ToString();
            
           
            // Runs only on the first request; on postbacks the values survive in session and view
            // state.
            if (!Page.IsPostBack)
            {
                // "0" and "" mean nothing is chosen yet; the action handlers overwrite these keys
                // before they redirect.
                Session.Add("PaginaCab", "0");
                Session.Add("Noincidencia", "0");
                Session.Add("No_orden", "");

                // Obtengo el parametro de rango de fechas para enviar por default
                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro with (nolock) where pag_parametro='Id_DIasFiltroEstatusdeServicio'";
                // The null check covers only the DataSet itself. An empty table or a pag_valor
                // that is not an integer still throws in Rows[0] or Int32.Parse.
                DataSet dsTemp1;
                dsTemp1 = oPers.BuscaInfo();
                if (dsTemp1 != null)
                {
                    dtTermino.Text = DateTime.Now.ToShortDateString();
                    // The window ends today and starts pag_valor days earlier, for example 30 days
                    // back when the parameter is 30; ToShortDateString uses the culture set in
                    // InitializeCulture.
                    dtInicio.Text = DateTime.Now.AddDays(-Int32.Parse(dsTemp1.Tables[0].Rows[0][0].ToString())).ToShortDateString(); 
                }

                // The status list is bound only here, so it keeps its items and selection through
                // view state on postbacks.
                CargacboEstatus();
            }
            // These controls are switched back on for each request before PermisosxPersona runs
            // with the role, entity and person from session.
            dtInicio.Enabled = true;
            dtTermino.Enabled = true;
            txtBusqueda.Enabled = true;
            grIncidencias.Enabled = true;
            imgBuscaOrden.Enabled = true;
            imgBuscaOrden.Visible = true;
            cboStatus.Enabled = true;
            oPers.PermisosxPersona(this, Session["sRol"].ToString(), Session["Entidad"].ToString(), Session["Id_persona"].ToString());
            string lang = Session["lang"].ToString();
            if (lang != null)
            {
                if (Session["lang"] == null)
                    Session.Add("lang", lang);
                if (lang != "")
                {
                    try
                    {
                        // Sets the UI culture from a name such as "es-MX" and the formatting
                        // culture through CreateSpecificCulture. An unknown name throws, and the
                        // catch shows a message and stops the method.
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

        /// <summary>
        /// Runs early in the page lifecycle, so the dates typed by the user are already parsed
        /// under this culture when CargaGrid calls DateTime.Parse; Page_Load repeats the same steps
        /// later.
        /// </summary>
        protected override void InitializeCulture()
        {
            string lang = Session["lang"].ToString();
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
		#region Web Form Designer generated code
		/// <summary>
		/// Events must be wired before base.OnInit so that postback events reach these handlers.
		/// </summary>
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
            this.grIncidencias.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grIncidencias_ItemCommand);
            this.imgBuscaOrden.Click += new System.Web.UI.ImageClickEventHandler(this.imgBuscaOrden_Click);
            this.imgMuestraTodo.Click += new System.Web.UI.ImageClickEventHandler(this.imgMuestraTodo_Click);
            this.imgDetalle.Click += new System.Web.UI.ImageClickEventHandler(this.imgDetalle_Click);
		}
		#endregion

		private void CargaGrid(Boolean Filtrado, Boolean BuscarGuia)
		{
            string gdTerInci = "";
            string gdTerInci1 = "";

			// Dates count only when the search box is empty, so a text search ignores the date
			// range. Each date becomes year digits plus a two-digit month and day, so month 3 and
			// day 5 give "03" and "05" after the year.
			if (dtInicio.Text.Trim().Length>0 && txtBusqueda.Text.Trim().Length==0)
				gdTerInci = DateTime.Parse(dtInicio.Text).Year.ToString() + DateTime.Parse(dtInicio.Text).Month.ToString().PadLeft(2,'0') + DateTime.Parse(dtInicio.Text).Day.ToString().PadLeft(2,'0');
			else
				gdTerInci = "";

			if (dtTermino.Text.Trim().Length>0 && txtBusqueda.Text.Trim().Length==0)
				gdTerInci1 = DateTime.Parse(dtTermino.Text).Year.ToString() + DateTime.Parse(dtTermino.Text).Month.ToString().PadLeft(2,'0') + DateTime.Parse(dtTermino.Text).Day.ToString().PadLeft(2,'0');
			else
				gdTerInci1 = "";


            strSQL = "Sp_WebDetalleIncidencias " + Session["Entidad"].ToString() + ", '" + txtBusqueda.Text.Replace("'", "''") + "'," ;
            strSQL += "'" + Session["Lang"].ToString() + "'," + cboStatus.SelectedValue + ",'" + gdTerInci + "','" + gdTerInci1 + "'";

            oPers.Sentencia = strSQL;
			DataSet  dsTemp;
            dsTemp = oPers.BuscaInfo();


			grIncidencias.DataSource = dsTemp;
		    // Page.DataBind binds the page and all its child controls, not only the grid, and this
		    // raises grIncidencias_ItemDataBound for the header.
		    DataBind();
           

		 }

         private void grIncidencias_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
         {
             // Items with exactly one cell are skipped; any other item stores its cell 1 text as
             // the incident number.
             if (e.Item.Cells.Count != 1)
             {
                 Session["Noincidencia"] = e.Item.Cells[1].Text;
                
             }


         }
        private void imgBuscaOrden_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // The first argument is true only when the search box holds non-blank text.
            CargaGrid(txtBusqueda.Text.Trim().Length > 0, chkBuscaGuia.Checked);
        }
        /// <summary>
        /// Returns true when Convert.ToInt32 succeeds. A null string converts to 0 and also returns
        /// true, while "12a" or a value beyond Int32 range returns false.
        /// </summary>
        private Boolean IsNumeric(String theValue)
        {
            try
            {
                Convert.ToInt32(theValue);
                return true;
            }
            catch
            {
                return false;
            }
        }

		private void imgMuestraTodo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
            // Runs the same query from the current state of the date, search and status controls.
            CargaGrid(false, chkBuscaGuia.Checked);
		}

		private void imgDetalle_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
            DataGridColumn col = grIncidencias.Columns[0];
            // Column 0 must be a DataGridControls.CheckBoxColumn, or the cast throws
            // InvalidCastException; every action handler below depends on this.
            DataGridControls.CheckBoxColumn chkColumn = (DataGridControls.CheckBoxColumn)col;

            if (chkColumn.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar la Incidencia", this);
                return;
            }

            // When several rows are ticked, each pass overwrites the session value, so the last
            // ticked row wins.
            foreach (int Index in chkColumn.SelectedIndexes)
            {
                if (grIncidencias.Items[Index].Cells[1].Text != null)
                {
                    Session["Noincidencia"] = grIncidencias.Items[Index].Cells[1].Text;
                }
            }
            if (Session["Noincidencia"] != null)
            {
                // Redirects only for a number above zero, so the seeded "0" stays on this page.
                // Text that is not numeric, such as "&nbsp;" from an empty cell, throws
                // FormatException.
                if (Session["Noincidencia"] != null && Convert.ToInt32(Session["Noincidencia"].ToString()) >0)
                    Response.Redirect("fh_incidenciadetalle.aspx");
            }
		}   
        protected void grIncidencias_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
            {
                // Replaces each header cell with text from GetHeader, keyed by column index, the
                // page's type name and the grid ID.
                for (int i = 0; i < e.Item.Cells.Count; i++)
                {
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), grIncidencias.ID);
                 }
            }
         }

        protected void grIncidencias_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
        protected void IMG_Edit_Click(object sender, ImageClickEventArgs e)
        {
            DataGridColumn col;
            DataSet dsProced = new DataSet();
            col = grIncidencias.Columns[0];
            DataGridControls.CheckBoxColumn chkColumn = (DataGridControls.CheckBoxColumn)col;

            // With nothing ticked, the message appears only when the stored number is empty. After
            // a first load it holds "0", so the method returns silently.
            if (chkColumn.SelectedIndexes.Length == 0)
            {
                if (Session["NoIncidencia"].ToString() =="")
                    oPers.ShowMessage("Debe seleccionar la Incidencia", this);
                return;
            }

            foreach (int Index in chkColumn.SelectedIndexes)
            {
                if (grIncidencias.Items[Index].Cells[1].Text != null)
                {
                    Session["Noincidencia"] = grIncidencias.Items[Index].Cells[1].Text;
                    // Cell 3 holds the status text, and the comparison is upper-case in both
                    // languages; "inactivo" and "Inactive" both stop the edit.
                    if (grIncidencias.Items[Index].Cells[3].Text.Trim().ToUpper() == "Inactivo".ToUpper() ||
                        grIncidencias.Items[Index].Cells[3].Text.Trim().ToUpper() == "Inactive".ToUpper())
                    {
                        oPers.ShowMessage("Ticket en estus invalido", this);
                        return;
                    }
                }
            }
            if (Session["Noincidencia"] != null)
            {
                if (Session["Noincidencia"] != null && Convert.ToInt32(Session["Noincidencia"].ToString()) >0)
                    strSQL = "select pro_tipo from fh_gestion..fh_Procedimiento p with (nolock) inner Join fh_gestion..fh_Incidencia i  with (nolock) on p.Id_Procedimiento = i.Id_Procedimiento";
                strSQL += " where Id_Incidencia=" + Session["NoIncidencia"].ToString();

                oBusca.Sentencia = strSQL;
                dsProced = oBusca.BuscaInfo();

                String Tipo = "";
                // With no matching row, Tipo stays empty and falls through to the "Procedimiento
                // no valido" message.
                if (dsProced.Tables[0].Rows.Count > 0)
                {
                    Tipo = dsProced.Tables[0].Rows[0][0].ToString();
                }
               

                    // Only procedure types S and D open the edit page.
                    if (Tipo.Trim() == "S" || Tipo.Trim() == "D") 
                        Response.Redirect("fh_incidenciaEdit.aspx");
                    else
                        oPers.ShowMessage("Procedimiento no valido", this);
               
            }
        }

        protected void IMG_BorraRMA_Click(object sender, ImageClickEventArgs e)
        {
            DataGridColumn col = grIncidencias.Columns[0];
            DataGridControls.CheckBoxColumn chkColumn = (DataGridControls.CheckBoxColumn)col;

            if (chkColumn.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar la Incidencia", this);
                return;

            }


            foreach (int Index in chkColumn.SelectedIndexes)
            {
                if (grIncidencias.Items[Index].Cells[1].Text != null)
                {
                    Session["Noincidencia"] = grIncidencias.Items[Index].Cells[1].Text;
                    Session["No_orden"] = grIncidencias.Items[Index].Cells[2].Text;
                    // Only rows with an order number in cell 2 go through the procedure-type and
                    // status checks; rows without one pass straight through.
                    if (Session["No_orden"].ToString().Trim().Length > 0)
                    {
                        DataSet dsTipoIncidencia;
                        oPers.Sentencia = "select pro_tipo from fh_gestion..fh_incidencia i";
                        oPers.Sentencia += " inner join fh_gestion..fh_procedimiento p on i.id_procedimiento = p.id_procedimiento";
                        oPers.Sentencia += " where id_incidencia=" + grIncidencias.Items[Index].Cells[1].Text.Trim();
                        dsTipoIncidencia = oPers.BuscaInfo();
                        // Type E rejects the whole action, even when other ticked rows would pass.
                        if (dsTipoIncidencia.Tables[0].Rows[0]["pro_tipo"].ToString().Trim() == "E")
                        {
                            oPers.ShowMessage("Tipo de orden Invalida", this);
                            return;
                        }

                        if (grIncidencias.Items[Index].Cells[3].Text.Trim().ToUpper() == "Inactivo".ToUpper() ||
                        grIncidencias.Items[Index].Cells[3].Text.Trim().ToUpper() == "Inactive".ToUpper())
                        {
                            oPers.ShowMessage("Ticket en estus invalido", this);
                            return;
                        }
                    }
                }
            }

            DataSet dsOD;
            // Checks distribution orders for the incident left in session, which is the last
            // ticked row. Server.Transfer hands the current request to the cancel page without a
            // new browser round trip.
            oPers.Sentencia = "select * from fhl..ordendistribucion where id_incidencia= " + Session["Noincidencia"].ToString();
            dsOD = oPers.BuscaInfo();
            if (dsOD.Tables[0].Rows.Count == 0)
            {
                Server.Transfer("fh_CancelaRMA.aspx");
            }
            else
                oPers.ShowMessage("Este ticket no se puede dar de baja por tener orden de distribucion\\n" +
                                    "Si desea darlo de baja utilece la opcion de termino de servicio\\n" +
                                    "con un motivo de no entrega",this);
        }

        protected void imgGeneraPOD_Click(object sender, ImageClickEventArgs e)
        {
            DataGridColumn col = grIncidencias.Columns[0];
            DataGridControls.CheckBoxColumn chkColumn = (DataGridControls.CheckBoxColumn)col;

            if (chkColumn.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar la Incidencia", this);
                return;
            }

            foreach (int Index in chkColumn.SelectedIndexes)
            {
                if (grIncidencias.Items[Index].Cells[1].Text != null)
                {
                    // END and TERMINADO are rejected before any session value is written. The
                    // message language follows Session["Lang"], Spanish only for "es-MX".
                    if (grIncidencias.Items[Index].Cells[3].Text.Trim().ToUpper() == "END" ||
                        grIncidencias.Items[Index].Cells[3].Text.Trim().ToUpper() == "TERMINADO")
                    {
                        if (Session["Lang"].ToString() == "es-MX")
                        {
                            oPers.ShowMessage("tipo de Estatus invalido", this);
                        }else
                        oPers.ShowMessage("Invalid Status type", this);
                        return;
                    }

                    // As in IMG_BorraRMA_Click, only rows with an order number get the type-E and
                    // inactive checks.
                    Session["Noincidencia"] = grIncidencias.Items[Index].Cells[1].Text;
                    Session["No_orden"] = grIncidencias.Items[Index].Cells[2].Text;
                    if (Session["No_orden"].ToString().Trim().Length > 0)
                    {
                        DataSet dsTipoIncidencia;
                        oPers.Sentencia = "select pro_tipo from fh_gestion..fh_incidencia i with (nolock) ";
                        oPers.Sentencia += " inner join fh_gestion..fh_procedimiento p with (nolock) on i.id_procedimiento = p.id_procedimiento";
                        oPers.Sentencia += " where id_incidencia=" + grIncidencias.Items[Index].Cells[1].Text.Trim();
                        dsTipoIncidencia = oPers.BuscaInfo();
                        if (dsTipoIncidencia.Tables[0].Rows[0]["pro_tipo"].ToString().Trim() == "E")
                        {
                            oPers.ShowMessage("Tipo de orden Invalida", this);
                            return;
                        }
                        if (grIncidencias.Items[Index].Cells[3].Text.Trim().ToUpper() == "Inactivo".ToUpper() ||
                        grIncidencias.Items[Index].Cells[3].Text.Trim().ToUpper() == "Inactive".ToUpper())
                        {
                            oPers.ShowMessage("Ticket en estus invalido", this);
                            return;
                        }
                    }
                }
            }


                    // Reached only when no ticked row was rejected; the session then holds the
                    // last ticked row's incident and order.
                    Response.Redirect("fh_GeneraPOD.aspx");
        }
        private void CargacboEstatus()
        {
            // "es-MX" picks est_Nombre and any other language picks Est_Nombre_ES_US for the
            // display text.
            string strColumna2 = Session["lang"].ToString() == "es-MX" ? "est_Nombre" : "Est_Nombre_ES_US";


            oPers.Sentencia = "selecT id_estatus," + strColumna2 + " as Estatus from fh_Gestion..fh_estatus   with (nolock) where";
            oPers.Sentencia += " id_estatus in (1,2,3)";
            oPers.Sentencia += " union ";
            oPers.Sentencia += " select '0' as id_estatus,'Todos' as " + strColumna2;
            DataSet dsEstatus = oPers.BuscaInfo();

            cboStatus.DataTextField = "Estatus";
            cboStatus.DataValueField = "id_estatus";
            cboStatus.DataSource = dsEstatus;

            cboStatus.DataBind();
        }

        /// <summary>
        /// Applies no status checks; the last ticked row's number is stored before the redirect.
        /// </summary>
        protected void imgLlegadaSitio_Click(object sender, ImageClickEventArgs e)
        {
            DataGridColumn col = grIncidencias.Columns[0];
            DataGridControls.CheckBoxColumn chkColumn = (DataGridControls.CheckBoxColumn)col;

            if (chkColumn.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar la Incidencia", this);
                return;
            }

            foreach (int Index in chkColumn.SelectedIndexes)
            {
                if (grIncidencias.Items[Index].Cells[1].Text != null)
                {
                    Session["Noincidencia"] = grIncidencias.Items[Index].Cells[1].Text;
                }
            }
            Response.Redirect("fh_llegadaSitio.aspx");
        }

        protected void imgGeneraOND_Click(object sender, ImageClickEventArgs e)
        {
            DataGridColumn col = grIncidencias.Columns[0];
            DataGridControls.CheckBoxColumn chkColumn = (DataGridControls.CheckBoxColumn)col;

            if (chkColumn.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar la Incidencia", this);
                return;
            }
            

            // Both values come from the last entry in SelectedIndexes. The loop below writes
            // Noincidencia again and ends on that same row.
            Session["Noincidencia"] = grIncidencias.Items[chkColumn.SelectedIndexes[chkColumn.SelectedIndexes.Length - 1]].Cells[1].Text;
            Session["No_orden"] = grIncidencias.Items[chkColumn.SelectedIndexes[chkColumn.SelectedIndexes.Length - 1]].Cells[2].Text;


            foreach (int Index in chkColumn.SelectedIndexes)
            {
                if (grIncidencias.Items[Index].Cells[1].Text != null)
                {
                    
                    Session["Noincidencia"] = grIncidencias.Items[Index].Cells[1].Text;
                }
            }
            Response.Redirect("fh_GeneraOND.aspx");
        }

        protected void imgRegistraAviso_Click(object sender, ImageClickEventArgs e)
        {
            DataGridColumn col = grIncidencias.Columns[0];
            DataGridControls.CheckBoxColumn chkColumn = (DataGridControls.CheckBoxColumn)col;
           

            if (chkColumn.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar la Incidencia", this);
                return;
            }else if (grIncidencias.Items[chkColumn.SelectedIndexes[0]].Cells[3].Text.Trim().ToUpper() == "Activo".ToUpper() ||
                       grIncidencias.Items[chkColumn.SelectedIndexes[0]].Cells[3].Text.Trim().ToUpper() == "Active".ToUpper())
                {
                Session["Noincidencia"] = grIncidencias.Items[chkColumn.SelectedIndexes[0]].Cells[1].Text;

                Response.Redirect("fh_RegistraAviso.aspx");
            }
            else
            {
                // Reached for any other status text; the session value is not changed and the page
                // does not redirect.
                oPers.ShowMessage("El ticket esta en un estatus no valido", this);
            }
        }
    }
}
