/*
 * Builds the 3B13 document for one incidence id, sends it and reports success as a bool. On the
 * FH_CALRANEX database a stored procedure first marks the order as OTM or not. An OTM order gets
 * its header and detail rows loaded in one batch, turned into XML by Genera3b13OTM, written to the
 * outbound folder and handed to ColocaArchivoaEnviar. Any other order gets its header written as
 * five pipe-delimited records, plus an SCD and an SCS line per detail row. oTraductor converts
 * that text file to XML, which may get a dimension block spliced in before ColocaArchivoaReenviar
 * takes it. Every query goes through oPers by setting Sentencia and then calling Muestra, and the
 * outbound folder is read into the CarpetaDestino field.
 */
using System;
using System.IO;
using System.Data;


namespace PelvaVia
{
    /// <summary>
    /// Clase utilizada para la persistencia
    /// </summary>
    public partial class Persistencia : clsFHL_LecturaXML
    {
        /// <summary>
        /// Implementacion del metodo para generar el archivo 3b13 FENNORIX - Calranex
        /// </summary>
        /// <param name="Incidencia">Id de Incidencia que describe la orden</param>
        /// <returns>Devuelve true o false segun el resultado</returns>
        public bool Genera3b13_Reenvio(string Incidencia)
        {
            // Writes the start marker to the log before any parsing, so even a call with a bad id
            // leaves an entry.
            Bitacora("Ibnicia 3b13");
            ConsumeCalranex_WS.ExecWebService consumeCALRANEX_WS = new ConsumeCalranex_WS.ExecWebService();
            Bitacora("Inicializa WebService CALRANEX");

            // Only ever assigned false. A true result comes only from the two explicit return true
            // statements, after a file has been placed.
            Boolean resultado = false;
            Boolean esOTM = false;
            // Hands this object's BaseDatos and Servidor to oPers before any Sentencia is set or
            // Muestra is called on it.
            oPers.BaseDatos = BaseDatos;
            oPers.Servidor = Servidor;

            // Used only on the non-OTM path, to convert the pipe-delimited text file into the XML
            // file that is finally placed.
            ATEB.Traductor.CallTraduction oTraductor = new ATEB.Traductor.CallTraduction();
            // Receives the header document date after it is reformatted for record 1.
            string C3B13_DocDateTime = "";
            string C3B13_AcctNum = "";

            // URL, Usuario and Password are read from the parameter table inside the detail loop
            // and then copied onto consumeCALRANEX_WS.
            string Password = "";
            string Usuario = "";
            string URL = "";

            try
            {
                // The id must parse as a long before any query runs. A value such as "12a" throws
                // ArgumentException, which the catch below turns into a false result with the
                // message in MensajeError.
                long idIncidencia;
                if (!long.TryParse(Incidencia, out idIncidencia))
                    throw new ArgumentException("Incidencia no valida");

                // The OTM check runs only against the FH_CALRANEX database. Any other database always
                // takes the pipe-file path below, even for OTM orders.
                if (BaseDatos == "FH_CALRANEX")
                {
                    //Cuando es incidencia OTM , es 3B13 paseos
                    oPers.Sentencia = "EXEC FH_CALRANEX.dbo.sp_FHL_ValidaOrdenOTM @Id_incidencia =" + Incidencia;
                    // Reads the EsOTM column of the first row. bool.Parse accepts only "True" or
                    // "False" in any case. If the procedure returns no row, Rows[0] throws and the
                    // catch makes the result false.
                    DataSet dsResult = oPers.Muestra();
                    esOTM = bool.Parse(dsResult.Tables[0].Rows[0]["EsOTM"].ToString());

                    if (esOTM)
                    {
                        oPers.Sentencia = "select *";
                        oPers.Sentencia += " from fh_calranex..b2b_3b13cab b2b13 with (nolock)";
                        oPers.Sentencia += "inner join fh_calranex..b2b_3b11cab b2b11 with (nolock) on  b2b11.id_incidencia=b2b13.id_incidencia";
                        oPers.Sentencia += " where b2b13.Id_incidencia=" + Incidencia + ";";
                        oPers.Sentencia += "Select Conteo.Quantity,* from fh_calranex..b2b_3b13det d with (nolock)";
                        oPers.Sentencia += " outer apply(";
                        oPers.Sentencia += "select SUM(D3B13_SCDQuantity)Quantity, D3B13_SCDProduct,D3B13_SCDLineNumber    ";
                        oPers.Sentencia += "    from fh_calranex..b2b_3b13det with (nolock)";
                        oPers.Sentencia += "    where id_incidencia=d.Id_Incidencia and D3B13_SCDLineNumber=d.D3B13_SCDLineNumber";
                        oPers.Sentencia += "    group by D3B13_SCDProduct,D3B13_SCDLineNumber";
                        oPers.Sentencia += ")Conteo";
                        oPers.Sentencia += " where id_incidencia=" + Incidencia;
                        // Only the first table is checked for rows here; the whole DataSet is then
                        // handed to Genera3b13OTM.
                        DataSet dsResult3b13 = oPers.Muestra();
                        if (dsResult3b13.Tables[0].Rows.Count > 0)
                        {
                            // Keeps only the file name from the stored path. A stored
                            // "dir\\orden.txt" becomes "orden.txt", so the output always lands in
                            // CarpetaDestino whatever folder was recorded.
                            Archivo = Path.GetFileName(dsResult3b13.Tables[0].Rows[0]["C3B13_Archivo"].ToString().Trim());
                            string strXML = "";
                            // Genera3b13OTM fills strXML through the ref parameter, and its bool
                            // result decides whether anything is written or sent.
                            bool genera3b13OTM = Genera3b13OTM(dsResult3b13, ref strXML);
                            if (genera3b13OTM)
                            {
                                // The ID_b2b_out parameter holds the outbound folder. If the
                                // parameter row is missing, CarpetaDestino keeps whatever value it
                                // already had.
                                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro with (nolock) where pag_parametro ='ID_b2b_out'";
                                DataSet dsResultNat = oPers.Muestra();
                                if (dsResultNat.Tables[0].Rows.Count > 0)
                                {
                                    CarpetaDestino = dsResultNat.Tables[0].Rows[0][0].ToString().Trim();
                                }
                                // Replace swaps every occurrence of "txt" in the name, not only
                                // the extension; "orden.txt" becomes "orden.xml".
                                string RutaArchivoEnviar = CarpetaDestino.Trim() + "\\" + Archivo.Replace("txt", "xml");
                                // Removes a file left by an earlier send under the same name, so
                                // this run's XML replaces it.
                                if (File.Exists(RutaArchivoEnviar))
                                    File.Delete(RutaArchivoEnviar);
                                // The writer is closed before ColocaArchivoaEnviar is called, so
                                // the full XML is flushed to disk before the file is handed on.
                                StreamWriter sw = new StreamWriter(RutaArchivoEnviar);

                                sw.Write(strXML);
                                sw.Close();
                                // On failure the message is appended to linea_truncada and
                                // EnviaMensaje receives the current strError. The method returns
                                // false without passing through the catch, so MensajeError is not
                                // set on this path.
                                if (!ColocaArchivoaEnviar(RutaArchivoEnviar))
                                {
                                    this.linea_truncada = this.linea_truncada + "No se coloco el archivo: " +
                                                               RutaArchivoEnviar +
                                                               " en el servidor para enviar";
                                    EnviaMensaje(Archivo, strError);
                                    return false;
                                }
                                // On success linea_truncada is overwritten rather than appended,
                                // then logged with the sent path.
                                linea_truncada = "Se envio por FTP el archivo: ";
                                Bitacora(linea_truncada + RutaArchivoEnviar);
                                return true;
                            }
                            // An OTM order with no XML or no header rows reports false.
                            return false;
                        }
                        return false;
                    }
                }
                // Regular path, taken by every non-OTM order and by every order on any other
                // database. It selects the header columns that the five text records below read by
                // name.
                oPers.Sentencia = "select ";
                oPers.Sentencia += "C3B13_DocRegId,C3B13_DocPipId,C3B13_DocFunCode,C3B13_DocDocId,C3B13_DocDateTime,C3B13_DocDocVersion,";
                oPers.Sentencia += "C3B13_F_RRegId,C3B13_F_RClassCode,C3B13_F_RPartnerId,C3B13_F_RPartnerName,C3B13_F_RChainCode,C3B13_F_RPartClassCode,";
                oPers.Sentencia += "C3B13_F_RContactName,C3B13_F_REmail,C3B13_F_RTelephone,C3B13_T_RRegId,C3B13_T_RClassCode,C3B13_T_RPartnerId,";
                oPers.Sentencia += "C3B13_T_RPartnerName,C3B13_T_RChainCode,C3B13_T_RPartClassCode,C3B13_T_RContactName,C3B13_T_REmail,C3B13_T_RTelephone,";
                oPers.Sentencia += "C3B13_S_FRegId,C3B13_S_FShipName,C3B13_S_FTpAccount,C3B13_S_FTpLocation,C3B13_SCHRegId,C3B13_SCHOrderNumber,";
                oPers.Sentencia += "C3B13_SCHShipDateTime,C3B13_SCHWeight,C3B13_SCHUom,C3B13_SCHConsolodated,C3B13_SCHMerged,C3B13_SCHPartial,";
                oPers.Sentencia += "C3B13_SCHShipCode,C3B13_SCHRouting,C3B13_SCHTransportedName,C3B13_SCHTransportedCode,C3B13_SCHTransportedLocation,";
                oPers.Sentencia += "C3B13_SCHOrderDate,C3B13_SCHReferenceCode,C3B13_SCHReferenceIdentifier,C3B13_SCHJobNumber,C3B13_Volumen, C3B13_Peso,C3B13_Archivo ";
                oPers.Sentencia += " from fh_calranex..b2b_3b13cab with (nolock)";
                oPers.Sentencia += " where Id_incidencia='" + Incidencia + "' ";
                DataSet datos = oPers.Muestra();


                // A null DataSet or an empty first table skips file creation and falls through to
                // the message set after this block.
                if (datos != null)
                {
                    if (datos.Tables[0].Rows.Count > 0)
                    {
                        // Same reduction to a bare file name as on the OTM path; the text file and
                        // its XML counterpart share this name.
                        Archivo = Path.GetFileName(datos.Tables[0].Rows[0]["C3B13_Archivo"].ToString().Trim());
                        // Reads the same outbound-folder parameter as the OTM path, with the same
                        // fallback to the current CarpetaDestino.
                        oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro with (nolock) where pag_parametro ='ID_b2b_out'";
                        DataSet datosNat = oPers.Muestra();
                        if (datosNat.Tables[0].Rows.Count > 0)
                        {
                            CarpetaDestino = datosNat.Tables[0].Rows[0][0].ToString().Trim();
                        }

                        // Ruta is the pipe-delimited text file that the translator reads later;
                        // the XML response path is derived from it by swapping txt for xml.
                        string Ruta = CarpetaDestino.Trim() + "\\" + Archivo;
                        // Logs the full text-file path before writing it, so the location appears
                        // in the log even if writing fails.
                        FileInfo file = new FileInfo(Ruta);
                        this.Bitacora(Ruta);

                        // CreateText creates or overwrites the file. The using block closes it
                        // before RunTraduction reads it. If an exception is thrown while writing,
                        // the partly written file stays on disk.
                        using (StreamWriter sw = file.CreateText())
                        {
                            if (datos.Tables[0].Rows[0]["C3B13_DocDateTime"].ToString().Trim() != null)
                            {
                                // Formats the date as "yyyyMMdd HHmmss", swaps the space for 'T'
                                // and appends ".001Z", which gives the shape yyyyMMddTHHmmss.001Z.
                                // DateTime.Parse uses the current culture, and a value it cannot
                                // read throws, which aborts the whole send.
                                C3B13_DocDateTime = DateTime.Parse(datos.Tables[0].Rows[0]["C3B13_DocDateTime"].ToString()).ToString("yyyyMMdd HHmmss");
                                C3B13_DocDateTime = C3B13_DocDateTime.Replace(' ', 'T') + ".001Z";
                            }

                            // Each record is its fields joined by '|' with a trailing '|', passed
                            // through ReemplazaCaractersNoPermitidos and then written as one line.
                            // The field order is the record layout, so moving a column shifts
                            // every field after it.
                            sw.WriteLine(ReemplazaCaractersNoPermitidos( //Registro 1
                                                          datos.Tables[0].Rows[0]["C3B13_DocRegId"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_DocPipId"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_DocFunCode"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_DocDocId"].ToString().Trim() + "|"
                                                        + C3B13_DocDateTime + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_DocDocVersion"].ToString().Trim() + "|"
                                                        ));
                            // Records 2 and 3 share the same nine-field shape. Record 2 reads the
                            // F_R columns and record 3 the T_R columns.
                            sw.WriteLine(ReemplazaCaractersNoPermitidos( //Registro 2
                                                          datos.Tables[0].Rows[0]["C3B13_F_RRegId"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_F_RClassCode"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_F_RPartnerId"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_F_RPartnerName"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_F_RChainCode"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_F_RPartClassCode"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_F_RContactName"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_F_REmail"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_F_RTelephone"].ToString().Trim() + "|"
                                                        ));
                            sw.WriteLine(ReemplazaCaractersNoPermitidos( //Registro 3
                                                          datos.Tables[0].Rows[0]["C3B13_T_RRegId"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_T_RClassCode"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_T_RPartnerId"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_T_RPartnerName"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_T_RChainCode"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_T_RPartClassCode"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_T_RContactName"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_T_REmail"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_T_RTelephone"].ToString().Trim() + "|"
                                                        ));
                            // Ship and order dates get the same yyyyMMddTHHmmss.001Z format as the
                            // document date, but only when the trimmed value is non-blank. A blank
                            // date leaves an empty field between two pipes instead of throwing.
                            String C3B13_SCHShipDateTime = "";
                            if (datos.Tables[0].Rows[0]["C3B13_SCHShipDateTime"].ToString() != null)
                            {
                                if (datos.Tables[0].Rows[0]["C3B13_SCHShipDateTime"].ToString().Trim().Length > 0)
                                {
                                    C3B13_SCHShipDateTime = DateTime.Parse(datos.Tables[0].Rows[0]["C3B13_SCHShipDateTime"].ToString().Trim()).ToString("yyyyMMdd HHmmss");
                                    C3B13_SCHShipDateTime = C3B13_SCHShipDateTime.Replace(' ', 'T') + ".001Z";
                                }
                            }

                            // Order date, handled the same way as the ship date; it fills the
                            // third field of record 5.
                            String C3B13_SCHOrderDate = "";
                            if (datos.Tables[0].Rows[0]["C3B13_SCHOrderDate"].ToString() != null)
                            {
                                if (datos.Tables[0].Rows[0]["C3B13_SCHOrderDate"].ToString().Trim().Length > 0)
                                {
                                    C3B13_SCHOrderDate = DateTime.Parse(datos.Tables[0].Rows[0]["C3B13_SCHOrderDate"].ToString().Trim()).ToString("yyyyMMdd HHmmss");
                                    C3B13_SCHOrderDate = C3B13_SCHOrderDate.Replace(' ', 'T') + ".001Z";
                                }
                            }

                            // A blank weight is written as "1" and any other value is trimmed. ""
                            // becomes "1" and " 12.5 " becomes "12.5".
                            String C3B13_SCHWeight = "";
                            if (datos.Tables[0].Rows[0]["C3B13_SCHWeight"].ToString() != null)
                            {
                                if (datos.Tables[0].Rows[0]["C3B13_SCHWeight"].ToString().Trim().Length > 0)
                                {
                                    C3B13_SCHWeight = datos.Tables[0].Rows[0]["C3B13_SCHWeight"].ToString().Trim();
                                }
                                else
                                    C3B13_SCHWeight = "1";
                            }
                            else
                                C3B13_SCHWeight = "1";

                            // Record 4 carries ShipName, TpAccount and TpLocation.
                            sw.WriteLine(ReemplazaCaractersNoPermitidos( //Resgistro 4
                                                          datos.Tables[0].Rows[0]["C3B13_S_FRegId"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_S_FShipName"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_S_FTpAccount"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_S_FTpLocation"].ToString().Trim() + "|"
                                                        ));
                            // Record 5 puts the ship date (C3B13_SCHShipDateTime) in the slot
                            // after JobNumber.
                            sw.WriteLine(ReemplazaCaractersNoPermitidos( //Registro 5
                                                          datos.Tables[0].Rows[0]["C3B13_SCHRegId"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_SCHOrderNumber"].ToString().Trim() + "|"
                                                        + C3B13_SCHOrderDate + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_SCHReferenceCode"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_SCHReferenceIdentifier"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_SCHJobNumber"].ToString().Trim() + "|"
                                                        + C3B13_SCHShipDateTime + "|"
                                                        + C3B13_SCHWeight.Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_SCHUom"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_SCHConsolodated"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_SCHMerged"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_SCHPartial"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_SCHShipCode"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_SCHRouting"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_SCHTransportedName"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_SCHTransportedCode"].ToString().Trim() + "|"
                                                        + datos.Tables[0].Rows[0]["C3B13_S_FTpAccount"].ToString().Trim() + "|"
                                                        ));
                            // Logs the order number and the TpLocation value for this incidence
                            // before the detail rows are written.
                            Bitacora("NUMERO DE ORDEN: " + datos.Tables[0].Rows[0]["C3B13_SCHOrderNumber"].ToString().Trim() +
                                     "TPL: " + datos.Tables[0].Rows[0]["C3B13_S_FTpLocation"].ToString().Trim());
                            // Every detail row of the incidence is read here, and its lines are
                            // appended to the same text file after record 5.
                            oPers.Sentencia = "select * from fh_calranex..b2b_3b13det with (nolock) where id_incidencia=" + Incidencia;
                            DataSet datosDetalle = oPers.Muestra();
                            // With no detail rows the text file holds only records 1 to 5, and
                            // neither temporary file is touched.
                            if (datosDetalle.Tables[0].Rows.Count > 0)
                            {
                                // The name is built from the unpadded hour, minute and second;
                                // 9:05:07 gives "Request957.xml".
                                string tmpFile = "c:\\tmp\\Request" + DateTime.Now.Hour.ToString() +
                                                 DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString() + ".xml";
                                string tmpFile2 = "";
                                foreach (DataRow dr in datosDetalle.Tables[0].Rows)
                                {
                                    // A new writer is opened on tmpFile for each row and
                                    // overwrites it, so the file holds only the current row's
                                    // request.
                                    StreamWriter Writer = new StreamWriter(tmpFile);

                                    //Registro 6
                                    sw.WriteLine(ReemplazaCaractersNoPermitidos("SCD|" + dr["D3B13_SCDLineNumber"].ToString().Trim() + "|" + dr["D3B13_SCDProduct"].ToString().Trim() + "|"
                                             + dr["D3B13_SCDUom"].ToString().Trim() + "|" + dr["D3B13_SCDQuantity"].ToString().Trim() + "|" + dr["D3B13_SCDPartial"].ToString().Trim() + "|"
                                             + dr["D3B13_SCDReferenceCode"].ToString().Trim() + "|" + dr["D3B13_SCDReference"].ToString().Trim()
                                             + "|" + dr["D3B13_SCDProductSerial"].ToString().Trim() + "|"
                                                   ));

                                    // The request carries the header order number as
                                    // RMAIdentifier, the fixed location MX1, and this row's
                                    // product and serial number.
                                    Writer.WriteLine("<DispositionRequest>");
                                    Writer.WriteLine("<LocationIdentifier>MX1</LocationIdentifier> ");
                                    Writer.WriteLine("<RMAIdentifier>" + datos.Tables[0].Rows[0]["C3B13_SCHOrderNumber"].ToString().Trim() + "</RMAIdentifier>");
                                    Writer.WriteLine("  <LineItem> ");
                                    Writer.WriteLine("   <ProductIdentifier>" + dr["D3B13_SCDProduct"].ToString().Trim() + "</ProductIdentifier>");
                                    Writer.WriteLine("    <SerialIdentifier>" + dr["D3B13_SCSSerialNumber"].ToString().Trim() + "</SerialIdentifier>");
                                    Writer.WriteLine("  </LineItem>");
                                    Writer.WriteLine("</DispositionRequest>");
                                    Writer.Close();
                                    Writer = null;

                                    tmpFile2 = "c:\\tmp\\Cons" + DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString();

                                    DataSet resultCALRANEX_URL = new DataSet();
                                    // Parameters are read again on every detail row. A missing URL
                                    // throws InvalidProgramException; the catch then returns
                                    // false, and the text file keeps only the lines written so
                                    // far.
                                    oPers.Sentencia = "select pag_valor from fh_gestion..fh_GestionParametro where pag_parametro='ID_URL_DGI_CALRANEX_WEBSERVICE'";
                                    resultCALRANEX_URL = oPers.Muestra();
                                    if (resultCALRANEX_URL.Tables[0].Rows.Count > 0)
                                    {
                                        URL = resultCALRANEX_URL.Tables[0].Rows[0][0].ToString().Trim();
                                    }
                                    else
                                    {
                                        throw new InvalidProgramException("No se ha definido URL de consulta");
                                    }

                                    // Rows[0] is read without a count check, so a missing user or
                                    // password parameter throws and ends in the catch with a false
                                    // result.
                                    oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro with (nolock) where pag_parametro='ID_USR_WEBSERVICE_CALRANEX'";
                                    resultCALRANEX_URL = oPers.Muestra();
                                    Usuario = resultCALRANEX_URL.Tables[0].Rows[0][0].ToString().Trim();

                                    oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro with (nolock) where pag_parametro='ID_PWD_USR_WEBSERVICE_CALRANEX'";
                                    resultCALRANEX_URL = oPers.Muestra();
                                    Password = resultCALRANEX_URL.Tables[0].Rows[0][0].ToString().Trim();

                                    consumeCALRANEX_WS.Password = Password;
                                    consumeCALRANEX_WS.Usuario = Usuario;
                                    consumeCALRANEX_WS.URL = URL;

                                    // Each detail row therefore adds an SCD line followed by an
                                    // SCS line holding that row's serial number. Two detail rows
                                    // give SCD, SCS, SCD, SCS after record 5.
                                    sw.WriteLine(ReemplazaCaractersNoPermitidos("SCS|" + C3B13_AcctNum + "|" + dr["D3B13_SCSSerialNumber"].ToString().Trim() + "|"));
                                }
                                // Temporary files are removed once, after all rows have been
                                // processed.
                                if (File.Exists(tmpFile))
                                    File.Delete(tmpFile);

                                if (File.Exists(tmpFile2))
                                    File.Delete(tmpFile2);
                            }
                        }

                        // The response goes to the outbound folder under the text file's name,
                        // with txt replaced by xml. The maps folder is a fixed path.
                        oTraductor.FileNameResponse = CarpetaDestino.Trim() + "\\" + Archivo.Replace("txt", "xml");
                        oTraductor.MapsPath = "c:\\proyectos\\calranex\\Maps\\CALRANEX";

                        // The translator reads the closed text file and writes the XML to
                        // FileNameResponse. On failure strError is built from the translator
                        // error, the text path and the incidence, then logged and sent. The thrown
                        // ArgumentNullException means the catch records that exception's generic
                        // message, not strError.
                        if (!oTraductor.RunTraduction("MiviTec", "CALRANEX", "3B13", CarpetaDestino.Trim() + "\\" + Archivo))
                        {
                            strError = "Al traducir: " + oTraductor.Error + "\n" + Ruta + "     Ticket:   " + Incidencia;
                            Bitacora(strError);
                            EnviaMensaje(Archivo, strError);
                            throw new ArgumentNullException();
                        }
                        DataSet queryInvalor = new DataSet();
                        // The procedure's Error column decides whether the XML is post-processed.
                        // Only the value 99 triggers the splice. A non-numeric value makes
                        // int.Parse throw, which ends in the catch with a false result.
                        oPers.Sentencia = "exec FH_CALRANEX..sp_FHL_ValidaAfectacionOrdenOTM  @Id_Incidencia =" + Incidencia + ", @Tipo=2";
                        queryInvalor = oPers.Muestra();

                        if (int.Parse(queryInvalor.Tables[0].Rows[0]["Error"].ToString()) == 99)
                        {
                            // The translated XML is read whole and closed before the same path is
                            // deleted and rewritten below.
                            StreamReader sr = new StreamReader(oTraductor.FileNameResponse);
                            string xmlTraducido = sr.ReadToEnd();
                            sr.Close();
                            sr = null;
                            // The dimension block goes immediately before the first
                            // MassPhysicalDimension tag. If the tag is absent, IndexOf returns -1,
                            // Substring throws and the method returns false without sending. A
                            // C3B13_Volumen of 12 yields <HeightDimension>12</HeightDimension>
                            // with Decimeter as the unit.
                            int pIni = xmlTraducido.IndexOf("<MassPhysicalDimension>");
                            string sDimension = "<LinearPhysicalDimension>" + Environment.NewLine;
                            sDimension += "<GlobalPhysicalUnitOfMeasureCode>Decimeter</GlobalPhysicalUnitOfMeasureCode>" + Environment.NewLine;
                            sDimension += "<HeightDimension>" + datos.Tables[0].Rows[0]["C3B13_Volumen"].ToString() + "</HeightDimension>" + Environment.NewLine;
                            sDimension += "</LinearPhysicalDimension>" + Environment.NewLine;

                            xmlTraducido = xmlTraducido.Substring(0, pIni) + sDimension + xmlTraducido.Substring(pIni);
                            // The file is deleted and written again from the spliced string, so
                            // the placed file contains the dimension block.
                            if (File.Exists(oTraductor.FileNameResponse))
                            {
                                File.Delete(oTraductor.FileNameResponse);
                            }
                            StreamWriter sw = new StreamWriter(oTraductor.FileNameResponse);
                            sw.Write(xmlTraducido);
                            sw.Close();
                            sw = null;
                        }

                        // The regular path uses ColocaArchivoaReenviar, while the OTM path uses
                        // ColocaArchivoaEnviar. As in the OTM path, a failure here sends a message
                        // and returns false.
                        if (!ColocaArchivoaReenviar(oTraductor.FileNameResponse))
                        {
                            // The failure message names the XML path, while the success log below
                            // prints Ruta, the text file path.
                            this.linea_truncada = this.linea_truncada + "No se coloco el archivo: " +
                                                       oTraductor.FileNameResponse +
                                                       " en el servidor para enviar";
                            EnviaMensaje(Archivo, strError);
                            return false;
                        }
                        else
                        {
                            linea_truncada = "Se envio por FTP el archivo: ";
                            Bitacora(linea_truncada + Ruta);
                        }
                        return true;
                    }
                }
                // Only reached when no header row was found for the incidence; as in the OTM
                // path, nothing is sent and the result is false.
                linea_truncada = "NO Obtuvo datos para armar el archivo 3b13";
                resultado = false;
            }
            catch (Exception ex)
            {
                // Every exception ends here. The message plus the current linea_truncada goes to
                // mensajes and MensajeError and is logged, but EnviaMensaje is not called from
                // this block.
                this.mensajes = ex.Message + "\n" + this.linea_truncada;
                resultado = false;
                MensajeError = this.mensajes;
                Bitacora(mensajes);
            }
            // Every path that reaches this return leaves resultado false.
            return (resultado);
        }
    }
}
