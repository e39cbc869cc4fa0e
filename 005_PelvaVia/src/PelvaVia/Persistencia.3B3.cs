/*
 * Builds the pipe-delimited 3b3 text file for one order and ship code, translates it to XML and
 * hands the result over for sending, running every query on the caller's connection and
 * transaction. Genera3b3 first asks NotificarB2B whether the incident tied to the order should be
 * reported, then loads the newest matching B2B_3B3CAB header, writes four lines from it, runs the
 * translator on the file, stores the XML file name back on the header rows and calls
 * ColocaArchivoaEnviar. Progress is kept in the shared fields linea_truncada, CarpetaDestino,
 * Archivo and Sinserta, and oPers receives each statement in Sentencia before Muestra runs it.
 */
using System;
using System.Data;
using System.IO;
using System.Threading;
using System.Data.SqlClient;


namespace PelvaVia
{
    public partial class Persistencia : clsFHL_LecturaXML
    {
        /// <summary>
        /// Método utilizado para el reproceso del 3b3 y por etapas.
        /// </summary>
        public Boolean Genera3b3(String Orden, String Tipo, ref Boolean bEncontro, IDbConnection Oconecc, IDbTransaction Trans)
        {
            // Returns false only when an exception is caught, with mensajes holding its text;
            // every other exit returns true, including skipping the send or finding no header, so
            // callers read bEncontro to tell the no-header case apart.
            Bitacora("Genera3b3(string Orden, string Tipo, ref bool bEncontro, IDbConnection Oconecc, IDbTransaction Trans)");
            // Set before any query, so it stays true on every path except the empty header query,
            // including the early exit when NotificarB2B declines and any failure caught later.
            bEncontro = true;

            // oPers is shared state; its target database and server are copied from this object
            // before the first query, and copied again before the folder lookup.
            oPers.BaseDatos = BaseDatos;
            oPers.Servidor = Servidor;

            String queryMensaje       = "";
            String queryConsecutivo    = "";
            String tipoTransaccion    = "3b3";
            String idTransaccion        = "";


            Bitacora("Inicia Generar 3b3 " + Tipo);


            //cargar los valores de la traduccion
            ATEB.Traductor.CallTraduction oTraductor = new ATEB.Traductor.CallTraduction();


            // Any exception in the steps below lands in the catch, such as a date that
            // DateTime.Parse rejects or a failed translation, and the catch appends linea_truncada
            // so the last checkpoint reached is reported.
            try
            {
                //verificar que el envio esté activo 
                oPers.Sentencia = "select top 1 id_incidencia " +
                                   "from fh_Gestion..fh_incidencia " +
                                   "where inc_identificador='"+ EscapaComillas(Orden)  +"' "+
                                   "order by 1 ";

                DataSet oDatosINcidencia = oPers.Muestra(Trans, Oconecc);

                // When the order has no incident row, idTransaccion stays empty and that empty
                // value is what NotificarB2B receives.
                if (oDatosINcidencia.Tables[0].Rows.Count > 0)
                    idTransaccion = oDatosINcidencia.Tables[0].Rows[0][0].ToString();

                // A false answer ends the method with true and no file, leaving bEncontro true.
                if (NotificarB2B(idTransaccion, Oconecc, Trans) == false)
                {
                    return true;
                }



                //obtener el consecutivo del archivo.
                oPers.Sentencia = "select isnull(MAX(Id_B2B_3B11_Cab),0) from B2B_3B11CAB";

                // isnull(MAX(...),0) makes this query return one row even on an empty table, so
                // queryConsecutivo becomes 0 there rather than staying empty.
                DataSet oDatosRetor = oPers.Muestra(Trans, Oconecc);

                if (oDatosRetor.Tables[0].Rows.Count > 0)
                    queryConsecutivo = oDatosRetor.Tables[0].Rows[0][0].ToString();
                
                linea_truncada = "Obtuvo el parametro del maximo del 3b11cab";


                 // The batch opens by declaring @id_3b11_cab with that consecutive value, for
                 // example "set @id_3b11_cab = 0; " on an empty table, and the header select
                 // follows it.
                 oPers.Sentencia = "declare @id_3b11_cab numeric(18); set @id_3b11_cab = " + queryConsecutivo + "; ";
                oPers.Sentencia += "select  top 1";
                oPers.Sentencia += "Id_B2B_3B3_cab,Id_Incidencia,almacen,C3B3_DocRegId,C3B3_DocPipId,";               
                oPers.Sentencia += "C3B3_DocFunCode,C3B3_DocDocId,C3B3_DocDocVersion,C3B3_F_RRegId,";                
                oPers.Sentencia += "C3B3_F_RClassCode,C3B3_F_RPartnerId,C3B3_F_RPartnerName,";
                oPers.Sentencia += "C3B3_F_RChainCode,C3B3_F_RPartClassCode,C3B3_F_RContactName,";
                oPers.Sentencia += "C3B3_F_REmail,C3B3_F_RTelephone,C3B3_T_RRegId,C3B3_T_RClassCode,";
                oPers.Sentencia += "C3B3_T_RPartnerId,C3B3_T_RPartnerName,C3B3_T_RChainCode,";
                oPers.Sentencia += "C3B3_T_RPartClassCode,C3B3_T_RContactName,C3B3_T_REmail,";
                oPers.Sentencia += "C3B3_T_RTelephone,C3B3_SSHRegId,C3B3_SSHOrderNumber,";
                oPers.Sentencia += "C3B3_SSHSignature,C3B3_SSHScacCode,C3B3_SSHShipCode,";
                oPers.Sentencia += "C3B3_SSHShipDescription,C3B3_SSHShipReporting,C3B3_SSHShipReference,";                
                oPers.Sentencia += "C3B3_SSHShipType,C3B3_SSHTpAccount,C3B3_SSHTpLocation,";                
                oPers.Sentencia += "C3B3_SSHService,C3B3_SSHWeigth,C3B3_SSHUom,C3B3_DocDateTime,C3B3_SSHMessageDate,C3B3_SSHDateTimeEvent,C3B3_SSHWeigth,C3B3_SSHPhoneContact  from B2B_3B3CAB ";
                oPers.Sentencia += "where C3B3_SSHOrderNumber='" + EscapaComillas(Orden) + "'";
                oPers.Sentencia += " and C3B3_SSHShipCode='" + EscapaComillas(Tipo) + "'";
                // Top 1 with descending header id picks the newest header when several share the
                // same order number and ship code.
                oPers.Sentencia += " Order By Id_B2B_3B3_Cab desc";
                
                queryMensaje = oPers.Sentencia;

                Bitacora(queryMensaje);

                DataSet oDatosF = oPers.Muestra(Trans, Oconecc);            

                linea_truncada = "Genero el query para generar archivo 3b3";

                // No header means nothing to send: bEncontro becomes false and the method still
                // returns true, so this case is not reported as an error.
                if (oDatosF.Tables[0].Rows.Count == 0)
                {
                    linea_truncada = "NO encontro datos para generar el archivo";
                    Bitacora (linea_truncada);

                    bEncontro = false;
                    return true;
                }
                bEncontro = true;
                linea_truncada = "Encontro datos para generar archivo 3b3";
                                
                //inicializacion de variables & banderas
                Boolean bHuboError = false, bActNovedades = false;

                //obtener la carpeta destino
                oPers.BaseDatos = BaseDatos;
                oPers.Servidor = Servidor;
                // If the parameter row is missing, CarpetaDestino keeps whatever value the field
                // already held from earlier use of this object.
                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_out'";                

                DataSet oDatosF1 = oPers.Muestra(Trans, Oconecc);            

                if (oDatosF1.Tables[0].Rows.Count > 0)
                    CarpetaDestino = oDatosF1.Tables[0].Rows[0][0].ToString().Trim();
                
                linea_truncada = "Obtuvo la carpeta destino para generar el archivo";


                //obtener el nombre del archivo
                Thread.Sleep(3000);                

                // Generar el nombre del archivo
                oPers.Sentencia = "select  fh_calranex.dbo.nombrearchivo ('" + tipoTransaccion + "')";

                // The file name comes from a database function given the transaction type "3b3",
                // called after a three-second pause that blocks the calling thread; if no row
                // returns, Archivo keeps its previous value.
                DataSet oDatosF2 = oPers.Muestra(Trans, Oconecc);

                if (oDatosF2.Tables[0].Rows.Count > 0)
                    Archivo = oDatosF2.Tables[0].Rows[0][0].ToString().Trim();


                Bitacora("Carpeta Destino: " + CarpetaDestino.Trim());

                //genera archivo del 3b3
                String fichero = CarpetaDestino.Trim() + "\\" + Archivo;

                // fichero joins folder and name with a backslash, so a folder "out" and name
                // "A1.txt" give "out\A1.txt".
                linea_truncada = "Armo correctamente el nombre del archivo para la generacion";

                Bitacora (linea_truncada +  "          " + fichero);

                // With OpenOrCreate the file is created when absent; otherwise the existing file
                // is opened for writing from its start.
                FileStream fs = new FileStream(fichero, FileMode.OpenOrCreate,FileAccess.Write);
                StreamWriter swArchivo = new StreamWriter(fs);
                
                //1 se formatea el campo de fecha
                linea_truncada = "Formateara el campo de fecha del documento";
                // DateTime.Parse uses the current culture and throws on an empty column, which the
                // catch turns into a false return. The result is reshaped so that a time of
                // 14:05:09 ends as "T14:05:09.001Z", always with a fixed .001 fraction and Z
                // suffix whatever the stored fraction or zone.
                String sC3B3_DocDateTime = oDatosF.Tables[0].Rows[0]["C3B3_DocDateTime"].ToString();
                sC3B3_DocDateTime = DateTime.Parse(sC3B3_DocDateTime).ToString("yyyy-MM-dd HH:mm:ss");
                sC3B3_DocDateTime = sC3B3_DocDateTime.Replace(' ', 'T');
                sC3B3_DocDateTime = sC3B3_DocDateTime + ".001Z";
                linea_truncada = "Logro formatear el campo de fecha del documento";

                // Each record line is the trimmed columns joined with "|" plus a trailing "|", and
                // the whole line goes through ReemplazaCaractersNoPermitidos; the file holds, in
                // order, the document line, the F_R partner line, the T_R partner line and the SSH
                // line.
                swArchivo.WriteLine(ReemplazaCaractersNoPermitidos(oDatosF.Tables[0].Rows[0]["C3B3_DocRegId"].ToString().Trim() + "|" +
                                        oDatosF.Tables[0].Rows[0]["C3B3_DocPipId"].ToString().Trim() + "|" +
                                        oDatosF.Tables[0].Rows[0]["C3B3_DocFunCode"].ToString().Trim() + "|" +
                                        oDatosF.Tables[0].Rows[0]["C3B3_DocDocId"].ToString().Trim() + "|" +
                                        sC3B3_DocDateTime + "|" +
                                        oDatosF.Tables[0].Rows[0]["C3B3_DocDocVersion"].ToString().Trim() + "|"));

                // linea_truncada is overwritten after each step, so on failure it holds the last
                // label set before the exception, not necessarily a description of the step that
                // threw.
                linea_truncada = "Estaba escribiendo la linea del DOC en el archivo";

                swArchivo.WriteLine(ReemplazaCaractersNoPermitidos(oDatosF.Tables[0].Rows[0]["C3B3_F_RRegId"].ToString().Trim() + "|" +
                                        oDatosF.Tables[0].Rows[0]["C3B3_F_RClassCode"].ToString().Trim() + "|" +
                                        oDatosF.Tables[0].Rows[0]["C3B3_F_RPartnerId"].ToString().Trim() + "|" +
                                        oDatosF.Tables[0].Rows[0]["C3B3_F_RPartnerName"].ToString().Trim() + "|" +
                                        oDatosF.Tables[0].Rows[0]["C3B3_F_RChainCode"].ToString().Trim() + "|" +
                                        oDatosF.Tables[0].Rows[0]["C3B3_F_RPartClassCode"].ToString().Trim() + "|" +
                                        oDatosF.Tables[0].Rows[0]["C3B3_F_RContactName"].ToString().Trim() + "|" +
                                        oDatosF.Tables[0].Rows[0]["C3B3_F_REmail"].ToString().Trim() + "|" +
                                        oDatosF.Tables[0].Rows[0]["C3B3_F_RTelephone"].ToString().Trim() + "|"));

                linea_truncada = "Estaba escribiendo la linea del T_R en el archivo";


                swArchivo.WriteLine(ReemplazaCaractersNoPermitidos(oDatosF.Tables[0].Rows[0]["C3B3_T_RRegId"].ToString().Trim() + "|" +
                                        oDatosF.Tables[0].Rows[0]["C3B3_T_RClassCode"].ToString().Trim() + "|" +
                                        oDatosF.Tables[0].Rows[0]["C3B3_T_RPartnerId"].ToString().Trim() + "|" +
                                        oDatosF.Tables[0].Rows[0]["C3B3_T_RPartnerName"].ToString().Trim() + "|" +
                                        oDatosF.Tables[0].Rows[0]["C3B3_T_RChainCode"].ToString().Trim() + "|" +
                                        oDatosF.Tables[0].Rows[0]["C3B3_T_RPartClassCode"].ToString().Trim() + "|" +
                                        oDatosF.Tables[0].Rows[0]["C3B3_T_RContactName"].ToString().Trim() + "|" +
                                        oDatosF.Tables[0].Rows[0]["C3B3_T_REmail"].ToString().Trim() + "|" +
                                        oDatosF.Tables[0].Rows[0]["C3B3_T_RTelephone"].ToString().Trim() + "|"));


                linea_truncada = "Estaba escribiendo la linea del F_R en el archivo";
                Bitacora (linea_truncada);

                linea_truncada = "Formateara el campo de fecha del SSHMessageDate";
                // Same reshaping as the document date, applied to the message date and then the
                // event date; both strings feed the SSH line.
                String sSSHMessageDate = oDatosF.Tables[0].Rows[0]["C3B3_SSHMessageDate"].ToString();
                sSSHMessageDate = DateTime.Parse(sSSHMessageDate).ToString("yyyy-MM-dd HH:mm:ss");
                sSSHMessageDate = sSSHMessageDate.Replace(' ', 'T');
                sSSHMessageDate = sSSHMessageDate + ".001Z";
                linea_truncada = "Logro formatear la fecha del SSHMessageDate";

                linea_truncada = "Formateara el campo de fecha del SSHDateTimeEvent";
                String sSSHDateTimeEvent = oDatosF.Tables[0].Rows[0]["C3B3_SSHDateTimeEvent"].ToString();
                sSSHDateTimeEvent = DateTime.Parse(sSSHDateTimeEvent).ToString("yyyy-MM-dd HH:mm:ss");
                sSSHDateTimeEvent = sSSHDateTimeEvent.Replace(' ', 'T');
                sSSHDateTimeEvent = sSSHDateTimeEvent + ".001Z";
                linea_truncada = "Logro formatear la fecha del SSHDateTimeEvent";

                Bitacora(linea_truncada);

                linea_truncada = "Hara validaciones del Job Number";
                String sIdJob;
                 // The job number is the ship reference when present and non-empty, otherwise the
                 // header id; for example a null reference on header 57 gives "57". The length
                 // test runs on the untrimmed text, so a reference made only of spaces is kept and
                 // trims to an empty field.
                 if (oDatosF.Tables[0].Rows[0]["C3B3_SSHShipReference"] == System.DBNull.Value)
                     sIdJob = oDatosF.Tables[0].Rows[0]["Id_B2B_3B3_cab"].ToString().Trim();
                else
                {
                    if (oDatosF.Tables[0].Rows[0]["C3B3_SSHShipReference"].ToString().Length == 0)
                        sIdJob = oDatosF.Tables[0].Rows[0]["Id_B2B_3B3_cab"].ToString().Trim();
                    else
                        sIdJob   = oDatosF.Tables[0].Rows[0]["C3B3_SSHShipReference"].ToString().Trim();                                
                }
                Bitacora(linea_truncada);

                // Only the exact, case-sensitive Tipo "DPD" takes the ship type from the header;
                // every other code writes the fixed value "SRN".
                String sShipType = "SRN";
                if (Tipo == "DPD")
                    sShipType = oDatosF.Tables[0].Rows[0]["C3B3_SSHShiptype"].ToString().Trim();

                // Sinserta is a shared field, reused here for the SSH line and later for the
                // update statement. In this line TpLocation comes before TpAccount, the reverse of
                // their order in the select, and the two dates are the formatted strings built
                // above.
                Sinserta = oDatosF.Tables[0].Rows[0]["C3B3_SSHRegId"].ToString().Trim() + "|" +                           
                            sSSHMessageDate + "|" +
                            oDatosF.Tables[0].Rows[0]["C3B3_SSHOrderNumber"].ToString().Trim() + "|" +
                            oDatosF.Tables[0].Rows[0]["C3B3_SSHSignature"].ToString().Trim() + "|" +
                            oDatosF.Tables[0].Rows[0]["C3B3_SSHScacCode"].ToString().Trim() + "|" +
                            sSSHDateTimeEvent + "|" +
                            oDatosF.Tables[0].Rows[0]["C3B3_SSHShipCode"].ToString().Trim() + "|" +
                            oDatosF.Tables[0].Rows[0]["C3B3_SSHShipDescription"].ToString().Trim() + "|" +
                            oDatosF.Tables[0].Rows[0]["C3B3_SSHShipReporting"].ToString().Trim() + "|" +
                            sIdJob + "|" +

                            sShipType.Trim() + "|" +
                            oDatosF.Tables[0].Rows[0]["C3B3_SSHTpLocation"].ToString().Trim() + "|" +
                            oDatosF.Tables[0].Rows[0]["C3B3_SSHTpAccount"].ToString().Trim() + "|" +
                            oDatosF.Tables[0].Rows[0]["C3B3_SSHService"].ToString().Trim() + "|" +
                            oDatosF.Tables[0].Rows[0]["C3B3_SSHWeigth"].ToString().Trim() + "|" +
                            oDatosF.Tables[0].Rows[0]["C3B3_SSHUom"].ToString().Trim() + "|" +
                            oDatosF.Tables[0].Rows[0]["C3B3_SSHPhoneContact"].ToString().Trim() + "|" ;


                swArchivo.WriteLine(ReemplazaCaractersNoPermitidos(Sinserta));

                linea_truncada = "Estaba escribiendo la linea del SSH en el archivo";
                
                //cerrar el archivo.
                swArchivo.Close();

                // Closing the writer above flushes the four lines and releases the file before the
                // size check and the translator read it.
                Bitacora("Guardo info en archivo txt");
                Bitacora ("Numero de Orden: " + oDatosF.Tables[0].Rows[0]["C3B3_SSHOrderNumber"].ToString().Trim()  +  "TLP: " + oDatosF.Tables[0].Rows[0]["C3B3_SSHTpAccount"].ToString().Trim()   );


                linea_truncada = "Cerro el archivo de generacion";
                // Replace swaps every "txt" in the whole path, folder names included, so
                // "out\A1.txt" becomes "out\A1.xml"; this is the path the translator writes to and
                // the one handed on for sending.
                oTraductor.FileNameResponse = fichero.Replace("txt", "xml");

                //obtener las rutas de los MAPAS
                oTraductor.MapsPath = "c:\\proyectos\\Calranex\\Maps\\CALRANEX";

                // The existence check only logs the size or a notice; translation runs either way.
                if (File.Exists(fichero))
                {
                    FileInfo elArchivo = new FileInfo(fichero);
                    Bitacora("Tamaño: " + elArchivo.Length.ToString());
                    elArchivo = null;

                }
                else
                {
                    Bitacora("El archivo: " + fichero + ", no se genero");
                }

                linea_truncada = "Obtuvo los mapas para la traduccion del archivo";


                Bitacora("Traducira el archivo: " + fichero);
                // On a failed translation the detail goes to strError, the log and EnviaMensaje
                // with the text file path, and the thrown exception sends control to the catch so
                // the method returns false.
                if (oTraductor.RunTraduction("MiviTec", "CALRANEX", "3B3", fichero) == false)
                {
                    strError = "Error al traducir: " + oTraductor.Error + "\n" + fichero + "     Orden:  " + Orden + "    Tipo:  " + Tipo;
                    Bitacora(strError);
                    EnviaMensaje(fichero, strError, Oconecc, Trans);
                    throw new ArgumentNullException();
                }
                
                Bitacora ("Tradujo el archivo");

                // idTransaccion is reloaded from the header table by order number alone, falling
                // back to empty when no table or row comes back.
                oPers.Sentencia = "select id_incidencia from b2b_3b3cab where c3b3_sshordernumber='" + EscapaComillas(Orden) + "'";                

                DataSet oDatosF4 = oPers.Muestra(Trans, Oconecc);

                if (oDatosF4.Tables.Count > 0)
                {
                    if(oDatosF4.Tables[0].Rows.Count > 0)
                        idTransaccion = oDatosF4.Tables[0].Rows[0][0].ToString().Trim();
                    else
                        idTransaccion = "";
                }
                else
                    idTransaccion = "";


                //obtener la carpeta destino
                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_out'";

                // Unlike the first lookup, a missing parameter here resets CarpetaDestino to
                // empty.
                DataSet oDatosF3 = oPers.Muestra(Trans, Oconecc);

                if (oDatosF3.Tables[0].Rows.Count > 0)
                    CarpetaDestino = oDatosF3.Tables[0].Rows[0][0].ToString().Trim();
                else
                    CarpetaDestino = "";

                Bitacora("Se actualiza en B2B_3B3CAB el nombre del archivo");
                //actualizar la tabla de B2B_3B3Cab
                 Sinserta = "update B2B_3B3CAB set C3B3_Archivo = '" + EscapaComillas(Path.GetFileName(oTraductor.FileNameResponse.Trim())) + "'";
                 Sinserta = Sinserta + "where C3B3_SSHOrderNumber='" + EscapaComillas(Orden) + "'";
                 Sinserta = Sinserta + " and C3B3_SSHShipCode='" + EscapaComillas(Tipo) + "'";


                oPers.Sentencia = Sinserta;
                Bitacora(Sinserta);


                 // Muestra also executes the update inside the caller's transaction; its result is
                 // not inspected.
                 oPers.Muestra(Trans, Oconecc);                

                //colocar la traduccion en el servidor para enviar
                Bitacora("Se colocara el archivo" + Path.GetFileName(oTraductor.FileNameResponse.Trim()) + " en el servidor para enviar a CALRANEX");
                // A failed hand-off is reported through EnviaMensaje with the text file name and
                // the extended linea_truncada, but the method still returns true.
                if (ColocaArchivoaEnviar(oTraductor.FileNameResponse) == false)
                {
                    linea_truncada = linea_truncada + "No se coloco el archivo: " + oTraductor.FileNameResponse + " en el servidor para enviar";
                    EnviaMensaje(Archivo, linea_truncada, Oconecc, Trans);
                }
                else
                    Bitacora("Se coloco el archivo en el servidor para enviar a CALRANEX");                

                linea_truncada = "Tradujo el archivo de txt a xml";

                return true;

            }        
            catch (Exception ex)
            {
                // mensajes gets the exception text plus the last checkpoint; for a failed
                // translation that is the thrown exception's default message followed by the maps
                // checkpoint, since the detailed text went to strError.
                mensajes = ex.Message + "\n" + linea_truncada;

                return false;
            }
        }


    }
}
