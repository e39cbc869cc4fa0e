/*
 * Loads one incoming 3B11 order document into B2B_3B11CAB and B2B_3B11DET within a single SQL
 * transaction. Procesob3b11 reads folder parameters, copies and translates the received file into
 * a pipe-delimited flat file, waits for that file, and parses it line by line. It inserts the
 * header once, on the first SOI line, and one detail row for each SOI line. It then runs
 * sp_b2b3b11 on the order number and acts on the result code, sends a receipt message and, unless
 * stock is short, generates 3b3 responses before committing. An exception rolls back, logs the
 * last step reached and may record the file in b2b_archivo.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Threading;
using ATEB.Traductor;

namespace PelvaVia
{
    /// <summary>
    /// Summary description for Persistencia
    /// </summary>

    public partial class Persistencia : clsFHL_LecturaXML
    {
        /// <summary>
        /// Returns true only when the transaction is committed and at least one of the SIR, SSG or
        /// ITF 3b3 generations succeeds. It returns false when the file copy fails, when a detail
        /// insert fails or no detail row is inserted, when sp_b2b3b11 answers 17, and after any
        /// exception. It also returns false, after committing, when the no-stock path skips the 3b3
        /// step.
        /// </summary>
        public bool Procesob3b11()
        {
            Bitacora("----------------------------------------------------------------------------------");
            Bitacora("inicia Procesob3b11");
            IDbTransaction ltTrans;
            string ls_cadena = "";
            bool Es_OTM = false;
            string Nivel_Servicio = "", Modo_Transporte = "", Carrier = "", SCAC = "";
            // The connection string joins Servidor and BaseDatos with the UsuarioBaseDatos and
            // ContrasenaBaseDatos appSettings values, each placed between single quotes.
            string strConnect = "server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + BaseDatos + "'";
            IDbConnection loCnn = new SqlConnection(strConnect);
            // Opening the connection and starting the transaction happen before the try block, so
            // a failure here goes to the caller with no rollback, message or log.
            loCnn.Open();
            ltTrans = loCnn.BeginTransaction();
            // One DataSet variable is reused for every query result below, so each query
            // overwrites the previous result.
            DataSet ds = null;
   


            // Every query below runs through oPers with this open connection and transaction, so
            // all inserts and updates commit or roll back together.
            oPers.BaseDatos = BaseDatos;
            oPers.Servidor = Servidor;

            // ban becomes the return value and is set to true only by a successful 3b3 generation.
            // seleccionado is set only when ticket linking succeeds after result code 3.
            bool ban=false,seleccionado=false;
            // x counts header insert attempts. It stays 0 until the first SOI line, so the header
            // insert runs once per file.
            int x = 0;
            bool banCab = false;
            // Isb3b11_finalizado reflects only the most recent SOI line. bFalloDet stays true once
            // any detail insert fails, so together they catch a failure on any line.
            bool Isb3b11_finalizado = false;
            bool bFalloDet = false;
            // Set when ticket linking fails after sp_b2b3b11 returns 3. It suppresses every 3b3,
            // 3b13 and POD generation below.
            bool ban3b13 = false;

            // The header id is computed once as text and is spliced into the header insert and
            // into every detail insert, which links the detail rows to their header.
            string id_Arc_Origen_3b11Cab = "";

           #region variables
            string psEDOC_DOC = "", psEDOC_FUNCTIONCODEQUALIFIER = "", psEDOC_DOCHDRUNIQUEDOCID = "", psEDOC_DOCHDRDATETIME = "", psEDOC_DOCHDRTRANSACTIONTYPE = "";
            string psEDOC_FROMROLE = "", psEDOC_FROMPARTTUFROMCLASSCODE = "", psEDOC_FROMPARTYTUID1 = "", psEDOC_FROMPARTNERCHAINCODE = "", psEDOC_FROMPARTYTUPARTYCLASSIFICATIONCODE = "", psEDOC_FROMPARTYGLOBALLOCATIONCODE = "", psEDOC_FROMPARTYLOCATIONCODE = "", psEDOC_FROMPARTNERPARTYNAME = "";
            string psEDOC_TOROLE = "", psEDOC_TOPARTTUTOCLASSCODE = "", psEDOC_TOPARTYTUID1 = "", psEDOC_TOPARTNERCHAINCODE = "", psEDOC_TOPARTYTUPARTYCLASSIFICATIONCODE = "", psEDOC_TOPARTYGLOBALLOCATIONCODE = "", psEDOC_TOPARTYLOCATIONCODE = "", psEDOC_TOPARTNERPARTYNAME = "";

            string psESOH_REGID = "", psESOH_ORDERNUMBER = "", psESOH_ORDERDATE = "", psESOH_ORDERTYPE = "", psESOH_DELIVERYID = "", psESOH_MERGED = "";
            string psEDOT_UCIINFOUCICODE = "", psEDOT_UCIINFOUCIAGENCYCODE = "", psEDOC_ORDER_DATE = "", psECML_ROUTEINSTRUCTIONSTD = "";
            string psESOH_DUTYPAID = "", psESOH_SHIPPING = "", psESOH_TRANSPORTED = "", psESOH_SCAC = "", psESOH_SHIPFROM = "", psESOH_TPACCOUNT = "", psESOH_TPLOCATION = "";
            string psESOH_SHIPTO = "", psESOH_SHIPTOADD1 = "", psESOH_SHIPTOADD2 = "", psESOH_SHIPTOADD3 = "", psESOH_SHIPTOADD4 = "";
            string psESOH_SHIPTOCITY = "", psESOH_SHIPTOSTATE = "", psESOH_SHIPTOCOUNTRY = "", psESOH_SHIPTOPOSTAL = "", psESOH_SHIPTOCONTACTNAME = "", psESOH_SHIPTOTELEPHONE = "";

            string psESON_REGID = "", psESON_INSCODE = "", psESON_INSNOTE = "";

            // Valuation starts as "0" so that the decimal parse in the detail insert has a number
            // even before an SOI line sets it.
            string psESOI_REGID = "", psESOI_PRODUCT = "", psESOI_PRODUCTDESC = "", psESOI_UOM = "", psESOI_HAZARDOUS = "", psESOI_VALUATION = "0", psESOI_CURRENCYCODE = "";
            // Both integers are assigned in the SOI case right before the detail insert that reads
            // them. No other path uses them.
            int liLineNumber, liQuantity;
            string almacen_cve1 = "";

            
            // Give3b13 is read only in the catch block, where it decides whether the file is
            // recorded in b2b_archivo with status 'D'.
            bool Give3b13 = false;
            string calranex_tag1 = "";
            #endregion

            try
            {
                // The origin folder is read from the parameter table. If no row comes back,
                // CarpetaOrigen keeps whatever value it held before this call.
                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_in'";
                ds = oPers.Muestra(ltTrans, loCnn);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    CarpetaOrigen = ds.Tables[0].Rows[0][0].ToString();
                }
                // linea_truncada holds a progress text that is updated after each step. The catch
                // block appends it to the exception message, so the log shows the last step
                // reached.
                linea_truncada = "Obtuvo la carpeta origen del archivo";

                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_rcv'";
                ds = oPers.Muestra(ltTrans, loCnn);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    CarpetaRcv = ds.Tables[0].Rows[0][0].ToString();
                }
                else CarpetaRcv = "";
                // An empty CarpetaRcv makes the translator source path start with a backslash
                // followed by the file name.
                linea_truncada = "Obtuvo la carpeta de recepcion de archivos";

                #region obtiene RMA
                linea_truncada = "Obtendra el archivo: " + Archivo + " para procesar";
               
                // If the file cannot be obtained, the failure is reported through EnviaMensaje,
                // the transaction is rolled back and the connection is closed. The method then
                // returns false without the closing log lines.
                if (!ObtieneArchivoaProcesar(Archivo))
                {
                    linea_truncada = linea_truncada + "No copio el archivo: " + Archivo + " para procesar, por ";
                    mensajes = linea_truncada;
                    EnviaMensaje(Archivo, mensajes, loCnn, ltTrans);
                    ltTrans.Rollback();
                    loCnn.Close();
                    ltTrans = null;
                    loCnn = null;

                    return false;
                }
                linea_truncada = "Copio el archivo: " + Archivo + " para procesar";
                #endregion

                #region convierte a plano
                CallTraduction traductor = new CallTraduction();
                
                linea_truncada = "Entrara a Obtener los mapas de traduccion";

                // The translation maps are read from this fixed local folder whatever the database
                // parameters say.
                traductor.MapsPath = "C:\\Proyectos\\Calranex\\Maps\\CALRANEX";

                linea_truncada = "Obtuvo la carpeta de los mapas de traduccion";



                // Replace changes every lowercase "xml" in the name, so "pedido.xml" becomes
                // "pedido.txt". An uppercase ".XML" name keeps its extension, and the flat file
                // then has the same name as the source.
                traductor.FileNameResponse = CarpetaOrigen.Trim() + "\\" + Archivo.Replace("xml", "txt");

                // The translator reads the received file from CarpetaRcv and writes its flat
                // output to FileNameResponse in CarpetaOrigen, using the CALRANEX, FHLogistica and
                // 3B11 identifiers.
                if (!traductor.RunTraduction("CALRANEX", "FHLogistica", "3B11", CarpetaRcv.Trim() + "\\" + Archivo))
                {
                    linea_truncada = "NO pudo traducir el archivo " + traductor.Error + "\n Orig " + CarpetaRcv.Trim()  + "\\" + Archivo + " Dest " + traductor.FileNameResponse + "\n Maps " + traductor.MapsPath;
                    Bitacora(linea_truncada);
                    EnviaMensaje(Archivo,linea_truncada , loCnn, ltTrans);
                    // The throw only moves control to the catch block, which rolls back and logs.
                    // The thrown exception carries no translator detail; that text reaches the log
                    // through linea_truncada.
                    throw new ArgumentNullException();
                }

                linea_truncada = "Realizo traduccion de archivo";

                // This path has to match FileNameResponse above, because the flat file is read
                // from here.
                fileName = CarpetaOrigen.Trim() + "\\" + Archivo.Replace("xml", "txt");
                Bitacora("Se tradujo el archivo " + fileName);


                Bitacora("Validara si es OTM");
                // The OTM check reads the original received file, not the flat file. It fills the
                // five ref values, and these are written only when Es_OTM comes back true.
                Valida_Es_OTM(CarpetaRcv.Trim() + "\\" + Archivo.Trim(), ref Es_OTM, ref Nivel_Servicio, ref Modo_Transporte, ref Carrier, ref SCAC);

                Bitacora("Es OTM: " + Es_OTM.ToString());

                // Entidad is passed to sp_b2b3b11 and, together with IDEntidad and IDConstante, to
                // ValidaParametro, whose result controls the DGI validation of each item.
                Entidad = "173";
                string IDEntidad = "1";
                string IDConstante = "ID_DGI_estatus";

                #endregion







                // The loop polls every 100 ms on the path that RutaLocal returns, with no upper
                // limit, so the method blocks until the translated file appears.
                FileInfo file = new FileInfo(RutaLocal(fileName));
                while (!file.Exists)
                {
                    Thread.Sleep(100);
                    file.Refresh();
                }
                file = null;


                /*Inicia Procesamiento del archivo*/
                #region lee archivo fisico
                //generate a streamreader to read the text file
                StreamReader streamReadStandard = new StreamReader(fileName);

                //Reads the whole content of the file into a string
                string sLinea = streamReadStandard.ReadToEnd();

                //Closes the filestream
                streamReadStandard.Close();
                streamReadStandard.Dispose();
                streamReadStandard = null;



                //Removes the line feeds
                ls_cadena = sLinea.Replace("\n", "");

                // With line feeds already removed, ReadLine splits only on carriage returns. A
                // CRLF file keeps one record per line, while a file that uses only LF ends up as a
                // single record.
                StringReader stringReader = new StringReader(ls_cadena);
                linea_truncada = "Abrio Archivo Plano";
                #endregion





                while (stringReader.Peek() != -1)
                {
                    string sLinea2 = stringReader.ReadLine().Replace("\n", " ");
                    sLinea2 = sLinea2.Replace("\r", " ");
                    // Single and double quotes become spaces because field values are later placed
                    // inside single-quoted SQL literals, where a quote would end the literal
                    // early.
                    sLinea2 = sLinea2.Replace("'", " ");
                    sLinea2 = sLinea2.Replace("\"", " ");
                    //Cambios de Acentos
                    sLinea2 = sLinea2.Replace("á", "a");
                    sLinea2 = sLinea2.Replace("é", "e");
                    sLinea2 = sLinea2.Replace("í", "i");
                    sLinea2 = sLinea2.Replace("ó", "o");
                    sLinea2 = sLinea2.Replace("ú", "u");

                    // The record type is the first pipe field, and types not listed here are
                    // ignored. Each case splits the line again for every field, so a line with too
                    // few fields throws IndexOutOfRangeException, which ends in the catch block. A
                    // repeated record type overwrites the earlier values.
                    switch (sLinea2.Split('|')[0])
                    {
                        // DOC needs at least five fields, indexes 0 to 4.
                        case "DOC":

                            psEDOC_DOC = sLinea2.Split('|')[0];
                            psEDOC_FUNCTIONCODEQUALIFIER = sLinea2.Split('|')[1];
                            psEDOC_DOCHDRUNIQUEDOCID = sLinea2.Split('|')[2];
                            psEDOC_DOCHDRDATETIME = sLinea2.Split('|')[3];
                            psEDOC_DOCHDRTRANSACTIONTYPE = sLinea2.Split('|')[4];
                            linea_truncada = "Cargo datos del DOC";
                            break;

                        // F_R and T_R each need at least eight fields, indexes 0 to 7.
                        case "F_R":
                            psEDOC_FROMROLE = sLinea2.Split('|')[0];
                            psEDOC_FROMPARTTUFROMCLASSCODE = sLinea2.Split('|')[1];
                            psEDOC_FROMPARTYTUID1 = sLinea2.Split('|')[2];
                            psEDOC_FROMPARTNERCHAINCODE = sLinea2.Split('|')[3];
                            psEDOC_FROMPARTYTUPARTYCLASSIFICATIONCODE = sLinea2.Split('|')[4];
                            psEDOC_FROMPARTYGLOBALLOCATIONCODE = sLinea2.Split('|')[5];
                            psEDOC_FROMPARTYLOCATIONCODE = sLinea2.Split('|')[6];
                            psEDOC_FROMPARTNERPARTYNAME = sLinea2.Split('|')[7];
                            linea_truncada = "Cargo datos del F_R";
                            break;

                        case "T_R":
                            psEDOC_TOROLE = sLinea2.Split('|')[0];
                            psEDOC_TOPARTTUTOCLASSCODE = sLinea2.Split('|')[1];
                            psEDOC_TOPARTYTUID1 = sLinea2.Split('|')[2];
                            psEDOC_TOPARTNERCHAINCODE = sLinea2.Split('|')[3];
                            psEDOC_TOPARTYTUPARTYCLASSIFICATIONCODE = sLinea2.Split('|')[4];
                            psEDOC_TOPARTYGLOBALLOCATIONCODE = sLinea2.Split('|')[5];
                            psEDOC_TOPARTYLOCATIONCODE = sLinea2.Split('|')[6];
                            psEDOC_TOPARTNERPARTYNAME = sLinea2.Split('|')[7];
                            linea_truncada = "Cargo datos del T_R";
                            break;

                        // SOH needs at least 27 fields, indexes 0 to 26. SOH, like DOC, F_R, T_R
                        // and SON, has to come before the first SOI line, because the header is
                        // inserted at that point.
                        case "SOH":
                            psESOH_REGID = sLinea2.Split('|')[0];
                            psESOH_ORDERNUMBER = sLinea2.Split('|')[1];
                            psESOH_ORDERDATE = sLinea2.Split('|')[2];
                            psESOH_ORDERTYPE = sLinea2.Split('|')[3];
                            psESOH_DELIVERYID = sLinea2.Split('|')[4];
                            psESOH_MERGED = sLinea2.Split('|')[5];
                            psEDOT_UCIINFOUCICODE = sLinea2.Split('|')[6];
                            // A blank UCI code or agency code is replaced by the text "null"
                            // instead of an empty value.
                            if (sLinea2.Split('|')[6].Trim() == "")
                            {
                                psEDOT_UCIINFOUCICODE = "null";
                            }

                            psEDOT_UCIINFOUCIAGENCYCODE = sLinea2.Split('|')[7];
                            if (sLinea2.Split('|')[7].Trim() == "")
                            {
                                psEDOT_UCIINFOUCIAGENCYCODE = "null";
                            }

                            // The request date comes from field 8 and is tagged "R". If field 8 is
                            // blank, field 7 is used and the tag is "S". For example, fields 7="A"
                            // and 8="" give date "A" with tag "S".
                            psEDOC_ORDER_DATE = sLinea2.Split('|')[8];
                            psECML_ROUTEINSTRUCTIONSTD = "R";
                            if (sLinea2.Split('|')[8].Trim() == "")
                            {
                                psEDOC_ORDER_DATE = sLinea2.Split('|')[7];
                                psECML_ROUTEINSTRUCTIONSTD = "S";
                            }
                            // When both fields are blank, the fixed literal below is used and the
                            // tag becomes "ERROR". The literal still has the shape that the date
                            // formatting in the header insert expects.
                            if (sLinea2.Split('|')[7].Trim() == "" && sLinea2.Split('|')[8].Trim() == "")
                            {
                                psEDOC_ORDER_DATE = "19000101T173842.001Z";
                                psECML_ROUTEINSTRUCTIONSTD = "ERROR";
                            }

                            psESOH_DUTYPAID = sLinea2.Split('|')[9];
                            psESOH_SHIPPING = sLinea2.Split('|')[10];
                            psESOH_TRANSPORTED = sLinea2.Split('|')[11];
                            // A field 12 that holds the literal text CarrierServiceLevel is stored
                            // as "NA" instead.
                            if (sLinea2.Split('|')[12] != "CarrierServiceLevel") psESOH_SCAC = sLinea2.Split('|')[12];
                            else psESOH_SCAC = "NA";

                            psESOH_SHIPFROM = sLinea2.Split('|')[13];
                            psESOH_TPACCOUNT = sLinea2.Split('|')[14];
                            psESOH_TPLOCATION = sLinea2.Split('|')[15];
                            // The warehouse value psAlmacen is the same field 15 that is stored as
                            // the TP location.
                            psAlmacen = sLinea2.Split('|')[15];
                            linea_truncada = "Paso el Bloque de ST_";

                            psESOH_SHIPTO = sLinea2.Split('|')[16];
                            psESOH_SHIPTOADD1 = sLinea2.Split('|')[17];
                            psESOH_SHIPTOADD2 = sLinea2.Split('|')[18];
                            psESOH_SHIPTOADD3 = sLinea2.Split('|')[19];
                            psESOH_SHIPTOADD4 = sLinea2.Split('|')[20];
                            psESOH_SHIPTOCITY = sLinea2.Split('|')[21];
                            psESOH_SHIPTOSTATE = sLinea2.Split('|')[22];
                            psESOH_SHIPTOCOUNTRY = sLinea2.Split('|')[23];

                            //Para seleccionar valor numerico
                            string ELValor = sLinea2.Split('|')[24];
                            string Valor = "";
                            int x2 = 0;
                            // A postal code that IsNumeric rejects is rebuilt one character at a
                            // time from the characters that IsNumeric accepts. If only digits are
                            // accepted, "CP 64000" becomes "64000". A value that is numeric as a
                            // whole is only trimmed.
                            if (!IsNumeric(sLinea2.Split('|')[24]))
                            {
                                for (x2 = 0; x2 <= ELValor.Trim().Length - 1; x2++)
                                {
                                    if (IsNumeric(ELValor.Trim().Substring(x2, 1))) Valor = Valor + ELValor.Trim().Substring(x2, 1);
                                }

                                ELValor = Valor.Trim();
                            }
                            else ELValor = sLinea2.Split('|')[24].Trim();

                            psESOH_SHIPTOPOSTAL = ELValor;

                            psESOH_SHIPTOCONTACTNAME = sLinea2.Split('|')[25];
                            psESOH_SHIPTOTELEPHONE = sLinea2.Split('|')[26];

                            linea_truncada = "Cargo datos del SOH";
                            Bitacora("NUMERO DE ORDEN: " + psESOH_ORDERNUMBER + "                    LOCATION: " + psESOH_TPLOCATION);


                            break;

                        // SON needs three fields. Only the last SON line before the first SOI line
                        // reaches the header.
                        case "SON":
                            psESON_REGID = sLinea2.Split('|')[0];
                            psESON_INSCODE = sLinea2.Split('|')[1];
                            psESON_INSNOTE = sLinea2.Split('|')[2];
                            linea_truncada = "Cargo datos del SON";
                            break;

                        case "SOI":
                            psESOI_REGID = sLinea2.Split('|')[0];
                            // Line number and quantity go through int.Parse, so an empty or
                            // non-integer field throws FormatException and the whole file rolls
                            // back in the catch block.
                            liLineNumber = int.Parse(sLinea2.Split('|')[1]);
                            psESOI_PRODUCT = sLinea2.Split('|')[2];
                            psESOI_PRODUCTDESC = sLinea2.Split('|')[3];
                            liQuantity = int.Parse(sLinea2.Split('|')[4]);
                            psESOI_UOM = sLinea2.Split('|')[5];
                            psESOI_HAZARDOUS = sLinea2.Split('|')[6];
                            // A blank valuation becomes "0". The currency field is optional, and a
                            // line with only eight fields leaves it empty.
                            psESOI_VALUATION = sLinea2.Split('|')[7].Trim().Length > 0 ? sLinea2.Split('|')[7] : "0";
                            if (sLinea2.Split('|').Length > 8)
                                psESOI_CURRENCYCODE = sLinea2.Split('|')[8];
                            else
                                psESOI_CURRENCYCODE = "";

                            linea_truncada = "Cargo datos del SOI";
                            oPers.BaseDatos = BaseDatos;
                            oPers.Servidor = Servidor;
                            #region Inserta tablas base5

                            // The header is built only on the first SOI line, from whatever DOC,
                            // F_R, T_R, SOH and SON values have been read up to that point.
                            if (x == 0)
                            {

                                // The next header id is MAX+1 read within the transaction. An
                                // empty table gives isnull(NULL,0)+1 = 1.
                                oPers.Sentencia = "select isnull(MAX(Id_B2B_3B11_Cab),0)+1 from B2B_3B11CAB";
                                ds = oPers.Muestra(ltTrans, loCnn);
                           
                                if (ds.Tables[0].Rows.Count > 0)
                                {
                                    id_Arc_Origen_3b11Cab = ds.Tables[0].Rows[0][0].ToString();
                                    linea_truncada = "Obtuvo el valor maximo del 3b11cab";
                                }
								
								// An address line longer than 150 characters after trimming is cut
								// to its first 150 characters. Shorter lines are left untrimmed.
								if (psESOH_SHIPTOADD1.Trim().Length > 150) psESOH_SHIPTOADD1 = psESOH_SHIPTOADD1.Trim().Substring(0, 150);
								if (psESOH_SHIPTOADD2.Trim().Length > 150) psESOH_SHIPTOADD2 = psESOH_SHIPTOADD2.Trim().Substring(0, 150);
								if (psESOH_SHIPTOADD3.Trim().Length > 150) psESOH_SHIPTOADD3 = psESOH_SHIPTOADD3.Trim().Substring(0, 150);
								if (psESOH_SHIPTOADD4.Trim().Length > 150) psESOH_SHIPTOADD4 = psESOH_SHIPTOADD4.Trim().Substring(0, 150);
								
                                linea_truncada = "Armara el query del insert al 3b11cab";

                                    // Values map to columns by position only, so the value list
                                    // below has to stay in the same order as the column list.
                                    Sinserta = "declare @max numeric ;set @max=" + id_Arc_Origen_3b11Cab + ";insert into B2B_3B11CAB (";
                                    Sinserta += "id_B2B_3B11_CAB,C3B11_DocRegId,C3B11_DocPipId,C3B11_DocFunCode,C3B11_DocDocId,C3B11_DocDateTime,";
                                    Sinserta += "C3B11_F_RRegId,C3B11_F_RClasCode,C3B11_F_RPartnerId,C3B11_F_RChainCode,C3B11_F_RPartClassCode,";
                                    Sinserta += "C3B11_F_RContactName,C3B11_F_REmail,C3B11_F_RTelephone,C3B11_T_RRegId,C3B11_T_RClassCode,";
                                    Sinserta += "C3B11_T_RPartnerId,C3B11_T_RChainCode,C3B11_T_RPartClassCode,C3B11_T_RContactName,";
                                    Sinserta += "C3B11_T_REmail,C3B11_T_RTelephone,C3B11_SOHRegId,C3B11_SOHOrderNumber,C3B11_SOHOrderDate,";
                                    Sinserta += "C3B11_SOHOrderType,C3B11_SOHDeliveryId,C3B11_SOHMerged,C3B11_SOHRequest,";
                                    Sinserta += "C3B11_SOHDutyPaid,C3B11_SOHShipping,C3B11_SOHTransported,";
                                    Sinserta += "C3B11_SOHScac,C3B11_SOHShipFrom,C3B11_SOHTpAccount,C3B11_SOHTpLocation,";
                                    Sinserta += "C3B11_SOHShipTo,C3B11_SOHShipToAdd1,C3B11_SOHShipToAdd2,C3B11_SOHShipToAdd3,";
                                    Sinserta += "C3B11_SOHShipToAdd4,C3B11_SOHShipToCity,C3B11_SOHShipToState,C3B11_SOHShipToCountry,";
                                    Sinserta += "C3B11_SOHShipToPostal,C3B11_SOHShiptoContactName,C3B11_SOHShiptoTelephone,C3B11_SONRegId,";
                                    Sinserta += "C3B11_SONInsCode,C3B11_SONInsNote,C3B11_SOHTipoFecha,C3B11_Archivo ";
                                    // In OTM files five extra columns are appended, and the value
                                    // list adds five matching values further down.
                                    if (!Es_OTM)
                                        Sinserta += ") ";
                                    else
                                        Sinserta += ",C3B11_Es_OTM,C3B11_CarrierServiceLevel,C3B11_SCAC_CODE,C3B11_SCAC,C3B11_TransportMode) ";
                                    Sinserta += "values(";
                                    Sinserta += "@max,'";
                                    Sinserta += psEDOC_DOC + "','";
                                    Sinserta += psEDOC_FUNCTIONCODEQUALIFIER + "','";
                                    Sinserta += psEDOC_DOCHDRUNIQUEDOCID + "','";
                                    Sinserta += psEDOC_DOCHDRDATETIME + "','";
                                    // The fifth DOC field is converted into a date-time text:
                                    // every T becomes a space, the first 15 characters are kept,
                                    // and colons are inserted at positions 11 and 14.
                                    // "YYYYMMDDThhmmss.fffZ" becomes "YYYYMMDD hh:mm:ss". Input
                                    // shorter than 15 characters throws.
                                    Sinserta += psEDOC_DOCHDRTRANSACTIONTYPE.Replace("T", " ").Substring(0, 15).Insert(11, ":").Insert(14, ":") + "','";

                                    Sinserta += psEDOC_FROMROLE + "','";
                                    Sinserta += psEDOC_FROMPARTTUFROMCLASSCODE + "','";
                                    Sinserta += psEDOC_FROMPARTYTUID1 + "','";
                                    Sinserta += psEDOC_FROMPARTNERCHAINCODE + "','";
                                    Sinserta += psEDOC_FROMPARTYTUPARTYCLASSIFICATIONCODE + "','";
                                    Sinserta += psEDOC_FROMPARTYGLOBALLOCATIONCODE + "','";
                                    Sinserta += psEDOC_FROMPARTYLOCATIONCODE + "','";
                                    Sinserta += psEDOC_FROMPARTNERPARTYNAME + "','";

                                    Sinserta += psEDOC_TOROLE + "','";
                                    Sinserta += psEDOC_TOPARTTUTOCLASSCODE + "','";
                                    Sinserta += psEDOC_TOPARTYTUID1 + "','";
                                    Sinserta += psEDOC_TOPARTNERCHAINCODE + "','";
                                    Sinserta += psEDOC_TOPARTYTUPARTYCLASSIFICATIONCODE + "','";
                                    Sinserta += psEDOC_TOPARTYGLOBALLOCATIONCODE + "','";
                                    Sinserta += psEDOC_TOPARTYLOCATIONCODE + "','";
                                    Sinserta += psEDOC_TOPARTNERPARTYNAME + "','";

                                    Sinserta += psESOH_REGID + "','";
                                    Sinserta += psESOH_ORDERNUMBER + "','";
                                    // The same conversion is applied to the SOH order date.
                                    Sinserta += psESOH_ORDERDATE.Replace("T", " ").Substring(0, 15).Insert(11, ":").Insert(14, ":") + "','";
                                    Sinserta += psESOH_ORDERTYPE + "','";
                                    Sinserta += psESOH_DELIVERYID + "','";
                                    Sinserta += psESOH_MERGED + "','";
                                    // The chosen request date from field 8 or field 7, or the
                                    // fixed literal, goes through the same conversion into
                                    // C3B11_SOHRequest.
                                    Sinserta += psEDOC_ORDER_DATE.Replace("T", " ").Substring(0, 15).Insert(11, ":").Insert(14, ":") + "','";

                                    Sinserta += psESOH_DUTYPAID + "','";
                                    Sinserta += psESOH_SHIPPING + "','";
                                    Sinserta += psESOH_TRANSPORTED + "','";
                                    Sinserta += psESOH_SCAC + "','";
                                    Sinserta += psESOH_SHIPFROM + "','";
                                    Sinserta += psESOH_TPACCOUNT + "','";
                                    Sinserta += psESOH_TPLOCATION + "','";

                                    Sinserta += psESOH_SHIPTO + "','";
                                    Sinserta += psESOH_SHIPTOADD1 + "','";
                                    Sinserta += psESOH_SHIPTOADD2 + "','";
                                    Sinserta += psESOH_SHIPTOADD3 + "','";

                                    Sinserta += psESOH_SHIPTOADD4 + "','";
                                    Sinserta += psESOH_SHIPTOCITY + "','";
                                    Sinserta += psESOH_SHIPTOSTATE + "','";
                                    Sinserta += psESOH_SHIPTOCOUNTRY + "','";

                                    Sinserta += psESOH_SHIPTOPOSTAL + "','";
                                    Sinserta += psESOH_SHIPTOCONTACTNAME + "','";
                                    Sinserta += psESOH_SHIPTOTELEPHONE + "','";
                                    Sinserta += psESON_REGID + "','";

                                    Sinserta += psESON_INSCODE + "','";
                                    Sinserta += psESON_INSNOTE + "','";
                                    // The R, S or ERROR tag chosen from the request date is stored
                                    // in C3B11_SOHTipoFecha.
                                    Sinserta += psECML_ROUTEINSTRUCTIONSTD + "','";
                                    // The file name still contains its own quotes, so they are
                                    // doubled here to keep the SQL literal intact.
                                    Sinserta += Archivo.Replace("'", "''") + "'   ";
                                    if (!Es_OTM)
                                        Sinserta+=")";
                                    else
                                        Sinserta += ",1,'"+Nivel_Servicio.Replace("'", "''")+"','"+SCAC.Replace("'", "''")+"','"+Carrier.Replace("'", "''")+"','"+Modo_Transporte.Replace("'", "''")+"')";


                                // The statement is logged before the accent replacements below, so
                                // the log shows the text with its accents.
                                Bitacora(Sinserta);
                                Sinserta = Sinserta.Replace("\u00FC", "u");
                                Sinserta = Sinserta.Replace("\u00E9", "e");
                                Sinserta = Sinserta.Replace("\u00E0", "a");
                                Sinserta = Sinserta.Replace("\u00E8", "e");
                                Sinserta = Sinserta.Replace("\u00C9", "E");
                                Sinserta = Sinserta.Replace("\u00C8", "E");
                                Sinserta = Sinserta.Replace("\u00F2", "o");
                                Sinserta = Sinserta.Replace("\u00F9", "u");
                                Sinserta = Sinserta.Replace("\u00DC", "U");
                                Sinserta = Sinserta.Replace("\u00E1", "a");
                                Sinserta = Sinserta.Replace("\u00ED", "i");
                                Sinserta = Sinserta.Replace("\u00F3", "o");
                                Sinserta = Sinserta.Replace("\u00FA", "u");
                                Sinserta = Sinserta.Replace("\u00F1", "n");
                                Sinserta = Sinserta.Replace("\u00D1", "N");
                                Sinserta = Sinserta.Replace("\u00C1", "A");
                                Sinserta = Sinserta.Replace("\u00C0", "A");
                                Sinserta = Sinserta.Replace("\u00C8", "E");
                                Sinserta = Sinserta.Replace("\u00CD", "I");
                                Sinserta = Sinserta.Replace("\u00CC", "I");
                                Sinserta = Sinserta.Replace("\u00D3", "O");
                                Sinserta = Sinserta.Replace("\u00D2", "O");
                                Sinserta = Sinserta.Replace("\u00DA", "U");
                                Sinserta = Sinserta.Replace("\u00D9", "U");
                                // Two two-character sequences are also collapsed to single
                                // letters, after the single-character replacements above have run.
                                Sinserta = Sinserta.Replace("\u00C3\u00A9", "e");
                                Sinserta = Sinserta.Replace("\u00C3\u00B3", "o");
                                oPers.Sentencia = Sinserta;
                                linea_truncada = "Cargo variables para insert al 3b11cab";

                                // banCab is set only when GuardaCab reports success. It decides
                                // whether this SOI line and every later one gets a detail insert.
                                if (oPers.GuardaCab(loCnn, ltTrans))
                                {
                                    banCab = true;
                                    linea_truncada = "Logro hacer el insert a la tabla 3b11cab";
                                }

                                // x advances whether or not the insert succeeded. A failed header
                                // is never retried, every SOI line then ends unfinished, and the
                                // file rolls back at the end.
                                x++;

                                // The DGI switch is read once per file, on the first SOI line, and
                                // is then used for every item.
                                almacen_cve1 = ValidaParametro(Entidad, IDEntidad, IDConstante);
                            }
                            #endregion 

                            if (banCab == true)
                            {
                                linea_truncada = "Preparara el query para insertar el detalle del 3b11cab";
                                #region arma query detpro

                                // The detail id is computed in SQL as MAX+1 inside each statement.
                                // @maxcab ties the row to the header id computed above.
                                Sinserta = "declare @maxcab numeric;set @maxcab= " + id_Arc_Origen_3b11Cab;
                                Sinserta += "declare @maxdet numeric;select @maxdet=isnull(MAX(Id_B2B_3B11_det),0)+1 from B2B_3B11det;insert into B2B_3B11DET (";
                                Sinserta += "id_B2B_3B11_DET,Id_B2B_3B11_Cab,D3B11_SOIRegId,D3B11_SOILineNumber,D3B11_SOIProduct,D3B11_SOIProductDesc, ";
                                Sinserta += "D3B11_SOIQuantity,D3B11_SOIUom,D3B11_SOIHazardous,D3B11_SOIValuation,D3B11_SOICurrencyCode ) ";
                                Sinserta += "values(@maxdet,@maxcab,'";
                                Sinserta += psESOI_REGID + "'," + liLineNumber + ",'" + psESOI_PRODUCT + "','" + psESOI_PRODUCTDESC + "',";
                                // Valuation is parsed with the invariant culture, so "12.50" gives
                                // 12.50. A comma thousands separator such as "1,234.5" throws,
                                // because NumberStyles.Float does not allow one.
                                Sinserta += liQuantity + ",'" + psESOI_UOM + "','" + psESOI_HAZARDOUS + "'," + decimal.Parse(psESOI_VALUATION, NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) + ",'" + psESOI_CURRENCYCODE + "'";
                                Sinserta += ")";
                                Sinserta = Sinserta.Replace("\u00FC", "u");
                                Sinserta = Sinserta.Replace("\u00E9", "e");
                                Sinserta = Sinserta.Replace("\u00E0", "a");
                                Sinserta = Sinserta.Replace("\u00E8", "e");
                                Sinserta = Sinserta.Replace("\u00C9", "E");
                                Sinserta = Sinserta.Replace("\u00C8", "E");
                                Sinserta = Sinserta.Replace("\u00F2", "o");
                                Sinserta = Sinserta.Replace("\u00F9", "u");
                                Sinserta = Sinserta.Replace("\u00DC", "U");
                                Sinserta = Sinserta.Replace("\u00E1", "a");
                                Sinserta = Sinserta.Replace("\u00ED", "i");
                                Sinserta = Sinserta.Replace("\u00F3", "o");
                                Sinserta = Sinserta.Replace("\u00FA", "u");
                                Sinserta = Sinserta.Replace("\u00F1", "n");
                                Sinserta = Sinserta.Replace("\u00D1", "N");
                                Sinserta = Sinserta.Replace("\u00C1", "A");
                                Sinserta = Sinserta.Replace("\u00C0", "A");
                                Sinserta = Sinserta.Replace("\u00C8", "E");
                                Sinserta = Sinserta.Replace("\u00CD", "I");
                                Sinserta = Sinserta.Replace("\u00CC", "I");
                                Sinserta = Sinserta.Replace("\u00D3", "O");
                                Sinserta = Sinserta.Replace("\u00D2", "O");
                                Sinserta = Sinserta.Replace("\u00DA", "U");
                                Sinserta = Sinserta.Replace("\u00D9", "U");
                                //Para producción
                                calranex_tag1 = "MX1,RMX,DMX,BMX,HMX";
                                // DGI validation applies only when the switch value is "1" and the
                                // first three characters of the TP location appear in the tag
                                // list. For example, "MX1-07" gives "MX1". A location shorter than
                                // three characters throws.
                                if (almacen_cve1.Trim() == "1" && calranex_tag1.IndexOf(psESOH_TPLOCATION.Trim().Substring(0, 3)) >= 0)
                                {
                                    if (!ValidaDGI(psESOH_ORDERNUMBER, psESOI_PRODUCT, Archivo)) 
                                    {
                                        // When ValidaDGI rejects the item, the statement is
                                        // emptied and Give3b13 is set, so that a later exception
                                        // records the file with status 'D'.
                                        Sinserta = "";
                                        Give3b13 = true;
                                    }
                                }

                                Bitacora(Sinserta);

                                oPers.Sentencia = Sinserta;
                                linea_truncada = "Cargo variables para insert al detalle del 3b11cab";
                               
                                // Any failed detail insert sets bFalloDet, which stays set for the
                                // rest of the file, so one bad item rolls back the whole file.
                                if (!oPers.GuardaDet(loCnn, ltTrans))
                                {
                                    Isb3b11_finalizado = false;
                                    bFalloDet = true;
                                    linea_truncada = "NO se logro el insert del detalle de la 3b11cab";
                                }
                                else Isb3b11_finalizado = true;
                                #endregion
                            }
                            else
                            {
                                // Without a header, each SOI line is marked unfinished and leads
                                // to the final rollback.
                                Isb3b11_finalizado = false;
                            }

                            break;


                        default:

                            break;
                    }

                }

                stringReader.Close();
                stringReader = null;

                // The file is rolled back when the last SOI line did not finish, when any detail
                // failed, or when there was no SOI line at all, because Isb3b11_finalizado then
                // keeps its initial false.
                if (!Isb3b11_finalizado || bFalloDet)
                {
                    ltTrans.Rollback();
                    loCnn.Close();
                    return false;
                }

                linea_truncada = "Entrara a ejecutar el sp_b2b3b11";

                #region Ejecuta sp sp_b2b3b11
                //Si entro bien pues ahora toca ejecutar el procedimiento almacenado que valida que todo se inserto bien en las tablas
                Bitacora(linea_truncada);                               
                // The stored procedure receives the trimmed order number as a quoted text and
                // Entidad unquoted. Its first returned cell is the result code checked below.
                oPers.Sentencia = "sp_b2b3b11 '" + psESOH_ORDERNUMBER.Trim() + "'," + Entidad;                
                ds = oPers.Muestra(ltTrans, loCnn);                
                linea_truncada = "NO pudo ejecutar el sp_b2b3b11 correctamente";

                // The shared request settings are set before the result is checked. The
                // ticket-linking call and the 3b13 and POD flags used later rely on this
                // connection, transaction and RMA.
                cls_SolictudesManuales_3B11.Coneccion = loCnn;
                cls_SolictudesManuales_3B11.Transaccion = ltTrans;
                cls_SolictudesManuales_3B11.RMA = psESOH_ORDERNUMBER.Trim();
                cls_SolictudesManuales_3B11.id_PersonaUsuario = "27";
                cls_SolictudesManuales_3B11.Validar = "1";

                if (ds.Tables[0].Rows.Count > 0)
                {
                    // Result 17 marks the header as having an invalid depot and commits, not rolls
                    // back, so the inserted rows are kept. The method then returns false.
                    if(ds.Tables[0].Rows[0][0].ToString().Trim() == "17")
                    {
                        oPers.Sentencia = "update b2b_3b11cab set C3B11_RazonNoProcesado='Depot Invalido' where C3B11_SOHOrderNumber='" + psESOH_ORDERNUMBER.Trim() + "'";
                        oPers.Muestra(ltTrans, loCnn);
                        ltTrans.Commit();
                        loCnn.Close();
                        ltTrans = null;
                        loCnn = null;

                        return false; 
                    }
                    // Result 3 tries to link a ticket through EnalazaTicket23b11. If that fails, a
                    // no-stock notice is sent and ban3b13 blocks the 3b3 step.
                    if (ds.Tables[0].Rows[0][0].ToString().Trim() == "3")
                    {
                        bool validso = cls_SolictudesManuales_3B11.EnalazaTicket23b11();
                        if (!validso)
                        {
                            // The notice text is built from tab-separated label and value pairs
                            // ending in carriage returns, naming the warehouse, order, recipient,
                            // service and file.
                            string txt = "usrDesarrollo de Servicios FHL.FH_CALRANEX RMA " + psESOH_ORDERNUMBER + " Rechazado por el motivo: No Stock|";
                            txt = txt + "Entidad\t\t\tFH_CALRANEX\r";
                            txt = txt + "Almacen\t\t\t" + psESOH_TPLOCATION + "\r";
                            txt = txt + "Referencia del cliente\t" + psESOH_ORDERNUMBER + "\r";
                            txt = txt + "Dirigido a\t\t\t" + psESOH_SHIPTO + "\r";
                            txt = txt + "Servicio\t\t\t" + psESOH_SHIPPING + "\r";
                            txt = txt + "Archivo\t\t\t" + Archivo + "\n\r";
                            txt+="Codigo de alerta\t\t3b11:No Stock\r";
                                       
                            EnviaMensaje(Archivo, txt, loCnn, ltTrans);
                            mensajes = "No hay suficiente stock para surtir este RMA: " + numero_orden;
                            ban3b13 = true;
                        }
                        else
                        {
                            seleccionado = true;
                            ban3b13 = false;
                        }
                        
                    }
                }
                
                
                bool lb3b3 = false;
                linea_truncada = "Ejecuto sp_b2b3b11 correctamente";

                linea_truncada = "Se recibio";
                // The receipt message is sent on every path that reaches this point, including the
                // no-stock path.
                EnviaMensaje(Archivo, linea_truncada, loCnn, ltTrans);

           
                linea_truncada = "Entrara a generar el 3b3";
                
                Bitacora(linea_truncada);
                if (!ban3b13)
                {
                    #region 3b3 ITF
                    Bitacora("Generara 3b3 (CONFIRM) SIR");
                        // The SIR generation also reports through lb3b3. Only when lb3b3 is still
                        // false afterwards is the SSG generation attempted.
                        if (Genera3b3(psESOH_ORDERNUMBER,"SIR", ref lb3b3, loCnn, ltTrans))
                        {
                            Bitacora("Genero 3b3 (CONFIRM)  SIR");
                            linea_truncada = "Genero archivo del 3b3 CONFIRM correctamente ";
                            Bitacora(linea_truncada);
                            ban = true;
                        }
                        if (!lb3b3)
                        {
                            Bitacora("Generara 3b3 SSG");
                            Bitacora("Conexion: " + loCnn.ConnectionString);
                            if (Genera3b3(psESOH_ORDERNUMBER, "SSG", ref lb3b3, loCnn, ltTrans))
                            {
                                Bitacora("Genero 3b3 SSG");
                                linea_truncada = "Genero archivo del 3b3 CANCEL correctamente ";
                                Bitacora(linea_truncada);
                                ban = true;
                            }
                        }
                        Bitacora("Generara 3b3 (ETA) ITF");
                        // The ITF generation runs whatever the SIR and SSG results were. Any
                        // success among the three sets ban to true.
                        if (Genera3b3(psESOH_ORDERNUMBER, "ITF", ref lb3b3, loCnn, ltTrans))
                        {
                            Bitacora("Genero 3b3 ITF");
                            linea_truncada = "Genero archivo del 3b3 ETA correctamente ";
                            Bitacora(linea_truncada);
                            ban = true;
                        }
                        // The 3b13 and POD generations depend on flags left on the shared request
                        // class by the earlier calls, and they do not change the return value.
                        if (cls_SolictudesManuales_3B11.Genera3b13)
                            Genera3b13(cls_SolictudesManuales_3B11.id_Incidencia, loCnn, ltTrans);
                        if(cls_SolictudesManuales_3B11.GeneraPOD)
                            Genera3b3POD(psESOH_ORDERNUMBER, "DPD", loCnn, ltTrans);
                        #endregion
                 }


                // The commit happens even when no 3b3 was generated, so the order rows are kept
                // while the method returns false.
                ltTrans.Commit();
                loCnn.Close();

                return ban;
                #endregion

            }

            catch (Exception ex)
            {

                // Every exception in the try block lands here, including the deliberate throw
                // after a failed translation. The work is rolled back, ban is forced to false, and
                // the message plus the last progress step goes to MensajeError and the log.
                ltTrans.Rollback();
                mensajes = ex.Message + "\n" + linea_truncada;
                ban = false;
                MensajeError = mensajes;

                //Write to event viewer
                Bitacora(mensajes);
                //End of event log
                if (Give3b13)
                {
                    // This runs only when DGI validation rejected an item. It checks whether
                    // b2b_archivo already has a row for this file name and order number.
                    oPers.Sentencia = "select arc_nombre from b2b_archivo where arc_nombre = '" + Archivo.Trim().Replace("'", "''") + "' and Arc_num_orden= '" + psESOH_ORDERNUMBER + "'";
                    DataSet ds1 = oPers.Muestra(ltTrans, loCnn);
                    if (ds1.Tables[0].Rows.Count > 0)
                    {
                        // For an existing file, the highest matching id is updated to status 'D'
                        // with the current date.
                        Sinserta = "declare @maxId numeric;select @maxId=isnull(MAX(Id_b2b_archivo),0) from b2b_archivo where Arc_nombre = '" + Archivo.Trim().Replace("'", "''") + "' and Arc_num_orden= '" + psESOH_ORDERNUMBER + "' ";
                        Sinserta = Sinserta + "update b2b_archivo set id_estatus='D' , Arc_fecha = getdate(), arc_num_orden = '" + psESOH_ORDERNUMBER + "' ";
                        Sinserta += " where Id_b2b_archivo = @maxId ";
                        Bitacora(Sinserta);
                        oPers.Sentencia = Sinserta;
                        oPers.Muestra(ltTrans, loCnn);
                    }
                    else
                    {
                        // For a new file, a row gets id MAX+1 (1 on an empty table), status 'D',
                        // movement 'E', an empty web monitor value and the order number.
                        Sinserta = "declare @maxId numeric;select @maxId=isnull(MAX(Id_b2b_archivo),0)+1 from b2b_archivo;";
                        Sinserta += "insert into b2b_archivo (";
                        Sinserta += "Id_b2b_archivo,Arc_nombre,Id_estatus,Arc_fecha,Arc_movimiento,";
                        Sinserta += "Arc_monitor_web,Arc_num_orden) ";
                        Sinserta += "values(@maxId,'";
                        Sinserta += Archivo.Trim().Replace("'", "''") + "','D',getdate(),'E','','" + psESOH_ORDERNUMBER + "' ";
                        Sinserta += ")";
                        Bitacora(Sinserta);
                        oPers.Sentencia = Sinserta;
                        oPers.Muestra(ltTrans, loCnn);
                    }
                }
                // The error text is also sent through EnviaMensaje before the connection is
                // closed.
                EnviaMensaje(Archivo, mensajes, loCnn, ltTrans);
                loCnn.Close();

            }

            // Every path inside the try block returns earlier, so these closing log lines and this
            // return are reached only after the catch block, and the return value is false.
            Bitacora("Termina Procesob3b11");
            Bitacora("=============================================================================================");
            return ban;
        }




    }
}
