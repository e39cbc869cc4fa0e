/*
 * Builds pipe-delimited text files for two exchange documents, 3B14 and 3A4, from header rows
 * (and, for 3A4, detail rows) read through the shared oPers object. Each generator then runs
 * CallTraduction to turn the text file into an XML file and hands that file to
 * ColocaArchivoaEnviar. Both methods share instance state with the rest of Persistencia: the oPers
 * connection settings, CarpetaDestino, Archivo, Sinserta, linea_truncada and mensajes, so values
 * left by one call can carry into the next. Each query must be run right after its Sentencia is
 * set, because every query overwrites that single field. Both methods report failure by returning
 * false, with the exception text written to mensajes.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

#pragma warning disable 1591

namespace PelvaVia
{
    using ATEB.Traductor;


    public partial class Persistencia : clsFHL_LecturaXML
    {
        /// <summary>
        /// Doubles every apostrophe so a value can sit inside a single-quoted SQL literal; for
        /// example a'b becomes a''b. A null value stays null, and concatenating null into a string
        /// adds nothing, so the literal becomes ''.
        /// </summary>
        private static string SqlTexto(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Writes the 3B14 file for the header whose id is Id3b14Cab. It returns true when no
        /// header matches, when NotificarB2B declines, or after the file is translated and placed.
        /// It returns false only when an exception is caught, with the reason left in mensajes.
        /// </summary>
        public bool Genera3b14(string Id3b14Cab)
        {
            // Points the shared oPers at this instance's database and server before any query; the
            // other method does the same, since the settings are shared.
            oPers.BaseDatos = BaseDatos;
            oPers.Servidor = Servidor;
            string strTipo = "3b14";

            try
            {
                // Top 1 with descending order keeps at most one header row, the one with the
                // highest id among the rows that match.
                oPers.Sentencia = "select  top 1";
                oPers.Sentencia += "Id_B2B_3B14_Cab,Id_Incidencia,almacen,C3B14_DocRegId,C3B14_DocPipId,C3B14_DocFunCode,C3B14_DocDocId,C3B14_DocDateTime, ";
                oPers.Sentencia += "C3B14_F_RRegId,C3B14_F_RClassCode,C3B14_F_RPartnerId,C3B14_F_RChainCode,C3B14_F_RPartClassCode,C3B14_F_RContactName,C3B14_F_REmail,C3B14_F_RTelephone, ";
                oPers.Sentencia += "C3B14_T_RRegId,C3B14_T_RClassCode,C3B14_T_RPartnerId,C3B14_T_RChainCode,C3B14_T_RPartClassCode,C3B14_T_RContactName,C3B14_T_REmail,C3B14_T_RTelephone, ";
                oPers.Sentencia += "C3B14_CORRegId,C3B14_CORBusiness,C3B14_CORBusinessCode,C3B14_CORTpAccount,C3B14_CORTpLocation,C3B14_COROrderNumber,C3B14_COROrderType,C3B14_COROrderDate, ";
                oPers.Sentencia += "C3B14_COROrder2,C3B14_CORCancelation,C3B14_CORRejected ";
                oPers.Sentencia += " from B2B_3B14CAB ";
                // The id is embedded as a quoted literal after SqlTexto doubles its apostrophes.
                oPers.Sentencia += "where id_b2b_3b14_cab='" + SqlTexto(Id3b14Cab) + "' Order By Id_B2B_3B14_Cab desc";
                DataSet ds = oPers.Muestra();
                if (ds != null)
                {
                    // With no matching header nothing is written, and control falls through to
                    // return true.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // When NotificarB2B returns false for the header's incidence, no file is
                        // produced and the call still counts as a success.
                        if (!NotificarB2B(ds.Tables[0].Rows[0]["id_Incidencia"].ToString()))
                        {
                            return true;
                        }

                        bool bolButton = false;
                        bool bolLevel = false;

                        oPers.BaseDatos = BaseDatos;
                        oPers.Servidor = Servidor;
                        // Reads the output folder from the parameter table. If no row comes back,
                        // CarpetaDestino keeps whatever value it already held.
                        oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_out'";
                        DataSet ds1 = oPers.Muestra();
                        if (ds1.Tables[0].Rows.Count > 0)
                        {
                            CarpetaDestino = ds1.Tables[0].Rows[0][0].ToString();
                        }
                        //Arma el Nombre del Archivo
                        oPers.Sentencia = "select  fh_calranex.dbo.nombrearchivo ('" + strTipo + "')";
                        // The database function nombrearchivo, given the type "3b14", supplies the
                        // file name. If no row comes back, Archivo keeps its previous value.
                        DataSet ds2 = oPers.Muestra();
                        if (ds2.Tables[0].Rows.Count > 0)
                        {
                            Archivo = ds2.Tables[0].Rows[0][0].ToString();
                        }

                        // Crea el Archivo
                        string pathString = CarpetaDestino.Trim() + @"\" + Archivo;

                        Bitacora(pathString);

                        // OpenOrCreate reuses an existing file at this path and starts writing
                        // from its beginning.
                        FileStream file = new FileStream(pathString, FileMode.OpenOrCreate, FileAccess.Write);
                        StreamWriter sw = new StreamWriter(file);
                        try
                        {

                        // DocDateTime is parsed with the current culture and reshaped to the
                        // pattern yyyyMMddTHHmmss: the space from the format string becomes T. The
                        // text .001Z is then appended as is, and the value itself is not
                        // converted.
                        string FechaDocume = ds.Tables[0].Rows[0]["C3B14_DocDateTime"].ToString();
                        FechaDocume = DateTime.Parse(FechaDocume).ToString("yyyyMMdd HHmmss");
                        FechaDocume = FechaDocume.Replace(' ', 'T');
                        FechaDocume += ".001Z";

                        string FechaOrden = ds.Tables[0].Rows[0]["C3B14_COROrderDate"].ToString();
                        FechaOrden = DateTime.Parse(FechaOrden).ToString("yyyyMMdd HHmmss");
                        FechaOrden = FechaOrden.Replace(' ', 'T');
                        FechaOrden += ".001Z";

                        // The current local time gets the same shape and fills the fifth DOC
                        // field, while DocDateTime goes in the seventh.
                        string FechaActual = DateTime.Now.ToString("yyyyMMdd HHmmss");
                        FechaActual = FechaActual.Replace(' ', 'T');
                        FechaActual += ".001Z";

                        // The trimmed order number is logged and then used to find the first
                        // Request header for the same order.
                        string orden2 = ds.Tables[0].Rows[0]["C3B14_COROrderNumber"].ToString().Trim();
                        Bitacora(orden2);

                        // Ascending order on the header id picks the earliest Request header for
                        // this order number. Its DocDocId fills the sixth DOC field.
                        oPers.Sentencia = "select top 1 c3b14_docdocid from b2b_3b14cab where c3b14_corordernumber = '" + SqlTexto(orden2) + "' and c3b14_docfuncode='Request' order by id_b2b_3b14_cab asc";

                        DataSet dsOrdenBuy = oPers.Muestra();
                        // If no Request header exists for the order number, Rows[0] throws and the
                        // catch makes the method return false.
                        string ordenbuy = dsOrdenBuy.Tables[0].Rows[0]["C3B14_DocDocId"].ToString().Trim();
                        // After this log four lines follow: DOC, F_R, T_R and COR. Each holds
                        // trimmed column values joined by '|', ending with a trailing '|' because
                        // an empty string follows the last separator, and each is passed through
                        // ReemplazaCaractersNoPermitidos.
                        Bitacora(ordenbuy);

                        //Llena el Doc

                        sw.WriteLine(ReemplazaCaractersNoPermitidos(ds.Tables[0].Rows[0]["C3B14_DocRegId"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_DocPipId"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_DocFunCode"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_DocDocId"].ToString().Trim() + "|" +
                                                                     FechaActual + "|" +
                                                                     dsOrdenBuy.Tables[0].Rows[0]["C3B14_DocDocId"].ToString().Trim() + "|" +
                                                                     FechaDocume + "|" +
                                                                     ""));

                        //Llena el F_R
                        sw.WriteLine(ReemplazaCaractersNoPermitidos(ds.Tables[0].Rows[0]["C3B14_F_RRegId"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_F_RClassCode"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_F_RPartnerId"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_F_RChainCode"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_F_RPartClassCode"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_F_RContactName"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_F_REmail"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_F_RTelephone"].ToString().Trim() + "|" +
                                                                     ""));

                        //Llena el T_R
                        sw.WriteLine(ReemplazaCaractersNoPermitidos(ds.Tables[0].Rows[0]["C3B14_T_RRegId"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_T_RClassCode"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_T_RPartnerId"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_T_RChainCode"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_T_RPartClassCode"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_T_RContactName"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_T_REmail"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_T_RTelephone"].ToString().Trim() + "|" +
                                                                     ""));

                        //Llena el COR
                        sw.WriteLine(ReemplazaCaractersNoPermitidos(ds.Tables[0].Rows[0]["C3B14_CORRegId"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_CORBusiness"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_CORBusinessCode"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_CORTpAccount"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_CORTpLocation"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_COROrderNumber"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_COROrderType"].ToString().Trim() + "|" +
                                                                     FechaOrden + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_COROrder2"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_CORCancelation"].ToString().Trim() + "|" +
                                                                     ds.Tables[0].Rows[0]["C3B14_CORRejected"].ToString().Trim() + "|" +
                                                                     ""));

                        // Closing flushes the text before RunTraduction reads the file. The
                        // Dispose in the finally block does nothing more once the writer is
                        // closed.
                        sw.Close();
                        }
                        finally
                        {
                            // Ensures the file handle is released even when building a line throws.
                            if (sw != null) ((IDisposable)sw).Dispose();
                        }

                        // Prueba para Traducir el Archivo
                        CallTraduction CallTr = new CallTraduction();

                        // Folder holding the maps that CallTraduction uses for the translation.
                        CallTr.MapsPath = "C:\\proyectos\\Calranex\\Maps\\CALRANEX";
                        // String.Replace changes every "txt" in the whole path, folder included;
                        // for example out\a.txt becomes out\a.xml.
                        CallTr.FileNameResponse = pathString.Replace("txt", "xml");
                        // Translates the text file with the 3B14Con map into FileNameResponse. On
                        // failure the text file stays on disk, the failure is logged, and the
                        // throw sends control to the catch.
                        if (!CallTr.RunTraduction("MiviTec", "CALRANEX", "3B14Con", pathString))
                        {
                            Bitacora("Error al traducir el archivo: " + pathString);
                            // The catch below takes this exception's message plus linea_truncada
                            // into mensajes and returns false.
                            throw new System.ArgumentNullException();
                        }
                        string idInc = "";
                        // Reads the incidence of the same header again; the result is only logged.
                        oPers.Sentencia = "select id_incidencia from b2b_3b14cab where id_b2b_3b14_cab='" + SqlTexto(Id3b14Cab) + "'";
                        DataSet ds3 = oPers.Muestra();
                        // idInc is empty when the query returns no table or no row, so the log
                        // line is blank in those cases.
                        if (ds3.Tables.Count > 0)
                        {
                            if (ds3.Tables[0].Rows.Count > 0)
                            { idInc = ds3.Tables[0].Rows[0][0].ToString(); }
                            else
                            { idInc = ""; }

                        }
                        else
                        { idInc = ""; }
                        // Logs the incidence value, which is empty when no header row was found.
                        Bitacora(idInc);
                        //Poner el Archivo 

                        if (!ColocaArchivoaEnviar(CallTr.FileNameResponse))
                        {
                            // If placing the file fails, the note is appended to linea_truncada
                            // and EnviaMensaje is called. The header keeps no file name, and the
                            // method still returns true.
                            linea_truncada = linea_truncada + "No se coloco el archivo: " + CallTr.FileNameResponse + " en el servidor para enviar";
                            EnviaMensaje(Archivo, strError);
                        }
                        else
                        {
                            // Only after a successful placement is the XML path recorded in
                            // C3B14_Archivo; Muestra runs the update as well.
                            Sinserta = "update B2B_3B14CAB set C3B14_Archivo = '" + SqlTexto(CallTr.FileNameResponse) + "'";
                            Sinserta = Sinserta + " where id_b2b_3b14_cab='" + SqlTexto(Id3b14Cab) + "'";
                            oPers.Sentencia = Sinserta;
                            Bitacora(Sinserta);
                            oPers.Muestra();

                            // Resets linea_truncada to the success note; the log line adds the
                            // text-file path.
                            linea_truncada = "Se envio por FTP el archivo: ";

                            Bitacora(linea_truncada + pathString);
                        }

                        // Logs ID_XML_Session on every path that reached the file generation.
                        Bitacora(ID_XML_Session);
                    }
                }
                // Reached when ds is null, when no header row matched, or after the whole
                // generation finished.
                return true;
            }
            catch (Exception e)
            {
                // Replaces mensajes, unlike Genera3A4, which appends to it.
                mensajes = e.Message + "\n" + linea_truncada;

                return false;
            }
        }
        /// <summary>
        /// Writes the 3A4 file for the incidence Incidencia. Most queries run on the caller's oCon
        /// and oTran, so the stored procedure and the update take part in that transaction. Returns
        /// false after reporting through EnviaMensaje when anything throws; strError receives the
        /// translation error when translation fails.
        /// </summary>
        public bool Genera3A4(string Incidencia, ref string strError, IDbConnection oCon, IDbTransaction oTran)
        {
            oPers.BaseDatos = BaseDatos;
            oPers.Servidor = Servidor;
            string strTipo = "3A4";

            // The translator is created before the try block, and the same instance is used for
            // both translation and placement.
            CallTraduction CallTr = new CallTraduction();

            try
            {

                // This NotificarB2B overload takes the caller's connection and transaction. A
                // false result skips the document and is reported as success.
                if (!NotificarB2B(Incidencia, oCon, oTran))
                {
                    return true;
                }
                //Llenado del Query del 3A4
                oPers.Sentencia = "exec sp_b2b3a4 '" + SqlTexto(Incidencia) + "'";
                // Runs sp_b2b3a4 before the header query inside the same transaction, so any rows
                // it changes there are seen by the queries that follow.
                DataSet dtBanderas = oPers.Muestra(oTran, oCon);


                // linea_truncada is overwritten after each step, so when an exception occurs the
                // catch reports the last step reached.
                linea_truncada = "Armara el Query para la generacion del archivo de envio";

                oPers.Sentencia = "select  top 1";
                oPers.Sentencia += "Id_B2B_3A4_Cab,Id_Incidencia,almacen,";
                oPers.Sentencia += "C3A4_DocRegId,C3A4_DocPipId,C3A4_DocFunCode,C3A4_DocDocId,";
                oPers.Sentencia += "C3A4_DocDateTime,C3A4_DocReqId,C3A4_DocReqDate,C3A4_F_RRegId,";
                oPers.Sentencia += "C3A4_F_RClassCode,C3A4_F_RPartnerId,C3A4_F_RChainCode,C3A4_F_RPartnerCode,";
                oPers.Sentencia += "C3A4_F_RContactName,C3A4_F_REmail,C3A4_F_RTelephone,C3A4_T_RRegId,";
                oPers.Sentencia += "C3A4_T_RClassCode,C3A4_T_RPartnerId,C3A4_T_RChainCode,C3A4_T_RPartnerCode,";
                oPers.Sentencia += "C3A4_T_RContactName,C3A4_T_REmail,C3A4_T_RTelephone,C3A4_S_TRegId,";
                oPers.Sentencia += "C3A4_S_TClassCode,C3A4_S_TPartnerCode,C3A4_S_TPartnerName,";
                oPers.Sentencia += "C3A4_S_TLocationCode,C3A4_S_TLocation,C3A4_RSFRegId,";
                oPers.Sentencia += "C3A4_RSFTpAccount,C3A4_RSFTpLocation,C3A4_PO_RegId,C3A4_PO_DocumentReference,";
                oPers.Sentencia += "C3A4_PO_DocumentIdentifier,C3A4_PO_PurchaseOrder,C3A4_PO_DropShip ";
                oPers.Sentencia += " from B2B_3A4CAB ";
                // Selects by incidence rather than by header id. Descending order with top 1 keeps
                // the newest header for that incidence.
                oPers.Sentencia += "where Id_Incidencia='" + SqlTexto(Incidencia) + "' Order By Id_B2B_3A4_Cab desc";
                DataSet ds = oPers.Muestra(oTran, oCon);

                linea_truncada = "Genero el Query de la 3A4 para armar el archivo de envio";
                // A null DataSet or an empty first table skips generation; the method still
                // returns true.
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        bool bolButton = false;
                        bool bolLevel = false;



                        //Busca la  Carpeta del Destino donde se metera el archivo
                        oPers.BaseDatos = BaseDatos;
                        oPers.Servidor = Servidor;
                        oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_out'";
                        // The folder lookup runs inside the caller's transaction.
                        DataSet ds1 = oPers.Muestra(oTran, oCon);
                        if (ds1.Tables[0].Rows.Count > 0)
                        {
                            // The folder is trimmed as it is stored, so the translator paths built
                            // later from CarpetaDestino carry no padding.
                            CarpetaDestino = ds1.Tables[0].Rows[0][0].ToString().Trim();
                        }
                        linea_truncada = "Entro a Base de Datos para Obtener la carpeta Destino";

                        //Arma el Nombre del Archivo
                        oPers.Sentencia = "select  fh_calranex.dbo.nombrearchivo ('" + strTipo + "')";
                        // This file-name query calls Muestra without oTran and oCon, so it runs
                        // outside the caller's transaction.
                        DataSet ds2 = oPers.Muestra();
                        if (ds2.Tables[0].Rows.Count > 0)
                        {
                            Archivo = ds2.Tables[0].Rows[0][0].ToString();
                        }
                        // Crea el Archivo
                        string pathString = CarpetaDestino.Trim() + @"\" + Archivo;

                        // CreateText opens a new UTF-8 writer that replaces any existing file at
                        // this path.
                        System.IO.FileInfo file = new System.IO.FileInfo(pathString);
                        System.IO.StreamWriter sw = file.CreateText();
                        try
                        {
                            // Writes six header lines (DOC, F_R, T_R, S_T, RSF, PO_) and then one
                            // PRO line per detail row. Each line is pipe-joined trimmed values
                            // with a trailing '|' and is passed through
                            // ReemplazaCaractersNoPermitidos.
                            linea_truncada = "Obtuvo el nobre y el destino para la generacion del archivo";
                            // Same DocDateTime reshaping as in Genera3b14: yyyyMMddTHHmmss with
                            // .001Z appended as text.
                            string FechaDocume = ds.Tables[0].Rows[0]["C3A4_DocDateTime"].ToString();
                            FechaDocume = DateTime.Parse(FechaDocume).ToString("yyyyMMdd HHmmss");
                            FechaDocume = FechaDocume.Replace(' ', 'T');
                            FechaDocume += ".001Z";

                            // Reads the same DocDateTime column again, keeping only the date part
                            // with a Z appended, in the shape yyyyMMddZ. It fills the seventh DOC
                            // field.
                            string FechaAdvShip = ds.Tables[0].Rows[0]["C3A4_DocDateTime"].ToString();
                            FechaAdvShip = DateTime.Parse(FechaAdvShip).ToString("yyyyMMdd");
                            FechaAdvShip += "Z";

                            linea_truncada = "Formateo la Fecha del DocDateTime";

                            //Llena el Doc
                            sw.WriteLine(ReemplazaCaractersNoPermitidos(ds.Tables[0].Rows[0]["C3A4_DocRegId"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_DocPipId"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_DocFunCode"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_DocDocId"].ToString().Trim() + "|" +
                                                                         FechaDocume + "|" +

                                                                         ds.Tables[0].Rows[0]["C3A4_DocReqId"].ToString().Trim() + "|" +
                                                                         FechaAdvShip + "|" +
                                                                         ""));

                            // Progress marker for the catch; the markers that follow work the same
                            // way after each line is written.
                            linea_truncada = "Escribio el DOC en el Archivo";

                            //Llena el F_R
                            sw.WriteLine(ReemplazaCaractersNoPermitidos(ds.Tables[0].Rows[0]["C3A4_F_RRegId"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_F_RClassCode"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_F_RPartnerId"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_F_RChainCode"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_F_RPartnerCode"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_F_RContactName"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_F_REmail"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_F_RTelephone"].ToString().Trim() + "|" +
                                                                         ""));

                            linea_truncada = "Escribio el F_R en el archivo";
                            //Llena el T_R
                            sw.WriteLine(ReemplazaCaractersNoPermitidos(ds.Tables[0].Rows[0]["C3A4_T_RRegId"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_T_RClassCode"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_T_RPartnerId"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_T_RChainCode"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_T_RPartnerCode"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_T_RContactName"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_T_REmail"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_T_RTelephone"].ToString().Trim() + "|" +
                                                                         ""));

                            linea_truncada = "Escribio el T_R en el archivo";

                            //Llena el S_T
                            sw.WriteLine(ReemplazaCaractersNoPermitidos(ds.Tables[0].Rows[0]["C3A4_S_TRegId"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_S_TClassCode"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_S_TPartnerCode"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_S_TPartnerName"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_S_TLocationCode"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_S_TLocation"].ToString().Trim() + "|" +
                                                                         ""));

                            linea_truncada = "Escribio el S_T en el archivo";

                            //Llena el RSF
                            sw.WriteLine(ReemplazaCaractersNoPermitidos(ds.Tables[0].Rows[0]["C3A4_RSFRegId"].ToString().Trim() + "|" +
                                                             ds.Tables[0].Rows[0]["C3A4_RSFTpAccount"].ToString().Trim() + "|" +
                                                             ds.Tables[0].Rows[0]["C3A4_RSFTpLocation"].ToString().Trim() + "|" +
                                                             ""));

                            linea_truncada = "Escribio el RSF en el archivo";

                            //Llena el PO_
                            sw.WriteLine(ReemplazaCaractersNoPermitidos(ds.Tables[0].Rows[0]["C3A4_PO_RegId"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_PO_DocumentReference"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_PO_DocumentIdentifier"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_PO_PurchaseOrder"].ToString().Trim() + "|" +
                                                                         ds.Tables[0].Rows[0]["C3A4_PO_DropShip"].ToString().Trim() + "|" +
                                                                         ""));

                            // Each marker replaces the previous one, so after a failure the catch
                            // reports only the last step that succeeded.
                            linea_truncada = "Escribio el PO_ en el archivo";

                            //Se Arma la parte del Detalle
                            oPers.Sentencia = "select * from b2b_3A4Det where Id_B2B_3A4_cab=" + ds.Tables[0].Rows[0]["Id_B2B_3A4_cab"].ToString().Trim();
                            // Fetches the detail rows linked to the header's id, which is embedded
                            // in the query without quotes.
                            DataSet ds10 = oPers.Muestra(oTran, oCon);


                            linea_truncada = "Paso Query para armar el detalle del archivo";
                            // With no detail rows the file ends after the PO_ line.
                            if (ds10.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow drPRO in ds10.Tables[0].Rows)
                                {
                                    // Each detail row's transportation date becomes yyyyMMddZ. A
                                    // value that cannot be parsed throws, and the catch makes the
                                    // method return false.
                                    string FechaProTran = drPRO["D3A4_PROTransportationDate"].ToString().Trim();
                                    FechaProTran = DateTime.Parse(FechaProTran).ToString("yyyyMMdd");
                                    FechaProTran += "Z";

                                    sw.WriteLine(ReemplazaCaractersNoPermitidos(drPRO["D3A4_PRORegId"].ToString().Trim() + "|" +
                                                                         drPRO["D3A4_PROLineNumber"].ToString().Trim() + "|" +
                                                                         drPRO["D3A4_PROClasificationCode"].ToString().Trim() + "|" +
                                                                         drPRO["D3A4_PROProductIdentification"].ToString().Trim() + "|" +
                                                                         drPRO["D3A4_PROUnit"].ToString().Trim() + "|" +
                                                                         drPRO["D3A4_PROProductQuantity"].ToString().Trim() + "|" +
                                                                         drPRO["D3A4_PROTransportationCode"].ToString().Trim() + "|" +
                                                                         FechaProTran + "|" +
                                                                         drPRO["D3A4_PRODropShip"].ToString().Trim() + "|" +
                                                                          ""));

                                    // Updated for each detail row, so after a failure the marker
                                    // reflects the last PRO line written.
                                    linea_truncada = "Escribio el PRO en el archivo";
                                }
                            }
                            // Closing flushes the file before translation reads it from disk.
                            sw.Close();
                        }
                        finally
                        {
                            // Releases the file handle even when a line fails to build.
                            if (sw != null) ((IDisposable)sw).Dispose();
                        }

                        // Stores the text file name on every 3A4 header of the incidence, inside
                        // the transaction and before translation runs.
                        Sinserta = "update B2B_3A4CAB set C3A4_Archivo = '" + SqlTexto(Archivo) + "'";
                        Sinserta = Sinserta + "where id_incidencia ='" + SqlTexto(Incidencia) + "'";
                        oPers.Sentencia = Sinserta;
                        Bitacora(Sinserta);
                        // The update goes through Muestra with the caller's transaction, like the
                        // earlier queries.
                        oPers.Muestra(oTran, oCon);
                        // Prueba para Traducir el Archivo


                        CallTr.FileNameResponse = CarpetaDestino + "\\" + Archivo.Replace("txt", "xml");
                        CallTr.MapsPath = "c:\\proyectos\\Calranex\\Maps\\CALRANEX";

                        // Translates with the 3A4Req map. On failure strError receives
                        // CallTr.Error and the path, EnviaMensaje reports it, and the throw leads
                        // to a second report from the catch.
                        if (!CallTr.RunTraduction("MiviTec", "CALRANEX", "3A4Req", CarpetaDestino + "\\" + Archivo))
                        {
                            strError = "Al traducir: " + CallTr.Error + "\n" + pathString;
                            EnviaMensaje(Archivo, strError, oCon, oTran);
                            throw new System.ArgumentNullException();
                        }

                        //Poner el Archivo 
                        if (!ColocaArchivoaEnviar(CallTr.FileNameResponse))
                        {
                            // A failed placement adds a note to linea_truncada and reports it
                            // through EnviaMensaje; the method still returns true.
                            linea_truncada = linea_truncada + "No se coloco el archivo: " + CallTr.FileNameResponse + " en el servidor para enviar";
                            EnviaMensaje(Archivo, linea_truncada, oCon, oTran);
                        }
                    }
                }
                // This assignment runs on every path that reaches the success return, including
                // after a file was generated and placed.
                linea_truncada = "NO Obtuvo datos para armar el archivo 3A4";
                // Success covers a skipped notification, a missing header, and completed
                // generation.
                return true;
            }
            catch (Exception e)
            {
                // Appends to the existing mensajes, so text from earlier failures in the same
                // instance builds up.
                mensajes = mensajes + e.Message + "\n" + linea_truncada;
                // MensajeError receives the same accumulated text.
                MensajeError = mensajes;
                // Reports the failure through EnviaMensaje using the fileName field and the
                // caller's connection and transaction, then signals failure to the caller.
                EnviaMensaje(fileName, mensajes, oCon, oTran);
                return false;
            }
        }
    }
}
#pragma warning restore 1591
