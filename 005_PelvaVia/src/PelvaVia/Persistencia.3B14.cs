/*
 * Processes one incoming 3B14 exchange inside a single database transaction. The received XML file
 * is translated to a pipe-delimited text file, and its DOC, F_R, T_R and COR records are parsed.
 * Two header rows are inserted into B2B_3B14CAB: a copy of the request, and a response with sender
 * and receiver fields swapped. Procesob3b14 then runs sp_b2b3b14 and calls Genera3b14, which reads
 * the response row back, writes it as a text file, translates that to XML and hands it off for
 * sending. Both methods share members such as Archivo, fileName, ID_XML_Session, Sinserta,
 * linea_truncada and oPers, and run every query on one connection and transaction.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using ATEB.Traductor;
using ConsumeCalranex_WS;

namespace PelvaVia
{
	public partial class Persistencia:clsFHL_LecturaXML
	{
		
		/// <summary>
		/// Returns true only when both rows were saved, the transaction was committed and
		/// Genera3b14 also succeeded; every earlier failure rolls back and returns false.
		/// linea_truncada is overwritten before each step so the catch block can report the last
		/// step reached.
		/// </summary>
		public bool Procesob3b14()
		{
			
			IDbTransaction Trans;
			string carpetaOrigen_b2b_rcv="";
			string carpetaOrigen_b2b_out="";
			
			// Server and database come from members; user and password come from the
			// UsuarioBaseDatos and ContrasenaBaseDatos app settings.
			string strConecc  = "server='" + Servidor +"'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + BaseDatos +"'";
			IDbConnection Oconecc;
			Oconecc = new SqlConnection(strConecc);
			Oconecc.Open();
			// Every query below, including those run by Genera3b14, uses this transaction, so a
			// rollback undoes both inserts.
			Trans=Oconecc.BeginTransaction();							
			linea_truncada= "Obtendra el archivo: " + Archivo + " para procesar";
			// The notice is sent before the rollback because EnviaMensaje receives this same
			// connection and transaction.
			if (!ObtieneArchivoaProcesar(Archivo))
			{
				linea_truncada=linea_truncada + "No copio el archivo: " + Archivo + " para procesar, por " ;
				mensajes=linea_truncada;
				
				EnviaMensaje(Archivo,mensajes, Oconecc, Trans);
				Trans.Rollback();
  				Oconecc.Close();
  				Trans=null; Oconecc=null;
				return false;
			}
			else
			{
				linea_truncada= "Copio el archivo: " + Archivo + " para procesar";
		      	DataSet dstCentro;
			    dstCentro = null;
				// oPers is pointed at the same server and database before it runs any query.
				oPers.BaseDatos= BaseDatos;
				oPers.Servidor = Servidor;
				bool Procesado=false;
				try
				{
				   	// x counts COR records; only the first one (x == 0) triggers the inserts.
				   	int x=0;
					bool Lectura = false;
					bool PrimeraVar= false;
					string ID_B2B_3B14_Cab ="";
					string C3B14_DocRegId ="";
					string C3B14_DocPipId ="";
					string C3B14_DocFunCode ="";
					string C3B14_DocDocId="";
					string C3B14_DocDateTime="";
					string C3B14_F_RRegId="";
					string C3B14_F_RClassCode="";
					
					string C3B14_F_RPartnerId="";
					string C3B14_F_RChainCode="";
					string C3B14_F_RPartClassCode="";
					string C3B14_F_RContactName="";
					string C3B14_F_REmail="";
					string C3B14_F_RTelephone="";
					string C3B14_T_RRegId="";
					string C3B14_T_RClassCode="";
					
					string C3B14_T_RPartnerId="";
					string C3B14_T_RChainCode="";
					string C3B14_T_RPartClassCode="";
					string C3B14_T_RContactName="";
					string C3B14_T_REmail="";
					string C3B14_T_RTelephone="";
					string C3B14_CORRegId="";
					string C3B14_CORBusiness="";
					
					string C3B14_CORBusinessCode="";
					string C3B14_CORTpAccount="";
					string C3B14_CORTpLocation="";
					string C3B14_COROrderNumber="";
					string C3B14_COROrderType="";
					string C3B14_COROrderDate="";
					string C3B14_COROrder2="";
					string Tabla="";
					
					linea_truncada= "Asigno Variables en la Linea 977";
					// If the ID_b2b_in parameter has no row, CarpetaOrigen keeps whatever value it
					// already held, while the receive folder below falls back to empty.
					oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_in'";
					dstCentro = oPers.Muestra(Trans, Oconecc);
           			if (dstCentro.Tables[0].Rows.Count> 0 )
           			{
           				CarpetaOrigen=dstCentro.Tables[0].Rows[0][0].ToString(); 	
           			} 
           			
           			oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_rcv'";
					dstCentro= oPers.Muestra(Trans, Oconecc);
					if (dstCentro.Tables[0].Rows.Count> 0 )
           			{
           				carpetaOrigen_b2b_rcv=dstCentro.Tables[0].Rows[0][0].ToString(); 	
           			} 
           			else
           				carpetaOrigen_b2b_rcv="";
           			
           			
           			
           			ArchivoB2B=Archivo;
					CallTraduction PTraduction = new CallTraduction();
			        PTraduction.MapsPath="C:\\proyectos\\Calranex\\Maps\\CALRANEX";
  					// The translator writes its text output into the ID_b2b_in folder under the
  					// input name with every "xml" replaced by "txt", so "a.xml" becomes "a.txt";
  					// fileName below is rebuilt with the same expression and the two must stay in
  					// step.
  					PTraduction.FileNameResponse= CarpetaOrigen.Trim() + "\\" + Archivo.Replace("xml","txt");
  					// The received file is read from the ID_b2b_rcv folder; on failure the error
  					// is logged and notified, and the thrown exception drops to the outer catch,
  					// which rolls back.
  					if (!PTraduction.RunTraduction("CALRANEX","FHLogistica","3B14Req",carpetaOrigen_b2b_rcv.Trim() +"\\" + Archivo))
  					{
  						
						linea_truncada="Error al traducir el archivo";
						Bitacora(linea_truncada);
						EnviaMensaje(Archivo,linea_truncada, Oconecc, Trans);
						throw new System.ArgumentNullException();
  					}
  					linea_truncada = "Realizo Consulta de Parametro en Linea 984";			
  					fileName = CarpetaOrigen.Trim() +  "\\" + Archivo.Replace("xml","txt");
					
					StreamReader objReader = File.OpenText(fileName);
					
					string sLine = null;
					linea_truncada= "Abrio Archivo Plano ";
					
					try
					{
						// Single quotes in the file name are doubled so it fits inside the quoted
						// procedure argument.
						oPers.Sentencia = "exec sp_FHL_ObtieneTrackinID @Archivo='" + Archivo.Trim().Replace("'","''") + "'";
         				dstCentro = oPers.Muestra(Trans, Oconecc);
         				// ID_XML_Session is set to empty when the procedure returns no table or no
         				// row; if the call itself throws, only a log entry is written and
         				// ID_XML_Session keeps its previous value.
         				if (dstCentro.Tables.Count > 0)
	         			{	
	         				if (dstCentro.Tables[0].Rows.Count> 0 )
	         				{
	         					ID_XML_Session = dstCentro.Tables[0].Rows[0]["Xen_MessageTrackingID"].ToString().Trim();
	         				}
	         				else
	         					ID_XML_Session="";
						}
			       		else
			       			ID_XML_Session="";
					}
			       	catch (Exception err1)					      
			       	{
			      		Bitacora( "No pudo obtener el MessageTrackingID");	
			       	}

					
					Bitacora(fileName);
					
					// Each line is split on '|' and dispatched on its first field; lines with any
					// other tag are skipped. Because index 0 is the tag itself, every RegId
					// variable ends up holding the tag text. A record with fewer fields than its
					// case reads throws IndexOutOfRangeException, which aborts the whole file
					// through the outer catch.
					while ((sLine = objReader.ReadLine()) != null)
					{
			    		string [] lstDatos = sLine.Split('|');
			    		switch(lstDatos[0])
						{
							case "DOC":
							{
								
								 C3B14_DocRegId  = lstDatos[0];
								 C3B14_DocPipId  = lstDatos[1];
		 						 C3B14_DocFunCode = lstDatos[2];
								 C3B14_DocDocId = lstDatos[3];
								 C3B14_DocDateTime  = lstDatos[4];
								 linea_truncada = "Entro en DOC Linea 1004";
								
								break;
							}
							
							case "F_R":
							{
								 // F_R and T_R records need at least eight fields (indices 0 to
								 // 7).
								 C3B14_F_RRegId  = lstDatos[0];
								 C3B14_F_RClassCode  = lstDatos[1];
								 C3B14_F_RPartnerId  = lstDatos[2];
								 C3B14_F_RChainCode  = lstDatos[3];
								 C3B14_F_RPartClassCode = lstDatos[4];
		 						 C3B14_F_RContactName = lstDatos[5];
								 C3B14_F_REmail  = lstDatos[6];
								 C3B14_F_RTelephone = lstDatos[7];
								 
								 linea_truncada = "Entro en F_R Linea 1016";
																
								break;
							}
							
					    	
					    	case "T_R":
							{
								 C3B14_T_RRegId  = lstDatos[0];
								 C3B14_T_RClassCode = lstDatos[1];
								 
								 C3B14_T_RPartnerId = lstDatos[2];
								 C3B14_T_RChainCode  = lstDatos[3];
								
								 C3B14_T_RPartClassCode  = lstDatos[4];
								 C3B14_T_RContactName = lstDatos[5];
								 C3B14_T_REmail  = lstDatos[6];
								 C3B14_T_RTelephone = lstDatos[7];
		 						 
		 						 
		 						 linea_truncada = "Entro en T_R Linea 1028";
								
								break;
							}
							
							// COR needs nine fields. Later COR lines still overwrite these
							// variables, so sp_b2b3b14 receives the last COR's order number even
							// though only the first COR is inserted.
							case "COR":
							{
								
								 C3B14_CORRegId = lstDatos[0];
								 C3B14_CORBusiness = lstDatos[1];
								 C3B14_CORBusinessCode = lstDatos[2];
								 C3B14_CORTpAccount = lstDatos[3];
								 
								 C3B14_CORTpLocation = lstDatos[4];
								 C3B14_COROrderNumber = lstDatos[5];
								 C3B14_COROrderType = lstDatos[6];
								 C3B14_COROrderDate = lstDatos[7];
								 
								 C3B14_COROrder2 = lstDatos[8];
								 linea_truncada= "LOCATION: " + C3B14_CORTpLocation + "NUMERO DE ORDEN: " + C3B14_COROrderNumber;
								 linea_truncada= "Entro en COR Linea 1041";
								 linea_truncada= "Termino de Cargar Valores de Archivo Linea 1042";
								if (x==0)
							   	{
							   		// The new key is computed inside the statement as the current
							   		// maximum plus one, so an empty table yields 1.
							   		Sinserta="declare @max numeric;select @max=isnull(MAX(Id_B2B_3B14_Cab),0)+1 from B2B_3B14CAB;insert into B2B_3B14CAB (";
							   		Sinserta = Sinserta + "Id_B2B_3B14_Cab,C3B14_DocRegId,C3B14_DocPipId,C3B14_DocFunCode,C3B14_DocDocId,C3B14_DocDateTime,";
									Sinserta=Sinserta + "C3B14_F_RRegId,C3B14_F_RClassCode,C3B14_F_RPartnerId,C3B14_F_RChainCode,C3B14_F_RPartClassCode,C3B14_F_RContactName,C3B14_F_REmail,C3B14_F_RTelephone,";
									Sinserta=Sinserta + "C3B14_T_RRegId,C3B14_T_RClassCode,C3B14_T_RPartnerId,C3B14_T_RChainCode,C3B14_T_RPartClassCode,C3B14_T_RContactName,C3B14_T_REmail,C3B14_T_RTelephone,";
									Sinserta=Sinserta + "C3B14_CORRegId,C3B14_CORBusiness,C3B14_CORBusinessCode,C3B14_CORTpAccount,C3B14_CORTpLocation,C3B14_COROrderNumber,C3B14_COROrderType,C3B14_COROrderDate,";
									Sinserta=Sinserta + "C3B14_COROrder2,C3B14_ID_XMLSession,C3B14_Archivo,C3B14_MessageTrackingID )";
									Sinserta=Sinserta + " values( ";
									Sinserta=Sinserta + "@max,'";
									// Texto doubles single quotes before each value is placed
									// between quotes; a null field contributes nothing to the
									// string.
									Sinserta=Sinserta + Texto(C3B14_DocRegId)  + "','";
									Sinserta=Sinserta + Texto(C3B14_DocPipId)   + "','";
									Sinserta=Sinserta + Texto(C3B14_DocFunCode) + "','";
									Sinserta=Sinserta + Texto(C3B14_DocDocId)+ "','";
									// A value shaped like yyyyMMddTHHmmss has T turned into a
									// space, is cut to 15 characters, then gets ':' at index 11
									// and 14, giving yyyyMMdd HH:mm:ss. A value shorter than 15
									// characters throws.
									Sinserta=Sinserta + Texto(C3B14_DocDateTime.Replace("T"," ").Substring(0,15).Insert(11,":").Insert(14,":")) + "','";
									
									Sinserta=Sinserta + Texto(C3B14_F_RRegId)+ "','";
									Sinserta=Sinserta + Texto(C3B14_F_RClassCode)+ "','";
									Sinserta=Sinserta + Texto(C3B14_F_RPartnerId)+ "','";
																
									Sinserta=Sinserta + Texto(C3B14_F_RChainCode)+ "','";
									Sinserta=Sinserta + Texto(C3B14_F_RPartClassCode)+ "','";
									Sinserta=Sinserta + Texto(C3B14_F_RContactName)+ "','";
									Sinserta=Sinserta + Texto(C3B14_F_REmail)+ "','";
																
									
									Sinserta=Sinserta + Texto(C3B14_F_RTelephone)+ "','";
									Sinserta=Sinserta + Texto(C3B14_T_RRegId)+ "','";
									Sinserta=Sinserta + Texto(C3B14_T_RClassCode)+ "','";
									Sinserta=Sinserta + Texto(C3B14_T_RPartnerId)+ "','";
									Sinserta=Sinserta + Texto(C3B14_T_RChainCode)+ "','";
									Sinserta=Sinserta + Texto(C3B14_T_RPartClassCode)+ "','";
									Sinserta=Sinserta + Texto(C3B14_T_RContactName)+ "','";
									Sinserta=Sinserta + Texto(C3B14_T_REmail)+ "','";
									Sinserta=Sinserta + Texto(C3B14_T_RTelephone)+ "','";
									Sinserta=Sinserta + Texto(C3B14_CORRegId)+ "','";
									Sinserta=Sinserta + Texto(C3B14_CORBusiness)+ "','";
									Sinserta=Sinserta + Texto(C3B14_CORBusinessCode)+ "','";
									Sinserta=Sinserta + Texto(C3B14_CORTpAccount)+ "','";
									Sinserta=Sinserta + Texto(C3B14_CORTpLocation)+ "','";
									Sinserta=Sinserta + Texto(C3B14_COROrderNumber)+ "','";
									Sinserta=Sinserta + Texto(C3B14_COROrderType)+ "','";
									Sinserta=Sinserta + Texto(C3B14_COROrderDate .Replace("T"," ").Substring(0,15).Insert(11,":").Insert(14,":")) + "','";
									Sinserta=Sinserta + Texto(C3B14_COROrder2) +"','";
									// The session id goes into both C3B14_ID_XMLSession and
									// C3B14_MessageTrackingID.
									Sinserta=Sinserta + Texto(ID_XML_Session.Trim())+ "',";
									Sinserta=Sinserta + "'" +  Texto(Archivo.Trim()) + "',";
									Sinserta+= "'" + Texto(ID_XML_Session.Trim()) + "'    ";
									Sinserta=Sinserta + ")";
									
			         				linea_truncada="Preparo Query para insertar en tabla 3B14 linea 1058";
			         				// The assembled statement as a whole passes through
			         				// ReemplazaCaractersNoPermitidos before it is executed.
			         				oPers.Sentencia=ReemplazaCaractersNoPermitidos(Sinserta);
			         				linea_truncada="Logro Hacer el Primer Insert de los Datos del Archivo linea 1060";
			         				// If this insert reports failure, Lectura stays false and the
			         				// method later rolls back and returns false.
			         				if (oPers.GuardaCab(Oconecc, Trans))
			         				{	
										// Read after the first insert, MAX + 1 now yields the key
										// following the request row just written. That key is used
										// for the response row and later passed to sp_b2b3b14 and
										// Genera3b14. A null DataSet aborts through the outer
										// catch.
										oPers.Sentencia = "select isnull(MAX(Id_B2B_3B14_Cab),0)+1 from B2B_3B14CAB";
				         				dstCentro = oPers.Muestra(Trans, Oconecc);
				         				if (dstCentro != null)
				         				{
				         					ID_B2B_3B14_Cab = dstCentro.Tables[0].Rows[0][0].ToString();
				         				}
				         				else
				         					throw new System.ArgumentNullException();
									
									
										linea_truncada="orden no. " + C3B14_COROrder2 + "XML Session: " + ID_XML_Session ;
										Bitacora(linea_truncada);
										
			         					// The response row swaps the parties. The F_R slots get
			         					// the F_R record id but the T_R class code, partner,
			         					// chain, class, contact, email and phone. The T_R slots
			         					// get the T_R record id with the F_R values. Its document
			         					// id is ID_XML_Session, its PIP id is 3B14 and its
			         					// function code is Response.
			         					Sinserta="insert into B2B_3B14CAB (";
										
										Sinserta=Sinserta + "Id_B2B_3B14_Cab,C3B14_DocRegId,C3B14_DocPipId,C3B14_DocFunCode,C3B14_DocDocId,C3B14_DocDateTime,";
										Sinserta=Sinserta + "C3B14_F_RRegId,C3B14_F_RClassCode,C3B14_F_RPartnerId,C3B14_F_RChainCode,C3B14_F_RPartClassCode,C3B14_F_RContactName,C3B14_F_REmail,C3B14_F_RTelephone,";
										Sinserta=Sinserta + "C3B14_T_RRegId,C3B14_T_RClassCode,C3B14_T_RPartnerId,C3B14_T_RChainCode,C3B14_T_RPartClassCode,C3B14_T_RContactName,C3B14_T_REmail,C3B14_T_RTelephone,";
										Sinserta=Sinserta + "C3B14_CORRegId,C3B14_CORBusiness,C3B14_CORBusinessCode,C3B14_CORTpAccount,C3B14_CORTpLocation,C3B14_COROrderNumber,C3B14_COROrderType,C3B14_COROrderDate,";
										Sinserta=Sinserta + "C3B14_COROrder2,C3B14_ID_XMLSession,C3B14_Archivo,C3B14_MessageTrackingID)";
										Sinserta=Sinserta + " values( ";
										// The sender contact is replaced by a fixed name before it
										// is written into the T_R contact slot; only the first COR
										// is inserted, so this affects just this row.
										C3B14_F_RContactName="CALRANEX";
										// The key is concatenated without quotes, as a numeric
										// literal.
										Sinserta=Sinserta + ID_B2B_3B14_Cab  + ",'";
										Sinserta=Sinserta + Texto(C3B14_DocRegId)  + "','";
										Sinserta=Sinserta + "3B14" + "','";
										Sinserta=Sinserta + "Response" + "','";
										Sinserta=Sinserta + Texto(ID_XML_Session)+ "','";
										Sinserta=Sinserta + Texto(C3B14_DocDateTime .Replace("T"," ").Substring(0,15).Insert(11,":").Insert(14,":")) + "','";
										Sinserta=Sinserta + Texto(C3B14_F_RRegId)+ "','";
										Sinserta=Sinserta + Texto(C3B14_T_RClassCode)+ "','";
										Sinserta=Sinserta + Texto(C3B14_T_RPartnerId)+ "','";
										Sinserta=Sinserta + Texto(C3B14_T_RChainCode)+ "','";
										Sinserta=Sinserta + Texto(C3B14_T_RPartClassCode)+ "','";
										Sinserta=Sinserta + Texto(C3B14_T_RContactName)+ "','";
										Sinserta=Sinserta + Texto(C3B14_T_REmail)+ "','";
										Sinserta=Sinserta + Texto(C3B14_T_RTelephone)+ "','";
										Sinserta=Sinserta + Texto(C3B14_T_RRegId)+ "','";
										Sinserta=Sinserta + Texto(C3B14_F_RClassCode)+ "','";
										Sinserta=Sinserta + Texto(C3B14_F_RPartnerId)+ "','";
										Sinserta=Sinserta + Texto(C3B14_F_RChainCode)+ "','";
										Sinserta=Sinserta + Texto(C3B14_F_RPartClassCode)+ "','";
										Sinserta=Sinserta + Texto(C3B14_F_RContactName)+ "','";
										Sinserta=Sinserta + Texto(C3B14_F_REmail)+ "','";
										Sinserta=Sinserta + Texto(C3B14_F_RTelephone)+ "','";
										Sinserta=Sinserta + Texto(C3B14_CORRegId)+ "','";
										Sinserta=Sinserta + Texto(C3B14_CORBusiness)+ "','";
										Sinserta=Sinserta + Texto(C3B14_CORBusinessCode)+ "','";
										Sinserta=Sinserta + Texto(C3B14_CORTpAccount)+ "','";
										Sinserta=Sinserta + Texto(C3B14_CORTpLocation)+ "','";
										Sinserta=Sinserta + Texto(C3B14_COROrderNumber)+ "','";
										Sinserta=Sinserta + Texto(C3B14_COROrderType)+ "','";
										Sinserta=Sinserta + Texto(C3B14_COROrderDate .Replace("T"," ").Substring(0,15).Insert(11,":").Insert(14,":")) + "','";
										Sinserta=Sinserta + Texto(C3B14_COROrder2)+ "','";
										Sinserta=Sinserta + Texto(ID_XML_Session)+ "',";
										Sinserta=Sinserta + "'" + Texto(Archivo) + "',";
										Sinserta=Sinserta + "'" + Texto(ID_XML_Session) + "'  ";
										Sinserta=Sinserta + ")"; 
			         					oPers.Sentencia=ReemplazaCaractersNoPermitidos(Sinserta);
			         					linea_truncada="Logro Hacer el Segundo Insert de los Datos del Archivo linea 1079";
			         					 Bitacora(linea_truncada);
			         					// Lectura becomes true only when both inserts report
			         					// success.
			         					if (oPers.GuardaCab(Oconecc, Trans))
			         						Lectura = true;
			         				}
								}
							    // x is incremented for every COR record, not only the inserted
							    // one.
							    x=x+1;
							    break;
							}
						}
					}
					// The reader is closed before any commit or rollback decision.
					objReader.Close();
					if (Lectura)
					{ 
						// The procedure receives the last parsed COR order number and the response
						// key; its result set is not inspected.
						oPers.Sentencia = "sp_b2b3b14 '" + C3B14_COROrderNumber.Replace("'","''") + "'," + ID_B2B_3B14_Cab;
						oPers.Muestra(Trans, Oconecc);
						linea_truncada="Mandara la Generacion del Archivo del 3b14";
						// The transaction is committed whether or not Genera3b14 succeeds, so the
						// rows stay saved; Procesado only reports the generation result.
						// Genera3b14 catches its own exceptions and returns false.
						if (Genera3b14(ID_B2B_3B14_Cab, Oconecc, Trans))
						{
							
							Procesado=true;
							linea_truncada="Termino de generar el archivo del 3b14";

						}	
						Trans.Commit();	
					}
					else
					{
						// Reached when the file had no COR record or an insert failed; no notice
						// is sent on this path.
						Trans.Rollback();
						Oconecc.Close();
						return false;
					}
					
				} 
				catch (Exception ex)
				{
					// Sinserta holds the last statement built, which may belong to an earlier step
					// than the one that threw.
					Bitacora(Sinserta);
					Trans.Rollback();
					// The exception text is joined with the last progress message so the log shows
					// how far processing got.
					mensajes = ex.Message + "\n" + linea_truncada;					
					Bitacora(mensajes + "                     XML Session: " + ID_XML_Session  +  "NOMBRE DE ARCHIVO: " + fileName);
					Procesado=false;
					MensajeError=mensajes + "\nIDSession: " + ID_XML_Session;
		        	string mod = "3B14 Lectura de Archivo";
		        	EnviaMensaje(Archivo,mensajes, Oconecc, Trans);
				} 
				// Also reached after a caught exception, in which case Procesado is false.
				Oconecc.Close();
				return Procesado;
			} 
		}	   
      

		/// <summary>
		/// Doubles every single quote so the value can sit inside a SQL string literal, e.g. a'b
		/// becomes a''b; null is returned as null.
		/// </summary>
		private static string Texto(string valor)
		{
			return valor == null ? valor : valor.Replace("'","''");
		}

		/// <summary>
		/// Generates and hands off the response file for header row Id3b14Cab. Returns true when
		/// the row is missing, when NotificarB2B answers false, or after the file is produced;
		/// returns false only when an exception is caught. It overwrites the shared Archivo with
		/// the generated file name.
		/// </summary>
		public bool Genera3b14(string Id3b14Cab,IDbConnection Oconecc, IDbTransaction Trans)
		{

			oPers.BaseDatos= BaseDatos;
			oPers.Servidor = Servidor;
			string ModuloCodigo = "3b14";
			DataSet dstCentro;
			DataSet dstGestionparametro;
        	DataSet dstcheckpoint;
			//Muestra Cabecera
			try
			{
				// The where clause pins a single key, so top 1 and the ordering pick that row.
				// C3B14_DocDocId is returned as the stored session id when present, otherwise as
				// the stored document id.
				oPers.Sentencia = "select  top 1";
				oPers.Sentencia = oPers.Sentencia + "Id_B2B_3B14_Cab,Id_Incidencia,almacen,C3B14_DocRegId,C3B14_DocPipId,C3B14_DocFunCode,isnull(C3B14_ID_XMLSession,C3B14_DocDocId) C3B14_DocDocId,C3B14_DocDateTime, ";
				oPers.Sentencia = oPers.Sentencia + "C3B14_F_RRegId,C3B14_F_RClassCode,C3B14_F_RPartnerId,C3B14_F_RChainCode,C3B14_F_RPartClassCode,C3B14_F_RContactName,C3B14_F_REmail,C3B14_F_RTelephone, ";
				oPers.Sentencia = oPers.Sentencia + "C3B14_T_RRegId,C3B14_T_RClassCode,C3B14_T_RPartnerId,C3B14_T_RChainCode,C3B14_T_RPartClassCode,C3B14_T_RContactName,C3B14_T_REmail,C3B14_T_RTelephone, ";
				oPers.Sentencia = oPers.Sentencia + "C3B14_CORRegId,C3B14_CORBusiness,C3B14_CORBusinessCode,C3B14_CORTpAccount,C3B14_CORTpLocation,C3B14_COROrderNumber,C3B14_COROrderType,C3B14_COROrderDate, ";
				oPers.Sentencia = oPers.Sentencia + "C3B14_COROrder2,C3B14_CORCancelation,C3B14_CORRejected ";
				oPers.Sentencia = oPers.Sentencia + " from B2B_3B14CAB ";
				oPers.Sentencia = oPers.Sentencia + "where id_b2b_3b14_cab='" + Id3b14Cab + "' Order By Id_B2B_3B14_Cab desc" ;
	         	dstCentro = oPers.Muestra(Trans, Oconecc);	         	 
			   	
			   	if (dstCentro != null)
	         	{	
	         		if (dstCentro.Tables[0].Rows.Count> 0 )
		  			{
		  				// NotificarB2B is asked with the row's incident id; a false answer ends
		  				// the method with true and no file.
		  				if (!NotificarB2B(dstCentro.Tables[0].Rows[0]["id_Incidencia"].ToString()))
		  				{
		  					return true;
		  				}
		  				bool Lectura=false;
		  				bool PrimeraVar=false;
		  				
		  				oPers.BaseDatos= BaseDatos;
						oPers.Servidor = Servidor;
						// If ID_b2b_out has no row, CarpetaDestino keeps its previous value.
						oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_out'";
			         	dstGestionparametro = oPers.Muestra(Trans, Oconecc);
						if (dstGestionparametro.Tables[0].Rows.Count> 0 )
			  			{  
			  				CarpetaDestino=dstGestionparametro.Tables[0].Rows[0][0].ToString();
						}
			         	
			         	// The SQL function supplies the output file name for module code 3b14;
			         	// with no row, Archivo keeps its previous value.
			         	oPers.Sentencia = "select  fh_calranex.dbo.nombrearchivo ('" + ModuloCodigo +"')";
						dstcheckpoint=oPers.Muestra(Trans, Oconecc);
						if (dstcheckpoint.Tables[0].Rows.Count > 0)
  							 Archivo=dstcheckpoint.Tables[0].Rows[0][0].ToString();       
  		  				
  		  				// This local path lives only inside the try block; the catch below reports
  		  				// the member fileName instead. OpenOrCreate does not truncate, so an
  		  				// existing file of this name is written over from its start.
  		  				string fileName = CarpetaDestino.Trim() + "\\" + Archivo;
				        //Creamos un FileStream que represente nuestro archivo de registro en el que realizaremos las escrituras.
				        System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);

				        //Enlazamos el flujo con el StreamWriter, nos permitirá realizar operaciones altas de escritura.
				        System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);
						#region Documento
				        // The stored value is parsed with the current culture and rendered as
				        // yyyyMMdd HHmmss. The space then becomes T and .001Z is appended, giving
				        // yyyyMMddTHHmmss.001Z with fixed milliseconds.
				        string C3B14_DocDateTime      = dstCentro.Tables[0].Rows[0]["C3B14_DocDateTime"].ToString();
						C3B14_DocDateTime             = Convert.ToDateTime(C3B14_DocDateTime).ToString("yyyyMMdd HHmmss");
						C3B14_DocDateTime             = C3B14_DocDateTime.Replace(' ', 'T');
						C3B14_DocDateTime             += ".001Z";
						#endregion

						#region COR
						string C3B14_COROrderNumber=dstCentro.Tables[0].Rows[0]["C3B14_COROrderNumber"].ToString().Trim();
						string C3B14_COROrderDate      = dstCentro.Tables[0].Rows[0]["C3B14_COROrderDate"].ToString();
						C3B14_COROrderDate             = Convert.ToDateTime(C3B14_COROrderDate).ToString("yyyyMMdd HHmmss");
						C3B14_COROrderDate             = C3B14_COROrderDate.Replace(' ', 'T');
						C3B14_COROrderDate             += ".001Z";
						// The current local time is rendered in the same yyyyMMddTHHmmss.001Z
						// shape.
						string CurrentDateTime = DateTime.Now.ToString("yyyyMMdd HHmmss");
						CurrentDateTime=CurrentDateTime.Replace(' ', 'T');
						CurrentDateTime+=".001Z";
						Bitacora(C3B14_COROrderNumber);
						// Finds the earliest Request row for the same order number; its document
						// id goes into the DOC line. If none exists, Rows[0] throws and the method
						// returns false through the catch.
						oPers.Sentencia = "select top 1 c3b14_docdocid from b2b_3b14cab where c3b14_corordernumber = '" + C3B14_COROrderNumber.Replace("'","''") + "' and c3b14_docfuncode='Request' order by id_b2b_3b14_cab asc" ;
			         	DataSet drs = oPers.Muestra(Trans, Oconecc);
						#endregion
						
				        // Four lines are written in the same DOC, F_R, T_R, COR order that
				        // Procesob3b14 parses, with each field trimmed and a trailing '|'. The DOC
				        // line carries the current time, then the request document id, then the
				        // row's own document date.
				        sw.WriteLine(ReemplazaCaractersNoPermitidos(dstCentro.Tables[0].Rows[0]["C3B14_DocRegId"].ToString().Trim() 
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_DocPipId"].ToString().Trim() 	                   
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_DocFunCode"].ToString().Trim()    
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_DocDocId"].ToString().Trim()
				        	         + "|" + CurrentDateTime
				        	         + "|" + drs.Tables[0].Rows[0]["C3B14_DocDocId"].ToString().Trim()
				        	         + "|" + C3B14_DocDateTime 
				        	         + "|"
				        	    ));    
				        sw.WriteLine(ReemplazaCaractersNoPermitidos(dstCentro.Tables[0].Rows[0]["C3B14_F_RRegId"].ToString().Trim() 
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_F_RClassCode"].ToString().Trim() 	                   
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_F_RPartnerId"].ToString().Trim()    
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_F_RChainCode"].ToString().Trim()
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_F_RPartClassCode"].ToString().Trim() 	                   
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_F_RContactName"].ToString().Trim()     
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_F_REmail"].ToString().Trim()
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_F_RTelephone"].ToString().Trim()
				        	         + "|"
				        	   ));   
				        sw.WriteLine(ReemplazaCaractersNoPermitidos(dstCentro.Tables[0].Rows[0]["C3B14_T_RRegId"].ToString().Trim() 
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_T_RClassCode"].ToString().Trim() 	                   
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_T_RPartnerId"].ToString().Trim()    
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_T_RChainCode"].ToString().Trim()
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_T_RPartClassCode"].ToString().Trim() 	                   
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_T_RContactName"].ToString().Trim()     
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_T_REmail"].ToString().Trim()
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_T_RTelephone"].ToString().Trim()
				        	         + "|"
				        	     )); 				        
				        // The outgoing COR line carries two more fields than the incoming one:
				        // cancelation and rejected.
				        sw.WriteLine(ReemplazaCaractersNoPermitidos(dstCentro.Tables[0].Rows[0]["C3B14_CORRegId"].ToString().Trim() 
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_CORBusiness"].ToString().Trim() 	                   
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_CORBusinessCode"].ToString().Trim()    
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_CORTpAccount"].ToString().Trim()
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_CORTpLocation"].ToString().Trim() 	                   
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_COROrderNumber"].ToString().Trim()     
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_COROrderType"].ToString().Trim()
				        	         + "|" + C3B14_COROrderDate
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_COROrder2"].ToString().Trim()
				        	         + "|" + dstCentro.Tables[0].Rows[0]["C3B14_CORCancelation"].ToString().Trim()				        	         
 									+ "|" + dstCentro.Tables[0].Rows[0]["C3B14_CORRejected"].ToString().Trim()
 									+ "|" 
 									)); 
					       	
				        
				        // The writer is closed before translation so the text is flushed to disk
				        // for the translator to read.
				        sw.Close();
						ATEB.Traductor.CallTraduction PTraduction = new ATEB.Traductor.CallTraduction();
				        PTraduction.MapsPath="C:\\proyectos\\Calranex\\Maps\\CALRANEX";
  						// Every "txt" in the full path is replaced, including any inside folder
  						// names, to name the XML output.
  						PTraduction.FileNameResponse=fileName.Replace("txt","xml");
  						
  						// A translation failure is logged and thrown, so the catch returns false
  						// with the file left untranslated.
  						if (!PTraduction.RunTraduction("FHLogistica","CALRANEX","3B14Con",fileName))
  						{
							linea_truncada="Error al traducir el archivo: ";
							Bitacora(linea_truncada + fileName);
							throw new System.ArgumentNullException();

  						}
	        			//Actualizar nombre Archivo
	        			string ticket="";
	        			// The incident id read here is only written to the log.
	        			oPers.Sentencia = "select id_incidencia from b2b_3b14cab where id_b2b_3b14_cab=" + Id3b14Cab ;
	         			DataSet dtstTicket = oPers.Muestra(Trans, Oconecc);
	         			if (dtstTicket.Tables.Count>0)
	         				if (dtstTicket.Tables[0].Rows.Count > 0)
	         					ticket=dtstTicket.Tables[0].Rows[0][0].ToString();
	         				else
	         					ticket="";
	         			else
	         					ticket="";
	         			
	        			Bitacora("TICKET: " + ticket);
	        	     	// The translated file path is recorded on the header row, with quotes
	        	     	// doubled.
	        	     	Sinserta = "update B2B_3B14CAB set C3B14_Archivo = '" + 	PTraduction.FileNameResponse.Replace("'","''")  + "'";
	        	     	Sinserta = Sinserta + " where id_b2b_3b14_cab=" + Id3b14Cab ;
	        	     	oPers.Sentencia = Sinserta;
	        	     	Bitacora(Sinserta);
				       	oPers.Muestra(Trans, Oconecc);
				       	
				       	// A failed hand-off only sends a notice; the method still returns true.
				       	if (!ColocaArchivoaEnviar(PTraduction.FileNameResponse))
         				{	
							linea_truncada=linea_truncada + "No se coloco el archivo: " +  PTraduction.FileNameResponse + " en el servidor para enviar";
							EnviaMensaje(Archivo,linea_truncada, Oconecc, Trans);
						}
					
					}
	         	}
				return true;
			}
			catch (Exception ex)
			{
				// The error text is kept in MensajeError as well as logged, so callers can read it
				// after a false return.
				mensajes = ex.Message + "\n" + linea_truncada;
				MensajeError=mensajes;
				Bitacora(mensajes);
				string mod = "3B14 Generacion De Archivo";
				// fileName here is the member, not the local path, so it holds whatever that
				// member last held, such as the text file path set by Procesob3b14.
				EnviaMensaje(fileName,mensajes, Oconecc, Trans);
				return false;
			} 
			
		}
	}
}
