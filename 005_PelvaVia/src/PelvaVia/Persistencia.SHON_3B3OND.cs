/*
 * Takes one incoming XML order file and turns it into database rows and outgoing acknowledgement
 * files. ProcesoSHON opens its own connection and one transaction. It reads folder settings, loads
 * the whole file, hands its text to a stored procedure, validates the returned reference with a
 * second procedure, and then asks the Genera3b3 family to write and translate the reply files, so
 * every step commits or rolls back as one unit. Genera3b3OND works on a connection and transaction
 * owned by its caller. Depending on that connection's database, it either writes a four-line
 * pipe-delimited record for a ticket, translates it and queues it for sending, or delegates to a
 * stored procedure. Both methods share instance fields such as oPers, Archivo, Sinserta, mensajes
 * and linea_truncada, which each step overwrites as a progress marker so an error message can name
 * the last stage reached.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using ATEB.Traductor;


namespace PelvaVia
{
    public partial class Persistencia:clsFHL_LecturaXML
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a T-SQL string literal built by
        /// concatenation, e.g. O'Neil becomes O''Neil. A null input returns null, which
        /// concatenates as empty text.
        /// </summary>
        private static string EscapaComillas(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Returns true only when at least one of the three Genera3b3 calls below reported success
        /// and the transaction committed. It returns false when the file cannot be copied, when
        /// sp_b2b3b11 answers "17", in the no-stock case, and after any exception. The exception is
        /// caught, rolled back and reported rather than rethrown.
        /// </summary>
        public bool ProcesoSHON()
        {
            Bitacora("----------------------------------------------------------------------------------");
            Bitacora("inicia Procesob3b11");
            IDbTransaction All_Trans;
            // Server and database come from the instance fields, and the user and password come
            // from the "UsuarioBaseDatos" and "ContrasenaBaseDatos" app settings. Each value is
            // wrapped in single quotes inside the connection string.
            string cadconection = "server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + BaseDatos + "'";
            IDbConnection coneccion = new SqlConnection(cadconection);
            coneccion.Open();
            // Every statement below runs on this single transaction. The parameter reads, both
            // stored procedures, the helper class and the 3b3 generation therefore all commit or
            // roll back together.
            All_Trans = coneccion.BeginTransaction();
            DataSet ds = null;
            // oPers is the shared SQL helper: Sentencia holds the text to run and Muestra executes
            // it on the given transaction, returning a DataSet. It is pointed at the same server
            // and database as the connection opened here.
            oPers.BaseDatos = BaseDatos;
            oPers.Servidor = Servidor;
            bool flag3B11 = false;
            bool exito = false;
            bool bSinStock = false;
            string trama = "";
            string colonia_envio = "";
            string rcvQuienEnvio = "";
            string YourRefNumber = "";
            string SHTPRefNumber = "";
            bool hayincidencia = false;

            try
            {
                //Busca las carpetas de entrada y de recepcion de los archivos
                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_in'";
                // When the parameter row is missing, CarpetaOrigen keeps whatever value it already
                // had, whereas CarpetaRcv below is reset to an empty string.
                ds = oPers.Muestra(All_Trans, coneccion);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    CarpetaOrigen = ds.Tables[0].Rows[0][0].ToString();
                }
                // linea_truncada is only a progress marker; the catch block appends its latest
                // value to the exception message, so each later assignment moves the reported
                // stage forward.
                linea_truncada = "Obtuvo la carpeta origen del archivo";
                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_rcv'";
                ds = oPers.Muestra(All_Trans, coneccion);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    CarpetaRcv = ds.Tables[0].Rows[0][0].ToString();
                }
                else
                    CarpetaRcv = "";

                linea_truncada = "Obtuvo la carpeta de recepcion de archivos";
                linea_truncada = "Obtendra el archivo: " + Archivo + " para procesar";

                // On failure a message is sent, the transaction is rolled back and false is
                // returned. The text appended here ends with "por " and carries no reason after
                // it.
                if (ObtieneArchivoaProcesar(Archivo) == false)
                {  
                    linea_truncada = linea_truncada + "No copio el archivo: " + Archivo + " para procesar, por ";
                    mensajes = linea_truncada;
                    EnviaMensaje(Archivo, mensajes, coneccion, All_Trans);
                    All_Trans.Rollback();
                    coneccion.Close();
                    // Nulling the connection makes the finally block skip a second Close on this
                    // early-return path.
                    All_Trans = null;
                    coneccion = null;
                    return false;
                }
                // The whole file is read into one string because its full text is embedded as a
                // literal in the SQL batch below.
                StreamReader leerarchivo = new StreamReader(Archivo);//esta variable lo que hace es que lee el archivo 
                string datos = leerarchivo.ReadToEnd();
                leerarchivo.Close();
                leerarchivo = null;
                linea_truncada = "Copio el archivo: " + Archivo + " para procesar";

                //Se opera el XML
                linea_truncada = "Se Procesara el XML desde SQL";

                // The XML text is passed as an N'' literal with its quotes doubled and cast to
                // varchar(max). The file name without its directory goes in @ARchivo.
                Sinserta = "Exec sp_NuevoStore @XML=Cast(N'" + EscapaComillas(datos) + "' as varchar(max)), @ARchivo='"+ EscapaComillas(Path.GetFileName(Archivo)) +"'";
                oPers.Sentencia = Sinserta;

                linea_truncada = "Cargo variables para insert al 3b11cab";
               
                ds = oPers.Muestra(All_Trans, coneccion);
                // sp_NuevoStore must return at least one row with Error, YourRefNumber and
                // Descripcion columns; an Error of 0 means success. Any other value throws
                // InvalidDataException carrying Descripcion, and an empty result or a non-numeric
                // Error also throws, so all three cases end in the catch with a rollback.
                if (int.Parse(ds.Tables[0].Rows[0]["Error"].ToString()) == 0)
                {
                    exito = true;
                    YourRefNumber = ds.Tables[0].Rows[0]["YourRefNumber"].ToString();
                    linea_truncada = "Logro Procesar archivo SHON";
                }
                else
                {
                    exito = false;
                    throw new InvalidDataException("Error al procesar el archivo: " + Path.GetFileName(Archivo) + "; "+ds.Tables[0].Rows[0]["Descripcion"].ToString().Trim());                  
                }

                if (exito == false)
                {
                    return false;
                }
    
                linea_truncada = "Entrara a ejecutar el sp_b2b3b11";
                Bitacora(linea_truncada);
                //valida el RMA
                oPers.Sentencia = "sp_b2b3b11 '" + YourRefNumber.Trim() + "','" + EscapaComillas(Entidad) + "'";
                ds = oPers.Muestra(All_Trans, coneccion);
                // Set before the next steps so that a failure from here on reports that the
                // validation procedure did not complete.
                linea_truncada = "NO pudo ejecutar el sp_b2b3b11 correctamente";

   
                // The helper receives the same connection and transaction, so whatever it writes
                // joins this unit of work. Its Genera3b13, GeneraPOD and id_Incidencia members are
                // read again near the end of the try block.
                cls_SolictudesManuales_3B11.Coneccion = coneccion;
                cls_SolictudesManuales_3B11.Transaccion = All_Trans;

                cls_SolictudesManuales_3B11.RMA = YourRefNumber.Trim();
                cls_SolictudesManuales_3B11.id_PersonaUsuario = "27";
                cls_SolictudesManuales_3B11.Validar = "1";

                // When sp_b2b3b11 returns no rows, or a first value other than "17" or "3",
                // processing simply continues to the acknowledgement step.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // For "17" the order row is marked with a reason and the transaction is
                    // committed so that mark survives. The method then returns false without
                    // generating any 3b3 file, and the nulled connection stops the finally block
                    // from closing it twice.
                    if (ds.Tables[0].Rows[0][0].ToString().Trim() == "17")
                    {
                        oPers.Sentencia = "update b2b_3b11cab set C3B11_RazonNoProcesado='Depot Invalido' where C3B11_SOHOrderNumber='" + YourRefNumber.Trim() + "'";
                        oPers.Muestra(All_Trans, coneccion);
                        All_Trans.Commit();
                        coneccion.Close();
                        All_Trans = null;
                        coneccion = null;
                        return false;
                    }
                    // For "3" the outcome depends on EnalazaTicket23b11. When it returns false, a
                    // notice is sent and bSinStock is set, which skips all file generation below;
                    // the transaction still commits and the method returns false.
                    if (ds.Tables[0].Rows[0][0].ToString().Trim() == "3")
                    {
                        if (cls_SolictudesManuales_3B11.EnalazaTicket23b11() == false)
                        {
                            //envio correo electronico de NO STOCK
                            trama = "usrDesarrollo de Servicios FHL." +
                                "FH_CALRANEX RMA " + YourRefNumber + " Rechazado por el motivo: No Stock|";
                            trama += "Entidad\t\t\tFH_CALRANEX\r";
                            trama += "Almacen\t\t\t" + colonia_envio + "\r";
                            trama += "Referencia del cliente\t" + YourRefNumber + "\r";
                            trama += "Dirigido a\t\t\t" + rcvQuienEnvio + "\r";
                            trama += "Servicio\t\t\t" + SHTPRefNumber + "\r";
                            trama += "Archivo\t\t\t" + Archivo + "\n\r";
                            trama +="Codigo de alerta\t\t3b11:No Stock\r";



                            EnviaMensaje(Archivo, trama, coneccion, All_Trans);
                            // numero_orden is an instance field that this method never assigns, so
                            // the text carries whatever value it already holds.
                            mensajes = "No hay suficiente stock para surtir este RMA: " + numero_orden;
                            bSinStock = true;
                        }
                        else
                        {
                            bSinStock = false;
                        }
                    }
                }

                // Passed by reference to Genera3b3 so the SIR attempt can report whether it found
                // data, which decides whether SSG is tried.
                bool bEncontroDatos = false;//Genera3b3 la deja en false cuando no encontro datos para generar el archivo 3b3
                linea_truncada = "Ejecuto sp_b2b3b11 correctamente";
                linea_truncada = "Se recibio";
                // This "Se recibio" notice is sent on both the stock and no-stock paths before any
                // acknowledgement is attempted.
                EnviaMensaje(Archivo, linea_truncada, coneccion, All_Trans);

                //ya que genero todos los archivos 3B11 entrara a generar el archivo 3B3 que es el ACKNOWLEDGE
                linea_truncada = "Entrara a generar el 3b3";
                Bitacora(linea_truncada);

                if (bSinStock == false)
                {
                    Bitacora("Generara 3b3 (CONFIRM) SIR");
                    // Order matters: SIR is tried first, SSG only when SIR left bEncontroDatos
                    // false, and ITF always. For example, if SIR finds no rows, SSG is attempted;
                    // if SIR found data, SSG is skipped. Any success sets flag3B11, which becomes
                    // the return value.
                    if (Genera3b3(YourRefNumber, "SIR", ref bEncontroDatos, coneccion, All_Trans))
                    {
                        Bitacora("Genero 3b3 (CONFIRM)  SIR");
                        linea_truncada = "Genero archivo del 3b3 CONFIRM correctamente ";
                        Bitacora(linea_truncada);
                        flag3B11 = true;
                    }

                    if (bEncontroDatos == false)
                    {
                        Bitacora("Generara 3b3 SSG");
                        Bitacora("Conexion: " + coneccion.ConnectionString);
                        if (Genera3b3(YourRefNumber, "SSG", ref bEncontroDatos, coneccion, All_Trans))
                        {
                            Bitacora("Genero 3b3 SSG");
                            linea_truncada = "Genero archivo del 3b3 CANCEL correctamente ";
                            Bitacora(linea_truncada);
                            flag3B11 = true;
                        }
                    }

                    Bitacora("Generara 3b3 (ETA) ITF");
                    if (Genera3b3(YourRefNumber, "ITF", ref bEncontroDatos, coneccion, All_Trans))
                    {
                        Bitacora("Genero 3b3 ITF");
                        linea_truncada = "Genero archivo del 3b3 ETA correctamente ";
                        Bitacora(linea_truncada);
                        flag3B11 = true;
                    }

                    // The results of Genera3b13 and Genera3b3POD are not checked, so they never
                    // change the value this method returns.
                    if (cls_SolictudesManuales_3B11.Genera3b13)
                        Genera3b13(cls_SolictudesManuales_3B11.id_Incidencia, coneccion, All_Trans);

                    if (cls_SolictudesManuales_3B11.GeneraPOD)
                        Genera3b3POD(YourRefNumber, "DPD", coneccion, All_Trans);
                }

                // This commit also covers the no-stock path, keeping the rows written by
                // sp_NuevoStore and the helper even though no acknowledgement was produced.
                All_Trans.Commit();
                return flag3B11;
            }
            catch (Exception err)
            {
                // The rollback undoes everything done on this transaction. The error text combines
                // the exception message with the last progress marker, is stored in both mensajes
                // and MensajeError, and is logged.
                All_Trans.Rollback();
                mensajes = err.Message + "\n" + linea_truncada;
                flag3B11 = false;
                MensajeError = mensajes;
                Bitacora(mensajes);
                if (hayincidencia.Equals(true))
                {
                     oPers.Sentencia = "select arc_nombre from b2b_archivo where arc_nombre = '" + EscapaComillas(Archivo.Trim()) + "' and Arc_num_orden= '"+ YourRefNumber + "'";
                     DataSet validaArchivo = oPers.Muestra(All_Trans, coneccion);
                     if (validaArchivo.Tables[0].Rows.Count > 0)
                     {
                         Sinserta = "declare @maxId numeric;select @maxId=isnull(MAX(Id_b2b_archivo),0) from b2b_archivo where Arc_nombre = '" +
                                             EscapaComillas(Archivo.Trim()) + "' and Arc_num_orden= '" + YourRefNumber + "' ";
                         Sinserta += "update b2b_archivo set id_estatus='D' , Arc_fecha = getdate(), arc_num_orden = '" + YourRefNumber + "' ";
                         Sinserta += " where Id_b2b_archivo = @maxId ";
                         Bitacora(Sinserta);

                     }
                     else
                     {
                        Sinserta = "declare @maxId numeric;select @maxId=isnull(MAX(Id_b2b_archivo),0)+1 from b2b_archivo;";
                        Sinserta += "insert into b2b_archivo (";
                        Sinserta += "Id_b2b_archivo,Arc_nombre,Id_estatus,Arc_fecha,Arc_movimiento,";
                        Sinserta += "Arc_monitor_web,Arc_num_orden) ";
                        Sinserta += "values(@maxId,'" + EscapaComillas(Archivo.Trim()) + "','D',getdate(),'E','','" + YourRefNumber + "' )";
                        Bitacora(Sinserta);
                    }
                    oPers.Sentencia = Sinserta;
                    oPers.Muestra(All_Trans, coneccion);
                    
                }

                // The error text is also sent as a notice; the catch does not rethrow, so control
                // falls through to the final return.
                EnviaMensaje(Archivo, mensajes, coneccion, All_Trans);
                Bitacora("Termina ProcesaSHON");
                Bitacora("=============================================================================================");
            }
            finally
            {
                // Closes the connection on the normal commit path and after an exception; paths
                // that already closed it set it to null first.
                if (coneccion != null)
                    coneccion.Close();
            }



            // Reached only after the catch block, where flag3B11 was set to false, so this always
            // returns false.
            return flag3B11;
        }

        /// <summary>
        /// Behaves according to the connection's database name, compared exactly. For the first
        /// name it writes, translates and queues a 3b3 file for the ticket. For the second it
        /// delegates to a stored procedure when a reason is set. For any other database it returns
        /// false. It never commits or rolls back; the caller owns the transaction.
        /// </summary>
        public bool Genera3b3OND(string Ticket,string Tipo, IDbConnection Oconecc,IDbTransaction Trans)
        {
            bool flag3B11=false;
            if (Oconecc.Database == "FH_CALRANEX")
            {
                oPers.BaseDatos = BaseDatos;
                oPers.Servidor = Servidor;
                string str3B11 = "";
                string archivo_generar = "3b3";
                CallTraduction lencabezado = new CallTraduction();
                try
                {
                    // When NotificarB2B returns false, no notification is wanted and the method
                    // reports success without writing anything.
                    if (!NotificarB2B(Ticket, Oconecc, Trans))
                        return true;

                    // Fetches at most one header row for the ticket and the ship code given in
                    // Tipo; every later field comes from this single row.
                    oPers.Sentencia = "select  top 1";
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
                    oPers.Sentencia += "where id_incidencia='" + EscapaComillas(Ticket) + "' and C3B3_SSHShipCode='" + EscapaComillas(Tipo) + "'";
                    str3B11 = oPers.Sentencia;
                    Bitacora(str3B11);

                    DataSet datos = oPers.Muestra(Trans, Oconecc);
                    linea_truncada = "Genero el query para generar archivo 3b3";
                    Bitacora(linea_truncada);
                    // With no header row the method returns false before creating any file.
                    if (datos.Tables[0].Rows.Count == 0)
                    {
                        linea_truncada = "NO encontro datos para generar el archivo";
                        Bitacora(linea_truncada);
                        return false;
                    }
                    linea_truncada = "Encontro datos para generar archivo 3b3";





                    //Busca las carpetas donde debe colocar los archivos de entrada y salida generados se declaran aqui porque
                    //son independientes de la compañia.

                    oPers.BaseDatos = BaseDatos;
                    oPers.Servidor = Servidor;
                    // The destination folder comes from the same parameter table as the input
                    // folders; if the row is missing, CarpetaDestino keeps its previous value.
                    oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_out'";
                    DataSet dsCarpetas = oPers.Muestra(Trans, Oconecc);
                    if (dsCarpetas.Tables[0].Rows.Count > 0)
                    {
                        CarpetaDestino = dsCarpetas.Tables[0].Rows[0][0].ToString();
                    }
                    linea_truncada = "Obtuvo la carpeta destino para generar el archivo";


                    // The nombrearchivo function supplies the output file name. It overwrites the
                    // shared Archivo field, so code that later reads Archivo on this instance sees
                    // the generated name instead of the input file.
                    oPers.Sentencia = "select  fh_calranex.dbo.nombrearchivo ('" + archivo_generar + "')";
                    DataSet ds = oPers.Muestra(Trans, Oconecc);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        Archivo = ds.Tables[0].Rows[0][0].ToString();
                    }
                 
                    string destino = CarpetaDestino.Trim() + "\\" + Archivo;
                    linea_truncada = "Armo correctamente el nombre del archivo para la generacion";
                    Bitacora(linea_truncada + "               " + destino);

                    //Se crea el archivo a generar.
                    FileStream EstructurarchCison;
                    StreamWriter EscribirArchCalranex;
                    // The file gets four lines, each made of pipe-terminated fields: document
                    // header, the F_R party, the T_R party, and finally the shipment line.
                    EstructurarchCison = new FileStream(destino, FileMode.OpenOrCreate, FileAccess.Write);
                    EscribirArchCalranex = new StreamWriter(EstructurarchCison);
                    linea_truncada = "Formateara el campo de fecha del documento";
                    string fechaActual = datos.Tables[0].Rows[0]["C3B3_DocDateTime"].ToString();
                    // DateTime.Parse uses the current culture. The value is rewritten with a T
                    // separator and a fixed ".001Z" suffix, so a time of 14:05:09 ends as
                    // T14:05:09.001Z. Any original fraction of a second is dropped, and no
                    // time-zone conversion is done.
                    fechaActual = DateTime.Parse(fechaActual).ToString("yyyy-MM-dd HH:mm:ss");
                    fechaActual = fechaActual.Replace(' ', 'T');
                    fechaActual += ".001Z";
                    linea_truncada = "Logro formatear el campo de fecha del documento";

                    EscribirArchCalranex.WriteLine(datos.Tables[0].Rows[0]["C3B3_DocRegId"].ToString().Trim() + "|" + datos.Tables[0].Rows[0]["C3B3_DocPipId"].ToString().Trim() + "|" + datos.Tables[0].Rows[0]["C3B3_DocFunCode"].ToString().Trim() + "|" + datos.Tables[0].Rows[0]["C3B3_DocDocId"].ToString().Trim() + "|" + fechaActual + "|" + datos.Tables[0].Rows[0]["C3B3_DocDocVersion"].ToString().Trim() + "|");
                    linea_truncada = "Estaba escribiendo la linea del DOC en el archivo";

                    EscribirArchCalranex.WriteLine(datos.Tables[0].Rows[0]["C3B3_F_RRegId"].ToString().Trim() + "|" + datos.Tables[0].Rows[0]["C3B3_F_RClassCode"].ToString().Trim() + "|" + datos.Tables[0].Rows[0]["C3B3_F_RPartnerId"].ToString().Trim() + "|" + datos.Tables[0].Rows[0]["C3B3_F_RPartnerName"].ToString().Trim() + "|" + datos.Tables[0].Rows[0]["C3B3_F_RChainCode"].ToString().Trim() + "|" + datos.Tables[0].Rows[0]["C3B3_F_RPartClassCode"].ToString().Trim() + "|" + datos.Tables[0].Rows[0]["C3B3_F_RContactName"].ToString().Trim() + "|" + datos.Tables[0].Rows[0]["C3B3_F_REmail"].ToString().Trim() + "|" + datos.Tables[0].Rows[0]["C3B3_F_RTelephone"].ToString().Trim() + "|");
                    linea_truncada = "Estaba escribiendo la linea del T_R en el archivo";

                    EscribirArchCalranex.WriteLine(datos.Tables[0].Rows[0]["C3B3_T_RRegId"].ToString().Trim() + "|" + datos.Tables[0].Rows[0]["C3B3_T_RClassCode"].ToString().Trim() + "|" + datos.Tables[0].Rows[0]["C3B3_T_RPartnerId"].ToString().Trim() + "|" + datos.Tables[0].Rows[0]["C3B3_T_RPartnerName"].ToString().Trim() + "|" + datos.Tables[0].Rows[0]["C3B3_T_RChainCode"].ToString().Trim() + "|" + datos.Tables[0].Rows[0]["C3B3_T_RPartClassCode"].ToString().Trim() + "|" + datos.Tables[0].Rows[0]["C3B3_T_RContactName"].ToString().Trim() + "|" + datos.Tables[0].Rows[0]["C3B3_T_REmail"].ToString().Trim() + "|" + datos.Tables[0].Rows[0]["C3B3_T_RTelephone"].ToString().Trim() + "|");
                    linea_truncada = "Estaba escribiendo la linea del F_R en el archivo";

                    linea_truncada = "Formateara el campo de fecha del SSHMessageDate";
                    string sshMEssageDate = datos.Tables[0].Rows[0]["C3B3_SSHMessageDate"].ToString();
                    sshMEssageDate = DateTime.Parse(sshMEssageDate).ToString("yyyy-MM-dd HH:mm:ss");
                    sshMEssageDate = sshMEssageDate.Replace(' ', 'T');
                    sshMEssageDate += ".001Z";
                    linea_truncada = "Logro formatear la fecha del SSHMessageDate";
                    linea_truncada = "Formateara el campo de fecha del SSHDateTimeEvent";
                    string sshDateTimeEvent = datos.Tables[0].Rows[0]["C3B3_SSHDateTimeEvent"].ToString();
                    sshDateTimeEvent = DateTime.Parse(sshDateTimeEvent).ToString("yyyy-MM-dd HH:mm:ss");
                    sshDateTimeEvent = sshDateTimeEvent.Replace(' ', 'T');
                    sshDateTimeEvent += ".001Z";
                    linea_truncada = "Logro formatear la fecha del SSHDateTimeEvent";
                     linea_truncada = "Hara validaciones del Job Number";
                    string jobnumber1 = "";
                    // The job number falls back to the header id when the ship reference is null
                    // or has zero length. The length test runs before trimming, so a reference of
                    // three spaces passes it and is written as an empty field.
                    if (datos.Tables[0].Rows[0]["C3B3_SSHShipReference"] == DBNull.Value)
                    {
                        jobnumber1 = datos.Tables[0].Rows[0]["Id_B2B_3B3_cab"].ToString().Trim();
                    }
                    else
                    {
                        if (datos.Tables[0].Rows[0]["C3B3_SSHShipReference"].ToString().Length == 0)
                        {
                            jobnumber1 = datos.Tables[0].Rows[0]["Id_B2B_3B3_cab"].ToString().Trim();
                        }
                        else
                        {
                            jobnumber1 = datos.Tables[0].Rows[0]["C3B3_SSHShipReference"].ToString().Trim();
                        }
                    }

                    string SHIP_TYPE;
                    // SRN is the default. DPD takes the row's own ship-type column, which the
                    // DataRow finds even though its casing differs from the select list. OND
                    // forces MAB.
                    SHIP_TYPE = "SRN";
                    if (Tipo == "DPD") SHIP_TYPE = datos.Tables[0].Rows[0]["C3B3_SSHShiptype"].ToString().Trim();
                    if (Tipo == "OND") SHIP_TYPE = "MAB";
                    

                    // The shipment line carries the reference, dates, order number, carrier and
                    // account fields. For OND, the signature, ship code and description are
                    // replaced by the fixed texts CANCEL, DPD and CANCELLED.
                    Sinserta = datos.Tables[0].Rows[0]["C3B3_SSHRegId"].ToString().Trim() + "|" + sshMEssageDate + "|"
                                      + datos.Tables[0].Rows[0]["C3B3_SSHOrderNumber"].ToString().Trim() + "|";

                     if (Tipo != "OND") Sinserta+= datos.Tables[0].Rows[0]["C3B3_SSHSignature"].ToString().Trim() + "|"; else Sinserta += "CANCEL|";
                    Sinserta +=    datos.Tables[0].Rows[0]["C3B3_SSHScacCode"].ToString().Trim() + "|"
                                      + sshDateTimeEvent + "|";

                     if (Tipo != "OND") Sinserta += datos.Tables[0].Rows[0]["C3B3_SSHShipCode"].ToString().Trim() + "|"; else Sinserta += "DPD|";
                     if (Tipo != "OND") Sinserta += datos.Tables[0].Rows[0]["C3B3_SSHShipDescription"].ToString().Trim() + "|"; else Sinserta += "CANCELLED|";

                     Sinserta += datos.Tables[0].Rows[0]["C3B3_SSHShipReporting"].ToString().Trim() + "|"
                                      + jobnumber1 + "|" + SHIP_TYPE.Trim() + "|"
                                      + datos.Tables[0].Rows[0]["C3B3_SSHTpLocation"].ToString().Trim() + "|"
                                      + datos.Tables[0].Rows[0]["C3B3_SSHTpAccount"].ToString().Trim() + "|"
                                      + datos.Tables[0].Rows[0]["C3B3_SSHService"].ToString().Trim() + "|"
                                      + datos.Tables[0].Rows[0]["C3B3_SSHWeigth"].ToString().Trim() + "|"
                                      + datos.Tables[0].Rows[0]["C3B3_SSHUom"].ToString().Trim() + "|"
                                      + datos.Tables[0].Rows[0]["C3B3_SSHPhoneContact"].ToString().Trim() + "|";


                    // Only the shipment line is stripped of these accented letters, each mapped to
                    // its plain ASCII letter. The first three lines are written unchanged, and
                    // accented letters not in this list pass through.
                    Sinserta = Sinserta.Replace("ü", "u");
                    Sinserta = Sinserta.Replace("é", "e");
                    Sinserta = Sinserta.Replace("à", "a");
                    Sinserta = Sinserta.Replace("è", "e");
                    Sinserta = Sinserta.Replace("É", "E");
                    Sinserta = Sinserta.Replace("È", "E");
                    Sinserta = Sinserta.Replace("ò", "o");
                    Sinserta = Sinserta.Replace("ù", "u");
                    Sinserta = Sinserta.Replace("Ü", "U");
                    Sinserta = Sinserta.Replace("á", "a");
                    Sinserta = Sinserta.Replace("í", "i");
                    Sinserta = Sinserta.Replace("ó", "o");
                    Sinserta = Sinserta.Replace("ú", "u");
                    Sinserta = Sinserta.Replace("ñ", "n");
                    Sinserta = Sinserta.Replace("Ñ", "N");
                    Sinserta = Sinserta.Replace("Á", "A");
                    Sinserta = Sinserta.Replace("À", "A");
                    Sinserta = Sinserta.Replace("È", "E");
                    Sinserta = Sinserta.Replace("Í", "I");
                    Sinserta = Sinserta.Replace("Ì", "I");
                    Sinserta = Sinserta.Replace("Ó", "O");
                    Sinserta = Sinserta.Replace("Ò", "O");
                    Sinserta = Sinserta.Replace("Ú", "U");
                    Sinserta = Sinserta.Replace("Ù", "U");
                  
                
                    EscribirArchCalranex.WriteLine(Sinserta);

                    linea_truncada = "Estaba escribiendo la linea del SSH en el archivo";
                    // Closing the writer flushes the four lines to disk before the translator
                    // reads the file.
                    EscribirArchCalranex.Close();

                    Bitacora("Numero de Orden: " + datos.Tables[0].Rows[0]["C3B3_SSHOrderNumber"].ToString().Trim() +
                             "TLP: " + datos.Tables[0].Rows[0]["C3B3_SSHTpAccount"].ToString().Trim());

                    linea_truncada = "Cerro el archivo de generacion";
                    // The XML response name is built by replacing every "txt" in the full path,
                    // not only the extension. The translator writes to that path.
                    lencabezado.FileNameResponse = destino.Replace("txt","xml");
                    lencabezado.MapsPath = "c:\\proyectos\\Calranex\\Maps\\CALRANEX";
                    linea_truncada = "Obtuvo los mapas para la traduccion del archivo";

                    // On translation failure the error is logged and sent as a notice. The
                    // ArgumentNullException thrown afterward only carries control to the catch
                    // below, which returns false.
                    if (!lencabezado.RunTraduction("MiviTec", "CALRANEX", "3B3", destino))
                    {
                        strError = "Al traducir: " + lencabezado.Error + "\n" + destino+"     Ticket:  "+Ticket +"    Tipo:  " + Tipo;
                        Bitacora(strError);
                        EnviaMensaje(destino, strError, Oconecc, Trans);
                        flag3B11 = false;
                        throw new System.ArgumentNullException();
                    }

                    flag3B11 = true;

                    // Records the generated file path on the ticket's header rows whose ship code
                    // is OND, whatever Tipo was passed.
                    Sinserta = "update B2B_3B3CAB set C3B3_Archivo = '"+EscapaComillas(destino)+"'";
                    Sinserta = Sinserta + "where id_incidencia='" + EscapaComillas(Ticket) + "' and C3B3_SSHShipCode='OND' ";
                    oPers.Sentencia = Sinserta;
                    Bitacora(Sinserta);
                    oPers.Muestra(Trans, Oconecc);
                    // Failing to queue the XML file only sends a notice; the method still goes on
                    // to return true.
                    if (!ColocaArchivoaEnviar(lencabezado.FileNameResponse))
                    {
                        linea_truncada = linea_truncada + "No se coloco el archivo: " + lencabezado.FileNameResponse + " en el servidor para enviar";
                        EnviaMensaje(Archivo, linea_truncada, Oconecc, Trans);
                    }

                  string  causarechazo = "";
                  // Builds the rejection text from the incident's warehouse description, its
                  // identifier and the shared Motivo field. When the query returns no row, a
                  // shorter text without warehouse details is used; when it returns no table at
                  // all, the text stays empty.
                  oPers.Sentencia = "select descripcion, inc_identificador from fh_gestion..fh_incidencia i inner join almacen a on i.almacen=a.almacen";
                  oPers.Sentencia += " where id_incidencia='" + EscapaComillas(Ticket) + "'";
                
                    DataSet ds1 = oPers.Muestra(Trans, Oconecc);

                    if (ds1.Tables.Count > 0)
                    {
                        if (ds1.Tables[0].Rows.Count > 0)
                        {
                            causarechazo = "No se entrego el ticket  " + Ticket + " del almacen " + ds1.Tables[0].Rows[0]["Descripcion"].ToString().Trim() + 
                                           " con identificador " + ds1.Tables[0].Rows[0]["inc_identificador"].ToString().Trim() + " por el motivo: " + Motivo;
                        } 
                        else
                            causarechazo = "No se entrego el ticket  " + Ticket + " por el motivo: " + Motivo;
                    }
                    EnviaMensaje(lencabezado.FileNameResponse, "Se envio archivo OND|"+ causarechazo  , Oconecc, Trans);
                    linea_truncada = "Tradujo el archivo de txt a xml";

                    return flag3B11;
                }
                catch (Exception errx)
                {
                    // The message and progress marker are kept in mensajes for the caller. No
                    // rollback happens here because the transaction belongs to the caller.
                    mensajes = errx.Message + "\n" + linea_truncada;
                    return false;
                }
            }
            else
            {
                if (Oconecc.Database == "FH_GALROLOR")
                {
                    // An empty or whitespace-only Motivo yields false with no database call.
                    // Otherwise sp_webGenera3b3Cab receives the ticket and reason, and true is
                    // returned without checking its result.
                    if (Motivo.Trim().Length == 0)
                    {
                        flag3B11 = false;
                    }
                    else
                    {
                        oPers.Sentencia = "sp_webGenera3b3Cab '" + EscapaComillas(Ticket) + "','"+EscapaComillas(Motivo)+"'";
                        oPers.Muestra(Trans, Oconecc);
                        flag3B11 = true;
                    }
                }

                // Also the result for any database other than the two named above, where flag3B11
                // is still false.
                return flag3B11;
             
            }
        }
    }
}
