/*
 * Loads one inbound 3B12 order-confirmation file into the database inside a single SQL
 * transaction, then sends an acceptance or cancellation message. The method reads folder paths
 * from the parameter table and has the ATEB translator turn the XML into a pipe-delimited text
 * file. It then reads that file line by line, and the first field of each line picks which group
 * of local variables it fills. On the first SLI line it inserts one B2B_3B12CAB header from the
 * values gathered so far, and every SLI line adds one B2B_3B12DET row. The shared `oPers` helper
 * runs each statement: its `Sentencia` is overwritten before every `Muestra`, `GuardaCab` or
 * `GuardaDet` call, always with the same connection and transaction.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace PelvaVia
{
    public partial class Persistencia : clsFHL_LecturaXML
    {
        #region Metodo para la 3B12
        /// <summary>
        /// Returns true only when the header, every detail row and the follow-up message steps all
        /// succeed and the transaction commits. It returns false on an early failure (file not
        /// obtained, translation failed), when no detail row was saved, or when any exception is
        /// caught; every one of these paths rolls back first. `Archivo`, `Servidor` and `BaseDatos`
        /// must be set on the instance before the call.
        /// </summary>
        public bool proc3B12_con()
        {
            IDbTransaction DbTrans;
            int Transmision = 0;
            // The server and database come from instance fields and the credentials from the
            // `UsuarioBaseDatos` and `ContrasenaBaseDatos` app settings; the values are
            // concatenated inside single quotes.
            string sCadenaConexion = "server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + BaseDatos + "'";
            IDbConnection DbConn = new SqlConnection(sCadenaConexion);
            DbConn.Open();
            // Every query below passes this transaction, so the header, the details and the
            // cancellation procedure are committed or rolled back together.
            DbTrans = DbConn.BeginTransaction();
            string incidencia = "";
            // `linea_truncada` is a progress marker overwritten at each stage; the catch block
            // appends its last value to the exception text to show how far processing got.
            linea_truncada = "Obtendra el archivo: " + Archivo + " para procesar";
            // If the file can't be obtained, the reason is reported through `EnviaMensaje` while
            // the transaction is still open, and then it is rolled back and the connection closed
            // before returning false.
            if (!ObtieneArchivoaProcesar(Archivo))
            {
                linea_truncada = linea_truncada + "No copio el archivo: " + Archivo + " para procesar, por ";
                mensajes = linea_truncada;
                EnviaMensaje(Archivo, mensajes, DbConn, DbTrans);
                DbTrans.Rollback();
                DbConn.Close();
                DbTrans = null;
                DbConn = null;
                return false;
            }
            linea_truncada = "Copio el archivo: " + Archivo + " para procesar";
            
            // The helper is pointed at the same server and database as this connection before it
            // runs any statement.
            oPers.BaseDatos = BaseDatos;
            oPers.Servidor = Servidor;
            bool Procesado = false;
            DataSet oDsPRe = null;
            // `ID_b2b_rcv` gives the folder holding the received XML, and `ID_b2b_in` gives the
            // folder where the translated text file is written; both reads take the first column
            // of the first row, so each parameter must exist.
            oPers.Sentencia = "Select pag_valor from fh_gestion..FH_gestionparametro where pag_parametro= 'ID_b2b_rcv' ";
            DataSet parametro3 = oPers.Muestra(DbTrans, DbConn);
            ruta_archivos_xml = parametro3.Tables[0].Rows[0][0].ToString().Trim();
            oPers.Sentencia = "Select pag_valor from fh_gestion..FH_gestionparametro where pag_parametro= 'ID_b2b_in' ";
            DataSet parametro4 = oPers.Muestra(DbTrans, DbConn);
            ruta_destino_txt = parametro4.Tables[0].Rows[0][0].ToString().Trim();
            // The translator runs the `3B12Con` map on the XML file and writes its output to
            // `FileNameResponse`; that output is the pipe-delimited file read below.
            ATEB.Traductor.CallTraduction callTraduc = new ATEB.Traductor.CallTraduction();
            callTraduc.MapsPath = @"C:\proyectos\Calranex\Maps\CALRANEX";
            // `Replace` changes every "xml" in the name, so "orden.xml" becomes "orden.txt" in the
            // destination folder.
            callTraduc.FileNameResponse = ruta_destino_txt.Trim() + "\\" + Archivo.Replace("xml", "txt");
            // A failed translation is reported, rolled back and returns false before any row is
            // written.
            if (!callTraduc.RunTraduction("CALRANEX", "FHLogistica", "3B12Con", ruta_archivos_xml.Trim() + "\\" + Archivo))
            {
                linea_truncada = "Error al traducir el archivo xml";
                EnviaMensaje(Archivo, linea_truncada, DbConn, DbTrans);
                DbTrans.Rollback();
                DbConn.Close();
                return false;
            }

            // `Maximo` makes the header insert happen once per file, `Inserto` records whether it
            // succeeded, `Actualizar` holds the outcome of the latest detail insert, and
            // `FalloDetalle` stays true once any detail insert fails.
            int Maximo = 0;
            bool Inserto = false;
            bool Actualizar = false;
            bool FalloDetalle = false;
            String[] Cadena_Detalle;
            string DOC = "";
            System.String linea = "";
            string f_r = "";
            string sDocFunCode = "";
            string sDocDocId = "";
            string sDocDateTime = "";
            string sDocReqId = "";
            string sDocReqDate = "";
            string sF_RRegId = "";
            string sF_RClassCode = "";
            string sF_RPartnerId = "";
            string sF_RChainCode = "";
            string T_R = "";
            string sF_RPartClassCode = "";
            string sF_RContactName = "";
            string sF_REmail = "";
            string sF_RTelephone = "";
            string sT_RRegId = "";
            string sT_RClassCode = "";
            string sT_RPartnerId = "";
            string sT_RChainCode = "";
            string S_F = "";
            string sT_RPartClassCode = "";
            string sT_RContactName = "";
            string sT_REmail = "";
            string sT_RTelephone = "";
            string sS_FRegId = "";
            string S_T = "";
            string sS_FPartnerCode = "";
            string sS_FBusinessName = "";
            string sS_FTpAccount = "";
            string sS_FTpLocation = "";
            string sS_TRegId = "";
            string SOR = "";
            string sS_TClassCode = "";
            string sS_TPartName = "";
            string sS_TLocationCode = "";
            string sS_TLocation = "";
            string sSORRegId = "";
            string sSOROrderNumber = "";
            string sSOROrderStatus = "";
            string sSOROrderDate = "";
            string sSORDocumentReference = "";
            string sSORRequestingOrder = "";
            string SLI = "";
            string sSORMerged = "";
            string A039 = "";
            string sSORDutyPaid = "";
            string sSORRoutingInformation = "";
            string sSLIRegId = "";
            string sSLILineNumber = "";
            string sSLIQuantityConfirmed = "";
            string sSLIOrderStatus = "";
            string sSLIOrderReason = "";
            string sSLIClassificationCode = "";
            string sSLIProductIdentification = "";
            string sSLIQuantityRequested = "";
            string sSLIUnit = "";
            string sSLIHazardous = "";
            string sSOROrderReason = "";
            try
            {
                linea_truncada = "Entro a base de Datos para obtener la carpeta origen";
               
                // This reads the same `ID_b2b_in` parameter again, this time into `CarpetaOrigen`,
                // and the field is only assigned when a row comes back.
                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_in'";
                oDsPRe = oPers.Muestra(DbTrans, DbConn);
                linea_truncada = "Se realizo primer Query de parametro";
                if (oDsPRe.Tables[0].Rows.Count > 0)
                {
                    CarpetaOrigen = oDsPRe.Tables[0].Rows[0][0].ToString().Trim();
                }
                // The file read here is the translator's output, not the original XML.
                System.String Archivos = callTraduc.FileNameResponse;
                linea_truncada = "Obtuvo el parametro de carpeta y nombre de archivo";
                StreamReader archivo3B12 = System.IO.File.OpenText(Archivos);
                linea_truncada = "Abrio el Archivo";
                while ((linea = archivo3B12.ReadLine()) != null)
                {
                    // Each line is split on '|', and field 0 is the record tag. A line with fewer
                    // fields than its case reads throws `IndexOutOfRangeException`, which the
                    // catch block turns into a rollback.
                    Cadena_Detalle = linea.Split('|');

                    // Lines whose tag matches no case are skipped. Values from DOC, F_R, T_R, S_F,
                    // S_T and SOR lines persist across iterations, so those lines must come before
                    // the first SLI line to reach the header.
                    switch (Cadena_Detalle[0])
                    {
                        case "DOC":
                            DOC = Cadena_Detalle[0];
                            f_r = Cadena_Detalle[1];
                            sDocFunCode = Cadena_Detalle[2];
                            sDocDocId = Cadena_Detalle[3];
                            sDocDateTime = Cadena_Detalle[4];
                            sDocReqId = Cadena_Detalle[5];
                            // A blank requester id becomes null, which `EscapaTexto` later writes
                            // as an empty string.
                            if (Cadena_Detalle[5].Trim() == "")
                            {
                                sDocReqId = null;
                            }
                            sDocReqDate = Cadena_Detalle[6];
                            // A blank requester date is replaced by a fixed timestamp in the same
                            // shape, so the later `Substring`/`Insert` formatting still has at
                            // least 15 characters to work on.
                            if (Cadena_Detalle[6].Trim() == "")
                            {
                                sDocReqDate = "19000101T173842.001Z";
                            }
                            linea_truncada = "Paso el Bloque de DOC";
                            break;
                        case "F_R":
                            // Field 0 is stored as the RegId in this case and in the cases below,
                            // so those columns hold the tag text itself, e.g. "F_R".
                            sF_RRegId = Cadena_Detalle[0];
                            sF_RClassCode = Cadena_Detalle[1];
                            sF_RPartnerId = Cadena_Detalle[2];
                            sF_RChainCode = Cadena_Detalle[3];
                            sF_RPartClassCode = Cadena_Detalle[4];
                            sF_RContactName = Cadena_Detalle[5];
                            sF_REmail = Cadena_Detalle[6];
                            sF_RTelephone = Cadena_Detalle[7];
                            linea_truncada = "Paso el Bloque de F_R";
                            break;
                        case "T_R":
                            sT_RRegId = Cadena_Detalle[0];
                            sT_RClassCode = Cadena_Detalle[1];
                            sT_RPartnerId = Cadena_Detalle[2];
                            sT_RChainCode = Cadena_Detalle[3];
                            sT_RPartClassCode = Cadena_Detalle[4];
                            sT_RContactName = Cadena_Detalle[5];
                            sT_REmail = Cadena_Detalle[6];
                            sT_RTelephone = Cadena_Detalle[7];
                            linea_truncada = "Paso el Bloque de T_R";
                            break;
                        case "S_F":
                            sS_FRegId = Cadena_Detalle[0];
                            sS_FPartnerCode = Cadena_Detalle[1];
                            sS_FBusinessName = Cadena_Detalle[2];
                            sS_FTpAccount = Cadena_Detalle[3];
                            sS_FTpLocation = Cadena_Detalle[4];
                            linea_truncada = "Paso el Bloque de S_F";
                            break;
                        case "S_T":
                            sS_TRegId = Cadena_Detalle[0];
                            sS_TClassCode = Cadena_Detalle[1];
                            sS_TPartName = Cadena_Detalle[2];
                            sS_TLocationCode = Cadena_Detalle[3];
                            sS_TLocation = Cadena_Detalle[4];
                            linea_truncada = "Paso el Bloque de S_T";
                            break;
                        case "SOR":
                            sSORRegId = Cadena_Detalle[0];
                            sSOROrderNumber = Cadena_Detalle[1];
                            sSOROrderDate = Cadena_Detalle[2];
                            sSOROrderStatus = Cadena_Detalle[3];
                            sSORDocumentReference = Cadena_Detalle[4];
                            sSORRequestingOrder = Cadena_Detalle[5];
                            sSORMerged = Cadena_Detalle[6];
                            sSORDutyPaid = Cadena_Detalle[7];
                            sSORRoutingInformation = Cadena_Detalle[8];
                            sSOROrderReason = Cadena_Detalle[9];
                            linea_truncada = "Paso el Bloque de SOR";
                            break;
                        case "SLI":
                            sSLIRegId = Cadena_Detalle[0];
                            sSLILineNumber = Cadena_Detalle[1];
                            sSLIClassificationCode = Cadena_Detalle[2];
                            sSLIProductIdentification = Cadena_Detalle[3];
                            sSLIUnit = Cadena_Detalle[4];
                            sSLIHazardous = Cadena_Detalle[5];
                            sSLIQuantityRequested = Cadena_Detalle[6];
                            sSLIQuantityConfirmed = Cadena_Detalle[7];
                            sSLIOrderStatus = Cadena_Detalle[8];
                            sSLIOrderReason = Cadena_Detalle[9];
                            linea_truncada = "Paso el Bloque de SLI";

                            // The header is built only on the first SLI line. It uses whatever
                            // header fields were read before it; header lines that come after that
                            // point are not saved.
                            if (Maximo == 0)
                            {
                                linea_truncada = "Esta Armando el Query con datos de archivo";
                                // The warehouse id is looked up by the first three characters of
                                // the ship-from location, so that value must have at least three
                                // characters or `Substring` throws.
                                Sinserta = "declare @almacen int; select @almacen=isnull(almacen,0) from almacen " +
                                    "where descripcion = '" + EscapaTexto(sS_FTpLocation.Substring(0, 3)) + "';";

                                // The new header id is the current maximum plus one: with a
                                // highest id of 41 it becomes 42, and with an empty table it
                                // becomes 1.
                                Sinserta += "declare @max numeric; select @max=isnull(MAX(Id_B2B_3B12_Cab),0)+1 from B2B_3B12CAB;" +
                                                "insert into B2B_3B12CAB (";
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
                                // Dates are reshaped from the form AAAAMMDDThhmmss... by turning T
                                // into a space, keeping the first 15 characters "AAAAMMDD hhmmss",
                                // and inserting ':' at positions 11 and 14, which gives "AAAAMMDD
                                // hh:mm:ss".
                                Sinserta += "@max,@almacen,'" + EscapaTexto(DOC) + "','" + EscapaTexto(f_r) + "','" + EscapaTexto(sDocFunCode) + "','" +
                                                EscapaTexto(sDocDocId) + "','" + EscapaTexto(sDocDateTime.Replace("T", " ").Substring(0, 15).Insert(11, ":").Insert(14, ":")) + "','";
                                Sinserta += EscapaTexto(sDocReqId) + "','" + EscapaTexto(sDocReqDate.Replace("T", " ").Substring(0, 15).Insert(11, ":").Insert(14, ":")) + "','";
                                Sinserta += EscapaTexto(sF_RRegId) + "','" + EscapaTexto(sF_RClassCode) + "','" + EscapaTexto(sF_RPartnerId) + "','";
                                Sinserta += EscapaTexto(sF_RChainCode) + "','" + EscapaTexto(sF_RPartClassCode) + "','" + EscapaTexto(sF_RContactName) + "','";
                                Sinserta += EscapaTexto(sF_REmail) + "','" + EscapaTexto(sF_RTelephone) + "','";
                                Sinserta += EscapaTexto(sT_RRegId) + "','" + EscapaTexto(sT_RClassCode) + "','" + EscapaTexto(sT_RPartnerId) + "','";
                                Sinserta += EscapaTexto(sT_RChainCode) + "','" + EscapaTexto(sT_RPartClassCode) + "','" + EscapaTexto(sT_RContactName) + "','";
                                Sinserta += EscapaTexto(sT_REmail) + "','" + EscapaTexto(sT_RTelephone) + "','" + EscapaTexto(sS_FRegId) + "','" + EscapaTexto(sS_FPartnerCode) + "','";
                                Sinserta += EscapaTexto(sS_FBusinessName) + "','" + EscapaTexto(sS_FTpAccount) + "','" + EscapaTexto(sS_FTpLocation) + "','" + EscapaTexto(sS_TRegId) + "','";
                                Sinserta += EscapaTexto(sS_TClassCode) + "','" + EscapaTexto(sS_TPartName) + "','" + EscapaTexto(sS_TLocationCode) + "','" + EscapaTexto(sS_TLocation) + "','";
                                Sinserta += EscapaTexto(sSORRegId) + "','" + EscapaTexto(sSOROrderNumber) + "','" + EscapaTexto(sSOROrderDate.Replace("T", " ").Substring(0, 15).Insert(11, ":").Insert(14, ":")) + "','";
                                Sinserta += EscapaTexto(sSOROrderStatus) + "','" + EscapaTexto(sSORDocumentReference) + "','" + EscapaTexto(sSORRequestingOrder) + "','";
                                Sinserta += EscapaTexto(sSORMerged) + "','" + EscapaTexto(sSORDutyPaid) + "','";
                                // The trailing literal 1 fills `C3B12_In`; every other value is
                                // quoted text passed through `EscapaTexto`.
                                Sinserta += EscapaTexto(sSORRoutingInformation) + "','" + EscapaTexto(sSOROrderReason) + "',1";
                                Sinserta += ")";

                                linea_truncada = "Armo el Query con los Datos del Archivo";
                                // The raw statement is logged before
                                // `ReemplazaCaractersNoPermitidos` transforms it, so the log shows
                                // the text prior to that call.
                                Bitacora(Sinserta);
                                oPers.Sentencia = ReemplazaCaractersNoPermitidos(Sinserta);
                                // `Maximo` is incremented whether or not the insert succeeds, so a
                                // failed header is not retried. In that case `Inserto` stays false
                                // and every detail line is skipped.
                                if (oPers.GuardaCab(DbConn, DbTrans))
                                {
                                    Inserto = true;
                                }
                                linea_truncada = "Paso Correctamente el Query de Insertado de Cabecera";
                                Maximo++;
                            }
                            if (Inserto)
                            {
                                linea_truncada = "Entro a Armar el Query con datos del Detalle";
                                // Each detail row is attached to the highest header id in the
                                // table at that moment, and its own id is the highest detail id
                                // plus one.
                                Sinserta = "declare @maxcab numeric;" +
                                    "select @maxcab=isnull(MAX(Id_B2B_3B12_CAB),0) from B2B_3B12CAB;";
                                Sinserta += "declare @maxdet numeric;" +
                                    "select @maxdet=isnull(MAX(Id_B2B_3B12_det),0)+1 from B2B_3B12det;insert into B2B_3B12DET (" +
                                    "id_b2b_3B12_det,id_b2b_3B12_cab,";
                                Sinserta += "D3B12_SLIRegId,D3B12_SLILineNumber,D3B12_SLIClassificationCode,";
                                Sinserta += "D3B12_SLIProductIdentification,D3B12_SLIUnit,";
                                Sinserta += "D3B12_SLIHazardous,D3B12_SLIQuantityRequested,D3B12_SLIQuantityConfirmed,D3B12_SLIOrderStatus,D3B12_SLIOrderReason ) ";
                                Sinserta += "values(@maxdet,@maxcab,'" + EscapaTexto(sSLIRegId) + "','" + EscapaTexto(sSLILineNumber) + "','" + EscapaTexto(sSLIClassificationCode) + "',";
                                Sinserta += "'" + EscapaTexto(sSLIProductIdentification) + "','" + EscapaTexto(sSLIUnit) + "',";
                                Sinserta += "'" + EscapaTexto(sSLIHazardous) + "','" + EscapaTexto(sSLIQuantityRequested) + "','" + EscapaTexto(sSLIQuantityConfirmed) + "',";
                                Sinserta += "'" + EscapaTexto(sSLIOrderStatus) + "','" + EscapaTexto(sSLIOrderReason) + "' ";
                                Sinserta += ")";

                                linea_truncada = "Paso el armado de datos del Detalle";
                                Bitacora(Sinserta);
                                oPers.Sentencia = ReemplazaCaractersNoPermitidos(Sinserta);
                                // One failed detail sets `FalloDetalle` for good, so a later
                                // successful detail cannot reset `Actualizar` into a commit.
                                if (!oPers.GuardaDet(DbConn, DbTrans))
                                {
                                    Actualizar = false;
                                    FalloDetalle = true;
                                }
                                else
                                {
                                    Actualizar = true;
                                    Transmision = 0;
                                    linea_truncada = "Paso correctamente el insertado del Detalle";
                                }
                            }
                            else
                            {
                                // With no saved header, the detail is not written and the file is
                                // headed for rollback.
                                Actualizar = false;
                            }
                            break;

                    }
                }
                archivo3B12.Close();

                // The commit path needs at least one SLI line with a saved header and no failed
                // detail; a file without SLI lines also ends here with false. The `finally` block
                // still closes the connection after this return.
                if (!Actualizar || FalloDetalle)
                {
                    DbTrans.Rollback();
                    return false;
                }

                string result = "";
                // The order number has its quotes doubled before it is concatenated into the
                // lookup. `incidencia` stays empty when no row matches.
                oPers.Sentencia = "select id_incidencia from fh_gestion..fh_incidencia " +
                    " where  Inc_Identificador='" + sSOROrderNumber.Trim().Replace("'", "''") + "' and id_entidad=173";
                DataSet ds = oPers.Muestra(DbTrans, DbConn);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    incidencia = ds.Tables[0].Rows[0]["id_incidencia"].ToString();
                }
                linea_truncada = "Se recibio";
                
                // Only a trimmed status exactly equal to "Accepted" counts as acceptance. Any
                // other value, including an empty one, takes the cancellation branch.
                if (sSOROrderStatus.Trim() == "Accepted")
                {
                    // The order number is stored on the instance before `EnviaMensaje` runs, in
                    // both branches.
                    this.numero_orden = sSOROrderNumber;

                    this.EnviaMensaje(this.Archivo, "3b12Acept", DbConn, DbTrans);
                    linea_truncada = "Se Ejecuto correctamente el envio de mail de Aceptacion";
                }
                else
                {
                    this.numero_orden = sSOROrderNumber;
                    this.EnviaMensaje(this.Archivo, "3b12Cancel", DbConn, DbTrans);

                    linea_truncada = "Se Ejecuto correctamente el envio de mail de Cancelacion";

                    // On cancellation, `sp_b2b3b14` is executed with the order number, -1 and 1
                    // inside the same transaction, so it is undone if the commit is never reached.
                    oPers.Sentencia = "sp_b2b3b14 '" + sSOROrderNumber.Trim().Replace("'", "''") + "',-1,1";
                    oDsPRe = oPers.Muestra(DbTrans, DbConn);
                }
               
                // `Procesado` is set before `Commit`; if the commit throws, the catch block resets
                // it to false.
                Procesado = true;
                
                DbTrans.Commit();
            }
            catch (Exception e)
            {
                // Any exception from parsing, SQL or messaging rolls back all inserts. The message
                // combines the exception text with the last progress marker, e.g. an index error
                // followed by "Paso el Bloque de SOR" on the next line.
                DbTrans.Rollback();
                mensajes = e.Message + "\n" + linea_truncada;
                Procesado = false;
                this.MensajeError = mensajes;
                string tipoMensaje = "3B12 Lectura de Archivo";
                EnviaMensaje(Archivo, mensajes, DbConn, DbTrans);
            }
            finally
            {
                // Runs on every path out of the try block, including the early `return false`
                // after the rollback.
                DbConn.Close();
            }
            return Procesado;
        }

        /// <summary>
        /// Makes a value usable inside a single-quoted SQL literal by doubling each single quote,
        /// so O'Neil becomes O''Neil; null becomes an empty string instead of throwing.
        /// </summary>
        private static string EscapaTexto(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }
        #endregion
    }
}
