/*
 * Copies an XML file between a network share and a local pending folder, saves its cleaned text
 * through a stored procedure, and logs each step to a text file. It inherits from
 * clsFHL_ClaseBase, which runs SQL in Sentencia, stores outcomes in Resultado and
 * MensajeDeResultado, and throws when lanzarExcepciones is set. transferirArchivo must run first,
 * because it leaves ArchivoRuta holding the full path of the copied file. guardaXML then checks
 * that path, reads the file, runs the procedure and copies the returned row into matching public
 * properties.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Configuration;
using System.Xml.Serialization;

namespace PelvaVia
{
    /// <summary>
    /// Clase utilizada para la lectura y manejo de los documentos XML procedentes de calranex.
    /// </summary>
    public class clsFHL_LecturaXML : clsFHL_ClaseBase
    {
        #region "Variables"

        private int m_ID_PersonaEntidad;
        private int m_ID_XML_Entrante;
        private int m_ID_XML_Tipo;
        /// <summary>
        /// ArchivoRuta holds a folder before a transfer and a full file path after it;
        /// ArchivoCarpeta is only used as the destination folder when sending.
        /// </summary>
        private string m_ArchivoCarpeta = "";
        private string m_ArchivoRuta = "";
        private string m_Xen_XML_ArchivoNombre = "";
        private string m_Xen_XML = "";
        private bool m_Pruebas = false;
        #endregion

        public clsFHL_LecturaXML()
        {
        }

        /// <summary>
        /// Método que transfiere un archivo de xml de la ruta definida al repositorio de pendientes.
        /// </summary>
        /// <param name="Envia">Envia al repositorio</param>
        public bool transferirArchivo(bool Envia)
        {
            bool res = false;
            if (Envia)
            {
                // Every failure here is reported through generaResultado, which throws instead of
                // returning false when lanzarExcepciones is true.
                Bitacora("incia transferencia de archivo del 64 al 112");

                Bitacora("ya se conecto al 112");
                // The share connection stays open only inside this using block, so the copy must
                // happen within it.
                using (NetworkConnection nc = new NetworkConnection(@"\\" + ConfigurationManager.AppSettings["ServidorArchivosCalranex"] + @"\E$", new NetworkCredential(@"administrador", @"<password>", "EXAMPLE-DOMAIN")))
                {
                    try
                    {
                        Bitacora("ya se conecto al 64");
                        Bitacora("Inicia la copia del archivo:" + Xen_XML_ArchivoNombre);
                        // ArchivoRuta must hold only the source folder before this call, because
                        // the file name is appended to it here.
                        ArchivoRuta += Xen_XML_ArchivoNombre;
                        File.Copy(ArchivoRuta, ArchivoCarpeta + Xen_XML_ArchivoNombre, true);
                        res = true;
                    }
                    catch (Exception e)
                    {
                        generaResultado((int)TiposDeResultado.Mensaje, "No fue posible transferir el archivo. " + e.Message);
                        Bitacora("Fayuler:TransferirARchivo:" + e.Message);
                    }
                }
            }
            else
            {
                Bitacora("incia transferencia de archivo del 64 a local");
                using (NetworkConnection nc = new NetworkConnection(@"\\" + ConfigurationManager.AppSettings["ServidorArchivosCalranex"] + @"\E$", new NetworkCredential(@"administrador", @"<password>", "EXAMPLE-DOMAIN")))
                {
                    try
                    {
                        Bitacora("ya se conecto al 64");
                        string FecCarpeta = Xen_XML_ArchivoNombre.Substring(0, 8);
                        string IndCarpeta = Xen_XML_ArchivoNombre.Substring(Xen_XML_ArchivoNombre.IndexOf("PIP"));
                        IndCarpeta = IndCarpeta.Substring(0, IndCarpeta.IndexOf(".")).Replace("PIP", "");
                        Bitacora("Inicia la copia del archivo:" + Xen_XML_ArchivoNombre);
                        // Pruebas chooses both the local folder and the remote Pruebas or
                        // Produccion source folder, so the two stay paired.
                        if (!Pruebas)
                            ArchivoRuta = @"c:\calranex\in\pendiente\";
                        else
                            ArchivoRuta = @"c:\calranex\in\pendiente\Pruebas\";


                        if (!Pruebas)
                            File.Copy(@"\\" + ConfigurationManager.AppSettings["ServidorArchivosCalranex"] + @"\E$\FH\B2B\Calranex\Produccion\in\Pendiente\" + Xen_XML_ArchivoNombre, ArchivoRuta + "\\" + Xen_XML_ArchivoNombre, true);


                        if (Pruebas)
                            File.Copy(@"\\" + ConfigurationManager.AppSettings["ServidorArchivosCalranex"] + @"\E$\FH\B2B\Calranex\Pruebas\in\Pendiente\" + Xen_XML_ArchivoNombre, ArchivoRuta + "\\" + Xen_XML_ArchivoNombre, true);

                        // This leaves ArchivoRuta as the full local path, which guardaXML reads
                        // through validaExistenciaArchivo and asignaValoresXML.
                        ArchivoRuta += Xen_XML_ArchivoNombre;
                        res = true;
                    }
                    catch (Exception e)
                    {
                        generaResultado((int)TiposDeResultado.Mensaje, "No fue posible transferir el archivo. " + e.Message);
                        Bitacora("Fayuler:TransferirARchivo:" + e.Message);
                    }
                }
            }
            //Retorno
            return res;
        }

        /// <summary>
        /// Método que guarda el XML de entrada en la base de datos.
        /// </summary>
        /// <returns></returns>
        protected bool guardaXML()
        {
            if (!validaExistenciaArchivo())
            {
                return false;
            }
            //>Asignando valores para guardar el XML de entrada...
            Bitacora("Entrara a asignaValoresXML");
            this.asignaValoresXML();
            Bitacora("Salio de asignaValoresXML");
            //>guardando el resgistro del XML de entrada...
            Bitacora("Guardara XML en Tablas");
            // IDs of zero or less and blank strings are sent as NULL, and single quotes are
            // doubled; for example, a file name of a'b.xml becomes 'a''b.xml', and ID_XML_Tipo 0
            // becomes @ID_XML_Tipo = NULL.
            Sentencia = "EXEC sp_FHL_XML_Entrante "+
                " @ID_XML_Tipo = " + (this.ID_XML_Tipo <= 0 ? "NULL" : this.ID_XML_Tipo.ToString()) +
                ",@ID_PersonaUsuario = " + (this.ID_PersonaUsuario <= 0 ? "NULL" : this.ID_PersonaUsuario.ToString()) +
                ",@ID_Estatus = " + (this.ID_Estatus <= 0 ? "NULL" : this.ID_Estatus.ToString()) +
                ",@Xen_XML_ArchivoNombre = " + (this.Xen_XML_ArchivoNombre == null || this.Xen_XML_ArchivoNombre.Trim().Length == 0 ? "NULL" : "'" + this.Xen_XML_ArchivoNombre.Trim().Replace("'", "''") + "'") +
                ",@Xen_XML = " + (this.Xen_XML == null || this.Xen_XML.Trim().Length == 0 ? "NULL" : "'" + this.Xen_XML.Trim().Replace("'", "''") + "'");
            // ExecConResultadoStd succeeds only when the last result table's first row has Error
            // equal to 0. asignaValores then writes each column of that row into the public
            // property with the same name, parsing Int32 and Double values.
            if (this.ExecConResultadoStd())
            {
                Bitacora("Asignara valores");
                this.asignaValores();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Método que asigna los valores necesarios a la variables para poder leer y manejar los xml de bitácora
        /// </summary>
        private void asignaValoresXML()
        {
            // This replaces Xen_XML_ArchivoNombre with the name taken from the path, which also
            // sets the log file that Bitacora writes to from this point on.
            Xen_XML_ArchivoNombre = Path.GetFileName(ArchivoRuta);
            //>Extrayendo la bitacora...
            Xen_XML = File.ReadAllText(ArchivoRuta)
                .Replace("\n", "")
                .Replace("\r", "")
                .Replace(" <", "<")
                .Replace(" >", ">");
        }

        /// <summary>
        /// Método que verifica si existe o no el archivo.
        /// </summary>
        /// <returns></returns>
        private bool validaExistenciaArchivo()
        {

            bool existe = false;
            // On failure, generaResultado also stores the message in Resultado, replacing any
            // earlier result set.
            try
            {
                existe = File.Exists(ArchivoRuta);
            }
            catch (Exception e)
            {
                existe = false;
                generaResultado((int)TiposDeResultado.Mensaje, "No se encontró el archivo especificado. " + e.Message);
                return existe;
            }
            if (!existe)
            {
                generaResultado((int)TiposDeResultado.Mensaje, "No se encontró el archivo especificado.");
            }
            //Retorno..
            return existe;
        }

        /// <summary>
        /// Método de bitácora de log
        /// </summary>
        /// <param name="Mensaje"></param>
        public void Bitacora(string Mensaje)
        {
            string sFullPath = "";
            // The log file name follows the current XML name: ABC.xml gives c:\tmp\ABC.fhl. An
            // empty name gives a yyyyMMddHHmm.fhl name, so each minute gets a new file.
            string sNombre = Xen_XML_ArchivoNombre;
            if (sNombre.Trim().Length == 0)
                sNombre = string.Format("{0:yyyyMMddHHmm}", DateTime.Now) + ".fhl";

            // The replace is case-sensitive and changes every "xml" in the name, not only the
            // extension.
            sFullPath = @"c:\tmp\" + Path.GetFileName(sNombre).Replace("xml", "fhl");
            try
            {

                FileInfo FLbitacora = new FileInfo(sFullPath);
                StreamWriter cBitacora = new StreamWriter(sFullPath, true);
                // Each line starts with the time as HHmmss followed by "!"; for example, 9:05:03
                // gives "090503!".
                Mensaje = DateTime.Now.Hour.ToString().PadLeft(2, '0') + DateTime.Now.Minute.ToString().PadLeft(2, '0') + DateTime.Now.Second.ToString().PadLeft(2, '0') + "!" + Mensaje;

                cBitacora.WriteLine(Mensaje);
                cBitacora.Close();
            }
            catch { }
        }



        /// <summary>
        /// This property hides the base class property of the same name. Base methods such as
        /// obtenerBaseDeDatos read the base one, so a value set here is not seen there.
        /// </summary>
        public int ID_PersonaEntidad {
            get { return m_ID_PersonaEntidad; }
            set { m_ID_PersonaEntidad = value; }
        }

        public int ID_XML_Entrante {
            get { return m_ID_XML_Entrante; }
            set { m_ID_XML_Entrante = value; }
        }

        public int ID_XML_Tipo {
            get { return m_ID_XML_Tipo; }
            set { m_ID_XML_Tipo = value; }
        }

        public string ArchivoCarpeta {
            get { return m_ArchivoCarpeta; }
            set { m_ArchivoCarpeta = value; }
        }

        public string ArchivoRuta {
            get { return m_ArchivoRuta; }
            set { m_ArchivoRuta = value; }
        }

        public string Xen_XML_ArchivoNombre {
            get { return m_Xen_XML_ArchivoNombre; }
            set { m_Xen_XML_ArchivoNombre = value; }
        }

        public string Xen_XML {
            get { return m_Xen_XML; }
            set { m_Xen_XML = value; }
        }

        /// <summary>
        /// When true, files come from and go to the Pruebas folders instead of the production ones.
        /// </summary>
        public bool Pruebas {
            get { return m_Pruebas; }
            set { m_Pruebas = value; }
        }
    }         
}
