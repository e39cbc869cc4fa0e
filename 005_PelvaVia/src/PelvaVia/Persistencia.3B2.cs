/*
 * Imports one inbound 3B2 shipment notice file into the B2B_3B2CAB header table and the B2B_3B2DET
 * detail table, all inside one SQL Server transaction. It first skips files already recorded by
 * name or by document identifier. It then translates the XML into a pipe-delimited text file and
 * reads that file line by line, inserting one header row at the first ASI line and detail rows for
 * ASI and AIS lines. Finally it runs sp_b2b3b2, whose last result table decides success. oPers
 * carries each SQL text in Sentencia and runs it on the shared connection and transaction, while
 * linea_truncada records the last stage reached for error messages.
 */
using System;
using System.IO;
using System.Data;
using System.Xml;
using System.Data.SqlClient;
using System.Data.Common;
using FENRADEX.Seguridad;
using System.Web.Services;
using PelvaVia;
namespace PelvaVia
{
	public partial class Persistencia :clsFHL_LecturaXML
	{
	
		/// <summary>
		/// Doubles every single quote so the value can sit inside a quoted SQL literal; for example
		/// O'Neil becomes O''Neil. A null stays null, which adds nothing when concatenated into the
		/// statement.
		/// </summary>
		private static string TextoSql(string valor)
		{
			return valor == null ? null : valor.Replace("'", "''");
		}

		#region Procesob3b2[Manejo de archivo plano de pedidos 3B2]
	
		/// <summary>
		/// Returns true when the file is imported or was already processed. Returns false when the
		/// copy, the translation, a detail insert or the stored procedure fails, and after any
		/// exception, because resultado is still false there. Archivo must be set before the call.
		/// </summary>
		public bool Procesob3b2()
		{
			IDbTransaction Tran = null;
			// Counts AIS lines seen since the last detail row GuardaDet saved; zero means the next
			// AIS line updates that row instead of inserting a new one.
			int secDet=0;
			string sqlCad;
			IDbConnection Conn = null;
			bool resultado = false;
			// Accumulates product identifiers, each followed by a comma, and appends them to the
			// error message in the transaction-count case of the catch block.
			String ListaProductos="";
			// Declared outside the try block so the catch block can still use the last item's
			// document identifier as Arc_num_orden.
			string DOCIDE="";
			// Set when ValidaDGI rejects an item; it is only acted on in the catch block.
			bool hayerrores=false;
			try
			{
				#region 1.- Abrir Apertura de ciclo
				// Server and database come from this instance; user and password come from the
				// application settings.
				sqlCad = "server='" + this.Servidor+ "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + this.BaseDatos + "'";
				Conn = new System.Data.SqlClient.SqlConnection(sqlCad);
				Conn.Open();
				// A single transaction wraps every statement, so a rejected file leaves no header
				// or detail rows behind.
				Tran = Conn.BeginTransaction();
				#endregion
				//Busco donde Guardo el archivo
				///Obtengo el nombre de cada archivo
				
				linea_truncada = "Obtendra el archivo: " + Archivo + " para procesar";

				// When the file cannot be fetched, a message is sent and the method returns false
				// before reading anything.
				if (this.ObtieneArchivoaProcesar(Archivo) == false)
				{
					linea_truncada = linea_truncada + "No copio el archivo: " + Archivo + " para procesar, por ";
					mensajes= linea_truncada;					
					EnviaMensaje(Archivo,  mensajes,Conn, Tran);
					Tran.Rollback();
					Conn.Close();
					Tran=null;Conn=null;
					return false;
				}
				linea_truncada = "Copio el archivo: " + Archivo + " para procesar";
				
				//Vemos si el archivo esta procesado
				this.oPers.BaseDatos  = this.BaseDatos;
				this.oPers.Servidor = this.Servidor;
				DataSet strDs=null;
				// Uses LIKE with wildcards on both sides, so any stored name that contains this
				// file name counts as processed. In that case the method rolls back, which writes
				// nothing, and returns true.
				oPers.Sentencia ="select count(*) from B2B_3b2CAB with (nolock) where C3B2_archivo like '%" + TextoSql(Archivo.Trim()) + "%'";
				strDs=oPers.Muestra(Tran,Conn);
				if (int.Parse(strDs.Tables[0].Rows[0][0].ToString())>0)
				{
					this.Bitacora("Archivo: " + Archivo+ ", Ya procesado !!!");
					Tran.Rollback();
					Conn.Close();
					Tran=null;Conn=null;
					return true;
				}
				///Voy a leer el archivo y a obtener el numero de pedido 3B2
				oPers.Sentencia = "Select pag_valor from fh_gestion..FH_gestionparametro where pag_parametro= 'ID_b2b_rcv' ";
				DataSet dsDirectorio = oPers.Muestra(Tran, Conn);
				this.ruta_archivos_xml = dsDirectorio.Tables[0].Rows[0][0].ToString().Trim();
				System.Xml.XmlDocument xmlDoc= new System.Xml.XmlDocument();			
				// With no resolver, the loader does not fetch external resources such as DTDs
				// referenced by the document.
				xmlDoc.XmlResolver = null;
				xmlDoc.Load(this.ruta_archivos_xml.Trim() + "\\"+ Archivo);
				// If this path is missing, SelectSingleNode returns null and reading InnerText
				// throws, which sends control to the catch block.
				String sDocId =  xmlDoc.SelectSingleNode("Pip3B2AdvanceShipmentNotification/thisDocumentIdentifier/ProprietaryDocumentIdentifier").InnerText;
				oPers.Sentencia ="selecT *from B2B_3B2CAB where C3B2_DocDocId ='"+TextoSql(sDocId)+"'";

				strDs=oPers.Muestra(Tran,Conn);
				// The same document identifier was already stored under another file name. Only
				// this file's b2b_archivo row is marked with status 'S', and that update is
				// committed.
				if (strDs.Tables[0].Rows.Count>0)
				{
					this.Bitacora("DocDocId: " + sDocId + ", Ya procesado !!!");
					///Se aplica actualización en b2b_archivo para, solo pasar el XML pero sobreescribir 
					oPers.Sentencia = "update b2b_archivo set id_estatus='S' , Arc_fecha = getdate() where Arc_nombre='"+TextoSql(Archivo)+"' ";
					strDs=oPers.Muestra(Tran,Conn);

					Tran.Commit();
					Conn.Close();
					Tran=null;Conn=null;sDocId=null;
					return true;
				}
				sDocId=null;
				xmlDoc=null;
				//Ahora busco la carpeta de destino de el archivo txt traducido
				oPers.Sentencia = "Select pag_valor from fh_gestion..FH_gestionparametro where pag_parametro= 'ID_b2b_in' ";
				DataSet dstes = oPers.Muestra(Tran, Conn);
				this.ruta_destino_txt = dstes.Tables[0].Rows[0][0].ToString().Trim();
				//Hago la traduccción del xml a texto plano
				this.Bitacora("Archivo a traducir: " + this.ruta_destino_txt.Trim() + "\\" + Archivo);
				ATEB.Traductor.CallTraduction callTraduction = new ATEB.Traductor.CallTraduction();
				callTraduction.MapsPath=@"C:\proyectos\Calranex\Maps\CALRANEX";
				// Replace changes every "xml" in the name, not just the extension; for example
				// asn.xml becomes asn.txt.
				callTraduction.FileNameResponse=this.ruta_destino_txt.Trim() + "\\" + Archivo.Replace("xml","txt");
				// A failed translation rolls back and returns false; the finally block still
				// closes the connection.
				if (callTraduction.RunTraduction("CALRANEX", "FHLogistica", "3B2", this.ruta_archivos_xml.Trim() + "\\" + Archivo) == false)
				{
					linea_truncada = "Error al traducir el archivo xml: " + callTraduction.Error;
					this.Bitacora(linea_truncada);
					EnviaMensaje(Archivo,  linea_truncada,Conn, Tran);
					Tran.Rollback();
					return false;
				}	
				///Aqui Iran todas las variables de lectura de ArchivoTipo
				Int32 secline=0;
				// Holds the outcome of the latest ASI line only; an earlier failure is remembered
				// in detFallido.
				Boolean grabado =false;
				Boolean detFallido = false;
				// True only after GuardaCab succeeds; without it every ASI line is rejected.
				Boolean GrabaB2d = false;
				string L3B2 = "";
				string DOCDATE = "",	DOCDOC = "",	DOCFON = "",	DOCPIP = "",	DOCREG = "";
				string F_REmail = "",	F_RPartnerId = "",	F_RRegId = "",	F_RClassCode = "",	F_RChainCode = "",	F_RPartClassCode = "",	F_RContactName = "",	F_RTelephone = "";
				string T_REmail = "",	T_RPartnerId = "",	T_RRegId = "",	T_RClassCode = "",	T_RChainCode = "",	T_RPartClassCode = "",	T_RContactName = "",	T_RTelephone = "";
				string PURPURNAM = "",	PURPURCOD = "",	PURRegId = "";
				string SF_SHIPREG = "",	SF_SHIPFROM = "",	SF_SHIPCODE = "",	SF_SHIPFROMADD1 = "",	SF_SHIPFROMADD2 = "",	SF_SHIPFROMCITY = "",	SF_SHIPFROMSTATE = "",	SF_SHIPFROMCOUNTRY = "",	SF_SHIPFROMPOST = ""; //SF = SHIPFROM
				string SOLSOLBYNAM = "",	SOLSOLBYCOD = "",	SOLSOLBYREGID = "";
				string ST_SHIPTONAM = "",	ST_SHIPTOCOD = "",	ST_SHIPTOFROM = "",	ST_SHIPTOREG = "",	ST_SHIPTOTAC = "",	ST_SHIPTOTLO = ""; //ST = shipto
				string ST_ProIdoAut = "", ST_ProDomIdo = "";
				string TRNREG = "",	TRNTRANNAM = "",	TRNTRANCOD = "";
				string ASNREGID = "",	ASNSHIPLEV = "",	ASNSHIPDATECOD = "",	ASNSHIPDATETIME = "",	ASNSHIPID = "",	ASNTOTPALCAR = "",	ASNTOTPALWEI = "",	ASNCHANGEREASON = "",	ASNTOTPALKILGRA = "",	ASNTOTPALWEIMEA = "";
				string REGID = "",	LINENUMBER = "",	DOCREF = "",	SHIPLOTQTY = "",	UOMASN = "",	CODASN = "",	IDEASN = "",	SHIPQTY = "";
				string TRUECASEID = "";
				string REGIDAIS = "",	SERIAL = "";
				// Holds the result of ValidaParametro, fetched once after the header insert; "1"
				// turns on per-item ValidaDGI checks.
				string DGI="";
				this.linea_truncada = "Entro a base de Datos para obtener la carpeta origen";
				// Reads the same parameter as above again, this time into CarpetaOrigen, and only
				// when a row comes back.
				oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_in'";
				strDs = oPers.Muestra(Tran, Conn);
				this.linea_truncada = "Se realizo primer Query de parametro";
				if (strDs.Tables[0].Rows.Count > 0)
				{
					CarpetaOrigen = strDs.Tables[0].Rows[0][0].ToString().Trim();
				}
				String aux= callTraduction.FileNameResponse;
				this.linea_truncada = "Obtuvo el parametro de carpeta y nombre de archivo";
				Bitacora(aux);
				StreamReader sr= System.IO.File.OpenText(aux);
				this.linea_truncada = "Abrio el Archivo";
				string line;
				string[] campos;
				// Passed both to ValidaParametro and as the second argument of sp_b2b3b2.
				Entidad="173";
                String tipoValidacion = "1";
                String campoValidacion = "ID_DGI_estatus";
                // Each line is split on '|', and field 0 is the record tag. A line with fewer
                // fields than its case reads throws and ends the import through the catch block,
                // except for the optional ST_ fields.
                while ((line = sr.ReadLine()) != null)
				{					
					campos = line.Split('|');
					switch (campos[0])
					{
						///Estructura basica de la cabecera del archivo
						case "DOC":
							// Field 0 is the tag itself, so this and every other *RegId variable
							// stores the tag text, for example "DOC".
							DOCREG = campos[0];
							DOCPIP = campos[1];
							DOCFON = campos[2];
							DOCDOC = campos[3];
							DOCDATE = campos[4];
							this.linea_truncada = "Paso el Bloque de DOC";
							break;
						case "F_R":
							F_RRegId = campos[0];
							F_RClassCode = campos[1];
							F_RPartnerId = campos[2];
							F_RChainCode = campos[3];
							F_RPartClassCode = campos[4];
							F_RContactName = campos[5];
							F_REmail = campos[6];
							F_RTelephone = campos[7];
							this.linea_truncada = "Paso el Bloque de F_R";
							break;
						case "T_R":
							T_RRegId = campos[0];
							T_RClassCode = campos[1];
							T_RPartnerId = campos[2];
							T_RChainCode = campos[3];
							T_RPartClassCode = campos[4];
							T_RContactName = campos[5];
							T_REmail = campos[6];
							T_RTelephone = campos[7];
							this.linea_truncada = "Paso el Bloque de T_R";
							break;
						case "PUR":
							PURRegId = campos[0];
							PURPURCOD = campos[1];
							PURPURNAM = campos[2];
							this.linea_truncada = "Paso el Bloque de PUR";
							break;
						case "SF_":
							SF_SHIPREG = campos[0];
							SF_SHIPCODE = campos[1];
							SF_SHIPFROM = campos[2];
							if (campos[3].Length > 50) campos[3] = campos[3].Substring(0, 50);
							SF_SHIPFROMADD1 = campos[3];
							if (campos[4].Trim().Length > 100) campos[4] = campos[4].Substring(0, 100);
							SF_SHIPFROMADD2 = campos[4];
							SF_SHIPFROMCITY = campos[5];
							SF_SHIPFROMSTATE = campos[6];
							SF_SHIPFROMCOUNTRY = campos[7];
							string sPostal = "";
							// A postal code that IsNumeric rejects is rebuilt from only those
							// single characters IsNumeric accepts, then trimmed.
							if (!IsNumeric(campos[8]))
							{
								for (int iPos = 0; iPos < campos[8].Length; iPos++)
								{
									if (IsNumeric(campos[8].Substring(iPos, 1))) sPostal = sPostal + campos[8].Substring(iPos, 1);
								}
								sPostal = sPostal.Trim();
							}
							else
							{
								sPostal = campos[8].Trim();
							}
							SF_SHIPFROMPOST = sPostal;
							this.linea_truncada = "Paso el Bloque de SF_";
							break;
						case "SOL":
							SOLSOLBYREGID = campos[0];
							SOLSOLBYCOD = campos[1];
							SOLSOLBYNAM = campos[2];
							this.linea_truncada = "Paso el Bloque de SOL";
							break;
						case "ST_":
							ST_SHIPTOREG = campos[0];
							ST_SHIPTOCOD = campos[1];
							ST_SHIPTONAM = campos[2];
							ST_SHIPTOFROM = campos[3];
							ST_SHIPTOTAC = campos[4];
							// Fields 5 to 7 are optional. If any one of them is missing, all three
							// are reset to empty, even a field 5 that was read.
							try
							{
								ST_SHIPTOTLO = campos[5];
								ST_ProIdoAut = campos[6];
								ST_ProDomIdo = campos[7];
							}
							catch
							{
								ST_SHIPTOTLO = "";
								ST_ProIdoAut = "";
								ST_ProDomIdo = "";
							}
							
							this.linea_truncada = "Paso el Bloque de ST_";
							break;
						case "TRN":
							TRNREG = campos[0];
							TRNTRANCOD = campos[1];
							TRNTRANNAM = campos[2];
							this.linea_truncada = "Paso el Bloque de TRN";
							break;
						case "ASN":
							ASNREGID = campos[0];
							ASNSHIPID = campos[1];
							ASNSHIPDATETIME = campos[2];
							ASNSHIPDATECOD = campos[3];
							ASNSHIPLEV = campos[4];
							ASNTOTPALCAR = campos[5];
							ASNTOTPALKILGRA = campos[6];
							ASNTOTPALWEI = campos[7];
							ASNTOTPALWEIMEA = campos[8];
							ASNCHANGEREASON = campos[9];
							TRUECASEID = campos[10];
							// Field 11 is skipped. Field 12 ends up in the
							// C3B2_ASNTrackingIdentifier column, so ASN lines need at least 13
							// fields.
							L3B2 = campos[12];
							this.linea_truncada = "Paso el Bloque de ASN";
							this.Bitacora("NUMERO DE ORDEN: " + ASNSHIPID);
							break;
						case "ASI":
							REGID = campos[0];
							LINENUMBER = campos[1];
							DOCREF = campos[2];
							DOCIDE = campos[3];
							SHIPLOTQTY = campos[4];
							UOMASN = campos[5];
							IDEASN = campos[6];
							CODASN = campos[7];
							// Field 8 is skipped, and the shipped quantity comes from field 9.
							SHIPQTY = campos[9];
							this.linea_truncada = "Paso el Bloque de ASI";
							// The header is inserted at the first ASI line. Every header record
							// must therefore come before it, and header values read later are
							// never stored.
							if (secline == 0)
							{
								this.linea_truncada = "Esta Armando el Query con datos de archivo";
								// The new header id is MAX+1, computed in the same batch as the
								// insert.
								Sinserta = "declare @max numeric;select @max=isnull(MAX(Id_B2B_3B2_Cab),0)+1 from B2B_3B2CAB;insert into B2B_3B2CAB (";
								Sinserta = Sinserta + "Id_B2B_3B2_Cab,C3B2_DocRegId,C3B2_DocPipId,C3B2_DocFunCode,C3B2_DocDocId,C3B2_DocDateTime,";
								Sinserta = Sinserta + "C3B2_F_RRegId,C3B2_F_RClassCode,C3B2_F_RPartnerId,C3B2_F_RChainCode,C3B2_F_RPartClassCode,";
								Sinserta = Sinserta + "C3B2_F_RContactName,C3B2_F_REmail,C3B2_F_RTelephone,C3B2_T_RRegId,C3B2_T_RClassCode,";
								Sinserta = Sinserta + "C3B2_T_RPartnerId,C3B2_T_RChainCode,C3B2_T_RPartClassCode,C3B2_T_RContactName,";
								Sinserta = Sinserta + "C3B2_T_REmail,C3B2_T_RTelephone,C3B2_PURRegId,C3B2_PURPurchasedCode,C3B2_PURPurchasedName,";
								Sinserta = Sinserta + "C3B2_SF_RegId,C3B2_SF_ShipCode,C3B2_SF_ShipFrom,C3B2_SF_ShipFromAdd1,C3B2_SF_ShipFromAdd2,";
								Sinserta = Sinserta + "C3B2_SF_ShipFromCity,C3B2_SF_ShipFromState,C3B2_SF_ShipFromCountry,C3B2_SF_ShipFromPostal,";
								Sinserta = Sinserta + "C3B2_SOLRegId,C3B2_SOLSoldByCode,C3B2_SOLSoldByName,C3B2_ST_RegId,C3B2_ST_ShipToCode,";
								Sinserta = Sinserta + "C3B2_ST_ShipToName,C3B2_ST_TpAccount,C3B2_ST_TpLocation,C3B2_TRNRegId,C3B2_TRNTransportedCode,";
								Sinserta = Sinserta + "C3B2_TRNTransportedName,C3B2_ASNRegId,C3B2_ASNShipIdentifier,C3B2_ASNShipDateTime,C3B2_ASNShipDateCode,";
								Sinserta = Sinserta + "C3B2_ASNShipLevel,C3B2_ASNCarrier,C3B2_ASNNumberContainers,C3B2_ASNWeight,C3B2_ASNUom,C3B2_ASNTrackingCode,";
								Sinserta = Sinserta + "C3B2_ASNTrackingIdentifier,C3B2_ASNChangeReason,C3B2_Archivo,C3B2_STProprietaryBusinessIdentifier,";
								Sinserta = Sinserta + "C3B2_ST_ProprietaryDomainIdentifier,C3B2_ST_ProprietaryIdentifierAuthority) ";
								Sinserta = Sinserta + " values( ";
								Sinserta = Sinserta + "@max,'" + TextoSql(DOCREG) + "','" + TextoSql(DOCPIP) + "','" + TextoSql(DOCFON) + "','";
								Sinserta = Sinserta + TextoSql(DOCDOC) + "','";
								// Turns a value shaped like yyyyMMddTHHmmss... into yyyyMMdd
								// HH:mm:ss. The T becomes a space, the first 15 characters are
								// kept, and colons are inserted at index 11 and then 14. DOCDATE
								// needs at least 15 characters.
								Sinserta = Sinserta + TextoSql(DOCDATE.Replace("T", " ").Substring(0, 15).Insert(11, ":").Insert(14, ":")) + "','";
								Sinserta = Sinserta + TextoSql(F_RRegId) + "','" + TextoSql(F_RClassCode) + "','" + TextoSql(F_RPartnerId) + "','";
								Sinserta = Sinserta + TextoSql(F_RChainCode) + "','" + TextoSql(F_RPartClassCode) + "','";
								Sinserta = Sinserta + TextoSql(F_RContactName) + "','" + TextoSql(F_REmail) + "','" + TextoSql(F_RTelephone) + "','";
								Sinserta = Sinserta + TextoSql(T_RRegId) + "','" + TextoSql(T_RClassCode) + "','" + TextoSql(T_RPartnerId) + "','";
								Sinserta = Sinserta + TextoSql(T_RChainCode) + "','" + TextoSql(T_RPartClassCode) + "','";
								Sinserta = Sinserta + TextoSql(T_RContactName) + "','" + TextoSql(T_REmail) + "','" + TextoSql(T_RTelephone) + "','";
								Sinserta = Sinserta + TextoSql(PURRegId) + "','" + TextoSql(PURPURCOD) + "','" + TextoSql(PURPURNAM) + "','";
								Sinserta = Sinserta + TextoSql(SF_SHIPREG) + "','" + TextoSql(SF_SHIPCODE) + "','";
								// Quotes are doubled inline here, which gives the same result as
								// TextoSql for non-null values.
								Sinserta = Sinserta + SF_SHIPFROM.Replace("'", "''") + "','" + SF_SHIPFROMADD1.Replace("'", "''") + "','" + SF_SHIPFROMADD2.Replace("'", "''") + "','";
								Sinserta = Sinserta + TextoSql(SF_SHIPFROMCITY) + "','" + TextoSql(SF_SHIPFROMSTATE) + "','";
								Sinserta = Sinserta + TextoSql(SF_SHIPFROMCOUNTRY) + "','" + TextoSql(SF_SHIPFROMPOST) + "','";
								Sinserta = Sinserta + TextoSql(SOLSOLBYREGID) + "','" + TextoSql(SOLSOLBYCOD) + "','" + TextoSql(SOLSOLBYNAM) + "','";
								Sinserta = Sinserta + TextoSql(ST_SHIPTOREG) + "','" + TextoSql(ST_SHIPTOCOD) + "','";
								Sinserta = Sinserta + TextoSql(ST_SHIPTONAM) + "','" + TextoSql(ST_SHIPTOFROM) + "','" + TextoSql(ST_SHIPTOTAC) + "','";
								Sinserta = Sinserta + TextoSql(TRNREG) + "','";
								Sinserta = Sinserta + TextoSql(TRNTRANCOD) + "','" + TextoSql(TRNTRANNAM) + "','" + TextoSql(ASNREGID) + "','";
								// A Z in the ship date time becomes a space and is then trimmed
								// off.
								Sinserta = Sinserta + TextoSql(ASNSHIPID) + "','" + TextoSql(ASNSHIPDATETIME.Replace("Z", " ").Trim()) + "','" + TextoSql(ASNSHIPDATECOD) + "','";
								Sinserta = Sinserta + TextoSql(ASNSHIPLEV) + "','" + TextoSql(ASNTOTPALCAR) + "','" + TextoSql(ASNTOTPALKILGRA) + "','";
								Sinserta = Sinserta + TextoSql(ASNTOTPALWEI) + "','" + TextoSql(ASNTOTPALWEIMEA) + "','" + TextoSql(ASNCHANGEREASON) + "','";
								Sinserta = Sinserta + TextoSql(TRUECASEID) + "','" + TextoSql(L3B2) + "','" + TextoSql(Archivo) + "','";
								Sinserta = Sinserta + TextoSql(ST_SHIPTOTLO) + "','" + TextoSql(ST_ProIdoAut) + "','";
								Sinserta = Sinserta + TextoSql(ST_ProDomIdo) + "'";
								Sinserta = Sinserta + ")";
								this.linea_truncada = "Armo el Query con los Datos del Archivo";
								Bitacora(Sinserta);
								oPers.Sentencia = ReemplazaCaractersNoPermitidos(Sinserta);
								// If GuardaCab fails, GrabaB2d stays false. Because secline is
								// still incremented, no retry happens, and every ASI line takes
								// the rejecting else branch.
								if (oPers.GuardaCab(Conn, Tran) == true)
								{
									GrabaB2d = true;
								}
								this.linea_truncada = "Paso Correctamente el Query de Insertado de Cabecera";
								secline++;
								DGI  = ValidaParametro(Entidad, tipoValidacion, campoValidacion);
							}
							if (GrabaB2d == true)
							{
								this.linea_truncada = "Entro a Armar el Query con datos del Detalle";
								// The detail row links to the header through the header table's
								// MAX id, which is the row inserted earlier in this transaction.
								// @almacen is matched on the first three characters of
								// ST_SHIPTOTAC, which must be at least three characters long, and
								// @NotSerial comes from the NoSerial function.
								Sinserta = "declare @maxcab numeric;select @maxcab=isnull(MAX(Id_B2B_3B2_CAB),0) from B2B_3B2CAB;";
								Sinserta = Sinserta + "declare @almacen int;select @almacen=isnull(almacen,0) from almacen where substring(descripcion,1,3) = '" + TextoSql(ST_SHIPTOTAC.Substring(0,3)) + "';";
								Sinserta = Sinserta + "declare @maxdet numeric,@NotSerial char(50);select @NotSerial=fh_calranex.dbo.NoSerial(@almacen);select @maxdet=isnull(MAX(Id_B2B_3B2_det),0)+1 from B2B_3B2det;insert into B2B_3B2DET (";
								Sinserta = Sinserta + "id_b2b_3b2_det,id_b2b_3b2_cab,D3B2_ASIRegId,D3B2_ASILineNumber,D3B2_ASIDocumentReference,";
								Sinserta = Sinserta + "D3B2_ASIDocumentIdentifier,D3B2_ASIShippedLotQuantity,D3B2_ASIUom,D3B2_ASIProductIdentification,D3B2_ASIProductCode,";
								Sinserta = Sinserta + "D3B2_ASIShippedQuantity,D3B2_ASIHazardous,D3B2_AISRegId,D3B2_AISProductSerial )	";
								Sinserta = Sinserta + "values(@maxdet,@maxcab,'";
								Sinserta = Sinserta + TextoSql(REGID) + "','" + TextoSql(LINENUMBER) + "','" + TextoSql(DOCREF) + "','";
								Sinserta = Sinserta + TextoSql(DOCIDE) + "','" + TextoSql(SHIPLOTQTY) + "','" + TextoSql(UOMASN) + "','";
								// The hazardous column is always 1, and AISRegId is the literal
								// 'AIS'. The serial starts as @NotSerial until an AIS line updates
								// it.
								Sinserta = Sinserta + TextoSql(IDEASN) + "','" + TextoSql(CODASN) + "',1,'" + TextoSql(SHIPQTY) + "','";
								Sinserta = Sinserta + "AIS',@NotSerial";
								Sinserta = Sinserta + ")";
								ListaProductos= ListaProductos+ IDEASN+ ",";
								// Validation applies only when DGI is "1" and the ship-to prefix
								// is MX1. A rejected item empties the statement and sets
								// hayerrores.
								if (DGI.Trim() == "1" && ST_SHIPTOTAC.Trim().Substring(0, 3) == "MX1")
								{
									if (!ValidaDGI(DOCIDE, IDEASN, Archivo))
									{
										Sinserta = "";
										hayerrores = true;
									}
								}
								this.linea_truncada = "Paso el armado de datos del Detalle";
								Bitacora(Sinserta);
								oPers.Sentencia = ReemplazaCaractersNoPermitidos(Sinserta);
								// On success secDet returns to zero, so the next AIS line writes
								// its serial into this row.
								if (oPers.GuardaDet(Conn, Tran) == true)
								{
									grabado = true;
									secDet=0;
									this.linea_truncada = "Paso correctamente el insertado del Detalle";

								}
								else
								{
									grabado = false;
									detFallido = true;
									// This break leaves only the switch, so reading continues.
									// detFallido keeps the file marked as rejected.
									break;
								}
							}
							else
							{
								grabado = false;
								// With no header saved, grabado stays false and the file is
								// rejected after the loop.
								break;
							}
							break;
						case "AIS":
							REGIDAIS = campos[0];
							SERIAL = campos[1];
							this.linea_truncada = "Paso el Bloque de AIS";
							// The first AIS line after an ASI updates that detail row's serial,
							// and each later one inserts a copy of the last ASI values with its
							// own serial. For example, ASI, AIS s1, AIS s2 gives the ASI row
							// serial s1 plus a second row with s2.
							if (secDet == 0)
							{
								Sinserta = "declare @maxdet numeric;select @maxdet=isnull(MAX(Id_B2B_3B2_det),0) from B2B_3B2det;";
								Sinserta = Sinserta + "update B2B_3B2DET set D3B2_AISProductSerial = '" + TextoSql(SERIAL) + "'";
								Sinserta = Sinserta + "where id_b2b_3b2_det = @maxdet ";
								secDet++;
								this.Bitacora(Sinserta);
							}
							else
							{
								Sinserta = "declare @maxcab numeric;select @maxcab=isnull(MAX(Id_B2B_3B2_CAB),0) from B2B_3B2CAB;";
								Sinserta = Sinserta + "declare @almacen int;select @almacen=isnull(almacen,0) from almacen where substring(descripcion,1,3) = '" + TextoSql(ST_SHIPTOTAC.Substring(0, 3)) + "';";
								Sinserta = Sinserta + "declare @maxdet numeric,@NotSerial char(50);select @NotSerial=fh_calranex.dbo.NoSerial(@almacen);select @maxdet=isnull(MAX(Id_B2B_3B2_det),0)+1 from B2B_3B2det;insert into B2B_3B2DET (";
								Sinserta = Sinserta + "id_b2b_3b2_det,id_b2b_3b2_cab,D3B2_ASIRegId,D3B2_ASILineNumber,D3B2_ASIDocumentReference,";
								Sinserta = Sinserta + "D3B2_ASIDocumentIdentifier,D3B2_ASIShippedLotQuantity,D3B2_ASIUom,D3B2_ASIProductIdentification,D3B2_ASIProductCode,";
								Sinserta = Sinserta + "D3B2_ASIShippedQuantity,D3B2_ASIHazardous,D3B2_AISRegId,D3B2_AISProductSerial )	";
								Sinserta = Sinserta + "values(@maxdet,@maxcab,'";
								Sinserta = Sinserta + TextoSql(REGID) + "','" + TextoSql(LINENUMBER) + "','" + TextoSql(DOCREF) + "','";
								Sinserta = Sinserta + TextoSql(DOCIDE) + "','" + TextoSql(SHIPLOTQTY) + "','" + TextoSql(UOMASN) + "','";
								Sinserta = Sinserta + TextoSql(IDEASN) + "','" + TextoSql(CODASN) + "',1,'" + TextoSql(SHIPQTY) + "','";
								Sinserta = Sinserta + "AIS','" + TextoSql(SERIAL) + "'";
								Sinserta = Sinserta + ")";
								secDet++;
								this.Bitacora(Sinserta);
								ListaProductos = ListaProductos + IDEASN + ",";
                                // This path checks a longer list of prefixes than the ASI path.
                                // IndexOf searches the comma-separated text for the
                                // three-character prefix.
                                String almacenes = "MX1,RMX,DMX,BMX,HMX";
                                if (DGI.Trim() == "1" && almacenes.IndexOf(ST_SHIPTOTAC.Trim().Substring(0, 3)) >= 0)
								{
									if (!ValidaDGI(DOCIDE, IDEASN, Archivo, Conn, Tran))
									{
										Sinserta = "";
										hayerrores = true;
									}
								}
							}
							this.linea_truncada = "Paso el armado de datos del Detalle";
							oPers.Sentencia = ReemplazaCaractersNoPermitidos(Sinserta);
							// Muestra runs the update or insert, and its result is not checked.
							oPers.Muestra(Tran, Conn);
							break;
						default:

							break;
					}
				}
				sr.Close();
				// The file is rejected when the last item line or any earlier one was not saved.
				if (!grabado || detFallido)
				{
					Tran.Rollback();
					return false;
				}
				else
				{
					this.linea_truncada = "Entrara a ejecutar el sp_b2b3b2";
					Bitacora(linea_truncada);
					// The stored procedure receives the trimmed document identifier and Entidad.
					oPers.Sentencia = "sp_b2b3b2 '" + TextoSql(DOCDOC.Trim()) + "'," + Entidad;
					strDs = oPers.Muestra(Tran, Conn);

					// Success requires that the last result table has an Error column whose first
					// row reads "0".
					if (strDs != null && strDs.Tables.Count > 0 && strDs.Tables[strDs.Tables.Count - 1].Rows.Count > 0 && strDs.Tables[strDs.Tables.Count - 1].Columns.Contains("Error") && strDs.Tables[strDs.Tables.Count - 1].Rows[0]["Error"].ToString()== "0")
					{
						this.linea_truncada = "Ejecuto correctamente el sp_b2b3b2";
						this.Bitacora(linea_truncada);
						this.linea_truncada = "Se recibio";
						Bitacora(linea_truncada);
						// The "Se recibio" message is sent inside the transaction, before the
						// commit.
						this.EnviaMensaje(this.Archivo, linea_truncada, Conn, Tran);
						resultado = true;
					}
					else
					{
						// If the procedure returns no tables or no ErrorDesc column, this read
						// throws and control moves to the catch block.
						this.linea_truncada = strDs.Tables[strDs.Tables.Count - 1].Rows[0]["ErrorDesc"].ToString();
						this.EnviaMensaje(this.Archivo, linea_truncada, Conn, Tran);
						this.Bitacora(linea_truncada);
						resultado = false;
						Tran.Rollback();
						return resultado;
					}
				}
				Tran.Commit();
				return resultado;
			}
			catch (Exception e)
			{
				// Rolls back the import and starts a fresh transaction on the same connection, so
				// the status rows written below can be committed on their own.
				if (Tran != null)
				{
					Tran.Rollback();
					Tran = Conn.BeginTransaction();
				}
				// The last stage marker in linea_truncada is appended to the exception text to
				// show where processing stopped.
				this.mensajes = e.Message + "\n" + this.linea_truncada;
				resultado = false;
				this.MensajeError = mensajes;
				Bitacora(this.mensajes);
				// The condition below matches the SQL Server transaction count mismatch message,
				// in Spanish or English, that appears after an EXECUTE.
				DataSet dstsd;
				//Para poder hacer reenvio de un mensaje de ser necesario
				if ((e.Message.Trim().IndexOf("El recuento de transacciones después de EXECUTE indica un número no coincidente de instrucciones BEGIN y COMMIT. Recuento anterior = 1, recuento actual = 0.") >= 0) || (e.Message.Trim().IndexOf("Transaction count after EXECUTE indicates that a COMMIT or ROLLBACK TRANSACTION statement is missing. Previous count = 1, current count = 0") >= 0))
				{
					mensajes = mensajes + "                   " + ListaProductos;
					// Looks up the b2b_archivo row for this file and order number. The latest
					// matching row is updated to status 'C'; if none exists, a new row is inserted
					// with status 'C' and movement 'E'.
					this.oPers.Sentencia = "select arc_nombre from b2b_archivo where arc_nombre = '" + TextoSql(Archivo.Trim()) + "' and Arc_num_orden= '"+TextoSql(DOCIDE) +"'";
					dstsd = oPers.Muestra(Tran, Conn);
					if (dstsd.Tables[0].Rows.Count > 0)
					{
						Sinserta = "declare @maxId numeric;select @maxId=isnull(MAX(Id_b2b_archivo),0) from b2b_archivo where Arc_nombre = '" + TextoSql(Archivo.Trim()) + "' and Arc_num_orden= '" + TextoSql(DOCIDE) + "' ";
						Sinserta = Sinserta + "update b2b_archivo set id_estatus='C' , Arc_fecha = getdate(), arc_num_orden = '" + TextoSql(DOCIDE) + "' ";
						Sinserta = Sinserta + " where Id_b2b_archivo = @maxId ";
						Bitacora(Sinserta);
						this.oPers.Sentencia = Sinserta;
						oPers.Muestra(Tran, Conn);
					}
					else
					{
						Sinserta = "declare @maxId numeric;select @maxId=isnull(MAX(Id_b2b_archivo),0)+1 from b2b_archivo;";
						Sinserta = Sinserta + "insert into b2b_archivo (";
						Sinserta = Sinserta + "Id_b2b_archivo,Arc_nombre,Id_estatus,Arc_fecha,Arc_movimiento,";
						Sinserta = Sinserta + "Arc_monitor_web,Arc_num_orden) ";
						Sinserta = Sinserta + "values(@maxId,'";
						Sinserta = Sinserta + TextoSql(Archivo.Trim()) + "','C',getdate(),'E','','";
						Sinserta = Sinserta + TextoSql(DOCIDE) + "' ";
						Sinserta = Sinserta + ")";
						Bitacora(Sinserta);
						this.oPers.Sentencia = Sinserta;
						oPers.Muestra(Tran, Conn);
					}
				}
				else
				{
					// Rejected items are recorded only on this exception path, using status 'D'
					// instead of 'C' but the same update-or-insert logic.
					if (hayerrores)
					{
						this.oPers.Sentencia = "select arc_nombre from b2b_archivo where arc_nombre = '" + TextoSql(Archivo.Trim()) + "' and Arc_num_orden= '" + TextoSql(DOCIDE) + "'";
						dstsd = oPers.Muestra(Tran, Conn);
						if (dstsd.Tables[0].Rows.Count > 0)
						{
							Sinserta = "declare @maxId numeric;select @maxId=isnull(MAX(Id_b2b_archivo),0) from b2b_archivo where Arc_nombre = '" + TextoSql(Archivo.Trim()) + "' and Arc_num_orden= '" + TextoSql(DOCIDE) + "' ";
							Sinserta = Sinserta + "update b2b_archivo set id_estatus='D' , Arc_fecha = getdate(), arc_num_orden = '" + TextoSql(DOCIDE) + "' ";
							Sinserta = Sinserta + " where Id_b2b_archivo = @maxId ";
							Bitacora(Sinserta);
							this.oPers.Sentencia = Sinserta;
							oPers.Muestra(Tran, Conn);
						}
						else
						{
							Sinserta = "declare @maxId numeric;select @maxId=isnull(MAX(Id_b2b_archivo),0)+1 from b2b_archivo;";
							Sinserta = Sinserta + "insert into b2b_archivo (";
							Sinserta = Sinserta + "Id_b2b_archivo,Arc_nombre,Id_estatus,Arc_fecha,Arc_movimiento,";
							Sinserta = Sinserta + "Arc_monitor_web,Arc_num_orden) ";
							Sinserta = Sinserta + "values(@maxId,'";
							Sinserta = Sinserta + TextoSql(Archivo.Trim()) + "','D',getdate(),'E','','";
							Sinserta = Sinserta + TextoSql(DOCIDE) + "' ";
							Sinserta = Sinserta + ")";
							Bitacora(Sinserta);
							this.oPers.Sentencia = Sinserta;
							oPers.Muestra(Tran, Conn);
						}
					}
				}
				
				// Sends the error message, then commits so the status rows survive. The method
				// still returns false.
				this.EnviaMensaje(this.Archivo, mensajes, Conn, Tran);
				if (Tran != null) Tran.Commit();
			}
			finally
			{
				// Runs on every path, including the early returns, so the connection is always
				// closed.
				if (Conn != null) Conn.Close();
			}
			return resultado;
		}
		
		#endregion
		
	}
}
