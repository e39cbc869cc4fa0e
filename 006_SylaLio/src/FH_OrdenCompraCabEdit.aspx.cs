/*
 * Edits the header of one purchase order: it reads the order's row (status, priority, requested
 * delivery date and time, observations and warehouse) from the OrdenCompra and Almacen tables and
 * saves changes through the Sp_WebOrdenCompraCabEdit stored procedure. Server, database, user,
 * action and order id all come from Session. InitializeCulture sets the thread culture first.
 * Page_Load then loads message texts, fills the status and priority combos and, in EDIT mode,
 * fills the controls from the database on the first request. The save handler reads back the
 * Id_Almacen session value that LLenaObjetos stored while loading.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Threading;
using System.Globalization;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient; 

namespace SylaLio
{
    /// <summary>
    /// Descripción breve de FH_OrdenCompraCABEdit.
    /// </summary>
    public class FH_OrdenCompraCabEdit : System.Web.UI.Page
    {
    	protected System.Web.UI.WebControls.Label lbCompra;
    	protected System.Web.UI.WebControls.Label lblOrden;
    	protected System.Web.UI.WebControls.Label lblAlmacen;
    	protected System.Web.UI.WebControls.TextBox Ed_Almacen;
    	protected System.Web.UI.WebControls.Label lblPrioridad;
    	protected System.Web.UI.WebControls.Label lblFechaDeEntrega;
    	protected System.Web.UI.WebControls.Label lblHora;
    	protected System.Web.UI.WebControls.Label lblEstatus;
    	protected System.Web.UI.WebControls.Label lblObs;
    	protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
    	/// <summary>
    	/// These values are copied from Session on every Page_Load, because each request gets a new
    	/// page instance.
    	/// </summary>
    	private string lsServidor;
        private string lsBase;
        private string lsIdPersona;
        private string lsAccion;
        private string lsOrden;
        private string lsEntidad;
        private string lsIncidencia;
		private clsPersLorraVio oPers = new clsPersLorraVio();
        /// <summary>
        /// Page_Load fills CBO_Mensajes from mensajes.xml for this page and language; every later
        /// Aviso call looks up a message key through that combo.
        /// </summary>
        private clsMensajes oMensajes = new clsMensajes();

		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.TextBox Ed_Orden;
		protected System.Web.UI.WebControls.DropDownList cmbEstatus;
		protected System.Web.UI.WebControls.TextBox Ed_Obs;
		protected System.Web.UI.WebControls.ImageButton imgGuarda;
		protected System.Web.UI.WebControls.Label lbMensaje;
		protected System.Web.UI.WebControls.ImageButton imgRegresa;
		protected System.Web.UI.WebControls.DropDownList cmbPrioridad;
        protected TMSWebControls.DatePicker da_FechaEntrega;
        protected System.Web.UI.WebControls.DropDownList cmbHoraEntrega;
        protected System.Web.UI.WebControls.DropDownList cmbMinutosEntrega;

    

    #region Web Form Designer generated code
	protected override void OnInit(EventArgs e)
	{
		//
		// CODEGEN: This call is required by the ASP.NET Web Form Designer.
		//
		InitializeComponent();
		base.OnInit(e);
	}
	
	/// <summary>
	/// Método necesario para admitir el Diseñador, no se puede modificar
	/// el contenido del método con el editor de código.
	/// </summary>
	private void InitializeComponent()
	{    
			this.imgRegresa.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresa_Click);
			this.imgGuarda.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuarda_Click);
			this.Load += new System.EventHandler(this.Page_Load);

	}
#endregion

    private void Page_Load(object sender, System.EventArgs e)
    {
        lsServidor = Session["sServidor"].ToString();
        lsBase = Session["sBase"].ToString();
        lsIdPersona = Session["Id_persona"].ToString();
        lsAccion = Session["Accion"].ToString(); 
        lsOrden = Session["Id_OrdenCompra"].ToString().Trim();
        lsEntidad = Session["Entidad"].ToString().Trim();

        oMensajes.Idioma = Session["lang"].ToString();
        oMensajes.Pagina = "FH_OrdenCompraCabEdit";
        oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);   

        // Editing needs an order id, so an EDIT request with an empty id leaves the page before
        // any query runs.
        if (lsOrden == "" & lsAccion == "EDIT")
        {
            Response.Redirect("FH_OrdenEntradaCab.aspx");
        }
        // Only the first request fills and loads the controls; on a postback they keep the user's
        // choices from view state.
        if (!IsPostBack)
        {
            LlenaComboEstatus();
            LlenaComboOrdenprioridad();
            
            if (lsAccion == "EDIT")
            {
                LLenaObjetos();
            }           
        }
		//Para Manejo de Idioma---------------------
		//Idioma
		string lsV = Session["lang"] == null ? null : Session["lang"].ToString();
		if(lsV != null)
		{
			if (Session["lang"] == null)
				Session.Add("lang",lsV);
			if (lsV != "")
			{
				try
				{
					Thread.CurrentThread.CurrentUICulture = new CultureInfo(lsV);
					Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(lsV);
				}
				catch(Exception)
				{
					oPers.ShowMessage("Idioma no soportado",this);
					return;
				}
			}
		}
		//Para Manejo de Idioma---------------------
    }

        /// <summary>
        /// Runs before Page_Load, so the culture from Session["lang"] is already set when controls
        /// and dates are handled; an unknown culture name only shows a message.
        /// </summary>
        protected override void InitializeCulture()
        {
            //Idioma
            string lsV = Session["lang"] == null ? null : Session["lang"].ToString();
            if (lsV != null)
            {
                if (lsV != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(lsV);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(lsV);
                    }
                    catch (Exception)
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }

        }

        /// <summary>
        /// The union adds a blank entry with value 0, and sorting by name puts it first, so no
        /// priority is selected by default and 0 still passes the integer check when saving.
        /// </summary>
        private void LlenaComboOrdenprioridad()
        {
            string ls = "select  Id_Prioridad,Pri_Nombre from Fh_Gestion..FH_Prioridad Union Select 0,'' order by Pri_Nombre";
            cmbPrioridad.DataTextField = "Pri_Nombre";
            cmbPrioridad.DataValueField = "Id_Prioridad";
            cmbPrioridad.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, ls).DefaultView;
            // This DataBind is the page-level one, so it binds every bound control on the page,
            // not just this combo.
            DataBind();
        }

        private void LlenaComboEstatus()
        {
            // Only status ids 1, 2 and 3 are offered, and this query always runs against the
            // FH_Gestion database instead of lsBase.
            string ls = "select Id_estatus,Est_Nombre  from FH_Gestion..Fh_estatus where id_estatus in (1,2,3)";
            cmbEstatus.DataTextField = "Est_Nombre";
            cmbEstatus.DataValueField = "Id_estatus";
            cmbEstatus.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, "FH_Gestion", ls).DefaultView;
            DataBind();
        }

        private void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            int li;
            string ls, ls1, lsSql, ls2, fentrega,cad;

            // An order whose selected status is "3" cannot be saved; LLenaObjetos also hides the
            // save button for an order loaded with that status.
            if (cmbEstatus.SelectedValue.ToString() == "3")
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_OrdenProcesada", CBO_Mensajes), this);
                return;
            }

            if (da_FechaEntrega.EditText.ToString().Trim() == "")
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_FechaEnt", CBO_Mensajes), this);
                return;
            }

            // These values go into the SQL text unquoted, so each must be made up only of digits.
            if (!EsEntero(cmbEstatus.SelectedValue) || !EsEntero(cmbPrioridad.SelectedValue) || !EsEntero(cmbHoraEntrega.SelectedValue) || !EsEntero(cmbMinutosEntrega.SelectedValue))
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_Guardar", CBO_Mensajes), this);
                return;
            }

            // Builds yyyyMMdd followed by the hour and minute values as they stand: month 3, day
            // 5, hour 15 and minute 7 give "…0305 15:7".
            fentrega = da_FechaEntrega.Year.ToString() + da_FechaEntrega.Month.ToString().PadLeft(2, '0') + da_FechaEntrega.Day.ToString().PadLeft(2, '0') + " " + cmbHoraEntrega.SelectedValue.ToString() + ":" + cmbMinutosEntrega.SelectedValue.ToString();
            // Arguments are passed by position; observations are trimmed, upper-cased and have
            // single quotes doubled so they stay inside their SQL string literal.
            li = principal.SSQL(lsServidor,lsBase," Sp_WebOrdenCompraCabEdit " + lsOrden + ",2," + cmbEstatus.SelectedValue.ToString() + "," + lsIdPersona + ",'','" + Ed_Obs.Text.Trim().ToUpper().Replace("'", "''") + "',0," + Session["Id_Incidencia"].ToString() + ",'','" + fentrega + "',"+cmbPrioridad.SelectedValue.ToString()+","+Session["Id_Almacen"].ToString());
            // A return of 0 shows the Err_Guardar message and stops; any other value shows the
            // Err_NoGuardar message.
            if (li == 0)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_Guardar", CBO_Mensajes), this);
                return;
            }
            else
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_NoGuardar", CBO_Mensajes), this);
            }
        }

        /// <summary>
        /// With NumberStyles.None only plain digits are accepted, so an empty string, a sign,
        /// spaces or a decimal point all return false.
        /// </summary>
        private static bool EsEntero(string valor)
        {
            long n;
            return long.TryParse(valor, NumberStyles.None, CultureInfo.InvariantCulture, out n);
        }

        private void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Response.Redirect("FH_OrdenCompraCab.aspx");
        }

        /// <summary>
        /// Fills the controls from the order's row; with no matching row the controls keep their
        /// defaults and Id_Almacen is not put in Session.
        /// </summary>
        private void LLenaObjetos()
        {
            DataTable ldt;
            string ls, ls1, lsSql,laux,laux1,laux2,laux3,cad,fentrega;
            int iz;
            ListItem click=null; 

            // Casting a datetime to char uses SQL Server's default "mon dd yyyy hh:miAM" layout,
            // so characters 13–14 hold the space-padded 12-hour hour, 16–17 the minutes and 18–19
            // AM or PM.
            ls= " Select Oco_Orden, "+
				   " Id_Estatus,Cast(Oco_FechaSolEntrega as Char(11)) Fentrega, "+   		  
 				  " Substring(Cast(Oco_FechaSolEntrega as Char(20)),13,2) Hentrega,"+
				  " Substring(Cast(Oco_FechaSolEntrega as Char(20)),16,2) Mentrega, "+ 
				  " Substring(Cast(Oco_FechaSolEntrega as Char(20)),18,2) entregatt, "+
				  " Oco_Observaciones,Id_prioridad,a.Almacen,a.Descripcion "+ 
				  " From "+lsBase+"..OrdenCompra o "+
				  " Inner Join Almacen a On a.Almacen = o.Almacen "+
				  " Where Id_OrdenCompra = "+lsOrden; 
            ldt = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, ls);
            if (ldt.Rows.Count > 0)
            {
                // The first 11 characters hold "mon dd yyyy", which is parsed with the invariant
                // culture.
                da_FechaEntrega.Date = DateTime.Parse(ldt.Rows[0]["Fentrega"].ToString().Trim(), CultureInfo.InvariantCulture);
                laux=ldt.Rows[0]["Hentrega"].ToString().Trim();
                // Converts to a 24-hour value: "3" with PM gives 15, 12 PM gives 24, which is set
                // back to 12, and 12 AM becomes 0.
                if(ldt.Rows[0]["entregatt"].ToString().Trim()=="PM") 
                {
                    laux = Convert.ToString(12+Convert.ToInt32(ldt.Rows[0]["Hentrega"].ToString().Trim()));
                    if(laux =="24")
                    {
						laux = "12";
                    }
                }
                else if(laux == "12")
                {
					laux = "0";
                }
				cmbHoraEntrega.ClearSelection();
				// The hour combo must contain an item with this value, because FindByValue returns
				// null when none matches.
				cmbHoraEntrega.Items.FindByValue(laux).Selected=true;
				// Going through an integer drops the leading zero, so "07" becomes "7" to match
				// the minute item's value.
				laux1 = Convert.ToString(Convert.ToInt32(ldt.Rows[0]["Mentrega"].ToString().Trim()));
               	cmbMinutosEntrega.ClearSelection();
				cmbMinutosEntrega.Items.FindByValue(laux1).Selected=true;
                Ed_Orden.Text = ldt.Rows[0]["Oco_Orden"].ToString().Trim();
                cmbEstatus.ClearSelection();
                cmbEstatus.Items.FindByValue(ldt.Rows[0]["Id_Estatus"].ToString().Trim()).Selected = true;
                imgGuarda.Visible = (ldt.Rows[0]["Id_Estatus"].ToString().Trim() !=  "3");
                Ed_Obs.Text = ldt.Rows[0]["Oco_Observaciones"].ToString().Trim();
                cmbPrioridad.ClearSelection();
                // Priority is selected only when a matching item exists, so an id missing from
                // FH_Prioridad leaves the blank entry selected.
                if(cmbPrioridad.Items.FindByValue(ldt.Rows[0]["Id_Prioridad"].ToString().Trim())!= null)
                {
                	cmbPrioridad.Items.FindByValue(ldt.Rows[0]["Id_Prioridad"].ToString().Trim()).Selected = true;
                }
                Ed_Almacen.Text = ldt.Rows[0]["Descripcion"].ToString().Trim();
                // The save handler sends this warehouse id to the stored procedure, so saving
                // depends on this load having run first.
                Session.Add("Id_Almacen",ldt.Rows[0]["Almacen"].ToString().Trim());
            }

        }


    }
}
