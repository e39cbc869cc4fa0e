/*
 * Lets a user reschedule the delivery date and time of an incidence's order and give a reason. On
 * first load BuscaIncidencia reads the incidence and its order and fills the form. It also stores
 * in session the earliest date allowed and a schedule flag. The save handler checks the new date
 * against the previous one and those session values. Inside one SQL transaction it then finds the
 * linked order number, calls Sp_B2B3B3_reta and hands off to oPersCalranex.Genera3b3Reta,
 * committing only when that returns true. Message texts come from mensajes.xml, which is loaded
 * into CBO_Mensajes on each request.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Globalization;
using System.Threading;

namespace SylaLio
{
public partial class fh_incidenciaEdit : System.Web.UI.Page
{
    string strSQL = "";
    string connectionString = "";
    clsPersLorraVio oPers = new clsPersLorraVio();
    /// <summary>
    /// oBusca runs the lookup without a transaction, while oPers runs the save queries on the
    /// handler's transaction.
    /// </summary>
    clsPersLorraVio oBusca = new clsPersLorraVio();
    clsMensajes oMensajes = new clsMensajes();
    PelvaVia.Persistencia oPersCalranex = new PelvaVia.Persistencia();
    /// <summary>
    /// Set from Session["NoIncidencia"] only on the first request, and BuscaIncidencia builds its
    /// query from this field.
    /// </summary>
    int IDIncidencia;
    /// <summary>
    /// The previous delivery date, parsed from lbFecha_Anterior during save.
    /// </summary>
    DateTime fecha1;

    protected void Page_Load(object sender, EventArgs e)
    {
        oBusca.Servidor = Session["sServidor"].ToString();
        oBusca.DataBase = Session["sBase"].ToString().Trim();
        connectionString = "server='" + Session["sServidor"].ToString().Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim() + "'";
        oMensajes.Idioma = Session["lang"].ToString();
        oMensajes.Pagina = "fh_incidenciaEdit";
        // Loaded on every request, because the oMensajes.Aviso calls in the save handler look
        // their texts up in CBO_Mensajes.
        oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);

        if (!IsPostBack)
        {
            // Convert.ToInt32 turns a missing session value into 0.
            IDIncidencia = Convert.ToInt32(Session["NoIncidencia"]);
            BuscaIncidencia(IDIncidencia);
        }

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
                    oPers.ShowMessage("Idioma no soportado", this);
                    return;
                }
            }
        }
        
    }

    /// <summary>
    /// ASP.NET calls InitializeCulture early in the page life cycle, before controls are built and
    /// before Page_Load. Dates in this request are therefore parsed and formatted in the session
    /// language; Page_Load repeats the same setting.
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
    private void BuscaIncidencia(int id)
    {
        DataSet dsTemp = new DataSet();
        // Column 0 is the note and column 1 the incidence id. SERVICIO joins the trimmed procedure
        // id and priority, so procedure 18 with priority 0 gives "180". The derived table adds
        // detail rows with id_proceso 8 and the full name of the person on each.
        strSQL = "select i.inc_Nota, i.id_incidencia as Ticket, OSA_FechaSolEntrega,RTrim(Cast(I.Id_procedimiento as Char(30)))+Rtrim(Cast(Id_Prioridad as Char(2))) AS SERVICIO,Osa_Fecha ";
        strSQL = strSQL + " from fh_gestion..fh_incidencia  i";
        strSQL = strSQL + " left outer join ordensalida os on os.id_incidencia=i.id_incidencia";
        strSQL = strSQL + " inner join fh_gestion..fh_estatus e on e.id_estatus=i.id_estatus";
        strSQL = strSQL + " inner join fh_gestion..fh_procedimiento pr on pr.id_procedimiento=i.id_procedimiento";
        strSQL = strSQL + " left outer join solicitudserviciodistribucion  sd on sd.id_incidencia=i.id_incidencia";
        strSQL = strSQL + " Left Outer Join ";
        strSQL = strSQL + " ( ";
        strSQL = strSQL + " select  Id_Incidencia,Ide_FechaTermino,Rtrim(Isnull(Per_Nombre,''))+' '+Rtrim(isnull(Per_Paterno,''))+' '+Rtrim(isnull(Per_Materno,'')) Usuario ";
        strSQL = strSQL + " from Fh_Gestion..fh_incidenciadetalle dd  ";
        strSQL = strSQL + " Left Outer Join Fh_Gestion..fh_Persona pp On dd.Id_Persona = pp.Id_Persona   ";
        strSQL = strSQL + " Where id_proceso = 8 ";
        strSQL = strSQL + " ) ff On ff.id_incidencia = i.Id_Incidencia ";
        strSQL = strSQL + " where i.id_entidad=" + Session["Entidad"].ToString() + "and i.id_Incidencia =" + IDIncidencia;
        oBusca.Sentencia = strSQL;
        dsTemp = oBusca.BuscaInfo();
        if (dsTemp.Tables[0].Rows.Count > 0)
        {
            TXT_Id.Text = dsTemp.Tables[0].Rows[0][1] == System.DBNull.Value ? "" : dsTemp.Tables[0].Rows[0][1].ToString();
            // The previous date goes to TXT_FechaAnt and lbFecha_Anterior. The save handler parses
            // lbFecha_Anterior as the date the new one may not precede.
            TXT_FechaAnt.Text = lbFecha_Anterior.Text = dsTemp.Tables[0].Rows[0]["OSA_FechaSolEntrega"].ToString().Trim();
            if (dsTemp.Tables[0].Rows[0]["OSA_FechaSolEntrega"] != null && dsTemp.Tables[0].Rows[0]["OSA_FechaSolEntrega"].ToString().Trim().Length > 0)
            {
                // The text box gets only the date part, formatted by the current culture; the time
                // goes to Ed_TimeEntrega.
                da_FechaEntrega.Text = DateTime.Parse(dsTemp.Tables[0].Rows[0]["OSA_FechaSolEntrega"].ToString().Trim()).ToShortDateString();
            }
            else
                da_FechaEntrega.Text = "";
            TXT_Motivo.Text = dsTemp.Tables[0].Rows[0][0] == System.DBNull.Value ? "" : dsTemp.Tables[0].Rows[0][0].ToString();
            // Parsing the short time string yields today's date with the stored time; only Hour
            // and Minute are read back on save.
            Ed_TimeEntrega.Time = DateTime.Parse((DateTime.Parse(dsTemp.Tables[0].Rows[0]["OSA_FechaSolEntrega"].ToString())).ToShortTimeString());
            // When SERVICIO equals "180", the order's creation date is the lower bound and
            // Schedule is 1. Otherwise the bound is the moment of loading and Schedule is 0.
            // imgGuarda_Click reads both keys.
            if (dsTemp.Tables[0].Rows[0]["Servicio"].ToString() == "180")
            {
                Session.Add("FechaAltaOS", dsTemp.Tables[0].Rows[0]["Osa_Fecha"].ToString());
                Session.Add("Schedule", 1);
            }
            else
            {
                Session.Add("FechaAltaOS", DateTime.Now);
                Session.Add("Schedule", 0);
            }
        }
    }
    protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
    {
        string fecha;

        // Hour and minute are zero-padded into HH:mm, so 9 and 5 give "09:05". The result is
        // appended to the calendar date text.
        string horaentrega = Ed_TimeEntrega.Hour.ToString().Trim().PadLeft(2, '0') + ":" + Ed_TimeEntrega.Minute.ToString().Trim().PadLeft(2, '0');

        string connectionString1 = "";

        connectionString1 = "server='" + Session["sServidor"].ToString() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString() + "'";
        SqlConnection conn = new SqlConnection(connectionString1);
        // The connection and transaction open before any check. When a check fails, control falls
        // through to the Close at the end without a commit.
        conn.Open();

        SqlTransaction trans = conn.BeginTransaction();

        fecha = da_FechaEntrega.Text + " " + horaentrega;
        fecha1 = DateTime.Parse(lbFecha_Anterior.Text);
        DateTime fechanueva = DateTime.Parse(fecha);
        // Checks run in order and the first failure shows its message. First, a new date before
        // the previous one fails unless Schedule is "1". Then an empty reason fails. Last, a new
        // date before FechaAltaOS fails; that bound is the load time, or the order's creation date
        // when Schedule is "1".
        if (fecha1.CompareTo(fechanueva) > 0 && Session["Schedule"].ToString() != "1")
        {
            oPers.ShowMessage(oMensajes.Aviso("Err_Fecha", CBO_Mensajes), this);
        }
        else
            if (TXT_Motivo.Text == "")
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_Motivo", CBO_Mensajes), this);
            }
            else
                if (Session["Schedule"].ToString() != "1" && DateTime.Parse(Session["FechaAltaOS"].ToString()) > DateTime.Parse(fecha))
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_Fecha", CBO_Mensajes), this);
                }
                else
                    if (Session["Schedule"].ToString() == "1" && DateTime.Parse(Session["FechaAltaOS"].ToString()) > DateTime.Parse(fecha))
                    {
                        oPers.ShowMessage(oMensajes.Aviso("Err_Fecha", CBO_Mensajes), this);
                    }
                    else
                    {
                        // Only incidences with a row in B2B_3B11CAB have an order number to
                        // reschedule. Without one the transaction is rolled back and the handler
                        // returns.
                        strSQL = "SELECT C3B11_SOHOrderNumber FROM B2B_3B11CAB  WHERE (Id_Incidencia = " + Session["NoIncidencia"].ToString() + ")";
                        oPers.Sentencia = strSQL;
                        
                        DataSet dsTemp = new DataSet();
                        dsTemp = oPers.BuscaInfo(trans, conn);
                        if (dsTemp.Tables[0].Rows.Count == 0)
                        {
                            oPers.ShowMessage("No se puede reprogramar una solicitud manual", this);
                            trans.Rollback();
                            conn.Close();
                            conn = null;
                            return;

                        }

                        string OrdenCompra = dsTemp.Tables[0].Rows[0]["C3B11_SOHOrderNumber"].ToString();

                        // fechaReta is the year, zero-padded month and day, a space, then HH:mm.
                        // For month 3, day 7 at 9:05 it is the year followed by "0307 09:05".
                        string fechaReta = DateTime.Parse(fecha).Year.ToString() + DateTime.Parse(fecha).Month.ToString().PadLeft(2, '0') + DateTime.Parse(fecha).Day.ToString().PadLeft(2, '0');
                        fechaReta = fechaReta.Replace(" ","0");
                        fechaReta = fechaReta + " " + DateTime.Parse(fecha).Hour.ToString().PadLeft(2,'0') + ":" +
                                DateTime.Parse(fecha).Minute.ToString().PadLeft(2, '0');

                        // Apostrophes in the order number and reason are doubled so they stay
                        // inside the quoted literals; Entidad is inserted unquoted.
                        strSQL = "Sp_B2B3B3_reta '" + OrdenCompra.Replace("'", "''") + "', " + Session["Entidad"] + ", '" + TXT_Motivo.Text.Replace("'", "''") + "', '" + fechaReta + "'";
                        oPers.Sentencia = strSQL;

                        try
                        {
                            DataSet ds_iNI = oPers.BuscaInfo(trans, conn);

                            // Gets the same connection and transaction as the procedure call. The
                            // commit happens only when it returns true; otherwise the transaction
                            // is rolled back.
                            if (oPersCalranex.Genera3b3Reta(Session["NoIncidencia"].ToString(), "RETA", conn, trans))
                            {
                                trans.Commit();
                                oPers.ShowMessage(oMensajes.Aviso("Err_Guarda", CBO_Mensajes), this);
                            }
                            else
                            {
                                trans.Rollback();
                                oPers.ShowMessage(oMensajes.Aviso("Err_NoGuarda", CBO_Mensajes), this);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The exception text is appended to the not-saved message, with
                            // apostrophes replaced by dashes.
                            oPers.ShowMessage(oMensajes.Aviso("Err_NoGuarda", CBO_Mensajes) + " " + ex.Message.Replace("'", "-"), this);
                        }
                        
                    }
        // Reached on every path except the missing-order return, which closes the connection
        // itself.
        conn.Close();
        conn = null;
    }

    protected void imgRegresar_Click(object sender, ImageClickEventArgs e)
    {
        Response.Redirect("FH_DetalleIncidencias.aspx");
    }




    protected void TXT_Id_TextChanged(object sender, EventArgs e)
    {

    }
}
}
