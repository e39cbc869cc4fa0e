/*
 * Imports a 3B12 document request by copying the incoming XML file, translating it to a
 * pipe-delimited text file and loading its records into a header table and a detail table inside
 * one SQL transaction. proc3B12_req opens its own connection and transaction, and passes both to
 * every oPers query and to EnviaMensaje. Before translation it reads the source and destination
 * folders from a parameter table. The text file is read line by line: the first field picks the
 * record type, values are held in locals, the first SLI line writes one header row from the
 * records seen so far, and each SLI line then writes a detail row if that header succeeded.
 * Afterwards the header gets the text file path, and a stored procedure's result code decides
 * between commit and rollback, while linea_truncada is overwritten at each step so error messages
 * show how far processing got.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.IO;
using System.Data.OleDb;

using System.Data;
using FENRADEX.Seguridad;
using System.Data.Sql;

using ConsumeCalranex_WS;
using ATEB.Traductor;

namespace PelvaVia
{
    public partial class Persistencia : clsFHL_LecturaXML
    {


        /// <summary>
        /// Proc 3B12Con Document Request Reading
        /// </summary>
        /// <returns></returns>
        public Boolean proc3B12_req()
        {
            // Returns true only when the file was copied, translated and loaded, at least one
            // detail insert ran with none failing, and the stored procedure reported an accepted
            // code; every other path rolls back and returns false or ends in the catch block.
            SqlTransaction tx = null;
            int i = 0;
            // The server and database come from the instance fields Servidor and BaseDatos, and
            // the user and password come from the UsuarioBaseDatos and ContrasenaBaseDatos
            // application settings.
            string cadena = "server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + BaseDatos + "'";
            SqlConnection con = new SqlConnection(cadena);
            con.Open();
            // The transaction begins before any file work so that every later query, including the
            // failure messages sent through EnviaMensaje, runs on this same connection and
            // transaction.
            tx = con.BeginTransaction();
            string SinRenglon = "";

            this.linea_truncada = "Obtendra el archivo: " + this.Archivo + " para procesar";

            // If the file cannot be copied, the message is sent, the transaction is rolled back
            // and the connection is closed before returning false; nothing else has been written
            // yet at this point.
            if (!ObtieneArchivoaProcesar(this.Archivo))
            {
                this.linea_truncada += "No copio el archivo: " + this.Archivo + " para procesar, por ";
                mensajes = this.linea_truncada;
                EnviaMensaje(Archivo, mensajes, con, tx);
                tx.Rollback();
                con.Close();
                tx = null;
                con = null;

                return false;
            }

            this.linea_truncada = "Copio el archivo: " + this.Archivo + " para procesar";


            /// Obtiene la info de los .xml para hacer la traduccion
            oPers.BaseDatos = this.BaseDatos;
            oPers.Servidor = this.Servidor;


            Boolean RecibioC = false;
            DataSet rDs = null;

            ///query para sacar la ruta origen de los archivos xml
            oPers.Sentencia = "Select pag_valor from fh_gestion..FH_gestionparametro where pag_parametro= 'ID_b2b_rcv' ";

            DataSet RsCarpeta = oPers.Muestra(tx, con);
            // Rows[0] requires the parameter to exist. With no row an exception is thrown here,
            // before the try block, so the catch below does not roll back or report it.
            ruta_archivos_xml = RsCarpeta.Tables[0].Rows[0][0].ToString().Trim();


            ///query para sacar la ruta destino de los archivos txt
            oPers.Sentencia = "Select pag_valor from fh_gestion..FH_gestionparametro where pag_parametro= 'ID_b2b_in' ";

            DataSet RsCarpetaDestino = oPers.Muestra(tx, con);
            ruta_destino_txt = RsCarpetaDestino.Tables[0].Rows[0][0].ToString().Trim(); 

            ///Traduccion del archivo .xml a .txt
            CallTraduction oTraduction = new CallTraduction();
            // Translation maps are read from this fixed folder, and the output file name is the
            // input name with every "xml" replaced by "txt", for example "orden.xml" becomes
            // "orden.txt" inside the destination folder.
            oTraduction.MapsPath = "C:\\proyectos\\Calranex\\Maps\\CALRANEX"; 
            oTraduction.FileNameResponse = ruta_destino_txt.Trim() + "\\" + this.Archivo.Replace("xml", "txt"); 
            // The XML is read from the source folder read above. If RunTraduction reports failure,
            // the method rolls back, closes the connection and returns false without reading any
            // text file.
            if (!oTraduction.RunTraduction("CALRANEX", "MiviTec", "3B12Con", ruta_archivos_xml.Trim() + "\\" + this.Archivo))
            {
                this.linea_truncada = "Error al traducir el archivo xml";
                EnviaMensaje(this.Archivo, this.linea_truncada, con, tx);
                tx.Rollback();
                con.Close();
                return false;
            }

            // Counts header inserts, so only the first SLI line builds a header; later SLI lines
            // skip straight to their detail insert.
            int iCabeceras = 0;

            Boolean RecibioCab = false;
            Boolean RecibioDet = false;
            Boolean FalloDet = false;

            // Each group of locals holds the latest values of one record type. The header is built
            // from whatever these hold when the first SLI line arrives, so the DOC, F_R, T_R, S_F,
            // S_T and SOR lines must come before it, or the header gets empty strings.
            string DOC_DocRegId = "";
            string DOC_DocPipId = "";
            string DOC_DocFunCode = "";
            string DOC_DocDocId = "";
            string DOC_DocDateTime = "";
            string DOC_DocReqId = "";
            string DOC_DocReqDate = "";

            string F_R_RegId = "";
            string F_R_RClassCode = "";
            string F_R_RPartnerId = "";
            string F_R_RChainCode = "";
            string F_R_RPartClassCode = "";
            string F_R_RContactName = "";
            string F_R_REmail = "";
            string F_R_RTelephone = "";

            string T_R_RegId = "";
            string T_R_RClassCode = "";
            string T_R_RPartnerId = "";
            string T_R_RChainCode = "";
            string T_R_RPartClassCode = "";
            string T_R_RContactName = "";
            string T_R_REmail = "";
            string T_R_RTelephone = "";

            string S_F_RegId = "";
            string S_F_SPartnerCode = "";
            string S_F_SBusinessName = "";
            string S_F_STpAccount = "";
            string S_F_STpLocation = "";

            string S_T_RegId = "";
            string S_T_SClassCode = "";
            string S_T_SPartName = "";
            string S_T_SLocationCode = "";
            string S_T_SLocation = "";

            string SOR_RegId = "";
            string SOR_SOROrderNumber = "";
            string SOR_SOROrderDate = "";
            string SOR_SOROrderStatus = "";
            string SOR_SORDocumentReference = "";
            string SOR_SORRequestingOrder = "";
            string SOR_SORMerged = "";
            string SOR_SORDutyPaid = "";
            string SOR_SORRoutingInformation = "";
            string SOR_SOROrderReason = "";


            string SLI_SLIRegId = "";
            string SLI_SLILineNumber = "";
            string SLI_SLIClassificationCode = "";
            string SLI_SLIProductIdentification = "";
            string SLI_SLIUnit = "";
            string SLI_SLIHazardous = "";
            string SLI_SLIQuantityRequested = "";
            string SLI_SLIQuantityConfirmed = "";
            string SLI_SLIOrderStatus = "";
            string SLI_SLIOrderReason = "";



            try
            {
                this.linea_truncada = "Entro a base de Datos para obtener la carpeta origen";
                // Reads the same parameter used for the destination folder and keeps it in
                // CarpetaOrigen only when a row exists; an empty result leaves the field
                // unchanged.
                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_in'";
                rDs = oPers.Muestra(tx, con);
                this.linea_truncada = "Se realizo primer Query de parametro";

                if (rDs.Tables[0].Rows.Count > 0)
                {
                    this.CarpetaOrigen = rDs.Tables[0].Rows[0][0].ToString().Trim();
                }

                // The text file to load is the translator's output path set above, not a path
                // built from CarpetaOrigen.
                string Pathdsk = oTraduction.FileNameResponse;
                this.linea_truncada = "Obtuvo el parametro de carpeta y nombre de archivo";

                StreamReader reader2 = System.IO.File.OpenText(Pathdsk);
                this.linea_truncada = "Abrio el Archivo";
                string input = null;

                while ((input = reader2.ReadLine()) != null)
                {

                    // Fields are taken by position. A line with fewer fields than its case reads
                    // throws IndexOutOfRangeException, which the catch block turns into a
                    // rollback.
                    string[] DatosRenglon = input.Split('|');


                    // Lines whose first field matches no case are skipped without effect.
                    switch (DatosRenglon[0])
                    {
                        case "DOC":
                            DOC_DocRegId = DatosRenglon[0];
                            DOC_DocPipId = DatosRenglon[1];
                            DOC_DocFunCode = DatosRenglon[2];
                            DOC_DocDocId = DatosRenglon[3];
                            DOC_DocDateTime = DatosRenglon[4];
                            DOC_DocReqId = DatosRenglon[5];
                            // An empty request id is stored as null rather than an empty string
                            // before it is passed to TextoSql for the header insert.
                            if (DatosRenglon[5].Trim() == "")
                            {
                                DOC_DocReqId = null;
                            }
                            DOC_DocReqDate = DatosRenglon[6];
                            if (DatosRenglon[6].Trim() == "")
                            {
                                // An empty request date gets this fixed value so the date
                                // reformatting in the header insert always has at least 15
                                // characters to cut.
                                DOC_DocReqDate = "19000101T173842.001Z";
                            }
                            this.linea_truncada = "Paso el Bloque de DOC";
                            break;

                        case "F_R": 
                            F_R_RegId = DatosRenglon[0];
                            F_R_RClassCode = DatosRenglon[1];
                            F_R_RPartnerId = DatosRenglon[2];
                            F_R_RChainCode = DatosRenglon[3];
                            F_R_RPartClassCode = DatosRenglon[4];
                            F_R_RContactName = DatosRenglon[5];
                            F_R_REmail = DatosRenglon[6];
                            F_R_RTelephone = DatosRenglon[7];
                            this.linea_truncada = "Paso el Bloque de F_R";
                            break;

                        case "T_R": 
                            T_R_RegId = DatosRenglon[0];
                            T_R_RClassCode = DatosRenglon[1];
                            T_R_RPartnerId = DatosRenglon[2];
                            T_R_RChainCode = DatosRenglon[3];
                            T_R_RPartClassCode = DatosRenglon[4];
                            T_R_RContactName = DatosRenglon[5];
                            T_R_REmail = DatosRenglon[6];
                            T_R_RTelephone = DatosRenglon[7];
                            this.linea_truncada = "Paso el Bloque de T_R";
                            break;

                        case "S_F": 
                            S_F_RegId = DatosRenglon[0];
                            S_F_SPartnerCode = DatosRenglon[1];
                            S_F_SBusinessName = DatosRenglon[2];
                            S_F_STpAccount = DatosRenglon[3];
                            S_F_STpLocation = DatosRenglon[4];
                            this.linea_truncada = "Paso el Bloque de S_F";
                            break;

                        case "S_T": 
                            S_T_RegId = DatosRenglon[0];
                            S_T_SClassCode = DatosRenglon[1];
                            S_T_SPartName = DatosRenglon[2];
                            S_T_SLocationCode = DatosRenglon[3];
                            S_T_SLocation = DatosRenglon[4];
                            this.linea_truncada = "Paso el Bloque de S_T";
                            break;

                        case "SOR": 
                            SOR_RegId = DatosRenglon[0];
                            SOR_SOROrderNumber = DatosRenglon[1];
                            SOR_SOROrderDate = DatosRenglon[2];
                            SOR_SOROrderStatus = DatosRenglon[3];
                            SOR_SORDocumentReference = DatosRenglon[4];
                            SOR_SORRequestingOrder = DatosRenglon[5];
                            SOR_SORMerged = DatosRenglon[6];
                            SOR_SORDutyPaid = DatosRenglon[7];
                            SOR_SORRoutingInformation = DatosRenglon[8];
                            SOR_SOROrderReason = DatosRenglon[9];
                            this.linea_truncada = "Paso el Bloque de SOR";
                            break;

                        case "SLI": 
                            SLI_SLIRegId = DatosRenglon[0];
                            SLI_SLILineNumber = DatosRenglon[1];
                            SLI_SLIClassificationCode = DatosRenglon[2];
                            SLI_SLIProductIdentification = DatosRenglon[3];
                            SLI_SLIUnit = DatosRenglon[4];
                            SLI_SLIHazardous = DatosRenglon[5];
                            SLI_SLIQuantityRequested = DatosRenglon[6];
                            SLI_SLIQuantityConfirmed = DatosRenglon[7];
                            SLI_SLIOrderStatus = DatosRenglon[8];
                            SLI_SLIOrderReason = DatosRenglon[9];
                            this.linea_truncada = "Paso el Bloque de SLI";



                            // Only the first SLI line reaches this block, because iCabeceras is
                            // incremented after the attempt whether or not the insert succeeds.
                            if (iCabeceras == 0)
                            {
                                this.linea_truncada = "Esta Armando el Query con datos de archivo";
                                // Looks up the warehouse from the first three characters of
                                // S_F_STpLocation, so that value needs at least three characters
                                // or Substring throws. If no row matches, the select assigns
                                // nothing and @almacen stays NULL.
                                Sinserta = "declare @almacen int; select @almacen=isnull(almacen,0) from almacen where descripcion = '" + TextoSql(S_F_STpLocation.Substring(0, 3)) + "';" ;
                                // The new header id is the current maximum plus one, or 1 when the
                                // table is empty, computed in the same batch as the insert.
                                Sinserta +=  "declare @max numeric; select @max=isnull(MAX(Id_B2B_3B12_Cab),0)+1 from B2B_3B12CAB;insert into B2B_3B12CAB (";
                                Sinserta += "Id_B2B_3B12_Cab,almacen,C3B12_DocRegId,C3B12_DocPipId,C3B12_DocFunCode,C3B12_DocDocId,C3B12_DocDateTime,";
                                Sinserta += "C3B12_DocReqId,C3B12_DocReqDate,C3B12_F_RRegId,C3B12_F_RClassCode,C3B12_F_RPartnerId,";
                                Sinserta += "C3B12_F_RChainCode,C3B12_F_RPartClassCode,C3B12_F_RContactName,C3B12_F_REmail,C3B12_F_RTelephone,";
                                Sinserta += "C3B12_T_RRegId,C3B12_T_RClassCode,C3B12_T_RPartnerId,C3B12_T_RChainCode,C3B12_T_RPartClassCode,";
                                Sinserta += "C3B12_T_RContactName,C3B12_T_REmail,C3B12_T_RTelephone,C3B12_S_FRegId,C3B12_S_FPartnerCode,";
                                Sinserta += "C3B12_S_FBusinessName,C3B12_S_FTpAccount,C3B12_S_FTpLocation,C3B12_S_TRegId,C3B12_S_TClassCode,";
                                Sinserta += "C3B12_S_TPartName,C3B12_S_TLocationCode,C3B12_S_TLocation,C3B12_SORRegId,C3B12_SOROrderNumber,";
                                Sinserta += "C3B12_SOROrderDate,C3B12_SOROrderStatus,C3B12_SORDocumentReference,C3B12_SORRequestingOrder,C3B12_SORMerged,";
                                Sinserta += "C3B12_SORDutyPaid,C3B12_SORRoutingInformation,C3B12_SOROrderReason,C3B12_In )";
                                Sinserta += " values( ";
                                // Turns the yyyyMMddTHHmmss form into yyyyMMdd HH:mm:ss. With the
                                // default value: Replace gives "19000101 173842.001Z",
                                // Substring(0, 15) gives "19000101 173842", and the two inserts at
                                // 11 and 14 give "19000101 17:38:42". Inputs shorter than 15
                                // characters throw.
                                Sinserta += "@max,@almacen,'" + TextoSql(DOC_DocRegId) + "','" + TextoSql(DOC_DocPipId) + "','" + TextoSql(DOC_DocFunCode) + "','" + TextoSql(DOC_DocDocId) + "','" + TextoSql(DOC_DocDateTime.Replace("T", " ").Substring(0, 15).Insert(11, ":").Insert(14, ":"))  + "','";
                                Sinserta += TextoSql(DOC_DocReqId) + "','" + TextoSql(DOC_DocReqDate.Replace("T", " ").Substring(0, 15).Insert(11, ":").Insert(14, ":")) + "','";

                                Sinserta += TextoSql(F_R_RegId) + "','" + TextoSql(F_R_RClassCode) + "','" + TextoSql(F_R_RPartnerId) + "','";
                                Sinserta += TextoSql(F_R_RChainCode) + "','" + TextoSql(F_R_RPartClassCode) + "','" + TextoSql(F_R_RContactName) + "','";
                                Sinserta += TextoSql(F_R_REmail) + "','" + TextoSql(F_R_RTelephone) + "','";

                                Sinserta += TextoSql(T_R_RegId) + "','" + TextoSql(T_R_RClassCode) + "','" + TextoSql(T_R_RPartnerId) + "','";
                                Sinserta += TextoSql(T_R_RChainCode) + "','" + TextoSql(T_R_RPartClassCode) + "','" + TextoSql(T_R_RContactName) + "','";
                                Sinserta += TextoSql(T_R_REmail) + "','" + TextoSql(T_R_RTelephone) + "','";

                                Sinserta += TextoSql(S_F_RegId) + "','" + TextoSql(S_F_SPartnerCode) + "','" + TextoSql(S_F_SBusinessName) + "','";
                                Sinserta += TextoSql(S_F_STpAccount) + "','" + TextoSql(S_F_STpLocation) + "','";

                                Sinserta += TextoSql(S_T_RegId) + "','" + TextoSql(S_T_SClassCode) + "','" + TextoSql(S_T_SPartName) + "','";
                                Sinserta += TextoSql(S_T_SLocationCode) + "','" + TextoSql(S_T_SLocation) + "','";

                                Sinserta += TextoSql(SOR_RegId) + "','" + TextoSql(SOR_SOROrderNumber) + "','" + TextoSql(SOR_SOROrderDate.Replace("T", " ").Substring(0, 15).Insert(11, ":").Insert(14, ":")) + "','";
                                Sinserta += TextoSql(SOR_SOROrderStatus) + "','" + TextoSql(SOR_SORDocumentReference) + "','" + TextoSql(SOR_SORRequestingOrder) + "','";
                                Sinserta += TextoSql(SOR_SORMerged) + "','" + TextoSql(SOR_SORDutyPaid) + "','" + TextoSql(SOR_SORRoutingInformation) + "','";
                                // C3B12_In is always written as the number 1, and it is the last
                                // column, so the value list ends here without a closing quote.
                                Sinserta += TextoSql(SOR_SOROrderReason) + "',1";
                                Sinserta += ")";
                                this.linea_truncada = "Armo el Query con los Datos del Archivo";


                                // The statement is logged through Bitacora before
                                // ReemplazaCaractersNoPermitidos is applied, so the log shows the
                                // text as it was built rather than as it was executed.
                                this.Bitacora(Sinserta);
                                oPers.Sentencia = this.ReemplazaCaractersNoPermitidos(Sinserta);
                                // A failed header insert leaves RecibioCab false. Since iCabeceras
                                // still advances, no retry happens, and every SLI line then takes
                                // the else branch that marks the detail as not received.
                                if (oPers.GuardaCab(con, tx))
                                {
                                    RecibioCab = true;
                                }

                                // This progress note is set whether or not GuardaCab succeeded.
                                this.linea_truncada = "Paso Correctamente el Query de Insertado de Cabecera";
                                iCabeceras++;

                            }

                            // verificacion del Insertado de detalle
                            if (RecibioCab)
                            {
                                this.linea_truncada = "Entro a Armar el Query con datos del Detalle";

                                // The detail is tied to whatever header id is highest when it
                                // runs, which is expected to be the header inserted earlier in
                                // this same transaction.
                                Sinserta = "declare @maxcab numeric;select @maxcab=isnull(MAX(Id_B2B_3B12_CAB),0) from B2B_3B12CAB;";
                                // Each detail id is the current detail maximum plus one, computed
                                // in the same batch as the insert.
                                Sinserta += "declare @maxdet numeric;select @maxdet=isnull(MAX(Id_B2B_3B12_det),0)+1 from B2B_3B12det;insert into B2B_3B12DET (";
                                Sinserta += "id_b2b_3B12_det,id_b2b_3B12_cab,";
                                Sinserta += "D3B12_SLIRegId,D3B12_SLILineNumber,D3B12_SLIClassificationCode,";
                                Sinserta += "D3B12_SLIProductIdentification,D3B12_SLIUnit,";
                                Sinserta += "D3B12_SLIHazardous,D3B12_SLIQuantityRequested,D3B12_SLIQuantityConfirmed,D3B12_SLIOrderStatus,D3B12_SLIOrderReason ) ";
                                Sinserta += "values(@maxdet,@maxcab,'";

                                Sinserta += TextoSql(SLI_SLIRegId) + "','" + TextoSql(SLI_SLILineNumber) + "','" + TextoSql(SLI_SLIClassificationCode) + "','";
                                Sinserta += TextoSql(SLI_SLIProductIdentification) + "','" + TextoSql(SLI_SLIUnit) + "','";
                                Sinserta += TextoSql(SLI_SLIHazardous) + "','" + TextoSql(SLI_SLIQuantityRequested) + "','" + TextoSql(SLI_SLIQuantityConfirmed) + "','";
                                Sinserta += TextoSql(SLI_SLIOrderStatus) + "','" + TextoSql(SLI_SLIOrderReason) + "' ";
                                    Sinserta += ")";

                                this.linea_truncada = "Paso el armado de datos del Detalle";

                                this.Bitacora(Sinserta);
                                oPers.Sentencia = this.ReemplazaCaractersNoPermitidos(Sinserta);


                                // RecibioDet reflects the last SLI record; FalloDet keeps any
                                // earlier failed detail insert.
                                if (!oPers.GuardaDet(con, tx))
                                {
                                    RecibioDet = false;
                                    FalloDet = true;
                                }
                                else
                                {
                                    RecibioDet = true;
                                    i = 0;
                                    this.linea_truncada = "Paso correctamente el insertado del Detalle";

                                }
                            }
                            else
                            {
                                // Without a stored header no detail insert is tried, which makes
                                // the check after the loop fail and roll back.
                                RecibioDet = false;
                            }
                            break;
                    }//fin de switch

                }//fin de while


                reader2.Close();

                // With no SLI lines, or any failed detail insert, the method rolls back and returns
                // false before the file name is stored and before the confirmation procedure runs.
                if (!RecibioDet || FalloDet)
                {
                    tx.Rollback();
                    // The finally block still closes the connection on this early return.
                    return false;
                }

                //primero armamos el query para sacar el Cab donde se inserto
                string sIdCab = "-1";
                // The most recent header for the order number is located by sorting on the id in
                // descending order. If none is found, sIdCab stays -1 and the update below
                // matches no row.
                oPers.Sentencia = "select top 1 id_B2B_3B12_Cab  from B2B_3B12Cab  where  C3B12_SOROrderNumber=  '" + SOR_SOROrderNumber.Trim().Replace("'", "''") + "' order by 1 desc";
                DataSet rsx = oPers.Muestra(tx, con);
                if (rsx.Tables[0].Rows.Count > 0)
                {
                    sIdCab = rsx.Tables[0].Rows[0]["id_B2B_3B12_Cab"].ToString();
                }

                // Records the translated text file path on the header row selected above; single
                // quotes in the path are doubled so the literal stays intact.
                Sinserta = "update B2B_3B12CAB set C3B12_Archivo = '" + Pathdsk.Replace("'", "''") + "'";
                Sinserta += "where id_B2B_3B12_Cab =" + sIdCab;
                oPers.Sentencia = Sinserta;
                // The update is run through Muestra and its returned data is ignored.
                oPers.Muestra(tx,con);

                String des_archivoSalida = "";
                // The procedure receives the order number as a quoted string, with single quotes
                // doubled, and this.Entidad appended unquoted as the second argument.
                oPers.Sentencia = "sp_b2b3b12_Calranex_FHL_Orden '" + SOR_SOROrderNumber.Trim().Replace("'", "''") + "'," + this.Entidad;
                rDs = oPers.Muestra(tx, con);
		
		        // When the procedure returns more than one result table, the first cell of the
		        // second table decides: "0" or "100" sets RecibioC to true. Otherwise a "15" in
		        // the first table throws, and any other code leaves RecibioC false, so the
		        // transaction is still committed and false is returned.
		        if (rDs.Tables.Count > 1)
                {
                    if (rDs.Tables[1].Rows[0][0].ToString() == "0")
                    {                        
                        RecibioC = true;
                    }
                        else
                    {
                        if (rDs.Tables[1].Rows[0][0].ToString() == "100")
                        {
                            RecibioC = true;
                        }
                    else if (rDs.Tables[0].Rows[0][0].ToString() == "15")
                        {
                            RecibioC = false;
                            throw new InvalidDataException();
                        }
                    }
                }
                else
                {
                    // With a single result table, "0" counts as received and a message is sent
                    // inside the transaction before the commit; any other value throws and ends in
                    // rollback.
                    if (rDs.Tables[0].Rows[0][0].ToString() == "0")
                    {
                        this.linea_truncada = "Se recibio";
                        RecibioC = true;

                        this.EnviaMensaje(this.Archivo, this.linea_truncada, con, tx);

                    }
                    else
                    {
                        RecibioC = false;
                        throw new InvalidDataException();
                    }
                }

                // Commit is reached only when the procedure's code did not throw, so the header,
                // detail and file path writes are kept together or not at all.
                tx.Commit();




                return RecibioC;
            }
            catch (Exception ex)
            {
                // Every exception inside the try block, including the InvalidDataException thrown
                // for rejected procedure codes and any parsing error, rolls back all inserts made
                // for this file.
                tx.Rollback();
                // The exception text is joined with the last progress note in linea_truncada,
                // which names the last step reached, and the result is kept in MensajeError and
                // sent through EnviaMensaje.
                mensajes = ex.Message + "\n" + this.linea_truncada;
                RecibioC = false;
                MensajeError = mensajes;
                string esSQL = "3B12 Lectura de Archivo";
                EnviaMensaje(this.Archivo, mensajes, con, tx);
            }
            finally
            {
                // Closes the connection on every exit from the try block, including the early
                // return after a failed detail check and the normal return after commit.
                con.Close();
            }

            // Reached only after the catch block, where RecibioC has been set to false.
            return RecibioC;
        }

    }
}
