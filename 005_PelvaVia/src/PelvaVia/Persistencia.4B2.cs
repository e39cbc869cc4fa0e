/*
 * Writes the pipe-delimited outbound 4B2 text file for one incidence, translates it to XML,
 * records the file path on the header rows and hands the XML on for sending. A stored procedure
 * first decides whether the incidence belongs to Genera4b3 instead. Otherwise NotificarB2B gates
 * the work, a header row is created if none exists, and the newest header and its detail rows are
 * written as DOC, F_R, T_R, RCV and RIH lines, then RID/SER pairs. Every query reuses
 * oPers.Sentencia and runs on the caller's connection and transaction. linea_truncada records the
 * last step reached so the catch can report where it failed.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
namespace PelvaVia
{
    public partial class Persistencia:clsFHL_LecturaXML
    {

        /// <summary>
        /// Returns false only when an exception is caught, with the text left in MensajeError. It
        /// also returns true when NotificarB2B declines or no header row is found, so true does not
        /// mean a file was made. strError is filled only on a translation failure or by Genera4b3.
        /// </summary>
        public bool Genera4b2(string Incidencia, ref string strError, IDbConnection oCon, IDbTransaction oTran)
        {


            // Target database and server must be set on oPers before the first Muestra call below.
            oPers.BaseDatos = BaseDatos;
            oPers.Servidor = Servidor;

            // Created up front but used only after the text file is closed, to produce the XML
            // version.
            ATEB.Traductor.CallTraduction trad = new ATEB.Traductor.CallTraduction();
            string nomArchivo = "4b2";

            //Primero validamos si debemos generar 4b3
                oPers.Sentencia = "EXEC sp_FHL_OrdenEntrada_4B_Decide @ID_Incidencia = '" + (Incidencia ?? "").Replace("'", "''") + "',@DevuelveSet = 1";
                // The decision query runs outside the try block, so an exception here, or from
                // Genera4b3, propagates to the caller instead of becoming a false return.
                DataSet recV = oPers.Muestra(oTran, oCon);
            // Only the last result set of the procedure is read, and only if it has rows and an
            // ErrorDesc column; any other shape falls through to the 4B2 path.
            if (recV != null && recV.Tables.Count > 0 && recV.Tables[recV.Tables.Count - 1].Rows.Count > 0 && recV.Tables[recV.Tables.Count - 1].Columns.Contains("ErrorDesc"))
            {
                if(recV.Tables[recV.Tables.Count - 1].Rows[0]["ErrorDesc"].ToString() == "4B3")
                {
                    // The 4B3 result is returned as is and none of the 4B2 steps below run.
                    return Genera4b3(Incidencia, ref strError, oCon, oTran);
                }
            }

            //si no la generamos procedemos con la 4b2
            try
            {

                // When no B2B notification is wanted the method ends here as a success without
                // writing anything.
                if (!NotificarB2B(Incidencia, oCon, oTran))
                {
                    return true;
                }

                // Checks for an existing header so that Sp_B2B4B2_inserta runs only once per
                // incidence; a null result skips the insert entirely.
                oPers.Sentencia = "select id_incidencia from b2b_4b2cab where id_incidencia='" + (Incidencia ?? "").Replace("'", "''") + "'";
                DataSet b2b4b2 = oPers.Muestra(oTran, oCon);
                if (b2b4b2 != null)
                {
                    if (b2b4b2.Tables[0].Rows.Count == 0)
                    {
                        // The returned set is not used; the call is made only for its insert.
                        oPers.Sentencia = "Sp_B2B4B2_inserta '" + (Incidencia ?? "").Replace("'", "''") + "'";
                        DataSet b2b4b2n = oPers.Muestra(oTran, oCon);
                    }
                }


                linea_truncada = "Armara el Query para la generacion del archivo de envio";

                oPers.Sentencia = "select  top 1";
                oPers.Sentencia += "Id_B2B_4B2_Cab,Id_Incidencia,almacen,C4B2_DocRegId,C4B2_DocPipId,";
                oPers.Sentencia += "C4B2_DocFunCode,C4B2_DocDocId,C4B2_DocDateTime,C4B2_DocVersion,";
                oPers.Sentencia += "C4B2_F_RRegId,C4B2_F_RClassCode,C4B2_F_RPartnerId,C4B2_F_RPartnerName,";
                oPers.Sentencia += "C4B2_F_RChainCode,C4B2_F_RPartClassCode,C4B2_F_RContactName,";
                oPers.Sentencia += "C4B2_F_REmail,C4B2_F_RTelephone,C4B2_T_RRegId,C4B2_T_RClassCode,";
                oPers.Sentencia += "C4B2_T_RPartnerId,C4B2_T_RPartnerName,C4B2_T_RChainCode,";
                oPers.Sentencia += "C4B2_T_RPartClassCode,C4B2_T_RContactName,C4B2_T_REmail,";
                oPers.Sentencia += "C4B2_T_RTelephone,C4B2_RCVRegId,C4B2_RCVIdentificaLocation,";
                oPers.Sentencia += "C4B2_RCVTpAccount,C4B2_RCVTpLocation,C4B2_RIHRegId,";
                oPers.Sentencia += "C4B2_RIHOrderNumber,C4B2_RIHOrderType,C4B2_RIHReceipReport,C4B2_RIHTotalRecived,";
                oPers.Sentencia += "C4B2_RIHReceiptDate,C4B2_RIHTrackingReference,C4B2_RIHTrackingCode,C4B2_RIHJobNumber ";
                oPers.Sentencia += " from B2B_4B2CAB ";
                // With top 1 and descending Id_B2B_4B2_Cab, only the newest header row of the
                // incidence feeds the file.
                oPers.Sentencia += "where Id_Incidencia='" + (Incidencia ?? "").Replace("'", "''") + "' Order By Id_B2B_4B2_Cab desc";


                DataSet rec = oPers.Muestra(oTran, oCon);

                linea_truncada = "Genero el Query de la 4b2 para armar el archivo de envio";

                if (rec != null)
                {
                    if (rec.Tables[0].Rows.Count > 0)
                    {
                        bool bDir = false, bArch = false;
                        oPers.BaseDatos = BaseDatos;
                        oPers.Servidor = Servidor;
                        // If the parameter row is missing, CarpetaDestino keeps whatever value it
                        // already held on this instance.
                        oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_out'";
                        DataSet rec1 = oPers.Muestra(oTran, oCon);
                        if (rec1.Tables[0].Rows.Count > 0)
                        {
                            CarpetaDestino = rec1.Tables[0].Rows[0][0].ToString().Trim();
                        }
                        linea_truncada = "Entro a Base de Datos para Obtener la carpeta Destino";

                        // The file name comes from a database function keyed by the prefix in
                        // nomArchivo; if it returns no row, Archivo also keeps its earlier value.
                        oPers.Sentencia = "select  fh_calranex.dbo.nombrearchivo ('" + nomArchivo + "')";
                        DataSet rec2 = oPers.Muestra(oTran, oCon);
                        if (rec2.Tables[0].Rows.Count > 0)
                        {
                            Archivo = rec2.Tables[0].Rows[0][0].ToString();
                        }


                        // Full path of the text file, reused later for translation errors and
                        // stored in C4B2_Archivo.
                        string Arch = CarpetaDestino.Trim() + "\\" + Archivo;


                        // CreateText below replaces any existing file at this path rather than
                        // appending to it.
                        FileInfo fi = new FileInfo(Arch); //Para buscar unicamente el archivo que quiero ver, sin especificarlo anteriormente MAS OPTIMO
                        Bitacora(Arch);//LO USO PARA COMPROBAR QUE SI SE ESTA ROMPIENDO ES POR EL STREMWRITER

                        // Create a new file     
                        using (StreamWriter sw = fi.CreateText())
                        {
                            linea_truncada = "Obtuvo el nobre y el destino para la generacion del archivo";
                            // A null or unparsable DocDateTime makes DateTime.Parse throw, which
                            // the catch turns into a false return with this step's linea_truncada.
                            string fecha = rec.Tables[0].Rows[0]["C4B2_DocDateTime"].ToString();

                            fecha = DateTime.Parse(fecha).ToString("yyyyMMdd HHmmss");
                            // The result has the shape yyyyMMddTHHmmss followed by a fixed .001Z,
                            // so the milliseconds are always written as 001 whatever the stored
                            // value.
                            fecha = fecha.Replace(' ', 'T');
                            fecha += ".001Z";
                            linea_truncada = "Formateo la Fecha del DocDateTime";
                            //Proceso
                            sw.WriteLine(ReemplazaCaractersNoPermitidos(rec.Tables[0].Rows[0]["C4B2_DocRegId"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_DocPipId"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_DocFunCode"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_DocDocId"].ToString().Trim() + "|" + fecha + "|" + rec.Tables[0].Rows[0]["C4B2_DocVersion"].ToString().Trim() + "|"));
                            linea_truncada = "Escribio el DOC en el Archivo";
                            // Each line is the trimmed fields, each followed by a pipe, so every
                            // line ends with a trailing pipe, and the whole line passes through
                            // ReemplazaCaractersNoPermitidos.
                            sw.WriteLine(ReemplazaCaractersNoPermitidos(rec.Tables[0].Rows[0]["C4B2_F_RRegId"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_F_RClassCode"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_F_RPartnerId"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_F_RPartnerName"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_F_RChainCode"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_F_RPartClassCode"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_F_RContactName"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_F_REmail"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_F_RTelephone"].ToString().Trim() + "|"));
                            linea_truncada = "Escribio el F_R en el archivo";
                            // Same nine-field layout as the F_R line, filled from the C4B2_T_R
                            // columns.
                            sw.WriteLine(ReemplazaCaractersNoPermitidos(rec.Tables[0].Rows[0]["C4B2_T_RRegId"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_T_RClassCode"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_T_RPartnerId"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_T_RPartnerName"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_T_RChainCode"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_T_RPartClassCode"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_T_RContactName"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_T_REmail"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_T_RTelephone"].ToString().Trim() + "|"));
                            linea_truncada = "Escribio el T_R en el archivo";

                            // Four RCV fields in the same trailing-pipe layout.
                            sw.WriteLine(ReemplazaCaractersNoPermitidos(rec.Tables[0].Rows[0]["C4B2_RCVRegId"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_RCVIdentificaLocation"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_RCVTpAccount"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_RCVTpLocation"].ToString().Trim() + "|"));
                            linea_truncada = "Escribio el RCV en el archivo";
                            // Receipt report and receipt date go through the same format as
                            // DocDateTime and can fail the same way on null values.
                            string fecha2 = rec.Tables[0].Rows[0]["C4B2_RIHReceipReport"].ToString();

                            fecha2 = DateTime.Parse(fecha2).ToString("yyyyMMdd HHmmss");
                            fecha2 = fecha2.Replace(' ', 'T');
                            fecha2 += ".001Z";
                            linea_truncada = "Formateo la Fecha del ReceipReport";
                            string fecha3 = rec.Tables[0].Rows[0]["C4B2_RIHReceiptDate"].ToString();

                            fecha3 = DateTime.Parse(fecha3).ToString("yyyyMMdd HHmmss");
                            fecha3 = fecha3.Replace(' ', 'T');
                            fecha3 += ".001Z";
                            string Ticket = "";

                            //Si el Job number (numero de ticket) está vacío, entonces ocupará el id_b2b_4b2_cab
                            if (rec.Tables[0].Rows[0]["C4B2_RIHJobNumber"] == System.DBNull.Value)
                            {
                                Ticket = rec.Tables[0].Rows[0]["Id_B2B_4B2_cab"].ToString().Trim();
                            }
                            else
                            {
                                if (rec.Tables[0].Rows[0]["C4B2_RIHJobNumber"].ToString().Length == 0)
                                {
                                    Ticket = rec.Tables[0].Rows[0]["Id_B2B_4B2_cab"].ToString().Trim();
                                }
                                else
                                {
                                    Ticket = rec.Tables[0].Rows[0]["C4B2_RIHJobNumber"].ToString().Trim();
                                }
                            }
                                linea_truncada = "Paso la validacion del JOb Number";
                                Bitacora("TICKET: " + Ticket);


                                //REALIZAMOS LA BUSQUEDA DE LAS REFERENCIAS   
                                oPers.Sentencia = "select top 1 D3B2_ASIDocumentIdentifier,D3B2_ASIDocumentReference from b2b_3b2Cab c " +
                                    " Inner Join b2b_3b2det d On c.Id_B2B_3B2_Cab = d.Id_B2B_3B2_Cab " +
                                    "where ID_Incidencia = '" + (Incidencia ?? "").Replace("'", "''") + "'";
                                // Takes the first row of the 3B2 header/detail join for the same
                                // incidence to find the reference document.
                                DataSet record = oPers.Muestra(oTran, oCon);
                                // Defaults used when no 3B2 row exists: the 4B2 order number and a
                                // fixed RMA order type text.
                                string OrderNumberRef = rec.Tables[0].Rows[0]["C4B2_RIHOrderNumber"].ToString().Trim();
                                string OrderTypeRef = "RMA - Returned Material Authorization";
                                if (record != null)
                                {
                                    if (record.Tables[0].Rows.Count > 0)
                                    {
                                        OrderNumberRef = record.Tables[0].Rows[0]["D3B2_ASIDocumentIdentifier"].ToString().Trim();
                                        OrderTypeRef = record.Tables[0].Rows[0]["D3B2_ASIDocumentReference"].ToString().Trim();
                                    }
                                }
                                // RIH field order: reg id, order reference, order type, report
                                // date, total received, receipt date, tracking code, tracking
                                // reference, job number.
                                sw.WriteLine(ReemplazaCaractersNoPermitidos(rec.Tables[0].Rows[0]["C4B2_RIHRegId"].ToString().Trim() + "|" + OrderNumberRef.Trim() + "|" + OrderTypeRef.Trim() + "|" + fecha2 + "|" + rec.Tables[0].Rows[0]["C4B2_RIHTotalRecived"].ToString().Trim() + "|" + fecha3 + "|" + rec.Tables[0].Rows[0]["C4B2_RIHTrackingCode"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_RIHTrackingReference"].ToString().Trim() + "|" + rec.Tables[0].Rows[0]["C4B2_RIHJobNumber"].ToString().Trim() + "|"));

                                linea_truncada = "Escribio el RIH en el archivo";



                            // Detail rows are selected by the header id taken from the row written
                            // above, concatenated as a bare number.
                            oPers.Sentencia = "select * from b2b_4b2det where Id_B2B_4B2_cab=" + rec.Tables[0].Rows[0]["Id_B2B_4B2_cab"].ToString().Trim();
                            DataSet rec2d = oPers.Muestra(oTran, oCon);
                            linea_truncada = "Paso Query para armar el detalle del archivo";
                            if (rec2d.Tables[0].Rows.Count > 0)
                            {

                                // Each detail row yields one RID line followed by its SER line, so
                                // a header with no details gives a file with only the five header
                                // lines.
                                foreach (DataRow reg in rec2d.Tables[0].Rows)
                                {
                                    sw.WriteLine(ReemplazaCaractersNoPermitidos("RID|" + reg["D4B2_RIDLineNumber"].ToString().Trim() + "|" + reg["D4B2_RIDProductIdentification"].ToString().Trim() + "|" + reg["D4B2_RIDUom"].ToString().Trim() + "|" + reg["D4B2_RIDAcceptedQuantity"].ToString().Trim() + "|" + reg["D4B2_RIDRecivedQuantity"].ToString().Trim() + "|" + reg["D4B2_RIDPartnerCode"].ToString().Trim() + "|"));
                                    // Set inside the loop, so after a failure it names the last
                                    // record type written, not which detail row.
                                    linea_truncada = "Escribio el RID en el archivo";
                                    sw.WriteLine(ReemplazaCaractersNoPermitidos("SER|" + reg["D4B2_SERSerial"].ToString().Trim() + "|"));
                                    linea_truncada = "Escribio el SER en el Archivo";
                                }

                            }

                            //Fin del proceso    
                            sw.Close();
                        }
                        ///Aqui nos ayuda a traducir a XML
                        trad.FileNameResponse = CarpetaDestino + "\\" + Archivo.Replace("txt", "xml");
                        // The translation maps are read from this fixed local folder.
                        trad.MapsPath = @"c:\proyectos\Calranex\Maps\CALRANEX";
                        // The XML name is the text file name with every occurrence of txt replaced
                        // by xml, written to the same folder.
                        if (!trad.RunTraduction("MiviTec", "CALRANEX", "4B2", CarpetaDestino + "\\" + Archivo))
                        {
                            strError = "Al traducir: " + trad.Error + "\n" + Arch;
                            Bitacora(strError);
                            EnviaMensaje(Archivo, strError, oCon, oTran);
                            // Thrown only to leave through the catch, which returns false;
                            // strError and the message to EnviaMensaje have already been filled.
                            throw new System.ArgumentNullException();
                        }


                        // The update has no header id filter, so the path is stored on every
                        // B2B_4B2CAB row of the incidence, and it is the text path, not the XML
                        // one.
                        Sinserta = "update B2B_4B2CAB set C4B2_Archivo = '" + Arch.Replace("'", "''") + "'";
                        Sinserta = Sinserta + "where id_incidencia ='" + (Incidencia ?? "").Replace("'", "''") + "'";
                        oPers.Sentencia = Sinserta;
                        Bitacora(Sinserta);
                        // Runs only after a successful translation, so C4B2_Archivo is never set
                        // for a file that failed to translate.
                        oPers.Muestra(oTran, oCon);
                        //Aqui nos ayuda a mover el archivo a la carpeta asignada
                        if (!ColocaArchivoaEnviar(trad.FileNameResponse))
                        {
                            // A failed move is reported by message only; the method still returns
                            // true.
                            linea_truncada = linea_truncada + "No se coloco el archivo: " + trad.FileNameResponse + " en el servidor para enviar";
                            EnviaMensaje(Archivo, linea_truncada, oCon, oTran);
                        }

                    }
                }
                // Assigned on every path that reaches here, including after a file was produced.
                linea_truncada = "NO Obtuvo datos para armar el archivo 4b2";

                    return true;
                }
            catch (Exception e)
			{
                // mensajes is appended to rather than reset, so texts from earlier failures on
                // this instance stay in MensajeError.
                mensajes = mensajes + e.Message + "\n" + linea_truncada;
				Bitacora(mensajes);
                MensajeError = mensajes;
				return false;
			}
		}//fin metodo Genera4b2
    } //fin clase Persitencia
}
