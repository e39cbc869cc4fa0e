/*
 * Links manual RMA exit requests to tickets and builds the pipe-delimited 3B3 (SSG) and 3B13 text
 * files, which are translated to XML and passed to an external sender. All data work goes through
 * one shared static persistence object: a method writes SQL into oPers.Sentencia, calls Muestra,
 * and mostly reads the first row of the returned DataSet. Settings such as RMA, BasedeDatos,
 * Servidor, the connection and the transaction live in static properties that callers set
 * beforehand. EnalazaTicket23b11 runs the linking procedure and stores the incident id, POD date
 * and contact, and the generation flags in those same properties, and Genera3b13NoStock later
 * reads the POD values from them. Failures come back as false plus static error strings, and the
 * 3B13 path also mails them through EnviaMensaje.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Net;
using System.Net.Mail;
using PelvaVia;
using Microsoft.Win32;

using System.IO;
using System.Xml.Schema;
using System.Xml.Serialization;

using System.Diagnostics;


namespace PelvaVia
{
	/// <summary>
	/// Summary description for cls_SolictudesManuales_3B11.
	/// </summary>
	public static class cls_SolictudesManuales_3B11
	{
		/// <summary>
		/// Progress note that the two file generators update step by step. Their catch blocks
		/// append it to the exception message in mensajes, so the failing stage shows in the error
		/// text.
		/// </summary>
		private static string linea_truncada = "";
		/// <summary>
		/// Last error text built by the generators' catch blocks. Genera3b13NoStock also mails it
		/// as the body of a notification.
		/// </summary>
		private static  string mensajes="";
		/// <summary>
		/// Single persistence object shared by every data method. Each method sets BaseDatos,
		/// Servidor or Sentencia and then calls Muestra, so whatever one call leaves set carries
		/// into the next. Calls running at the same time would overwrite each other's statement.
		/// </summary>
		static private clsPersFH oPers = new clsPersFH();
		static private string  m_RMA="";
		/// <summary>
		/// Set by EnalazaTicket23b11 from the procedure's Descripcion or an exception message, and
		/// by Genera3b3SSG when translation fails.
		/// </summary>
		static private string  m_ErrorSolictudesManuales_3B11="";
		/// <summary>
		/// Connection and transaction used by EnalazaTicket23b11 and GeneraNoStockValidado. The two
		/// generators take theirs as parameters instead.
		/// </summary>
		static private System.Data.IDbConnection m_oCon;
		static private System.Data.IDbTransaction m_oTran;

		static private string m_BasedeDatos="";
		static private string m_Servidor = "";
		static private string m_id_Incidencia = "";
		static private string m_id_PersonaUsuario="27";
		static private string m_FechaPOD = "";
		static private string m_ContactoPOD = "";
		static private string m_Fecha3b13 = "";
		static private string m_Validar = "1";

		/// <summary>
		/// GeneraPOD and Genera3b13 are set by EnalazaTicket23b11 from the procedure's GeneraPOD
		/// and Generar3b13 columns.
		/// </summary>
		static private bool m_GeneraPOD= false;
		static private bool m_Genera3b13= false;
		static private bool m_Genera3b3SIR=false;
		static private bool m_Genera3b3ITF = false;

		
		

		/// <summary>
		/// Runs sp_Web_SalidasManuales for the current RMA, user, Validar flag and incident, and
		/// reads the first row of the last result table. An Error value other than "0" copies
		/// Descripcion into ErrorSolictudesManuales_3B11 and returns false. Otherwise it stores the
		/// generation flags, the incident id and the POD and 3B13 values for later calls, and
		/// returns true. Any exception, including one from an empty result, also returns false with
		/// its message stored.
		/// </summary>
		public static bool EnalazaTicket23b11()
		{
		
			System.Data.DataSet odtsRows0;
			bool result = false;
			// Only the database is set here, so Servidor keeps whatever the last call on oPers
			// left.
			oPers.BaseDatos = "FH_CALRANEX";
		
		
			try
			{
                // A blank incident is sent as "-1": for example "  " becomes "-1", while "45" is
                // sent unchanged. The chosen value is also written back to id_Incidencia.
                id_Incidencia = id_Incidencia.Trim().Length > 0 ? id_Incidencia : "-1";
				
                // Each value goes through EscapaComillas because the call is built as one SQL
                // string of quoted literals.
                oPers.Sentencia = "exec sp_Web_SalidasManuales @RMA='" + EscapaComillas(RMA.Trim()) + "',@id_Persona='" + EscapaComillas(id_PersonaUsuario) + "',@Valida='" + EscapaComillas(Validar) + "',@id_incidencia='" + EscapaComillas(id_Incidencia) + "'";
				odtsRows0 = oPers.Muestra(Transaccion,Coneccion);
				// The status row is in the last table, so Tables.Count-1 selects it even when the
				// procedure returns earlier result sets.
				if(odtsRows0.Tables[odtsRows0.Tables.Count-1].Rows[0]["Error"].ToString()!="0")
				{
					ErrorSolictudesManuales_3B11 = odtsRows0.Tables[odtsRows0.Tables.Count-1].Rows[0]["Descripcion"].ToString();
					result=false;
				}
				else
				{
					// bool.Parse accepts only "True" or "False" in any case, with surrounding
					// spaces allowed. A value such as "1" throws, lands in the catch and returns
					// false.
					GeneraPOD = bool.Parse(odtsRows0.Tables[odtsRows0.Tables.Count-1].Rows[0]["GeneraPOD"].ToString());
					Genera3b13 = bool.Parse(odtsRows0.Tables[odtsRows0.Tables.Count-1].Rows[0]["Generar3b13"].ToString());
					// The procedure's incident id replaces the one that was sent, so later callers
					// read the linked incident from id_Incidencia.
					id_Incidencia = odtsRows0.Tables[odtsRows0.Tables.Count-1].Rows[0]["Id_incidencia"].ToString().Trim();
					// FechaPOD and Fecha3b13 are cleared to empty on DBNull, so no value from an
					// earlier RMA remains in them.
					if(odtsRows0.Tables[odtsRows0.Tables.Count-1].Rows[0]["FechaPOD"] != System.DBNull.Value  )						
					{ FechaPOD=odtsRows0.Tables[odtsRows0.Tables.Count-1].Rows[0]["FechaPOD"].ToString().Trim();}
					else
						FechaPOD="";
					// ContactoPOD has no else branch, so on DBNull it keeps the value from a
					// previous call or from the caller.
					if(odtsRows0.Tables[odtsRows0.Tables.Count-1].Rows[0]["ContactoPOD"] != System.DBNull.Value)
						ContactoPOD=odtsRows0.Tables[odtsRows0.Tables.Count-1].Rows[0]["ContactoPOD"].ToString().Trim();

					if(odtsRows0.Tables[odtsRows0.Tables.Count-1].Rows[0]["Fecha_3b13"] != System.DBNull.Value)						
						Fecha3b13=odtsRows0.Tables[odtsRows0.Tables.Count-1].Rows[0]["Fecha_3b13"].ToString().Trim();
					else
						Fecha3b13="";


					result=true;
				}
	
				return result;
			}
			catch(Exception x1)
			{
                ErrorSolictudesManuales_3B11 = x1.Message;
				result =  false;
			}
			return result;
		}



		public static bool GeneraNoStockValidado()
		{
			bool result = false;
			oPers.BaseDatos = BasedeDatos;
			oPers.Servidor = Servidor;
			oPers.Sentencia = "Exec Sp_B2B3B11_NoStock @NumeroOrden='" +  EscapaComillas(RMA.Trim())  +  "',@Valida=0";
			System.Data.DataSet odtsRows0= oPers.Muestra(Transaccion,Coneccion);			

			if(int.Parse(odtsRows0.Tables[0].Rows[0]["Error"].ToString())>0)
			{
				result = false;
			}
			else				
			{				
				result =  true;

			}
			return result;
		}
		

		/// <summary>
		/// Builds the 3B3 text file for the newest SSG header of an order, translates it to XML,
		/// hands it to SendFTP.exe and stores the file path on that header. bEncontro reports
		/// whether a header exists, and the method returns true even when none does. Any failure,
		/// including a translation error, returns false and puts the exception message and the last
		/// progress note in mensajes.
		/// </summary>
		public static bool Genera3b3SSG(string Orden, ref bool bEncontro, System.Data.IDbConnection Oconecc, System.Data.IDbTransaction Trans)
		{
			string RetValue = ""; 
			string NombreArchivo = "";
			string cadena_salida = "";
			string Incidencia="";
			
			bEncontro=true;
			oPers.BaseDatos = BasedeDatos;
			oPers.Servidor = Servidor;
			string FuncCode="3b3";
			ATEB.Traductor.CallTraduction odoTradu = new ATEB.Traductor.CallTraduction();

			try
			{
				
				// The query keeps only the highest Id_B2B_3B3_Cab among this order's rows with
				// ship code SSG, so an order with several SSG headers yields the latest one.
				oPers.Sentencia ="select  top 1";
				oPers.Sentencia+="Id_B2B_3B3_cab,Id_Incidencia,almacen,C3B3_DocRegId,C3B3_DocPipId,";
				oPers.Sentencia+="C3B3_DocFunCode,C3B3_DocDocId,C3B3_DocDocVersion,C3B3_F_RRegId,";
				oPers.Sentencia+="C3B3_F_RClassCode,C3B3_F_RPartnerId,C3B3_F_RPartnerName,";
				oPers.Sentencia+="C3B3_F_RChainCode,C3B3_F_RPartClassCode,C3B3_F_RContactName,";
				oPers.Sentencia+="C3B3_F_REmail,C3B3_F_RTelephone,C3B3_T_RRegId,C3B3_T_RClassCode,";
				oPers.Sentencia+="C3B3_T_RPartnerId,C3B3_T_RPartnerName,C3B3_T_RChainCode,";
				oPers.Sentencia+="C3B3_T_RPartClassCode,C3B3_T_RContactName,C3B3_T_REmail,";
				oPers.Sentencia+="C3B3_T_RTelephone,C3B3_SSHRegId,C3B3_SSHOrderNumber,";
				oPers.Sentencia+="C3B3_SSHSignature,C3B3_SSHScacCode,C3B3_SSHShipCode,";
				oPers.Sentencia+="C3B3_SSHShipDescription,C3B3_SSHShipReporting,C3B3_SSHShipReference,";
				oPers.Sentencia+="C3B3_SSHShipType,C3B3_SSHTpAccount,C3B3_SSHTpLocation,";
				oPers.Sentencia+="C3B3_SSHService,C3B3_SSHWeigth,C3B3_SSHUom,C3B3_DocDateTime,C3B3_SSHMessageDate,C3B3_SSHDateTimeEvent,C3B3_SSHWeigth,C3B3_SSHPhoneContact  from B2B_3B3CAB ";
				oPers.Sentencia+="where C3B3_SSHOrderNumber='" + EscapaComillas(Orden) + "' and C3B3_SSHShipCode='SSG' Order By Id_B2B_3B3_Cab desc";

				System.Data.DataSet  Rsw3b3= oPers.Muestra(Trans, Oconecc);
				// No matching header counts as success with nothing to do: bEncontro is false, no
				// file is written, and the method returns true.
				if(Rsw3b3.Tables[0].Rows.Count== 0)
				{
					bEncontro=false;
					return true;
				}
				bEncontro=true;



				oPers.BaseDatos = BasedeDatos;
				oPers.Servidor = Servidor;
				// The output folder comes from the ID_b2b_out parameter. When that row is missing
				// RetValue stays empty and the path becomes a backslash followed by the file name.
				oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_out'";
				System.Data.DataSet Folder= oPers.Muestra(Trans,Oconecc);
				if(Folder.Tables[0].Rows.Count > 0)
				{
					RetValue= Folder.Tables[0].Rows[0][0].ToString();
				}
				linea_truncada="Obtuvo la carpeta destino para generar el archivo";

				// The database function nombrearchivo supplies the file name for the function
				// code, here "3b3".
				oPers.Sentencia = "select  fh_calranex.dbo.nombrearchivo ('" + FuncCode + "')";
				System.Data.DataSet NombPrfix=oPers.Muestra(Trans,Oconecc);
				if(NombPrfix.Tables[0].Rows.Count > 0)
				{
					NombreArchivo=NombPrfix.Tables[0].Rows[0][0].ToString();
				}

				string strCannon = RetValue.Trim() + @"\" + NombreArchivo;
				linea_truncada="Armo correctamente el nombre del archivo para la generacion";
					
				System.IO.FileStream fstream = new System.IO.FileStream(strCannon, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
				System.IO.StreamWriter m_streamWriter = new System.IO.StreamWriter(fstream);
	
				linea_truncada="Formateara el campo de fecha del documento";
				string FechaDoc= Rsw3b3.Tables[0].Rows[0]["C3B3_DocDateTime"].ToString();
				// Dates are written as yyyy-MM-ddTHH:mm:ss.001Z: the space from the format string
				// becomes T and a fixed .001Z is appended, so milliseconds are always 001.
				// DateTime.Parse follows the current culture and throws on DBNull, whose text is
				// empty.
				FechaDoc=System.DateTime.Parse(FechaDoc).ToString("yyyy-MM-dd HH:mm:ss");
				FechaDoc=FechaDoc.Replace(' ','T');
				FechaDoc+=".001Z";
				linea_truncada="Logro formatear el campo de fecha del documento";
				// DOC line holds the registry id, PIP id, function code, document id, formatted
				// date and version. Each field is followed by a pipe, so the line ends with |.
				m_streamWriter.WriteLine(ReemplazaCaractersNoPermitidos(Rsw3b3.Tables[0].Rows[0]["C3B3_DocRegId"].ToString().Trim() + "|" + Rsw3b3.Tables[0].Rows[0]["C3B3_DocPipId"].ToString().Trim() + "|" + Rsw3b3.Tables[0].Rows[0]["C3B3_DocFunCode"].ToString().Trim() + "|" +
					Rsw3b3.Tables[0].Rows[0]["C3B3_DocDocId"].ToString().Trim() + "|" + FechaDoc + "|" + Rsw3b3.Tables[0].Rows[0]["C3B3_DocDocVersion"].ToString().Trim() + "|"));
				linea_truncada="Estaba escribiendo la linea del DOC en el archivo";
				// From-role line built from the F_R columns: registry id, class code, partner id
				// and name, chain code, partner class, contact, e-mail and telephone.
				m_streamWriter.WriteLine(ReemplazaCaractersNoPermitidos(Rsw3b3.Tables[0].Rows[0]["C3B3_F_RRegId"].ToString().Trim() + "|" + Rsw3b3.Tables[0].Rows[0]["C3B3_F_RClassCode"].ToString().Trim() + "|" + 
					Rsw3b3.Tables[0].Rows[0]["C3B3_F_RPartnerId"].ToString().Trim() + "|" + Rsw3b3.Tables[0].Rows[0]["C3B3_F_RPartnerName"].ToString().Trim() + "|" + Rsw3b3.Tables[0].Rows[0]["C3B3_F_RChainCode"].ToString().Trim() + "|" +
					Rsw3b3.Tables[0].Rows[0]["C3B3_F_RPartClassCode"].ToString().Trim() + "|" + Rsw3b3.Tables[0].Rows[0]["C3B3_F_RContactName"].ToString().Trim() + "|" + Rsw3b3.Tables[0].Rows[0]["C3B3_F_REmail"].ToString().Trim() + "|" +
					Rsw3b3.Tables[0].Rows[0]["C3B3_F_RTelephone"].ToString().Trim() + "|"));
				linea_truncada="Estaba escribiendo la linea del T_R en el archivo";
				// To-role line with the same nine fields, taken from the T_R columns.
				m_streamWriter.WriteLine(ReemplazaCaractersNoPermitidos(Rsw3b3.Tables[0].Rows[0]["C3B3_T_RRegId"].ToString().Trim() + "|" + Rsw3b3.Tables[0].Rows[0]["C3B3_T_RClassCode"].ToString().Trim() + "|" + 
					Rsw3b3.Tables[0].Rows[0]["C3B3_T_RPartnerId"].ToString().Trim() + "|" + Rsw3b3.Tables[0].Rows[0]["C3B3_T_RPartnerName"].ToString().Trim() + "|" + Rsw3b3.Tables[0].Rows[0]["C3B3_T_RChainCode"].ToString().Trim() + "|" +
					Rsw3b3.Tables[0].Rows[0]["C3B3_T_RPartClassCode"].ToString().Trim() + "|" + Rsw3b3.Tables[0].Rows[0]["C3B3_T_RContactName"].ToString().Trim() + "|" + Rsw3b3.Tables[0].Rows[0]["C3B3_T_REmail"].ToString().Trim() + "|" +
					Rsw3b3.Tables[0].Rows[0]["C3B3_T_RTelephone"].ToString().Trim() + "|"));
				linea_truncada="Estaba escribiendo la linea del F_R en el archivo";
				linea_truncada="Formateara el campo de fecha del SSHMessageDate";
				// The message date and the event date for the SSH line are reformatted the same
				// way as the document date.
				string FechaSHHMessageDate= Rsw3b3.Tables[0].Rows[0]["C3B3_SSHMessageDate"].ToString();
				FechaSHHMessageDate=System.DateTime.Parse(FechaSHHMessageDate).ToString("yyyy-MM-dd HH:mm:ss");
				FechaSHHMessageDate=FechaSHHMessageDate.Replace(' ','T');
				FechaSHHMessageDate+=".001Z";
				linea_truncada="Logro formatear la fecha del SSHMessageDate";

				linea_truncada="Formateara el campo de fecha del SSHDateTimeEvent";
				string FechaSSHDate= Rsw3b3.Tables[0].Rows[0]["C3B3_SSHDateTimeEvent"].ToString();
				FechaSSHDate=System.DateTime.Parse(FechaSSHDate).ToString("yyyy-MM-dd HH:mm:ss");
				FechaSSHDate=FechaSSHDate.Replace(' ','T');
				FechaSSHDate+=".001Z";
				linea_truncada="Logro formatear la fecha del SSHDateTimeEvent";

				linea_truncada="Hara validaciones del Job Number";
				string JobNumber="";
				// The job number falls back to the header id when the ship reference is DBNull or
				// an empty string. The length test runs before Trim, so a reference made only of
				// spaces is kept and becomes an empty job number once trimmed.
				if(Rsw3b3.Tables[0].Rows[0]["C3B3_SSHShipReference"]== System.DBNull.Value ) 
				{
					JobNumber=Rsw3b3.Tables[0].Rows[0]["Id_B2B_3B3_cab"].ToString().Trim();
				}
				else
				{
					if(Rsw3b3.Tables[0].Rows[0]["C3B3_SSHShipReference"].ToString().Length == 0)
					{
						JobNumber=Rsw3b3.Tables[0].Rows[0]["Id_B2B_3B3_cab"].ToString().Trim();						
					}
					else
					{
						JobNumber=Rsw3b3.Tables[0].Rows[0]["C3B3_SSHShipReference"].ToString().Trim();
					}

				}

				// The account type on the SSH line is always the constant SRN and is not read from
				// a column.
				string tipoAccount="SRN";

				// SSH line order: registry id, message date, order number, signature, SCAC code,
				// event date, ship code, description, reporting, job number, SRN, then location
				// before account, service, weight, unit and phone contact.
				cadena_salida =Rsw3b3.Tables[0].Rows[0]["C3B3_SSHRegId"].ToString().Trim() + "|" + FechaSHHMessageDate + "|" + Rsw3b3.Tables[0].Rows[0]["C3B3_SSHOrderNumber"].ToString().Trim() + "|" +
					Rsw3b3.Tables[0].Rows[0]["C3B3_SSHSignature"].ToString().Trim() + "|" + Rsw3b3.Tables[0].Rows[0]["C3B3_SSHScacCode"].ToString().Trim() + "|" + FechaSSHDate + "|" + Rsw3b3.Tables[0].Rows[0]["C3B3_SSHShipCode"].ToString().Trim() + "|" +
					Rsw3b3.Tables[0].Rows[0]["C3B3_SSHShipDescription"].ToString().Trim() + "|" + Rsw3b3.Tables[0].Rows[0]["C3B3_SSHShipReporting"].ToString().Trim() + "|" + JobNumber + "|" + tipoAccount.Trim() + "|" + Rsw3b3.Tables[0].Rows[0]["C3B3_SSHTpLocation"].ToString().Trim() + "|" + Rsw3b3.Tables[0].Rows[0]["C3B3_SSHTpAccount"].ToString().Trim() + "|" +
					Rsw3b3.Tables[0].Rows[0]["C3B3_SSHService"].ToString().Trim() + "|" + Rsw3b3.Tables[0].Rows[0]["C3B3_SSHWeigth"].ToString().Trim()+ "|" + Rsw3b3.Tables[0].Rows[0]["C3B3_SSHUom"].ToString().Trim() + "|" + Rsw3b3.Tables[0].Rows[0]["C3B3_SSHPhoneContact"].ToString().Trim() + "|";

				m_streamWriter.WriteLine(ReemplazaCaractersNoPermitidos( cadena_salida));


				linea_truncada="Estaba escribiendo la linea del SSH en el archivo";
				// The writer is closed before RunTraduction, so the translator reads the complete
				// text file.
				m_streamWriter.Close();
				linea_truncada="Cerro el archivo de generacion";
				// The XML name is the text path with every "txt" substring replaced, across the
				// whole path and not only in the extension.
				odoTradu.FileNameResponse=strCannon.Replace("txt","xml");

				odoTradu.MapsPath = @"c:\proyectos\Calranex\Maps\CALRANEX";
				linea_truncada="Obtuvo los mapas para la traduccion del archivo";

				// A false result stores the translator's error, the path, the RMA and the type in
				// ErrorSolictudesManuales_3B11, then throws so the catch below returns false.
				if(!odoTradu.RunTraduction("FHLogistica","CALRANEX","3B3",strCannon))
				{
					ErrorSolictudesManuales_3B11 = "Al traducir: " + odoTradu.Error + "\n" + strCannon + "     RMA:  " + RMA + "    Tipo: SSG ";
					throw(new ArgumentNullException());
				}
				else
				{

					System.Diagnostics.Process objProcess= new System.Diagnostics.Process();

					// The sender receives one argument string of the form "xmlpath,RMA".
					// WaitForExit blocks until the program ends, and the update and the true
					// result follow whatever the program's outcome.
					objProcess.StartInfo.FileName=@"C:\tmp\SendFTP.exe";

					objProcess.StartInfo.Arguments=odoTradu.FileNameResponse + "," + RMA;

					objProcess.Start();
					objProcess.WaitForExit();
					linea_truncada="Se envio por FTP el archivo";

					// Records the text file path on the header that was used, matched by its id
					// and the SSG code.
					cadena_salida="update B2B_3B3CAB set C3B3_Archivo = '" + EscapaComillas(strCannon) + "'";
					cadena_salida=cadena_salida + "where Id_B2B_3B3_Cab='" + EscapaComillas(Rsw3b3.Tables[0].Rows[0]["Id_B2B_3B3_cab"].ToString().Trim()) + "' and C3B3_SSHShipCode='SSG'";
					oPers.Sentencia =cadena_salida;
					oPers.Muestra(Trans, Oconecc);

					linea_truncada="Tradujo el archivo de txt a xml";



					return true;

				}
			}
			catch(Exception x1)
			{
				// Only mensajes is set here, and ErrorSolictudesManuales_3B11 keeps its earlier
				// value.
				mensajes= x1.Message + "\n" + linea_truncada;
				return false;
			}

		}

		
		/// <summary>
		/// Runs sp_b2b3b13 for the incident with the stored FechaPOD and ContactoPOD. It then
		/// builds the 3B13 text file from the b2b_3b13cab header and the b2b_3b13det detail rows,
		/// translates it, records its path and sends it with SendFTP.exe. The POD values come from
		/// the static properties, which EnalazaTicket23b11 fills. The method returns true when no
		/// header row exists and then writes nothing. Any exception returns false and mails the
		/// error through EnviaMensaje.
		/// </summary>
		public static bool Genera3b13NoStock(string Incidencia, System.Data.IDbConnection Oconecc, System.Data.IDbTransaction Trans)
		{
			string RetValue = ""; 
			string cData="";
			string Usuario = "";
			string Password = "";

			ConsumeCalranex_WS.ExecWebService ows3b13 = new ConsumeCalranex_WS.ExecWebService();

			string NombreArchivo = "";
			string m_sRetorno="";
			bool result=false;
			oPers.BaseDatos = BasedeDatos;
			oPers.Servidor = Servidor;
		
			ATEB.Traductor.CallTraduction odoTradu = new ATEB.Traductor.CallTraduction();
			string FechaDocumento="";
			string mensaje="";
			string FuncCode="3B13";
			string URLConsulta="";

			
			try
			{
				// The procedure receives the incident, the fixed value 173, then FechaPOD and
				// ContactoPOD, each quoted and escaped.
				oPers.Sentencia= "fh_calranex..sp_b2b3b13 '" + EscapaComillas(Incidencia) + @"',173,'" + EscapaComillas(FechaPOD) + @"','" + EscapaComillas(ContactoPOD) + "'";
				System.Data.DataSet Row0 = oPers.Muestra(Trans, Oconecc);

				oPers.Sentencia="select ";

				oPers.Sentencia+="C3B13_DocRegId,C3B13_DocPipId,C3B13_DocFunCode,C3B13_DocDocId,C3B13_DocDateTime,C3B13_DocDocVersion,";
				oPers.Sentencia+="C3B13_F_RRegId,C3B13_F_RClassCode,C3B13_F_RPartnerId,C3B13_F_RPartnerName,C3B13_F_RChainCode,C3B13_F_RPartClassCode,";
				oPers.Sentencia+="C3B13_F_RContactName,C3B13_F_REmail,C3B13_F_RTelephone,C3B13_T_RRegId,C3B13_T_RClassCode,C3B13_T_RPartnerId,";
				oPers.Sentencia+="C3B13_T_RPartnerName,C3B13_T_RChainCode,C3B13_T_RPartClassCode,C3B13_T_RContactName,C3B13_T_REmail,C3B13_T_RTelephone,";
				oPers.Sentencia+="C3B13_S_FRegId,C3B13_S_FShipName,C3B13_S_FTpAccount,C3B13_S_FTpLocation,C3B13_SCHRegId,C3B13_SCHOrderNumber,";
				oPers.Sentencia+="C3B13_SCHShipDateTime,C3B13_SCHWeight,C3B13_SCHUom,C3B13_SCHConsolodated,C3B13_SCHMerged,C3B13_SCHPartial,";
				oPers.Sentencia+="C3B13_SCHShipCode,C3B13_SCHRouting,C3B13_SCHTransportedName,C3B13_SCHTransportedCode,C3B13_SCHTransportedLocation,";
				oPers.Sentencia+="C3B13_SCHOrderDate,C3B13_SCHReferenceCode,C3B13_SCHReferenceIdentifier,C3B13_SCHJobNumber ";
				oPers.Sentencia+=" from fh_calranex..b2b_3b13cab ";
				oPers.Sentencia+=" where Id_incidencia='" + EscapaComillas(Incidencia) + "' ";
				
				System.Data.DataSet Rsw3b13 = oPers.Muestra(Trans, Oconecc);
				// A file is produced only from a non-null result with at least one header row.
				// Otherwise control falls through to result = true.
				if(Rsw3b13!= null)
				{
					if(Rsw3b13.Tables[0].Rows.Count>0)
					{

						// Uses the same folder and nombrearchivo lookups as Genera3b3SSG, with
						// function code 3B13.
						oPers.Sentencia= @"select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_out'";
						System.Data.DataSet Folder= oPers.Muestra(Trans,Oconecc);
						if(Folder.Tables[0].Rows.Count > 0)
						{
							RetValue= Folder.Tables[0].Rows[0][0].ToString();
						}

						oPers.Sentencia= "select  fh_calranex.dbo.nombrearchivo ('" + FuncCode + "')";
						System.Data.DataSet NombPrfix_2= oPers.Muestra(Trans,Oconecc);
						if(NombPrfix_2.Tables[0].Rows.Count > 0)
						{
							NombreArchivo=NombPrfix_2.Tables[0].Rows[0][0].ToString();
						}

						string strCannon = RetValue.Trim() + @"\" + NombreArchivo;

						FileInfo theFile = new FileInfo(strCannon);
						// CreateText creates or overwrites the file, so a name that nombrearchivo
						// returns again replaces the earlier content.
						StreamWriter writer = theFile.CreateText();
						try
						{

							if(Rsw3b13.Tables[0].Rows[0]["C3B13_DocDateTime"]!=null)
							{

								// This file uses the compact form yyyyMMddTHHmmss.001Z, without
								// the dashes and colons that Genera3b3SSG writes.
								FechaDocumento=System.DateTime.Parse(Rsw3b13.Tables[0].Rows[0]["C3B13_DocDateTime"].ToString()).ToString("yyyyMMdd HHmmss");
								FechaDocumento=FechaDocumento.Replace(' ','T');
								FechaDocumento+=".001Z";
							}

							writer.WriteLine(ReemplazaCaractersNoPermitidos(Rsw3b13.Tables[0].Rows[0]["C3B13_DocRegId"].ToString().Trim() + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_DocPipId"].ToString().Trim() + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_DocFunCode"].ToString().Trim() + "|" +
								Rsw3b13.Tables[0].Rows[0]["C3B13_DocDocId"].ToString().Trim() + "|" + FechaDocumento + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_DocDocVersion"].ToString().Trim() + "|"));

							writer.WriteLine(ReemplazaCaractersNoPermitidos(Rsw3b13.Tables[0].Rows[0]["C3B13_F_RRegId"].ToString().Trim() + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_F_RClassCode"].ToString().Trim() + "|" + 
								Rsw3b13.Tables[0].Rows[0]["C3B13_F_RPartnerId"].ToString().Trim() + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_F_RPartnerName"].ToString().Trim() + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_F_RChainCode"].ToString().Trim() + "|" +
								Rsw3b13.Tables[0].Rows[0]["C3B13_F_RPartClassCode"].ToString().Trim() + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_F_RContactName"].ToString().Trim() + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_F_REmail"].ToString().Trim() + "|" +
								Rsw3b13.Tables[0].Rows[0]["C3B13_F_RTelephone"].ToString().Trim() + "|"));


							writer.WriteLine(ReemplazaCaractersNoPermitidos(Rsw3b13.Tables[0].Rows[0]["C3B13_T_RRegId"].ToString().Trim() + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_T_RClassCode"].ToString().Trim() + "|" +
								Rsw3b13.Tables[0].Rows[0]["C3B13_T_RPartnerId"].ToString().Trim() + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_T_RPartnerName"].ToString().Trim() + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_T_RChainCode"].ToString().Trim() + "|" +
								Rsw3b13.Tables[0].Rows[0]["C3B13_T_RPartClassCode"].ToString().Trim() + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_T_RContactName"].ToString().Trim() + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_T_REmail"].ToString().Trim() + "|" +
								Rsw3b13.Tables[0].Rows[0]["C3B13_T_RTelephone"].ToString().Trim() + "|"));

							

							string dDate = "";
							if(Rsw3b13.Tables[0].Rows[0]["C3B13_SCHShipDateTime"]!=null)
							{
								// DBNull.ToString() is empty, so this length test leaves dDate and
								// sDate empty for missing ship or order dates instead of calling
								// DateTime.Parse on them.
								if(Rsw3b13.Tables[0].Rows[0]["C3B13_SCHShipDateTime"].ToString().Trim().Length>0)
								{
									dDate=System.DateTime.Parse(Rsw3b13.Tables[0].Rows[0]["C3B13_SCHShipDateTime"].ToString()).ToString("yyyyMMdd HHmmss");
									dDate=dDate.Replace(' ','T');
									dDate+=".001Z";
								}					
							}

							string sDate = "";
							if(Rsw3b13.Tables[0].Rows[0]["C3B13_SCHOrderDate"]!=null)
							{
								if(Rsw3b13.Tables[0].Rows[0]["C3B13_SCHOrderDate"].ToString().Trim().Length>0)
								{
									sDate=System.DateTime.Parse(Rsw3b13.Tables[0].Rows[0]["C3B13_SCHOrderDate"].ToString()).ToString("yyyyMMdd HHmmss");
									sDate=sDate.Replace(' ','T');
									sDate+=".001Z";
								}					
							}

							// Weight defaults to "0" when the column is empty or DBNull, since
							// DBNull's text is empty.
							string sWeight = "";
							if(Rsw3b13.Tables[0].Rows[0]["C3B13_SCHWeight"] !=null)					
							{
								if(Rsw3b13.Tables[0].Rows[0]["C3B13_SCHWeight"].ToString().Trim().Length>0)					
								{
									sWeight=Rsw3b13.Tables[0].Rows[0]["C3B13_SCHWeight"].ToString().Trim();
								}
								else
									sWeight="0";
							}
							else
								sWeight="0";

							// S_F line holds the registry id, ship-from name, third-party account
							// and location.
							writer.WriteLine(ReemplazaCaractersNoPermitidos(Rsw3b13.Tables[0].Rows[0]["C3B13_S_FRegId"].ToString().Trim() + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_S_FShipName"].ToString().Trim() + "|" + 
								Rsw3b13.Tables[0].Rows[0]["C3B13_S_FTpAccount"].ToString().Trim() + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_S_FTpLocation"].ToString().Trim() + "|"));


							// The SCH line carries the ship date dDate.
							writer.WriteLine(ReemplazaCaractersNoPermitidos(Rsw3b13.Tables[0].Rows[0]["C3B13_SCHRegId"].ToString().Trim() + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_SCHOrderNumber"].ToString().Trim() + "|" + 
								sDate + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_SCHReferenceCode"].ToString().Trim() + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_SCHReferenceIdentifier"].ToString().Trim() + "|" +
								Rsw3b13.Tables[0].Rows[0]["C3B13_SCHJobNumber"].ToString().Trim() + "|" + dDate + "|" + sWeight.Trim() + "|" +
								Rsw3b13.Tables[0].Rows[0]["C3B13_SCHUom"].ToString().Trim() + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_SCHConsolodated"].ToString().Trim() + "|" +
								Rsw3b13.Tables[0].Rows[0]["C3B13_SCHMerged"].ToString().Trim() + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_SCHPartial"].ToString().Trim() + "|" +
								Rsw3b13.Tables[0].Rows[0]["C3B13_SCHShipCode"].ToString().Trim() + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_SCHRouting"].ToString().Trim() + "|" +
								Rsw3b13.Tables[0].Rows[0]["C3B13_SCHTransportedName"].ToString().Trim() + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_SCHTransportedCode"].ToString().Trim() + "|" + Rsw3b13.Tables[0].Rows[0]["C3B13_S_FTpAccount"].ToString().Trim() + "|"));

		

							//Obtiene detalle de 3b13
							oPers.Sentencia = "select * from fh_calranex..b2b_3b13det where id_incidencia='" + EscapaComillas(Incidencia) + "'";
							// Each detail row adds one SCD line and one SCS line to the main file.
							System.Data.DataSet Rsw3b13Det = oPers.Muestra(Trans, Oconecc);
							if(Rsw3b13Det.Tables[0].Rows.Count>0)
							{

								// The request file name uses the current hour, minute and second
								// without padding, so at 9:05:07 it is Request957.xml.
								string fnameReg="c:\\tmp\\Request" + DateTime.Now.Hour.ToString() 
									+ DateTime.Now.Minute.ToString() 
									+ DateTime.Now.Second.ToString() + ".xml";

								string fnameConsults="";

								foreach(System.Data.DataRow myrow in Rsw3b13Det.Tables[0].Rows)
								{								
						
									//armando el registro.xml	
									StreamWriter sw;
									// Opening the same path on each pass overwrites it, so only
									// the last row's request remains until the file is deleted
									// after the loop.
									sw = new StreamWriter(fnameReg);

									// One SCD line per detail row: line number, product, unit,
									// quantity, partial flag, reference code, reference and
									// product serial.
									writer.WriteLine(ReemplazaCaractersNoPermitidos("SCD|" + myrow["D3B13_SCDLineNumber"].ToString().Trim() + "|" + myrow["D3B13_SCDProduct"].ToString().Trim()  + "|" +
										myrow["D3B13_SCDUom"].ToString().Trim()  + "|" + myrow["D3B13_SCDQuantity"].ToString().Trim()  + "|" + myrow["D3B13_SCDPartial"].ToString().Trim()  + "|" +
										myrow["D3B13_SCDReferenceCode"].ToString().Trim() + "|" +  myrow["D3B13_SCDReference"].ToString().Trim() + "|" + myrow["D3B13_SCDProductSerial"].ToString().Trim() + "|"));



									///armando .xml
									sw.WriteLine("<DispositionRequest>");
									// The request XML holds the fixed location MX1, the header's
									// order number as RMAIdentifier, and this row's product and
									// serial.
									sw.WriteLine(@"<LocationIdentifier>MX1</LocationIdentifier> ");
									sw.WriteLine(@"<RMAIdentifier>" + Rsw3b13.Tables[0].Rows[0]["C3B13_SCHOrderNumber"].ToString().Trim()  + "</RMAIdentifier>");
									sw.WriteLine("  <LineItem> ");
									sw.WriteLine(@"   <ProductIdentifier>" + myrow["D3B13_SCDProduct"].ToString().Trim() + "</ProductIdentifier>");
									sw.WriteLine(@"    <SerialIdentifier>" + myrow["D3B13_SCSSerialNumber"].ToString().Trim() + "</SerialIdentifier>");
									sw.WriteLine("  </LineItem>");
									sw.WriteLine("</DispositionRequest>");
									sw.Close();
									sw=null;

									// Named the same way as fnameReg but without an extension. It
									// is removed after the loop if it exists.
									fnameConsults="c:\\tmp\\Cons"+ DateTime.Now.Hour.ToString() 
										+ DateTime.Now.Minute.ToString() 
										+ DateTime.Now.Second.ToString() ;

									



									///get del web serv de calranex .....................
									DataSet odsParametros = new DataSet();
									// The web service URL, user and password are read again for
									// every detail row. A missing URL row throws
									// InvalidProgramException, and missing user or password rows
									// fail on Rows[0]. Both cases reach the outer catch.
									oPers.Sentencia="select pag_valor from fh_gestion..fh_GestionParametro where pag_parametro='ID_URL_DGI_CALRANEX_WEBSERVICE'";
									odsParametros = oPers.Muestra(Trans,Oconecc);
									if(odsParametros.Tables[0].Rows.Count > 0)
									{
										URLConsulta = odsParametros.Tables[0].Rows[0][0].ToString().Trim();
									}
									else
									{
										throw new InvalidProgramException("No se ha definido URL de consulta");
									}

									//obtiene usuario del webservice de Calranex 
									oPers.Sentencia="select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro='ID_USR_WEBSERVICE_CALRANEX'";
									odsParametros = oPers.Muestra(Trans,Oconecc);
									Usuario = odsParametros.Tables[0].Rows[0][0].ToString().Trim();


									//obtiene password del webservice de Calranex 
									oPers.Sentencia="select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro='ID_PWD_USR_WEBSERVICE_CALRANEX'";
									odsParametros = oPers.Muestra(Trans,Oconecc);
									Password = odsParametros.Tables[0].Rows[0][0].ToString().Trim();

									// Credentials and URL are assigned to ows3b13 again on each
									// row.
									ows3b13.Password = Password;
									ows3b13.Usuario = Usuario;
									ows3b13.URL = URLConsulta;
	
									// SCS line: the m_sRetorno slot, then this row's SCS serial
									// number.
									writer.WriteLine(ReemplazaCaractersNoPermitidos("SCS|" + m_sRetorno + "|" + myrow["D3B13_SCSSerialNumber"].ToString().Trim() + "|"));

								}

								// The temporary request and consult files are removed once all
								// rows are written.
								if(System.IO.File.Exists(fnameReg))
									System.IO.File.Delete(fnameReg);

								if(System.IO.File.Exists(fnameConsults))
									System.IO.File.Delete(fnameConsults);

							}


							// Close flushes the text file before translation. The finally Dispose
							// covers exits by exception, and disposing an already closed writer
							// has no further effect.
							writer.Close();
						}
						finally
						{
							if(writer!=null) writer.Dispose();
						}



						// Here only the file name has txt replaced by xml, so the folder part
						// stays as it is.
						odoTradu.FileNameResponse=RetValue.Trim() +@"\" + NombreArchivo.Replace("txt","xml");
						odoTradu.MapsPath = @"c:\proyectos\calranex\Maps\CALRANEX";

						// On translation failure the error is mailed here, and the thrown
						// exception makes the catch mail a second message, so two notifications go
						// out.
						if(!odoTradu.RunTraduction("FHLogistica","CALRANEX",FuncCode,RetValue.Trim() +@"\" + NombreArchivo))
						{
							mensaje = "Al traducir: " + odoTradu.Error + "\n" + strCannon + "     Ticket:   " + Incidencia;
							EnviaMensaje(NombreArchivo, mensaje);
							throw(new ArgumentNullException());
						}
						// The text file path is stored on this incident's header before the XML is
						// sent.
						cData="update fh_calranex..b2b_3b13cab set C3b13_Archivo = '" + EscapaComillas(strCannon) + "'";
						cData=cData + " where id_incidencia ='" + EscapaComillas(Incidencia) + "'";
						oPers.Sentencia=cData;
						oPers.Muestra(Trans, Oconecc);


						//Envia archivo por servicio propietario FH
						System.Diagnostics.Process objProcess= new System.Diagnostics.Process();								

						objProcess.StartInfo.FileName=@"C:\tmp\SendFTP.exe";

						// SendFTP.exe receives "xmlpath,incident", and the method waits for the
						// program to exit.
						objProcess.StartInfo.Arguments=odoTradu.FileNameResponse + "," + Incidencia;

						objProcess.Start();
						objProcess.WaitForExit();

						wsEnviaArchivos.Service wsEnviaArch = new wsEnviaArchivos.Service();
						linea_truncada="Se envio por FTP el archivo: ";

					}

				}
					
				

				// Every path without an exception reaches this line, including after a file was
				// sent, so the result is true in both cases.
				linea_truncada="NO Obtuvo datos para armar el archivo 3b13";

				result=true;
			
			}
			catch(Exception x1)
			{

				mensajes = x1.Message + "\n" + linea_truncada;

				result =false;


				// The subject is NombreArchivo, which is still empty if the failure happened
				// before the file name lookup.
				EnviaMensaje(NombreArchivo, mensajes);
			}				


			return result;

		}


		/// <summary>
		/// Runs sp_FH_NoProcedeRelacionTicketManual for an incident, a type and the current RMA,
		/// using the Muestra overload without transaction arguments. Any exception is swallowed and
		/// the DataSet comes back with no tables, so callers must check Tables.Count.
		/// </summary>
		public static DataSet noProcedeRelacion(string strID_Incidencia, string Tipo)
		{
			DataSet ods=new DataSet();
			
			try
			{
                oPers.BaseDatos = BasedeDatos;
				oPers.Servidor = Servidor;

				// An empty incident becomes the SQL literal null and any other value is quoted.
				// For example "" gives @ID_Incidencia = null and "45" gives @ID_Incidencia = '45'.
				strID_Incidencia = strID_Incidencia.Trim().Length == 0 ? "null" : "'" + EscapaComillas(strID_Incidencia) + "'";
				oPers.Sentencia ="Exec sp_FH_NoProcedeRelacionTicketManual @ID_Incidencia = " + strID_Incidencia + ",@tipo='" + EscapaComillas(Tipo) + "',@RMA='" + EscapaComillas(RMA) + "'";
				ods = oPers.Muestra();
			}
			catch
			{}

			return ods;
		}



		/// <summary>
		/// Replaces the listed accented vowels and ñ/Ñ with plain ASCII letters, so "canción"
		/// becomes "cancion" and "año" becomes "ano". Unlisted characters such as ç or ö pass
		/// through unchanged, and a null argument throws.
		/// </summary>
		internal static string ReemplazaCaractersNoPermitidos(string Cadena)
		{
			string RetVal="";


			RetVal=Cadena.Replace("ü","u");
			RetVal=RetVal.Replace("é","e");
			RetVal=RetVal.Replace("à","a");
			RetVal=RetVal.Replace("è","e");
			RetVal=RetVal.Replace("É","E");
			RetVal=RetVal.Replace("È","E");
			RetVal=RetVal.Replace("ò","o");
			RetVal=RetVal.Replace("ù","u");
			RetVal=RetVal.Replace("Ü","U");
			RetVal=RetVal.Replace("á","a");
			RetVal=RetVal.Replace("í","i");
			RetVal=RetVal.Replace("ó","o");
			RetVal=RetVal.Replace("ú","u");			
			RetVal=RetVal.Replace("ñ","n");
			RetVal=RetVal.Replace("Ñ","N");
			RetVal=RetVal.Replace("Á","A");
			RetVal=RetVal.Replace("À","A");
			RetVal=RetVal.Replace("È","E");
			RetVal=RetVal.Replace("Í","I");
			RetVal=RetVal.Replace("Ì","I");
			RetVal=RetVal.Replace("Ó","O");
			RetVal=RetVal.Replace("Ò","O");
			RetVal=RetVal.Replace("Ú","U");
			RetVal=RetVal.Replace("Ù","U");

			return RetVal;
		}

		/// <summary>
		/// Doubles single quotes so a value can sit inside a quoted SQL literal, for example it's
		/// becomes it''s. Null becomes an empty string.
		/// </summary>
		private static string EscapaComillas(string Valor)
		{
			return Valor == null ? "" : Valor.Replace("'", "''");
		}

		/// <summary>
		/// Returns the address list stored in the CorreoNotificaRelacionTicketManual parameter, or
		/// an empty string when no row exists. Unlike EnviaMensaje, this query has no id_persona
		/// filter, so the first row returned is used.
		/// </summary>
		public static string Correos()
		{
			System.Data.DataSet Correos;
			string CorreoFinal="";
			oPers.BaseDatos = BasedeDatos;
			oPers.Servidor = Servidor;
			oPers.Sentencia = "Select pag_valor from fh_gestion..fh_GestionParametro where pag_parametro='CorreoNotificaRelacionTicketManual'";
			Correos = oPers.Muestra();
			if(Correos.Tables[0].Rows.Count>0)
			{
				CorreoFinal=Correos.Tables[0].Rows[0][0].ToString().Trim();					
			}	
			return CorreoFinal;
		}

		/// <summary>
		/// Lists unlinked RMA records through sp_FH_ObtieneRAMSinRelacion. A date equal to the
		/// placeholder parsed from the string literal is sent as SQL null, and any other date as
		/// 'yyyyMMdd'. Status and reason ids of zero or below are sent as NULL, so 0 gives NULL and
		/// 3 gives 3. Origen is always sent as a number.
		/// </summary>
		public static DataSet ObtieneRMA_NOSTOCK_SinRelacionar(DateTime FehaInicio, DateTime FechaTermino, int Origen, int ID_EstatusRelacionTicketManual, int id_MotivoRegistroManual)
		{
			DataSet odcLogistica;
			string sDate="null";
			string dDate="null";

			// The comparison includes the time of day, so only that exact midnight value counts as
			// no filter. Day and month are both 01, so day-first and month-first cultures parse
			// the literal the same way.
			if(FehaInicio!=System.DateTime.Parse("01/01/1900"))
				sDate="'" + string.Format("{0:yyyyMMdd}", FehaInicio) + "'";

			if(FechaTermino!=System.DateTime.Parse("01/01/1900"))
				dDate="'" + string.Format("{0:yyyyMMdd}", FechaTermino)+ "'";

			oPers.BaseDatos = BasedeDatos;
			oPers.Servidor = Servidor;
			oPers.Sentencia ="Exec sp_FH_ObtieneRAMSinRelacion @RMA='" + EscapaComillas(RMA) + "',@FechaInicial="+ sDate + ", @FechaTermino="+ dDate+",@Origen="+Origen.ToString()
				+ ",@ID_EstatusRelacionTicketManual = " + (ID_EstatusRelacionTicketManual <= 0 ? "NULL" : ID_EstatusRelacionTicketManual.ToString())
				+ ",@id_MotivoRegistroManual= " + (id_MotivoRegistroManual <= 0 ? "NULL" : id_MotivoRegistroManual.ToString());
			odcLogistica = oPers.Muestra();

			return odcLogistica;
		}


		/// <summary>
		/// Mails Body as HTML, with subject Asunto, to the recipients stored for persona 173. The
		/// server, credentials, port and sender come from sp_FHL_ParametrosCorreo. It sets neither
		/// BaseDatos nor Servidor, so it runs against whatever oPers was last pointed at.
		/// </summary>
		public static void  EnviaMensaje(string Asunto, string Body )
		{
		     
			string strCorreosNotifica="";
			
				oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro with (nolock) where pag_parametro ='CorreoNotificaRelacionTicketManual' and id_persona= 173";
				System.Data.DataSet odcDataSet= oPers.Muestra();
				if(odcDataSet.Tables[0].Rows.Count > 0)
				{
					strCorreosNotifica= odcDataSet.Tables[0].Rows[0][0].ToString();					
				}
				
				MailMessage objMensaje = null;
				DataSet ods_Correos = new DataSet();
				oPers.Sentencia = "EXec FH_GESTION..sp_FHL_ParametrosCorreo";
				ods_Correos = oPers.Muestra();

				// These setup steps run outside the try, so a missing settings row or a
				// non-numeric PuertoSMTP throws to the caller.
				System.Net.Mail.SmtpClient oSmtpClient = new System.Net.Mail.SmtpClient(ods_Correos.Tables[0].Rows[0]["Servidor"].ToString().Trim());
				oSmtpClient.Credentials = new System.Net.NetworkCredential(ods_Correos.Tables[0].Rows[0]["Usuario"].ToString().Trim(),ods_Correos.Tables[0].Rows[0]["Password"].ToString().Trim());
				oSmtpClient.Port   = Int32.Parse(ods_Correos.Tables[0].Rows[0]["PuertoSMTP"].ToString());
		

				try
				{
					
					// An empty recipient list makes the MailMessage constructor throw. That
					// exception, like any send error, is swallowed and nothing is reported.
					objMensaje= new System.Net.Mail.MailMessage(ods_Correos.Tables[0].Rows[0]["UsuarioMensaje"].ToString().Trim(),strCorreosNotifica.Trim(),Asunto,Body) ;
					objMensaje.IsBodyHtml = true;
					oSmtpClient.Send(objMensaje); 
					objMensaje=null;		
					
				}				
				catch 	
				{
				

				}


		}


	
		public static string RMA
		{
			get{ return m_RMA;}
			set {m_RMA = value;}
		}
		public static string ErrorSolictudesManuales_3B11
		{
			get{ return m_ErrorSolictudesManuales_3B11;}
			set {m_ErrorSolictudesManuales_3B11 = value;}
		}
		public static System.Data.IDbConnection Coneccion
		{
			get{ return m_oCon;}
			set {m_oCon = value;}
		}
		public static System.Data.IDbTransaction Transaccion
		{
			get{ return m_oTran;}
			set {m_oTran = value;}
		}
		public static bool GeneraPOD
		{
			get{ return m_GeneraPOD;}
			set {m_GeneraPOD = value;}
		}
		public static bool Genera3b13
		{
			get{ return m_Genera3b13;}
			set {m_Genera3b13 = value;}
		}


		public static bool Genera3b3ITF
		{
			get{ return m_Genera3b3ITF;}
			set {m_Genera3b3ITF = value;}
		}
		public static bool Genera3b3SIR
		{
			get{ return m_Genera3b3SIR;}
			set {m_Genera3b3SIR = value;}
		}
		public static string BasedeDatos
		{
			get{ return m_BasedeDatos;}
			set {m_BasedeDatos = value;}
		}
		public static string Servidor
		{
			get{ return m_Servidor;}
			set {m_Servidor = value;}
		}
		/// <summary>
		/// EnalazaTicket23b11 overwrites this with "-1" or with the procedure's incident id.
		/// </summary>
		public static string id_Incidencia
		{
			get{ return m_id_Incidencia;}
			set {m_id_Incidencia = value;}
		}
		public static string id_PersonaUsuario
		{
			get{ return m_id_PersonaUsuario;}
			set {m_id_PersonaUsuario = value;}
		}
		/// <summary>
		/// Genera3b13NoStock passes this to sp_b2b3b13, together with ContactoPOD.
		/// </summary>
		public static string FechaPOD
		{
			get{ return m_FechaPOD;}
			set {m_FechaPOD = value;}
		}
		public static string Fecha3b13
		{
			get{ return m_Fecha3b13;}
			set {m_Fecha3b13 = value;}
		}
		public static string ContactoPOD
		{
			get{ return m_ContactoPOD;}
			set {m_ContactoPOD = value;}
		}
		public static string Validar
		{
			get{ return m_Validar;}
			set {m_Validar = value;}
		}

	}
}
