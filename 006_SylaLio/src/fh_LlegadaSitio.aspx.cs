/*
 * Records the arrival-at-site time for the ticket in Session["Noincidencia"]. On first load a
 * stored procedure decides whether arrival applies to the ticket; if it does not, the save button
 * is hidden. Otherwise the page shows the ticket's identifier and the start time of process 13,
 * kept in lbFecha_Anterior. Saving has two checks: the entered date and time must not be earlier
 * than that start, and the database must still show process 13 as started. If both pass, one SQL
 * batch closes process 13 and opens the next process returned by ObtieneSigIDproceso, using the
 * same timestamp for both.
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
public partial class fh_LlegadaSitio : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected HtmlForm form1;
    protected Label lbTitulo;
    protected Label lbIncidencia;
    protected Label lbId;
    protected TextBox TXT_Id;
    protected Label Label1;
    protected TextBox txtOrden;
    protected Label Label2;
    protected Westwind.Web.Controls.jQueryDatePicker dtFechaLlegadaSitio;
    protected Label lbMotivo;
    protected TMSWebControls.AdvTimeEdit Ed_HorallegadaSitio;
    protected ImageButton imgRegresar;
    protected ImageButton imgGuarda;
    protected DropDownList CBO_Mensajes;
    protected Label lbFecha_Anterior;

    string lsIncidencia = "";


    clsPersLorraVio oPers = new clsPersLorraVio();

    //------------------ EVENTOS ------------------------
    protected void Page_Load(object sender, EventArgs e)
    {
        oPers.Servidor = Session["sServidor"].ToString();
        oPers.DataBase = Session["sBase"].ToString();

        // This is refreshed on every request, postbacks included.
        TXT_Id.Text = Session["Noincidencia"].ToString();
        if (!this.Page.IsPostBack)
        {
            //valida si el proceso de entrega aplica para el tipo de ticket que estan dando seguimiento
            oPers.Sentencia = "fh_gestion..sp_WebValidaProcesoLLegadaaSitio " + Session["Noincidencia"].ToString();
            DataSet aplica = oPers.BuscaInfo();

            // Only the first column of the first row is read, and 0 means arrival does not apply.
            // Returning here leaves the date, order and start-time fields unfilled.
            if (int.Parse(aplica.Tables[0].Rows[0][0].ToString()) == 0)
            { oPers.ShowMessage("No es necesario registrar llegada a sitio para el ticket " + Session["Noincidencia"].ToString(),this); imgGuarda.Visible = false; return; }

            // The default date is today, in the short date format of the current culture. The same
            // format is parsed back when saving.
            dtFechaLlegadaSitio.Text = DateTime.Now.ToShortDateString();
            oPers.Sentencia = "Select * from fh_Gestion..fh_incidencia where id_incidencia=" + Session["Noincidencia"].ToString();
            DataSet ds = oPers.BuscaInfo();
            if (ds.Tables[0].Rows.Count > 0)
            {
                txtOrden.Text = ds.Tables[0].Rows[0]["inc_Identificador"].ToString();
                TXT_Id.Text = Session["Noincidencia"].ToString();

                //primero obtenemos la fecha de inicio
                oPers.Sentencia = "select ide_Fechainicio from fh_gestion..fh_incidenciadetalle where id_incidencia=" + Session["Noincidencia"].ToString() + " and id_proceso =13";
                // Process 13 is the step whose start marks the beginning of the arrival stage. If
                // no row comes back, lbFecha_Anterior stays empty and saving stays enabled.
                ds = oPers.BuscaInfo();


                if (ds.Tables[0].Rows.Count > 0)
                {
                    if (ds.Tables[0].Rows[0]["ide_Fechainicio"] != DBNull.Value)
                    {
                        // This label text doubles as the lower bound checked in imgGuarda_Click.
                        // It survives postbacks through view state.
                        lbFecha_Anterior.Text = ds.Tables[0].Rows[0]["ide_Fechainicio"].ToString();
                    }
                    else
                    {
                        lbFecha_Anterior.Text = "";

                        oPers.ShowMessage("Aun no se ha iniciado el proceso de llegada a cliente",this);
                        // The button is disabled rather than hidden, so it stays visible while the
                        // missing start is reported.
                        imgGuarda.Enabled = false;
                    }
                }
            }

        }





    }



    //---------------- ACCIONES --------------------
    protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
    {
        //Obtenemos la hora
        string hora = "";
        // The time is built as HH:mm; for example, hour 9 and minute 5 give "09:05".
        hora = Ed_HorallegadaSitio.Hour.ToString().PadLeft(2, '0') + ":" + Ed_HorallegadaSitio.Minute.ToString().PadLeft(2, '0');


        // An empty label skips the check. Otherwise both values are parsed with the current
        // culture. For example, a start at 14:30 and an entry of 14:00 on the same day is
        // rejected.
        if (lbFecha_Anterior.Text != "" && DateTime.Parse(dtFechaLlegadaSitio.Text + " " + hora) < DateTime.Parse(lbFecha_Anterior.Text))
        {
            oPers.ShowMessage("La fecha proporcionada no debe ser menor a la del inicio de llegada a sitio",this);
            return;
        }
        else
        {
            //primero verificaremos que no sea la partida 1, y que haya sido iniciada y guardada como tal.
            oPers.Sentencia = "select Ide_FechaInicio FROM fh_gestion..fh_incidenciadetalle where id_incidencia=" + Session["Noincidencia"].ToString() + " and id_proceso=13 and not Ide_FechaInicio is null";
            // The start is checked again in the database rather than trusting the label, because
            // only a non-null start counts.
            DataSet Primero = oPers.BuscaInfo();
            if (Primero.Tables[0].Rows.Count > 0)
            {
                // Formatting as yyyyMMdd with the invariant culture gives SQL Server an
                // unambiguous date. Style 112 turns it back into the same eight characters, and "
                // HH:mm" is then appended.
                string fecha = DateTime.Parse(dtFechaLlegadaSitio.Text).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);

                // @sigProc receives the process that follows 13 for this incident. Each update
                // only fills a column that is still null. That is why a second save changes no
                // rows and lands in the "already updated" message.
                oPers.Sentencia = "declare @SigProc int;select @sigProc=fh_gestion.dbo.ObtieneSigIDproceso(" + Session["Noincidencia"].ToString() + ",13) ; update fh_gestion..fh_incidenciadetalle set " +
                    "ide_fechatermino=convert(char(8), convert(datetime,'" + fecha + "'),112) + ' " + hora + "',id_aplicacion=6,id_persona=" + Session["id_persona"].ToString() + " where id_incidencia=" + Session["Noincidencia"].ToString() +
                    " and Ide_Fechatermino is null and id_proceso=13;" +

                    "update fh_gestion..fh_incidenciadetalle set Ide_FechaInicio=convert(char(8), convert(datetime,'" + fecha + "'),112) + ' " + hora + "',id_aplicacion=6,id_persona=" + Session["id_persona"].ToString() + " where id_incidencia=" + Session["Noincidencia"].ToString() +
                    " and Ide_FechaInicio is null and id_proceso=@sigProc";
                // Any result above zero counts as success. Anything else means both target columns
                // were already filled.
                if (oPers.Ejecuta() >0)
                {
                    oPers.ShowMessage("Llega a sitio registrado satisfactoriamente",this);
                }
                else
                {
                    oPers.ShowMessage("Este ticket ya fue actualizado",this);
                }

            }
            else
            {
                oPers.ShowMessage("Ticket no se ha inciado su proceso de entrega a cliente",this);
            }
        }
    }



    protected void imgRegresar_Click(object sender, ImageClickEventArgs e)
    {
        // Leaves the page without saving.
        Response.Redirect("fh_detalleincidencias.aspx");
    }
}
}
