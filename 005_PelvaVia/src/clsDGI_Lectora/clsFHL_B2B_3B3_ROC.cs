/*
 * Produces the outgoing 3B3 ROC XML for one incident and writes it to a network folder and to a
 * dated local backup. genera opens a transaction and runs three steps in order: check whether the
 * incident was already generated, build the XML, and write the file. It commits only when all
 * three pass and rolls back otherwise. The caller sets ID_Incidencia before the call, the XML text
 * passes between steps in the XML property, and the output path is kept in ArchivoRuta.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using PelvaVia;

namespace clsDGI_Lectora
{
    public class clsFHL_B2B_3B3_ROC : clsFHL_ClaseBase
    {/**************************/
        private string v_ID_Incidencia;
        private string v_RMA;
        private string v_XML;
        private string v_ArchivoRuta;
        private string v_C3B3_Archivo;
        /**************************/

        public clsFHL_B2B_3B3_ROC ()
        {
        }

        public bool genera()
        {
            bool bDevuelve = false;
            // Each step runs only if the previous one succeeded. When generadoAnteriormente
            // reports true, the call rolls back and returns false without writing any file.
            if (!BeginTransaction())
                return bDevuelve;

            //Evita que se vuelva a procesar
            else if (this.generadoAnteriormente())
            {
                Rollback();
                return bDevuelve;
            }
            else if (!generaXML())//Genera el B2B_3B3_ROC
            {
                Rollback();
                return bDevuelve;
            }
            else if (!escribeXML())//Escribe un archivo con la información del XML generado.
            {
                Rollback();
                return bDevuelve;
            }
            else
            {
                Commit();
                bDevuelve = true;
                return bDevuelve;
            }


        }


        private bool escribeXML()
        {
            bool bDevuelve = false;

            #region RUTINA CORRECTA PARA GENERAR EL ARCHIVO
            string v_C3B3_Archivo_Nombre = "";

            // A null or blank C3B3_Archivo gets a generated name: "FHL3b3", then a twelve-digit
            // yyMMddHHmmss timestamp, then ".xml".
            if (C3B3_Archivo == null || C3B3_Archivo.Trim().Length == 0)
            {
                v_C3B3_Archivo_Nombre = "FHL3b3" + System.DateTime.Now.ToString("yyMMddHHmmss") + ".xml";
            }
            else
            {
                v_C3B3_Archivo_Nombre = C3B3_Archivo;
            }

            //Abre una carpeta compartida de red a la que se conectará sin necesidad de iniciar sesión de en el SO
            NetworkConnection nc = new NetworkConnection("\\\\" + System.Configuration.ConfigurationManager.AppSettings["ServidorADS"] + "\\c$", new System.Net.NetworkCredential("administrador", "<password>", "EXAMPLE-DOMAIN"));
            // Both shares are connected before the try block so that the finally block can release
            // them.
            NetworkConnection nc1 = new NetworkConnection("\\\\" + System.Configuration.ConfigurationManager.AppSettings["ServidorServiciosFH"] + "\\d$", new System.Net.NetworkCredential("administrator", "<password>", "svr-example"));
            
            try
            {
                Sentencia = @"EXEC sp_FHL_TransaccionComportamiento_Consulta @Trc_ClaveTransaccion = '3B3',@Trc_ClaveComportamiento = 'CarpetaSaliente'";
                // The folder comes from Trc_Valor in the first row of the last table returned,
                // joined to the file name with a backslash. If no row is returned, indexing
                // Rows[0] throws and the catch turns this into a result message.
                DataSet dtsRuta =  GeneraSet();

                //Genera el archivo con la ubicacion direccionada por el sp_FHL_TransaccionComportamiento_Consulta Trc_Valor
                ArchivoRuta = dtsRuta.Tables[dtsRuta.Tables.Count - 1].Rows[0]["Trc_Valor"] + @"\" + v_C3B3_Archivo_Nombre;
                // Opened in overwrite mode, so if the name already exists that file is replaced by
                // the new XML.
                using (StreamWriter swaDatos = new StreamWriter(ArchivoRuta, false))
                {
                    swaDatos.WriteLine(XML);
                    swaDatos.Close();
                }

                // A missing file after the write returns false, and genera then rolls back.
                if (!File.Exists(ArchivoRuta))
                {
                    generaResultado((int)TiposDeResultado.Mensaje,"No se logró confirmar la generación de la transacción 3B3 ROC.");
                    return bDevuelve;
                }


                string subCarpetaAnio = System.DateTime.Now.ToString("yyyy") + @"\";
                string subCarpetaMes = System.DateTime.Now.ToString("MM") + @"\";
                string subCarpetaDia = System.DateTime.Now.ToString("dd") + @"\";
                string subCarpeta = subCarpetaAnio + subCarpetaMes + subCarpetaDia;

                #region RESPALDO FH
                // The backup goes under a local yyyy\MM\dd folder with the same file name. It
                // opens in append mode, so a reused name adds the new XML after the old content.
                string rutaRespaldo = @"C:\TMP\FH_Calranex\3B3_ROC\" + subCarpeta + v_C3B3_Archivo_Nombre;
                if (!Directory.Exists(Path.GetDirectoryName(rutaRespaldo)))
                    Directory.CreateDirectory(Path.GetDirectoryName(rutaRespaldo));

                using (StreamWriter swaRespaldo = new StreamWriter(rutaRespaldo, true))
                {
                    swaRespaldo.WriteLine(XML);
                    swaRespaldo.Close();
                }
                #endregion

                bDevuelve = true;
            }
            catch (Exception ex)
            {
                generaResultado((int)TiposDeResultado.Mensaje,"No fue posible generar el archivo. "+ex.Message);
            }
            finally
            {
                // Disposing cancels both share connections whatever the outcome.
                nc1.Dispose();
                nc.Dispose();
                
            }


            #endregion

            return bDevuelve;
        }

        /// <summary>
        /// Genera el XML de la transacción
        /// </summary>
        /// <returns></returns>
        private bool generaXML()
        {
            bool bDevuelve = false;

            // Clearing these first means a value left over from an earlier call cannot make the
            // non-empty check below pass.
            XML = "";
            MensajeDeResultado = "";

            long idIncidencia;
            // A number is sent only if ID_Incidencia parses as a long after trimming. " 42 " sends
            // 42, while null or "A12" sends NULL.
            Sentencia = @"EXEC sp_FHL_B2B_3B3_ROC @ID_Incidencia = " + (ID_Incidencia == null || !long.TryParse(ID_Incidencia.Trim(), out idIncidencia) ? "NULL" : idIncidencia.ToString());
            GeneraSet();

            asignaValores();

            if (XML !="")
                bDevuelve = true;
            else
                generaResultado((int)TiposDeResultado.Mensaje,"No se pudo generar el XML B2B_3B3. "+(MensajeDeResultado??""));

            return bDevuelve ;
        }


        public bool generadoAnteriormente()
        {
            long idIncidencia;
            Sentencia = @"EXEC sp_FHL_B2B_3B3_ROC_Existe @ID_Incidencia = " + (ID_Incidencia == null || !long.TryParse(ID_Incidencia.Trim(), out idIncidencia) ? "NULL" : idIncidencia.ToString());

            // The negation means this returns true, "already generated", when ExecConResultadoStd
            // returns false.
            return (!ExecConResultadoStd());
        }



        /************************************************************************************/
        public string ID_Incidencia
        {
            get { return v_ID_Incidencia; }
            set { v_ID_Incidencia = value; }
        }
        public string RMA
        {
            get { return v_RMA; }
            set { v_RMA = value; }
        }
        public string XML 
        {
            get { return v_XML; }
            set { v_XML = value; }
        }
        public string ArchivoRuta
        {
            get { return v_ArchivoRuta; }
            set { v_ArchivoRuta = value; }
        }
        public string C3B3_Archivo
        {
            get { return v_C3B3_Archivo; }
            set { v_C3B3_Archivo = value; }
        }
        /************************************************************************************/


    }
}
