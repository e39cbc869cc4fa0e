/*
 * Runs SQL text against SQL Server for a web application and sends e-mail notifications built from
 * query results. Most queries go through the Sentencia property: a caller sets it, then calls a
 * BuscaInfo, GetData or Ejecuta overload. Those overloads either open their own connection from
 * the Servidor and DataBase properties plus configured credentials, or run on a connection and
 * transaction the caller passes in. The notification methods chain several such calls on one
 * instance, each overwriting Sentencia, to resolve the entity, collect recipients, read SMTP
 * settings and fetch order detail. The detail DataSet then goes to the GenHTML helpers, which
 * render header and line sections as HTML or padded text. A separate method uploads a local file
 * over FTP.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Net.Mail;


namespace SylaLio
{
    public partial class clsPersLorraVio
    {
        #region "Variables"
        
        private string m_strSQL = "";
        private string m_strServer = System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"];
        private string m_strDataBase = "";
        private string m_strSentencia = "";
        private string m_Error = "";
        /// <summary>
        /// Connection string built by the constructor and rebuilt on every parameterless BuscaInfo
        /// call, so queries use the Servidor and DataBase values current at query time, not those
        /// at construction.
        /// </summary>
        private string str_cnx = "";
        private bool m_EsHtml = false;
        private bool m_PermisoLeer = false;
        private bool m_PermisoVer = false;
        private bool m_PermisoGuardar = false;
        private SqlConnection m_Coneccion;
        private SqlTransaction m_Transaccion;

        PelvaVia.Persistencia oPersCalranex = new PelvaVia.Persistencia();
                           
        #endregion

        #region "Metodos"

        public clsPersLorraVio()
        {           
            // An unset or empty Servidor falls back to the configured default server setting, so a
            // parameterless construction still has a server to connect to.
            if (this.Servidor == null || this.Servidor == "") this.Servidor = System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"];
            // Built before callers such as BuscaInfoTabla assign their own Servidor and DataBase;
            // BuscaInfo rebuilds it, so this value only matters to code that reads str_cnx before
            // any query runs.
            this.str_cnx = "server='" + this.Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + this.DataBase.Trim() + "'";
        } //end function

        /// <summary>
        /// Turns a value into a T-SQL string literal by wrapping it in single quotes and doubling
        /// embedded quotes, e.g. O'Neil becomes 'O''Neil'. Null gives the bare keyword NULL, so an
        /// equality test against it compares with NULL rather than with an empty string.
        /// </summary>
        private static string Literal(string valor)
        {
            if (valor == null) return "NULL";
            return "'" + valor.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Encodes text only when the message will be sent as HTML; in plain-text mode the value is
        /// left as is, because entities like &amp;amp; would show literally in the reader's mail
        /// client.
        /// </summary>
        private string TextoCuerpo(string valor)
        {
            return this.EsHtml ? HttpUtility.HtmlEncode(valor) : valor;
        }

        /// <summary>
        /// Returns the distinct roles a person holds in an entity, skipping assignments whose
        /// status is 2. The grouping collapses duplicate assignments of the same role into one row.
        /// </summary>
        public DataSet consultaRoles(string Cuenta, string idPersona)
        {
            string sqlString = "select pr.id_roll,rol_nombre from fh_personaroll pr";
            sqlString = sqlString + " inner join fh_roll r on r.id_roll=pr.id_roll ";
            sqlString = sqlString + " where id_estatus!=2 and pr.id_entidad=" + Literal(Cuenta);
            // For the person id "27" the person filter is left off, so every role assigned in the
            // entity is returned.
            if (idPersona != "27")
            {
                sqlString = sqlString + " and pr.id_persona=" + Literal(idPersona);
            }
            sqlString = sqlString + " group by pr.id_roll,rol_nombre ";
            this.Sentencia = sqlString;
            return this.BuscaInfo();
        }

        /// <summary>
        /// Lists the account entities a person can reach. Each access row's Acc_Base text is
        /// matched to a person row by trimmed business name, so a difference in inner spacing or
        /// spelling gives no match.
        /// </summary>
        public DataSet ConsultaCuentas(string sPersona)
        {
            string sqlString = "select pp.id_Persona id_persona, per_Razonsocial as Acc_base from fh_gestion..fh_personaacceso p";
            sqlString = sqlString + " inner join fh_gestion..fh_acceso A on p.id_Acceso=a.id_Acceso";
            sqlString = sqlString + " inner join fh_gestion..fh_persona pp on rtrim(ltrim(pp.Per_RazonSocial)) = rtrim(ltrim(a.Acc_Base)) ";
            // The per_nombre is null condition keeps only person rows without a personal name, and
            // access rows with status 2 are excluded.
            sqlString = sqlString + " where p.Id_Estatus <> 2 And p.id_persona=" + Literal(sPersona) + " and per_Razonsocial is  not null and per_nombre is null";
            this.Sentencia = sqlString;
            return this.BuscaInfo();
        }

        /// <summary>
        /// Checks alias and password against the FH_GESTION persons joined to their accesses,
        /// excluding persons with status 2. It returns an open reader whose rows are the person's
        /// accesses; no row means no match.
        /// </summary>
        public SqlDataReader UsuarioValido(string AUser, string APass)
        {
            SqlConnection sqlCon;
            SqlCommand sqlCom;
            SqlDataReader sqlRead;
            string strConex = "user id=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + ";data source=" + this.Servidor + ";persist security info=True;initial catalog=FH_GESTION;password=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
            string strSql =  "select *,1 as id_permiso from fh_persona p inner join fh_personaacceso pa on pa.id_persona=p.id_persona inner join fh_acceso a on a.id_acceso=pa.id_acceso where p.Per_Alias = @Alias" + 
                             " and p.Per_Contrasena = @Contrasena and p.per_estatus!=2";

            // The connection is opened here and stays open after return; the caller owns the
            // reader and must close it to release the connection.
            sqlCon = new SqlConnection(strConex);
            sqlCom = new SqlCommand(string.Format(strSql), sqlCon);
            // Null arguments become empty strings because a parameter whose value is null is not
            // sent to the server, and the query would then fail for a missing parameter.
            sqlCom.Parameters.AddWithValue("@Alias", AUser ?? "");
            sqlCom.Parameters.AddWithValue("@Contrasena", APass ?? "");
            sqlCon.Open();
            sqlRead = sqlCom.ExecuteReader();

            return sqlRead;
        } //Function

        /// <summary>
        /// Runs Sentencia on the Coneccion property inside the given transaction; that connection
        /// must already be open and be the one the transaction belongs to.
        /// </summary>
        public SqlDataReader BuscaInfo(SqlTransaction Transaccion)
        {
            SqlCommand sqlCommand = new SqlCommand(this.Sentencia, this.Coneccion);
            // The timeout is in seconds, as with every CommandTimeout here.
            sqlCommand.CommandTimeout = 14500;
            sqlCommand.Transaction = Transaccion;
            SqlDataReader readerData = sqlCommand.ExecuteReader();
            // The reader is advanced once before return, so the caller starts on the first row;
            // the result of Read is dropped, so the caller must check HasRows before reading
            // columns.
            readerData.Read();
            return readerData;
        }

        /// <summary>
        /// Fills a new DataSet with every result set Sentencia produces, one table per set in
        /// order, over a fresh connection built from the current Servidor and DataBase.
        /// </summary>
        public DataSet BuscaInfo()
        {
            str_cnx = "server='" + this.Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + this.DataBase.Trim() + "'"; //connection to the database
            IDbConnection idCon = new SqlConnection(str_cnx);
            IDbCommand idCom = new SqlCommand();
            idCom.CommandText = this.Sentencia;
            idCom.CommandTimeout= 7200;
            idCom.Connection = idCon;
            IDbDataAdapter ida = new SqlDataAdapter();
            ida.SelectCommand = idCom;
            DataSet ds = new DataSet();
            // The adapter opens the closed connection for the fill and closes it again, so a
            // failed query does not leave it open.
            ida.Fill(ds);
            idCon.Close();
            return ds;
        } //Function

        /// <summary>
        /// Same as the overload below but discards the error text; a null return is the only sign
        /// of failure.
        /// </summary>
        public static DataTable BuscaInfoTabla(string fsServidor,string fsBase,string fsQry)
        {
            string lsError = "";
            return BuscaInfoTabla(fsServidor,fsBase,fsQry,ref lsError);
        }

        /// <summary>
        /// Runs one query against the given server and database and returns its first table. Any
        /// exception, such as a failed connection or a statement that returns no result set, is
        /// caught; its message goes into fsError and the method returns null.
        /// </summary>
        public static DataTable BuscaInfoTabla(string fsServidor,string fsBase,string fsQry, ref string fsError)
        {
            try            
            {   
                // A fresh instance keeps this call's Servidor, DataBase and Sentencia apart from
                // any other instance's state.
                clsPersLorraVio loClase = new clsPersLorraVio();
                loClase.Servidor = fsServidor; 
                loClase.DataBase = fsBase;
                loClase.Sentencia = fsQry;

                DataTable loTable = loClase.BuscaInfo().Tables[0];
                loClase = null; 
                return loTable;
            }
            catch (Exception ex)
            {
                fsError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Runs Sentencia on the caller's connection and transaction and leaves both open, so the
        /// caller decides when to commit, roll back and close.
        /// </summary>
        public DataSet BuscaInfo(IDbTransaction idTran, IDbConnection dbConnection)
        {
            IDbCommand idCom = new SqlCommand();
            idCom.CommandText = this.Sentencia;
            idCom.CommandTimeout = 7200;
            idCom.Connection = dbConnection;
            idCom.Transaction = idTran;
            IDbDataAdapter ida = new SqlDataAdapter();
            ida.SelectCommand = idCom;
            DataSet ds = new DataSet();
            ida.Fill(ds);
            return ds;
        } 

        /// <summary>
        /// Sends the mail for an order of type E, S or C and returns an empty string on success or
        /// an exception message otherwise. Steps run in order on this instance: the entity id
        /// becomes its business name, that name selects the recipients, the SMTP settings are read,
        /// and then the order detail is fetched and rendered.
        /// </summary>
        public string EnviaNotificacion(string Tipo, string sEntidad, string sIDOrden, string Lang)
        {
            //Entrada,Salida,Compras

            string sMessage="";
            string sNombreArchivo="";
            string sFecha = "";
            string sTituloCorreo = "";
            string sCabHTML = "";
            string sBodyHTML="";
            string sDetHTML="";
            string sIncidencia="";
            System.Net.Mail.MailMessage oMMessage=new System.Net.Mail.MailMessage();
            
            try
            {

                // Replaces the numeric entity id in sEntidad with the trimmed business name; every
                // later query and the subject use the name. No matching row throws here, and the
                // outer catch returns the message.
                this.Sentencia = "select per_razonsocial from fh_gestion..fh_persona where id_persona=" + Literal(sEntidad);
                DataSet ds = this.BuscaInfo();
                sEntidad = ds.Tables[0].Rows[0]["per_razonsocial"].ToString().Trim();
                
                // Tipo is compared case-sensitively. With any other value Sentencia still holds
                // the name lookup, whose result has no per_correo column, so reading that column
                // throws and the message is returned.
                if (Tipo == "E")
                {
                    this.Sentencia = "exec fh_gestion..sp_webobtieneCorreos 'id_roll_entrada'," + Literal(sEntidad.Trim());
                } //End if
                if (Tipo == "S")
                {
                    this.Sentencia = "exec fh_gestion..sp_webobtieneCorreos 'id_roll_salida'," + Literal(sEntidad.Trim());
                } //End if
                if (Tipo == "C") 
                {
                    this.Sentencia = "exec fh_gestion..sp_webobtieneCorreos 'id_roll_compra'," + Literal(sEntidad.Trim());
                } //End if
                    ds = this.BuscaInfo();

                    string sCorreo="";
                    // With no recipient rows nothing further happens and the method returns an
                    // empty string.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // Addresses are joined with ';' and split again, so one per_correo value
                        // holding several ';'-separated addresses yields several recipients. Blank
                        // pieces, such as the empty tail after the final ';', are skipped;
                        // "a@x;b@y" plus ";" gives two recipients.
                        foreach (DataRow drCorreo in ds.Tables[0].Rows)
                        {
                            sCorreo=sCorreo+drCorreo["per_correo"].ToString().Trim()+";";
                        }
                        foreach (string sEmail in sCorreo.Split(';'))
                        {
                            if (sEmail.Trim().Length>0)
                            {
                                oMMessage.To.Add(sEmail);
                            }                            
                        }
                        
                        DataSet dsParamCorreo=new DataSet();
                        this.Sentencia = "EXec FH_GESTION..sp_FHL_ParametrosCorreo";
                        // The settings row supplies Usuario, which is both the sender address and
                        // the SMTP login, plus Password, Servidor and PuertoSMTP. A missing row
                        // throws and the outer catch returns the message.
                        dsParamCorreo = this.BuscaInfo();



                        System.Net.Mail.MailAddress from = new System.Net.Mail.MailAddress(dsParamCorreo.Tables[0].Rows[0]["Usuario"].ToString().Trim(),"ADS");
                        oMMessage.From = from;


                        if (Tipo == "E")
                        {
                            // The detail procedure repeats the order header in every row, so
                            // header fields come from row 0 and every row becomes a line item.
                            this.Sentencia = "exec sp_FHL_DetalleEntradaEmail " + Literal(sIDOrden);
                            ds = this.BuscaInfo();
                            // If the order yields no rows, subject, header and detail stay empty,
                            // and a message with empty subject and body is still built and sent.
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                sNombreArchivo = ds.Tables[0].Rows[0]["Oen_Orden"].ToString();
                                sCabHTML = GenHTMLCabEnt(ds, this.EsHtml);
                                sIncidencia = ds.Tables[0].Rows[0]["Id_incidencia"].ToString();
                                // The entry date is parsed with the current culture and
                                // reformatted as day/month/year for the subject; an unparseable
                                // value throws and the message is returned.
                                sFecha = string.Format("{0:dd/MM/yyyy}", DateTime.Parse(ds.Tables[0].Rows[0]["FEntrada"].ToString()));
                                oMMessage.Subject = "Administrador de Servicios FHL.   " + sEntidad + " Orden de Entrada " + sNombreArchivo.Trim() + " generada el dia " + sFecha;
                                sDetHTML = GenHTMLDetEnt(ds, this.EsHtml);
                            } //End if
                        }//End If
                        if (Tipo == "S")
                        {
                            this.Sentencia = "exec sp_FHL_DetallesalidaEmail " + Literal(sIDOrden);
                            ds = this.BuscaInfo();
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                sNombreArchivo = ds.Tables[0].Rows[0]["Osa_Orden"].ToString().Trim();
                                sFecha = string.Format("{0:dd/MM/yyyy}", DateTime.Parse(ds.Tables[0].Rows[0]["Fsalida"].ToString()));
                                sCabHTML = GenHTMLCabSal(ds, this.EsHtml);
                                sIncidencia = ds.Tables[0].Rows[0]["Id_incidencia"].ToString();
                                oMMessage.Subject = "Administrador de Servicios FHL.   " + sEntidad + " Orden de Salida " + sNombreArchivo.Trim() + " generada el dia " + sFecha;
                                sDetHTML = GenHTMLDetSal(ds, this.EsHtml);
                            }//End if 
                            
                        }//End IF

                        if (Tipo == "C")
                        {
                            // Purchase orders are read from the database whose name is the
                            // entity's business name, resolved above. sNombreArchivo is never set
                            // on this path, so the order number in the subject stays empty, and
                            // fSalida goes into the subject as returned, without date formatting.
                            this.Sentencia = "exec " + sEntidad.Trim() + "..Sp_WebOrdenCompraCabConsulta " + Literal(sIDOrden);
                            ds = this.BuscaInfo();
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                sFecha = ds.Tables[0].Rows[0]["fSalida"].ToString();
                                sCabHTML = GenHTMLCabComp(ds, this.EsHtml);
                                sIncidencia = ds.Tables[0].Rows[0]["Id_incidencia"].ToString();
                                oMMessage.Subject = "Administrador de Servicios FHL.   " + sEntidad + "  Orden de Compra " + sNombreArchivo.Trim() + " generada el dia " + sFecha;
                                sDetHTML = GenHTMLDetComp(ds, this.EsHtml);

                            }
                        
                        }//End If

                        // The HTML body wraps header and detail in one document. The plain body
                        // adds separator lines and the entity and ticket lines, because the
                        // plain-text header variants do not all carry them.
                        if (EsHtml)
                        {
                           sBodyHTML = "<HTML><BODY>\n\r<br>" + sCabHTML + "\n\r<Font face='Tahoma' Size=4><strong>Detalle</strong></font>\n\r" + sDetHTML + "\n\r";
                           sBodyHTML = sBodyHTML + "</BODY></HTML>";
                        }
                        else
                        {
                            sBodyHTML = sBodyHTML + "----------------------------------------------------------------------\n\r";
                            sBodyHTML = sBodyHTML + "Entidad: " + sEntidad.Trim() + "\n\r";
                            sBodyHTML = sBodyHTML + "Tiket No. " + sIncidencia.Trim() + "\n\r";
                            sBodyHTML = sBodyHTML + sCabHTML + "\n\r";  
                            sBodyHTML = sBodyHTML + "DETALLE \n\r";
                            sBodyHTML = sBodyHTML + "==================================================================================\n\r";
                            sBodyHTML = sBodyHTML + sDetHTML + "\n\r"; 
                        }
                        oMMessage.Priority = System.Net.Mail.MailPriority.High;
                        oMMessage.Body = sBodyHTML;
                        oMMessage.IsBodyHtml = this.EsHtml;
                        // A non-numeric PuertoSMTP makes int.Parse throw, and that message is
                        // returned without any send attempt.
                        SmtpClient smtpClient = new SmtpClient(dsParamCorreo.Tables[0].Rows[0]["Servidor"].ToString().Trim());
                        smtpClient.Credentials = new System.Net.NetworkCredential(dsParamCorreo.Tables[0].Rows[0]["Usuario"].ToString().Trim(), dsParamCorreo.Tables[0].Rows[0]["Password"].ToString().Trim());
                        smtpClient.Port = int.Parse(dsParamCorreo.Tables[0].Rows[0]["PuertoSMTP"].ToString());
                        try
                        {
                            smtpClient.Send(oMMessage);
                        }
                        catch
                        {
                            
                        }

                    } //End if

                oMMessage=null;                     
            }
            catch (Exception ex)
            {
                sMessage = ex.Message;
            }
            return (sMessage);
        } 

        /// <summary>
        /// Subir archivo a FTP
        /// </summary>
        /// <param name="_FileName">Nombre de archivo local a subir</param>
        /// <param name="_UploadPath">URL FTP</param>
        /// <param name="_FTPUser">FTP Usuario</param>
        /// <param name="_FTPPass">FTP Password</param>
        /// <returns>Regresa Vacio en todo Ok, si falla una cadena con el resultado de la excepcion</returns>
        public string UploadFile(string _FileName, string _UploadPath, string _FTPUser, string _FTPPass)
        {
            //Leer el archivo
            System.IO.FileInfo fi = new System.IO.FileInfo(_FileName);

            //Conectar con el servidor FTP 
            System.Net.FtpWebRequest ftp = (System.Net.FtpWebRequest)System.Net.FtpWebRequest.Create(new Uri(_UploadPath));
            //Nombre de usuario y contraseña de FTP
            ftp.Credentials = new System.Net.NetworkCredential(_FTPUser, _FTPPass);
            //No mantener la conexion activa
            ftp.KeepAlive = false;
            //Time Out
            ftp.Timeout = 20000;
            //Indicamos que se va a transferir un archivo
            ftp.Method = System.Net.WebRequestMethods.Ftp.UploadFile;
            // Binary mode sends the file bytes unchanged, with no line-ending translation.
            ftp.UseBinary = true;
            // The declared length is the file's size on disk at this moment.
            ftp.ContentLength = fi.Length;
            //Definir el tamaño del bloque de subida
            int buffLength = 2048;
            // The file is copied in 2048-byte blocks, so the whole file is never held in memory.
            byte[] buff = new byte[buffLength];
            // Abrir el archivo para lectura
            System.IO.FileStream fs = fi.OpenRead();
            
            // Only failures from here on become the returned message; a missing or unreadable
            // local file, or a malformed upload URI, throws earlier to the caller.
            try
            {
                //Flujo de entrada para escribir en el FTP
                System.IO.Stream strm = ftp.GetRequestStream();

                // Pasar del Stream FileStream al FTP
                int contentLen = fs.Read(buff, 0, buffLength);
                // Read returns 0 only at end of file. A 5000-byte file is sent as blocks of 2048,
                // 2048 and 904 bytes.
                while (contentLen != 0)
                {
                    // Writes only the bytes just read, so the short final block does not resend
                    // stale bytes from the previous pass.
                    strm.Write(buff, 0, contentLen);
                    contentLen = fs.Read(buff, 0, buffLength);
                }
                //Cerrar los streams
                strm.Close();
                // Closing the request stream ends the upload data; the file stream is closed after
                // it.
                strm.Dispose();
                fs.Close();
                fs.Dispose();
                // An empty string means the upload completed; the caller tests for it rather than
                // for an exception.
                return "";
            }
            catch (Exception ex)
            {
                // The exception text gets " Upload Error" appended, so the caller can still tell
                // failure from the empty success value.
                return ex.Message + " Upload Error";
            }
        }

        /// <summary>
        /// Sends a fixed alert whose recipients are stored in one parameter value as a
        /// ';'-separated list. It returns an empty string on success or an exception message, for
        /// example when a parameter row is missing or an argument is null.
        /// </summary>
        public string EnviaNotificacionGalrolor(string Tipo, string sEntidad,string sTicket, string sNombreArchivo, string Lang, string Orden)
        {
            string sMessage = "";
            string sBody = "";
            string sFecha = "";
            string sTituloCorreo = "";
            string sCabHTML = "";
            string sBodyHTML = "";
            string sDetHTML = "";
            string sIncidencia = "";
            System.Net.Mail.MailMessage oMMessage = new System.Net.Mail.MailMessage();

            try
            {
                string sCorreo = "";
                // The server's current date comes back in format 103, day/month/year, in the same
                // row as the recipient list.
                this.Sentencia = "select CONVERT(VARCHAR(10), GETDATE(), 103) AS FEntrada,pag_valor from fh_gestion..FH_GestionParametro where pag_parametro='ID_Correo_Aviso_Serie_Galrolor_Weldetra' ";
                DataSet ds = this.BuscaInfo();
                sCorreo = ds.Tables[0].Rows[0]["pag_valor"].ToString().Trim();
                    
                    foreach (string sEmail in sCorreo.Split(';'))
                    {
                        if (sEmail.Trim().Length > 0)
                        {
                            oMMessage.To.Add(sEmail);
                        }
                    }

                    // That server date text is parsed with the local culture and reformatted as
                    // day/month/year; if the local culture reads dates month-first, day and month
                    // can swap or parsing can fail.
                    sFecha = string.Format("{0:dd/MM/yyyy}", DateTime.Parse(ds.Tables[0].Rows[0]["FEntrada"].ToString()));
                    oMMessage.Subject = "Administrador de Servicios FHL. FH_GALROLOR Orden de Salida Notificacion Galrolor Weldetra generada el dia " + sFecha;
                    // The body is always an HTML table. IsBodyHtml follows EsHtml, and TextoCuerpo
                    // encodes the caller's values only in HTML mode.
                    sDetHTML = "<table width='100%'>";
                    sDetHTML = sDetHTML + "<tr><td>Ticket: " + "\t    " + TextoCuerpo(sTicket.Trim()) + "</td></tr>";
                    sDetHTML = sDetHTML + "<tr><td>Entidad: " + "\t    " + "Galrolor, LLC</td></tr>";
                    sDetHTML = sDetHTML + "<tr><td>Identificador: " + "\t" + TextoCuerpo(Orden.Trim()) + "</td></tr>";
                    sDetHTML = sDetHTML + "<tr><td>Archivo: " + "       " + TextoCuerpo(sNombreArchivo.Trim()) + "</td></tr>";
                    sDetHTML = sDetHTML + "<tr><td>Alerta: " + "        " + "Notificacion Galrolor Weldetra</td></tr>";
                    sDetHTML = sDetHTML + "<tr><td>&nbsp;</td><td>" + "&nbsp;" + "</td></tr>";
                    sDetHTML = sDetHTML + "</table>";

                    oMMessage.Priority = System.Net.Mail.MailPriority.High;
                    oMMessage.Body = sDetHTML;
                    oMMessage.IsBodyHtml = this.EsHtml;
                    // Same settings procedure as the other notifiers: Usuario is both sender and
                    // SMTP login.
                    DataSet dsParamCorreo = new DataSet();
                    this.Sentencia = "EXec FH_GESTION..sp_FHL_ParametrosCorreo";
                    dsParamCorreo = this.BuscaInfo();
                    System.Net.Mail.MailAddress from = new System.Net.Mail.MailAddress(dsParamCorreo.Tables[0].Rows[0]["Usuario"].ToString().Trim(),"ADS");
                        oMMessage.From = from;
                        SmtpClient smtpClient = new SmtpClient(dsParamCorreo.Tables[0].Rows[0]["Servidor"].ToString().Trim());
                        smtpClient.Credentials = new System.Net.NetworkCredential(dsParamCorreo.Tables[0].Rows[0]["Usuario"].ToString().Trim(), dsParamCorreo.Tables[0].Rows[0]["Password"].ToString().Trim());
                        smtpClient.Port = int.Parse(dsParamCorreo.Tables[0].Rows[0]["PuertoSMTP"].ToString());
                        try
                        {
                            smtpClient.Send(oMMessage);
                        }
                        catch
                        {
                        }
                oMMessage = null;
            }
            catch (Exception ex)
            {
                sMessage = ex.Message;
            }
            return (sMessage);
        }

        /// <summary>
        /// Sends a fixed alert for an entry order whose OND was not found. It has no outer catch,
        /// so failed queries or a missing settings row reach the caller.
        /// </summary>
        public void EnviaMensaje(string numero_orden, string tipo_error)
        {
            string correo_host = "";
            string email_rol_id = "";
            string email_rol = "";
            string email_rol_keyuser = "";

                this.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_ServidorCorreoSMTP' and id_persona= 173";
                DataSet ds = this.BuscaInfo();
                if (ds.Tables[0].Rows.Count > 0)
                {
                    correo_host = ds.Tables[0].Rows[0][0].ToString();
                }

                // The value stored under the return-role parameter is used directly as the
                // recipient address, not looked up as a role; if no row exists the recipient is an
                // empty string.
                this.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_Roll_Devolucion'";
                DataSet ds2 = this.BuscaInfo();
                if (ds2.Tables[0].Rows.Count > 0)
                {
                    email_rol_id = ds2.Tables[0].Rows[0][0].ToString();
                }
                
                System.Net.Mail.MailMessage oMMessage = new System.Net.Mail.MailMessage();
                DataSet dsParamCorreo = new DataSet();
                this.Sentencia = "EXec FH_GESTION..sp_FHL_ParametrosCorreo";
                dsParamCorreo = this.BuscaInfo();

                // Only the "Devolucion" type builds a message with sender, recipient, subject and
                // body; any other type leaves the empty message created above.
                if (tipo_error == "Devolucion")
                {
                        oMMessage = new System.Net.Mail.MailMessage(dsParamCorreo.Tables[0].Rows[0]["Usuario"].ToString().Trim(), email_rol_id.Trim(), "Orden de Entrada con numero de orden " + numero_orden + " No se encontro el OND", "Orden de Entrada con numero de orden  \n" + numero_orden + "\nNo se encontro el OND");
                }

                SmtpClient smtpClient = new SmtpClient(dsParamCorreo.Tables[0].Rows[0]["Servidor"].ToString().Trim());
                smtpClient.Credentials = new System.Net.NetworkCredential(dsParamCorreo.Tables[0].Rows[0]["Usuario"].ToString().Trim(), dsParamCorreo.Tables[0].Rows[0]["Password"].ToString().Trim());
                smtpClient.Port = int.Parse(dsParamCorreo.Tables[0].Rows[0]["PuertoSMTP"].ToString());
                
                try
                {
                    smtpClient.Send(oMMessage);
                    oMMessage = null;
                }
                catch
                {

                }


        }

        /// <summary>
        /// Reports whether the text parses as a double under the current culture. Blank or
        /// whitespace-only text counts as "0" and returns true, "12.5" and " 7 " return true, and
        /// "abc" returns false. A null argument throws on Trim.
        /// </summary>
        public bool IsNumeric(string s)
        {
            if (s.Trim().Length == 0) s = "0";
            try
            {
                double.Parse(s);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Renders the entry header from row 0 of the detail set. HTML values are encoded so data
        /// characters such as &lt; cannot alter the table.
        /// </summary>
        private string GenHTMLCabEnt(DataSet odataSet,bool bHtml)
        {
            string messageBody = "";          
            if (bHtml)
            {
               messageBody = "<table width='100%'>";
               messageBody=messageBody + "<tr><td>Ticket: </td><td>"+HttpUtility.HtmlEncode(odataSet.Tables[0].Rows[0]["ID_Incidencia"].ToString())+"</td></tr>";
               messageBody=messageBody + "<tr><td>Entidad: </td><td>"+HttpUtility.HtmlEncode(odataSet.Tables[0].Rows[0]["RazonSocial"].ToString())+"</td></tr>";
               messageBody=messageBody + "<tr><td>Almacen: </td><td>"+HttpUtility.HtmlEncode(odataSet.Tables[0].Rows[0]["Almacen"].ToString().Trim())+"</td></tr>";
               messageBody=messageBody + "<tr><td>Identificador: </td><td>"+HttpUtility.HtmlEncode(odataSet.Tables[0].Rows[0]["inc_identificador"].ToString().Trim())+"</td></tr>";
               messageBody=messageBody + "<tr><td>Servicio: </td><td>"+HttpUtility.HtmlEncode(odataSet.Tables[0].Rows[0]["servicio"].ToString().Trim())+"</td></tr>";
               messageBody=messageBody + "<tr><td>Alerta: </td><td>Notificacion de Entrada</td></tr>";
               messageBody=messageBody + "<tr><td>&nbsp;</td><td>"+"&nbsp;"+"</td></tr>";
               messageBody=messageBody + "</table>";
            }
            else
            {
                // The plain variant joins its fields without separators or line breaks, so the
                // labels follow one another on a single line.
                messageBody = "Ticket: " + odataSet.Tables[0].Rows[0]["ID_Incidencia"].ToString();
                messageBody = messageBody + "Entidad: " + odataSet.Tables[0].Rows[0]["RazonSocial"].ToString();
                messageBody = messageBody + "Almacen: " + odataSet.Tables[0].Rows[0]["Almacen"].ToString().Trim();
                messageBody = messageBody + "Identificador: " + odataSet.Tables[0].Rows[0]["inc_identificador"].ToString().Trim();
                messageBody = messageBody + "Servicio: " + odataSet.Tables[0].Rows[0]["servicio"].ToString().Trim();
                messageBody = messageBody + "Alerta: Notificacion de Entrada";
            }
            return (messageBody);
        }

        /// <summary>
        /// Renders one line per detail row. The HTML table lists UPC, product key, description and
        /// quantity; the plain version drops UPC.
        /// </summary>
        private string GenHTMLDetEnt(DataSet oDataSet,bool bHtml)
        {
            string messageBody="";
            
            if (bHtml)
            {
                messageBody = "<table width='100%'>";
                messageBody = messageBody + "<tr><td>UPC</td><td>Clave Producto</td><td>Descripcion</td><td>Cantidad</td></tr>";
                foreach (DataRow drDetalle in oDataSet.Tables[0].Rows)
                {

                    messageBody = messageBody + "<tr><td>" + HttpUtility.HtmlEncode(drDetalle["upc"].ToString().Trim()) + "</td><td>" + HttpUtility.HtmlEncode(drDetalle["ClaveProducto"].ToString().Trim()) + "</td><td>" + HttpUtility.HtmlEncode(drDetalle["Descripcion"].ToString().Trim()) + "</td><td align='right'>" + HttpUtility.HtmlEncode(drDetalle["Cantidad"].ToString()) + "</td></tr>";
                }
                messageBody = messageBody + "</table>";
            }
            else
            {
                // Plain columns are padded to fixed widths of 12, 60 and 8 characters, with 6 for
                // row quantities. PadRight never truncates, so a 70-character description pushes
                // the quantity 10 columns to the right on that line.
                messageBody = "Producto".PadRight(12, ' ') + " ";
                messageBody = messageBody + "Descripcion".PadRight(60, ' ') + " ";
                messageBody = messageBody + "Cantidad".PadRight(8, ' ') + "\n\r"; ;

                foreach (DataRow drDetalle in oDataSet.Tables[0].Rows)
                {
                    messageBody = messageBody + drDetalle["claveproducto"].ToString().PadRight(12, ' ') + " ";
                    messageBody = messageBody + drDetalle["Descripcion"].ToString().Trim().PadRight(60, ' ') + " ";
                    messageBody = messageBody + drDetalle["cantidad"].ToString().Trim().PadRight(6, ' ') + "\n\r";
                }
            }
            return messageBody;
        }

        /// <summary>
        /// Renders the exit header. The plain variant reads other columns, orden and "Fecha de
        /// Recepcion", than the HTML one, so the detail result must carry those too or text mode
        /// throws.
        /// </summary>
        private string GenHTMLCabSal(DataSet odataSet,bool bHtml)
        {
            string messageBody = "";
            
            if (bHtml)
            {
                messageBody = "<table width='100%'>";
                messageBody = messageBody + "<tr><td>Ticket: </td><td>" + HttpUtility.HtmlEncode(odataSet.Tables[0].Rows[0]["ID_Incidencia"].ToString()) + "</td></tr>";
                messageBody = messageBody + "<tr><td>Entidad: </td><td>" + HttpUtility.HtmlEncode(odataSet.Tables[0].Rows[0]["RazonSocial"].ToString()) + "</td></tr>";
                messageBody = messageBody + "<tr><td>Almacen: </td><td>" + HttpUtility.HtmlEncode(odataSet.Tables[0].Rows[0]["Almacen"].ToString().Trim()) + "</td></tr>";
                messageBody = messageBody + "<tr><td>Identificador: </td><td>" + HttpUtility.HtmlEncode(odataSet.Tables[0].Rows[0]["inc_identificador"].ToString().Trim()) + "</td></tr>";
                messageBody = messageBody + "<tr><td>Servicio: </td><td>" + HttpUtility.HtmlEncode(odataSet.Tables[0].Rows[0]["servicio"].ToString().Trim()) + "</td></tr>";
                messageBody = messageBody + "<tr><td>Alerta: </td><td>Notificacion de Salida</td></tr>";
                messageBody = messageBody + "<tr><td>&nbsp;</td><td>" + "&nbsp;" + "</td></tr>";
                messageBody = messageBody + "</table>";
            }
            else
            {
                messageBody = "No de Orden: " + odataSet.Tables[0].Rows[0]["orden"].ToString() + "\r\n";
                messageBody = messageBody + "Generada el dia: " + odataSet.Tables[0].Rows[0]["Fecha de Recepcion"].ToString() + "\n\r";
                messageBody = messageBody + "identificador: " + odataSet.Tables[0].Rows[0]["inc_identificador"].ToString() + "\n\r";
            }
            return messageBody;
        }

        /// <summary>
        /// Renders exit lines the same way as entry lines, with the same padded widths in text
        /// mode.
        /// </summary>
        private string GenHTMLDetSal(DataSet oDataSet,bool bHtml)
        {
            string messageBody = "";
            if (bHtml)
            {
                messageBody = "<table width='100%'>";
                messageBody = messageBody + "<tr><td>UPC</td><td>Clave Producto</td><td>Descripcion</td><td>Cantidad</td></tr>";
                foreach (DataRow drDetalle in oDataSet.Tables[0].Rows)
                {

                    messageBody = messageBody + "<tr><td>" + HttpUtility.HtmlEncode(drDetalle["upc"].ToString().Trim()) + "</td><td>" + HttpUtility.HtmlEncode(drDetalle["ClaveProducto"].ToString().Trim()) + "</td><td>" + HttpUtility.HtmlEncode(drDetalle["Descripcion"].ToString().Trim()) + "</td><td align='right'>" + HttpUtility.HtmlEncode(drDetalle["Cantidad"].ToString()) + "</td></tr>";
                }
                messageBody = messageBody + "</table>";
            }
            else
            {
                messageBody = "Producto".PadRight(12, ' ') + " ";
                messageBody = messageBody + "Descripcion".PadRight(60, ' ') + " ";
                messageBody = messageBody + "Cantidad".PadRight(8, ' ') + "\n\r"; ;

                foreach (DataRow drDetalle in oDataSet.Tables[0].Rows)
                {
                    messageBody = messageBody + drDetalle["claveproducto"].ToString().PadRight(12, ' ') + " ";
                    messageBody = messageBody + drDetalle["Descripcion"].ToString().Trim().PadRight(60, ' ') + " ";
                    messageBody = messageBody + drDetalle["cantidad"].ToString().Trim().PadRight(6, ' ') + "\n\r";
                }

            }
            return messageBody;
        }

        /// <summary>
        /// Renders the purchase-order header as a styled four-column table. Each result row appends
        /// its four cells after the single opening data row, so a one-row result yields exactly one
        /// data row.
        /// </summary>
        private string GenHTMLCabComp(DataSet odataSet, bool bHtml)
        {
            string messageBody = "";

            if (bHtml)
            {
                messageBody = "<Table width='75%' border='1'  cellpadding='0' cellspacing='0'>" +
                   "<tr align='center' bgcolor='DarkSeaGreen'><td><font face='Tahoma' size=2 color='White'><strong>No Orden</strong></font></td>" +
                   "<td><font face='Tahoma' size=2 color='White'><strong>Identificador</strong></font></td>" +
                   "<td><font face='Tahoma' size=2 color='White'><strong>Fecha</stron></font></td>" + 
                   "<td><font face='Tahoma' size=2 color='White'><strong>Cliente</strong></font></td>";
 
                messageBody = messageBody + "<tr bgcolor='Ivory' ><td><font face='Tahoma' size=1 color='darkblue'>";
                foreach (DataRow drHeaderDetail in odataSet.Tables[0].Rows)
                {
                    messageBody = messageBody + HttpUtility.HtmlEncode(drHeaderDetail["id_ordenCompra"].ToString()) + "</Font></td><td><font face='Tahoma' size=1 color='darkblue'>" + 
                    HttpUtility.HtmlEncode(drHeaderDetail["inc_identificador"].ToString()) + "</font></td><td><font face='Tahoma' size=1 color='darkblue'>" + 
                    HttpUtility.HtmlEncode(drHeaderDetail["oco_fecha"].ToString()) + "</font></td><td><font face='Tahoma' size=1 color='darkblue'>" + HttpUtility.HtmlEncode(drHeaderDetail["RazonSocial"].ToString()) + "</font></td>";
                }
                messageBody = messageBody + "</tr></Table>";
            }
            else
            {
                messageBody = "No de Orden: " + odataSet.Tables[0].Rows[0]["id_ordencompra"].ToString() + "\r\n";
                messageBody = messageBody + "Identificador: " + odataSet.Tables[0].Rows[0]["inc_identificador"].ToString() + "\r\n";
                messageBody = messageBody + "Generada el dia: " + odataSet.Tables[0].Rows[0]["oco_fecha"].ToString() + "\n\r";
                messageBody = messageBody + "Cliente: " + odataSet.Tables[0].Rows[0]["RazonSocial"].ToString() + "\n\r";
            }
            return messageBody;
        }

        /// <summary>
        /// Renders purchase lines, one styled table row per result row. The plain variant uses the
        /// same padded columns as the entry and exit details.
        /// </summary>
        private string GenHTMLDetComp(DataSet oDataSet, bool bHtml)
        {
            string messageBody = "";
            if (bHtml)
            {
                messageBody = "<Table width='90%' border='1'  cellpadding='0' cellspacing='0'>" + 
                  "<tr align='center' bgcolor='DarkSeaGreen'><td><font face='Tahoma' size=2 color='White'><strong>Clave Producto</strong></font></td>" +
                  "<td><font face='Tahoma' size=2 color='White'><strong>Descripcion</strong></font></td>" + 
                  "<td><font face='Tahoma' size=2 color='White'><strong>Cantidad</strong></font></td>"; 
                foreach (DataRow drDetalle in oDataSet.Tables[0].Rows)
                {
                    messageBody = messageBody + "<tr bgcolor='Ivory' ><td><font face='Tahoma' size=1 color='darkblue'>" + 
                    HttpUtility.HtmlEncode(drDetalle["claveproducto"].ToString()) + "</Font></td><td><font face='Tahoma' size=1 color='darkblue'>" + 
                    HttpUtility.HtmlEncode(drDetalle["Descripcion"].ToString())  + "</font></td><td><font face='Tahoma' size=1 color='darkblue'>";
                    messageBody = messageBody + HttpUtility.HtmlEncode(drDetalle["cantidad"].ToString()) + "</font></td></tr>";
                }
                messageBody = messageBody + "</tr></Table>";
            }
            else
            {
                messageBody = "Producto".PadRight(12, ' ') + " ";
                messageBody = messageBody + "Descripcion".PadRight(60, ' ') + " ";
                messageBody = messageBody + "Cantidad".PadRight(8, ' ') + "\n\r"; ;

                foreach (DataRow drDetalle in oDataSet.Tables[0].Rows)
                {
                    messageBody = messageBody + drDetalle["claveproducto"].ToString().PadRight(12, ' ') + " ";
                    messageBody = messageBody + drDetalle["Descripcion"].ToString().Trim().PadRight(60, ' ') + " ";
                    messageBody = messageBody + drDetalle["cantidad"].ToString().Trim().PadRight(6, ' ') + "\n\r";
                } 
            }
            return messageBody;
        }

        /// <summary>
        /// Runs Sentencia as a non-query on its own connection and returns the affected-row count;
        /// that count is -1 when the statement does not report one, for instance under SET NOCOUNT
        /// ON.
        /// </summary>
        public int Ejecuta()
        {
			// Unlike BuscaInfo, Servidor and DataBase are not trimmed here, so any surrounding
			// spaces stay inside the quoted values.
			string str_cnx = "server='" + this.Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + this.DataBase + "'"; //connection to the database

            IDbConnection idCon = new SqlConnection(str_cnx);
            IDbCommand idCom = new SqlCommand();
            idCom.CommandText = this.Sentencia;
            idCom.CommandTimeout = 61000;
            idCom.Connection = idCon;
            int ReturnVal;
            ReturnVal = 0;
            // The connection opens before the try, so a failed open throws without reaching the
            // finally; once open, the finally always closes it, even if the statement fails.
            idCon.Open();
            try
            {
                ReturnVal = idCom.ExecuteNonQuery();
            }
            finally
            {
                idCon.Close();
            }
            return ReturnVal;
        } //Function

        /// <summary>
        /// Same work as the transactional BuscaInfo overload but with parameters in connection,
        /// transaction order. The connection stays open afterward.
        /// </summary>
        public DataSet GetData(IDbConnection osqlCon, IDbTransaction oTran)
        {
            IDbCommand idCom = new SqlCommand();
            idCom.CommandText = this.Sentencia;
            idCom.CommandTimeout = 7200;
            idCom.Connection = osqlCon;
            idCom.Transaction = oTran;
            IDbDataAdapter ida = new SqlDataAdapter();
            ida.SelectCommand = idCom;
            DataSet ds = new DataSet();
            ida.Fill(ds);
            return ds;
        } //End function

        /// <summary>
        /// Runs Sentencia on the caller's open connection within its transaction and leaves both
        /// open, so several statements can be committed or rolled back together by the caller.
        /// </summary>
        public int Ejecuta(IDbConnection dbConnection, IDbTransaction idTran)
        {
            IDbCommand idCom = new SqlCommand();
            idCom.CommandText = this.Sentencia;
            idCom.CommandTimeout = 61000;
            idCom.Connection = dbConnection;
            idCom.Transaction = idTran;
            int ReturnValue;
            ReturnValue = 0;
            try
            {
                ReturnValue = idCom.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // Rethrows unchanged, keeping the original stack trace for the caller's rollback
                // handling.
                throw;
            }
            return ReturnValue;
        } //Function
        #endregion
    }
}
