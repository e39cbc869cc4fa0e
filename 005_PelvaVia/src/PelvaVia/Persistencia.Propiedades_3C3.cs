/*
 * Takes an incoming 3C3 XML file into the database and holds the settings used by the rest of
 * Persistencia. Proc3C3 opens one connection and transaction, has the file fetched, reads folder
 * parameters through clsPersFH on that same transaction, reads the file from the receive folder
 * through RutaEnCarpeta, and hands its text to a stored procedure whose last result set decides
 * commit or rollback. Valida_Es_OTM reads routing values from a Pip3B11 shipping order XML. The
 * remaining members are plain properties plus typed collections for product and serial-number
 * rows.
 */
namespace PelvaVia
{


    public partial class Persistencia : clsFHL_LecturaXML
    {
        /// <summary>
        /// Used by Proc3C3 for the parameter lookups; Proc3C3 sets its Servidor and BaseDatos,
        /// though those lookups run on the connection Proc3C3 passes in.
        /// </summary>
        private clsPersFH oPers = new clsPersFH();
        private string m_BaseDatos = "";
        private string m_Servidor = "";
        private string m_entidad = "";
        private string m_Archivo = "";
        private string numero_orden = "";
        private string psAlmacen = "";
        private string m_CarpetaOrigen = "";
        private string m_CarpetaDestino = "";
        private string m_Mensaje = "";
        private string ArchivoB2B = "";
        private string m_ID_XML_Session = "";
        private string m_Ticket = "";
        private string m_Motivo = "";
        private string ErrorDesc = "";
        private string mensajes = "";
        private string m_MessageError = "";
        private string m_NvaFechaPOD = "";
        private string m_NvoContacto = "";
        private bool m_usarSendFTP = true;
        private string Sinserta = "";
        private string fileName = "";
        private string NombreBitacora = "";
        /// <summary>
        /// Working text for the current message; Proc3C3 reuses it for successive steps and passes
        /// it to Bitacora.
        /// </summary>
        private string linea_truncada = "";
        private bool m_OrigenLaredo = false;
        private string ruta_archivos_xml = "";
        private string ruta_destino_txt = "";
        /// <summary>
        /// Receive folder read from the ID_b2b_rcv parameter; Proc3C3 resolves Archivo inside it.
        /// </summary>
        private string CarpetaRcv = "";
        private string CarpetaPeso3b18 = "";
        private string strError = "";
        private string m_Carpeta3b18 = "";
        private string m_EstatusOND = "";
        private string m_No3b11Cab = "";

        /// <summary>
        /// All five values come back through ref parameters and are assigned in order, so a failure
        /// part way leaves the earlier ones set; any exception, such as a missing node or fewer
        /// than two PartnerLocationIdentification entries, sets bEsOTM to false and is not
        /// rethrown.
        /// </summary>
        private void Valida_Es_OTM(string RutaXML, ref bool bEsOTM, ref string CarrierServiceLevel, ref string TransportMode, ref string SCAC, ref string SCAC_CODE)
        {
            try
            {
                string ServicioPrincipal = "", ServicioValidacion = "";
                System.Xml.XmlDocument XMLDoc = new System.Xml.XmlDocument();
                // With no resolver, XmlDocument fetches no external DTDs or entities the file
                // refers to.
                XMLDoc.XmlResolver = null;

                Bitacora("Archivo XML: " + RutaXML);
                XMLDoc.Load(RutaXML);

                ServicioPrincipal = XMLDoc.SelectSingleNode("/Pip3B11ShippingOrderNotification/ShippingOrder/ShipmentInformation/RoutingInformation/GlobalShippingServiceLevelCode").InnerText;
                Bitacora("ServicioPrincipal: " + ServicioPrincipal);
                ServicioValidacion = XMLDoc.SelectSingleNode("/Pip3B11ShippingOrderNotification/ShippingOrder/ShipmentInformation/RoutingInformation/transportedBy/PartnerDescription/PhysicalLocation/PartnerLocationIdentification/ProprietaryIdentifierAuthority").InnerText;
                Bitacora("ServicioValidacion: " + ServicioValidacion);

                System.Xml.XmlNodeList ocultos = XMLDoc.SelectNodes("/Pip3B11ShippingOrderNotification/ShippingOrder/ShipmentInformation/RoutingInformation/transportedBy/PartnerDescription/PhysicalLocation/PartnerLocationIdentification");
                SCAC = XMLDoc.SelectSingleNode("/Pip3B11ShippingOrderNotification/ShippingOrder/ShipmentInformation/RoutingInformation/transportedBy/PartnerDescription/BusinessDescription/PartnerBusinessIdentification/ProprietaryBusinessIdentifier").InnerText;
                SCAC_CODE = XMLDoc.SelectSingleNode("/Pip3B11ShippingOrderNotification/ShippingOrder/ShipmentInformation/RoutingInformation/transportedBy/PartnerDescription/BusinessDescription/PartnerBusinessIdentification/ProprietaryDomainIdentifier").InnerText;
                // The first PartnerLocationIdentification node gives the carrier service level and
                // the second the transport mode; ServicioValidacion above reads the first match of
                // the same path, so it equals CarrierServiceLevel.
                CarrierServiceLevel = ocultos[0].SelectSingleNode("ProprietaryIdentifierAuthority").InnerText;
                TransportMode = ocultos[1].SelectSingleNode("ProprietaryIdentifierAuthority").InnerText;

                // True when the two service codes differ or the main one is "NBD"; main "NBD" with
                // validation "NBD" still gives true, while "ABC" with "ABC" gives false.
                bEsOTM = ServicioPrincipal != ServicioValidacion || ServicioPrincipal == "NBD";

                XMLDoc = null;
            }
            catch (System.Exception)
            {
                bEsOTM = false;
            }
        }

        /// <summary>
        /// Copies the 3C3 file, reads the folder parameters and passes the XML to
        /// sp_MELVIFEN_B2B_3C3, all on one transaction. The work is committed only when the
        /// procedure reports Error 0, and the method returns true only in that case.
        /// </summary>
        public bool Proc3C3()
        {
            clsPersFH ofhPers = new clsPersFH();
            // Built from Servidor, BaseDatos and the same app settings clsPersFH uses; every
            // database step below shares this one connection and the transaction begun on it.
            System.Data.SqlClient.SqlConnection oConexion = new System.Data.SqlClient.SqlConnection("server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + BaseDatos + "'");
            System.Data.IDbTransaction oTran;
            bool swRes = false;
            string psIDpedimento = string.Empty;
            System.Data.DataSet osDatos;
            System.Data.DataSet osDatosRes;
            string xmlOT = "";
            System.IO.StreamReader readerXML;

            Bitacora("Conexion: " + Servidor + " - " + BaseDatos);
            oPers.Servidor = Servidor;
            oPers.BaseDatos = BaseDatos;
            oConexion.Open();
            oTran = oConexion.BeginTransaction();

            linea_truncada = "Obtendra el archivo: " + Archivo + " para procesar";
            Bitacora(linea_truncada);

            // The file is fetched first; on failure the method reports, rolls back, closes and
            // returns false without reading any parameter.
            if (ObtieneArchivoaProcesar(Archivo) == false)
            {
                linea_truncada = linea_truncada + "No copio el archivo: " + Archivo + " para procesar, por ";
                Bitacora(linea_truncada);

                mensajes = linea_truncada;
                // EnviaMensaje receives this connection and transaction, so whatever it does
                // through them is undone by the rollback that follows.
                EnviaMensaje(Archivo, mensajes, oConexion, oTran);
                oTran.Rollback();
                oConexion.Close();
                oTran = null;
                oConexion = null;
                return false;
            }
            else
            {
                linea_truncada = "Copio el archivo: " + Archivo + " para procesar";
                Bitacora(linea_truncada);

                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_in'";
                osDatos = oPers.Muestra(oTran, oConexion);
                if (osDatos.Tables[0].Rows.Count > 0)
                {
                    // CarpetaOrigen keeps its previous value when the ID_b2b_in parameter has no
                    // row, whereas CarpetaRcv below is reset to empty.
                    CarpetaOrigen = osDatos.Tables[0].Rows[0][0].ToString().Trim();
                }

                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_rcv'";
                osDatos = oPers.Muestra(oTran, oConexion);
                if (osDatos.Tables[0].Rows.Count > 0)
                {
                    CarpetaRcv = osDatos.Tables[0].Rows[0][0].ToString().Trim();
                }
                else CarpetaRcv = "";


                linea_truncada = "Obtuvo la carpeta CarpetaRcv : " + CarpetaRcv;
                Bitacora(linea_truncada);

                oPers.Sentencia = "Select pag_valor from fh_gestion..FH_gestionparametro where pag_parametro= 'ID_b2b_in' ";
                osDatosRes = oPers.Muestra(oTran, oConexion);
                // Rows[0] is read with no count check and outside the try below, so an empty
                // result raises an exception out of this method before the rollback and close
                // further down.
                psIDpedimento = osDatosRes.Tables[0].Rows[0][0].ToString().Trim();
                // A blank file name is rejected only here, after the fetch and the parameter
                // queries; the rollback and close still run.
                if (Archivo.Trim().Length == 0)
                {
                    Bitacora("Arhivo no proporcionado");
                    oTran.Rollback();
                    oConexion.Close();
                    return false;
                }
                try
                {
                    xmlOT = "";
                    // RutaEnCarpeta throws when Archivo resolves outside CarpetaRcv; that, like a
                    // missing file, is caught below and gives false.
                    readerXML = new System.IO.StreamReader(RutaEnCarpeta(CarpetaRcv, Archivo));
                    xmlOT = readerXML.ReadToEnd();
                    readerXML.Close();
                    readerXML = null;

                    Bitacora("Se guardara y procesara el archivo: " + Archivo);
                    // The XML goes into an N'' literal, so SQL Server sees Unicode text and
                    // rejects a UTF-8 encoding declaration when converting it to xml; Replace
                    // rewrites every "UTF-8" in the text as "UTF-16". Single quotes are doubled so
                    // the text stays inside the literal, e.g. it's becomes it''s.
                    ofhPers.Sentencia = "SET ARITHABORT ON;" + "declare @MyxML xml= convert(xml, N'" + xmlOT.Replace("UTF-8", "UTF-16").Replace("'", "''") + "');";
                    // Archivo is escaped the same way for the @Archivo argument.
                    ofhPers.Sentencia = ofhPers.Sentencia + "exec sp_MELVIFEN_B2B_3C3 @Xen_XML =@MyXML, @Archivo='" + Archivo.Replace("'", "''") + "'";

                    // Runs on the method's connection and transaction, so the procedure's work is
                    // committed or rolled back together with the lookups above.
                    osDatos = ofhPers.Muestra(oTran, oConexion);

                    // Only the last result set is read, so the procedure may return others before
                    // it; its first row must carry Error and Descripcion. A nonzero Error stores
                    // Descripcion in ErrorDesc and leads to rollback; a missing table, row or
                    // column, or a non-numeric Error, throws and is caught below as a failure.
                    if (int.Parse(osDatos.Tables[osDatos.Tables.Count - 1].Rows[0]["Error"].ToString()) != 0)
                    {
                        swRes = false;
                        ErrorDesc = osDatos.Tables[osDatos.Tables.Count - 1].Rows[0]["Descripcion"].ToString();
                        Bitacora("No se guardo 3C3 por: " + ErrorDesc);
                    }
                    else swRes = true;
                }
                catch (System.Exception ex)
                {
                    swRes = false;
                    Bitacora("No se proceso el archivo: " + Archivo + ", por: " + ex.Message);
                }


                if (swRes)
                    oTran.Commit();
                else
                    oTran.Rollback();

                oConexion.Close();

                return swRes;
            }
        }

        /// <summary>
        /// Both paths go through RutaLocal and GetFullPath, which resolves . and .. segments; the
        /// file path must then start with the folder path plus a trailing separator, compared
        /// ignoring case. For a folder resolving to C:\rcv\, a file resolving to C:\rcv\a.xml
        /// passes, one resolving to C:\a.xml throws, and the separator keeps C:\rcv2\a.xml from
        /// matching.
        /// </summary>
        private static string RutaEnCarpeta(string carpeta, string archivo)
        {
            string baseCompleta = System.IO.Path.GetFullPath(RutaLocal(carpeta + @"\"));
            if (!baseCompleta.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                baseCompleta += System.IO.Path.DirectorySeparatorChar;
            string rutaCompleta = System.IO.Path.GetFullPath(RutaLocal(carpeta + @"\" + archivo));
            if (!rutaCompleta.StartsWith(baseCompleta, System.StringComparison.OrdinalIgnoreCase))
                throw new System.IO.IOException("El archivo " + archivo + " no pertenece a la carpeta de recepcion");
            return rutaCompleta;
        }

        private int LOGON32_LOGON_INTERACTIVE = 2;
        private int LOGON32_PROVIDER_DEFAULT = 0;

        public Persistencia()
        {
        }

        /// <summary>
        /// Motivo por lo que no se actualizó el pedimento o guia
        /// </summary>
        public string Motivo
        {
            get { return m_Motivo; }
            set { m_Motivo = value; }
        }

        /// <summary>
        /// Nombre del servidor del sistema original
        /// </summary>
        public string Servidor
        {
            get { return m_Servidor; }
            set { m_Servidor = value; }
        }

        /// <summary>
        /// Nombre de la Base de Datos del sistema original
        /// </summary>
        public string BaseDatos
        {
            get { return m_BaseDatos; }
            set { m_BaseDatos = value; }
        }

        /// <summary>
        /// Entidad del documento a modificar [ Pedimento Num Constancia Exportacion Guia ]
        /// </summary>
        public string Entidad
        {
            get { return m_entidad; }
            set { m_entidad = value; }
        }

        public string Archivo
        {
            get { return m_Archivo; }
            set { m_Archivo = value; }
        }

        public string Ticket
        {
            get { return m_Ticket; }
            set { m_Ticket = value; }
        }

        public string ID_XML_Session
        {
            get { return m_ID_XML_Session; }
            set { m_ID_XML_Session = value; }
        }


        /// <summary>
        /// Proc3C3 fills it from the ID_b2b_in parameter when that parameter exists.
        /// </summary>
        public string CarpetaOrigen
        {
            get { return m_CarpetaOrigen; }
            set { m_CarpetaOrigen = value; }
        }

        public string CarpetaDestino
        {
            get { return m_CarpetaDestino; }
            set { m_CarpetaDestino = value; }
        }

        public string MensajeError
        {
            get { return m_Mensaje; }
            set { m_Mensaje = value; }
        }

        /// <summary>
        /// Starts false; UsarSendFTP below starts true.
        /// </summary>
        public bool OrigenLaredo
        {
            get { return m_OrigenLaredo; }
            set { m_OrigenLaredo = value; }
        }

        public string NvaFechaPOD
        {
            get { return m_NvaFechaPOD; }
            set { m_NvaFechaPOD = value; }
        }

        public string NvoContacto
        {
            get { return m_NvoContacto; }
            set { m_NvoContacto = value; }
        }


        public string No3b11Cab
        {
            get { return m_No3b11Cab; }
            set { m_No3b11Cab = value; }
        }


        public string Carpeta3b18
        {
            get { return m_Carpeta3b18; }
            set { m_Carpeta3b18 = value; }
        }

        public string EstatusOND
        {
            get { return m_EstatusOND; }
            set { m_EstatusOND = value; }
        }

        public bool UsarSendFTP
        {
            get { return m_usarSendFTP; }
            set { m_usarSendFTP = value; }
        }

        #region Productos
        internal class Productos
        {
            public string Renglon;
            public string PaisOrigen;
            public string Claveproducto;
            public string Descripcion;
            public string Moneda;
            public string ValorComercial;
            public string UnidadComercial;
            public string CantidadComercial;
            public string FraccionHts;
            public string ValorUnitario;
            public Productos()
            {
            }
        }

        /// <summary>
        /// Typed list over CollectionBase; the base class's default validation rejects null items
        /// with ArgumentNullException.
        /// </summary>
        internal class ProductoCollection : System.Collections.CollectionBase
        {
            public void Add(Productos objProducto)
            {
                this.List.Add(objProducto);
            }
            /// <summary>
            /// An index outside 0 to Count-1 is ignored rather than throwing, e.g. Remove(3) on a
            /// three-item collection does nothing.
            /// </summary>
            public void Remove(int index)
            {
                if (index <= Count - 1 && index >= 0)
                {
                    List.RemoveAt(index);
                }
            }
            public Productos this[int index]
            {
                // The getter casts each stored item back to Productos.
                get { return (Productos)List[index]; }
                set { List[index] = value; }
            }
        }
        #endregion Productos

        #region Serial Numbers Products
        internal class SerialProduct
        {
            public string Renglon;
            public string Claveproducto;
            public string NumerodeSerie;
            public string Consec_Serie;
        }
        /// <summary>
        /// Same pattern as ProductoCollection for SerialProduct rows, including the silent skip of
        /// out-of-range indexes in Remove.
        /// </summary>
        internal class SeriesCollection : System.Collections.CollectionBase
        {
            public void Add(SerialProduct objSerie)
            {
                this.List.Add(objSerie);
            }
            public void Remove(int index)
            {
                if (index <= Count - 1 && index >= 0)
                {
                    List.RemoveAt(index);
                }
            }
            public SerialProduct this[int indexSerie]
            {
                get { return (SerialProduct)List[indexSerie]; }
                set { List[indexSerie] = value; }
            }
        }
        #endregion
    }
}
