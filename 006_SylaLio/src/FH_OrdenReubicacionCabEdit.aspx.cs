/*
 * Creates or edits one header row of ordenreubicacioncab, holding a warehouse, a reference and
 * observations. Page_Load copies connection, user, action and entity values from session, loads
 * the page's messages, and hides the save button for some statuses. On the first request it fills
 * the warehouse list and, in EDIT, loads the stored header into the controls. Saving validates the
 * input and calls Sp_WebOrdenReubicacionCabEdit through principal.SSQL, then switches
 * Session["Accion"] to EDIT on success. The detail button hands the warehouse and id to the frames
 * page through session.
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

namespace SylaLio
{
public partial class FH_OrdenReubicacionCabEdit : System.Web.UI.Page
{
    protected HtmlForm form1;
    protected Label lbTitulo;
    protected Label lbReubicacion;
    protected Label lbIncidencia;
    protected TextBox txtIncidencia;
    protected Label lbAlmacen;
    protected DropDownList cmbAlmacen;
    protected Label lbReferencia;
    protected TextBox txtReferecia;
    protected Label lbObservaciones;
    protected TextBox txtObservaciones;
    protected ImageButton imgRegresar;
    protected ImageButton imgGuarda;
    protected ImageButton imgPartidas;
    protected DropDownList CBO_Mensajes;

    string strSQL = "";
    string connectionString = "";
    string lsServidor, lsBase, lsIdPersona, lsAccion, lsOrden, lsEntidad, lsIncidencia;
    System.Data.DataSet ds = null;
    /// <summary>
    /// Used for list queries (Sentencia then BuscaInfo) and for messages; Page_Load sets its
    /// Servidor and DataBase before any query here runs.
    /// </summary>
    clsPersLorraVio oPers = new clsPersLorraVio();
    clsMensajes oMensajes = new clsMensajes();
    //----------------------------Eventos-------------------
    protected void Page_Load(object sender, EventArgs e)
    {
        // Each session read calls ToString, so a missing key throws here; the page depends on
        // earlier pages having set all of these keys.
        oPers.Servidor = Session["sServidor"].ToString();
        oPers.DataBase = Session["sBase"].ToString().Trim();
        lsServidor = Session["sServidor"].ToString();
        lsBase = Session["sBase"].ToString();
        lsIdPersona = Session["Id_persona"].ToString();
        lsAccion = Session["Accion"].ToString();
        lsEntidad = Session["Entidad"].ToString().Trim();

        
        oMensajes.Idioma = Session["lang"].ToString();
        oMensajes.Pagina = "FH_OrdenReubicacionCabEdit";
        oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);

        //Ocultar boton de guardar cuando la orden se encuentra procesa
        if (Session["Status"].ToString().Trim() == "PROCESADA" || Session["Status"].ToString().Trim()=="PROCESSED" || ((Session["Status"].ToString().Trim() == "CANCELADA"|| Session["Status"].ToString().Trim()=="CANCELED") && lsAccion=="EDIT"))
        {
            // Runs on every request, postbacks included. Processed orders lose the save button in
            // any action; canceled orders lose it only in EDIT. Status is trimmed and matched in
            // both its Spanish and English spelling.
            imgGuarda.Visible = false;            
        }


        if (!IsPostBack)
        {
            // The list must be filled before LLenaObjetos, which selects the stored warehouse by
            // its display text.
            CargaAlmacen(cmbAlmacen);
            if (lsAccion == "EDIT")
            {
                // Save still sends cmbAlmacen.SelectedValue, so in EDIT it sends the warehouse
                // LLenaObjetos selected.
                cmbAlmacen.Enabled = false;
                LLenaObjetos();
            }
            if (lsAccion == "EDIT")
                imgPartidas.Visible = true;
            else
                imgPartidas.Visible = false;

        }
        // Culture is applied again after InitializeCulture; a culture name that .NET does not
        // recognise throws, and the catch shows a message instead.
        string lang = Session["lang"].ToString();
        if (lang != null)
        {
            if (Session["lang"] == null)
                Session.Add("lang", lang);
            if (lang != "")
            {
                try
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);
                    System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lang);
                }
                catch
                {
                    oPers.ShowMessage("Idioma no soportado",this);
                }
            }
        }

    }
    /// <summary>
    /// Runs before control events, so values are parsed and formatted in the session language. The
    /// UI culture takes the name as given, while CurrentCulture gets a specific culture built from
    /// that name.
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

                }
            }
        }
    }

    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
        // OnInit runs before Page_Load. The server and database come from session and the
        // credentials come from the appSettings keys UsuarioBaseDatos and ContrasenaBaseDatos.
        // Only LLenaObjetos uses this string; other queries go through oPers.
        connectionString = "server='" + Session["sServidor"].ToString().Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim() + "'";
    }
  
    private void InitializeComponent()
    {

    }
    /// <summary>
    /// Each item shows trimmed description and city joined by "-", for example "Central" and
    /// "Monterrey" give "Central-Monterrey". Items are sorted by that text and carry the almacen
    /// code as value. "Sel." with value "0" is appended last and selected; imgGuarda_Click treats
    /// that value as no choice.
    /// </summary>
    private void CargaAlmacen(DropDownList ocboDatos)
    {
        oPers.Sentencia = "SELECT almacen, rtrim(descripcion)+'-'+rtrim(ciudad) descripcion FROM almacen order by 2";
        ds = oPers.BuscaInfo();
        ocboDatos.DataTextField = "descripcion";
        ocboDatos.DataValueField = "almacen";
        ocboDatos.DataSource = ds.Tables[0].DefaultView;
        ocboDatos.DataBind();
        ocboDatos.ClearSelection();
        System.Web.UI.WebControls.ListItem nuevo = new System.Web.UI.WebControls.ListItem("Sel.", "0");
        nuevo.Selected = true;
        ocboDatos.Items.Add(nuevo);
    }
    protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
    {
        // A blank id is sent as "0"; on INSERT the text box is then overwritten with the id read
        // back after the call.
        if (txtIncidencia.Text == "")
        {
            txtIncidencia.Text = "0";
        }

        if (cmbAlmacen.SelectedValue == "0")
        {
            oPers.ShowMessage("Debes de Seleccionar el Almacen",this);
            return;

        }
        if (txtReferecia.Text == "")
        {
            oPers.ShowMessage("Es necesario el campo de Referencia",this);
            return;
        }

        // Holds the SSQL result; only 0 counts as saved in both checks below.
        int num;
        if (Session["Accion"].ToString() == "INSERT")
        {
            // Arguments in order: id, warehouse, reference, observations, person, entity. Text
            // values are wrapped in quotes with embedded quotes doubled; warehouse, person and
            // entity are placed without quotes.
            num = principal.SSQL(lsServidor, lsBase, " Sp_WebOrdenReubicacionCabEdit '" + txtIncidencia.Text.Replace("'", "''") + "'," + cmbAlmacen.SelectedValue + ",'" + txtReferecia.Text.Replace("'", "''") + "','" + txtObservaciones.Text.Replace("'", "''") + "'," + Session["id_Persona"].ToString()+","+Session["Entidad"].ToString());
            if(num==0)
            {
                oPers.ShowMessage("Datos Guardados",this);
                Session["Accion"] = "EDIT";

                ///Obtengo el ID generado
                oPers.Sentencia = "Select top 1 * from ordenreubicacioncab where id_persona=" + Session["id_Persona"].ToString() + " order by 1 desc ";
                // Takes this user's header with the highest first-column value to read the id the
                // insert produced; if no row comes back, Rows[0] throws.
                ds = oPers.BuscaInfo();


                txtIncidencia.Text = ds.Tables[0].Rows[0]["id_incidencia"].ToString().Trim();

                imgPartidas.Visible = true;
            }
            else
            {
                oPers.ShowMessage("Datos no Guardados", this);
            }
           
        }

        else
        {
            num = principal.SSQL(lsServidor, lsBase, " Sp_WebOrdenReubicacionCabEdit '" + txtIncidencia.Text.Replace("'", "''") + "'," + cmbAlmacen.SelectedValue + ",'" + txtReferecia.Text.Replace("'", "''") + "','" + txtObservaciones.Text.Replace("'", "''") + "'," + Session["id_Persona"].ToString() + "," + Session["Entidad"].ToString());
        }
        // Runs after both branches; on a successful INSERT the message and the EDIT switch above
        // happen a second time here.
        if (num == 0)
        {
            oPers.ShowMessage("Datos Guardados",this);
            Session["Accion"] = "EDIT";
            imgPartidas.Visible = true;
        }
        else
        {
            oPers.ShowMessage("Datos no Guardados",this);
        }
    }
    protected void imgRegresar_Click(object sender, ImageClickEventArgs e)
    {
        Response.Redirect("FH_OrdenReubicacionCab.aspx");
    }
    protected void imgPartidas_Click(object sender, ImageClickEventArgs e)
    {
        // Session.Add replaces an existing value under the same key. The frames page gets the
        // warehouse code and the id as currently shown.
        Session.Add("AlmacenReu", cmbAlmacen.SelectedValue);
        Session["id_incidencia"] = txtIncidencia.Text;
        Response.Redirect("FH_OrdenReubicacionFrames.aspx");
    }





    //--------------------- Funciones ----------------
    private void LLenaObjetos()
    {
        System.Web.UI.WebControls.ListItem itmX;

        // Builds the same "description-city" text as CargaAlmacen so the warehouse can be matched
        // in the list. The id is bound as a parameter, and session keys are case-insensitive, so
        // this reads the same entry that imgPartidas_Click writes as "id_incidencia".
        System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter("Select r.*,rtrim(al.descripcion)+'-'+rtrim(al.ciudad) descripcion from  ordenreubicacioncab r with(nolock) inner join almacen al with(nolock) on al.almacen=r.OReubicacionCab_Almacen  where id_incidencia=@id_incidencia", connectionString);
        da.SelectCommand.Parameters.AddWithValue("@id_incidencia", Session["Id_Incidencia"].ToString());
        ds = new DataSet();
        da.Fill(ds);



        // With no row the controls stay empty and "Sel." stays selected from CargaAlmacen.
        if (ds.Tables[0].Rows.Count > 0)
        {

            txtIncidencia.Text = ds.Tables[0].Rows[0]["id_incidencia"].ToString().Trim();
            txtObservaciones.Text = ds.Tables[0].Rows[0]["OReubicacionCab_Observaciones"].ToString().Trim();
            txtReferecia.Text = ds.Tables[0].Rows[0]["OReubicacionCab_Referencia"].ToString().Trim();

            cmbAlmacen.ClearSelection();

            // Matching is by display text, not code; if no item matches, none is marked selected
            // and the list falls back to showing its first item.
            itmX = cmbAlmacen.Items.FindByText(ds.Tables[0].Rows[0]["descripcion"].ToString().Trim());
            if (itmX != null) itmX.Selected = true;
        }

    }



}
}
