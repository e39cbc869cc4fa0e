/*
 * Saves a distribution order and its additional services to SQL Server, and offers query helpers
 * and page-message helpers for web pages. Most methods read their SQL text from the shared
 * Sentencia property, so a caller sets Sentencia and then calls BuscaInfo or EjecutaSQL.
 * GuardaOrdenDistribucion overwrites Sentencia several times as it works. It runs the caller's
 * statement in one transaction, takes the order id and ticket from the first row, and saves each
 * grid row as a service on that same transaction. Depending on DataBase, it then runs follow-up
 * checks or a web-service call before committing. Every connection string is built per call from
 * Servidor and app settings, always against database FHL.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Data.SqlClient ;

using System.Data.OleDb ;
using SylaLio.wsTransfer;

namespace SylaLio
{
    public class clsPersOrdenDistribucion
    {

        #region Variables
        /// <summary>
        /// Backing field for dbConection; only ConectaBD(true) assigns it, and it stores a
        /// connection that has not been opened.
        /// </summary>
        System.Data.IDbConnection m_idcConection;

        private string m_strServer = System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"];
		private string m_strDataBase = "";
		private string m_strSentencia = "";
		private string str_cnx="";
        private string m_Ticket = "";
        private bool m_bTransaccion = false;
        private bool m_bTerminarTransaccion=false;
        /// <summary>
        /// Order id taken from the save statement's result row; both GuardaServiciosAdicionales
        /// overloads concatenate it into their SQL, so it must be set before they run.
        /// </summary>
        private double m_OrdenDistribucion = 0;

        /// <summary>
        /// Used only in the FH_CALRANEX branch, where Genera3b13 runs on the same open connection
        /// and transaction as the order.
        /// </summary>
        private PelvaVia.Persistencia oPersCalranex = new PelvaVia.Persistencia();
        #endregion

        public clsPersOrdenDistribucion()
        {
           // When the app setting is missing, the field initializer yields null and this reads the
           // same key again; if it is still absent, string concatenation turns a null Servidor
           // into an empty server value.
           if (Servidor==null || Servidor=="")
               Servidor = System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"];
        }

        /// <summary>
        /// Sentencia must already hold a statement whose first row has Error, Id_OrdenDistribucion,
        /// Ticket and ErrorDesc columns. Returns false with sRet set to ErrorDesc when Error is not
        /// "0", or to the exception message when any later step throws; both cases roll back.
        /// </summary>
        public bool GuardaOrdenDistribucion( DataGrid oGrid,string Entidad,ref string sRet,System.Web.UI.Page oPagina,string strSentencia,bool NotificaGalrolor,int accion)
{
	str_cnx="server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='FHL'";
	//Crea la conexion con la bd

	IDbConnection dbConn;
	dbConn = new System.Data.SqlClient.SqlConnection(str_cnx);					
	// The connection is opened and the reader started before the try block, so failures at this
	// stage reach the caller instead of sRet.
	dbConn.Open();


	System.Data.IDbCommand dbCmd;
	//Ejecuta el query
	dbCmd = dbConn.CreateCommand();
			
	// Create Transaction
	IDbTransaction i_DbTransaction = dbConn.BeginTransaction();
	dbCmd.CommandTimeout=14000;
	dbCmd.Connection = dbConn;
	dbCmd.Transaction = i_DbTransaction;
	dbCmd.CommandText = Sentencia;
    IDataReader dbRead = dbCmd.ExecuteReader();
    

	
	try
	{

        if (dbRead.Read())
			{
			if (dbRead["Error"].ToString()=="0")
					{
		
					// The id arrives as text and is parsed as a double; for example "1520" becomes
					// 1520.0, and its later ToString gives "1520" again in the SQL text.
					OrdenDistribucion=double.Parse(dbRead["Id_OrdenDistribucion"].ToString());
					Incidencia=dbRead["Ticket"].ToString();
    
                    // A SqlConnection allows only one open reader, so the reader is closed before
                    // any other command runs on dbConn.
                    dbRead.Close();
                    // The optional extra statement gets @id_incidencia replaced as plain text by
                    // the ticket; for example "exec sp_x @id_incidencia" with ticket "4411"
                    // becomes "exec sp_x 4411". It runs inside the transaction, and its result set
                    // is discarded.
                    if (strSentencia.Trim().Length>0)
                    {
                        Sentencia = strSentencia.Replace("@id_incidencia",Incidencia);
                        BuscaInfo(dbConn,i_DbTransaction);
                    }

                    
                    // The private overload reuses this transaction; turning its false result into
                    // an exception sends control to the catch, which rolls back the whole order.
                    if (!GuardaServiciosAdicionales(oGrid, dbConn, i_DbTransaction, Entidad))
                        throw (new System.InvalidOperationException("No se guardaron los servicios adicionales de la orden"));
                    

                    if (DataBase=="FH_CALRANEX")
                    {   //Si es de calranex y no está la versión 3b13 la crea.
                        // Finds the incidence tied to this order whose procedure is one of 18, 19,
                        // 20, 22 or 23; only the first matching row is used below.
                        Sentencia="select id_incidencia from fh_gestion..fh_incidencia where id_incidencia in (select id_incidencia from fhl..ordendistribucion where id_ordendistribucion=" + OrdenDistribucion.ToString() + ") and id_procedimiento in (18,19,20,22,23)";
                        DataSet ds=BuscaInfo(dbConn,i_DbTransaction);
                        if (ds.Tables[0].Rows.Count>0)
                        {
                            Sentencia="select * from fh_calranex..b2b_3b11cab where Id_Incidencia=" + ds.Tables[0].Rows[0][0].ToString() ;
                            DataSet dts=BuscaInfo(dbConn,i_DbTransaction);
                            if (dts!=null)
                            {
                                if (dts.Tables[0].Rows.Count > 0)
                                {
                                    string sIncidencia = dts.Tables[0].Rows[0]["id_incidencia"].ToString();

                                        oPersCalranex.Servidor=Servidor;
                                        oPersCalranex.BaseDatos=DataBase;
                                        oPersCalranex.Entidad="173";
                                        // Genera3b13 is called only when a b2b_3b11cab header
                                        // exists for the incidence and no b2b_3b13cab row does
                                        // yet; a false result throws so the order rolls back.
                                        Sentencia="select id_incidencia from fh_calranex..b2b_3b13cab where id_incidencia=" + sIncidencia;
                                        DataSet dtss=BuscaInfo(dbConn,i_DbTransaction);

                                        if (dtss != null)

                                        {
                                            if (dtss.Tables[0].Rows.Count == 0)
                                            {

                                                if (oPersCalranex.Genera3b13(sIncidencia, dbConn, i_DbTransaction))
                                                {
                                                    sRet = "Se guardo la orden";

                                                }
                                                else
                                                    throw (new System.NullReferenceException());
                                            }
                                            else
                                                sRet = "Se guardo la orden";
                                        }
                                        else
                                            sRet = "Se guardo la orden";
                                }
                                else
                                sRet = "Se guardo la orden";
                            }
                        }
                    }
                    else
                        if (DataBase=="FH_GALROLOR")
                        {   //Si es de galrolor genera la 3b13 y envía la notificación de salida.
                        // Only accion 2 with NotificaGalrolor true runs sp_b2b3b13 and the web
                        // service. Incidencia must parse as a long; otherwise the FormatException
                        // rolls back the order.
                        if (accion == 2)   {

                            if (NotificaGalrolor)
                            {
                                wsTransfer.FH_wsTransfer ws=new wsTransfer.FH_wsTransfer (); 
                                Sentencia="fh_galrolor..sp_b2b3b13 " + long.Parse(Incidencia) + ",'',''";
                                BuscaInfo(dbConn,i_DbTransaction);

                                // The proxy timeout is in milliseconds, so 300000 allows five
                                // minutes. The remote call happens before Commit, so a reply other
                                // than "340" rolls back the database work after the remote call
                                // has already been made.
                                ws.Timeout=300000;
                                string Respuesta=ws.wsT_03R(2711,long.Parse (Incidencia)); 
                                if (Respuesta=="340")
                                {
                                    dbRead.Close();
                                }
                                else
                                {
                                    throw (new System.InvalidOperationException ("No se genero la notificacion ws_t03, de salida hacia Galrolor"));
                                }
                            }
                        }
                    }

                    
                    // The reader may already be closed by this point; any error from closing it
                    // again is ignored so that Commit still runs.
                    try
                    {
                        dbRead.Close();
                    }
                    catch
                    {
                    }
                    i_DbTransaction.Commit();
                    sRet = "Se guardo la orden";



				}
				else
				{
				
                    
					// ErrorDesc must be read before Close, since a closed reader no longer gives
					// column values.
					sRet = dbRead["ErrorDesc"].ToString();
                    dbRead.Close();
					i_DbTransaction.Rollback();

					// The finally block still closes the connection on this early return.
					return false;
				}
				
			}
		
	}
	catch (Exception ex)
	{
		
        // sRet gets the exception message, for example from the grid save or the web-service
        // check, and everything done on the transaction is undone.
        dbRead.Close();
		sRet = ex.Message;	
		i_DbTransaction.Rollback();

		return false;
	}
	finally
	{
		//Cierra la conexion
		dbConn.Close();
	
	
	}

			
    return true;
}
		/// <summary>
		/// Runs Sentencia on the caller's open connection and pending transaction; SqlClient
		/// requires a command on such a connection to carry that transaction. Fill adds one table
		/// per result set, so callers indexing Tables[0] depend on the statement returning rows.
		/// </summary>
		public DataSet BuscaInfo(IDbConnection Conn, IDbTransaction oTransac)
		{
			System.Data.IDbCommand dbCmd = new System.Data.SqlClient.SqlCommand();
			dbCmd.Connection = Conn;
			dbCmd.CommandTimeout=14000;
			dbCmd.Transaction=oTransac;
			dbCmd.CommandText=Sentencia;
			IDbDataAdapter dbda = new SqlDataAdapter();
			dbda.SelectCommand = dbCmd;
			DataSet dts = new DataSet();
			dbda.Fill(dts);
			return (dts);

		}

		/// <summary>
		/// Uses its own connection; Fill opens a closed connection itself and closes it again.
		/// Exceptions from the query reach the caller.
		/// </summary>
		public DataSet BuscaInfo()
		{
				str_cnx="server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='FHL'";
				//Crea la conexion con la bd

				IDbConnection dbConn;
				dbConn = new System.Data.SqlClient.SqlConnection(str_cnx);

				//Ejecuta el query
				System.Data.IDbCommand dbCmd = new System.Data.SqlClient.SqlCommand();

				dbCmd.CommandText=Sentencia;
				dbCmd.CommandTimeout=14000;
				dbCmd.Connection = dbConn;
				IDbDataAdapter dbda = new SqlDataAdapter();
				dbda.SelectCommand = dbCmd;
				DataSet dts = new DataSet();
				dbda.Fill(dts);

				//Cierra la conexion
				dbConn.Close(); 


				return (dts);

			}

        /// <summary>
        /// dbConection stays null until ConectaBD(true) has run, so calling ConectaBD(false) first
        /// fails on the null reference.
        /// </summary>
        public void ConectaBD(bool Conectar)
        {
            IDbConnection dbConn = null;
            if (Conectar == true)
            {
                string strConexion = "server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='FHL'";
                //Crea la conexion con la bd 
                dbConn = new System.Data.SqlClient.SqlConnection(strConexion);

                dbConection = dbConn;
            }
            else
                dbConection.Close();            
        }
     

		/// <summary>
		/// Reports query failures in Respuesta instead of throwing, and then returns the DataSet,
		/// possibly empty. Respuesta is left untouched on success, so callers should clear it
		/// beforehand.
		/// </summary>
		public DataSet BuscaInfo(ref string Respuesta)
		{
				str_cnx="server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='FHL'";
				
				//Crea la conexion con la bd
				IDbConnection dbConn;
				dbConn = new System.Data.SqlClient.SqlConnection(str_cnx);
							
				//Ejecuta el query
				System.Data.IDbCommand dbCmd = new System.Data.SqlClient.SqlCommand();
				dbCmd.CommandTimeout=14000;
				dbCmd.CommandText=Sentencia;
				dbCmd.Connection = dbConn;
				System.Data.IDbDataAdapter dbda = new SqlDataAdapter();
				dbda.SelectCommand = dbCmd;
				DataSet dts = new DataSet();
				try
				{
					dbda.Fill(dts);
				}
				catch (Exception ex)
				{
					Respuesta=ex.Message;
					//Cierra la conexion
					dbConn.Close(); 
				}

				return (dts);

			}

		/// <summary>
		/// Returns the affected-row count from ExecuteNonQuery, or 0 with the error text in
		/// sRespuesta when execution fails. Opening the connection happens outside the try, so
		/// connection errors still throw.
		/// </summary>
		public int EjecutaSQL(ref string sRespuesta)
		{
			str_cnx="server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='FHL'";
			//Crea la conexion con la bd
			IDbConnection dbConn;
			dbConn = new System.Data.SqlClient.SqlConnection(str_cnx);
								
			int Resultado=0;

			dbConn.Open();

			//Ejecuta el query
			System.Data.IDbCommand dbCmd = new System.Data.SqlClient.SqlCommand();
			dbCmd.CommandTimeout=14000;
			dbCmd.CommandText=Sentencia;
			dbCmd.Connection=dbConn;

			try
			{
				Resultado= dbCmd.ExecuteNonQuery();
			}
			catch(Exception e)
			{
				sRespuesta=e.Message;
			}
			finally
			{
				//Cierra la conexión de preferencia
				dbConn.Close(); 
			}
			
			return (Resultado);

		}

		/// <summary>
		/// Wraps the text in a window.alert startup script. Both this method and ShowConfirm
		/// register under the key "showmessage", and the page keeps only the first script
		/// registered under a key in each request.
		/// </summary>
		public void ShowMessage(string msgtext,System.Web.UI.Page oPage) 
		{ 
			string CheckStr = "<script language='JavaScript'>" ; 
			CheckStr = CheckStr + "window.alert('" + msgtext + "');" ; 
			CheckStr += "</script>" ; 
			oPage.RegisterStartupScript("showmessage",CheckStr); 
		} 


		/// <summary>
		/// The value returned by confirm is not passed back to the server.
		/// </summary>
		public void ShowConfirm(string msgtext,System.Web.UI.Page oPage) 
		{ 
			string CheckStr = "<script language='JavaScript'>" ; 
			CheckStr = CheckStr + "confirm('" + msgtext + "');" ; 
			CheckStr += "</script>" ; 
			oPage.RegisterStartupScript("showmessage",CheckStr); 
		} 

        /// <summary>
        /// Blank or whitespace-only input is treated as "0" and reports true. Parsing follows the
        /// current culture, so "1,5" passes wherever the comma is the decimal separator. A null
        /// argument throws from Trim.
        /// </summary>
        public Boolean IsNumeric(string s)
        {
            if (s.Trim().Length == 0)
                s = "0";
            try
            {
                Double q = Double.Parse(s);
            }
            catch
            {
                return false;
            }
            return true;
        }

		/// <summary>
		/// Turns the page type name into a resource base name, for example "ASP.ordenes_aspx"
		/// becomes "ordenes.aspx". It then reads key strGrid + "Col" + x, so "dgServ" with x 3
		/// gives "dgServCol3", from the App_LocalResources files for the current thread culture.
		/// </summary>
		public string GetHeader (int x,string strPagina,string strGrid)
		{
			
			
			strPagina=strPagina.Replace("_aspx",".aspx");
			strPagina=strPagina.Replace("ASP.","").Trim();
			string strObj = String.Empty;
			
			string strLeyenda="";
			string strEtiqueta=string.Empty;
			string strDir = System.AppDomain.CurrentDomain.BaseDirectory+ "App_LocalResources//";
			System.Resources.ResourceManager resourceManager = System.Resources.ResourceManager.CreateFileBasedResourceManager(strPagina,strDir, null);
			System.Globalization.CultureInfo cultura=System.Threading.Thread.CurrentThread.CurrentCulture ;
			
			strObj=strGrid + "Col" + x.ToString().Trim();
				
			strLeyenda=resourceManager.GetString(strObj,cultura); 
			return(strLeyenda);
		}
        

		#region privados
        /// <summary>
        /// Calls the stored procedure once per grid row on the caller's transaction, passing the
        /// text of cells 1, 3, 4 and 5 plus the txtObservaciones box in cell 6. It stops at the
        /// first failing row and returns false, leaving the rollback to the caller. It does not
        /// remove existing rows first.
        /// </summary>
        private bool GuardaServiciosAdicionales(DataGrid oGrid,IDbConnection oConexion,IDbTransaction oTransaction,string Entidad)
        {
			Int32 i;
            Int32 iReg = 0;

            IDbCommand dbCmd;
            bool resultado = true;

            for (i = 0; i < oGrid.Items.Count; i++)
            {

                TextBox txtObservaciones = (TextBox)oGrid.Items[(int)i].Cells[6].FindControl("txtObservaciones");
				
				// Only the order id is concatenated into the text; the cell values, entity and
				// observations are bound as parameters.
				Sentencia=@"exec sp_webOrdenDistribucionServAdi " + OrdenDistribucion.ToString() + "," +
					"@Col1,@Col3,@Col4,@Col5,@Entidad" +
					",@Observaciones";
				
				dbCmd=oConexion.CreateCommand();
				dbCmd.CommandTimeout=14000;
				dbCmd.Transaction=oTransaction;
				dbCmd.Connection=oConexion;
				dbCmd.CommandText=Sentencia;
				AgregaParametro(dbCmd, "@Col1", oGrid.Items[(int)i].Cells[1].Text);
				AgregaParametro(dbCmd, "@Col3", oGrid.Items[(int)i].Cells[3].Text);
				AgregaParametro(dbCmd, "@Col4", oGrid.Items[(int)i].Cells[4].Text);
				AgregaParametro(dbCmd, "@Col5", oGrid.Items[(int)i].Cells[5].Text);
				AgregaParametro(dbCmd, "@Entidad", Entidad);
				IDbDataParameter prmObservaciones = dbCmd.CreateParameter();
				prmObservaciones.ParameterName = "@Observaciones";
				prmObservaciones.Value = txtObservaciones.Text.Trim ();
				dbCmd.Parameters.Add(prmObservaciones);
				
				try
                {
                    iReg = dbCmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    resultado = false;
					break;
                }

               
                
                	
            }
            return resultado;
           
        }

        /// <summary>
        /// Replaces an order's services in its own transaction: it deletes the existing rows for
        /// OrdenDistribucion, then inserts each grid row. It commits only when every row succeeds,
        /// and rolls back at the first failure. An empty grid commits the delete alone.
        /// </summary>
        public bool GuardaServiciosAdicionales(DataGrid oGrid,string Entidad)
        {
			Int32 i;
			Int32 iReg;

			str_cnx = "server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='FHL'";
			//Crea la conexion con la bd

			IDbConnection dbConn;
			dbConn = new System.Data.SqlClient.SqlConnection(str_cnx);
			dbConn.Open();

            //Comienza la tran
			System.Data.IDbCommand dbCmd;
			IDbTransaction oTran;
			oTran=dbConn.BeginTransaction();
			Sentencia="delete fhl..OrdenDistribucionServAdicionales where id_ordendistribucion=" + OrdenDistribucion.ToString();
			// The delete runs through the transactional BuscaInfo; a statement with no result set
			// simply fills an empty DataSet.
			BuscaInfo(dbConn,oTran);

			bool resultado=true;
			for (i = 0; i < oGrid.Items.Count; i++)
            {
                TextBox txtObservaciones = (TextBox)oGrid.Items[(int)i].Cells[6].FindControl("txtObservaciones");
				
				Sentencia=@"exec sp_webOrdenDistribucionServAdi " + OrdenDistribucion.ToString() + "," +
					"@Col1,@Col3,@Col4,@Col5,@Entidad" +
					",@Observaciones";
				
				dbCmd=dbConn.CreateCommand();
				dbCmd.CommandTimeout=14000;
				dbCmd.Transaction=oTran;
				dbCmd.Connection=dbConn;
				dbCmd.CommandText=Sentencia;
				AgregaParametro(dbCmd, "@Col1", oGrid.Items[(int)i].Cells[1].Text);
				AgregaParametro(dbCmd, "@Col3", oGrid.Items[(int)i].Cells[3].Text);
				AgregaParametro(dbCmd, "@Col4", oGrid.Items[(int)i].Cells[4].Text);
				AgregaParametro(dbCmd, "@Col5", oGrid.Items[(int)i].Cells[5].Text);
				AgregaParametro(dbCmd, "@Entidad", Entidad);
				IDbDataParameter prmObservaciones = dbCmd.CreateParameter();
				prmObservaciones.ParameterName = "@Observaciones";
				prmObservaciones.Value = txtObservaciones.Text.Trim ();
				dbCmd.Parameters.Add(prmObservaciones);
				
				try
                {
                    iReg = dbCmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
					resultado = false;
					oTran.Rollback();
					
					break;
                }
			}
			
			if (resultado==true)
				//Quiere decir que no hay ningun error y que todos los registros fueron guardados correctamente.
				oTran.Commit ();
			
			//Cierra la conexion
			dbConn.Close ();
			dbConn=null;

			return resultado;

        }

        /// <summary>
        /// The parameter type is left for the provider to infer from the value, so string cell text
        /// is sent as string data.
        /// </summary>
        private static void AgregaParametro(IDbCommand dbCmd, string nombre, object valor)
        {
            IDbDataParameter prm = dbCmd.CreateParameter();
            prm.ParameterName = nombre;
            prm.Value = valor;
            dbCmd.Parameters.Add(prm);
        }

        
        #endregion



		#region Internos

		
		
		/// <summary>
		/// Chooses the follow-up branch in GuardaOrdenDistribucion by a case-sensitive comparison
		/// with "FH_CALRANEX" or "FH_GALROLOR"; it does not change the database named in the
		/// connection string.
		/// </summary>
		public string DataBase 
		{
			get { return m_strDataBase;}
			set { m_strDataBase = value; }
		}

		/// <summary>
		/// Statement text shared by the query helpers. After a save method runs, it holds the last
		/// statement that method ran, not the caller's value.
		/// </summary>
		public string Sentencia 
		{
			get { return m_strSentencia;}
			set { m_strSentencia = value; }
		}

		
		
		public string Servidor 
		{
			get { return m_strServer; }
			set { m_strServer = value; }
		}


		public double OrdenDistribucion 
		{
			get { return m_OrdenDistribucion; }
			set { m_OrdenDistribucion = value;}
		}

		public bool Transaccion 
		{
			get { return m_bTransaccion; }
			set { m_bTransaccion = value; }
		}

		public IDbConnection dbConection 
		{
			get { return m_idcConection; }
			set { m_idcConection = value; }
		}

		public bool TerminarTran 
		{
			get { return m_bTerminarTransaccion; }
			set { m_bTerminarTransaccion = value; }
		}

		public string Incidencia 
			{
				get { return m_Ticket; }
				set { m_Ticket = value; }
			}

		#endregion
    }
}
