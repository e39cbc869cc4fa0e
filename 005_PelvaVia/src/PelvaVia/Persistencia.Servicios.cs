using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml;

namespace PelvaVia
{
    /// <summary>
    /// Servicios comunes de los procesos B2B (parámetros, avisos por correo, archivos de entrada y
    /// salida) y las generaciones que se piden desde las páginas y los servicios.
    /// </summary>
    public partial class Persistencia : clsFHL_LecturaXML
    {
        #region Utilerias

        /// <summary>
        /// Ejecuta una sentencia con parámetros @p0, @p1... en la conexión y transacción dadas. Sin
        /// conexión abre una propia a Servidor/BaseDatos; una transacción ya terminada no se usa.
        /// </summary>
        private DataSet ConsultaB2B(string sentencia, IDbConnection con, IDbTransaction tran, params object[] valores)
        {
            SqlConnection propia = con == null ? new SqlConnection("server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + BaseDatos + "'") : null;
            try
            {
                SqlCommand cmd = new SqlCommand(sentencia, propia ?? (SqlConnection)con, tran != null && tran.Connection != null ? (SqlTransaction)tran : null);
                cmd.CommandTimeout = 5400;
                for (int i = 0; i < valores.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, valores[i] ?? DBNull.Value);
                DataSet ds = new DataSet();
                new SqlDataAdapter(cmd).Fill(ds);
                return ds;
            }
            finally
            {
                if (propia != null) propia.Dispose();
            }
        }

        /// <summary>
        /// Valor de un parámetro de fh_gestion..fh_gestionparametro, o "" si no existe.
        /// </summary>
        private string ParametroGestion(string parametro, IDbConnection con, IDbTransaction tran)
        {
            DataSet ds = ConsultaB2B("select pag_valor from fh_gestion..fh_gestionparametro with (nolock) where pag_parametro = @p0", con, tran, parametro);
            return ds.Tables[0].Rows.Count > 0 ? ds.Tables[0].Rows[0][0].ToString().Trim() : "";
        }

        /// <summary>
        /// La ruta con el separador de carpetas del sistema donde corre ('\' en Windows).
        /// </summary>
        private static string RutaLocal(string ruta)
        {
            return ruta.Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Nombre del archivo de una ruta escrita con '\' o con '/'.
        /// </summary>
        private static string NombreEnRuta(string ruta)
        {
            return ruta.Substring(ruta.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
        }

        /// <summary>
        /// Copia o mueve el archivo a la carpeta (la crea si falta), reemplazando uno del mismo nombre.
        /// </summary>
        private static void PasaArchivo(string origen, string carpeta, bool mover)
        {
            Directory.CreateDirectory(RutaLocal(carpeta));
            string destino = RutaLocal(carpeta + "\\" + NombreEnRuta(origen));
            origen = RutaLocal(origen);
            if (!mover)
                File.Copy(origen, destino, true);
            else
            {
                if (File.Exists(destino)) File.Delete(destino);
                File.Move(origen, destino);
            }
        }

        /// <summary>
        /// Fecha con el formato de los archivos planos, yyyyMMddTHHmmss.001Z; vacía si no hay valor.
        /// </summary>
        private static string FechaB2B(object valor)
        {
            string s = valor.ToString().Trim();
            return s.Length == 0 ? "" : DateTime.Parse(s).ToString("yyyyMMdd HHmmss").Replace(' ', 'T') + ".001Z";
        }

        /// <summary>
        /// Renglón del archivo plano: cada campo seguido de '|'. Un nombre con '@' se escribe como
        /// fecha y uno con '#' es texto fijo.
        /// </summary>
        private string Linea(DataRow r, params string[] campos)
        {
            string s = "";
            foreach (string c in campos)
                s += (c.StartsWith("#") ? c.Substring(1) : c.StartsWith("@") ? FechaB2B(r[c.Substring(1)]) : r[c].ToString().Trim()) + "|";
            return ReemplazaCaractersNoPermitidos(s);
        }

        /// <summary>
        /// Toma la carpeta de salida (ID_b2b_out) y un nombre nuevo (nombrearchivo) para el documento,
        /// y regresa la ruta del archivo plano.
        /// </summary>
        private string ArchivoSalida(string Tipo, IDbConnection con, IDbTransaction tran)
        {
            CarpetaDestino = ParametroGestion("ID_b2b_out", con, tran);
            Archivo = ConsultaB2B("select fh_calranex.dbo.nombrearchivo (@p0)", con, tran, Tipo).Tables[0].Rows[0][0].ToString().Trim();
            return CarpetaDestino + "\\" + Archivo;
        }

        /// <summary>
        /// Traduce el archivo plano al XML del socio, guarda su ruta con la sentencia de
        /// actualización (si la hay) y lo coloca para enviar.
        /// </summary>
        private void TraduceYColoca(string ruta, string Pip, string actualiza, object id, IDbConnection con, IDbTransaction tran)
        {
            ATEB.Traductor.CallTraduction trad = new ATEB.Traductor.CallTraduction();
            trad.MapsPath = "c:\\proyectos\\Calranex\\Maps\\CALRANEX";
            trad.FileNameResponse = CarpetaDestino + "\\" + Archivo.Replace("txt", "xml");
            if (!trad.RunTraduction("MiviTec", "CALRANEX", Pip, ruta))
                throw new InvalidOperationException("Al traducir: " + trad.Error + "\n" + ruta);
            if (actualiza != null)
                ConsultaB2B(actualiza, con, tran, ruta, id);
            if (!ColocaArchivoaEnviar(trad.FileNameResponse))
                EnviaMensaje(Archivo, "No se coloco el archivo: " + trad.FileNameResponse + " en el servidor para enviar", con, tran);
        }

        /// <summary>
        /// Cambia las vocales acentuadas, la ü y la ñ por letras sin acento.
        /// </summary>
        private string ReemplazaCaractersNoPermitidos(string Cadena)
        {
            return cls_SolictudesManuales_3B11.ReemplazaCaractersNoPermitidos(Cadena);
        }

        /// <summary>
        /// Indica si el texto es un número; el texto vacío cuenta como 0.
        /// </summary>
        private bool IsNumeric(string s)
        {
            double valor;
            return double.TryParse(s.Trim().Length == 0 ? "0" : s, out valor);
        }

        /// <summary>
        /// Regresa "1" cuando el parámetro de la entidad (fh_gestionparametro) tiene el valor indicado
        /// y "0" en otro caso.
        /// </summary>
        public string ValidaParametro(string IdEntidad, string Valor, string Parametro)
        {
            DataSet ds = ConsultaB2B("select pag_valor from fh_gestion..fh_gestionparametro with (nolock) where pag_parametro = @p0 and id_persona = @p1", null, null, Parametro, IdEntidad);
            return ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Rows[0][0].ToString().Trim() == Valor.Trim() ? "1" : "0";
        }

        #endregion

        #region Archivos y avisos

        /// <summary>
        /// Copia el archivo recibido de la carpeta de entrada (ID_b2b_in) a la de recepción
        /// (ID_b2b_rcv), de donde lo leen los procesos; de una ruta se toma el nombre. Regresa false
        /// si no se pudo copiar.
        /// </summary>
        public bool ObtieneArchivoaProcesar(string NombreArchivo)
        {
            try
            {
                NombreArchivo = NombreEnRuta(NombreArchivo);
                string recepcion = ParametroGestion("ID_b2b_rcv", null, null);
                Directory.CreateDirectory(RutaLocal(recepcion));
                File.Copy(RutaEnCarpeta(ParametroGestion("ID_b2b_in", null, null), NombreArchivo), RutaEnCarpeta(recepcion, NombreArchivo), true);
                return true;
            }
            catch (Exception ex)
            {
                Bitacora("No se obtuvo el archivo " + NombreArchivo + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Deja el archivo traducido en la bandeja de envío (subcarpeta Enviar de su carpeta), de
        /// donde se manda al socio. Regresa false si no se pudo colocar.
        /// </summary>
        public bool ColocaArchivoaEnviar(string RutaArchivo)
        {
            return ColocaArchivo(RutaArchivo, "Enviar");
        }

        /// <summary>
        /// Como ColocaArchivoaEnviar, en la bandeja de reenvíos (subcarpeta Reenviar).
        /// </summary>
        public bool ColocaArchivoaReenviar(string RutaArchivo)
        {
            return ColocaArchivo(RutaArchivo, "Reenviar");
        }

        private bool ColocaArchivo(string RutaArchivo, string Bandeja)
        {
            try
            {
                PasaArchivo(RutaArchivo, RutaArchivo.Substring(0, RutaArchivo.Length - NombreEnRuta(RutaArchivo).Length) + Bandeja, false);
                Bitacora("Se coloco el archivo " + RutaArchivo + " en " + Bandeja);
                return true;
            }
            catch (Exception ex)
            {
                Bitacora("No se coloco el archivo " + RutaArchivo + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Avisa por correo lo ocurrido con un archivo. El asunto es el archivo, o el texto antes de
        /// '|' cuando el mensaje lo trae. Destinatarios: parámetro ID_b2b_CorreoNotificacion; servidor
        /// de correo: sp_FHL_ParametrosCorreo. Si el aviso falla solo queda en la bitácora.
        /// </summary>
        public void EnviaMensaje(string NombreArchivo, string Mensaje)
        {
            EnviaMensaje(NombreArchivo, Mensaje, null, null);
        }

        public void EnviaMensaje(string NombreArchivo, string Mensaje, IDbConnection Oconecc, IDbTransaction Trans)
        {
            try
            {
                string asunto = "B2B " + NombreEnRuta(NombreArchivo ?? "");
                string cuerpo = Mensaje ?? "";
                int i = cuerpo.IndexOf('|');
                if (i >= 0)
                {
                    asunto = cuerpo.Substring(0, i);
                    cuerpo = cuerpo.Substring(i + 1);
                }
                if (numero_orden.Length > 0)
                    cuerpo += "\r\nOrden: " + numero_orden;

                string destinatarios = ParametroGestion("ID_b2b_CorreoNotificacion", Oconecc, Trans);
                if (destinatarios.Length == 0)
                {
                    Bitacora("Aviso sin destinatarios: " + asunto);
                    return;
                }
                DataRow correo = ConsultaB2B("EXec FH_GESTION..sp_FHL_ParametrosCorreo", Oconecc, Trans).Tables[0].Rows[0];
                using (System.Net.Mail.SmtpClient smtp = new System.Net.Mail.SmtpClient(correo["Servidor"].ToString().Trim(), int.Parse(correo["PuertoSMTP"].ToString())))
                {
                    smtp.Credentials = new System.Net.NetworkCredential(correo["Usuario"].ToString().Trim(), correo["Password"].ToString().Trim());
                    smtp.Send(correo["UsuarioMensaje"].ToString().Trim(), destinatarios.Replace(';', ','), asunto, cuerpo);
                }
            }
            catch (Exception ex)
            {
                Bitacora("No se envio el aviso de " + NombreArchivo + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Indica si la incidencia se notifica por B2B. El envío está activo salvo que el parámetro
        /// ID_b2b_Notificar de la entidad de la incidencia valga 0.
        /// </summary>
        public bool NotificarB2B(string Incidencia)
        {
            return NotificarB2B(Incidencia, null, null);
        }

        public bool NotificarB2B(string Incidencia, IDbConnection Oconecc, IDbTransaction Trans)
        {
            long idIncidencia;
            if (!long.TryParse(Incidencia, out idIncidencia))
                return true;
            DataSet ds = ConsultaB2B("select p.pag_valor from fh_gestion..fh_incidencia i with (nolock) inner join fh_gestion..fh_gestionparametro p with (nolock) on p.id_persona = i.id_entidad " +
                                     "where i.id_incidencia = @p0 and p.pag_parametro = 'ID_b2b_Notificar'", Oconecc, Trans, idIncidencia);
            return ds.Tables[0].Rows.Count == 0 || ds.Tables[0].Rows[0][0].ToString().Trim() != "0";
        }

        /// <summary>
        /// Valida con el servicio DGI de Calranex (URL y usuario de fh_gestionparametro) que el
        /// producto del RMA tenga disposición: la respuesta debe traer su CountryOfOrigin. Si no, avisa
        /// por correo con el archivo de origen y regresa false.
        /// </summary>
        public bool ValidaDGI(string Orden, string Producto, string ArchivoOrigen)
        {
            return ValidaDGI(Orden, Producto, ArchivoOrigen, null, null);
        }

        public bool ValidaDGI(string Orden, string Producto, string ArchivoOrigen, IDbConnection Oconecc, IDbTransaction Trans)
        {
            string motivo;
            try
            {
                ConsumeCalranex_WS.ExecWebService ws = new ConsumeCalranex_WS.ExecWebService();
                ws.URL = ParametroGestion("ID_URL_DGI_CALRANEX_WEBSERVICE", Oconecc, Trans);
                ws.Usuario = ParametroGestion("ID_USR_WEBSERVICE_CALRANEX", Oconecc, Trans);
                ws.Password = ParametroGestion("ID_PWD_USR_WEBSERVICE_CALRANEX", Oconecc, Trans);
                string respuesta = ws.Consume("<DispositionRequest><LocationIdentifier>MX1</LocationIdentifier><RMAIdentifier>" + System.Security.SecurityElement.Escape(Orden.Trim()) +
                                              "</RMAIdentifier><LineItem><ProductIdentifier>" + System.Security.SecurityElement.Escape(Producto.Trim()) + "</ProductIdentifier></LineItem></DispositionRequest>");
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(respuesta);
                XmlNode origen = doc.SelectSingleNode("//*[local-name()='CountryOfOrigin']");
                if (origen != null && origen.InnerText.Trim().Length > 0)
                    return true;
                motivo = "sin disposicion";
            }
            catch (Exception ex)
            {
                motivo = ex.Message;
            }
            EnviaMensaje(ArchivoOrigen, "Validacion DGI " + Orden + "|El producto " + Producto + " del RMA " + Orden + " no paso la validacion DGI: " + motivo, Oconecc, Trans);
            return false;
        }

        #endregion

        #region 3B18 y TCAD

        /// <summary>
        /// Indica si el archivo es un TCAD: un ShippingDocumentationNotification (3B18) con TCAD en el
        /// nombre, que ProcTCAD cambia por 3B18 al generar el archivo de peso.
        /// </summary>
        public bool EsTCAD(string RutaArchivo)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(RutaArchivo);
                return doc.DocumentElement.LocalName == "ShippingDocumentationNotification" && NombreEnRuta(RutaArchivo).Contains("TCAD");
            }
            catch (Exception ex)
            {
                Bitacora("No se pudo leer " + RutaArchivo + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Saca de la carpeta de entrada un 3B18 que no se procesa y lo deja en Carpeta3b18.
        /// </summary>
        public void MueveArchivo3b18(string NombreArchivo)
        {
            PasaArchivo(CarpetaOrigen.Trim() + "\\" + NombreArchivo, Carpeta3b18.Trim(), true);
        }

        /// <summary>
        /// TCAD de una SO que ya se había recibido: la copia de la carpeta de entrada va, como la de
        /// recepción, a b2b_TCAD\SOsReenviados\aaaa\mm\dd.
        /// </summary>
        public void MueveArchivoTcadConPrevio(string NombreArchivo)
        {
            PasaArchivo(CarpetaOrigen.Trim() + "\\" + NombreArchivo, CarpetaOrigen.Trim() + "\\b2b_TCAD\\SOsReenviados\\" + DateTime.Now.ToString(@"yyyy\\MM\\dd"), true);
        }

        #endregion

        #region Generaciones

        /// <summary>
        /// Genera el 3B13 de la incidencia en la transacción del llamador. En FH_CALRANEX las órdenes
        /// OTM se arman en XML con Genera3b13OTM; las demás con el archivo plano traducido
        /// (Genera3b13_Antes_de_OTM). Regresa false solo ante un error.
        /// </summary>
        public bool Genera3b13(string Incidencia, IDbConnection Oconecc, IDbTransaction Trans)
        {
            try
            {
                long idIncidencia = long.Parse(Incidencia);
                if (BaseDatos.ToUpper() != "FH_CALRANEX" ||
                    !bool.Parse(ConsultaB2B("EXEC FH_CALRANEX.dbo.sp_FHL_ValidaOrdenOTM @Id_incidencia = @p0", Oconecc, Trans, idIncidencia).Tables[0].Rows[0]["EsOTM"].ToString()))
                    return Genera3b13_Antes_de_OTM(Incidencia, Oconecc, Trans);

                if (!NotificarB2B(Incidencia, Oconecc, Trans))
                    return true;
                ConsultaB2B("exec fh_calranex..sp_b2b3b13 @p0, @p1, @p2, @p3", Oconecc, Trans, Incidencia, Entidad, NvaFechaPOD, NvoContacto);
                DataSet ds = ConsultaB2B("select * from fh_calranex..b2b_3b13cab b2b13 inner join fh_calranex..b2b_3b11cab b2b11 on b2b11.id_incidencia = b2b13.id_incidencia where b2b13.Id_incidencia = @p0;" +
                                         "select (select SUM(D3B13_SCDQuantity) from fh_calranex..b2b_3b13det q where q.id_incidencia = d.id_incidencia and q.D3B13_SCDLineNumber = d.D3B13_SCDLineNumber) Quantity, d.* " +
                                         "from fh_calranex..b2b_3b13det d where d.id_incidencia = @p0", Oconecc, Trans, idIncidencia);
                string sXML = "";
                if (ds.Tables[0].Rows.Count == 0)
                    return true;
                if (!Genera3b13OTM(ds, ref sXML))
                    throw new InvalidOperationException("No se armo el XML 3B13 OTM de la incidencia " + Incidencia);

                ArchivoSalida("3B13", Oconecc, Trans);
                string ruta = CarpetaDestino + "\\" + Archivo.Replace("txt", "xml");
                File.WriteAllText(ruta, sXML);
                ConsultaB2B("update fh_calranex..b2b_3b13cab set C3b13_Archivo = @p0 where id_incidencia = @p1", Oconecc, Trans, ruta, idIncidencia);
                if (!ColocaArchivoaEnviar(ruta))
                    EnviaMensaje(Archivo, "No se coloco el archivo: " + ruta + " en el servidor para enviar", Oconecc, Trans);
                return true;
            }
            catch (Exception e)
            {
                mensajes = e.Message + "\n" + linea_truncada;
                MensajeError = mensajes;
                Bitacora(mensajes);
                EnviaMensaje(Archivo, mensajes, Oconecc, Trans);
                return false;
            }
        }

        /// <summary>
        /// Genera el 3B3 de entrega (POD) de la orden con su último encabezado del tipo dado (DPD),
        /// que el llamador ya registró. Regresa false si no hay encabezado o si la generación falló.
        /// </summary>
        public bool Genera3b3POD(string Orden, string Tipo, IDbConnection Oconecc, IDbTransaction Trans)
        {
            bool bEncontro = false;
            return Genera3b3(Orden, Tipo, ref bEncontro, Oconecc, Trans) && bEncontro;
        }

        /// <summary>
        /// 3B3 de un RMA sin stock relacionado a mano con un ticket: el mismo archivo que Genera3b3
        /// para la orden y el tipo.
        /// </summary>
        public bool Genera3b3NoStock(string Orden, string Tipo, ref bool bEncontro, IDbConnection Oconecc, IDbTransaction Trans)
        {
            return Genera3b3(Orden, Tipo, ref bEncontro, Oconecc, Trans);
        }

        /// <summary>
        /// 3B3 de una orden que llegó por 4B3 (consumo): el mismo archivo que Genera3b3 para la orden
        /// y el tipo.
        /// </summary>
        public bool Genera3b3_4b3(string Orden, string Tipo, ref bool bEncontro, IDbConnection Oconecc, IDbTransaction Trans)
        {
            return Genera3b3(Orden, Tipo, ref bEncontro, Oconecc, Trans);
        }

        /// <summary>
        /// 3B3 de cancelación (SSG) de la orden de la incidencia, con el encabezado que registró la
        /// cancelación. bEncontro queda en false si no lo hay.
        /// </summary>
        public bool Genera3b3SSG(string Incidencia, ref bool bEncontro, IDbConnection Oconecc, IDbTransaction Trans)
        {
            bEncontro = false;
            try
            {
                DataSet ds = ConsultaB2B("select inc_identificador from fh_gestion..fh_incidencia where id_incidencia = @p0", Oconecc, Trans, long.Parse(Incidencia));
                return ds.Tables[0].Rows.Count > 0 && Genera3b3(ds.Tables[0].Rows[0][0].ToString().Trim(), "SSG", ref bEncontro, Oconecc, Trans);
            }
            catch (Exception e)
            {
                mensajes = e.Message + "\n" + linea_truncada;
                return false;
            }
        }

        /// <summary>
        /// Genera el 4B3 de la incidencia de entrada cuando sp_FHL_OrdenEntrada_4B_Decide lo pide en
        /// lugar del 4B2: responde al último 4B3 recibido para esa entrada (B2B_4B3CAB), con el formato
        /// con que Proc4B3 lo lee y las partes invertidas. Sin 4B3 no hay nada que enviar.
        /// </summary>
        public bool Genera4b3(string Incidencia, ref string strError, IDbConnection oCon, IDbTransaction oTran)
        {
            try
            {
                if (!NotificarB2B(Incidencia, oCon, oTran))
                    return true;
                DataSet ds = ConsultaB2B("select top 1 * from B2B_4B3CAB where Id_IncidenciaEntrada = @p0 order by Id_B2B_4B3_Cab desc", oCon, oTran, long.Parse(Incidencia));
                if (ds.Tables[0].Rows.Count == 0)
                    return true;
                DataRow c = ds.Tables[0].Rows[0];
                string ruta = ArchivoSalida("4b3", oCon, oTran);
                using (StreamWriter sw = new StreamWriter(ruta))
                {
                    sw.WriteLine(Linea(c, "C4B3_DocRegId", "C4B3_DocPipId", "C4B3_DocFunCode", "C4B3_DocDocId", "@C4B3_DocDateTime", "C4B3_DocReqId", "C4B3_DocReqDate"));
                    sw.WriteLine(Linea(c, "C4B3_F_RRegId", "C4B3_T_RClassCode", "C4B3_T_RPartnerId", "C4B3_T_RChainCode", "C4B3_T_RPartnerCode", "C4B3_T_RContactName", "C4B3_T_REmail", "C4B3_T_RTelephone"));
                    sw.WriteLine(Linea(c, "C4B3_T_RRegId", "C4B3_F_RClassCode", "C4B3_F_RPartnerId", "C4B3_F_RChainCode", "C4B3_F_RPartnerCode", "C4B3_F_RContactName", "C4B3_F_REmail", "C4B3_F_RTelephone"));
                    sw.WriteLine(Linea(c, "C4B3_CP_RegId", "C4B3_CP_PartnerReference", "C4B3_CP_ClassCode", "C4B3_CP_PartnerName", "C4B3_CP_PartnerBusiness", "C4B3_CP_LocationCode", "C4B3_CP_Location"));
                    sw.WriteLine(Linea(c, "C4B3_CONRegId", "C4B3_CONDocumentReference", "C4B3_CONDocumentIdentifier", "@C4B3_CONDocumentGeneration"));
                    foreach (DataRow d in ConsultaB2B("select * from B2B_4B3DET where Id_B2B_4B3_Cab = @p0 order by Id_B2B_4B3_Det", oCon, oTran, c["Id_B2B_4B3_Cab"]).Tables[0].Rows)
                        sw.WriteLine(Linea(d, "D4B3_COPRegId", "D4B3_COPLineNumber", "D4B3_COPProductIdentification", "D4B3_COPProductIdentifier", "D4B3_COPDescription", "D4B3_COPUnit",
                                              "D4B3_COPConsumption", "@D4B3_COPConsumptionDate", "D4B3_COPProductQuantity", "D4B3_COPGlobalInventory", "D4B3_COPInventoryQuantity"));
                }
                TraduceYColoca(ruta, "4B3", null, null, oCon, oTran);
                return true;
            }
            catch (Exception e)
            {
                strError = e.Message;
                mensajes = e.Message + "\n" + linea_truncada;
                MensajeError = mensajes;
                Bitacora(mensajes);
                EnviaMensaje(Archivo, mensajes, oCon, oTran);
                return false;
            }
        }

        /// <summary>
        /// Genera el 3B12 de solicitud de la incidencia: sp_b2b3b12 registra el encabezado de salida
        /// en B2B_3B12CAB y se manda con el formato con que proc3B12_req lo lee.
        /// </summary>
        public bool Genera3B12Req(string Incidencia, ref string strError, IDbConnection oCon, IDbTransaction oTran)
        {
            return Genera3B12(Incidencia, ref strError, oCon, oTran, "3B12Req", null);
        }

        /// <summary>
        /// Confirma el 3B12 recibido para la incidencia con el estatus dado (p. ej. Accepted) en la
        /// orden y en cada partida, con las partes invertidas.
        /// </summary>
        public bool Genera3B12Con(string Incidencia, ref string strError, IDbConnection oCon, IDbTransaction oTran, string Estatus)
        {
            return Genera3B12(Incidencia, ref strError, oCon, oTran, "3B12Con", Estatus);
        }

        private bool Genera3B12(string Incidencia, ref string strError, IDbConnection oCon, IDbTransaction oTran, string Pip, string Estatus)
        {
            try
            {
                if (!NotificarB2B(Incidencia, oCon, oTran))
                    return true;
                long idIncidencia = long.Parse(Incidencia);
                if (Estatus == null)
                    ConsultaB2B("exec sp_b2b3b12 @p0", oCon, oTran, idIncidencia);
                DataSet ds = ConsultaB2B("select top 1 * from B2B_3B12CAB where id_incidencia = @p0 order by Id_B2B_3B12_Cab desc", oCon, oTran, idIncidencia);
                if (ds.Tables[0].Rows.Count == 0)
                    return true;
                DataRow c = ds.Tables[0].Rows[0];
                bool conf = Estatus != null;
                string ruta = ArchivoSalida("3B12", oCon, oTran);
                using (StreamWriter sw = new StreamWriter(ruta))
                {
                    sw.WriteLine(Linea(c, "C3B12_DocRegId", "C3B12_DocPipId", "C3B12_DocFunCode", "C3B12_DocDocId", "@C3B12_DocDateTime", "C3B12_DocReqId", "@C3B12_DocReqDate"));
                    string de = conf ? "C3B12_T_R" : "C3B12_F_R", para = conf ? "C3B12_F_R" : "C3B12_T_R";
                    sw.WriteLine(Linea(c, "C3B12_F_RRegId", de + "ClassCode", de + "PartnerId", de + "ChainCode", de + "PartClassCode", de + "ContactName", de + "Email", de + "Telephone"));
                    sw.WriteLine(Linea(c, "C3B12_T_RRegId", para + "ClassCode", para + "PartnerId", para + "ChainCode", para + "PartClassCode", para + "ContactName", para + "Email", para + "Telephone"));
                    sw.WriteLine(Linea(c, "C3B12_S_FRegId", "C3B12_S_FPartnerCode", "C3B12_S_FBusinessName", "C3B12_S_FTpAccount", "C3B12_S_FTpLocation"));
                    sw.WriteLine(Linea(c, "C3B12_S_TRegId", "C3B12_S_TClassCode", "C3B12_S_TPartName", "C3B12_S_TLocationCode", "C3B12_S_TLocation"));
                    sw.WriteLine(Linea(c, "C3B12_SORRegId", "C3B12_SOROrderNumber", "@C3B12_SOROrderDate", conf ? "#" + Estatus : "C3B12_SOROrderStatus", "C3B12_SORDocumentReference",
                                          "C3B12_SORRequestingOrder", "C3B12_SORMerged", "C3B12_SORDutyPaid", "C3B12_SORRoutingInformation", "C3B12_SOROrderReason"));
                    foreach (DataRow d in ConsultaB2B("select * from B2B_3B12DET where Id_B2B_3B12_Cab = @p0 order by Id_B2B_3B12_Det", oCon, oTran, c["Id_B2B_3B12_Cab"]).Tables[0].Rows)
                        sw.WriteLine(Linea(d, "D3B12_SLIRegId", "D3B12_SLILineNumber", "D3B12_SLIClassificationCode", "D3B12_SLIProductIdentification", "D3B12_SLIUnit", "D3B12_SLIHazardous",
                                              "D3B12_SLIQuantityRequested", "D3B12_SLIQuantityConfirmed", conf ? "#" + Estatus : "D3B12_SLIOrderStatus", "D3B12_SLIOrderReason"));
                }
                TraduceYColoca(ruta, Pip, conf ? null : "update B2B_3B12CAB set C3B12_Archivo = @p0 where Id_B2B_3B12_Cab = @p1", c["Id_B2B_3B12_Cab"], oCon, oTran);
                return true;
            }
            catch (Exception e)
            {
                strError = e.Message;
                mensajes = e.Message + "\n" + linea_truncada;
                MensajeError = mensajes;
                Bitacora(mensajes);
                EnviaMensaje(Archivo, mensajes, oCon, oTran);
                return false;
            }
        }

        #endregion
    }
}
