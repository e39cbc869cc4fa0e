/*
 * Processes one received 3B11 XML file inside a single database transaction. It reads folder
 * parameters, copies the file, translates it to pipe-delimited text, and parses each tagged line.
 * It writes one B2B_3B11CAB header plus one B2B_3B11DET row per SOI line. It then runs sp_b2b3b11
 * for the order and, from the first value returned, records a rejection, sends a no-stock notice,
 * or generates 3b3 files through Genera3b3. Any exception rolls everything back; a fresh
 * transaction on the same connection then logs the error and, after a failed DGI check, marks the
 * file in b2b_archivo.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace PelvaVia
{
    public partial class Persistencia : clsFHL_LecturaXML
    {
        #region procedimientos
        #region B2B
        #region b3b11

        /// <summary>
        /// Returns whether any 3b3 file was generated. A false result can still follow a commit, as
        /// when sp_b2b3b11 answers 17 or when no Genera3b3 call succeeds.
        /// </summary>
        public Boolean _Procesob3b11_Antes_de_OTM()
        {
            Bitacora("----------------------------------------------------------------------------------");
            Bitacora("inicia Procesob3b11");

            // The server and database come from this object's Servidor and BaseDatos. The
            // credentials come from the UsuarioBaseDatos and ContrasenaBaseDatos appSettings
            // entries.
            string cadena = "server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + BaseDatos + "'";
            IDbConnection iConn = new SqlConnection(cadena);

            iConn.Open();

            // Every database read and write in this method runs on this one transaction, including
            // the oPers calls and the helper objects that receive it. Nothing is kept unless a
            // Commit is reached.
            IDbTransaction idbtrans = iConn.BeginTransaction();
            DataSet dsArch = null;
            oPers.BaseDatos = BaseDatos;
            oPers.Servidor = Servidor;
            // Genero3b3 becomes the return value. It turns true as soon as any Genera3b3 call
            // succeeds and is reset to false in the catch block.
            bool Genero3b3 = false;
            bool bSinStock = false;
            // renglones counts header attempts. The header is built only while it is zero, so it
            // is attempted at most once per file.
            int renglones = 0;
            bool bGuardoCab = false;
            // bProceso holds the outcome of the last SOI line only, while bFalloDet stays true
            // once any detail insert has failed.
            bool bProceso = false;
            // BENERROR is set when the DGI check fails and is read only in the catch block.
            bool BENERROR = false;
            bool bFalloDet = false;
            //---------------------------------------------------
            string id_cab = "";
            //---------------------------------------------------
            //Variables del Cab
            string C3B11_DocRegId = "", C3B11_DocPipId = "", C3B11_DocFunCode = "", C3B11_DocDocId = "", C3B11_DocDateTime = "";
            string C3B11_F_RRegId = "", C3B11_F_RClasCode = "", C3B11_F_RPartnerId = "", C3B11_F_RChainCode = "", C3B11_F_RPartClassCode = "",
            C3B11_F_RContactName = "", C3B11_F_REmail = "", C3B11_F_RTelephone = "",
            C3B11_T_RRegId = "", C3B11_T_RClassCode = "",
            C3B11_T_RPartnerId = "", C3B11_T_RChainCode = "", C3B11_T_RPartClassCode = "", C3B11_T_RContactName = "",
            C3B11_T_REmail = "", C3B11_T_RTelephone = "",
            C3B11_SOHRegId = "", C3B11_SOHOrderNumber = "", C3B11_SOHOrderDate = "",
            C3B11_SOHOrderType = "", C3B11_SOHDeliveryId = "", C3B11_SOHRequest = "",
            C3B11_SOHDutyPaid = "", C3B11_SOHShipping = "", C3B11_SOHTransported = "",
            C3B11_SOHScac = "", C3B11_SOHShipFrom = "", C3B11_SOHTpAccount = "", C3B11_SOHTpLocation = "",
            C3B11_SOHShipTo = "", C3B11_SOHShipToAdd1 = "", C3B11_SOHShipToAdd2 = "", C3B11_SOHShipToAdd3 = "",
            C3B11_SOHShipToAdd4 = "", C3B11_SOHShipToCity = "", C3B11_SOHShipToState = "", C3B11_SOHShipToCountry = "",
            C3B11_SOHShipToPostal = "", C3B11_SOHShiptoContactName = "", C3B11_SOHShiptoTelephone = "", C3B11_SOHCodigoPostal = "",
            C3B11_SOHNoteRegId = "", C3B11_SOHNoteInsCode = "", C3B11_SOHTipoFecha = "",
            C3B11_SONRegId = "", C3B11_SONInsCode = "", C3B11_SONInsNote = "";
            //---------------------------------------------------
            //Variables del det
            string C3B11_SOIRegId = "", C3B11_SOIProduct = "", C3B11_SOIProductDesc = "", C3B11_SOIUom = "", C3B11_SOIHazardous = "";
            //---------------------------------------------------
            int C3B11_SOILineNumber;
            int C3B11_SOIQuantity;
            //---------------------------------------------------
            #region variables ID_DGI
            string parametro = "";
            #endregion
            
            // The try covers the whole run, including the translation failure thrown below. Every
            // exception therefore ends in the catch block's rollback, new transaction and error
            // report.
            try
            {
                #region Lee de la tabla de parametros

                //Seaga la Carpeta Origen
                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_in'";
                // CarpetaOrigen receives the translated text. If the ID_b2b_in row is missing it
                // keeps whatever value it already had, unlike CarpetaRcv below, which falls back
                // to an empty string.
                dsArch = oPers.Muestra(idbtrans, iConn);
                if (dsArch.Tables[0].Rows.Count > 0)
                {
                    CarpetaOrigen = dsArch.Tables[0].Rows[0][0].ToString();
                }
                linea_truncada = "Obtuvo la carpeta origen del archivo";


                //Sea la Carpeta Rcv
                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_rcv'";
                // CarpetaRcv is the folder the original XML is read from, both by the translator
                // and by Valida_Es_OTM.
                dsArch = oPers.Muestra(idbtrans, iConn);
                if (dsArch.Tables[0].Rows.Count > 0)
                {
                    CarpetaRcv = dsArch.Tables[0].Rows[0][0].ToString();
                }
                else
                    CarpetaRcv = "";
                linea_truncada = "Obtuvo la carpeta de recepcion de archivos";
                #endregion
                
                linea_truncada = "Obtendra el archivo: " + Archivo + " para procesar";
                // A failed copy sends its message inside the transaction, rolls back and returns
                // false directly, without going through the catch block.
                if (!ObtieneArchivoaProcesar(Archivo))
                {
                    linea_truncada = linea_truncada + "No copio el archivo: " + Archivo + " para procesar, por ";
                    mensajes = linea_truncada;
                    EnviaMensaje(Archivo, mensajes, iConn, idbtrans);
                    idbtrans.Rollback();
                    iConn.Close();
                    idbtrans = null;
                    iConn = null;
                    return false;          //Sale si no copio el archivo
                }
                linea_truncada = "Copio el archivo: " + Archivo + " para procesar";

                ATEB.Traductor.CallTraduction oTR = new ATEB.Traductor.CallTraduction();
                linea_truncada = "Entrara a Obtener los mapas de traduccion";
                oTR.MapsPath = @"C:\Proyectos\Calranex\Maps\CALRANEX";
                linea_truncada = "Obtuvo la carpeta de los mapas de traduccion";

                // The translator writes its output to CarpetaOrigen under the XML name with every
                // "xml" replaced by "txt". For example, xml_a.xml becomes txt_a.txt.
                oTR.FileNameResponse = CarpetaOrigen.Trim() + "\\" + Archivo.Replace("xml", "txt");
                if (!oTR.RunTraduction("CALRANEX", "MiviTec", "3B11", CarpetaRcv.Trim() + "\\" + Archivo))
                {
                    linea_truncada = "NO pudo traducir el archivo " + oTR.Error + "\n Orig " + CarpetaRcv.Trim() + "\\" + Archivo + " Dest " + oTR.FileNameResponse + "\n Maps " + oTR.MapsPath;
                    Bitacora(linea_truncada);
                    EnviaMensaje(Archivo, linea_truncada, iConn, idbtrans);
                    // Throwing here hands control to the catch block. There, linea_truncada, which
                    // now holds the translator's error text and paths, is appended to the
                    // exception message.
                    throw new System.ArgumentNullException();
                }

                linea_truncada = "Realizo traduccion de archivo";

                // fileName is the same path the translator was given as FileNameResponse, so the
                // loop below waits for that output file.
                fileName = CarpetaOrigen.Trim() + "\\" + Archivo.Replace("xml", "txt");
                Bitacora("Se tradujo el archivo " + fileName);
                bool Es_OTM = false;
                string CarrierServiceLevel = "";
                string TransportMode = "";
                string SCAC = "";
                string SCAC_CODE = "";
                // The OTM check reads the original XML rather than the translated text. It fills
                // the flag and the four carrier values that add extra header columns.
                Valida_Es_OTM(CarpetaRcv.Trim() + "\\" + Archivo.Trim(), ref Es_OTM, ref CarrierServiceLevel, ref TransportMode, ref SCAC, ref SCAC_CODE);
                #region Reemplazar enter
                string texto;

                // Entidad is a field. This value is passed later to sp_b2b3b11 and to
                // ValidaParametro.
                Entidad = "173";
                // These two values select the parameter read by ValidaParametro when the header is
                // written. Its result decides whether the DGI check runs for each detail line.
                string id_parametro1 = "1";
                string pag_parametro1 = "ID_DGI_estatus";
                #endregion Reemplazar enter

                #region  Generar archivo plano

                FileInfo Fi = new FileInfo(fileName);
                // Polls every 100 ms until the translated file exists. The loop has no upper limit
                // on how long it waits.
                while (Fi.Exists == false)
                {
                    System.Threading.Thread.Sleep(100);
                    Fi.Refresh();
                }
                Fi = null;
                //Abrir el archivo
                System.IO.StreamReader srHandle = new System.IO.StreamReader( fileName);
                //Leer el archivo
                string sLeidos = srHandle.ReadToEnd();
                //Cerrar el archivo
                srHandle.Close();
                srHandle.Dispose();
                srHandle = null;
                //Reemplazar los enter
                texto = sLeidos.Replace("\n", "");
                System.IO.StringReader strTrama = new System.IO.StringReader(texto);

                linea_truncada = "Abrio Archivo Plano";
                while (strTrama.Peek() != -1)
                {
                    string dat = strTrama.ReadLine();
                    dat = dat.Replace("\n", " ");
                    dat = dat.Replace( "\r"," ");
                    // Single and double quotes become spaces before the split. The quoted literals
                    // built into the INSERT text below therefore carry none of them.
                    dat = dat.Replace("'", " ");
                    dat = dat.Replace(Convert.ToChar(34).ToString(), " ");
                    dat = dat.Replace("á", "a");
                    dat = dat.Replace("é", "e");
                    dat = dat.Replace("í", "i");
                    dat = dat.Replace("ó", "o");
                    dat = dat.Replace("ú", "u");
                    string[] detalle = dat.Split('|');
                    // Field 0 is the record tag and the other fields are read by fixed position. A
                    // line shorter than its block expects throws IndexOutOfRangeException, and
                    // tags not listed here are ignored.
                    switch (detalle[0])
                    {
                        case "DOC":
                            #region Obtiene valores del DOC
                            C3B11_DocRegId = detalle[0];
                            C3B11_DocPipId = detalle[1];
                            C3B11_DocFunCode = detalle[2];
                            C3B11_DocDocId = detalle[3];
                            C3B11_DocDateTime = detalle[4];
                            linea_truncada = "Cargo datos del DOC";
                            #endregion
                            break;
                        case "F_R":
                            #region Obtiene valores del F_R
                            C3B11_F_RRegId = detalle[0];
                            C3B11_F_RClasCode = detalle[1];
                            C3B11_F_RPartnerId = detalle[2];
                            C3B11_F_RChainCode = detalle[3];
                            C3B11_F_RPartClassCode = detalle[4];
                            C3B11_F_RContactName = detalle[5];
                            C3B11_F_REmail = detalle[6];
                            C3B11_F_RTelephone = detalle[7];
                            linea_truncada = "Cargo datos del F_R";
                            #endregion
                            break;
                        case "T_R":
                            #region Obtiene valores del T_R
                            C3B11_T_RRegId = detalle[0];
                            C3B11_T_RClassCode = detalle[1];
                            C3B11_T_RPartnerId = detalle[2];
                            C3B11_T_RChainCode = detalle[3];
                            C3B11_T_RPartClassCode = detalle[4];
                            C3B11_T_RContactName = detalle[5];
                            C3B11_T_REmail = detalle[6];
                            C3B11_T_RTelephone = detalle[7];
                            linea_truncada = "Cargo datos del T_R";
                            #endregion
                            break;

                        // SOH reads fields 0 through 26, so this line needs at least 27 fields.
                        case "SOH":
                            #region Obtiene valores del SOH
                            C3B11_SOHRegId = detalle[0];
                            C3B11_SOHOrderNumber = detalle[1];
                            C3B11_SOHOrderDate = detalle[2];
                            C3B11_SOHOrderType = detalle[3];
                            C3B11_SOHDeliveryId = detalle[4];
                            C3B11_SOHRequest = detalle[5];
                            // A blank duty-paid or shipping value is stored as the text "null".
                            // The header builder turns that text into an unquoted SQL NULL instead
                            // of a quoted string.
                            if (detalle[6].Trim() == "")
                                C3B11_SOHDutyPaid = "null";
                            else
                                C3B11_SOHDutyPaid = detalle[6];
                            if (detalle[7].Trim() == "")
                                C3B11_SOHShipping = "null";
                            else
                                C3B11_SOHShipping = detalle[7];
                            // Transported uses field 8 with TipoFecha "R" when field 8 is not
                            // blank, otherwise field 7 with "S". For example, field 7 = X and
                            // field 8 blank give X and "S".
                            if (detalle[8].Trim() == "")
                            {
                                C3B11_SOHTransported = detalle[7];
                                C3B11_SOHTipoFecha = "S";
                            }
                            else
                            {
                                C3B11_SOHTransported = detalle[8];
                                C3B11_SOHTipoFecha = "R";
                            }
                            // When both fields are blank, the fixed literal below and TipoFecha
                            // "ERROR" are used. The header's date conversion then still has at
                            // least 15 characters to work on.
                            if (detalle[7].Trim() == "" && detalle[8].Trim() == "")
                            {
                                C3B11_SOHTransported = "19000101T173842.001Z";
                                C3B11_SOHTipoFecha = "ERROR";
                            }
                            C3B11_SOHScac = detalle[9];
                            C3B11_SOHShipFrom = detalle[10];
                            C3B11_SOHTpAccount = detalle[11];
                            C3B11_SOHTpLocation = detalle[12];
                            C3B11_SOHShipTo = detalle[13];
                            C3B11_SOHShipToAdd1 = detalle[14];
                            C3B11_SOHShipToAdd2 = detalle[15];
                            // psAlmacen is a field, so this ShipToAdd2 value stays available after
                            // the method ends. The first three characters of the same value decide
                            // whether the DGI check applies.
                            psAlmacen = detalle[15];
                            linea_truncada = "Paso el Bloque de ST_";
                            C3B11_SOHShipToAdd3 = detalle[16];
                            C3B11_SOHShipToAdd4 = detalle[17];
                            C3B11_SOHShipToCity = detalle[18];
                            C3B11_SOHShipToState = detalle[19];
                            C3B11_SOHShipToCountry = detalle[20];
                            C3B11_SOHShipToPostal = detalle[21];
                            C3B11_SOHShiptoContactName = detalle[22];
                            C3B11_SOHShiptoTelephone = detalle[23];
                            string aux = detalle[24];
                            string strSalida = "";
                            // When the whole postal value fails IsNumeric, only the single
                            // characters IsNumeric accepts are kept, in their original order. A
                            // value that passes is just trimmed.
                            if (!IsNumeric(detalle[24]))
                            {
                                for (int i3 = 0; i3 <= aux.Trim().Length - 1; i3++)
                                {
                                    if (IsNumeric(aux.Trim().Substring(i3, 1)))
                                        strSalida = strSalida + aux.Trim().Substring(i3, 1);
                                }
                                aux = strSalida.Trim();
                            }
                            else
                                aux = detalle[24].Trim();

                            C3B11_SOHCodigoPostal = aux;
                            C3B11_SOHNoteRegId = detalle[25];
                            C3B11_SOHNoteInsCode = detalle[26];
                            linea_truncada = "Cargo datos del SOH";
                            Bitacora("NUMERO DE ORDEN: " + C3B11_SOHOrderNumber + "                    LOCATION: " + C3B11_SOHShipToAdd2);
                            #endregion
                            break;
                        case "SON":
                            #region Obtiene valores del SON
                            C3B11_SONRegId = detalle[0];
                            C3B11_SONInsCode = detalle[1];
                            C3B11_SONInsNote = detalle[2];
                            linea_truncada = "Cargo datos del SON";
                            #endregion
                            break;
                        // Each SOI line yields one detail row, and the first one also writes the
                        // header. Every header tag must therefore come before the first SOI line,
                        // or its values are still empty.
                        case "SOI":

                            #region Obtiene valores del SOI
                            C3B11_SOIRegId = detalle[0];
                            // Line number and quantity go through int.Parse. A non-integer value
                            // throws, and the whole file is rolled back through the catch block.
                            C3B11_SOILineNumber = int.Parse(detalle[1]);
                            C3B11_SOIProduct = detalle[2];
                            C3B11_SOIProductDesc = detalle[3];
                            C3B11_SOIQuantity = int.Parse(detalle[4]);
                            C3B11_SOIUom = detalle[5];
                            C3B11_SOIHazardous = detalle[6];
                            linea_truncada = "Cargo datos del SOI";

                            oPers.BaseDatos = BaseDatos;
                            oPers.Servidor = Servidor;
                            //--------------------------------------------------------------------------------------------------
                            //Query del insert del CAB
                            //--------------------------------------------------------------------------------------------------
                            if (renglones == 0)
                            {
                                // The header id is MAX+1, read inside the transaction, and an
                                // empty table gives 1. It is kept in id_cab, so every detail row
                                // of this file points to the same header.
                                oPers.Sentencia = "select isnull(MAX(Id_B2B_3B11_Cab),0)+1 from B2B_3B11CAB";
                                DataSet dsMaximo = oPers.Muestra(idbtrans, iConn);
                                if (dsMaximo.Tables[0].Rows.Count > 0)
                                {
                                    id_cab = dsMaximo.Tables[0].Rows[0][0].ToString();
                                    linea_truncada = "Obtuvo el valor maximo del 3b11cab";
                                }
                                // Only these four address values are cut to 150 characters, and
                                // only when the trimmed value is longer. Shorter values are left
                                // as they are, surrounding spaces included.
                                if (C3B11_SOHShipToAdd4.Trim().Length > 150)
                                    C3B11_SOHShipToAdd4 = C3B11_SOHShipToAdd4.Trim().Substring(0, 150);

                                if (C3B11_SOHShipToCity.Trim().Length > 150)
                                    C3B11_SOHShipToCity = C3B11_SOHShipToCity.Trim().Substring(0, 150);

                                if (C3B11_SOHShipToState.Trim().Length > 150)
                                    C3B11_SOHShipToState = C3B11_SOHShipToState.Trim().Substring(0, 150);

                                if (C3B11_SOHShipToCountry.Trim().Length > 150)
                                    C3B11_SOHShipToCountry = C3B11_SOHShipToCountry.Trim().Substring(0, 150);

                                linea_truncada = "Armara el query del insert al 3b11cab";
                                // Values are concatenated as quoted literals, so the column list
                                // and the value list must stay in the same order. The numbered
                                // trailing comments pair each column with its value.
                                Sinserta = "declare @max numeric ;set @max=" + id_cab + ";";
                                Sinserta = Sinserta + "insert into B2B_3B11CAB (";
                                Sinserta = Sinserta + "id_B2B_3B11_CAB,";		//1
                                Sinserta = Sinserta + "C3B11_DocRegId,";		//3
                                Sinserta = Sinserta + "C3B11_DocPipId,";		//4
                                Sinserta = Sinserta + "C3B11_DocFunCode,";		//5
                                Sinserta = Sinserta + "C3B11_DocDocId,";		//6
                                Sinserta = Sinserta + "C3B11_DocDateTime,";		//7
                                Sinserta = Sinserta + "C3B11_F_RRegId,";		//8
                                Sinserta = Sinserta + "C3B11_F_RClasCode,";	//9
                                Sinserta = Sinserta + "C3B11_F_RPartnerId,";	//10
                                Sinserta = Sinserta + "C3B11_F_RChainCode,";	//11
                                Sinserta = Sinserta + "C3B11_F_RPartClassCode,";	//12
                                Sinserta = Sinserta + "C3B11_F_RContactName,";	//13
                                Sinserta = Sinserta + "C3B11_F_REmail,";		//14
                                Sinserta = Sinserta + "C3B11_F_RTelephone,";	//15
                                Sinserta = Sinserta + "C3B11_T_RRegId,";		//16
                                Sinserta = Sinserta + "C3B11_T_RClassCode,";	//17
                                Sinserta = Sinserta + "C3B11_T_RPartnerId,";	//18
                                Sinserta = Sinserta + "C3B11_T_RChainCode,";	//19
                                Sinserta = Sinserta + "C3B11_T_RPartClassCode,";	//20
                                Sinserta = Sinserta + "C3B11_T_RContactName,";	//21
                                Sinserta = Sinserta + "C3B11_T_REmail,";		//22
                                Sinserta = Sinserta + "C3B11_T_RTelephone,";	//23
                                Sinserta = Sinserta + "C3B11_SOHRegId,";		//24
                                Sinserta = Sinserta + "C3B11_SOHOrderNumber,";	//25
                                Sinserta = Sinserta + "C3B11_SOHOrderDate,";		//26
                                Sinserta = Sinserta + "C3B11_SOHOrderType,";		//27
                                Sinserta = Sinserta + "C3B11_SOHDeliveryId,";	//28
                                Sinserta = Sinserta + "C3B11_SOHMerged,";		//29
                                Sinserta = Sinserta + "C3B11_SOHRequest,";		//30
                                Sinserta = Sinserta + "C3B11_SOHDutyPaid,";		//31
                                Sinserta = Sinserta + "C3B11_SOHShipping,";		//32
                                Sinserta = Sinserta + "C3B11_SOHTransported,";	//33
                                Sinserta = Sinserta + "C3B11_SOHScac,";		//34
                                Sinserta = Sinserta + "C3B11_SOHShipFrom,";		//35
                                Sinserta = Sinserta + "C3B11_SOHTpAccount,";		//36
                                Sinserta = Sinserta + "C3B11_SOHTpLocation,";	//37
                                Sinserta = Sinserta + "C3B11_SOHShipTo,";		//38
                                Sinserta = Sinserta + "C3B11_SOHShipToAdd1,";	//39
                                Sinserta = Sinserta + "C3B11_SOHShipToAdd2,";	//40
                                Sinserta = Sinserta + "C3B11_SOHShipToAdd3,";	//41
                                Sinserta = Sinserta + "C3B11_SOHShipToAdd4,";	//42
                                Sinserta = Sinserta + "C3B11_SOHShipToCity,";	//43
                                Sinserta = Sinserta + "C3B11_SOHShipToState,";	//44
                                Sinserta = Sinserta + "C3B11_SOHShipToCountry,";	//45
                                Sinserta = Sinserta + "C3B11_SOHShipToPostal,";	//46
                                Sinserta = Sinserta + "C3B11_SOHShiptoContactName,";//47
                                Sinserta = Sinserta + "C3B11_SOHShiptoTelephone,";	//48
                                Sinserta = Sinserta + "C3B11_SONRegId,";			//49
                                Sinserta = Sinserta + "C3B11_SONInsCode,";			//50
                                Sinserta = Sinserta + "C3B11_SONInsNote,";			//51
                                Sinserta = Sinserta + "C3B11_SOHTipoFecha,";			//52
                                Sinserta = Sinserta + "C3B11_Archivo";			//53
                                // When Es_OTM is true the column list ends with five extra
                                // columns. The value list further down tests the same flag and
                                // adds the five matching values.
                                if (Es_OTM == false)
                                    Sinserta = Sinserta + ") ";
                                else
                                    Sinserta = Sinserta + ",C3B11_Es_OTM,C3B11_CarrierServiceLevel,C3B11_SCAC_CODE,C3B11_SCAC,C3B11_TransportMode) ";

                                Sinserta = Sinserta + "values(";
                                Sinserta = Sinserta + "@max,";//1
                                Sinserta = Sinserta + "'" + C3B11_DocRegId + "',";//3
                                Sinserta = Sinserta + "'" + C3B11_DocPipId + "',";//4
                                Sinserta = Sinserta + "'" + C3B11_DocFunCode + "',";//5
                                Sinserta = Sinserta + "'" + C3B11_DocDocId + "',";//6
                                // A value shaped like YYYYMMDDThhmmss becomes "YYYYMMDD hh:mm:ss".
                                // T becomes a space, the first 15 characters are kept, then ':' is
                                // inserted at 11 and at 14. A shorter value throws
                                // ArgumentOutOfRangeException.
                                Sinserta = Sinserta + "'" + C3B11_DocDateTime.Replace("T", " ").Substring(0, 15).Insert(11, ":").Insert(14, ":") + "',";//7
                                Sinserta = Sinserta + "'" + C3B11_F_RRegId + "',";//8
                                Sinserta = Sinserta + "'" + C3B11_F_RClasCode + "',";//9
                                Sinserta = Sinserta + "'" + C3B11_F_RPartnerId + "',";//10
                                Sinserta = Sinserta + "'" + C3B11_F_RChainCode + "',";//11
                                Sinserta = Sinserta + "'" + C3B11_F_RPartClassCode + "',";//12
                                Sinserta = Sinserta + "'" + C3B11_F_RContactName + "',";//13
                                Sinserta = Sinserta + "'" + C3B11_F_REmail + "',";//14
                                Sinserta = Sinserta + "'" + C3B11_F_RTelephone + "',";//15
                                Sinserta = Sinserta + "'" + C3B11_T_RRegId + "',";//16
                                Sinserta = Sinserta + "'" + C3B11_T_RClassCode + "',";//17
                                Sinserta = Sinserta + "'" + C3B11_T_RPartnerId + "',";//18
                                Sinserta = Sinserta + "'" + C3B11_T_RChainCode + "',";//19
                                Sinserta = Sinserta + "'" + C3B11_T_RPartClassCode + "',";//20
                                Sinserta = Sinserta + "'" + C3B11_T_RContactName + "',";//21
                                Sinserta = Sinserta + "'" + C3B11_T_REmail + "',";//22
                                Sinserta = Sinserta + "'" + C3B11_T_RTelephone + "',";//23
                                Sinserta = Sinserta + "'" + C3B11_SOHRegId + "',";//24
                                Sinserta = Sinserta + "'" + C3B11_SOHOrderNumber + "',";//25
                                // The order date goes through the same conversion and also needs
                                // at least 15 characters.
                                Sinserta = Sinserta + "'" + C3B11_SOHOrderDate.Replace("T", " ").Substring(0, 15).Insert(11, ":").Insert(14, ":") + "',";//26
                                Sinserta = Sinserta + "'" + C3B11_SOHOrderType + "',";//27
                                Sinserta = Sinserta + "'" + C3B11_SOHDeliveryId + "',";//28
                                // C3B11_SOHMerged is always inserted as NULL.
                                Sinserta = Sinserta + "null,";//29
                                Sinserta = Sinserta + "'" + C3B11_SOHRequest + "',";//30
                                // The "null" marker set while parsing SOH produces an unquoted
                                // NULL. Any other value is quoted.
                                Sinserta = Sinserta + (C3B11_SOHDutyPaid == "null" ? "null," : "'" + C3B11_SOHDutyPaid + "',");//31
                                Sinserta = Sinserta + (C3B11_SOHShipping == "null" ? "null," : "'" + C3B11_SOHShipping + "',");//32
                                // The SOH parsing supplies the fixed literal when fields 7 and 8
                                // are both blank. If no SOH line was read at all, this value is
                                // empty and Substring throws.
                                Sinserta = Sinserta + "'" + C3B11_SOHTransported.Replace("T", " ").Substring(0, 15).Insert(11, ":").Insert(14, ":") + "',";//33
                                Sinserta = Sinserta + "'" + C3B11_SOHScac + "',";//34
                                Sinserta = Sinserta + "'" + C3B11_SOHShipFrom + "',";//35
                                Sinserta = Sinserta + "'" + C3B11_SOHTpAccount + "',";//36
                                Sinserta = Sinserta + "'" + C3B11_SOHTpLocation + "',";//37
                                Sinserta = Sinserta + "'" + C3B11_SOHShipTo + "',";//38
                                Sinserta = Sinserta + "'" + C3B11_SOHShipToAdd1 + "',";//39
                                Sinserta = Sinserta + "'" + C3B11_SOHShipToAdd2 + "',";//40
                                Sinserta = Sinserta + "'" + C3B11_SOHShipToAdd3 + "',";//41
                                Sinserta = Sinserta + "'" + C3B11_SOHShipToAdd4 + "',";//42
                                Sinserta = Sinserta + "'" + C3B11_SOHShipToCity + "',";//43
                                Sinserta = Sinserta + "'" + C3B11_SOHShipToState + "',";//44
                                Sinserta = Sinserta + "'" + C3B11_SOHShipToCountry + "',";//45
                                Sinserta = Sinserta + "'" + C3B11_SOHShipToPostal + "',";//46
                                Sinserta = Sinserta + "'" + C3B11_SOHShiptoContactName + "',";//47
                                Sinserta = Sinserta + "'" + C3B11_SOHShiptoTelephone + "',";//48
                                Sinserta = Sinserta + "'" + C3B11_SONRegId + "',";//49
                                Sinserta = Sinserta + "'" + C3B11_SONInsCode + "',";//50
                                Sinserta = Sinserta + "'" + C3B11_SONInsNote + "',";//51
                                Sinserta = Sinserta + "'" + C3B11_SOHTipoFecha + "',";//52
                                // Only the file name gets its single quotes doubled here. The
                                // parsed fields already had their quotes turned into spaces.
                                Sinserta = Sinserta + "'" + Archivo.Replace("'", "''") + "'";//53
                                Sinserta = Sinserta + "   ";
                                if (Es_OTM == true)
                                {
                                    // The 1 fills C3B11_Es_OTM, followed by the four carrier
                                    // values in the order of the extra columns.
                                    Sinserta = Sinserta + ",1,'";
                                    Sinserta = Sinserta + CarrierServiceLevel.Replace("'", "''") + "','";
                                    Sinserta = Sinserta + SCAC_CODE.Replace("'", "''") + "','";
                                    Sinserta = Sinserta + SCAC.Replace("'", "''") + "','";
                                    Sinserta = Sinserta + TransportMode.Replace("'", "''") + "')";
                                }
                                else
                                {
                                    Sinserta = Sinserta + ")";
                                }
                                // The statement is logged before the accent replacement below, so
                                // the logged text can differ from what is executed.
                                Bitacora(Sinserta);

                                // Accented letters and ñ are replaced across the whole statement,
                                // file name included. Two multi-character sequences at the end are
                                // also mapped to e and o.
                                Sinserta = Sinserta.Replace("ü", "u");
                                Sinserta = Sinserta.Replace("é", "e"); //falta acento há á
                                Sinserta = Sinserta.Replace("à", "a");
                                Sinserta = Sinserta.Replace("è", "e");
                                Sinserta = Sinserta.Replace("É", "E"); //falta acento à è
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

                                Sinserta = Sinserta.Replace("Ã©", "e");
                                Sinserta = Sinserta.Replace("Ã³", "o");

                                oPers.Sentencia = Sinserta;
                                linea_truncada = "Cargo variables para insert al 3b11cab";
                                // A false result from GuardaCab only leaves bGuardoCab false and
                                // does not stop parsing. Every SOI line then sets bProceso false,
                                // and the file is rolled back after the loop.
                                if (oPers.GuardaCab(iConn, idbtrans) == true)
                                {
                                    bGuardoCab = true;
                                    linea_truncada = "Logro hacer el insert a la tabla 3b11cab";
                                }
                                // renglones rises even when the insert failed, so a failed header
                                // is never retried for later SOI lines.
                                renglones = renglones + 1;

                                // The DGI parameter is read once, together with the header, and
                                // reused for every detail line.
                                parametro = ValidaParametro(Entidad, id_parametro1, pag_parametro1);
                            }
                            #endregion
                            #region Query del insert del DET
                            //--------------------------
                            if (bGuardoCab == true)
                            {
                                linea_truncada = "Preparara el query para insertar el detalle del 3b11cab";

                                // @maxcab reuses id_cab instead of reading MAX again. Each detail
                                // insert takes one more than the highest detail id already in the
                                // table.
                                Sinserta = "declare @maxcab numeric;set @maxcab= " + id_cab;
                                Sinserta = Sinserta + "declare @maxdet numeric;";
                                Sinserta = Sinserta + "select @maxdet=isnull(MAX(Id_B2B_3B11_det),0)+1 from B2B_3B11det;";
                                Sinserta = Sinserta + "insert into B2B_3B11DET (";
                                Sinserta = Sinserta + "id_B2B_3B11_DET,";
                                Sinserta = Sinserta + "Id_B2B_3B11_Cab,";
                                Sinserta = Sinserta + "D3B11_SOIRegId,";
                                Sinserta = Sinserta + "D3B11_SOILineNumber,";
                                Sinserta = Sinserta + "D3B11_SOIProduct,";
                                Sinserta = Sinserta + "D3B11_SOIProductDesc, ";
                                Sinserta = Sinserta + "D3B11_SOIQuantity,";
                                Sinserta = Sinserta + "D3B11_SOIUom,";
                                Sinserta = Sinserta + "D3B11_SOIHazardous ";
                                Sinserta = Sinserta + ") ";
                                Sinserta = Sinserta + "values(";
                                Sinserta = Sinserta + "@maxdet,";
                                Sinserta = Sinserta + "@maxcab,'";
                                Sinserta = Sinserta + C3B11_SOIRegId + "',";
                                // Line number and quantity are written without quotes, which works
                                // because both were parsed as integers.
                                Sinserta = Sinserta + C3B11_SOILineNumber + ",'";
                                Sinserta = Sinserta + C3B11_SOIProduct + "','";
                                Sinserta = Sinserta + C3B11_SOIProductDesc + "',";
                                Sinserta = Sinserta + C3B11_SOIQuantity + ",'";
                                Sinserta = Sinserta + C3B11_SOIUom + "','";
                                Sinserta = Sinserta + C3B11_SOIHazardous + "'";
                                Sinserta = Sinserta + ")";

                                Sinserta = Sinserta.Replace("ü", "u");
                                Sinserta = Sinserta.Replace("é", "e"); //falta acento há á
                                Sinserta = Sinserta.Replace("à", "a");
                                Sinserta = Sinserta.Replace("è", "e");
                                Sinserta = Sinserta.Replace("É", "E"); //falta acento à è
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
                                // The check runs only when the parameter is "1" and the first
                                // three characters of ShipToAdd2 occur in this text. IndexOf
                                // searches the joined string, so a run such as "1,R" also matches.
                                // A ShipToAdd2 shorter than three characters throws once the
                                // parameter is "1".
                                string bocaDGI = "MX1,RMX,DMX,BMX,HMX";
                                if (parametro.Trim() == "1" && bocaDGI.IndexOf(C3B11_SOHShipToAdd2.Trim().Substring(0, 3)) >= 0)
                                {
                                    // When ValidaDGI fails, the detail statement is cleared and
                                    // BENERROR is set. The catch block later uses BENERROR to mark
                                    // the file with status D.
                                    if (ValidaDGI(C3B11_SOHOrderNumber, C3B11_SOIProduct, Archivo) == false)
                                    {
                                        Sinserta = "";
                                        BENERROR = true;
                                    }
                                }
                            Bitacora (Sinserta);
                                oPers.Sentencia = Sinserta;
                                linea_truncada = "Cargo variables para insert al detalle del 3b11cab";
                                // A failed detail insert does not stop the loop. It sets
                                // bFalloDet, which the check after the loop uses to roll back the
                                // whole file.
                                if (oPers.GuardaDet(iConn, idbtrans) == false)
                                {
                                    bProceso = false;
                                    bFalloDet = true;
                                    linea_truncada = "NO se logro el insert del detalle de la 3b11cab";
                                }
                                else
                                    bProceso = true;
                            }
                            else
                            {
                                bProceso = false;
                            }
                            #endregion
                            break;
                    }
                }
                strTrama.Close();
                strTrama = null;
                // A file with no SOI line also leaves bProceso false and is rolled back here. This
                // return bypasses the catch block, so no error message is sent.
                if (bProceso == false || bFalloDet)
                {
                    idbtrans.Rollback();
                    iConn.Close();
                    return false;
                }
                #endregion
                #region Ejecuta sp_b2b3b11 después de las inserciones de cabecera y detalle
                //Linea truncar
                linea_truncada = "Entrara a ejecutar el sp_b2b3b11";
                Bitacora(linea_truncada);

                // The order number comes from the last SOH line read. The first column of the
                // first returned row selects one of the branches below.
                oPers.Sentencia = "sp_b2b3b11 '" + C3B11_SOHOrderNumber.Trim() + "'," + Entidad;
                DataSet dsProducto = oPers.Muestra(idbtrans, iConn);
                //Linea truncar
                linea_truncada = "NO pudo ejecutar el sp_b2b3b11 correctamente";
                
                //-------------------------------------------------------------------------
                // Nueva Solicitud de Manuales 
                //-------------------------------------------------------------------------
                cls_SolictudesManuales_3B11.Coneccion = iConn;
                // The helper gets the same connection and transaction that hold the header and
                // detail inserts.
                cls_SolictudesManuales_3B11.Transaccion = idbtrans;
                cls_SolictudesManuales_3B11.RMA=C3B11_SOHOrderNumber.Trim();
                cls_SolictudesManuales_3B11.id_PersonaUsuario = "27";
                cls_SolictudesManuales_3B11.Validar = "1";
                if (dsProducto.Tables[0].Rows.Count > 0)
                {
                    // A result of 17 writes 'Depot Invalido' to every header with this order
                    // number and commits. The inserted rows are kept even though the method
                    // returns false.
                    if (dsProducto.Tables[0].Rows[0][0].ToString().Trim()=="17")
                    {
                        oPers.Sentencia = "update b2b_3b11cab set C3B11_RazonNoProcesado='Depot Invalido' where C3B11_SOHOrderNumber='" + C3B11_SOHOrderNumber.Trim() + "'";
                        oPers.Muestra(idbtrans, iConn);
                        idbtrans.Commit();
                        iConn.Close();
                        idbtrans = null;
                        iConn = null;
                        return false;
                    }
                    else if (dsProducto.Tables[0].Rows[0][0].ToString().Trim() == "3")
                    {
                        // For a result of 3, a false return from EnalazaTicket23b11 sends the
                        // no-stock message and sets bSinStock. That skips all 3b3 generation
                        // below, but the inserts are still committed.
                        if (cls_SolictudesManuales_3B11.EnalazaTicket23b11() == false)
                        {
                            mensajes = "usrDesarrollo de Servicios MELVIFEN.FH_CALRANEX RMA " + C3B11_SOHOrderNumber + " Rechazado por el motivo: No Stock|";
                            mensajes = mensajes + "Entidad\t\t\tFH_CALRANEX\r";
                            mensajes = mensajes + "Almacen\t\t\t" + C3B11_SOHShipToAdd2 + "\r";
                            mensajes = mensajes + "Referencia del cliente\t" + C3B11_SOHOrderNumber + "\r";
                            mensajes = mensajes + "Dirigido a\t\t\t" + C3B11_SOHShipToAdd3 + "\r";
                            mensajes = mensajes + "Servicio\t\t\t" + C3B11_SOHShipFrom + "\r";
                            mensajes = mensajes + "Archivo\t\t\t" + Archivo + "\n\r";
                            mensajes = mensajes + "Codigo de alerta\t\t3b11:No Stock\r";
                            EnviaMensaje(Archivo, mensajes, iConn, idbtrans);
                            // mensajes is then overwritten with text built from the numero_orden
                            // field, not from the order number parsed here.
                            mensajes = "No hay suficiente stock para surtir este RMA: " + numero_orden;
                            bSinStock = true;
                        }
                        else
                        {
                            bSinStock = false;
                        }
                    }

                }

                bool portando = false;

                linea_truncada = "Ejecuto sp_b2b3b11 correctamente";

                linea_truncada = "Se recibio";
                // This message is sent for every file that gets this far, no-stock files included.
                EnviaMensaje(Archivo, linea_truncada, iConn, idbtrans);
                #region Generar confirmaciones.
                linea_truncada = "Entrara a generar el 3b3";

                Bitacora(linea_truncada);

                if (bSinStock == false)
                {
                    Bitacora("Generara 3b3 (CONFIRM) SIR");
                    // Genera3b3 can set portando through its ref argument. SSG runs only if
                    // portando is still false after SIR, while ITF runs either way, and any
                    // success sets Genero3b3.
                    if (Genera3b3(C3B11_SOHOrderNumber, "SIR", ref portando, iConn, idbtrans) == true)
                    {
                        Bitacora("Genero 3b3 (CONFIRM)  SIR");
                        linea_truncada = "Genero archivo del 3b3 CONFIRM correctamente ";
                        Bitacora(linea_truncada);
                        Genero3b3 = true;
                    }
                    //Solo cuando no abrio el incidente de lote
                    if (portando == false)
                    {
                        Bitacora("Generara 3b3 SSG");
                     Bitacora("Conexion: "+iConn.ConnectionString);
                     if (Genera3b3(C3B11_SOHOrderNumber, "SSG", ref portando, iConn, idbtrans) == true)
                     {
                         Bitacora("Genero 3b3 SSG");
                         linea_truncada = "Genero archivo del 3b3 CANCEL correctamente ";
                         Bitacora(linea_truncada);
            
                         Genero3b3 = true;
                     }

                    }

                    Bitacora("Generara 3b3 (ETA) ITF");
                    if (Genera3b3(C3B11_SOHOrderNumber, "ITF", ref portando, iConn, idbtrans) == true)
                    {
                        Bitacora("Genero 3b3 ITF");
                        linea_truncada = "Genero archivo del 3b3 ETA correctamente ";
                        Bitacora(linea_truncada);

                        Genero3b3 = true;
                    }

                    // These follow-up files depend on flags held by cls_SolictudesManuales_3B11.
                    // Their results do not change Genero3b3.
                    if (cls_SolictudesManuales_3B11.Genera3b13)
                        Genera3b13(cls_SolictudesManuales_3B11.id_Incidencia,iConn, idbtrans);

                    if (cls_SolictudesManuales_3B11.GeneraPOD)
                        Genera3b3POD(C3B11_SOHOrderNumber, "DPD", iConn, idbtrans);
                }

                #endregion
                #endregion

                // The commit keeps the inserts even when no 3b3 file was generated. In that case
                // the method returns false.
                idbtrans.Commit();
                iConn.Close();
                return Genero3b3;

            }
            catch (Exception Err)
            {
                // The rolled-back transaction is replaced by a new one on the same connection.
                // This lets the DGI status write and the error message below still be committed.
                idbtrans.Rollback();
                idbtrans = iConn.BeginTransaction();
                mensajes = Err.Message + "\n" + linea_truncada;
                Genero3b3 = false;
                MensajeError = mensajes;
                Bitacora(mensajes);
            #region si es validacion DGI
            if (BENERROR == true)
               {
                   // After a failed DGI check, the latest b2b_archivo row with this file name and
                   // order number gets status D and the current time. Without such a row, a new
                   // row with id MAX+1 is inserted.
                   oPers.Sentencia = "select arc_nombre from b2b_archivo where arc_nombre = '" + Archivo.Trim().Replace("'", "''") + "' and Arc_num_orden= '" + C3B11_SOHOrderNumber + "'";
                   DataSet dsConfArch = oPers.Muestra(idbtrans, iConn);
                   if (dsConfArch.Tables[0].Rows.Count > 0)
                   {
                   Sinserta = "declare @maxId numeric;select @maxId=isnull(MAX(Id_b2b_archivo),0) from b2b_archivo where Arc_nombre = '" + Archivo.Trim().Replace("'", "''") + "' and Arc_num_orden= '" + C3B11_SOHOrderNumber + "' ";
                   Sinserta = Sinserta + "update b2b_archivo set id_estatus='D' , Arc_fecha = getdate(), arc_num_orden = '" + C3B11_SOHOrderNumber + "' ";
                       Sinserta = Sinserta + " where Id_b2b_archivo = @maxId ";
                   Bitacora(Sinserta);
                   oPers.Sentencia = Sinserta;
                        oPers.Muestra(idbtrans, iConn);
                    }
                   else
                   {
                        Sinserta = "declare @maxId numeric;select @maxId=isnull(MAX(Id_b2b_archivo),0)+1 from b2b_archivo;";
                   Sinserta = Sinserta + "insert into b2b_archivo (";
                   Sinserta = Sinserta + "Id_b2b_archivo,";
                   Sinserta = Sinserta + "Arc_nombre,";
                   Sinserta = Sinserta + "Id_estatus,";
                   Sinserta = Sinserta + "Arc_fecha,";
                   Sinserta = Sinserta + "Arc_movimiento,";
                   Sinserta = Sinserta + "Arc_monitor_web,";
                   Sinserta = Sinserta + "Arc_num_orden";
                   Sinserta = Sinserta + ") ";
                   Sinserta = Sinserta + "values(";
                   Sinserta = Sinserta + "@maxId,'";
                   Sinserta = Sinserta + Archivo.Trim().Replace("'", "''") + "',";
                   Sinserta = Sinserta + "'D',";
                   Sinserta = Sinserta + "getdate(),";
                   Sinserta = Sinserta + "'E',";
                   Sinserta = Sinserta + "'',";
                   Sinserta = Sinserta + "'" + C3B11_SOHOrderNumber + "' ";
                   Sinserta = Sinserta + ")";
                   Bitacora(Sinserta);
                   oPers.Sentencia = Sinserta;
                        oPers.Muestra(idbtrans, iConn);

                    }
                }
            #endregion
                // The error text is the exception message followed by linea_truncada, the last
                // progress step recorded before the failure.
                EnviaMensaje(Archivo, mensajes, iConn, idbtrans);
                idbtrans.Commit();
                iConn.Close();
            }

            // Every path inside the try returns, so these lines run only after the catch block.
            Bitacora("Termina Procesob3b11");
            Bitacora("=============================================================================================");
            return Genero3b3;
        }
        

        #endregion
        #endregion
        #endregion
    }
}
