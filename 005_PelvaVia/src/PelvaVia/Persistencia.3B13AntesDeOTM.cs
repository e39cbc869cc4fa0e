/*
 * Builds a pipe-delimited outbound text file for one incident from header and detail rows in the
 * database, adds to each detail line a country of origin taken from a web service response,
 * translates the text file into an XML file and hands that file to a placement step. Every query
 * goes through the shared oPers helper with the caller's connection and transaction, so all reads
 * and the final update share that transaction. The steps run in a fixed order: notification check,
 * stored procedure, header read, folder and file name lookups, text lines, translation, recording
 * the path, then placement. Any exception is caught, logged and mailed, and makes the result
 * false.
 */
using System;
using System.Data;  /* Manejo de datos, recibimos o consultamos la base de datos */
using System.Data.SqlClient; /* Manejo directo de la base de datos */


// Bibliotecas para generar XML
using System.IO;
using System.Xml;
using ConsumeCalranex_WS;
using ATEB.Traductor;


namespace PelvaVia
{
    public partial class Persistencia : clsFHL_LecturaXML
    {
        
        // Duplica las comillas simples para usar el valor dentro de una literal SQL
        private static string Escapar(string valor)
        {
            // Doubling each single quote keeps the value inside a quoted SQL literal, e.g. O'Neil
            // becomes O''Neil; a null input stays null, and string concatenation then treats it as
            // empty.
            return valor == null ? null : valor.Replace("'", "''");
        }
        
        /// <summary>
        /// Returns true when the notification check declines, when no header row exists, or when
        /// the file is written and handed on. It returns false only from the catch block, after the
        /// error text is stored in MensajeError, logged and mailed. The connection and transaction
        /// are passed to every query and message call and are never committed or closed here, so
        /// the caller owns them.
        /// </summary>
        public bool Genera3b13_Antes_de_OTM(string Incidencia, IDbConnection Oconecc, IDbTransaction Trans)
        { 
        	  // One web service client serves every detail row; its URL and credentials are
        	  // reassigned on each pass of the loop before Consume is called.
        	  ExecWebService Callejecuciones = new ExecWebService();
            bool resultado = false;
            // The shared helper must point at the same database and server as this object before
            // the first query runs.
            oPers.BaseDatos = BaseDatos;
            oPers.Servidor = Servidor;
            // The translator's FileNameResponse, set after the text file is closed, is also the
            // path later passed to the placement step.
            ATEB.Traductor.CallTraduction objTransformacion               = new ATEB.Traductor.CallTraduction();
            String Horarmado = "";
            String strCountryOfOrigin = "";
            // Passed to the database function that produces the output file name.
            string NombreLayout3B13 = "3B13";  /* Contiene el nombre del archivo */
            String strURL = "";
            
            try 
            
            {
                // A false answer counts as success: nothing is generated and true is returned, so
                // the caller sees no error.
                if (!this.NotificarB2B(Incidencia, Oconecc, Trans))
                {
                    return true;
                }
                
                // The stored procedure gets the incident plus Entidad, NvaFechaPOD and
                // NvoContacto. It runs in the same transaction before the header select, so
                // anything it writes is visible to that select.
                oPers.Sentencia = "fh_calranex..sp_b2b3b13 '" + Escapar(Incidencia)  + "','" + Escapar(Entidad) + "','" + Escapar(NvaFechaPOD) +"','" + Escapar(NvoContacto) + "'";
                DataSet dtsc3B13 = oPers.Muestra(Trans, Oconecc);   // ejecutar store de generacion
                
                // Only the first row of this result is used for the header lines and for the order
                // number in each web service request.
                oPers.Sentencia  = "select ";
                oPers.Sentencia += "C3B13_DocRegId,C3B13_DocPipId,C3B13_DocFunCode,C3B13_DocDocId,C3B13_DocDateTime,C3B13_DocDocVersion,";
                oPers.Sentencia += "C3B13_F_RRegId,C3B13_F_RClassCode,C3B13_F_RPartnerId,C3B13_F_RPartnerName,C3B13_F_RChainCode,C3B13_F_RPartClassCode,";
                oPers.Sentencia += "C3B13_F_RContactName,C3B13_F_REmail,C3B13_F_RTelephone,C3B13_T_RRegId,C3B13_T_RClassCode,C3B13_T_RPartnerId,";
                oPers.Sentencia += "C3B13_T_RPartnerName,C3B13_T_RChainCode,C3B13_T_RPartClassCode,C3B13_T_RContactName,C3B13_T_REmail,C3B13_T_RTelephone,";
                oPers.Sentencia += "C3B13_S_FRegId,C3B13_S_FShipName,C3B13_S_FTpAccount,C3B13_S_FTpLocation,C3B13_SCHRegId,C3B13_SCHOrderNumber,";
                oPers.Sentencia += "C3B13_SCHShipDateTime,C3B13_SCHWeight,C3B13_SCHUom,C3B13_SCHConsolodated,C3B13_SCHMerged,C3B13_SCHPartial,";
                oPers.Sentencia += "C3B13_SCHShipCode,C3B13_SCHRouting,C3B13_SCHTransportedName,C3B13_SCHTransportedCode,C3B13_SCHTransportedLocation,";
                oPers.Sentencia += "C3B13_SCHOrderDate,C3B13_SCHReferenceCode,C3B13_SCHReferenceIdentifier,C3B13_SCHJobNumber ";
                oPers.Sentencia += " from fh_calranex..b2b_3b13cab ";
                oPers.Sentencia += " where Id_incidencia='" + Escapar(Incidencia) + "' ";
                DataSet dtsR3B13 = oPers.Muestra(Trans, Oconecc);   // Regresar el archivo para armarlo
                
                // A null result or zero rows skips generation entirely and falls through to the
                // success path below.
                if (dtsR3B13 != null)
                {
                    if ( dtsR3B13.Tables[0].Rows.Count > 0 )
                    {
                        // If the parameter row is missing, CarpetaDestino keeps whatever value it
                        // already held.
                        oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_out'";
                        DataSet dtsCarpeta = oPers.Muestra(Trans, Oconecc);
                        if (dtsCarpeta.Tables[0].Rows.Count > 0)
                        {
            								CarpetaDestino = dtsCarpeta.Tables[0].Rows[0][0].ToString();
                        }
                        
                        // If the function returns no row, Archivo keeps its previous value.
                        oPers.Sentencia  = "select  fh_calranex.dbo.nombrearchivo ('" + NombreLayout3B13 + "')";
                        DataSet dtsNombre = oPers.Muestra(Trans, Oconecc);
                        if (dtsNombre.Tables[0].Rows.Count > 0)
                            Archivo = dtsNombre.Tables[0].Rows[0][0].ToString();  /* Aqui se regreso ya el nombre correcto */
                        
                        // The folder is trimmed and joined with a backslash, so a trailing space
                        // in the parameter value does not end up in the path.
                        string sSalida = CarpetaDestino.Trim() + "\\" + Archivo;
                        FileInfo FifiSalida = new FileInfo(sSalida);
                        Bitacora(sSalida);
                        // CreateText replaces any existing file of that name; the writer is closed
                        // in the finally block below.
                        StreamWriter sw = FifiSalida.CreateText();
                        
                        
                        try
                        {
                            #region OPERACION SECUNDARIA
                            
                            // A DBNull value passes this check, so the document date must hold
                            // parseable text or DateTime.Parse throws into the catch block. The
                            // value is formatted as yyyyMMdd HHmmss, the space becomes T and .001Z
                            // is appended, giving yyyyMMddTHHmmss.001Z.
                            if ( dtsR3B13.Tables[0].Rows[0]["C3B13_DocDateTime"] != null  )
                            {
                                Horarmado = DateTime.Parse(dtsR3B13.Tables[0].Rows[0]["C3B13_DocDateTime"].ToString()).ToString("yyyyMMdd HHmmss");
                                Horarmado = Horarmado.Replace(' ', 'T') + ".001Z";
                            }
                            #endregion
                            
                            // First line: six document fields, each followed by a pipe, with the
                            // whole line passed through ReemplazaCaractersNoPermitidos.
                            sw.WriteLine(ReemplazaCaractersNoPermitidos(dtsR3B13.Tables[0].Rows[0]["C3B13_DocRegId"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_DocPipId"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_DocFunCode"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_DocDocId"].ToString().Trim()+"|"+Horarmado+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_DocDocVersion"].ToString().Trim()+"|"));
                            
                            
                            // Second line: the nine F_R columns in select order.
                            sw.WriteLine(ReemplazaCaractersNoPermitidos(dtsR3B13.Tables[0].Rows[0]["C3B13_F_RRegId"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_F_RClassCode"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_F_RPartnerId"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_F_RPartnerName"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_F_RChainCode"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_F_RPartClassCode"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_F_RContactName"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_F_REmail"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_F_RTelephone"].ToString().Trim()  +"|"));
                            
                            
                            // Third line: the nine T_R columns in the same order as the F_R line.
                            sw.WriteLine(ReemplazaCaractersNoPermitidos(dtsR3B13.Tables[0].Rows[0]["C3B13_T_RRegId"].ToString().Trim() +"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_T_RClassCode"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_T_RPartnerId"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_T_RPartnerName"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_T_RChainCode"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_T_RPartClassCode"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_T_RContactName"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_T_REmail"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_T_RTelephone"].ToString().Trim()+"|"));
                            
                            
                            String sFecha = "";
                            // Unlike the document date, a blank ship date is allowed and leaves
                            // its field empty; a non-blank value gets the same T and .001Z
                            // formatting.
                            if ( dtsR3B13.Tables[0].Rows[0]["C3B13_SCHShipDateTime"] != null )
                            {
                                if ( dtsR3B13.Tables[0].Rows[0]["C3B13_SCHShipDateTime"].ToString().Trim().Length > 0)
                                {
                                    sFecha = DateTime.Parse(dtsR3B13.Tables[0].Rows[0]["C3B13_SCHShipDateTime"].ToString()).ToString("yyyyMMdd HHmmss");
                                    sFecha = sFecha.Replace(' ', 'T') + ".001Z";
                                }
                            }
                            
                            string sFechaOrden = "";
                            // The order date follows the same rule as the ship date: blank stays
                            // empty, otherwise yyyyMMddTHHmmss.001Z.
                            if ( dtsR3B13.Tables[0].Rows[0]["C3B13_SCHOrderDate"] != null )
                            {
                                if ( dtsR3B13.Tables[0].Rows[0]["C3B13_SCHOrderDate"].ToString().Trim().Length > 0)
                                {
                                    sFechaOrden = DateTime.Parse(dtsR3B13.Tables[0].Rows[0]["C3B13_SCHOrderDate"].ToString()).ToString("yyyyMMdd HHmmss");
                                    sFechaOrden = sFechaOrden.Replace(' ', 'T') + ".001Z";
                                }
                            }
                            
                            // A blank weight is written as 0 so the field is never empty.
                            string sPeso="";
                            if (dtsR3B13.Tables[0].Rows[0]["C3B13_SCHWeight"] != null ){
                                if (dtsR3B13.Tables[0].Rows[0]["C3B13_SCHWeight"].ToString().Trim().Length>0){
                                    sPeso = dtsR3B13.Tables[0].Rows[0]["C3B13_SCHWeight"].ToString().Trim();
                                }else sPeso = "0";
                            }else sPeso = "0";
                            
                            // Fourth line: the four S_F columns.
                            sw.WriteLine(ReemplazaCaractersNoPermitidos(dtsR3B13.Tables[0].Rows[0]["C3B13_S_FRegId"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_S_FShipName"].ToString().Trim()+"|"+ dtsR3B13.Tables[0].Rows[0]["C3B13_S_FTpAccount"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_S_FTpLocation"].ToString().Trim()+"|"));
                            
                            
                            // Fifth line holds 17 fields in an order different from the select:
                            // order number, order date, reference code and identifier and job
                            // number come before ship date, weight and unit. S_FTpAccount is
                            // repeated as the last field.
                            sw.WriteLine(ReemplazaCaractersNoPermitidos(dtsR3B13.Tables[0].Rows[0]["C3B13_SCHRegId"].ToString().Trim() + "|" + dtsR3B13.Tables[0].Rows[0]["C3B13_SCHOrderNumber"].ToString().Trim()  +"|"+sFechaOrden +"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_SCHReferenceCode"].ToString().Trim() +"|"+ dtsR3B13.Tables[0].Rows[0]["C3B13_SCHReferenceIdentifier"].ToString().Trim() +"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_SCHJobNumber"].ToString().Trim() + "|" + sFecha + "|" +sPeso.Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_SCHUom"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_SCHConsolodated"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_SCHMerged"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_SCHPartial"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_SCHShipCode"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_SCHRouting"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_SCHTransportedName"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_SCHTransportedCode"].ToString().Trim()+"|"+dtsR3B13.Tables[0].Rows[0]["C3B13_S_FTpAccount"].ToString().Trim()+"|"));
                            
                            
                            // The order number and the TpLocation value are logged with no
                            // separator between the number and the TPL label.
                            Bitacora("NUMERO DE ORDEN: "+dtsR3B13.Tables[0].Rows[0]["C3B13_SCHOrderNumber"].ToString().Trim()+"TPL: "+dtsR3B13.Tables[0].Rows[0]["C3B13_S_FTpLocation"].ToString().Trim());
                            
                            // With zero detail rows the file holds only the five header lines and
                            // no web service call is made.
                            oPers.Sentencia = "select * from fh_calranex..b2b_3b13det where id_incidencia='" + Escapar(Incidencia) + "'";
                            DataSet dtsLista3B13 = oPers.Muestra(Trans, Oconecc);   
                            if (dtsLista3B13.Tables[0].Rows.Count > 0 )
                            {
                                // The request path is built once from hour, minute and second
                                // without zero padding, e.g. 9:05:07 gives Request957.xml, and
                                // every detail row overwrites that same file.
                                String xpath = @"c:\tmp\Request" + DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString() + ".xml";      // Variable para el XML de entrada
                                String spath = "";             // variable para el XML de respuesta
                                // iaux holds the offset just past a namespace prefix; sscs holds
                                // the request text read back from disk.
                                int iaux = 0;           
                                String sscs = "";
                                
                                foreach (DataRow dtRow in dtsLista3B13.Tables[0].Rows)
                                {
                                    // Opening a new writer on the same path each row truncates the
                                    // previous row's request.
                                    StreamWriter wrtSC = new StreamWriter(xpath);
                                    // One SCD line per detail row: the literal SCD followed by
                                    // eight columns, each ending in a pipe.
                                    sw.WriteLine(ReemplazaCaractersNoPermitidos("SCD|"+dtRow["D3B13_SCDLineNumber"].ToString().Trim()+"|"+dtRow["D3B13_SCDProduct"].ToString().Trim()+"|"+dtRow["D3B13_SCDUom"].ToString().Trim()+"|"+dtRow["D3B13_SCDQuantity"].ToString().Trim()+"|"+dtRow["D3B13_SCDPartial"].ToString().Trim() + "|" + dtRow["D3B13_SCDReferenceCode"].ToString().Trim() + "|" + dtRow["D3B13_SCDReference"].ToString().Trim()+"|"+dtRow["D3B13_SCDProductSerial"].ToString().Trim()+"|"));
                                    
                                    // ********************* PARTE PARA GENERAR ENTRADA DE XML
                                    
                                    wrtSC.WriteLine("<DispositionRequest>");
                                    // The location value is fixed, the RMA identifier comes from
                                    // the header's order number and the serial comes from the
                                    // SCSSerialNumber column.
                                    wrtSC.WriteLine("<LocationIdentifier>MX1</LocationIdentifier> ");
                                    wrtSC.WriteLine("<RMAIdentifier>"+dtsR3B13.Tables[0].Rows[0]["C3B13_SCHOrderNumber"].ToString().Trim()+"</RMAIdentifier>");
                                    wrtSC.WriteLine("  <LineItem> ");
                                    wrtSC.WriteLine("   <ProductIdentifier>"+dtRow["D3B13_SCDProduct"].ToString().Trim()+"</ProductIdentifier>");
                                    wrtSC.WriteLine("    <SerialIdentifier>"+dtRow["D3B13_SCSSerialNumber"].ToString().Trim()+"</SerialIdentifier>");
                                    wrtSC.WriteLine("  </LineItem>");
                                    wrtSC.WriteLine("</DispositionRequest>");
                                    // The request must be closed here so the reader below sees the
                                    // complete XML.
                                    wrtSC.Close();
                                    wrtSC = null;
                                    
                                    // ********************** PARTE PARA GENERAR EL ARCHIVO DE REGRESO
                                    spath = @"c:\tmp\Cons"+DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString() ;
                                    
                                    
                                    // The response path is rebuilt each row from the current time,
                                    // so rows handled within the same second reuse one name; only
                                    // the last xpath and spath are deleted after the loop.
                                    DataSet dtsDireccion = new DataSet();
                                    // The URL is read again for every row. A missing parameter
                                    // throws, which leaves the loop, closes the partial text file
                                    // in the finally block and ends in the catch block.
                                    oPers.Sentencia = "select pag_valor from fh_gestion..fh_GestionParametro where pag_parametro='ID_URL_DGI_CALRANEX_WEBSERVICE'";
                                    dtsDireccion = oPers.Muestra(Trans, Oconecc);
                                    if (dtsDireccion.Tables[0].Rows.Count > 0  )
                                    {
                                    		strURL = dtsDireccion.Tables[0].Rows[0][0].ToString().Trim();
                                    }
                                    else {
                                        throw new System.InvalidProgramException("No se ha definido URL de consulta");
                                    }
                                    
                                    // User and password rows are read by index without a row
                                    // check, so a missing parameter throws an index exception into
                                    // the catch block.
                                    oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro='ID_USR_WEBSERVICE_CALRANEX'"; 
					 								  DataSet dtsDireccUsr = oPers.Muestra(Trans, Oconecc);
					 								  string lUsr = dtsDireccUsr.Tables[0].Rows[0][0].ToString().Trim();
					 								  oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro='ID_PWD_USR_WEBSERVICE_CALRANEX'";
					 								  DataSet dtsDireccPwd = oPers.Muestra(Trans, Oconecc);
					 								  string lPwd = dtsDireccPwd.Tables[0].Rows[0][0].ToString().Trim();					
                                    // Credentials and URL must be set before Consume is called.
                                    Callejecuciones.Password = lPwd;
															      Callejecuciones.Usuario = lUsr;
					 								    Callejecuciones.URL = strURL;
					 								    
                                    // Leo el archivo
                                    StreamReader objReader = new StreamReader(xpath);
                                    // The request sent is whatever the file holds, so the XML
                                    // built above travels to the service as plain text.
                                    sscs = objReader.ReadToEnd();
                                    objReader.Close();
                                    objReader = null;
					 								    
					 								    
 								                  // Consume returns the response as text; it is
 								                  // written to disk so XmlTextReader can parse it from
 								                  // a path.
 								                  String sResultado = Callejecuciones.Consume(sscs);     // OK, EL XML esta en la variable
					 								   
                                    // Creo el archivo de resultado

                                    StreamWriter wrt = new StreamWriter(spath);
                                    // Write rather than WriteLine keeps the response exactly as
                                    // returned.
                                    wrt.Write(sResultado);
                                    
                                    wrt.Close();
                                    wrt = null;
                                    
                                    
                                    
                                    // ********************** PARTE PARA LEER EL ARCHIVO DE SALIDA
                                    XmlTextReader lecturaXML = new XmlTextReader(spath);
                                    
                                    // Every node is visited, but only element names are matched.
                                    while (lecturaXML.Read())      // Leer hasta el final del archivo
                                    {
				                                XmlNodeType nType = lecturaXML.NodeType;			   // la variable nType para guardar el nombre de tipo de XML leído
				                                if(nType == XmlNodeType.Element)                   // Aquí sólo queremos ver los elementos
				                                {
					                                  // Strips any namespace prefix: for
					                                  // ns:CountryOfOrigin IndexOf returns 2, iaux is 3,
					                                  // and Substring(3, 18 - 3) yields CountryOfOrigin;
					                                  // with no colon IndexOf gives -1 and iaux 0, keeping
					                                  // the whole name.
					                                  iaux = lecturaXML.Name.IndexOf(":") + 1 ;
					                                  // La lectura de XML se hace elemento a elemento, de principio a fin.
					                                  switch( lecturaXML.Name.Substring(iaux, lecturaXML.Name.Trim().Length - iaux  ))
					                                  {
					                                      case "CountryOfOrigin":
					                                          // ReadElementContentAs moves the reader past the
					                                          // element. If a response lacks this element,
					                                          // strCountryOfOrigin keeps the previous row's value,
					                                          // or stays empty for the first row.
					                                          strCountryOfOrigin =  lecturaXML.ReadElementContentAs( typeof(string) ,null).ToString();
					                                          break;

					                                  }
				                                }
			                              }
			                              // The reader is closed so the response file can be
			                              // overwritten on the next row or deleted after the loop.
			                              lecturaXML.Close();
			                              lecturaXML = null;
 							                      // Each SCS line follows its own SCD line and carries
 							                      // the country of origin plus the detail row's serial
 							                      // number.
 							                      sw.WriteLine(ReemplazaCaractersNoPermitidos("SCS|" + strCountryOfOrigin + "|"+  dtRow["D3B13_SCSSerialNumber"].ToString().Trim() + "|"));   // GENERA EL BAJO NIVEL
                                    
                                    // fin del proceso de consultar el servicio entregado por fabrica
                                }

                                // Cleanup runs only after all rows succeed; an exception inside
                                // the loop leaves both temporary files on disk.
                                if (File.Exists(xpath)) File.Delete(xpath);
                                if (File.Exists(spath)) File.Delete(spath);
                                
                            }
                        }
                        finally
                        {
                            // Closing in finally releases the handle even on failure, and before
                            // the translator reads the file on success.
                            sw.Close();
                        }
                        
                        // Replace swaps every occurrence of txt in the name, e.g. name.txt becomes
                        // name.xml.
                        objTransformacion.FileNameResponse            = CarpetaDestino.Trim() + "\\" + Archivo.Replace("txt","xml");
                        objTransformacion.MapsPath                    = "c:\\proyectos\\calranex\\Maps\\CALRANEX";
                        // The text file written above is the translation input; a false return
                        // means the output file cannot be relied on.
                        if (!objTransformacion.RunTraduction("MiviTec",
                                                             "CALRANEX",
                                                             "3B13",
                                                             CarpetaDestino.Trim()+"\\"+Archivo))
                        {
                            // The failure is logged and mailed here, then the thrown exception
                            // reaches the catch block, which logs and mails again with its own
                            // message.
                            strError = "Al traducir: " + objTransformacion.Error + "\n" +sSalida + "     Ticket:   " + Incidencia ;
                            Bitacora(strError);
                            EnviaMensaje(Archivo,strError,Oconecc,Trans);
                            throw new System.ArgumentNullException();
                        }
                        
                        // The header row stores the path of the text file, not the XML file handed
                        // to placement.
                        Sinserta  =  "update fh_calranex..b2b_3b13cab set C3b13_Archivo = '" + Escapar(sSalida) + "'";
                        Sinserta = Sinserta + " where id_incidencia ='" + Escapar(Incidencia) + "'";
                        oPers.Sentencia = Sinserta;
                        Bitacora(Sinserta);
                        // Muestra runs the update as well, inside the caller's transaction.
                        oPers.Muestra(Trans, Oconecc);
                        
                        // INTENTA COLOCAR EL ARCHIVO PARA SER ENVIADO
                        if (!ColocaArchivoaEnviar(objTransformacion.FileNameResponse))
                        {
                            // A placement failure is appended to linea_truncada and mailed but
                            // does not change the true result.
                            linea_truncada  = linea_truncada + "No se coloco el archivo: " + objTransformacion.FileNameResponse + " en el servidor para enviar"  ;
                            EnviaMensaje(Archivo,linea_truncada,Oconecc,Trans);
                        }
                        else
                        {
                            // On success linea_truncada is reset instead of appended, so earlier
                            // text is dropped.
                            linea_truncada  = "Se envio por FTP el archivo: "  ;
                            Bitacora(linea_truncada + sSalida);
                        }
                        
                    }
                }
                // Reached both after a full generation and when no header row exists, so this text
                // is set on either path.
                linea_truncada = "NO Obtuvo datos para armar el archivo 3b13";
                // True here means no exception occurred, whether or not a file was produced.
                resultado = true;
                
                
            }
            catch (Exception e)
            {
                // The message joins the exception text with linea_truncada, which holds whatever
                // text the last completed step left there.
                mensajes = e.Message+"\n"+linea_truncada;
                resultado = false;
                MensajeError = mensajes;
                Bitacora(mensajes);
                // aviso por correo
                String metodo = "3B13 Generacion de Archivo";
                // Archivo may still hold a name from an earlier call if the failure happened
                // before the file name lookup.
                EnviaMensaje(Archivo,mensajes,Oconecc,Trans);
            }
            
            // The only return besides the early one after the notification check; the result is
            // false only when the catch block ran.
            return resultado;
        }
    }
}
