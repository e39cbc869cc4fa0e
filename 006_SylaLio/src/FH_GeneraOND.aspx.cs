/*
 * Lets a user close the service ticket held in session, either as a delivered POD or as not
 * delivered with a reason, and sends the matching notification emails. Page_Load copies the ticket
 * and order numbers from session, and on the first request reads the committed delivery date, the
 * delivery start time and the contact, then loads the reason list. imgGuarda_Click checks the
 * entered date and reason, then opens its own SQL connection and transaction. It either
 * regenerates an existing POD/NOTDELV file or hands the ticket to TerminaServicio. After a
 * successful close it mails a summary and, for one entity and procedure, a long-distance follow-up
 * alert.
 */
namespace SylaLio
{
    using CrystalDecisions.CrystalReports.Engine;
    using CrystalDecisions.Shared;
    using SelroLin;
    using PelvaVia;
    using System;
    using System.Data;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class FH_GeneraOND : Page
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected Label lbContacto;
        protected Label Label1;
        protected Label lbFechaEntrega;
        protected Label lbHoraEntrega;
        protected Label lbIncidencia;
        protected Label lbId;
        protected Label lbMotivo;
        protected Label lbTitulo;
        protected Label lbFecha_Anterior;
        protected Label lbFechaSolEntrega;
        protected TextBox TXT_Id;
        protected TextBox txtOrden;
        protected TextBox ed_Contacto;
        protected Westwind.Web.Controls.jQueryDatePicker dtFechaEntrega;
        protected DropDownList cboMotivoNoEntrega;
        protected DropDownList CBO_Mensajes;
        protected ImageButton imgRegresar;
        protected ImageButton imgGuarda;
        /// <summary>
        /// Runs every query and shows page messages. Page_Load sets its Servidor and DataBase from
        /// session on each request, before imgGuarda_Click or CaragaCboEstatus uses it.
        /// </summary>
        private clsPersLorraVio oPers = new clsPersLorraVio();
        private Persistencia oPelvaVia = new Persistencia();
        /// <summary>
        /// Closes a ticket through ProcesaTicket. imgGuarda_Click sets all its properties,
        /// including the open connection and transaction, just before that call.
        /// </summary>
        private TerminaServicio oTermina = new TerminaServicio();
        /// <summary>
        /// SQL text shared by CaragaCboEstatus and imgGuarda_Click. Each use starts it over with a
        /// fresh assignment, so nothing carries between calls.
        /// </summary>
        private string strSQL = "";
        protected TMSWebControls.AdvTimeEdit Ed_HoraEntrega;

        /// <summary>
        /// Fills cboMotivoNoEntrega with a "Sel." entry valued -1, then one item per status row,
        /// with est_nombre as the text and id_estatus as the value. It only appends and never
        /// clears, so it must run once per page life; Page_Load calls it only on the first request.
        /// </summary>
        private void CaragaCboEstatus()
        {
            this.strSQL = "selecT s.id_estatus,est_nombre from fh_gestion..fh_estatus s with (nolock)";
            this.strSQL = this.strSQL + " inner join fh_gestion..fh_estatusentidad  se with (nolock) on s.id_estatus=se.id_estatus";
            // SQL applies AND before OR. A row qualifies when it belongs to the session entity, is
            // not status 16 and has type 3, or when it has a null id_persona and type 3, whatever
            // its entity. Order by 1 sorts by id_estatus.
            this.strSQL = this.strSQL + " where se.id_entidad=" + base.Session["entidad"].ToString() + " and s.id_Estatus!=16 and est_tipo=3  or ( s.id_persona is null and est_tipo=3) order by 1";
            this.oPers.Sentencia = this.strSQL;
            DataSet estatus = this.oPers.BuscaInfo();
            // imgGuarda_Click tests for the -1 value and refuses to save while it is selected.
            ListItem item = new ListItem("Sel.", "-1");
            this.cboMotivoNoEntrega.Items.Add(item);
            foreach (DataRow row in estatus.Tables[0].Rows)
            {
                item = new ListItem();
                item.Text = row["est_nombre"].ToString();
                item.Value = row["id_estatus"].ToString();
                this.cboMotivoNoEntrega.Items.Add(item);
            }
            item = null;
        }

        /// <summary>
        /// Saves the close-out, but only when the entered date and time are not earlier than
        /// lbFecha_Anterior and a real reason is chosen. Every query up to the commit shares one
        /// connection and transaction. ProcesaTicket, the server-time read and the last-process
        /// read therefore see each other's uncommitted writes.
        /// </summary>
        protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
        {
            string strServidor = "";
            string strConexion = "";
            IDbConnection cnn = null;
            IDbTransaction transaction = null;
            // The picker text is joined with the time control's zero-padded hour and minute and
            // parsed with the current culture. For example, 9 h 5 min adds " 09:05" after the
            // date. lbFecha_Anterior holds the delivery start time that Page_Load read.
            if (DateTime.Parse(dtFechaEntrega.Text + " " + this.Ed_HoraEntrega.Hour.ToString().PadLeft(2, '0') + ":" + this.Ed_HoraEntrega.Minute.ToString().PadLeft(2, '0')) < DateTime.Parse(this.lbFecha_Anterior.Text))
            {
                this.oPers.ShowMessage("La fecha proporcionada no es correcta", this);
            }
            else if (this.cboMotivoNoEntrega.SelectedValue == "-1")
            {
                this.oPers.ShowMessage("Debe seleccionar una opcion valida", this);
            }
            else
            {
                strServidor = base.Session["sServidor"].ToString();
                // Connection string uses the session server and database names, with the login
                // taken from the UsuarioBaseDatos and ContrasenaBaseDatos appSettings keys.
                strConexion = "server='" + base.Session["sServidor"].ToString() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + base.Session["sBase"].ToString() + "'";
                cnn = new System.Data.SqlClient.SqlConnection(strConexion);
                cnn.Open();
                // The file generators, oTermina and the follow-up reads all receive this
                // transaction. Commit or Rollback below decides whether their writes stay.
                transaction = cnn.BeginTransaction();
                // With no ticket in session, nothing is queried and the method only closes the
                // connection.
                if (base.Session["NoIncidencia"] != null)
                {
                    string ticket = base.Session["NoIncidencia"].ToString().Trim();
                    string motivo = "";
                    if (this.cboMotivoNoEntrega.SelectedItem.Value != "-1")
                    {
                        // A reason id above 1 passes its display text as motivo, while id 1 leaves
                        // motivo empty. An empty motivo later selects the "seguimiento incorrecto"
                        // alerts instead of the cancellation ones.
                        if (int.Parse(this.cboMotivoNoEntrega.SelectedItem.Value) > 1)
                        {
                            motivo = this.cboMotivoNoEntrega.SelectedItem.Text.Trim();
                        }
                        else
                        {
                            motivo = "";
                        }
                    }
                    else
                    {
                        this.oPers.ShowMessage("Seleccione un motivo", this);
                        return;
                    }

                    // Looks for an existing 3B3 header for this incident marked POD or NOTDELV. If
                    // one is found the ticket is not closed again and only the file is rebuilt.
                    this.strSQL = "select * from b2b_3b3cab where id_incidencia=" + base.Session["NoIncidencia"].ToString().Trim() + " and (c3b3_SSHShipDescription='POD' or c3b3_SSHShipDescription='NOTDELV')";
                    this.oPers.Sentencia = this.strSQL;
                    DataSet tablesDs = this.oPers.BuscaInfo(transaction, cnn);
                    if (tablesDs.Tables[0].Rows.Count > 0)
                    {
                        // Only the first matching row decides the branch. POD rebuilds from the
                        // order number with code "DPD". The commit and early return happen only
                        // when the generator returns true.
                        if (tablesDs.Tables[0].Rows[0]["c3b3_SSHShipDescription"].ToString().Trim() == "POD")
                        {
                            if (this.oPelvaVia.Genera3b3POD(this.txtOrden.Text.Trim(), "DPD", cnn, transaction))
                            {
                                this.oPers.ShowMessage("Archivo generado", this);
                                transaction.Commit();
                                tablesDs = null;
                                cnn.Close();
                                return;
                            }
                        }
                        else if (tablesDs.Tables[0].Rows[0]["c3b3_SSHShipDescription"].ToString().Trim() == "NOTDELV")
                        {
                            // NOTDELV rebuilds from the incident number, not the order, with code
                            // "OND".
                            if (this.oPelvaVia.Genera3b3OND(base.Session["NoIncidencia"].ToString().Trim(), "OND", cnn, transaction))
                            {
                                this.oPers.ShowMessage("Archivo generado", this);
                                transaction.Commit();
                                tablesDs = null;
                                cnn.Close();
                                return;
                            }
                        }
                    }
                    else
                    {
                        // No earlier 3B3 header exists, so the ticket is closed now. oTermina gets
                        // the open connection and transaction so its writes join this unit of
                        // work.
                        this.oTermina.Servidor = strServidor;
                        this.oTermina.Coneccion = cnn;
                        this.oTermina.Transaccion = transaction;
                        this.oTermina.Motivo = motivo;
                        this.oTermina.Ticket = ticket;
                        this.oTermina.ID_Persona = base.Session["id_persona"].ToString();
                        this.oTermina.Id_Aplicacion = 6;
                        // Formats the date as yyyyMMdd HH:mm from the picker and the time control.
                        // For example, day 5 of month 3 at 9:05 gives the year followed by "0305
                        // 09:05".
                        this.oTermina.NuevaFechaPOD = DateTime.Parse(dtFechaEntrega.Text).Year.ToString() + DateTime.Parse(dtFechaEntrega.Text).Month.ToString().PadLeft(2, '0') + DateTime.Parse(dtFechaEntrega.Text).Day.ToString().PadLeft(2, '0') + " " + this.Ed_HoraEntrega.Hour.ToString().PadLeft(2, '0') + ":" + this.Ed_HoraEntrega.Minute.ToString().PadLeft(2, '0');
                        this.oTermina.ContactoPOD = this.ed_Contacto.Text.Trim();
                        this.oTermina.CodigoAlerta = "FHWebApp";
                        // If ProcesaTicket returns false, the else branch rolls the transaction
                        // back and only oTermina.Resultado is shown.
                        if (this.oTermina.ProcesaTicket())
                        {
                            // The server clock and the last process data are read inside the
                            // transaction, so they already reflect the close just made.
                            this.oPers.Sentencia = "select getdate()";
                            DataSet horaServidor = this.oPers.BuscaInfo(transaction, cnn);
                            this.oPers.Sentencia = "select i.id_estatus, max(ide_fechatermino) as UltimaFecha,est_Nombre  from fh_gestion..fh_incidencia i ";
                            this.oPers.Sentencia = this.oPers.Sentencia + " inner join fh_gestion..fh_incidenciadetalle  ide  on ide.id_incidencia=i.id_incidencia";
                            this.oPers.Sentencia = this.oPers.Sentencia + " inner join Fh_gestion..fh_estatus est on est.id_estatus=i.id_estatus";
                            // The subquery picks the id_proceso of the detail row with the highest
                            // ide_secuencia. max(ide_fechatermino) is then taken over that process
                            // only, grouped by the incident's status.
                            this.oPers.Sentencia = this.oPers.Sentencia + " where i.id_incidencia=" + ticket + "and id_proceso in (select top 1 id_proceso from fh_gestion..fh_incidenciadetalle where id_incidencia=" + ticket + " order by ide_secuencia desc)";
                            this.oPers.Sentencia = this.oPers.Sentencia + " group by i.id_estatus,est_Nombre";
                            DataSet ultimoProceso = this.oPers.BuscaInfo(transaction, cnn);
                            // Labels are aligned with tabs and lines end with a carriage return.
                            // Row 0 of both result sets is read without a count check.
                            string body = "Ticket\t\t\t" + this.TXT_Id.Text + "\r\r";
                            body = ((((((((body + "Orden\t\t\t" + this.txtOrden.Text.Trim() + "\r") + "Contacto\t\t" + this.ed_Contacto.Text.Trim() + "\r") + "Fecha Entrega\t\t" + dtFechaEntrega.Text + "\r") + "Hora Entrega\t\t"
                                + this.Ed_HoraEntrega.Hour.ToString().PadLeft(2, '0') + ":" + this.Ed_HoraEntrega.Minute.ToString().PadLeft(2, '0') + "\r") + "Motivo\t\t\t" + this.cboMotivoNoEntrega.SelectedItem.Text.Trim() + "\r") + "Hora servidor\t\t" + horaServidor.Tables[0].Rows[0][0].ToString() + "\r") + "Usuario\t\t\t" + base.Session["Id_persona"].ToString() + " " + base.Session["Per_Nombre"].ToString() + "\r") + "Fecha ultimo proceso\t" + ultimoProceso.Tables[0].Rows[0]["UltimaFecha"].ToString().Trim() + "\r");
                            body = body + "Estatus servicio\t" + ultimoProceso.Tables[0].Rows[0]["id_estatus"].ToString().Trim() + " " + ultimoProceso.Tables[0].Rows[0]["est_Nombre"].ToString().Trim() + "\r\r";
                            body = body + "Codigo de alerta\tGeneraWebPOD\r";
                            // The summary mail goes out before Commit. NotificaEnvioPOD catches
                            // its own errors, so a mail failure does not block the commit.
                            this.NotificaEnvioPOD(body);
                            transaction.Commit();
                            // The long-distance follow-up runs only for entity 173 and only after
                            // the commit. Its queries call BuscaInfo without the transaction.
                            if (base.Session["Entidad"].ToString() == "173")
                            {
                                // Returns the procedure only when the order's long-distance
                                // mileage is above zero, with null counted as 0.
                                this.oPers.Sentencia = "Select id_procedimiento from fH_CALRANEX..ordensalida where id_incidencia=" + base.Session["NoIncidencia"].ToString().Trim() + " and (select isnull(odi_kilometrajelongdistance,0) from fhl..ordendistribucion where id_incidencia=" + base.Session["NoIncidencia"].ToString().Trim() + ")>0";
                                DataSet procedimiento = this.oPers.BuscaInfo();
                                if (procedimiento.Tables[0].Rows.Count > 0)
                                {
                                    // Only procedure 0x12 goes on to the email-count check.
                                    if (int.Parse(procedimiento.Tables[0].Rows[0][0].ToString()) == 0x12)
                                    {
                                        // The left join yields one row with column 0 holding the
                                        // number of emails logged for the incident (0 when none)
                                        // and column 1 the mileage.
                                        this.oPers.Sentencia = "select count(c.id_incidencia) NodeCorreos,isnull(odi_kilometrajeLongDistance,0) as kilometrajeLongDistance from fhl..ordendistribucion odi  with (nolock) ";
                                        this.oPers.Sentencia = this.oPers.Sentencia + " left outer join fh_gestion..fh_correo c  with (nolock) on c.id_incidencia=odi.id_incidencia";
                                        this.oPers.Sentencia = this.oPers.Sentencia + " where odi.id_incidencia=" + ticket;
                                        this.oPers.Sentencia = this.oPers.Sentencia + " group by odi_kilometrajeLongDistance";
                                        DataSet correosLDD = this.oPers.BuscaInfo();
                                        if (correosLDD.Tables[0].Rows.Count > 0)
                                        {
                                            // Alerts only while fewer than two emails exist.
                                            // Because of this, the count tests inside the mileage
                                            // bands are always true, and motivo alone picks the
                                            // alert text.
                                            if (int.Parse(correosLDD.Tables[0].Rows[0][0].ToString()) < 2)
                                            {
                                                body = "Ticket\t\t" + this.TXT_Id.Text.Trim() + "\r\r";
                                                body = (body + "Orden\t\t\t" + this.txtOrden.Text.Trim() + "\r") + "Contacto\t\t" + this.ed_Contacto.Text.Trim() + "\r";
                                                body = body + "Usuario\t\t" + base.Session["Id_persona"].ToString() + " " + base.Session["Per_Nombre"].ToString().Trim() + "\r";
                                                body = (body + "Km\t\t\t" + correosLDD.Tables[0].Rows[0][1].ToString() + "\r") + "No. de Correos\t" + correosLDD.Tables[0].Rows[0][0].ToString().Trim() + "\r";
                                                if (motivo.Trim().Length > 0)
                                                {
                                                    body = body + "Motivo\t\t" + this.cboMotivoNoEntrega.SelectedItem.Text.Trim() + "\r";
                                                }
                                                // Mileage bands are above 120 up to 240, and above
                                                // 240. For example, 150 km with an empty motivo
                                                // appends "LDD menor a 240 Km, seguimiento
                                                // incorrecto", and 300 km with a motivo appends
                                                // "Cancelacion de LDD". 100 km adds no alert line,
                                                // yet the mail is still sent.
                                                if ((int.Parse(correosLDD.Tables[0].Rows[0][1].ToString()) > 120) && (int.Parse(correosLDD.Tables[0].Rows[0][1].ToString()) <= 240))
                                                {
                                                    if ((int.Parse(correosLDD.Tables[0].Rows[0][0].ToString()) < 2) && (motivo.Trim().Length == 0))
                                                    {
                                                        body = body + "Codigo de alerta\tLDD menor a 240 Km, seguimiento incorrecto\r";
                                                    }
                                                    else if (motivo.Trim().Length > 0)
                                                    {
                                                        body = body + "Codigo de alerta\tCancelacion de LDD";
                                                    }
                                                }
                                                if (int.Parse(correosLDD.Tables[0].Rows[0][1].ToString()) > 240)
                                                {
                                                    if ((int.Parse(correosLDD.Tables[0].Rows[0][0].ToString()) < 2) && (motivo.Trim().Length == 0))
                                                    {
                                                        body = body + "Codigo de alerta\tLDD mayor a 240 Km, seguimiento incorrecto\r";
                                                    }
                                                    else if (motivo.Trim().Length > 0)
                                                    {
                                                        body = body + "Codigo de alerta\tCancelacion de LDD";
                                                    }
                                                }
                                                // The flag is true when a reason text was kept,
                                                // which switches the recipient parameter and the
                                                // subject to the cancellation variant.
                                                this.NotificaLDDNoCorrecto(body, motivo.Trim().Length > 0);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // ProcesaTicket failed, so its writes and any made earlier on this
                            // transaction are undone.
                            transaction.Rollback();
                        }
                        // Runs after both the commit and the rollback, so the user sees
                        // ProcesaTicket's result either way.
                        this.oPers.ShowMessage(this.oTermina.Resultado, this);
                    }
                }

                // Reached on every path that did not return after a successful file generation.
                cnn.Close();
                transaction = null;
                cnn = null;
            }
        }

        // --------------------------------------------
        protected void imgRegresar_Click(object sender, ImageClickEventArgs e)
        {
            // Server.Transfer runs the detail page within the same request, so the browser's URL
            // stays on this page.
            Server.Transfer(@"fh_detalleincidencias.aspx");
        }

        // --------------------------------------------
        private void NotificaEnvioPOD(string Body)
        {
            // Sends the POD summary. It needs an ID_ServidorCorreoSMTP row for the session entity
            // and an ID_CorreoAVisoPOD row for id_persona 27, and returns without sending if
            // either is missing. The outer catch drops any exception, so the caller never sees a
            // failure.
            System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage();
            string servidorSMTP = "";
            string cuentaDestino = "";
            //Busca servidor
            try
            {
                //ID_ServidorCorreoSMTP
                this.oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_ServidorCorreoSMTP' and id_persona= " + this.Session["Entidad"].ToString();
                DataSet pSMTP = this.oPers.BuscaInfo();
                if (pSMTP.Tables[0].Rows.Count > 0)
                {
                    // Only the existence of this row matters for sending. The host actually used
                    // comes from sp_FHL_ParametrosCorreo below.
                    servidorSMTP = pSMTP.Tables[0].Rows[0][0].ToString().Trim();
                }
                else
                    return;
                //ID_CorreoAVisoPOD
                this.oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_CorreoAVisoPOD' and id_persona=27";
                pSMTP = this.oPers.BuscaInfo();
                if (pSMTP.Tables[0].Rows.Count > 0)
                {
                    cuentaDestino = pSMTP.Tables[0].Rows[0][0].ToString().Trim();
                }
                else
                    return;
                DataSet pConfig = new DataSet();
                // The stored procedure's first row supplies Servidor, Usuario, Password and
                // PuertoSMTP. Usuario serves as both the sender address and the login name.
                this.oPers.Sentencia = "EXec FH_GESTION..sp_FHL_ParametrosCorreo";
                pConfig = this.oPers.BuscaInfo();
                string cuentaOrigen = pConfig.Tables[0].Rows[0]["Usuario"].ToString().Trim();
                string cuentaEnviaEmail = cuentaDestino;
                string MAILDEST = cuentaEnviaEmail;
                // Subject carries the session database name, the ticket shown in TXT_Id and the
                // trimmed order reference.
                mail = new System.Net.Mail.MailMessage(
                    cuentaOrigen, MAILDEST,
                    "Administrador de servicios FHL." + this.Session["sBase"].ToString().Trim() + " Generacion de POD Ticket " + this.TXT_Id.Text
                    + " Referencia del cliente " + this.txtOrden.Text.Trim(), Body
                    );
                System.Net.Mail.SmtpClient cliente = new System.Net.Mail.SmtpClient(pConfig.Tables[0].Rows[0]["Servidor"].ToString().Trim());
                cliente.Credentials = new System.Net.NetworkCredential(pConfig.Tables[0].Rows[0]["Usuario"].ToString().Trim(),
                pConfig.Tables[0].Rows[0]["Password"].ToString().Trim());
                cliente.Port = int.Parse(pConfig.Tables[0].Rows[0]["PuertoSMTP"].ToString());
                // This catch keeps a send failure silent. The outer catch covers lookup failures
                // such as a missing row or a port that does not parse.
                try { 
                    cliente.Send(mail);
                    mail = null;
                }
                catch
                {
                   
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sends the same way as NotificaEnvioPOD, but the recipient parameter is read for
        /// id_persona 173. The OND flag picks both the parameter and the subject word. False uses
        /// ID_CorreoAVisoLDDMal with "Validación", and true uses ID_CorreoAvisoCancelaLDDViaOND
        /// with "Cancelacion ".
        /// </summary>
        private void NotificaLDDNoCorrecto(string Body, bool OND)
        {
            System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage();
            string servidorSMTP = "";
            string cuentaDestino = "";
            //Busca servidor
            try
            {
                //ID_ServidorCorreoSMTP
                this.oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro with (nolock) where pag_parametro ='ID_ServidorCorreoSMTP' and id_persona= " + this.Session["Entidad"].ToString();
                DataSet pSMTP = this.oPers.BuscaInfo();
                if (pSMTP.Tables[0].Rows.Count > 0)
                {
                    // As in NotificaEnvioPOD, this row only gates sending; the host comes from the
                    // stored procedure.
                    servidorSMTP = pSMTP.Tables[0].Rows[0][0].ToString().Trim();
                }
                else
                    return;

                string strOpcion = "";
                if (!OND)
                    strOpcion = "ID_CorreoAVisoLDDMal";
                else 
                    strOpcion = "ID_CorreoAvisoCancelaLDDViaOND";

                this.oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro  with (nolock) where pag_parametro ='" + strOpcion + "' and id_persona=173";
                pSMTP = this.oPers.BuscaInfo();
                if (pSMTP.Tables[0].Rows.Count > 0)
                {
                    cuentaDestino = pSMTP.Tables[0].Rows[0][0].ToString().Trim();
                }
                else
                    return;
                // strOpcion is reused here and now holds the subject word instead of the parameter
                // name.
                if (!OND)
                    strOpcion = "Validación";
                else
                    strOpcion = "Cancelacion ";

                DataSet pConfig = new DataSet();
                this.oPers.Sentencia = "EXec FH_GESTION..sp_FHL_ParametrosCorreo";
                pConfig = this.oPers.BuscaInfo();
                string cuentaOrigen = pConfig.Tables[0].Rows[0]["Usuario"].ToString().Trim();
                string cuentaEnviaEmail = cuentaDestino;
                string MAILDEST = cuentaEnviaEmail;
                mail = new System.Net.Mail.MailMessage(
                    cuentaOrigen, MAILDEST,
                    "Administrador de Servicios FHL.   " + this.Session["sBase"].ToString().Trim() + "  " + strOpcion + " LDD Ticket " + this.TXT_Id.Text, Body
                    );
                System.Net.Mail.SmtpClient cliente = new System.Net.Mail.SmtpClient(pConfig.Tables[0].Rows[0]["Servidor"].ToString().Trim());
                cliente.Credentials = new System.Net.NetworkCredential(pConfig.Tables[0].Rows[0]["Usuario"].ToString().Trim(),
                pConfig.Tables[0].Rows[0]["Password"].ToString().Trim());
                cliente.Port = int.Parse(pConfig.Tables[0].Rows[0]["PuertoSMTP"].ToString());

                // A failed send is ignored, and the outer catch absorbs lookup or parse errors, so
                // the caller continues regardless.
                try { 
                    cliente.Send(mail);
                    mail = null;
                }
                catch
                {
                }
            }
            catch
            {
            }
        }

        // --------------------------------------------
        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included. This points oPers at the session's server
            // and database before any click handler queries, and keeps TXT_Id and txtOrden
            // matching session.
            this.oPers.Servidor = base.Session["sServidor"].ToString();
            this.oPers.DataBase = base.Session["sBase"].ToString();
            this.TXT_Id.Text = base.Session["NoIncidencia"].ToString();
            this.txtOrden.Text = base.Session["No_Orden"].ToString();
            // Form values are loaded only on first display, so postbacks keep what the user
            // entered.
            if (!this.Page.IsPostBack)
            {
                // odi_fechacompromiso is aliased osa_fechasolentrega and used as the proposed
                // delivery date and time.
                this.oPers.Sentencia = "select odi_fechacompromiso osa_fechasolentrega,i.inc_fecha_alta,odi_contactodestino from fhl..ordendistribucion od with (nolock)   ";
                this.oPers.Sentencia = this.oPers.Sentencia + " inner join fh_gestion..fh_incidencia i  with (nolock)   on i.id_incidencia = od.id_incidencia ";
                this.oPers.Sentencia = this.oPers.Sentencia + " where i.id_incidencia =" + base.Session["NoIncidencia"].ToString().Trim();
                DataSet orden = this.oPers.BuscaInfo();
                if (orden.Tables[0].Rows.Count > 0)
                {
                    // If the committed date is null, the date, time and contact stay unset, no
                    // start-time check runs and the reason list is still loaded.
                    if (orden.Tables[0].Rows[0]["osa_fechasolentrega"] != DBNull.Value)
                    {
                        // The start time of process 8 becomes lbFecha_Anterior, the lower bound
                        // that imgGuarda_Click enforces on the entered date.
                        this.oPers.Sentencia = "select ide_fechainicio from fh_gestion..fh_incidenciadetalle where id_incidencia=" + base.Session["NoIncidencia"].ToString().Trim() + " and id_proceso=8";
                        DataSet inicioEntrega = this.oPers.BuscaInfo();
                        this.dtFechaEntrega.Text = DateTime.Parse(orden.Tables[0].Rows[0]["osa_fechasolentrega"].ToString()).ToShortDateString();
                        this.Ed_HoraEntrega.Time = DateTime.Parse(orden.Tables[0].Rows[0]["osa_fechasolentrega"].ToString());
                        // A missing row and a null start time both hide the save button and return
                        // before the reason list loads.
                        if (inicioEntrega.Tables[0].Rows.Count > 0)
                        {
                            if (inicioEntrega.Tables[0].Rows[0]["ide_fechainicio"] != DBNull.Value)
                            {
                                this.lbFecha_Anterior.Text = inicioEntrega.Tables[0].Rows[0]["ide_fechainicio"].ToString();
                            }
                            else
                            {
                                this.oPers.ShowMessage("No se ha iniciado el proceso de entrega a cliente", this);
                                this.imgGuarda.Visible = false;
                                return;
                            }
                        }
                        else
                        {
                            this.oPers.ShowMessage("No se ha iniciado el proceso de entrega a cliente", this);
                            this.imgGuarda.Visible = false;
                            return;
                        }
                        this.ed_Contacto.Text = orden.Tables[0].Rows[0]["odi_contactodestino"].ToString().Trim();
                        this.lbFechaSolEntrega.Text = orden.Tables[0].Rows[0]["osa_fechasolentrega"].ToString();
                    }
                }
                else
                {
                    // With no order row, saving is hidden and lbFecha_Anterior gets a fixed early
                    // value. The method returns without loading reasons.
                    this.oPers.ShowMessage("No se ha completado el proceso, por lo que no es posible terminar como no exitoso", this);
                    this.lbFecha_Anterior.Text = "01/01/1900 00:00";
                    this.imgGuarda.Visible = false;
                    return;
                }
                // Reached only when an order row exists and the start-time check either passed or
                // was skipped because the committed date is null.
                this.CaragaCboEstatus();
            }
        }

    }
}
