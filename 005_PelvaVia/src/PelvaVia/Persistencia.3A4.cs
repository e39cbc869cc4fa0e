/*
 * Copies an incoming XML file into place, turns it into a pipe-delimited text file with an
 * external translator, and loads that text into a header table and a detail table, all inside one
 * SQL transaction. Proc3A4 drives the whole path in order: it opens the connection and
 * transaction, reads folder parameters through oPers, translates the file, reads it line by line,
 * inserts one header and one detail row per PRO line, sends a status message, and then commits.
 * The shared field linea_truncada records the last step reached so that error messages can show
 * where processing stopped. AgregaParametro binds every inserted value as a VarChar parameter
 * after passing it through ReemplazaCaractersNoPermitidos.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using FENRADEX.Seguridad;
using System.Web.Services.Description;

namespace PelvaVia
{
    public partial class Persistencia: clsFHL_LecturaXML {

        public bool Proc3A4() {
            //proceso para poder obtener el archivo descargado en formato xml y enviarlo a kepler para ser traducido y deberlo convertir a 
            //formato txt el cual servira para que pueda adquirir las instrucciones necesarias y hacer las operaciones realizadas en el webservice
            SqlConnection cnn = null;
            SqlTransaction tran = null;
            int iContador = 0;
            string sTipo = "";
            // Builds the connection string from the Servidor and BaseDatos members and the
            // database user and password app settings, with each value wrapped in single quotes.
            string sCadena = "server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; " + "database='" + BaseDatos + "'";

            bool Acepto = false;

            cnn = new SqlConnection(sCadena);
            // The connection and the transaction opened next are shared by every query, insert,
            // message and stored procedure call below, so the whole file is committed or rolled
            // back as one unit.
            cnn.Open();

            //comienzo de transaccion
            tran = cnn.BeginTransaction();

            // linea_truncada is overwritten at each step; the catch block later appends it to the
            // exception text, so it must keep describing the step just attempted.
            linea_truncada = "Obtendra el archivo: "+Archivo+" para procesar";
            //intentara copiar el archivo correspondiente de la ruta establecida en parametro origen a la ruta destino de los xml
            //y verificara que el proceso se realizo correctamente
            if(ObtieneArchivoaProcesar(Archivo)==false) {
                linea_truncada = linea_truncada +"No copio el archivo: "+ Archivo + " para procesar, por ";

                mensajes = linea_truncada;
                EnviaMensaje(Archivo, mensajes,cnn,tran);
                tran.Rollback();
                cnn.Close();
                tran = null;
                cnn = null;
                return false;
            } else {
                linea_truncada = "Copio el archivo: " + Archivo + " para procesar";
            }

            // Points the helper object at the same server and database; its Muestra calls are
            // given the open transaction and connection, so they run inside this unit of work.
            oPers.BaseDatos = BaseDatos;
            oPers.Servidor = Servidor;

            bool Ok = false;
            DataSet set = null;

            //realiza la busqueda del parametro de la entrada de el archivo a traducir
            oPers.Sentencia = "Select pag_valor from fh_gestion..FH_gestionparametro where pag_parametro= 'ID_b2b_rcv' ";

            DataSet rutaxml = oPers.Muestra(tran,cnn);
            // Takes the first column of the first row as the XML source folder; if the parameter
            // row is missing, this indexing throws before the try block is entered.
            ruta_archivos_xml =  rutaxml.Tables[0].Rows[0][0].ToString().Trim();

            //realiza la busqueda del parametro de salida para el archivo generado
            oPers.Sentencia = "Select pag_valor from fh_gestion..FH_gestionparametro where pag_parametro= 'ID_b2b_in' ";

            DataSet rutatxt = oPers.Muestra(tran,cnn);
            // The text output folder comes from the ID_b2b_in parameter; the same value is read
            // again later into CarpetaOrigen.
            ruta_destino_txt =  rutatxt.Tables[0].Rows[0][0].ToString().Trim();



            ATEB.Traductor.CallTraduction objTraduccion = new ATEB.Traductor.CallTraduction();
            // Folder holding the map definitions that the translator uses to convert the XML
            // layout into the text layout.
            objTraduccion.MapsPath = "C:\\proyectos\\Calranex\\Maps\\CALRANEX";
            //asigna la ruta destino y el nombre que tendra el archivo txt a generar
            objTraduccion.FileNameResponse = ruta_destino_txt.Trim()+"\\"+Archivo.Replace("xml","txt");
            //realiza la traduccion del archivo xml al modo txt con ayuda de el .map creado en kepler
            if (objTraduccion.RunTraduction("CALRANEX", "MiviTec", "3A4Con", ruta_archivos_xml.Trim()+"\\" + Archivo) == false)
            {
                linea_truncada = "Error al traducir el archivo xml";
                EnviaMensaje(Archivo, linea_truncada,cnn,tran);
                tran.Rollback();
                cnn.Close();
                return false;
            }else {
                // iCorrecto counts header insert attempts so that only the first PRO line inserts
                // the header; the two flags record whether the header and the most recent detail
                // insert affected rows.
                int iCorrecto = 0;
                bool bCabCorrecta = false;
                bool bDetalleCorrecto = false;

                // These locals hold the last values seen for each record type; a later line of the
                // same type overwrites them, so the header carries whatever was read before the
                // first PRO line.
                string sDocRegId ="";
                string sDocPipId ="";
                string sDocFunCode ="";
                string sDocDocId ="";
                string sDocDateTime ="";
                string sDocReqId ="";
                string sDocReqDate ="";

                string sF_RRegId ="";
                string sF_RClassCode ="";
                string sF_RPartnerId ="";
                string sF_RChainCode ="";
                string sF_RPartnerCode ="";
                string sF_RContactName ="";
                string sF_Remail ="";
                string sF_RTelephone ="";

                string sT_RRegId ="";
                string sT_RClassCode ="";
                string sT_RPartnerId ="";
                string sT_RChainCode ="";
                string sT_RPartnerCode ="";
                string sT_RContactName ="";
                string sT_REmail ="";
                string sT_RTelephone ="";

                string sS_TRegId ="";
                string sS_TClassCode ="";
                string sS_TPartnerCode ="";
                string sS_TPartnerName ="";
                string sS_TLocationCode ="";
                string sS_TLocation ="";

                string sRSFRegId ="";
                string sRSFTpAccount ="";
                string sRSFTpLocation ="";

                string sPO_RegId ="";
                string sPO_DocumentReference ="";
                string sPO_DocumentIdentifier ="";
                string sPO_PurchaseOrder ="";
                string sPO_PurchaseOrderStatus ="";
                string sPO_DropShip ="";

                string sPRORegId ="";
                string sPROBuyerLine ="";
                string sPROOrderStatus ="";
                string sPROReasonCode ="";
                string sPROLineNumber ="";
                string sPROClasificationCode ="";
                string sPROProductIdetification ="";
                string sPROUnit ="";
                string sPRORequestQuantity ="";
                string sPROScheduledQuantity ="";
                string sPROTransportationCode ="";
                string sPROTransportationDate ="";
                string sPRODropShip ="";
                
                try {
                    linea_truncada = "Entro a base de Datos para obtener la carpeta origen";
                    //descarga la ruta origen para encontrar el archivo
                    oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_in'";
                    // Reads the ID_b2b_in parameter again; CarpetaOrigen is only assigned when a
                    // row comes back, otherwise it keeps its previous value.
                    set = oPers.Muestra(tran,cnn);
                    linea_truncada = "Se realizo primer Query de parametro";
                    if (set.Tables[0].Rows.Count > 0) {
                        CarpetaOrigen =  set.Tables[0].Rows[0][0].ToString().Trim();
                    }

                    // The file read here is the translator's output path built above, not a path
                    // derived from CarpetaOrigen.
                    string ruta = objTraduccion.FileNameResponse;
                    linea_truncada = "Obtuvo el parametro de carpeta y nombre de archivo";
                    // This reader is closed after the loop on the normal path.
                    StreamReader objReader = File.OpenText(ruta);
                    linea_truncada = "Abrio el Archivo";
                    string linea;
                    //ahora leera el archivo para poder ir obteniendo los datos en el linea se pondra toda la cadena del txt y poco a poco
                    //divide la cadena en varios string de acuerdo a la posicion y bloques del txt que se genero en kepler
                    //por ejemplo el bloque DOC se divide automaticamente de acuerdo a sus parametros
                    //y lo va almacenando en las variables correspondientes para despues realizar el insert a la tabla
                    while ((linea = objReader.ReadLine()) != null){  
                        //define la cadena del txt de acuerdo a el | que se uso para definir en que lugar quiere separar los datos a guardar
                        string[] variables = linea.Split('|');
                        // The first field tags the record type; indexes beyond a line's actual
                        // field count throw IndexOutOfRangeException, which the catch block turns
                        // into a rollback.
                        switch (variables[0]){
                        case "DOC":
                            sDocRegId = variables[0];
                            sDocPipId = variables[1];
                            sDocFunCode = variables[2];
                            sDocDocId = variables[3];
                            sDocDateTime = variables[4];
                            sDocReqId = variables[5];
                            sDocReqDate = variables[6];
                            linea_truncada = "Paso el Bloque de DOC";
                            // continue skips the insert section, so DOC, F_R, T_R, S_T, RSF and
                            // PO_ lines only fill variables; the header and detail tables are
                            // written only for PRO lines.
                            continue;
                        case "F_R":
                            sF_RRegId = variables[0];
                            sF_RClassCode = variables[1];
                            sF_RPartnerId = variables[2];
                            sF_RChainCode = variables[3];
                            sF_RPartnerCode = variables[4];
                            sF_RContactName = variables[5];
                            sF_Remail = variables[6];
                            sF_RTelephone = variables[7];
                            linea_truncada = "Paso el Bloque de F_R";
                            continue;
                        case "T_R":
                            sT_RRegId = variables[0];
                            sT_RClassCode = variables[1];
                            sT_RPartnerId = variables[2];
                            sT_RChainCode = variables[3];
                            sT_RPartnerCode = variables[4];
                            sT_RContactName = variables[5];
                            sT_REmail = variables[6];
                            sT_RTelephone = variables[7];
                            linea_truncada = "Paso el Bloque de T_R";
                            continue;
                        case "S_T":
                            sS_TRegId = variables[0];
                            sS_TClassCode = variables[1];
                            sS_TPartnerCode = variables[2];
                            sS_TPartnerName = variables[3];
                            sS_TLocationCode = variables[4];
                            sS_TLocation = variables[5];
                            linea_truncada = "Paso el Bloque de S_T";
                            continue;
                        case "RSF":
                            sRSFRegId = variables[0];
                            sRSFTpAccount = variables[1];
                            sRSFTpLocation = variables[2];
                            linea_truncada = "Paso el Bloque de RSF";
                            continue;
                        case "PO_":
                            sPO_RegId = variables[0];
                            sPO_DocumentReference = variables[1];
                            sPO_DocumentIdentifier = variables[2];
                            sPO_PurchaseOrder = variables[3];
                            sPO_PurchaseOrderStatus = variables[4];
                            //verifica el campo que es el que indica si la orden fue cancelada o aceptada
                            //si viene con la palabra Accept se toma como una orden aceptada
                            if(sPO_PurchaseOrderStatus.Trim().Equals("Accept")){
                                Acepto = true;
                            }else{
                                Acepto = false;
                            }

                            sPO_DropShip=variables[5];
                            linea_truncada = "Paso el Bloque de PO_";
                            continue;
                        case "PRO":
                            sPRORegId = variables[0];
                            sPROBuyerLine = variables[1];
                            sPROOrderStatus = variables[2];
                            sPROReasonCode = variables[3];
                            sPROLineNumber = variables[4];
                            sPROClasificationCode = variables[5];
                            sPROProductIdetification = variables[6];
                            sPROUnit = variables[7];
                            sPRORequestQuantity = variables[8];
                            sPROScheduledQuantity = variables[9];
                            sPROTransportationCode = variables[10];
                            sPROTransportationDate = variables[11];
                            sPRODropShip = variables[12];
                            linea_truncada = "Paso el Bloque de PRO";
                            // break rather than continue lets a PRO line fall through to the
                            // header and detail inserts below.
                            break;
                        // Lines with an unrecognised tag, including blank lines whose only field
                        // is empty, are ignored.
                        default:
                            continue;
                        }
                        //se insertan los datos del archivo en la tabla de header correspondiente solo si el ciclo es igual a 0
                        //es decir si es la primera vez que se realiza, despues se es mayor a 0 por ende no realiza el insert del header
                        if (iCorrecto == 0){
                            linea_truncada = "Esta Armando el Query con datos de archivo";
                            // The new header id is computed inside the same batch as the maximum
                            // existing id plus one, or 1 for an empty table; for example, a
                            // current maximum of 7 gives id 8.
                            Sinserta = "declare @max numeric;select @max=isnull(MAX(Id_B2B_3A4_Cab),0)+1 from B2B_3A4CAB;insert into B2B_3A4CAB (";
                            Sinserta+="Id_B2B_3A4_Cab,C3A4_DocRegId,C3A4_DocPipId,C3A4_DocFunCode,C3A4_DocDocId,C3A4_DocDateTime,C3A4_DocReqId,C3A4_DocReqDate,";
                            Sinserta+="C3A4_F_RRegId,C3A4_F_RClassCode,C3A4_F_RPartnerId,C3A4_F_RChainCode,C3A4_F_RPartnerCode,C3A4_F_RContactName,C3A4_F_Remail,C3A4_F_RTelephone,";
                            Sinserta+="C3A4_T_RRegId,C3A4_T_RClassCode,C3A4_T_RPartnerId,C3A4_T_RChainCode,C3A4_T_RPartnerCode,C3A4_T_RContactName,C3A4_T_REmail,C3A4_T_RTelephone,";
                            Sinserta+="C3A4_S_TRegId,C3A4_S_TClassCode,C3A4_S_TPartnerCode,C3A4_S_TPartnerName,C3A4_S_TLocationCode,C3A4_S_TLocation,";
                            Sinserta+="C3A4_RSFRegId,C3A4_RSFTpAccount,C3A4_RSFTpLocation,";
                            Sinserta+="C3A4_PO_RegId,C3A4_PO_DocumentReference,C3A4_PO_DocumentIdentifier,C3A4_PO_PurchaseOrder,C3A4_PO_PurchaseOrderStatus,C3A4_PO_DropShip,C3A4_Archivo)";
                            Sinserta+=" values( ";
                            Sinserta+="@max,@DocRegId,@DocPipId,@DocFunCode,@DocDocId,@DocDateTime,@DocReqId,@DocReqDate,";
                            Sinserta+="@F_RRegId,@F_RClassCode,@F_RPartnerId,@F_RChainCode,@F_RPartnerCode,@F_RContactName,@F_Remail,@F_RTelephone,";
                            Sinserta+="@T_RRegId,@T_RClassCode,@T_RPartnerId,@T_RChainCode,@T_RPartnerCode,@T_RContactName,@T_REmail,@T_RTelephone,";
                            Sinserta+="@S_TRegId,@S_TClassCode,@S_TPartnerCode,@S_TPartnerName,@S_TLocationCode,@S_TLocation,";
                            Sinserta+="@RSFRegId,@RSFTpAccount,@RSFTpLocation,";
                            Sinserta+="@PO_RegId,@PO_DocumentReference,@PO_DocumentIdentifier,@PO_PurchaseOrder,@PO_PurchaseOrderStatus,@PO_DropShip,@Archivo";
                            Sinserta+=")";
                            linea_truncada = "Armo el Query con los Datos del Archivo";

                            using (SqlCommand cmdCab = new SqlCommand(Sinserta, cnn, tran)) {
                                AgregaParametro(cmdCab, "@DocRegId", sDocRegId);
                                AgregaParametro(cmdCab, "@DocPipId", sDocPipId);
                                AgregaParametro(cmdCab, "@DocFunCode", sDocFunCode);
                                AgregaParametro(cmdCab, "@DocDocId", sDocDocId);
                                // Reformats a compact timestamp of the form yyyyMMddThhmmss...: T
                                // becomes a space, the first 15 characters are kept as "yyyyMMdd
                                // hhmmss", and colons inserted at 11 and then 14 give "yyyyMMdd
                                // hh:mm:ss". Input shorter than 15 characters throws and leads to
                                // a rollback.
                                AgregaParametro(cmdCab, "@DocDateTime", sDocDateTime.Replace("T"," ").Substring(0,15).Insert(11,":").Insert(14,":"));
                                // The request id is the only header text field trimmed here.
                                AgregaParametro(cmdCab, "@DocReqId", sDocReqId.Trim());
                                AgregaParametro(cmdCab, "@DocReqDate", sDocReqDate.Replace("T"," ").Substring(0,15).Insert(11,":").Insert(14,":"));
                                AgregaParametro(cmdCab, "@F_RRegId", sF_RRegId);
                                AgregaParametro(cmdCab, "@F_RClassCode", sF_RClassCode);
                                AgregaParametro(cmdCab, "@F_RPartnerId", sF_RPartnerId);
                                AgregaParametro(cmdCab, "@F_RChainCode", sF_RChainCode);
                                AgregaParametro(cmdCab, "@F_RPartnerCode", sF_RPartnerCode);
                                AgregaParametro(cmdCab, "@F_RContactName", sF_RContactName);
                                AgregaParametro(cmdCab, "@F_Remail", sF_Remail);
                                AgregaParametro(cmdCab, "@F_RTelephone", sF_RTelephone);
                                AgregaParametro(cmdCab, "@T_RRegId", sT_RRegId);
                                AgregaParametro(cmdCab, "@T_RClassCode", sT_RClassCode);
                                AgregaParametro(cmdCab, "@T_RPartnerId", sT_RPartnerId);
                                AgregaParametro(cmdCab, "@T_RChainCode", sT_RChainCode);
                                AgregaParametro(cmdCab, "@T_RPartnerCode", sT_RPartnerCode);
                                AgregaParametro(cmdCab, "@T_RContactName", sT_RContactName);
                                AgregaParametro(cmdCab, "@T_REmail", sT_REmail);
                                AgregaParametro(cmdCab, "@T_RTelephone", sT_RTelephone);
                                AgregaParametro(cmdCab, "@S_TRegId", sS_TRegId);
                                AgregaParametro(cmdCab, "@S_TClassCode", sS_TClassCode);
                                AgregaParametro(cmdCab, "@S_TPartnerCode", sS_TPartnerCode);
                                AgregaParametro(cmdCab, "@S_TPartnerName", sS_TPartnerName);
                                AgregaParametro(cmdCab, "@S_TLocationCode", sS_TLocationCode);
                                AgregaParametro(cmdCab, "@S_TLocation", sS_TLocation);
                                AgregaParametro(cmdCab, "@RSFRegId", sRSFRegId);
                                AgregaParametro(cmdCab, "@RSFTpAccount", sRSFTpAccount);
                                AgregaParametro(cmdCab, "@RSFTpLocation", sRSFTpLocation);
                                AgregaParametro(cmdCab, "@PO_RegId", sPO_RegId);
                                AgregaParametro(cmdCab, "@PO_DocumentReference", sPO_DocumentReference);
                                AgregaParametro(cmdCab, "@PO_DocumentIdentifier", sPO_DocumentIdentifier);
                                AgregaParametro(cmdCab, "@PO_PurchaseOrder", sPO_PurchaseOrder);
                                AgregaParametro(cmdCab, "@PO_PurchaseOrderStatus", sPO_PurchaseOrderStatus);
                                AgregaParametro(cmdCab, "@PO_DropShip", sPO_DropShip);
                                AgregaParametro(cmdCab, "@Archivo", Archivo);
                                // The header counts as stored when at least one row was affected;
                                // otherwise bCabCorrecta stays false and no detail line is
                                // inserted for this file.
                                if (cmdCab.ExecuteNonQuery() > 0) {
                                    bCabCorrecta = true;
                                }
                            }

                            linea_truncada = "Paso Correctamente el Query de Insertado de Cabecera";
                            // Increments even when the header insert affected no rows, so the
                            // header is never retried on later PRO lines.
                            iCorrecto++;
                        }
                        //si no existe algun error al insertar la cabecera procedera a realizar el insertado
                        //de el detalle
                        if (bCabCorrecta){
                            linea_truncada = "Entro a Armar el Query con datos del Detalle";
                            // @maxcab takes the current maximum header id without adding one,
                            // which is the header inserted earlier in this transaction. For
                            // example, if the header got id 8, each detail row links to 8, and
                            // detail ids keep counting from the table's own maximum plus one.
                            Sinserta = "declare @maxcab numeric;select @maxcab=isnull(MAX(Id_B2B_3A4_CAB),0) from B2B_3A4CAB;";
                            Sinserta += "declare @maxdet numeric;select @maxdet=isnull(MAX(Id_B2B_3A4_det),0)+1 from B2B_3A4det;insert into B2B_3A4DET (";
                            Sinserta +="id_b2b_3A4_det,id_b2b_3A4_cab,";
                            Sinserta +="D3A4_PRORegId,D3A4_PROBuyerLine,D3A4_PROOrderStatus,";
                            Sinserta +="D3A4_PROReasonCode,D3A4_PROLineNumber,D3A4_PROClasificationCode,";
                            Sinserta +="D3A4_PROProductIdentification,D3A4_PROUnit,D3A4_PRORequestQuantity,";
                            Sinserta +="D3A4_PROScheduledQuantity,D3A4_PROTransportationCode,";
                            Sinserta +="D3A4_PROTransportationDate,D3A4_PRODropShip ) ";
                            Sinserta +="values(@maxdet,@maxcab,";
                            
                            Sinserta+="@PRORegId,";
                            Sinserta+="@PROBuyerLine,@PROOrderStatus,";
                            Sinserta+="@PROReasonCode,@PROLineNumber,@PROClasificationCode,";
                            Sinserta+="@PROProductIdetification,@PROUnit,@PRORequestQuantity,";
                            Sinserta+="@PROScheduledQuantity,@PROTransportationCode,";
                            Sinserta+="@PROTransportationDate,@PRODropShip ";
                            Sinserta+=")";
                            linea_truncada = "Paso el armado de datos del Detalle";

                            bool bDetGuardado;
                            using (SqlCommand cmdDet = new SqlCommand(Sinserta, cnn, tran)) {
                                AgregaParametro(cmdDet, "@PRORegId", sPRORegId);
                                AgregaParametro(cmdDet, "@PROBuyerLine", sPROBuyerLine);
                                AgregaParametro(cmdDet, "@PROOrderStatus", sPROOrderStatus);
                                AgregaParametro(cmdDet, "@PROReasonCode", sPROReasonCode);
                                AgregaParametro(cmdDet, "@PROLineNumber", sPROLineNumber);
                                AgregaParametro(cmdDet, "@PROClasificationCode", sPROClasificationCode);
                                AgregaParametro(cmdDet, "@PROProductIdetification", sPROProductIdetification);
                                AgregaParametro(cmdDet, "@PROUnit", sPROUnit);
                                AgregaParametro(cmdDet, "@PRORequestQuantity", sPRORequestQuantity);
                                AgregaParametro(cmdDet, "@PROScheduledQuantity", sPROScheduledQuantity);
                                AgregaParametro(cmdDet, "@PROTransportationCode", sPROTransportationCode);
                                // Removes any "Z" suffix from the transport date and trims it
                                // before binding; unlike the header dates, it is not reformatted.
                                AgregaParametro(cmdDet, "@PROTransportationDate", sPROTransportationDate.Replace("Z","").Trim());
                                AgregaParametro(cmdDet, "@PRODropShip", sPRODropShip);
                                bDetGuardado = cmdDet.ExecuteNonQuery() > 0;
                            }

                            // The flag reflects only the most recent PRO line, because each detail
                            // insert overwrites the previous result.
                            if (!bDetGuardado) {
                                bDetalleCorrecto = false;
                            }else {
                                bDetalleCorrecto = true;
                                iContador = 0;
                                linea_truncada = "Paso correctamente el insertado del Detalle";
                            }
                        }else {
                            bDetalleCorrecto = false;
                        }
                    }
                    objReader.Close();
                    //termina el proceso si no se inserto correctamente el detalle
                    if (bDetalleCorrecto == false){
                        tran.Rollback();
                        cnn.Close();
                        return false;
                    }

                    if(Acepto){
                        // The message quotes the document reference with each single quote doubled
                        // and is written through the same transaction, so it is kept only if the
                        // commit below succeeds.
                        EnviaMensaje(Archivo, "3a4Con Accept con la orden "+sPO_DocumentReference.Trim().Replace("'", "''"),cnn,tran);
                    }else{
                        EnviaMensaje(Archivo, "3a4Con Cancel con la orden "+sPO_DocumentReference.Trim().Replace("'", "''"),cnn,tran);
                        // For any status other than Accept, the stored procedure is run with the
                        // trimmed purchase order number bound as a VarChar and the fixed arguments
                        // -1 and 1, inside the same transaction.
                        using (SqlCommand cmdCancela = new SqlCommand("exec sp_b2b3b14 @orden,-1,1", cnn, tran)) {
                            cmdCancela.Parameters.Add("@orden", SqlDbType.VarChar).Value = sPO_PurchaseOrder.Trim();
                            cmdCancela.ExecuteNonQuery();
                        }
                    }

                    // Commit happens only after all inserts, the status message and any
                    // cancellation call have succeeded; true is returned only from here.
                    tran.Commit();
                    cnn.Close();
                    Ok = true;

                    return Ok;
                }catch (Exception error) {
                    tran.Rollback();

                    mensajes = error.Message + "\n" + linea_truncada;
                    Ok = false;
                    MensajeError = mensajes;
                    string Proceso = "3A4 Lectura de Archivo";
                    EnviaMensaje(Archivo, mensajes,cnn,tran);
                    cnn.Close();
                    return Ok;
                }
            }
        }

        /// <summary>
        /// Every value is bound as a VarChar parameter after passing through
        /// ReemplazaCaractersNoPermitidos, so file content is never concatenated into the SQL text.
        /// </summary>
        private void AgregaParametro(SqlCommand cmd, string nombre, string valor) {
            cmd.Parameters.Add(nombre, SqlDbType.VarChar).Value = ReemplazaCaractersNoPermitidos(valor);
        }
    }
}
