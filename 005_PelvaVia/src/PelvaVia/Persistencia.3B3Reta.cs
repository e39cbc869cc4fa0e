/*
 * Builds a 3B3 response file for one incidencia and document type, then turns it into XML for
 * sending. The newest matching header row in B2B_3B3CAB is read inside the caller's connection and
 * transaction. Its values are written as four pipe-delimited lines (DOC, From, To, SSH) into a
 * text file, whose folder and name come from two more queries. The file goes through the
 * translator. On success the generated path is written back to the table and the XML is placed for
 * sending. The shared fields oPers, linea_truncada, Sinserta, CarpetaDestino and Archivo carry
 * state between these steps.
 */
using System;
using System.IO;
using System.Data;
using ATEB.Traductor;

namespace PelvaVia
{
   /// <summary>
   /// Nombre del proceso: Persistencia
   /// Descripcion: Proceso de acceso a datos  
   /// </summary>
   public partial class Persistencia : clsFHL_LecturaXML
   {
       /// <summary>
       /// Genera3b3Reta
       /// 
       /// Proceso que genera el archivo de Respuesta para el RETA
       /// </summary>
       /// <param name="Ticket">(string) Ticket que pertenece al impreso que se envio</param>
       /// <param name="Tipo">(string) Tipo que identifica el tipo de documento para el RETA</param>
       /// <param name="Oconecc"> (IDbConnection) Apuntador a la conexion a la base de datos</param>
       /// <param name="Trans"> (IDbTransaction) Apuntador a la transaccion a la base de datos</param>
       /// <returns>(bool) true (True) si se realizo la generacion de la respusta del RETA o false (False) si no fue asi</returns>
       public bool Genera3b3Reta(string Ticket, string Tipo, IDbConnection Oconecc, IDbTransaction Trans)
       {
           // Stays false unless translation succeeds, which is the only path that sets it to true.
           bool retorno = false;
            
            // oPers is shared helper state, so its database and server are set before its first
            // query and set again before the parameter lookup.
            oPers.BaseDatos = BaseDatos;
            oPers.Servidor = Servidor;

            String Sentencia = "";
             String MessageType = "3b3";

             ATEB.Traductor.CallTraduction oCall = new CallTraduction();

             try
             {

                // When NotificarB2B says no notification is due, the method stops before any query
                // or file work and returns true, so the caller sees success.
                if(!NotificarB2B(Ticket,Oconecc, Trans))
                {
                    return(true);
                }

             #region Construccion Query
                // TOP 1 together with ORDER BY Id_B2B_3B3_Cab DESC picks the newest header row
                // when several share the same incidencia and ship description.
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
                oPers.Sentencia += "C3B3_SSHService,C3B3_SSHWeigth,C3B3_SSHUom,C3B3_DocDateTime,C3B3_SSHMessageDate,C3B3_SSHDateTimeEvent,C3B3_SSHWeigth,C3B3_SSHPhoneContact " ;

                // Both values go through EscapaSql before they are concatenated, so a quote inside
                // Ticket or Tipo is doubled and does not end the literal.
                oPers.Sentencia += " from B2B_3B3CAB " +
                        "where id_incidencia='" + EscapaSql(Ticket) + "' and C3B3_SSHShipDescription='" + EscapaSql(Tipo) + "' Order By Id_B2B_3B3_Cab desc";
                    
                Sentencia = oPers.Sentencia;
                Bitacora(Sentencia);

                // Muestra runs whatever is in oPers.Sentencia on the caller's connection and
                // transaction. Every later query reuses it by replacing Sentencia first.
                DataSet muestra = oPers.Muestra(Trans, Oconecc);

                // linea_truncada is a progress marker. If an exception is thrown, the catch block
                // appends its last value to the message, which shows how far the method got.
                linea_truncada = "Genero el query para generar archivo 3b3";

                // No matching row means nothing to write, so the method returns false before any
                // file is created.
                if (muestra.Tables[0].Rows.Count == 0)
                {
                linea_truncada = "NO encontro datos para generar el archivo";
                Bitacora(linea_truncada);
                return (false);
                }
                 #endregion

               linea_truncada = "Encontro datos para generar archivo 3b3";

                #region traduccion

                oPers.BaseDatos = BaseDatos;
                oPers.Servidor  = Servidor;
                // Reads the output folder from a gestion parameter table. If no row comes back,
                // CarpetaDestino keeps whatever value it already had.
                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_out'";
                DataSet muestra5 = oPers.Muestra(Trans, Oconecc);
                if(muestra5.Tables[0].Rows.Count>0)
                {
                    CarpetaDestino = muestra5.Tables[0].Rows[0][0].ToString(); 
                }

                linea_truncada = "Obtuvo la carpeta destino para generar el archivo";

                // A database function supplies the file name for message type "3b3". As with the
                // folder, an empty result leaves Archivo unchanged.
                oPers.Sentencia = "select  fh_calranex.dbo.nombrearchivo ('" + MessageType + "')";
                DataSet muestra6 = oPers.Muestra(Trans, Oconecc);
                if (muestra6.Tables[0].Rows.Count > 0)
                {
                    Archivo = muestra6.Tables[0].Rows[0][0].ToString();
                }
                // The full path is folder plus backslash plus file name. Surrounding spaces are
                // trimmed from the folder but not from the name.
                String Archivo1 = CarpetaDestino.Trim() + "\\" + Archivo;
                linea_truncada = "Armo correctamente el nombre del archivo para la generacion";
                Bitacora(linea_truncada + ":               " + Archivo1);

                FileStream Fs = new FileStream(Archivo1, FileMode.OpenOrCreate, FileAccess.Write);
                StreamWriter strm = new StreamWriter(Fs);

            String dateformat;
            linea_truncada = "Formateara el campo de fecha del documento";
            dateformat = muestra.Tables[0].Rows[0]["C3B3_DocDateTime"].ToString();
            // The stored value is parsed with the current culture and written in a fixed pattern.
            // A time of 14:07:09 becomes "…T14:07:09.001Z" after the space is replaced and the
            // constant suffix is added. A value that cannot be parsed throws and lands in the
            // catch.
            dateformat = DateTime.Parse(dateformat).ToString("yyyy-MM-dd HH:mm:ss");
            dateformat = dateformat.Replace(' ', 'T');
            dateformat = dateformat + ".001Z";
            linea_truncada = "Logro formatear el campo de fecha del documento";

             //Generando el registro de DOC

            strm.WriteLine(muestra.Tables[0].Rows[0]["C3B3_DocRegId"].ToString().Trim()+"|"
             + muestra.Tables[0].Rows[0]["C3B3_DocPipId"].ToString().Trim()  + "|"
             + muestra.Tables[0].Rows[0]["C3B3_DocFunCode"].ToString().Trim()  + "|"
             + muestra.Tables[0].Rows[0]["C3B3_DocDocId"].ToString().Trim() + "|"
             + dateformat  + "|"
             + muestra.Tables[0].Rows[0]["C3B3_DocDocVersion"].ToString().Trim()  + "|");

             linea_truncada = "Estaba escribiendo la linea del DOC en el archivo";

             // The From-partner line has the same nine-field layout as the To-partner line that
             // follows. Each field is trimmed and followed by a pipe, so the line ends with a
             // trailing pipe.
             strm.WriteLine(muestra.Tables[0].Rows[0]["C3B3_F_RRegId"].ToString().Trim()     +"|"
             +muestra.Tables[0].Rows[0]["C3B3_F_RClassCode"].ToString().Trim()   +"|"
             +muestra.Tables[0].Rows[0]["C3B3_F_RPartnerId"].ToString().Trim()   +"|"
             +muestra.Tables[0].Rows[0]["C3B3_F_RPartnerName"].ToString().Trim()+"|"
             +muestra.Tables[0].Rows[0]["C3B3_F_RChainCode"].ToString().Trim()  +"|"
             +muestra.Tables[0].Rows[0]["C3B3_F_RPartClassCode"].ToString().Trim()   +"|"
             +muestra.Tables[0].Rows[0]["C3B3_F_RContactName"].ToString().Trim()+"|"
             +muestra.Tables[0].Rows[0]["C3B3_F_REmail"].ToString().Trim()   +"|"
             +muestra.Tables[0].Rows[0]["C3B3_F_RTelephone"].ToString().Trim()   +"|");

             linea_truncada = "Estaba escribiendo la linea del T_R en el archivo";
            
              strm.WriteLine(muestra.Tables[0].Rows[0]["C3B3_T_RRegId"].ToString().Trim()     +"|"
              +muestra.Tables[0].Rows[0]["C3B3_T_RClassCode"].ToString().Trim()   +"|"
              +muestra.Tables[0].Rows[0]["C3B3_T_RPartnerId"].ToString().Trim()   +"|"
              +muestra.Tables[0].Rows[0]["C3B3_T_RPartnerName"].ToString().Trim()+"|"
              +muestra.Tables[0].Rows[0]["C3B3_T_RChainCode"].ToString().Trim()  +"|"
              +muestra.Tables[0].Rows[0]["C3B3_T_RPartClassCode"].ToString().Trim()   +"|"
              +muestra.Tables[0].Rows[0]["C3B3_T_RContactName"].ToString().Trim()+"|"
              +muestra.Tables[0].Rows[0]["C3B3_T_REmail"].ToString().Trim()   +"|"
              +muestra.Tables[0].Rows[0]["C3B3_T_RTelephone"].ToString().Trim()   +"|"        );

             linea_truncada = "Estaba escribiendo la linea del F_R en el archivo";
             
             linea_truncada = "Formateara el campo de fecha del SSHMessageDate";
             // The SSH message date and the event date use the same formatting as the DOC date,
             // each with the fixed ".001Z" suffix.
             String dateformat1 = muestra.Tables[0].Rows[0]["C3B3_SSHMessageDate"].ToString();
             dateformat1 = DateTime.Parse(dateformat1).ToString("yyyy-MM-dd HH:mm:ss");
             dateformat1 = dateformat1.Replace(' ', 'T');
             dateformat1 = dateformat1 + ".001Z";
             linea_truncada = "Logro formatear la fecha del SSHMessageDate";

             linea_truncada = "Formateara el campo de fecha del SSHDateTimeEvent";
             String dateformat2 = muestra.Tables[0].Rows[0]["C3B3_SSHDateTimeEvent"].ToString();
             dateformat2 = DateTime.Parse(dateformat2).ToString("yyyy-MM-dd HH:mm:ss");
             dateformat2 = dateformat2.Replace(' ', 'T');
             dateformat2 = dateformat2 + ".001Z";
             linea_truncada = "Logro formatear la fecha del SSHDateTimeEvent";

             linea_truncada = "Hara validaciones del Job Number";
             string shipref;
             // The ship reference falls back to the header id when it is NULL or an empty string.
             // A value made only of spaces is not empty here, so it is kept and trimmed to an
             // empty field.
             if(muestra.Tables[0].Rows[0]["C3B3_SSHShipReference"] == DBNull.Value)
             {
                 shipref = muestra.Tables[0].Rows[0]["Id_B2B_3B3_cab"].ToString().Trim();		            
             }
             else
             {
                 if (muestra.Tables[0].Rows[0]["C3B3_SSHShipReference"].ToString().Length == 0)
                {
                    shipref = muestra.Tables[0].Rows[0]["Id_B2B_3B3_cab"].ToString().Trim();		            
                }

               else
                {
                    shipref = muestra.Tables[0].Rows[0]["C3B3_SSHShipReference"].ToString().Trim();
                }
             }
             
             // The ship type is the constant "SRN" unless Tipo is exactly "DPD", in which case the
             // row's own ship type is used.
             string SHIPTYPE = "SRN";
                if (Tipo == "DPD")
                    SHIPTYPE = muestra.Tables[0].Rows[0]["C3B3_SSHShiptype"].ToString().Trim();

            //Generando registro de SSH
             Sinserta = muestra.Tables[0].Rows[0]["C3B3_SSHRegId"].ToString().Trim()       +"|"
           + dateformat1.Trim() + "|"
           + muestra.Tables[0].Rows[0]["C3B3_SSHOrderNumber"].ToString().Trim()           +"|"
           + muestra.Tables[0].Rows[0]["C3B3_SSHSignature"].ToString().Trim()             +"|"
           + muestra.Tables[0].Rows[0]["C3B3_SSHScacCode"].ToString().Trim()              +"|"
           + dateformat2.Trim() + "|"
           + muestra.Tables[0].Rows[0]["C3B3_SSHShipCode"].ToString().Trim()              +"|"
           + muestra.Tables[0].Rows[0]["C3B3_SSHShipDescription"].ToString().Trim()       +"|"
           + muestra.Tables[0].Rows[0]["C3B3_SSHShipReporting"].ToString().Trim()         +"|"
           +shipref +"|"
           +SHIPTYPE.Trim()  +"|"
           + muestra.Tables[0].Rows[0]["C3B3_SSHTpLocation"].ToString().Trim()            +"|"
           + muestra.Tables[0].Rows[0]["C3B3_SSHTpAccount"].ToString().Trim()             +"|"
           + muestra.Tables[0].Rows[0]["C3B3_SSHService"].ToString().Trim()               +"|"
           + muestra.Tables[0].Rows[0]["C3B3_SSHWeigth"].ToString().Trim()                +"|"
           + muestra.Tables[0].Rows[0]["C3B3_SSHUom"].ToString().Trim()                   + "|"
           + muestra.Tables[0].Rows[0]["C3B3_SSHPhoneContact"].ToString().Trim()          + "|";

            // The accented-letter replacements apply only to the SSH line. The DOC, From and To
            // lines were already written unchanged.
            Sinserta = Sinserta.Replace("ü","u");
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
            
        strm.WriteLine(Sinserta);

        linea_truncada = "Estaba escribiendo la linea del SSH en el archivo";

        // Closing the writer flushes the text to disk, and this must happen before the translator
        // reads the file.
        strm.Close();
        Bitacora("Numero de Orden: " + muestra.Tables[0].Rows[0]["C3B3_SSHOrderNumber"].ToString().Trim() +
                "TLP: " + muestra.Tables[0].Rows[0]["C3B3_SSHTpAccount"].ToString().Trim());

        linea_truncada = "Cerro el archivo de generacion";


        // Every occurrence of "txt" in the path becomes "xml", so a folder name containing "txt"
        // is changed as well as the extension.
        oCall.FileNameResponse = Archivo1.Replace("txt", "xml");

       oCall.MapsPath = "c:\\proyectos\\Calranex\\Maps\\CALRANEX";

        linea_truncada = "Obtuvo los mapas para la traduccion del archivo";

        // The translator reads the text file with the 3B3 map from MapsPath and writes to
        // FileNameResponse. A false return means the translation failed.
        if (!oCall.RunTraduction("MiviTec", "CALRANEX", "3B3", Archivo1))
        {
            // The failure details, with Ticket and Tipo, are logged and sent through EnviaMensaje
            // before the exception is raised.
            strError = "Al traducir: " + oCall.Error + "\n" + Archivo1 +
                       "     Ticket:  " + Ticket + "    Tipo:  " + Tipo;
            Bitacora(strError);
            EnviaMensaje(Archivo1, strError, Oconecc, Trans);

            retorno = false;
            // The exception is caught by this method's own catch block. That block replaces
            // mensajes with the exception text plus linea_truncada and returns false.
            throw new ArgumentNullException();
        }
        else 
        {
           retorno = true;

           // Stores the generated text-file path on rows of this incidencia whose ship code is
           // 'DDS'. This filter is not the ShipDescription = Tipo filter that the select used.
           Sinserta = "update B2B_3B3CAB set C3B3_Archivo = '" + EscapaSql(Archivo1) + "'";
           Sinserta = Sinserta + "where id_incidencia='" + EscapaSql(Ticket) + "' and C3B3_SSHShipCode='DDS' ";
           oPers.Sentencia = Sinserta;
           Bitacora(Sinserta);
           // The update goes through Muestra on the same transaction, so it commits or rolls back
           // with the caller's work.
           oPers.Muestra(Trans, Oconecc);


           // Failing to place the XML file only triggers a message. retorno stays true because the
           // file was already generated and translated.
           if (!ColocaArchivoaEnviar(oCall.FileNameResponse))
           {
               linea_truncada = linea_truncada + "No se coloco el archivo: " + oCall.FileNameResponse + " en el servidor para enviar";
               EnviaMensaje(Archivo, linea_truncada, Oconecc, Trans);
           }

           linea_truncada = "Tradujo el archivo de txt a xml";
        }

        #endregion


        return(retorno);
             }
             catch (Exception Excepcion)
             {
                 // Any exception in the try block, including parse errors, file errors and
                 // translation failure, ends here. The caller gets false and reads the details in
                 // mensajes.
                 mensajes = Excepcion.Message + "\n" + linea_truncada;
                 return (false);
             }
         }

       /// <summary>
       /// Escapa las comillas simples de un valor que se coloca dentro de una sentencia SQL
       /// </summary>
       private static string EscapaSql(string valor)
       {
           // Doubles every single quote, so O'Neil becomes O''Neil. A null value gives an empty
           // string.
           return valor == null ? "" : valor.Replace("'", "''");
       }
    }
}
