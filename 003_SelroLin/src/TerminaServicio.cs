/*
 * Closes out a service ticket in the database and reports the outcome. Callers fill the public
 * properties (ticket, motive, coordinates, bag, OS numbers, POD date and contact, caller ids) and
 * then call one of the two ProcesaTicket overloads, which return a success flag and leave a
 * readable message in Resultado. The parameterless overload sends every query through the shared
 * oPers helper on the Coneccion and Transaccion the caller assigned. It runs a chain of checks
 * that can register a bag, update OS numbers, close detail steps, mark the incident finished and
 * trigger document generation, e-mail and status updates. The overload that takes an account name
 * opens and owns its own connection and transaction. Both overloads change oPers's Sentencia,
 * DataBase and Servidor as they go, and iMotivo and strSQL are fields, so values left by one call
 * are still visible to the next call on the same instance.
 */
#region Using
using System;
using System.IO;
using System.Data;
using System.Net;
using System.Net.Mail;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using PelvaVia;
#endregion

namespace SelroLin
{
	public class TerminaServicio
	{

		#region Variables
		/// <summary>
		/// Backs Ticket; in the parameterless overload it is parsed with long.Parse in almost every
		/// statement, so any non-numeric ticket makes that overload throw once it passes the empty
		/// check.
		/// </summary>
		private string m_Ticket="";
		private string m_Resultado="";
		private string m_Motivo="";
		private string m_CodigoAlerta="";
		private string m_ContactoPOD="";
		private string m_FechaPOD="";
		private string m_Latitud="";
		private string m_Longitud="";
		private string m_NoBolsa="";
        /// <summary>
        /// A field rather than a local because a statement built in one branch of ProcesaTicket()
        /// is executed later at the shared execution point; it also keeps its last text between
        /// calls.
        /// </summary>
        private string strSQL = "";
        /// <summary>
        /// Filled only when the order lookup returns a row, and whether it is empty decides if the
        /// order-document path runs; being a field, a value from an earlier call on the same
        /// instance survives a later lookup that finds nothing.
        /// </summary>
        private string NoOrden = "";
        private string m_IDPersona = "";


		private string m_NoOS="";
		private string m_IMEI="";
		/// <summary>
		/// Backs NuevaEstructura.
		/// </summary>
		private bool m_bNuevaEstructura=false;
		private int m_IdAplicacion=0;
		/// <summary>
		/// Backs TerminoxVentanilla; when set, a missing start date on the process 13 row is
		/// written instead of rejected, and the closing branch also ends process 8.
		/// </summary>
		private bool m_TerminoxVentanilla=false;
        /// <summary>
        /// Status id used as delay reason and as delivery status; starts at 16 and is overwritten
        /// only when a Motivo lookup runs, so with an empty Motivo the value from construction or
        /// from a previous call stays.
        /// </summary>
        private int iMotivo = 16;

		
		/// <summary>
		/// Single statement runner shared by every method: each query sets Sentencia right before
		/// BuscaInfo or Ejecuta, and DataBase/Servidor changes made by one step stay in effect for
		/// later steps and later calls.
		/// </summary>
		private clsPersFHAppCel oPers=new clsPersFHAppCel();
        /// <summary>
        /// Document generator used through Genera3b3OND and Genera3b3POD; its Entidad, Servidor,
        /// BaseDatos and Motivo are set just before those calls.
        /// </summary>
        private PelvaVia.Persistencia oPelvaVia = new PelvaVia.Persistencia();

		private string m_Servidor;
		/// <summary>
		/// Account database name read from the incident's access record; it is concatenated into
		/// later statements as a database prefix and passed to the notification method.
		/// </summary>
		private string sBase;

		/// <summary>
		/// Caller-supplied connection; the parameterless overload passes it with m_Tran to every
		/// query and to the notification it triggers, so it must be open before that overload is
		/// called.
		/// </summary>
		private System.Data.IDbConnection m_dbCon;
		private System.Data.IDbTransaction m_Tran;

		#endregion


		#region Method
		/// <summary>
		/// Returns true when one of its branches records the requested change, and leaves the
		/// reason in Resultado either way. Order of work: validate the ticket text, resolve Motivo
		/// to a status id, ask a stored procedure whether more orders follow, look up the order
		/// identifier, then load the incident. After that, depending on which inputs are filled, it
		/// registers a bag, updates OS numbers, checks inventory state, closes the current detail
		/// step, marks the incident finished and runs follow-up document, e-mail and status calls.
		/// Most exits set Resultado and return directly; only some paths reach the final status
		/// update at the end.
		/// </summary>
		public bool ProcesaTicket()
		{
			bool bResultado = false;
			// True means further processes remain after the step just closed; false means that
			// step was the last, which later triggers the outgoing-order update and the POD
			// e-mail.
			bool bMasProc = true;
            // Cleared when the stored procedure below answers 0; several statements then target
            // the final distribution process instead of the next process after 13.
            bool bMasOrden = true;
            // SQL text for the timestamp written to detail rows: the server's current time by
            // default, replaced with the quoted NuevaFechaPOD when one was supplied.
            string strFecha = "getdate()";
            int iResultado = 0;

            // Checked before any long.Parse, so an empty or whitespace ticket returns false with a
            // message instead of throwing.
            if (Ticket == null || Ticket.Trim().Length == 0)
            {
                Resultado = "Debe proporcionar el ticket.";
                return false;
            }
            else if (Motivo.Trim().Length > 0)
            {
                // Rewrites two misspelled inputs into the spelling used in the exact-name status
                // lookup below; any other text is looked up as given.
                if (Motivo.Trim() == "Mala condicio camino")
                { Motivo = "Mala condicion camino"; }
                if (Motivo.Trim() == "cliente no se encontraba en domiclio")
                { Motivo = "cliente no se encontraba en domicilio"; }
                // Exact name match limited to status type 3; a missing row sets iMotivo to 0,
                // which the OS branch later replaces with 3.
                strSQL = "select top 1 id_estatus from fH_gestion..fh_estatus with (nolock)  where est_nombre='" + Texto(Motivo) + "' and  est_tipo=3 ";
                oPers.Sentencia = strSQL;
                DataSet ds3;
                ds3 = oPers.BuscaInfo(Coneccion, Transaccion);
                if (ds3.Tables[0].Rows.Count > 0)
                {
                    iMotivo = int.Parse(ds3.Tables[0].Rows[0]["id_estatus"].ToString());
                }
                else
                    iMotivo = 0;
            }
            // The first column of the first row decides bMasOrden; row 0 is read without a count
            // check, so an empty result makes the method throw here.
            strSQL = "exec fh_gestion..sp_WebValidaProcesoLLegadaaSitio " + Numero(Ticket);
            oPers.Sentencia = strSQL;
            DataSet ds4;
            ds4 = oPers.BuscaInfo(Coneccion, Transaccion);
            if (int.Parse(ds4.Tables[0].Rows[0][0].ToString()) == 0)
            {
                bMasOrden = false;
            }

            strSQL = "select Inc_Identificador from fh_gestion..fh_incidencia i with (nolock) ";
            strSQL += " inner join fh_calranex..b2b_3b11cab b3b11  with (nolock) on b3b11.id_incidencia=i.id_incidencia";
            // Math.Abs strips a sign: ticket "-42" is queried as 42 here, while Numero("-42")
            // elsewhere keeps "-42".
            strSQL += " where i.id_incidencia=" + Math.Abs(long.Parse(Ticket));
            // Sets the helper's database and server for the queries that follow, and the
            // generator's entity for its later calls.
            oPers.DataBase = "FH_GESTION"; oPers.Servidor = Servidor; oPelvaVia.Entidad = "173";
            oPers.Sentencia = strSQL;
            DataSet dsa = oPers.BuscaInfo(Coneccion, Transaccion);
            // Each level is checked before reading, so a missing dataset, table or row leaves
            // NoOrden with its previous value.
            if (dsa != null)
            {
                if (dsa.Tables.Count > 0)
                {
                    if (dsa.Tables[0].Rows.Count > 0)
                    {
                        NoOrden = dsa.Tables[0].Rows[0][0].ToString();
                    }
                }
            }

            // Loads the incident only when its status is not 2, joined through its owning entity
            // to the access record that supplies the account database name (Base) and the
            // exit-validation flag.
            strSQL = "select id_incidencia,acc_base as Base,a.acc_validasalida from fh_gestion..fh_incidencia i with (nolock) ";
			strSQL+=" inner join fh_gestion..fh_persona p  with (nolock) on p.id_persona=i.id_entidad";
			strSQL+=" inner join fh_gestion..fh_acceso a   with (nolock) on a.id_acceso=p.id_acceso";
			strSQL = strSQL + " where id_incidencia=" + Math.Abs(long.Parse(Ticket)) + " and id_estatus!=2";
			oPers.Sentencia = strSQL;
            DataSet ds = oPers.BuscaInfo(Coneccion, Transaccion);
			if(ds!=null)
			{
				// Tables[0] is read without checking the table count; an empty row set ends with
				// "No Existe Ticket." and false.
				if(ds.Tables[0].Rows.Count>0)
				{
                    // Bag-only request: a bag number with no Motivo and no OS number. It needs a
                    // process 13 row with a start date; otherwise the method returns false without
                    // touching the bag.
                    if ((NodeBolsa.Trim().Length > 0 && Motivo.Trim().Length == 0) && NoOS.Trim().Length == 0)
                    {
                        oPers.Sentencia = "select ide_fechaInicio from fh_gestion..fh_incidenciadetalle with (nolock)  where id_incidencia=" + Numero(Ticket) + " and id_proceso=13 and not ide_fechaInicio is null ";
                        DataSet ds2 = oPers.BuscaInfo(Coneccion, Transaccion);
                        if (ds2.Tables[0].Rows.Count > 0)
                        {
                            try
                            {
                                // Arguments go in this order: ticket, bag, latitude, longitude,
                                // person id; text values have their quotes doubled by Texto.
                                oPers.Sentencia = "Fh_TelbeDor..sp_WebRegistraBolsa " + Numero(Ticket) + "," + "'" + Texto(NodeBolsa) + "','" + Texto(Latitud) + "','" + Texto(Longitud) + "'," + Numero(ID_Persona);
                                oPers.BuscaInfo(Coneccion, Transaccion);
                                Resultado = "Se registro la bolsa.";
                                return true;
                            }
                            catch (Exception ex)
                            {
                                // When the bag procedure throws, the end date of process 13 picks
                                // the message: a null end date reports that the step has not run,
                                // any value reports that the bag was not registered; both return
                                // false.
                                oPers.Sentencia = "select  ide_fechatermino from FH_Gestion..FH_IncidenciaDetalle  WHERE ID_Incidencia =" + Numero(Ticket) + " and ID_Proceso =13";
                                ds = oPers.BuscaInfo(Coneccion, Transaccion);
                                if (ds.Tables[0].Rows[0][0] == DBNull.Value)
                                {
                                    Resultado = "No se ha iniciado proceso de llegada a Sitio.";
                                }
                                else
                                {
                                    Resultado = "No se registro la bolsa.";
                                }
                                return false;
                            }
                        }
                        else
                        {
                            Resultado = "No se ha iniciado Llegada a sitio";
                            return false;
                        }
                    }

                    // When a bag and a Motivo arrive together through application 7 on the
                    // database named here, only the two Motivo values compared below
                    // (case-insensitive) are let through; any other Motivo returns false.
                    if (NodeBolsa.Trim().Length > 0 && Motivo.Trim().Length > 0 && (Id_Aplicacion == 7 && Coneccion.Database == "FH_TELBEDOR"))
                    {
                        if (Motivo.ToUpper() != "Llegada a sitio".ToUpper() && Motivo.ToUpper() != "Entrega realizada".ToUpper())
                        {
                            Resultado = "No se permite No de bolsa y Motivo al mismo tiempo.";
                            return false;
                        }
                    }
                    // OS branch: applications 6 or 7 on that database, an OS number present, and a
                    // Motivo other than the two compared here (an empty Motivo also qualifies).
                    // Every exit inside this block returns.
                    if (((Id_Aplicacion == 7 || Id_Aplicacion == 6) && Coneccion.Database == "FH_TELBEDOR") && ((Motivo.ToUpper() != "Llegada a sitio".ToUpper() && Motivo.ToUpper() != "recibido".ToUpper()) && NoOS.Trim().Length > 0))
                    {
                        // A Motivo that matched no status left iMotivo at 0; 3 is used instead so
                        // the update always carries a non-zero status.
                        if (iMotivo == 0)
                            iMotivo = 3;

                        // Text without a '|' is one OS number updated in a single call; text with
                        // a '|' is split and each part is updated in turn.
                        if (NoOS.IndexOf("|") == -1)
                        {
                            try
                            {
                                // The procedure's return value is captured into @regAff and
                                // selected back so BuscaInfo can read it; a value above 0 counts
                                // as success.
                                oPers.Sentencia = "declare @regAff int;exec @regAff=fh_telbeDor..sp_WebActualizaNoOS " + Numero(Ticket) + "," + Numero(NoOS) + "," + iMotivo + ";select @regAff as Actualizados";
                                ds = oPers.BuscaInfo(Coneccion, Transaccion);
                                if (int.Parse(ds.Tables[0].Rows[0][0].ToString()) > 0)
                                {
                                    Resultado = "Registro de OS exitoso.";
                                    return true;
                                }
                                else
                                {
                                    Resultado = "No se registro el OS.";
                                    return false;
                                }
                            }
                            catch (Exception ex)
                            {
                                Resultado = "No se registro el OS(Excepcion).";
                                return false;
                            }
                        }
                        else
                        {
                            // Example: "12|34|" splits into "12", "34" and "". The empty part
                            // makes Numero throw, so the catch returns false even though 12 and 34
                            // were already updated in the caller's transaction.
                            string[] vOS = NoOS.Split('|');
                            string[] vResulOS = new string[vOS.Length];
                            bool bResuladoOS = false;

                            // Stops at the first part that updates nothing or throws, so reaching
                            // the return means every part succeeded; Split always yields at least
                            // one part.
                            for (int g = 0; g < vOS.Length; g++)
                            {

                                try
                                {
                                    oPers.Sentencia = "declare @regAff int;exec @regAff=fh_telbeDor..sp_WebActualizaNoOS " + Numero(Ticket) + "," + Numero(vOS[g]) + "," + iMotivo + ";select @regAff as Actualizados";
                                    ds = oPers.BuscaInfo(Coneccion, Transaccion);
                                    if (int.Parse(ds.Tables[0].Rows[0][0].ToString()) > 0)
                                    {
                                        Resultado = "Registro de OS exitoso.";
                                        vResulOS[g] = "registrado";
                                        bResuladoOS = true;
                                    }
                                    else
                                    {
                                        Resultado = "No se registro el OS: " + vOS[g];
                                        return false;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Resultado = "No se registro el OS(Excepcion).";
                                    return false;
                                }
                            }
                            return bResuladoOS;
                        }
                    }


                    // Each earlier branch that reassigned ds has returned, so ds still holds the
                    // incident row loaded above.
                    sBase = ds.Tables[0].Rows[0]["Base"].ToString().Trim();
                    // The column text must read "True" or "False" for bool.Parse; any other text
                    // throws out of the method.
                    if (bool.Parse(ds.Tables[0].Rows[0]["acc_validasalida"].ToString()) == true)
                    {
                        sBase = ds.Tables[0].Rows[0]["Base"].ToString().Trim();
                        // The CASE reports which of three records exist for the ticket:
                        // distribution order, outgoing order and outgoing exit. Only results
                        // containing "Correcto" pass. Example: an outgoing order and a
                        // distribution order with no exit yields 'Debe afectar inventario.', which
                        // becomes Resultado with false. A combination not listed yields null,
                        // which reads as an empty string, so it also fails, with an empty
                        // Resultado.
                        strSQL = "select  'Valida'=case";
                        strSQL+=" When osa.id_ordensalida is null and sa.id_incidencia is null and not od.id_incidencia is null then 'Correcto sin salida.'  ";
                        strSQL+=" When not osa.id_ordensalida is null and sa.id_incidencia is null and not od.id_incidencia is null then 'Debe afectar inventario.'  ";
                        strSQL+=" When not osa.id_ordensalida is null and sa.id_incidencia is null and od.id_incidencia is null then 'Debe afectar inventario y generar orden de distribucion.'  ";
                        strSQL+=" When osa.id_ordensalida is null and sa.id_incidencia is null and od.id_incidencia is null then 'No existe Informacion.'  ";
                        strSQL+=" When not osa.id_ordensalida is null and not sa.id_incidencia is null and not od.id_incidencia is null then 'Correcto con todo.'  ";
                        strSQL+=" When not osa.id_ordensalida is null and not sa.id_incidencia is null and od.id_incidencia is null then 'Debe generar orden de distribucion.'   ";
                        strSQL+=" end";
                        strSQL+=" from melvifen..ordendistribucion  od with (nolock)   ";
                        // Full outer joins keep rows where only one of the three records exists,
                        // which lets the WHERE match the ticket in any of them.
                        strSQL = strSQL + " full outer join " + sBase + "..ordensalida osa  with (nolock)  on od.id_incidencia=osa.id_incidencia";
                        strSQL = strSQL + " full outer join " + sBase + "..salida sa with (nolock)  on sa.id_incidencia=osa.id_incidencia";
                        strSQL = strSQL + " where od.id_incidencia=" + Math.Abs(long.Parse(Ticket)) + " or osa.id_incidencia=" + Math.Abs(long.Parse(Ticket)) + " or sa.id_incidencia=" + Math.Abs(long.Parse(Ticket));

                        oPers.Sentencia = strSQL;
                        DataSet dsDis = oPers.BuscaInfo(Coneccion, Transaccion);
                        if (dsDis.Tables[0].Rows.Count == 0)
                        {
                            Resultado = "No se encontro registro de este ticket.";
                            return false;
                        }
                        // Only the first returned row is examined.
                        if (dsDis.Tables[0].Rows[0]["valida"].ToString().IndexOf("Correcto") == -1)
                        {
                            Resultado = dsDis.Tables[0].Rows[0]["valida"].ToString().Trim();
                            return false;
                        }
                    }

                    #region Registra proceso llegada a sitio
                    // An empty Motivo takes the arrival/closing path; a non-empty Motivo takes the
                    // delay-reason path further below.
                    if (Motivo.Trim().Length == 0)
                    {
                        // Three cases follow. If the process 13 row has an end date, the last open
                        // step is closed. If it has no end date, step 13 itself is closed (after
                        // its start is written when allowed) and the next step is opened. If there
                        // is no row, a process 13 row is inserted and process 8 is updated.
                        strSQL = "select * from fh_gestion..fh_incidenciadetalle  with (nolock)  where id_proceso=13 and id_incidencia=" + Math.Abs(long.Parse(Ticket));
                        oPers.Sentencia = strSQL;
                        DataSet ds3 = oPers.BuscaInfo(Coneccion, Transaccion);
                        if (ds3.Tables[0].Rows.Count > 0)
                        {
                            if (ds3.Tables[0].Rows[0]["ide_FechaTermino"] != DBNull.Value)
                            {
                                strSQL = "declare @UltimoProceso int;";
                                // @UltimoProceso is the highest-sequence process other than 120
                                // and 121; the second select returns its start date only while its
                                // end date is still null.
                                strSQL = strSQL + "select  top 1 @UltimoProceso=id_proceso from fh_gestion..fh_incidenciadetalle with (nolock) where id_incidencia =" + Math.Abs(long.Parse(Ticket)) + "  and id_proceso not in (120,121) order by ide_secuencia desc;";
                                strSQL = strSQL + "select ide_fechainicio from  fh_gestion..fh_incidenciadetalle  where id_proceso=@UltimoProceso and id_incidencia =" + Math.Abs(long.Parse(Ticket)) + " and Ide_FechaTermino is null";
                                oPers.Sentencia = strSQL;
                                ds3 = oPers.BuscaInfo(Coneccion, Transaccion);

                                if (ds3.Tables[0].Rows.Count > 0)
                                {
                                    if (ds3.Tables[0].Rows[0][0] != DBNull.Value)
                                    {
                                        strSQL = "declare @UltimoProceso int;";
                                        strSQL = strSQL + "select  top 1 @UltimoProceso=id_proceso from fh_gestion..fh_incidenciadetalle with (nolock)  where id_incidencia =" + Math.Abs(long.Parse(Ticket)) + " and id_proceso not in (120,121) order by ide_secuencia desc;";
                                        // Closes that last open step with NuevaFechaPOD or the
                                        // server time and records who and where; bMasProc false
                                        // marks it as the final step, which later finishes the
                                        // incident.
                                        strSQL = strSQL + "update fh_gestion..fh_incidenciadetalle set Ide_FechaTermino=" + ((NuevaFechaPOD.Trim().Length == 0) ? "getdate()" : ("'" + Texto(NuevaFechaPOD) + "'")) + ",id_persona=" + Numero(ID_Persona) + ",id_aplicacion=" + Id_Aplicacion.ToString() + ",ide_Latitud='" + Texto(Latitud) + "',ide_Longitud='" + Texto(Longitud) + "'" + "  where id_proceso=@UltimoProceso and id_incidencia =" + Math.Abs(long.Parse(Ticket)) + " and Ide_FechaTermino is null";
                                        bMasProc = false;
                                    }
                                    else
                                    {
                                        Resultado = "No se ha iniciado ultimo proceso";
                                        return false;
                                    }
                                }
                            }
                            else
                            {
                                // A missing start date is rejected unless TerminoxVentanilla is
                                // set; in that case the start and the end of step 13 are written
                                // in the same batch.
                                if (ds3.Tables[0].Rows[0]["ide_FechaInicio"] == DBNull.Value && !m_TerminoxVentanilla)
                                {
                                    Resultado = "No se ha iniciado el proceso de llegada a sitio.";
                                    return false;
                                }
                                if (ds3.Tables[0].Rows[0]["ide_FechaInicio"] == DBNull.Value && m_TerminoxVentanilla)
                                {
                                    strSQL = "update fh_gestion..fh_incidenciadetalle set Ide_Fechainicio=getdate(),id_persona=" + Numero(ID_Persona) + ",id_aplicacion=" + Id_Aplicacion.ToString() + ",ide_Latitud='" + Texto(Latitud) + "',ide_Longitud='" + Texto(Longitud) + "'" + "  where id_proceso=13 and id_incidencia =" + Math.Abs(long.Parse(Ticket)) + " and Ide_Fechainicio is null;";
                                    strSQL = strSQL + "update fh_gestion..fh_incidenciadetalle set Ide_FechaTermino=" + ((NuevaFechaPOD.Trim().Length == 0) ? "getdate()" : ("'" + Texto(NuevaFechaPOD) + "'")) + ",id_persona=" + Numero(ID_Persona) + ",id_aplicacion=" + Id_Aplicacion.ToString() + ",ide_Latitud='" + Texto(Latitud) + "',ide_Longitud='" + Texto(Longitud) + "'" + "  where id_proceso=13 and id_incidencia =" + Math.Abs(long.Parse(Ticket)) + " and Ide_FechaTermino is null;";
                                }
                                else
                                    strSQL = "update fh_gestion..fh_incidenciadetalle set Ide_FechaTermino=" + ((NuevaFechaPOD.Trim().Length == 0) ? "getdate()" : ("'" + Texto(NuevaFechaPOD) + "'")) + ",id_persona=" + Numero(ID_Persona) + ",id_aplicacion=" + Id_Aplicacion.ToString() + ",ide_Latitud='" + Texto(Latitud) + "',ide_Longitud='" + Texto(Longitud) + "'" + "  where id_proceso=13 and id_incidencia =" + Math.Abs(long.Parse(Ticket)) + " and Ide_FechaTermino is null;";
                                bMasProc = true;
                                // Opens the next step. With more orders it is the process the
                                // database function reports after 13; otherwise it is the highest
                                // process of the distribution group. The "Ide_Fechainicio is null"
                                // guard leaves an already started step untouched.
                                if (bMasOrden)
                                {
                                    strSQL = strSQL + "update fh_gestion..fh_incidenciadetalle set Ide_Fechainicio=getdate(),id_persona=" + Numero(ID_Persona) + ",id_aplicacion=" + Id_Aplicacion.ToString() + ",ide_Latitud='" + Texto(Latitud) + "',ide_Longitud='" + Texto(Longitud) + "'" + "  where id_proceso=fh_gestion.dbo.ObtieneSigIDproceso(" + Math.Abs(long.Parse(Ticket)) + ",13) and id_incidencia =" + Math.Abs(long.Parse(Ticket)) + " and Ide_Fechainicio is null;";
                                }
                                else
                                {
                                    strSQL = strSQL + "update fh_gestion..fh_incidenciadetalle set Ide_Fechainicio=getdate(),id_persona=" + Numero(ID_Persona) + ",id_aplicacion=" + Id_Aplicacion.ToString() + ",ide_Latitud='" + Texto(Latitud) + "',ide_Longitud='" + Texto(Longitud) + "'" + "  where id_proceso=fh_gestion.dbo.ObtieneMaxIDproceso(" + Math.Abs(long.Parse(Ticket)) + ",'DISTRIBUCION') and id_incidencia =" + Math.Abs(long.Parse(Ticket)) + " and Ide_Fechainicio is null;";

                                }
                            }
                        }
                        else
                        {
                            // No process 13 row exists, so process 8 decides: a process 8 row
                            // without a start date rejects the request, while no process 8 row at
                            // all lets it continue.
                            strSQL = "select ide_fechainicio from fh_gestion..fh_incidenciadetalle with (nolock)  where id_incidencia =" + Math.Abs(long.Parse(Ticket)) + " and id_proceso=8";
                            oPers.Sentencia = strSQL;
                            DataSet ds1 = oPers.BuscaInfo(Coneccion, Transaccion);
                            if (ds1.Tables[0].Rows.Count > 0)
                            {
                                if (ds1.Tables[0].Rows[0][0] == DBNull.Value)
                                {
                                    Resultado = "No se ha iniciado el ultimo proceso de distribucion.";
                                    return false;
                                }
                            }
                            if (NuevaFechaPOD.Trim().Length > 0)
                                strFecha = "'" + Texto(NuevaFechaPOD) + "'";
                            strSQL = "";
                            if (bMasOrden)
                            {
                                // Builds a process 13 row. Its id is the table-wide maximum id
                                // plus 1, its start is copied from process 8's start, its end is
                                // strFecha and its sequence is 5; process 8 moves to sequence 6,
                                // so the new row sorts before it.
                                strSQL = "declare @MaxIdInciDet numeric, @FechaProc8 DateTime;select @MaxIdInciDet=isnull(max(ID_IncidenciaDetalle),0)+1 from fh_gestion..fh_incidenciadetalle;";
                                strSQL = strSQL + " select @FechaProc8=ide_fechainicio from  fh_gestion..fh_incidenciadetalle  with (nolock) where id_proceso=8 and id_incidencia=" + Math.Abs(long.Parse(Ticket)) + ";";
                                strSQL = strSQL + " update fh_gestion..fh_incidenciadetalle set ide_secuencia=6, id_aplicacion=" + Id_Aplicacion.ToString() + ",ide_Latitud='" + Texto(Latitud) + "',ide_Longitud='" + Texto(Longitud) + "'  where id_proceso=8 and id_incidencia=" + Math.Abs(long.Parse(Ticket)) + ";";
                                strSQL += " insert into fh_gestion..fh_incidenciadetalle (ID_IncidenciaDetalle,ID_Incidencia,ID_Proceso,ID_Estatus,ID_Persona,ID_MotivoRetraso,Ide_Secuencia,Ide_FechaInicio,Ide_FechaTermino)";
                                strSQL = strSQL + " values(@MaxIdInciDet," + Math.Abs(long.Parse(Ticket)) + ",13,1,27,null,5,@FechaProc8," + strFecha + ");";
                            }
                            if (ds1.Tables[0].Rows.Count > 0 && ds1.Tables[0].Rows[0][0] == DBNull.Value)
                            {
                                strSQL = strSQL + " update fh_gestion..fh_incidenciadetalle set ide_fechainicio=" + strFecha + ",id_persona=" + Numero(ID_Persona) + ",id_aplicacion=" + Id_Aplicacion.ToString() + ",ide_Latitud='" + Texto(Latitud) + "',ide_Longitud='" + Texto(Longitud) + "'" + "  where id_proceso=8 and id_incidencia=" + Math.Abs(long.Parse(Ticket));
                            }
                            else
                            {
                                strSQL = strSQL + " update fh_gestion..fh_incidenciadetalle set ide_fechatermino=" + strFecha + ",id_persona=" + Numero(ID_Persona) + ",id_aplicacion=" + Id_Aplicacion.ToString() + ",ide_Latitud='" + Texto(Latitud) + "',ide_Longitud='" + Texto(Longitud) + "'" + "  where id_proceso=8 and id_incidencia=" + Math.Abs(long.Parse(Ticket));
                            }
                            oPers.Sentencia = strSQL;
                            // Ejecuta must report a count above 0. With more orders the arrival is
                            // reported as registered; otherwise the outgoing-order procedure runs,
                            // the POD e-mail is sent and the request is reported as updated. Every
                            // branch of this block returns.
                            iResultado = oPers.Ejecuta(Coneccion, Transaccion);
                            if (iResultado > 0 && bMasOrden)
                            {
                                Resultado = "Notificacion de llegada en sitio, registrada.";
                                return true;
                            }
                            else if (iResultado > 0 && !bMasOrden)
                            {
                                // Runs in the account database named by sBase with the ticket, the
                                // POD date and the contact; its own count is not checked.
                                oPers.Sentencia = sBase + "..sp_WebOrdenDistribucionActualiza_SalidasAsignadas " + Math.Abs(long.Parse(Ticket)) + ",'" + Texto(NuevaFechaPOD) + "','" + Texto(ContactoPOD) + "'";
                                oPers.Ejecuta(Coneccion, Transaccion);
                                EnviaNotificiacion(Coneccion, Transaccion, sBase, "" + Math.Abs(long.Parse(Ticket)), TipoServicio.POD);
                                Resultado = "Solicitud actualizada.";
                                return true;
                            }
                            else
                            {
                                Resultado = "No se registro la Notificacion de llegada en sitio.";
                                return false;
                            }
                        }
                    }
                    else
                    {

                        // Motivo path: when the process 13 row exists, the last open step is
                        // closed with strFecha; when it does not, a row is inserted as above and
                        // the delay reason is recorded on process 8.
                        strSQL = "select * from fh_gestion..fh_incidenciadetalle with (nolock)  Where id_proceso=13 and id_incidencia=" + Math.Abs(long.Parse(Ticket));
                        oPers.Sentencia = strSQL;
                        DataSet ds2 = oPers.BuscaInfo(Coneccion, Transaccion);
                        if (NuevaFechaPOD.Trim().Length > 0)
                            strFecha = "'" + Texto(NuevaFechaPOD) + "'";
                        if (ds2.Tables[0].Rows.Count > 0)
                        {
                            bMasProc = true;
                            strSQL = "declare @UltimoProceso int;";
                            strSQL = strSQL + "select  top 1 @UltimoProceso=id_proceso from fh_gestion..fh_incidenciadetalle with (nolock) where id_incidencia =" + Math.Abs(long.Parse(Ticket)) + "  and id_proceso not in (120,121) order by ide_secuencia desc;";
                            strSQL = strSQL + "select ide_fechainicio from  fh_gestion..fh_incidenciadetalle  where id_proceso=@UltimoProceso and id_incidencia =" + Math.Abs(long.Parse(Ticket)) + " and Ide_FechaTermino is null";
                            oPers.Sentencia = strSQL;
                            ds2 = oPers.BuscaInfo(Coneccion, Transaccion);
                            if (ds2.Tables[0].Rows.Count > 0)
                            {
                                if (ds2.Tables[0].Rows[0][0] != DBNull.Value)
                                {
                                    strSQL = "declare @UltimoProceso int;";
                                    strSQL = strSQL + "select  top 1 @UltimoProceso=id_proceso from fh_gestion..fh_incidenciadetalle with (nolock) where id_incidencia =" + Math.Abs(long.Parse(Ticket)) + " and id_proceso not in (120,121) order by ide_secuencia desc;";
                                    strSQL = strSQL + "update fh_gestion..fh_incidenciadetalle set Ide_FechaTermino=" + strFecha + ",id_persona=" + Numero(ID_Persona) + ",id_aplicacion=" + Id_Aplicacion.ToString() + ",ide_Latitud='" + Texto(Latitud) + "',ide_Longitud='" + Texto(Longitud) + "'" + "  where id_proceso=@UltimoProceso and id_incidencia =" + Math.Abs(long.Parse(Ticket)) + " and Ide_FechaTermino is null";
                                }
                                else
                                {
                                    Resultado = "No se ha iniciado ultimo proceso";
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            strSQL = "";
                            if (bMasOrden)
                            {
                                strSQL = "declare @MaxIdInciDet numeric, @FechaProc8 DateTime;select @MaxIdInciDet=isnull(max(ID_IncidenciaDetalle),0)+1 from fh_gestion..fh_incidenciadetalle;";
                                strSQL = strSQL + " select @FechaProc8=ide_fechainicio from  fh_gestion..fh_incidenciadetalle  where id_proceso=8 and id_incidencia=" + Math.Abs(long.Parse(Ticket)) + ";";
                                strSQL = strSQL + " update fh_gestion..fh_incidenciadetalle set ide_secuencia=6,id_aplicacion=" + Id_Aplicacion.ToString() + ",ide_Latitud='" + Texto(Latitud) + "',ide_Longitud='" + Texto(Longitud) + "'" + "  where id_proceso=8 and id_incidencia=" + Math.Abs(long.Parse(Ticket)) + ";";
                                strSQL += " insert into fh_gestion..fh_incidenciadetalle (ID_IncidenciaDetalle,ID_Incidencia,ID_Proceso,ID_Estatus,ID_Persona,ID_MotivoRetraso,Ide_Secuencia,Ide_FechaInicio,Ide_FechaTermino)";
                                strSQL = strSQL + " values(@MaxIdInciDet," + Math.Abs(long.Parse(Ticket)) + ",13,1,27,null,5,@FechaProc8," + strFecha + ");";
                            }
                            // Sets the delay reason only while ID_MotivoRetraso is still null, so
                            // a second call does not overwrite the first reason.
                            strSQL = strSQL + "update fh_gestion..fh_incidenciadetalle set ID_MotivoRetraso=" + iMotivo.ToString() + ",id_aplicacion=" + Id_Aplicacion.ToString() + ",ide_Latitud='" + Texto(Latitud) + "',ide_Longitud='" + Texto(Longitud) + "'" + "  where id_incidencia=" + Math.Abs(long.Parse(Ticket)) + " and id_proceso=8 and ID_MotivoRetraso is null;";
                            oPers.Sentencia = strSQL;
                            iResultado = oPers.Ejecuta(Coneccion, Transaccion);
                            if (iResultado > 0 && bMasOrden)
                            {
                                Resultado = "Notificacion de llegada en sitio, registrada.";
                                return true;
                            }
                            else if (iResultado > 0 && !bMasOrden)
                            {
                                // Nothing runs here: the status update is left in strSQL and
                                // executed at the shared execution point below.
                                strSQL = "update fh_gestion..fh_incidencia set id_Estatus=3 where id_incidencia=" + Math.Abs(long.Parse(Ticket));
                            }
                            else
                            {
                                Resultado = "No se registro la Notificacion de llegada en sitio.";
                                return false;
                            }
                        }
                    }
                    #endregion

                    // Shared execution point for every branch above that did not return; a count
                    // of 0 ends with "Este Ticket ya fue actualizado." or the helper's error text.
                    oPers.Sentencia = strSQL;
					if( oPers.Ejecuta(Coneccion,Transaccion)>0)
					{
						if(Motivo.Trim().Length==0)
						{
                            // Builds the second statement. The last step closed marks the incident
                            // finished (status 3). Otherwise: no window flag with more orders
                            // returns as a registered arrival; no window flag without more orders
                            // marks it finished; the window flag closes process 8 and sets the
                            // order's carrier.
                            if (!bMasProc)
                            {
                                strSQL = "update fh_gestion..fh_incidencia set id_Estatus=3 where id_incidencia=" + Math.Abs(long.Parse(Ticket));
                            }
                            else
                            {
                                if (m_TerminoxVentanilla == false && bMasOrden == true)
                                {
                                    Resultado = "Notificacion de llegada en sitio, registrada.";
                                    return true;
                                }
                                else if (m_TerminoxVentanilla == false && bMasOrden == false)
                                {
                                    strSQL = "update fh_gestion..fh_incidencia set id_Estatus=3 where id_incidencia=" + Math.Abs(long.Parse(Ticket));
                                }
                                else
                                {
                                    // Window termination closes process 8 and sets carrier 7 on
                                    // the distribution order; setting bMasProc false makes the
                                    // later outgoing-order update and POD e-mail run.
                                    strSQL = "update fh_Gestion..fh_incidenciadetalle set Ide_FechaTermino=" + ((NuevaFechaPOD.Trim().Length == 0) ? "getdate()" : ("'" + Texto(NuevaFechaPOD) + "'")) + ",id_persona=" + Numero(ID_Persona) + ",id_aplicacion=" + Id_Aplicacion.ToString() + ",ide_Latitud='" + Texto(Latitud) + "',ide_Longitud='" + Texto(Longitud) + "'" + " where id_proceso=8 and id_incidencia =" + Math.Abs(long.Parse(Ticket)) + " and Ide_FechaTermino is null;";
                                    strSQL = strSQL + "update melvifen..ordendistribucion set id_carrier=7 where id_incidencia=" + Math.Abs(long.Parse(Ticket));
                                    bMasProc = false;
                                }
                            }
						}
						else
						{
							// Appends ". " plus Motivo to the note, marks status 3 and stores
							// iMotivo as delivery status. Example: a note "abc" with Motivo
							// "Ausente" becomes "abc. Ausente". The convert to nchar(4000) pads
							// the note and rtrim strips the padding again.
							strSQL = "update fh_gestion..fh_incidencia set id_Estatus=3,inc_nota=rtrim(convert(nchar(4000),isnull(inc_nota,'')))+'. "+ Texto(Motivo)+"',id_estatusEntregaServicio=" + iMotivo.ToString().Trim() + " where id_incidencia=" + Math.Abs(long.Parse(Ticket));
						}
						oPers.Sentencia=strSQL;
						if(oPers.Ejecuta(Coneccion,Transaccion)>0)
						{
                            bool bOsaElectronica;

                            bOsaElectronica = false;
                            // When an order identifier was found, this block handles the request
                            // completely and returns in all of its branches.
                            if(NoOrden.Trim().Length>0)
                            {
                                oPelvaVia.Servidor = Servidor;
                                oPelvaVia.BaseDatos = "fh_calranex"; 
                                #region Actualiza Validacion Web OND

                                // With a Motivo, any matching order whose type starts with
                                // "Transfer" is rejected. CodigoAlerta is set first because the
                                // OND e-mail body includes it, and the e-mail goes out before the
                                // false return.
                                if (Motivo.Trim().Length > 0)
                                {
                                    oPers.Sentencia = "select Count(Id_Incidencia) from fh_calranex..b2b_3b11cab with (nolock) ";
                                    oPers.Sentencia += " where substring(rtrim(ltrim(c3b11_sohordertype)),1,8) = 'Transfer' and Id_Incidencia = " + Numero(Ticket);
                                    DataSet dsT = oPers.BuscaInfo(Coneccion, Transaccion);
                                    if (dsT.Tables[0].Rows.Count > 0)
                                    {
                                        // COUNT returns an int, so the direct cast matches the
                                        // column type.
                                        if ((int)dsT.Tables[0].Rows[0][0] > 0)
                                        {
                                            CodigoAlerta = "Validacion Web OND  invalido, Transfer ";
                                            Resultado = "Tipo de orden Invalido para termino.";
                                            EnviaNotificiacion(Coneccion, Transaccion, sBase, Ticket, TipoServicio.OND);
                                            return false;
                                        }
                                    }
                                    // Runs the order procedure in the account database, then lets
                                    // the generator decide the outcome; the dataset returned by
                                    // the procedure is not inspected.
                                    strSQL = "sp_b2b3b3_ond '" + Texto(NoOrden.Trim()) + "',173";
                                    oPers.Sentencia = strSQL; oPers.Servidor = Servidor; oPers.DataBase = "FH_CALRANEX";
                                    DataSet dsd = oPers.BuscaInfo(Coneccion, Transaccion);

                                    if (oPelvaVia.Genera3b3OND("" + Math.Abs(long.Parse(Ticket)), "OND", Coneccion, Transaccion) == true)
                                    {
                                        Resultado = "Solicitud actualizada.";
                                        return true;
                                    }
                                    else
                                    {
                                        Resultado = "No se Encontro esta orden.";
                                        return false;
                                    }
                                }
                                #endregion

                                // Without a Motivo, the alternate procedure receives the POD date
                                // and contact before the POD document is generated for NoOrden.
                                strSQL = "sp_b2b3b3_alterno '" + Texto(NoOrden.Trim()) + "',173,'" + Texto(NuevaFechaPOD) + "','" + Texto(ContactoPOD) + "'";
                                oPers.Sentencia = strSQL; oPers.Servidor = Servidor; oPers.DataBase = "FH_CALRANEX";
                                DataSet dsc = oPers.BuscaInfo(Coneccion, Transaccion); 
                                if(oPelvaVia.Genera3b3POD(NoOrden, "DPD", Coneccion, Transaccion)==true)
                                {
                                    try
                                    {
                                        // The last step closed also runs the outgoing-order update
                                        // and the POD e-mail; otherwise only the arrival is
                                        // reported.
                                        if (bMasProc == false)
                                        {
                                            oPers.Sentencia = sBase + "..sp_WebOrdenDistribucionActualiza_SalidasAsignadas " + Numero(Ticket) + ",'" + Texto(NuevaFechaPOD) + "'";
                                            oPers.Ejecuta(Coneccion, Transaccion);
                                            EnviaNotificiacion(Coneccion, Transaccion, sBase, "" + Math.Abs(long.Parse(Ticket)), TipoServicio.POD);
                                            Resultado = "Solicitud actualizada.";
                                            return true;
                                        }
                                        else
                                        {
                                            Resultado = "Notificacion de llegada en sitio, registrada.";
                                            return true;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Resultado = "No se actualizo Solicitud.";
                                        return false;
                                    }
                                }
                                else
                                {
                                    Resultado = "No se Encontro esta orden.";
                                    return false;
                                }
                            }
							try
							{//Actualiza salidas OT.
								// Without an order identifier, the last step closed with no Motivo
								// runs the outgoing-order update and the POD e-mail, then the
								// account checks below. This branch does not return, so the final
								// status update at the end of the method also runs when bResultado
								// is true.
								if(bMasProc==false && Motivo.Trim().Length==0)
								{
                                    oPers.Sentencia = sBase + "..sp_WebOrdenDistribucionActualiza_SalidasAsignadas " + Math.Abs(long.Parse(Ticket)) + ",'" + Texto(NuevaFechaPOD) + "','" + Texto(ContactoPOD) + "'";
									oPers.Ejecuta(Coneccion,Transaccion);
                                    EnviaNotificiacion(Coneccion, Transaccion, sBase, "" + Math.Abs(long.Parse(Ticket)), TipoServicio.POD);
                                    // For the account compared here, a procedure id of 15 also
                                    // needs the pickup notification. If that fails, the thrown
                                    // exception lands in the catch below and the method returns
                                    // false.
                                    if (sBase == "FH_CALRANEX")
                                    {
                                        oPers.Sentencia = "select id_Procedimiento from fh_gestion..fh_incidencia where id_incidencia=" + Numero(Ticket);
                                        DataSet dsp = oPers.BuscaInfo(Coneccion, Transaccion);
                                        if (int.Parse(dsp.Tables[0].Rows[0][0].ToString()) == 15)
                                        {
                                            if (CALRANEX_UpDatePickUpMade() == true)
                                                Resultado = "Solicitud actualizada.";
                                            else
                                            {
                                                bResultado = false;
                                                throw (new InvalidOperationException("Solicitud no actualizada, no se notifico el proceso UpDatePickUpMade de la recoleccion."));
                                            }
                                        }
                                        else
                                        {
                                            Resultado = "Solicitud actualizada.";
                                            bResultado = true;
                                        }
                                    }
                                    else
                                    {
                                        Resultado = "Solicitud actualizada.";
                                        bResultado = true;
                                    }
                                    #region Status Distribucion
                                    try
                                    {
                                        // Switches the helper to the distribution database on the
                                        // server from app settings and calls the parameterless
                                        // Ejecuta, so this update is not part of the caller's
                                        // transaction; any error is ignored.
                                        oPers.DataBase = "FH_DISTRIBUCION";
                                        oPers.Servidor = System.Configuration.ConfigurationManager.AppSettings["ServidorADS"];
                                        oPers.Sentencia = "exec fh_DISTRIBUCION..sp_MELVIFEN_ManifiestoActualizaEstatus '" + Texto(Ticket) + "',3," + Numero(ID_Persona) + ",'" + Texto(NuevaFechaPOD) + "','" + Texto(Motivo) + "'";
                                        oPers.Ejecuta();
                                    }
                                    catch
                                    {
                                    }
                                    #endregion
								}
								else
								{
									// Every path through this branch returns true unless something
									// inside throws, which the catch turns into false.
									if(Motivo.Trim().Length==0)
									{
										Resultado="Notificacion de llegada en sitio, registrada.";
									}
									else
									{
										// Reads the business name of the incident's owning entity;
										// it is used as a database name for the two entities
										// compared below.
										oPers.Sentencia="select per_razonsocial from fh_gestion..fh_persona with (nolock)  where id_persona in (select id_entidad from fh_gestion..fh_incidencia with (nolock) where id_incidencia="+Numero(Ticket)+")";
                                        ds = oPers.BuscaInfo(Coneccion, Transaccion);
										string sEntidad=ds.Tables[0].Rows[0][0].ToString().Trim();
                                        if (sEntidad == "FH_ZENSATEC" || sEntidad == "FH_PRIVANEX")
                                        {
                                            // The distribution order is generated from the import
                                            // header only when the ticket has one; when it has
                                            // none, nothing more runs and the request is still
                                            // reported as updated.
                                            oPers.Sentencia = "select id_importacion from " + sEntidad + "..importacioncab where id_incidencia=" + Numero(Ticket);
                                            ds = oPers.BuscaInfo(Coneccion, Transaccion);
                                            if (ds.Tables[0].Rows.Count > 0)
                                            {

                                                oPers.Sentencia = "exec " + sEntidad + "..sp_WebGeneraOrdenDistribucion_Importacion_xTicket " + ds.Tables[0].Rows[0][0].ToString().Trim() + ",1";
                                                oPers.BuscaInfo(Coneccion, Transaccion);
                                                
                                                #region Status Distribucion
                                                try
                                                {
                                                    oPers.DataBase = "FH_DISTRIBUCION";
                                                    oPers.Servidor = System.Configuration.ConfigurationManager.AppSettings["ServidorADS"];
                                                    oPers.Sentencia = "exec fh_DISTRIBUCION..sp_MELVIFEN_ManifiestoActualizaEstatus '" + Texto(Ticket) + "',3," + Numero(ID_Persona) + ",'" + Texto(NuevaFechaPOD) + "','" + Texto(Motivo) + "'";
                                                    oPers.Ejecuta();
                                                }
                                                catch
                                                {
                                                }
                                                #endregion
                                            }
                                        }
                                        else if (sEntidad == "FH_GALROLOR")
                                        {
                                            // For this entity the OND document is generated with
                                            // Motivo as its type, then the transfer web service is
                                            // called; a result of "341" is treated as failure and
                                            // thrown into the catch.
                                            oPelvaVia.Motivo = Motivo;
                                            if (oPelvaVia.Genera3b3OND(Ticket, Motivo, Coneccion, Transaccion) == false)
                                                throw (new InvalidProgramException("No se Genero OND"));
                                            SylaLio.wsTransfer.FH_wsTransfer FHFHwsTransfer = new SylaLio.wsTransfer.FH_wsTransfer();
                                            string sResul = FHFHwsTransfer.wst_02R(2711, long.Parse(Ticket));
                                            if (sResul == "341")
                                                throw (new InvalidOperationException("No Se envio notificacion a Galrolor"));
                                        }
                                        
                                        Resultado = "Solicitud actualizada.";
									}
									return true;
								}
							}
							catch(Exception ex)
							{
								// Any exception from the follow-up calls ends here; the method
								// then returns false without the final status update.
								Resultado="No se actualizo Solicitud.";
								bResultado=false;
							}
						}
						else
						{
							// The second statement changed no row, so the helper's error text is
							// reported when it has one, with a fixed message otherwise.
							if(oPers.ErrorTerminoServicio.Trim().Length==0)
							{
								Resultado="No existe registro de entrega.";
							}
							else
							{
								Resultado=oPers.ErrorTerminoServicio;
							}
							bResultado=false;
						}
					}
					else
					{
						if(oPers.ErrorTerminoServicio.Trim().Length==0)
						{
							Resultado="Este Ticket ya fue actualizado.";
						}
						else
						{
							Resultado=oPers.ErrorTerminoServicio;
						}
						bResultado=false;
					}
				}
				else
				{
					Resultado="No Existe Ticket.";
					bResultado=false;
				}
			}
			else
			{
				Resultado="No Existe Solicitud.";
				bResultado=false;
			}
			// Runs only on paths that fell through with bResultado true. It uses the distribution
			// database on the server from app settings, outside the caller's transaction, and any
			// error is ignored.
			if(bResultado==true)
			{//Estatus Distribucion
				try
				{
					oPers.DataBase="FH_DISTRIBUCION";
					oPers.Servidor=System.Configuration.ConfigurationManager.AppSettings["ServidorADS"];
					oPers.Sentencia="exec fh_DISTRIBUCION..sp_MELVIFEN_ManifiestoActualizaEstatus '"+ Texto(Ticket) + "',3,"+Numero(ID_Persona)+",'" + Texto(NuevaFechaPOD) + "','" + Texto(Motivo) + "'";
					oPers.Ejecuta();
				}
				catch
				{
				}
			}
			return bResultado;
		}
		#endregion

      
        /// <summary>
        /// Records a status event for a ticket in the account database named by Cuenta, under its
        /// own connection and transaction. It resolves Motivo to a status id (1 when no match),
        /// then reads the incident status: 2 and 3 throw, and only "1" goes on to the checks and to
        /// the cell-incident procedure. The transaction is committed after a successful
        /// registration and rolled back on any exception; the exception's message, or a fixed text
        /// for a duplicate key, becomes Resultado.
        /// </summary>
        public bool ProcesaTicket(string Cuenta)
        {
            oPers.Servidor = Servidor;
            oPers.DataBase = Cuenta;
            bool bResultado = false;
            // Credentials come from the UsuarioBaseDatos and ContrasenaBaseDatos app settings;
            // Cuenta becomes the initial database, which is why unprefixed table names resolve
            // there.
            string strCon = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Cuenta.Trim() + "'";
            System.Data.IDbConnection oCon = new System.Data.SqlClient.SqlConnection(strCon);
            oCon.Open();
            System.Data.IDbTransaction Trn = oCon.BeginTransaction();

            try
            {
                // A LIKE match: Motivo "Entrega" matches any status whose name contains it, and
                // top 1 without ORDER BY leaves the choice among several matches to the server.
                if (Cuenta != "FH_GESTION")
                    oPers.Sentencia = "select top 1 id_Estatus from " + Identificador(Cuenta) + "..melvifen_Estatus where est_Nombre like '%" + Texto(Motivo.Trim()) + "%'";
                else
                    oPers.Sentencia = "select top 1 id_Estatus from fh_Estatus where est_Nombre like '%" + Texto(Motivo.Trim()) + "%'";
                Bitacora("Busca Estatus " + oPers.Sentencia);
                DataSet ds = oPers.BuscaInfo(oCon, Trn);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    iMotivo = int.Parse(ds.Tables[0].Rows[0][0].ToString());
                }
                else iMotivo = 1;

                Bitacora("iMotivo  " + iMotivo.ToString());
                if (Cuenta != "FH_GESTION")
                    oPers.Sentencia = "select id_Estatus from " + Identificador(Cuenta) + "..melvifen_incidencia where id_incidencia ='" + Texto(Ticket.Trim()) + "'";
                else
                    oPers.Sentencia = "select id_Estatus from FH_GESTION..FH_INCIDENCIA where id_incidencia =" + Numero(Ticket);
                ds = oPers.BuscaInfo(oCon, Trn);
                Bitacora("Estatus Incidencia " + ds.Tables[0].Rows[0][0].ToString());
                // Throwing sends both cases to the catch, which rolls back and reports the
                // exception message.
                if (ds.Tables[0].Rows[0][0].ToString() == "2")
                    throw (new InvalidProgramException("El ticket esta inhabilitado"));

                if (ds.Tables[0].Rows[0][0].ToString() == "3")
                    throw (new InvalidProgramException("El ticket esta Terminado"));

                if (ds.Tables[0].Rows[0][0].ToString() == "1")
                {
                    if (Cuenta != "FH_GESTION")
                    {
                        //*** Solo servicios de OSA se dan de baja, no FH...
                        oPers.Sentencia = "select COUNT(*) from " + Identificador(Cuenta) + "..MELVIFEN_OrdenSalida osa ";
                        oPers.Sentencia += " inner join " + Identificador(Cuenta) + "..MELVIFEN_Transportista  tra on osa.ID_Transportista =tra.ID_Transportista ";
                        oPers.Sentencia += " where Tra_Descripcion ='FH Logistica' and ID_Incidencia ='" + Texto(Ticket.Trim()) + "'";
                        ds = oPers.BuscaInfo(oCon, Trn);
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            if (int.Parse(ds.Tables[0].Rows[0][0].ToString()) == 0)
                            {
                                throw (new InvalidProgramException("Solo servicios de FH se pueden dar de baja."));
                            }

                        }
                    }
                    if (Cuenta != "FH_GESTION")
                    {
                        // The inner join to the cell-incident table returns no row when the ticket
                        // has no cell record yet, which sends it to the validation branch below
                        // instead.
                        oPers.Sentencia = "select ide_Fechainicio,ic.ID_Status from " + Identificador(Cuenta) + "..melvifen_incidenciadetalle ide";
                        oPers.Sentencia += " inner join FH_ServicioCelular..FH_IncidenciaCelular ic on ic.ID_Incidencia =ide.ID_Incidencia ";
                        oPers.Sentencia += " where ide.id_incidencia ='" + Texto(Ticket) + "' and id_proceso=13";
                    }
                    else
                    {
                        if (Cuenta == "FH_GESTION")
                        {
                            oPers.Sentencia = "select ide_Fechainicio,ic.ID_Status from FH_GESTION..fh_incidenciadetalle ide";
                            oPers.Sentencia += " inner join FH_ServicioCelular..FH_IncidenciaCelular ic on ic.ID_Incidencia =ide.ID_Incidencia ";
                            oPers.Sentencia += " where ide.id_incidencia =" + Numero(Ticket) + " and id_proceso=13";
                        }
                    }
                    Bitacora("Valida Status " + oPers.Sentencia);
                    ds = oPers.BuscaInfo(oCon, Trn);

                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // A process 13 row without a start date rejects the status, matching the
                        // rule in ProcesaTicket().
                        if (ds.Tables[0].Rows[0][0] == DBNull.Value)
                        {
                            bResultado = false;
                            Resultado = "No se ha iniciado el proceso de llegada a sitio.";
                            throw (new InvalidConstraintException(Resultado));
                        }
                        else
                        {
                            // Arguments in order: ticket, status id, 1, IMEI, latitude, longitude,
                            // two empty values, contact. The procedure reports failure through an
                            // Error column above 0, and its Descripcion becomes the exception
                            // message.
                            oPers.Sentencia = "exec FH_ServicioCelular..sp_IncidenciaCelular '" + Texto(Ticket) + "'," + iMotivo.ToString() + ",1,'" + Texto(IMEI.Trim()) + "','" + Texto(Latitud.Trim()) + "','" + Texto(Longitud.Trim()) + "','','','" + Texto(ContactoPOD.Trim()) + "'";

                            DataSet Dss = oPers.BuscaInfo(oCon, Trn);
                            if (int.Parse(Dss.Tables[0].Rows[0]["Error"].ToString()) > 0)
                            {
                                bResultado = false;
                                Resultado = Dss.Tables[0].Rows[0]["Descripcion"].ToString().Trim();
                                throw (new InvalidConstraintException(Resultado));
                            }

                            // The warehouse e-mail goes out only for status ids 16 or 107,
                            // applications 6 or 7, and the account name compared here
                            // case-insensitively. It is passed the instance's Coneccion and
                            // Transaccion, not oCon and Trn.
                            if ((iMotivo == 16 || iMotivo == 107) && (Id_Aplicacion == 6 || Id_Aplicacion == 7) && Cuenta.ToUpper() == "FH_IXBENO".ToUpper())
                            {
                                EnviaNotificiacionWMS2011(Coneccion, Transaccion, Cuenta, Ticket, Motivo);
                            }
                            bResultado = true;
                            Trn.Commit();
                        }
                    }
                    else
                    {
                        // A ticket containing '-' is treated as an account ticket and validated by
                        // the account's procedure as quoted text; otherwise the main procedure
                        // validates it as a number.
                        if (Ticket.IndexOf("-") >= 0)
                            oPers.Sentencia = "Exec " + Identificador(Cuenta) + "..sp_MELVIFEN_ValidaTicket '" + Texto(Ticket) + "'";
                        else
                            oPers.Sentencia = "Exec FH_GESTION..sp_MELVIFEN_ValidaTicket " + Numero(Ticket);

                        DataSet Ds = oPers.BuscaInfo(oCon, Trn);
                        if (int.Parse(Ds.Tables[0].Rows[0]["Error"].ToString()) > 0)
                        {
                            bResultado = false;
                            Resultado = Ds.Tables[0].Rows[0]["Descripcion"].ToString().Trim();
                            throw (new InvalidConstraintException(Resultado));
                        }
                        bResultado = true;

                        oPers.Sentencia = "exec FH_ServicioCelular..sp_IncidenciaCelular '" + Texto(Ticket) + "'," + iMotivo.ToString() + ",1,'" + Texto(IMEI.Trim()) + "','" + Texto(Latitud.Trim()) + "','" + Texto(Longitud.Trim()) + "','','','" + Texto(ContactoPOD.Trim()) + "'";

                        DataSet Dss = oPers.BuscaInfo(oCon, Trn);
                        if (int.Parse(Dss.Tables[0].Rows[0]["Error"].ToString()) > 0)
                        {
                            bResultado = false;
                            Resultado = Dss.Tables[0].Rows[0]["Descripcion"].ToString().Trim();
                            throw (new InvalidConstraintException(Resultado));
                        }
                        if ((iMotivo == 16 || iMotivo == 107) && (Id_Aplicacion == 6 || Id_Aplicacion == 7) && Cuenta.ToUpper() == "FH_IXBENO".ToUpper())
                        {
                            EnviaNotificiacionWMS2011(Coneccion, Transaccion, Cuenta, Ticket, Motivo);
                        }
                        bResultado = true;
                        Trn.Commit();
                    }
                    // Example: Motivo "Entregado" produces "Entregado registrado.".
                    Resultado = Motivo + " registrado.";
                }

            }
            catch (Exception ex)
            {
                bResultado = false;

                Trn.Rollback();
                // A duplicate key on the cell-incident table becomes a readable "already
                // registered" message; any other error shows its own message, and the full
                // exception is logged.
                if (ex.Message.IndexOf("PRIMARY KEY 'PK_FH_IncidenciaCelular_1") > 0)
                {
                    Resultado = "Ya se registro este estatus";
                }
                else
                    Resultado = ex.Message;
                Bitacora("Error:ProcesTicet(Cuenta)::" + ex.ToString());
            }
            // The connection is closed after both success and failure.
            oCon.Close();
            Trn = null;
            oCon = null;

            return bResultado;
        }

        /// <summary>
        /// Appends a timestamped line to a daily log file; every error, including I/O errors, is
        /// swallowed so logging cannot stop the caller.
        /// </summary>
        private void Bitacora(string Mensaje)
        {
            try
            {

                string sFileName = "";
               sFileName = @"c:\tmp\BitTerminaServicio" + System.DateTime.Now.Year.ToString().PadLeft(4, '0') + System.DateTime.Now.Month.ToString().PadLeft(2, '0') + System.DateTime.Now.AddDays(-15).ToString().PadLeft(2, '0') + ".txt";
               if (File.Exists(sFileName))
                    File.Delete(sFileName);

                // The name is the year, month and day, each zero-padded: month 3, day 7 gives the
                // year followed by "0307".
                sFileName = @"c:\tmp\BitTerminaServicio" + System.DateTime.Now.Year.ToString().PadLeft(4, '0') + System.DateTime.Now.Month.ToString().PadLeft(2, '0') + System.DateTime.Now.Day.ToString().PadLeft(2, '0') + ".txt";
                System.IO.FileInfo f = new System.IO.FileInfo(sFileName);
                System.IO.StreamWriter w = f.AppendText();

                try
                {
                    // Prefixes the time as HH:MM:SS plus '!': 9:05:07 gives "09:05:07!" before the
                    // message.
                    Mensaje = System.DateTime.Now.Hour.ToString().PadLeft(2, '0') + ":" + System.DateTime.Now.Minute.ToString().PadLeft(2, '0') + ":" + System.DateTime.Now.Second.ToString().PadLeft(2, '0') + "!" + Mensaje;
                    w.WriteLine(Mensaje);
                    w.Close();
                }
                finally
                {
                    if (w != null) ((IDisposable)w).Dispose();

                }
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal: "O'Neil" becomes "O''Neil";
        /// null becomes an empty string.
        /// </summary>
        private static string Texto(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        /// <summary>
        /// Parses after trimming and prints with invariant culture: " 0042 " becomes "42". Empty or
        /// non-numeric text throws FormatException, so a caller that reaches this with bad input
        /// fails rather than building a statement.
        /// </summary>
        private static string Numero(string valor)
        {
            return long.Parse(valor.Trim()).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Wraps a name in brackets and doubles any ']' inside it: "a]b" becomes "[a]]b]".
        /// </summary>
        private static string Identificador(string nombre)
        {
            return "[" + nombre.Trim().Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Reads the pickup row for the ticket through the helper's own default connection (the
        /// parameterless BuscaInfo), sends the reference and end date to the status web service,
        /// and records the answer with type 'P'. It returns true only when all three steps succeed;
        /// any failure gives false without rethrowing.
        /// </summary>
        public bool CALRANEX_UpDatePickUpMade()
        {
            bool bResultado = false;
            string UpDatePickUpMade = "";
            string vReqReference_ReferenceID = "";
            string vIde_FechaTermino = "";
            string vID_Persona = "";
            try
            {
                oPers.DataBase = "FH_CALRANEX";
                oPers.Servidor = Servidor;
                oPers.Sentencia = "EXEC sp_MELVIFEN_ValidaTicketRecoleccion " + Numero(Ticket);
                DataSet dsV = oPers.BuscaInfo();
                if (dsV.Tables[0].Rows.Count > 0)
                {
                    vReqReference_ReferenceID = dsV.Tables[0].Rows[0]["req_Reference_ReferenceID"].ToString();
                    // Formatting to minutes drops the seconds (14:05:33 becomes "14:05"), and the
                    // dd/MM text is parsed back with the current culture for the service call.
                    vIde_FechaTermino = String.Format("{0:dd/MM/yyyy HH:mm}", (DateTime.Parse(dsV.Tables[0].Rows[0]["Ide_FechaTermino"].ToString())));
                    vID_Persona = dsV.Tables[0].Rows[0]["ID_Persona"].ToString();
                    wsCalranexReturn.MelvifenStatusUpdateWebServicesService rWsCalranex = new wsCalranexReturn.MelvifenStatusUpdateWebServicesService();
                    try
                    {
                        UpDatePickUpMade = rWsCalranex.updatePickupMade(vReqReference_ReferenceID.Trim(), DateTime.Parse(vIde_FechaTermino.Trim()));
                        // Reformats the same date as "yyyyMMdd HH:mm" for the logging procedure.
                        vIde_FechaTermino = String.Format("{0:yyyyMMdd HH:mm}", DateTime.Parse(vIde_FechaTermino));
                        oPers.Sentencia = "exec sp_RegistraWsCalranexReturn 'P','" + Texto(vIde_FechaTermino) + "','" + Texto(vReqReference_ReferenceID) + "','" + Texto(UpDatePickUpMade) + "'," + Numero(ID_Persona) + "," + Id_Aplicacion.ToString();
                        oPers.BuscaInfo();
                        bResultado = true;
                    }
                    catch
                    {
                        bResultado = false;
                    }
                }
            }
            catch
            {
            }
            return bResultado;
        }

        /// <summary>
        /// Same sequence as the pickup method, but it calls the delivered-shipment operation and
        /// logs with type 'D'; the person id comes from the ID_Persona property.
        /// </summary>
        public bool CALRANEX_UpdateShipmentDelivered()
        {
            string vReqReference_ReferenceID = "";
            string vIde_FechaTermino = "";
            bool bResultado = false;
            string UpdateShipmentDelivered = "";
            try
            {
                oPers.DataBase = "FH_CALRANEX";
                oPers.Servidor = Servidor;
                oPers.Sentencia = "EXEC sp_MELVIFEN_ValidaTicketRecoleccion " + Numero(Ticket);
                DataSet dsV = oPers.BuscaInfo();
                if (dsV.Tables[0].Rows.Count > 0)
                {
                    vReqReference_ReferenceID = dsV.Tables[0].Rows[0]["req_Reference_ReferenceID"].ToString();
                    vIde_FechaTermino = String.Format("{0:dd/MM/yyyy HH:mm}", (DateTime.Parse(dsV.Tables[0].Rows[0]["Ide_FechaTermino"].ToString())));
                    wsCalranexReturn.MelvifenStatusUpdateWebServicesService rWsCalranex = new wsCalranexReturn.MelvifenStatusUpdateWebServicesService();
                    try
                    {
                        UpdateShipmentDelivered = rWsCalranex.updateShipmentDelivered(vReqReference_ReferenceID.Trim(), DateTime.Parse(vIde_FechaTermino.Trim()));
                        vIde_FechaTermino = String.Format("{0:yyyyMMdd HH:mm}", DateTime.Parse(vIde_FechaTermino));
                        oPers.Sentencia = "exec sp_RegistraWsCalranexReturn 'D','" + Texto(vIde_FechaTermino) + "','" + Texto(vReqReference_ReferenceID) + "','" + Texto(UpdateShipmentDelivered) + "'," + Numero(ID_Persona) + "," + Id_Aplicacion.ToString();
                        oPers.BuscaInfo();
                        bResultado = true;
                    }
                    catch
                    {
                        bResultado = false;
                    }
                }
            }
            catch
            {
            }
            return bResultado;
        }

        /// <summary>
        /// Sends the plain-text delivery or invalid-order e-mail for a ticket. The recipient comes
        /// from a parameter row chosen by tipoServicio: OND uses one fixed parameter, other types
        /// use a parameter named after Base. Without a recipient row or detail rows nothing is
        /// sent. Exceptions from the queries or from SMTP are not caught here and reach the caller.
        /// </summary>
        private void EnviaNotificiacion(IDbConnection oCon, IDbTransaction oTran, string Base, string Ticket, TipoServicio tipoServicio)
        {
            #region Envia Mensaje
            MailMessage message;
            string sSql = "";
            string sDestinatario = "";
            string Asunto = "";
            string Cuerpo = "";
            string iPersona = "";
            string sServidor = "";
            #region Obtiene email de notificacion
            if (tipoServicio != TipoServicio.OND)
            {
                sSql = "select rtrim(ltrim(pag_valor)) as Correo from fh_gestion..fh_gestionparametro  with (nolock) where pag_parametro='ID_CorreoAvisoEntrega_" + Texto(Base) + "'";
                
            }
            else
            {
                sSql = "select rtrim(ltrim(pag_valor)) as Correo from fh_gestion..fh_gestionparametro  with (nolock)  where pag_parametro='ID_b2b_CorreoONDInvalidoSOTransfer'";
            }

            oPers.Sentencia = sSql;
            DataSet dsD = oPers.BuscaInfo(oCon, oTran);
            if (dsD.Tables[0].Rows.Count > 0)
            {
                sDestinatario = dsD.Tables[0].Rows[0]["Correo"].ToString().Trim();
                // Finds the person whose business name equals Base; that id is the first argument
                // of the account detail procedure, and row 0 is read without a count check.
                sSql = "select id_Persona from fh_gestion..fh_persona with (nolock)   where per_razonsocial='" + Texto(Base) + "'";
                oPers.Sentencia = sSql;
                DataSet ds3;
                ds3 = oPers.BuscaInfo(oCon, oTran);
                iPersona = ds3.Tables[0].Rows[0]["id_Persona"].ToString();
                // Runs in the account database named by Base with the person id, the ticket and
                // fixed empty filter values; its first row supplies reference, service, end date,
                // contact and address.
                sSql = "exec " + Base.Trim() + "..sp_webDetalleincidencias " + iPersona + "," + Numero(Ticket) + ",'',0,'',''";

                oPers.Sentencia = sSql;
                DataSet dsDatos = oPers.BuscaInfo(oCon, oTran);
                #endregion
                if (dsDatos.Tables[0].Rows.Count > 0)
                {
                    #region Arma Contenido de mail
                    // The delivery date falls back to the distribution order's committed date when
                    // the outgoing order has no requested date, and the arrival date is the end
                    // date of process 13.
                    oPers.Sentencia = "select a.descripcion,inc_identificador, razonsocial," +
                                        " 'Fecha_Entrega' =case when osa.Osa_FechaSolEntrega is null then " +
                                        " Odi_FechaCompromiso else osa.Osa_FechaSolEntrega  end  " +
                                        " ,(Select Ide_FechaTermino from fh_gestion..fh_incidenciaDetalle where id_incidencia = i.Id_Incidencia and Id_proceso = 13) FechaLlegadaSitio " +
                                        " from fh_gestion..fh_incidencia i with (nolock)  " +
                                        " left join melvifen..ordendistribucion od  with (nolock) on od.id_incidencia=i.id_incidencia";
                    oPers.Sentencia = oPers.Sentencia + " left outer join " + Base + "..ordensalida  osa  with (nolock) on osa.id_incidencia=i.id_incidencia";
                    oPers.Sentencia = oPers.Sentencia + " left join " + Base + "..cliente c  with (nolock) on c.cliente=od.id_clientedestino ";
                    oPers.Sentencia = oPers.Sentencia + " left join " + Base + "..almacen a  with (nolock) on a.almacen=od.almacen";
                    oPers.Sentencia = oPers.Sentencia + " where i.id_incidencia=" + Numero(Ticket);
                    //Datos Origen.
                    DataSet dsO = oPers.BuscaInfo(oCon, oTran);
                    // Lines end in "\r" and use tabs to align the labels into columns.
                    Cuerpo = "Ticket\t\t\t\t" + Ticket + "" + "\r" + "\r" + "\r";
                    Cuerpo = Cuerpo + "Entidad\t\t\t\t" + Base + "\r";
                    Cuerpo = Cuerpo + "Almacen\t\t\t\t" + dsO.Tables[0].Rows[0]["Descripcion"].ToString().Trim() + "\r";
                    Cuerpo = Cuerpo + "Referencia del cliente\t\t" + dsDatos.Tables[0].Rows[0]["referencia"].ToString().Trim() + "\r";
                    Cuerpo = Cuerpo + "Servicio\t\t\t\t" + dsDatos.Tables[0].Rows[0]["Servicio"].ToString().Trim() + "\r";
                    Cuerpo = Cuerpo + "Proceso\t\t\t\tEntrega al cliente " + "\r" + "\r";
                    Cuerpo = Cuerpo + "Fecha entrega compromiso\t" + dsO.Tables[0].Rows[0]["Fecha_entrega"].ToString().Trim() + "\r";
                    Cuerpo = Cuerpo + "Fecha de llegada a sitio\t" + dsO.Tables[0].Rows[0]["FechaLlegadaSitio"].ToString().Trim() + "\r";
                    Cuerpo = Cuerpo + "Fecha entrega realizada\t\t" + dsDatos.Tables[0].Rows[0]["ide_fechatermino"].ToString().Trim() + "\r" + "\r";
                    Cuerpo = Cuerpo + "Cliente\t\t\t\t" + dsO.Tables[0].Rows[0]["razonsocial"].ToString().Trim() + "\r";
                    Cuerpo = Cuerpo + "Contacto\t\t\t\t" + dsDatos.Tables[0].Rows[0]["odi_contactodestino"].ToString().Trim() + "\r";
                    Cuerpo = Cuerpo + "Direccion de entrega\t\t" + dsDatos.Tables[0].Rows[0]["direccion"].ToString().Trim() + "\r" + "\r";

                    // Lists outgoing orders whose distribution-order ticket is this ticket, one
                    // line per related ticket and reference.
                    sSql = " select osa.id_incidencia,inc_identificador from  " + Base + "..ordensalida osa with (nolock)  ";
                    sSql += " inner join fh_gestion..fh_incidencia i  with (nolock) on i.id_incidencia=osa.id_incidencia";
                    sSql = sSql + " where ID_IncidenciaOrdenDistribucion=" + Numero(Ticket);
                    oPers.Sentencia = sSql;
                    DataSet dsT = oPers.BuscaInfo(oCon, oTran);
                    if (dsT.Tables[0].Rows.Count > 0)
                    {
                        Cuerpo += "Tickets asociados:" + "\r" + "\r" + "Ticket" + "\t" + "Referencia" + "\r";
                        foreach (DataRow R in dsT.Tables[0].Rows)
                        {
                            Cuerpo = Cuerpo + R["id_incidencia"].ToString().Trim() + "\t\t" + R["inc_Identificador"].ToString().Trim() + "\r";
                        }
                        Cuerpo += "\r";
                    }
                    // CodigoAlerta holds whatever the caller or ProcesaTicket() set last; it is
                    // empty unless assigned.
                    Cuerpo = Cuerpo + "\r" + "Codigo de alerta\t\t\t" + CodigoAlerta + "\n" + "\r";

                    #region Parametros envio de mail
                    oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro  with (nolock) where pag_parametro ='ID_ServidorCorreoSMTP'";
                    DataSet dsS = oPers.BuscaInfo(oCon, oTran);
                    if (dsS.Tables[0].Rows.Count > 0)
                    {
                        sServidor = dsS.Tables[0].Rows[0][0].ToString();
                    }
                    // OND requests get the invalid-order subject and other types get the
                    // delivery-confirmation subject; both end with the client reference from the
                    // detail row.
                    if (tipoServicio == TipoServicio.OND)
                    {
                        Asunto = "Administrador de Servicios MELVIFEN. " + Base + "  OND Invalido para Termino de servicio Ticket " + Ticket + " Referencia del cliente " + dsDatos.Tables[0].Rows[0]["referencia"].ToString().Trim();
                    }
                    else
                    {
                        Asunto = "Administrador de Servicios MELVIFEN. " + Base + " Confirmación de entrega Ticket " + Ticket + " Referencia del cliente " + dsDatos.Tables[0].Rows[0]["referencia"].ToString().Trim();
                    }
                    System.Data.DataSet dsParametros = new System.Data.DataSet();
                    oPers.Sentencia = "EXec FH_GESTION..sp_MELVIFEN_ParametrosCorreo";
                    dsParametros = oPers.BuscaInfo(oCon, oTran);
                    // Sender, SMTP host, credentials and port all come from the first row of the
                    // mail-parameters procedure; "ADS" is the sender's display name.
                    MailAddress fromAddresscw = new MailAddress(dsParametros.Tables[0].Rows[0]["UsuarioMensaje"].ToString().Trim(), "ADS");
                    message = new MailMessage(dsParametros.Tables[0].Rows[0]["UsuarioMensaje"].ToString().Trim(), sDestinatario, Asunto, Cuerpo);
                    message.From = fromAddresscw;
                    SmtpClient smtp = new SmtpClient(dsParametros.Tables[0].Rows[0]["Servidor"].ToString().Trim());
                    smtp.Credentials = new NetworkCredential(dsParametros.Tables[0].Rows[0]["Usuario"].ToString().Trim(), dsParametros.Tables[0].Rows[0]["Password"].ToString().Trim());
                    smtp.Port = int.Parse(dsParametros.Tables[0].Rows[0]["PuertoSMTP"].ToString());
                    smtp.Send(message);
                    message = null;
                    #endregion
                }
                #endregion
            }
            #endregion
        }
        /// <summary>
        /// Sends the HTML status e-mail for an account ticket. The account procedure must return
        /// two tables: the first gives the header fields and the second gives one product line per
        /// row. Recipients come from the account's parameter table, and sender and SMTP settings
        /// come from the shared mail-parameters procedure; exceptions propagate to the caller.
        /// </summary>
        public void EnviaNotificiacionWMS2011(IDbConnection oCon, IDbTransaction oTran, string Base, string Ticket, string smotivo)
        {
            #region Envia Mensaje
            MailMessage message;
            string sSql = "";
            string sDestinatario = "";
            string Asunto = "";
            string Adicional = "";
            string Cuerpo = "";
            string sServidor = "";
            string strTabla = "";

            // Identificador brackets the account name, so a name containing ']' still forms one
            // database identifier.
            sSql = "Execute " + Identificador(Base) + "..sp_MELVIFEN_EnviaNotificacionSalida '" + Texto(Ticket.Trim()) + "'";
            oPers.Sentencia = sSql;
            DataSet dss = oPers.BuscaInfo(oCon, oTran);
            if (dss.Tables[0].Rows.Count > 0)
            {
                #region Arma Contenido de mail
                strTabla = "<table width='100%'>";
                strTabla += "<tr><td><font face='Tahoma' size=2><b> Ticket: </b></Font></td><td>" + Ticket.Trim() + "</td></tr>";
                strTabla += "<tr><td><font face='Tahoma' size=2><b> Entidad:</b></Font></td><td>" + Base + "</td></tr>";
                strTabla += "<tr><td><font face='Tahoma' size=2><b> Almacen: </b></Font></td><td>" + dss.Tables[0].Rows[0]["Alm_Descripcion"].ToString().Trim() + "</td></tr>";
                strTabla += "<tr><td><font face='Tahoma' size=2><b> Identificador: </b></Font></td><td>" + dss.Tables[0].Rows[0]["Inc_Identificador"].ToString().Trim() + "</td></tr>";
                strTabla += "<tr><td><font face='Tahoma' size=2><b> Servicio: </b></Font></td><td>" + dss.Tables[0].Rows[0]["Pro_Nombre"].ToString().Trim() + "</td></tr>";
                strTabla += "<tr><td><font face='Tahoma' size=2><b> Proceso: </b></Font></td><td> " + smotivo + "</td></tr>";
                strTabla += "<tr><td><font face='Tahoma' size=2><b> Fecha entrega compromiso: </b></Font></td><td>" + dss.Tables[0].Rows[0]["Osa_FechaCompromisoTermino"].ToString().Trim() + "</td></tr>";
                strTabla += "<tr><td><font face='Tahoma' size=2><b> Fecha de llegada a sitio: </b></Font></td><td>" + dss.Tables[0].Rows[0]["LlegadaSitio"].ToString().Trim() + "</td></tr>";
                strTabla += "<tr><td><font face='Tahoma' size=2><b> Fecha entrega realizada: </b></Font></td><td>" + dss.Tables[0].Rows[0]["Entrega"].ToString().Trim() + "</td></tr>";
                strTabla += "<tr><td><font face='Tahoma' size=2><b> Cliente: </b></Font></td><td>" + dss.Tables[0].Rows[0]["Ene_RazonSocial"].ToString().Trim() + "</td></tr>";
                strTabla += "<tr><td><font face='Tahoma' size=2><b> Contacto </b></Font></td><td>" + dss.Tables[0].Rows[0]["End_Contacto"].ToString().Trim() + "</td></tr>";
                strTabla += "<tr><td>&nbsp;</td><td>&nbsp;</td></tr>";
                strTabla += "</table>";
                strTabla += "<br><h5>Detalle </h5></br>";
                strTabla += "<Table width='90%' border='1'  cellpadding='0' cellspacing='0'><tr align='center'><td><font face='Tahoma' size=2 color='darkBlue'><strong>Clave Producto</strong></font></td><td><font face='Tahoma' size=2 color='darkBlue'><strong>Descripcion</strong></font></td><td><font face='Tahoma' size=2 color='darkBlue'><strong>Cantidad</strong></font></td>";
                // Reads Tables[1] without a count check, so the procedure must return the detail
                // table even when it has no rows.
                foreach (System.Data.DataRow dr in dss.Tables[1].Rows)
                {
                    strTabla += "<tr  ><td><font face='Tahoma' size=1 color='darkgray'>" + dr["Prd_ClaveProducto"].ToString() + "</Font></td><td><font face='Tahoma' size=1 color='darkgray'>" + dr["Prd_Descripcion"].ToString() + "</font></td><td><font face='Tahoma' size=1 color='darkgray'>" + dr["Cantidad"].ToString() + "</font></td></tr>";
                }
                strTabla += "</tr></Table>";
                Cuerpo += strTabla;
                #endregion
                #region Parametros envio de mail
                // When the parameter row is missing, the recipient stays empty.
                oPers.Sentencia = "select ltrim(rtrim(Pag_Valor)) from " + Identificador(Base) + "..MELVIFEN_GestionParametro where Pag_Parametro='ID_CorreosEstatusSalida'";
                DataSet dsS = oPers.BuscaInfo(oCon, oTran);
                if (dsS.Tables[0].Rows.Count > 0)
                {
                    sDestinatario = dsS.Tables[0].Rows[0][0].ToString();
                }
                oPers.Sentencia = "select ltrim(rtrim(Pag_Valor)) from " + Identificador(Base) + "..MELVIFEN_GestionParametro where Pag_Parametro='ID_ServidorCorreo'";
                dsS = oPers.BuscaInfo(oCon, oTran);
                if (dsS.Tables[0].Rows.Count > 0)
                {
                    sServidor = dsS.Tables[0].Rows[0][0].ToString();
                }
                Asunto = "ADS MELVIFEN. " + Base + "  Estatus de servicio Ticket " + Ticket.Trim() + " Referencia del cliente " + dss.Tables[0].Rows[0]["Inc_Identificador"].ToString().Trim();
                message = new MailMessage("avisos@correo.example", sDestinatario, Asunto, Cuerpo);
                // The body is the HTML table built above, so it is flagged as HTML.
                message.IsBodyHtml = true;
                System.Data.DataSet dsParametros = new System.Data.DataSet();
                oPers.Sentencia = "EXec FH_GESTION..sp_MELVIFEN_ParametrosCorreo";
                dsParametros = oPers.BuscaInfo(oCon, oTran);
                // Replaces the sender given to the constructor with the address from the mail
                // parameters, shown as "ADS".
                MailAddress fromAddresscw = new MailAddress(dsParametros.Tables[0].Rows[0]["UsuarioMensaje"].ToString().Trim(), "ADS");
                message.From = fromAddresscw;
                SmtpClient smtp = new SmtpClient(dsParametros.Tables[0].Rows[0]["Servidor"].ToString().Trim());
                smtp.Credentials = new NetworkCredential(dsParametros.Tables[0].Rows[0]["Usuario"].ToString().Trim(), dsParametros.Tables[0].Rows[0]["Password"].ToString().Trim());
                smtp.Port = int.Parse(dsParametros.Tables[0].Rows[0]["PuertoSMTP"].ToString());
                smtp.Send(message); message = null;
                #endregion
            }
            #endregion
        }
		#region Get, Set

		/// <summary>
		/// Must be open, and paired with Transaccion when one is used, before calling the
		/// parameterless ProcesaTicket; its Database name also gates the bag and OS rules.
		/// </summary>
		public System.Data.IDbConnection Coneccion
		{
			get{return m_dbCon;}
			set{m_dbCon=value;}
		}
		public System.Data.IDbTransaction Transaccion
		{
			get{return m_Tran;}
			set{m_Tran=value;}
		}


		public string Servidor
		{
			get{return m_Servidor;}
			set{m_Servidor=value;}
		}
		/// <summary>
		/// The parameterless overload needs numeric text; the account overload also accepts text
		/// containing '-', which is sent quoted to account procedures.
		/// </summary>
		public string Ticket
		{
			get{return m_Ticket;}
			set{m_Ticket=value;}
		}

		/// <summary>
		/// Empty selects the arrival/closing path; non-empty selects the delay-reason path and is
		/// appended to the incident note.
		/// </summary>
		public string Motivo
		{
			get{return m_Motivo;}
			set{m_Motivo=value;}
		}
		/// <summary>
		/// Set by nearly every exit of both overloads, so it explains the false or true just
		/// returned.
		/// </summary>
		public string Resultado
		{
			get{return m_Resultado;}
			set{m_Resultado=value;}
		}
		/// <summary>
		/// Printed in the POD and OND e-mail body; ProcesaTicket() sets it only when it rejects a
		/// transfer order.
		/// </summary>
		public string CodigoAlerta
		{
			get{return m_CodigoAlerta;}
			set{m_CodigoAlerta=value;}
		}
		public string ContactoPOD
		{
			get{return m_ContactoPOD;}
			set{m_ContactoPOD=value;}
		}
		/// <summary>
		/// Empty means the server's current time; otherwise the text is inserted quoted as-is, so
		/// it must be in a format the server can convert to a date.
		/// </summary>
		public string NuevaFechaPOD
		{
			get{return m_FechaPOD;}
			set{m_FechaPOD=value;}
		}
		/// <summary>
		/// Lets a missing start date on process 13 be filled in rather than rejected, and makes
		/// closing also end process 8.
		/// </summary>
		public bool TerminoxVentanilla
		{
			get{return m_TerminoxVentanilla;}
			set{m_TerminoxVentanilla=value;}
		}
		public string ID_Persona
		{
			get{return m_IDPersona;}
			set{m_IDPersona=value;}
		}
		/// <summary>
		/// Written to detail rows; values 6 and 7 enable the bag, OS and warehouse e-mail rules.
		/// </summary>
		public int Id_Aplicacion
		{
			get{return m_IdAplicacion;}
			set{m_IdAplicacion=value;}
		}
		public string Latitud
		{
			get{return m_Latitud;}
			set{m_Latitud=value;}
		}
		public string Longitud
		{
			get{return m_Longitud;}
			set{m_Longitud=value;}
		}
		/// <summary>
		/// Backs the bag number checked by the bag-only and bag-with-Motivo rules.
		/// </summary>
		public string NodeBolsa
		{
			get{return m_NoBolsa;}
			set{m_NoBolsa=value;}
		}
		/// <summary>
		/// A single OS number or a '|'-separated list; each part must parse as a long.
		/// </summary>
		public string NoOS
		{
			get{return m_NoOS;}
			set{m_NoOS=value;}
		}
		public bool NuevaEstructura
		{
			get{return m_bNuevaEstructura;}
			set{m_bNuevaEstructura=value;}
		}
		/// <summary>
		/// Sent only by the account overload, to the cell-incident procedure.
		/// </summary>
		public string IMEI
		{
			get{return m_IMEI;}
			set{m_IMEI=value;}
		}
		#endregion

        /// <summary>
        /// OND selects the invalid-order recipient and subject in EnviaNotificiacion; POD selects
        /// the per-account delivery recipient and confirmation subject.
        /// </summary>
        private enum TipoServicio : int { OND, ETA, POD };
    }
}
