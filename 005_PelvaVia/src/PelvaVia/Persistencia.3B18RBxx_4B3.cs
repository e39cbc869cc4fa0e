/*
 * Processes one inbound 4B3 file end to end inside a single database transaction. Proc4B3 fetches
 * the file and reads folder paths from a parameter table. It has CallTraduction turn the XML into
 * a pipe-delimited text file, then reads that file line by line. Header-type records are buffered
 * in locals; each COP record adds a detail row, and the first one also inserts the header. A
 * stored procedure then checks the document, which may trigger a 3B3 cancel, before the commit.
 * linea_truncada holds the last step reached and is appended to any exception message.
 * Genera_3b18_RBxx separately writes a RosettaNet ShippingDocumentationNotification root element
 * through an XmlWriter.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using ATEB.Traductor;
using System.Xml;

namespace PelvaVia
{
    public partial class Persistencia : clsFHL_LecturaXML
    {


        #region "PROCEDIMIENTOS"
        /// <summary>
        /// Writes one root element with XmlWriter: the start tag, a run of attributes holding
        /// RosettaNet schema and code-list URNs under short prefix names, two trailing values, then
        /// the end tag. Leaving the using block disposes the writer, which flushes the output.
        /// </summary>
        private bool Genera_3b18_RBxx()
        {
            bool s = false;

            // Passed to XmlWriter.Create(string), which takes this value as the output file path.
            string Xml = "";

            // Create an XML document/writer.
            using (XmlWriter writer = XmlWriter.Create(Xml))
            {

                // Every attribute call below must stay between this start tag and WriteEndElement,
                // or XmlWriter has no open element to attach them to.
                writer.WriteStartElement("ShippingDocumentationNotification");
                writer.WriteAttributeString("xmlns", "urn:rosettanet:specification:interchange:ShippingDocumentationNotification:xsd:schema:02.04");
                writer.WriteAttributeString("dacc", "urn:rosettanet:specification:domain:Procurement:AccountClassification:xsd:codelist:01.03");
                writer.WriteAttributeString("dbpq", "urn:rosettanet:specification:domain:Procurement:BookPriceQualifier:xsd:codelist:01.04");
                writer.WriteAttributeString("dccc", "urn:rosettanet:specification:domain:Procurement:CreditCardClassification:xsd:codelist:01.03");
                writer.WriteAttributeString("dcrt", "urn:rosettanet:specification:domain:Procurement:CustomerType:xsd:codelist:01.03");
                writer.WriteAttributeString("dcsp", "urn:rosettanet:specification:domain:Logistics:ContainerSpecification:xsd:codelist:01.01");
                writer.WriteAttributeString("dcst", "urn:rosettanet:specification:domain:Logistics:CustomsType:xsd:codelist:01.03");
                writer.WriteAttributeString("dfe", "urn:rosettanet:specification:domain:Procurement:ForecastEvent:xsd:codelist:01.03");
                writer.WriteAttributeString("dfpt", "urn:rosettanet:specification:domain:Logistics:FreightPaymentTerms:xsd:codelist:01.03");
                writer.WriteAttributeString("dfrt", "urn:rosettanet:specification:domain:Procurement:ForecastReferenceType:xsd:codelist:01.03");
                writer.WriteAttributeString("dft", "urn:rosettanet:specification:domain:Procurement:FinanceTerms:xsd:codelist:01.03");
                writer.WriteAttributeString("dic", "urn:rosettanet:specification:domain:Logistics:Incoterms:xsd:codelist:01.03");
                writer.WriteAttributeString("dict", "urn:rosettanet:specification:domain:Procurement:InvoiceChargeType:xsd:codelist:01.02");
                writer.WriteAttributeString("dit", "urn:rosettanet:specification:domain:Procurement:InventoryType:xsd:codelist:01.03");
                writer.WriteAttributeString("dl", "urn:rosettanet:specification:domain:Logistics:xsd:schema:02.07");
                writer.WriteAttributeString("dldr", "urn:rosettanet:specification:domain:Logistics:LotDiscrepancyReason:xsd:codelist:01.03");
                writer.WriteAttributeString("dltcc", "urn:rosettanet:specification:domain:Procurement:LeadTimeClassificationCode:xsd:codelist:01.03");
                writer.WriteAttributeString("dnecc", "urn:rosettanet:specification:domain:Logistics:NationalExportControlClassification:xsd:codelist:01.03");
                writer.WriteAttributeString("doa", "urn:rosettanet:specification:domain:Procurement:OrderAdmin:xsd:codelist:01.03");
                writer.WriteAttributeString("dp", "urn:rosettanet:specification:domain:Procurement:xsd:schema:02.05");
                writer.WriteAttributeString("dpc", "urn:rosettanet:specification:domain:Procurement:PaymentCondition:xsd:codelist:01.03");
                writer.WriteAttributeString("dpcm", "urn:rosettanet:specification:domain:Procurement:PurchaseMethod:xsd:codelist:01.03");
                writer.WriteAttributeString("dpiac", "urn:rosettanet:specification:domain:Logistics:PortIdentifierAuthorityCode:xsd:codelist:01.03");
                writer.WriteAttributeString("dpsr", "urn:rosettanet:specification:domain:Procurement:ProductSubstitutionReason:xsd:codelist:01.03");
                writer.WriteAttributeString("dpts", "urn:rosettanet:specification:domain:Procurement:PaymentTerms:xsd:codelist:01.03");
                writer.WriteAttributeString("dptt", "urn:rosettanet:specification:domain:Logistics:PortType:xsd:codelist:01.03");
                writer.WriteAttributeString("drl", "urn:rosettanet:specification:domain:Logistics:RouteLocation:xsd:codelist:01.03");
                writer.WriteAttributeString("drlc", "urn:rosettanet:specification:domain:Logistics:ReturnLabelCode:xsd:codelist:01.03");
                writer.WriteAttributeString("dscd", "urn:rosettanet:specification:domain:Logistics:ShipmentChangeDisposition:xsd:codelist:01.03");
                writer.WriteAttributeString("dsd", "urn:rosettanet:specification:domain:Logistics:ShippingDocument:xsd:codelist:01.02");
                writer.WriteAttributeString("dsdc", "urn:rosettanet:specification:domain:Logistics:ShipDateCode:xsd:codelist:01.03");
                writer.WriteAttributeString("dsfr", "urn:rosettanet:specification:domain:Procurement:SpecialFulfillmentRequest:xsd:codelist:01.03");
                writer.WriteAttributeString("dsh", "urn:rosettanet:specification:domain:Procurement:SpecialHandling:xsd:codelist:01.03");
                writer.WriteAttributeString("dslt", "urn:rosettanet:specification:domain:Procurement:SaleType:xsd:codelist:01.03");
                writer.WriteAttributeString("dsm", "urn:rosettanet:specification:domain:Logistics:ShipmentMode:xsd:codelist:01.05");
                writer.WriteAttributeString("dst", "urn:rosettanet:specification:domain:Procurement:ShipmentTerms:xsd:codelist:01.03");
                writer.WriteAttributeString("dte", "urn:rosettanet:specification:domain:Procurement:TransportEvent:xsd:codelist:01.03");
                writer.WriteAttributeString("dtec", "urn:rosettanet:specification:domain:Procurement:TaxExemptionCode:xsd:codelist:01.03");
                writer.WriteAttributeString("dtq", "urn:rosettanet:specification:domain:Procurement:TotalQualifier:xsd:codelist:01.03");
                writer.WriteAttributeString("dtrt", "urn:rosettanet:specification:domain:Logistics:TrackingReferenceType:xsd:codelist:01.06");
                writer.WriteAttributeString("dtt", "urn:rosettanet:specification:domain:Procurement:TransactionType:xsd:codelist:01.04");
                writer.WriteAttributeString("idt", "urn:rosettanet:specification:interchange:DeliveryType:xsd:codelist:01.00");
                writer.WriteAttributeString("rat", "urn:rosettanet:specification:domain:Shared:AmountType:xsd:codelist:01.01");
                writer.WriteAttributeString("rfob", "urn:rosettanet:specification:domain:Shared:FreeOnBoard:xsd:codelist:01.01");
                writer.WriteAttributeString("ri", "urn:rosettanet:specification:domain:Shared:Interval:xsd:codelist:01.01");

                writer.WriteAttributeString("rict", "urn:rosettanet:specification:domain:Shared:InvoiceChargeType:xsd:codelist:01.01");
                writer.WriteAttributeString("rmat", "urn:rosettanet:specification:domain:Shared:MonetaryAmountType:xsd:codelist:01.01");
                writer.WriteAttributeString("rpkt", "urn:rosettanet:specification:domain:Shared:PackageType:xsd:codelist:01.01");
                writer.WriteAttributeString("rpktc", "urn:rosettanet:specification:domain:Shared:PackageTypeCode:xsd:codelist:01.01");
                writer.WriteAttributeString("rpm", "urn:rosettanet:specification:domain:Shared:PaymentMethod:xsd:codelist:01.01");
                writer.WriteAttributeString("rpmt", "urn:rosettanet:specification:domain:Shared:PaymentType:xsd:codelist:01.01");
                writer.WriteAttributeString("rptc", "urn:rosettanet:specification:domain:Shared:PricingTypeCode:xsd:codelist:01.02");
                writer.WriteAttributeString("rrt", "urn:rosettanet:specification:domain:Shared:RateType:xsd:codelist:01.01");
                writer.WriteAttributeString("rssl", "urn:rosettanet:specification:domain:Shared:ShippingServiceLevel:xsd:codelist:01.01");

                writer.WriteAttributeString("rwtc", "urn:rosettanet:specification:domain:Shared:WarrantyType:xsd:codelist:01.01");
                writer.WriteAttributeString("sft", "urn:rosettanet:specification:system:TPIRFileType:xsd:codelist:01.01");
                writer.WriteAttributeString("sha", "urn:rosettanet:specification:domain:Shared:xsd:schema:01.04");
                writer.WriteAttributeString("ssdh", "urn:rosettanet:specification:system:StandardDocumentHeader:xsd:schema:01.10");
                writer.WriteAttributeString("st", "http://www.ascc.net/xml/schematron");
                writer.WriteAttributeString("uat", "urn:rosettanet:specification:universal:AbstractType:xsd:schema:01.02");
                writer.WriteAttributeString("uc", "urn:rosettanet:specification:universal:Country:xsd:codelist:01.02");

                writer.WriteAttributeString("uci", "urn:rosettanet:specification:universal:ContactInformation:xsd:schema:01.02");
                writer.WriteAttributeString("ucr", "urn:rosettanet:specification:universal:Currency:xsd:codelist:01.02");
                writer.WriteAttributeString("ucs", "urn:rosettanet:specification:universal:CountrySubdivision:xsd:codelist:01.02");
                writer.WriteAttributeString("ud", "urn:rosettanet:specification:universal:Dates:xsd:schema:01.03");
                writer.WriteAttributeString("udc", "urn:rosettanet:specification:universal:Document:xsd:schema:01.03");
                writer.WriteAttributeString("udct", "urn:rosettanet:specification:universal:DocumentType:xsd:codelist:01.04");
                writer.WriteAttributeString("udt", "urn:rosettanet:specification:universal:DataType:xsd:schema:01.03");
                writer.WriteAttributeString("ulc", "urn:rosettanet:specification:universal:Locations:xsd:schema:01.03");
                writer.WriteAttributeString("ume", "urn:rosettanet:specification:universal:MonetaryExpression:xsd:schema:01.02");
                writer.WriteAttributeString("umtq", "urn:rosettanet:specification:universal:MimeTypeQualifier:xsd:codelist:01.02");

                writer.WriteAttributeString("upd", "urn:rosettanet:specification:universal:PhysicalDimension:xsd:schema:01.03");
                writer.WriteAttributeString("updi", "urn:rosettanet:specification:universal:ProductIdentification:xsd:schema:01.03");
                writer.WriteAttributeString("upi", "urn:rosettanet:specification:universal:PartnerIdentification:xsd:schema:01.07");
                writer.WriteAttributeString("upri", "urn:rosettanet:specification:universal:ProcessRoleIdentifier:xsd:codelist:01.04");
                writer.WriteAttributeString("ul", "urn:rosettanet:specification:universal:Language:xsd:codelist:01.02");
                writer.WriteAttributeString("urss", "urn:rosettanet:specification:system:xml:1.0");
                writer.WriteAttributeString("utt", "urn:rosettanet:specification:universal:TaxType:xsd:codelist:01.02");
                writer.WriteAttributeString("uuom", "urn:rosettanet:specification:universal:UnitOfMeasure:xsd:codelist:01.02");
                writer.WriteAttributeString("uwt", "urn:rosettanet:specification:universal:WeightType:xsd:codelist:01.01");
                writer.WriteAttributeString("xs", "http://www.w3.org/2001/XMLSchema");
                writer.WriteAttributeString("xsi", "http://www.w3.org/2001/XMLSchema-instance");

                // Attributes must be written before any text content of the element; after
                // WriteString, XmlWriter no longer accepts attributes for it.
                writer.WriteAttributeString("year", "1990");
                writer.WriteString("99");

                writer.WriteEndElement();
            }
            return s;
        }
        /// <summary>
        /// Makes a value usable inside a single-quoted SQL literal by doubling every apostrophe, so
        /// "a'b" becomes "a''b". A null input gives null, which C# string concatenation turns into
        /// an empty string between the quotes.
        /// </summary>
        private static string Literal(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }
        #endregion
        /// <summary>
        /// Returns true only after the stored procedure check passes and the transaction commits.
        /// Failures before the parsing loop roll back and return false directly. Failures inside
        /// the try block roll back, send a message built from the exception text and the last step
        /// reached, and return false.
        /// </summary>
        public bool Proc4B3()
        {

            // This transaction is passed to every Muestra, GuardaCab, GuardaDet and EnviaMensaje
            // call, so all inserts, the stored procedure call and the notification messages commit
            // or roll back together.
            IDbTransaction tran = null;
            int cont = 0;

            string sCad;

            // The connection string combines the Servidor and BaseDatos members with the
            // UsuarioBaseDatos and ContrasenaBaseDatos app settings, each inside single quotes.
            IDbConnection oConex = new SqlConnection(@"server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + BaseDatos + "'");

            oConex.Open();

            tran = oConex.BeginTransaction();
            // linea_truncada serves as a progress breadcrumb: each step overwrites it. The catch
            // block appends it to the exception message, so the message shows the last step that
            // finished.
            linea_truncada = "Obtendra el archivo: " + Archivo + " para procesar";

            // The file must be obtained before anything else. On failure, the breadcrumb is
            // extended into the error text and sent through EnviaMensaje while the transaction is
            // still open, then rolled back.
            if (!ObtieneArchivoaProcesar(Archivo))
            {
                linea_truncada = linea_truncada + "No copio el archivo: "
                    + Archivo + " para procesar, por ";
                mensajes = linea_truncada;

                EnviaMensaje(Archivo, mensajes, oConex, tran);
                //finaliza transaccion
                tran.Rollback();
                oConex.Close();
                tran = null;
                oConex = null;
                return false;
            }

            linea_truncada = "Copio el archivo: " + Archivo + " para procesar";


            //############################################################################
            //Lee archivo

            oPers.BaseDatos = this.BaseDatos;
            // oPers executes whatever statement is in Sentencia, so it gets the same server and
            // database this object uses.
            oPers.Servidor = this.Servidor;

            bool bSW = false;
            DataSet ds = null;

            #region Obtencion de parametros
            //Parametro de ruta destino para archivo xml
            oPers.Sentencia = "Select pag_valor from fh_gestion..FH_gestionparametro where pag_parametro= 'ID_b2b_rcv' ";
            // Rows[0] is read without a count check, and these lookups sit outside the try block.
            // A missing parameter row raises an exception that the catch below does not handle.
            DataSet dsB2BPath = oPers.Muestra(tran, oConex);
            // Folder holding the received XML file; the translator reads its input from here.
            ruta_archivos_xml = dsB2BPath.Tables[0].Rows[0][0].ToString().Trim();

            oPers.Sentencia = "Select pag_valor from fh_gestion..FH_gestionparametro where pag_parametro= 'ID_b2b_in' ";
            dsB2BPath = oPers.Muestra(tran, oConex);
            // Folder where the translator writes its text output; this file is read back below.
            ruta_destino_txt = dsB2BPath.Tables[0].Rows[0][0].ToString().Trim();
            #endregion

            CallTraduction oTraductor = new CallTraduction();

            oTraductor.MapsPath = @"C:\proyectos\Calranex\Maps\CALRANEX";
            // The output name is the input name with every "xml" replaced by "txt", so "a.xml"
            // becomes "a.txt" in the ruta_destino_txt folder.
            oTraductor.FileNameResponse = ruta_destino_txt.Trim() + @"\" + Archivo.Replace("xml", "txt");


            // Translates the received XML with the map folder set above and the document type
            // "4B3". The resulting text file at FileNameResponse is what the loop below parses.
            if (oTraductor.RunTraduction("CALRANEX", "MiviTec", "4B3", ruta_archivos_xml.Trim() + @"\" + Archivo) == false)
            {
                linea_truncada = "Error al traducir el archivo xml";
                EnviaMensaje(Archivo, linea_truncada, oConex, tran);
                tran.Rollback();
                oConex.Close();
                return false;
            }

            #region "Declaracion de variables"
            // Counts header inserts attempted. Because it becomes 1 after the first COP line, the
            // header is inserted at most once per file.
            int id = 0;
            // Holds the outcome of the most recent COP line only: true when that line's detail row
            // was saved.
            bool booDET = false;
            // Stays true once any detail insert fails, even if later lines succeed, so a single
            // failure forces the rollback after the loop.
            bool booErrDet = false;
            // variables campos planos
            bool bCabGuardada = false;
            // Fields from the non-COP records are kept here until the first COP line uses them to
            // build the header. Their values at that moment are what gets stored.
            string DOC_FunOnCode = "", DOC_DocId = "", DOC_DocDateTime = "", DOC_ReqId = "", DOC_ReqDate = "", DOC_DocRegId = "", DOC_PipId = "";
            string F_RClassCode = "", F_RRegId = "", F_RPartnerId = "";
            string F_RChainCode = "", F_RPartnerCode = "", F_RContactName = "", F_REmail = "", F_RTelephone = "";
            string T_RClassCode = "", T_RRegId = "", T_RPartnerId = "";
            string T_RChainCode = "", T_RPartnerCode = "", T_RContactName = "", T_REmail = "", T_RTelephone = "";
            string CP_RegId = "", CP_PartnerReference = "", CP_ClassCode = "", CP_PartnerName = "", CP_PartnerBusiness = "";
            string CP_LocationCode = "", CP_Location = "";
            string CON_RegId = "", CON_DocReference = "", CON_DocIdentifier = "", CON_DocGeneration = "";
            string COP_RegId = "", COP_LineNumber = "", COP_ProductIdentification = "", COP_ProductIdentifier = "", COP_Descr = "", COP_Unit = "", COP_Consumption = "", COP_ConsumptionDate = "", COP_ProductQty = "";
            string COP_GlobalInventory = "", COP_InventoryQty = "";
            #endregion
            try
            {
                linea_truncada = "Entro a base de Datos para obtener la carpeta origen";
                // Reads the ID_b2b_in parameter again; CarpetaOrigen is set only when a row comes
                // back and is not used further in this method.
                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_in'";
                ds = oPers.Muestra(tran, oConex);
                linea_truncada = "Se realizo primer Query de parametro";
                if (ds.Tables[0].Rows.Count > 0)
                {
                    CarpetaOrigen = ds.Tables[0].Rows[0][0].ToString().Trim();
                }

                string Destino = oTraductor.FileNameResponse;
                linea_truncada = "Obtuvo el parametro de carpeta y nombre de archivo";
                // The reader is closed after the loop only on the normal path; if an exception is
                // thrown mid-loop, the catch block does not close it.
                StreamReader Lectura = File.OpenText(Destino);
                linea_truncada = "Abrio el Archivo";
                string sLinea = null;
                while ((sLinea = Lectura.ReadLine()) != null)
                {

                    // Each line is one record: the first pipe-separated field is the record tag
                    // and the rest are its values in fixed order. A line with fewer fields than a
                    // case reads throws IndexOutOfRangeException, which the catch handles.
                    string[] fila = sLinea.Split('|');

                    // Lines whose tag matches no case are skipped silently.
                    switch (fila[0])
                    {

                        //Lectura del documento 4b3
                        case "DOC":
                            // Index 0 is the tag itself, so every *RegId field stores the tag
                            // text, here "DOC", while the data values start at index 1.
                            DOC_DocRegId = fila[0];
                            DOC_PipId = fila[1];
                            DOC_FunOnCode = fila[2];
                            DOC_DocId = fila[3];
                            DOC_DocDateTime = fila[4];
                            DOC_ReqId = fila[5];
                            DOC_ReqDate = fila[6];
                            linea_truncada = "Paso el Bloque de DOC";
                            break;
                        //lectura de datos del origen
                        case "F_R":

                            F_RRegId = fila[0];
                            F_RClassCode = fila[1];
                            F_RPartnerId = fila[2];
                            F_RChainCode = fila[3];
                            F_RPartnerCode = fila[4];
                            F_RContactName = fila[5];
                            F_REmail = fila[6];
                            F_RTelephone = fila[7];
                            linea_truncada = "Paso el Bloque de F_R";
                            break;
                        //Lectura del bloque de destino
                        case "T_R":
                            T_RRegId = fila[0];
                            T_RClassCode = fila[1];
                            T_RPartnerId = fila[2];
                            T_RChainCode = fila[3];
                            T_RPartnerCode = fila[4];
                            T_RContactName = fila[5];
                            T_REmail = fila[6];
                            T_RTelephone = fila[7];
                            linea_truncada = "Paso el Bloque de T_R";
                            break;
                        case "CP_":
                            CP_RegId = fila[0];
                            CP_PartnerReference = fila[1];
                            CP_ClassCode = fila[2];
                            CP_PartnerName = fila[3];
                            CP_PartnerBusiness = fila[4];
                            CP_LocationCode = fila[5];
                            CP_Location = fila[6];
                            linea_truncada = "Paso el Bloque de CP_";
                            break;
                        case "CON":
                            CON_RegId = fila[0];
                            CON_DocReference = fila[1];
                            CON_DocIdentifier = fila[2];
                            CON_DocGeneration = fila[3];
                            linea_truncada = "Paso el Bloque de CON";
                            break;
                        // A COP line is one detail row. The header records (DOC, F_R, T_R, CP_,
                        // CON) must appear before the first COP line, or the header is built from
                        // empty strings.
                        case "COP":
                            COP_RegId = fila[0];
                            COP_LineNumber = fila[1];
                            COP_ProductIdentification = fila[2];
                            COP_ProductIdentifier = fila[3];
                            COP_Descr = fila[4];
                            COP_Unit = fila[5];
                            COP_Consumption = fila[6];
                            COP_ConsumptionDate = fila[7];
                            COP_ProductQty = fila[8];
                            COP_GlobalInventory = fila[9];
                            COP_InventoryQty = fila[10];
                            linea_truncada = "Paso el Bloque de COP";
                            // Only the first COP line builds and saves the header; later lines
                            // skip straight to the detail insert.
                            if (id == 0)
                            {
                                linea_truncada = "Esta Armando el Query con datos de archivo";
                                //Armado del Query de Insertado de la Cabecera
                                Sinserta = @"declare @max numeric;select @max=isnull(MAX(Id_B2B_4B3_Cab),0)+1 from B2B_4B3CAB;insert into B2B_4B3CAB (";
                                Sinserta = Sinserta + @"Id_B2B_4B3_Cab,C4B3_DocRegId,C4B3_DocPipId,C4B3_DocFunCode,C4B3_DocDocId,C4B3_DocDateTime,C4B3_DocReqId,C4B3_DocReqDate,";
                                Sinserta = Sinserta + @"C4B3_F_RRegId,C4B3_F_RClassCode,C4B3_F_RPartnerId,C4B3_F_RChainCode,C4B3_F_RPartnerCode,C4B3_F_RContactName,C4B3_F_REmail,";
                                Sinserta = Sinserta + @"C4B3_F_RTelephone,C4B3_T_RRegId,C4B3_T_RClassCode,C4B3_T_RPartnerId,C4B3_T_RChainCode,C4B3_T_RPartnerCode,C4B3_T_RContactName,";
                                Sinserta = Sinserta + @"C4B3_T_REmail,C4B3_T_RTelephone,C4B3_CP_RegId,C4B3_CP_PartnerReference,C4B3_CP_ClassCode,C4B3_CP_PartnerName,C4B3_CP_PartnerBusiness,";
                                Sinserta = Sinserta + @"C4B3_CP_LocationCode,C4B3_CP_Location,C4B3_CONRegId,C4B3_CONDocumentReference,C4B3_CONDocumentIdentifier,C4B3_CONDocumentGeneration,C4B3_Archivo )";
                                Sinserta = Sinserta + @" values( ";
                                // Date fields are reformatted by position: replace every "T" with
                                // a space, keep 15 characters, then insert colons at 11 and 14. So
                                // yyyyMMddTHHmmss becomes yyyyMMdd HH:mm:ss. Input shorter than 15
                                // characters makes Substring throw.
                                Sinserta = Sinserta + @"@max,'" + Literal(DOC_DocRegId) + "','" + Literal(DOC_PipId) + "','" + Literal(DOC_FunOnCode) + "','" + Literal(DOC_DocId) + "','" + Literal(DOC_DocDateTime.ToString().Replace("T", " ").Substring(0, 15).Insert(11, ":").Insert(14, ":")) + "','";
                                Sinserta = Sinserta + Literal(DOC_ReqId) + "','" + Literal(DOC_ReqDate) + "','";
                                Sinserta = Sinserta + Literal(F_RRegId) + "','" + Literal(F_RClassCode) + "','" + Literal(F_RPartnerId) + "','";
                                Sinserta = Sinserta + Literal(F_RChainCode) + "','" + Literal(F_RPartnerCode) + "','" + Literal(F_RContactName) + "','";
                                Sinserta = Sinserta + Literal(F_REmail) + "','" + Literal(F_RTelephone) + "','";
                                Sinserta = Sinserta + Literal(T_RRegId) + "','" + Literal(T_RClassCode) + "','" + Literal(T_RPartnerId) + "','";
                                Sinserta = Sinserta + Literal(T_RChainCode) + "','" + Literal(T_RPartnerCode) + "','" + Literal(T_RContactName) + "','";
                                Sinserta = Sinserta + Literal(T_REmail) + "','" + Literal(T_RTelephone) + "','";
                                Sinserta = Sinserta + Literal(CP_RegId) + "','" + Literal(CP_PartnerReference) + "','" + Literal(CP_ClassCode) + "','";
                                Sinserta = Sinserta + Literal(CP_PartnerName) + "','" + Literal(CP_PartnerBusiness) + "','";
                                Sinserta = Sinserta + Literal(CP_LocationCode) + "','" + Literal(CP_Location) + "','";
                                // CON_DocGeneration gets the same date reshaping. If no CON line
                                // came before the first COP line, it is still empty and Substring
                                // throws here, which sends control to the catch. Destino, the
                                // translated text file path, is stored as the file name.
                                Sinserta = Sinserta + Literal(CON_RegId) + "','" + Literal(CON_DocReference) + "','" + Literal(CON_DocIdentifier) + "','" + Literal(CON_DocGeneration.ToString().Replace("T", " ").Substring(0, 15).Insert(11, ":").Insert(14, ":")) + "','" + Literal(Destino) + "'";
                                Sinserta = Sinserta + @")";
                                linea_truncada = "Armo el Query con los Datos del Archivo";

                                // The assembled statement goes through
                                // ReemplazaCaractersNoPermitidos before being set as Sentencia, so
                                // that routine sees the whole SQL text, quotes and keywords
                                // included.
                                oPers.Sentencia = ReemplazaCaractersNoPermitidos(Sinserta);

                                // If the header insert fails, bCabGuardada stays false, but id is
                                // still incremented, so no retry happens. Every COP line then sets
                                // booDET to false, and the file is rolled back after the loop.
                                if (oPers.GuardaCab(oConex, tran) == true)
                                {
                                    bCabGuardada = true;
                                }
                                linea_truncada = "Paso Correctamente el Query de Insertado de Cabecera";
                                id++;
                            }
                            // Detail rows are written only when the header was saved in this run.
                            if (bCabGuardada == true)
                            {
                                linea_truncada = "Entro a Armar el Query con datos del Detalle";
                                //Armado del Query de Insertado del Detalle
                                Sinserta = @"declare @maxcab numeric;select @maxcab=isnull(MAX(Id_B2B_4B3_CAB),0) from B2B_4B3CAB;";
                                // The detail key is MAX+1, or 1 for an empty table, by the same
                                // isnull rule as the header.
                                Sinserta = Sinserta + @"declare @maxdet numeric;select @maxdet=isnull(MAX(Id_B2B_4B3_det),0)+1 from B2B_4B3det;insert into B2B_4B3DET (";
                                Sinserta = Sinserta + @"id_b2b_4B3_det,id_b2b_4B3_cab,";
                                Sinserta = Sinserta + @"D4B3_COPRegId,D4B3_COPLineNumber,D4B3_COPProductIdentification,";
                                Sinserta = Sinserta + @"D4B3_COPProductIdentifier,D4B3_COPDescription,D4B3_COPUnit,D4B3_COPConsumption,";
                                Sinserta = Sinserta + @"D4B3_COPConsumptionDate,D4B3_COPProductQuantity,";
                                Sinserta = Sinserta + @"D4B3_COPGlobalInventory,D4B3_COPInventoryQuantity )";
                                Sinserta = Sinserta + @"values(@maxdet,@maxcab,'";
                                Sinserta = Sinserta + Literal(COP_RegId) + "','" + Literal(COP_LineNumber) + "','";
                                Sinserta = Sinserta + Literal(COP_ProductIdentification) + "','" + Literal(COP_ProductIdentifier) + "','" + Literal(COP_Descr) + "','";
                                // COP_ConsumptionDate is reshaped to yyyyMMdd HH:mm:ss with the
                                // same position-based steps as the header dates.
                                Sinserta = Sinserta + Literal(COP_Unit) + "','" + Literal(COP_Consumption) + "','" + Literal(COP_ConsumptionDate.Replace("T", " ").Substring(0, 15).Insert(11, ":").Insert(14, ":")) + "','" + Literal(COP_ProductQty) + "','";
                                Sinserta = Sinserta + Literal(COP_GlobalInventory) + "','" + Literal(COP_InventoryQty) + "'";
                                Sinserta = Sinserta + @")";

                                linea_truncada = "Paso el armado de datos del Detalle";

                                oPers.Sentencia = ReemplazaCaractersNoPermitidos(Sinserta);

                                // A failed detail insert does not stop the loop. It marks
                                // booErrDet and parsing continues, so the rollback happens only
                                // after every line has been read.
                                if (oPers.GuardaDet(oConex, tran) == false)
                                {
                                    booDET = false;
                                    booErrDet = true;
                                }
                                else
                                {
                                    booDET = true;
                                    cont = 0;
                                    linea_truncada = "Paso correctamente el insertado del Detalle";
                                }
                            }
                            else
                            {
                                booDET = false;
                            }

                            break;
                    }
                }
                Lectura.Close();

                // Rolls back when no detail row was saved: no COP lines, a failed header, or a
                // failed last line. It also rolls back when any earlier detail failed. This path
                // returns false without calling EnviaMensaje.
                if (booDET == false || booErrDet)
                {
                    tran.Rollback();
                    oConex.Close();
                    return false;
                }
                linea_truncada = "Entrara a ejecutar el Sp_B2B4B3";
                #region "SP_B2B_4B3"
                //Verificar,almacenar y consumir desde BD
                oPers.Sentencia = "declare @resultado int; execute @resultado=Sp_B2B4B3 '" + CON_DocIdentifier.Replace("'", "''") + "'," + Entidad + ";select @resultado";
                ds = oPers.Muestra(tran, oConex);
                // With zero result sets the code skips this check entirely and goes on to the
                // success message and commit.
                if (ds.Tables.Count > 0)
                {
                    // Two result sets mean the procedure returned its own rows first, so the
                    // return code is in the second table; with one table it is in the first.
                    if (ds.Tables.Count == 2)
                    {
                        // Return code "100" asks for a 3B3 cancel document for this
                        // CON_DocIdentifier. Producing it is required: if Genera3b3_4b3 fails, the
                        // throw sends control to the catch and rolls everything back.
                        if (ds.Tables[1].Rows[0][0].ToString().Trim() == "100")
                        {
                            bool bCan = false;
                            if (Genera3b3_4b3(CON_DocIdentifier, "SSG", ref bCan, oConex, tran) == true)
                            {
                                linea_truncada = "Genero archivo del 3b3 CANCEL correctamente ";
                                Bitacora(linea_truncada);
                                bSW = true;
                            }
                            else
                            {
                                // Thrown with no message, so the text sent from the catch is just
                                // the default exception message plus the last breadcrumb, here the
                                // one set before the procedure call.
                                throw new InvalidOperationException();
                            }

                        }
                        else if (ds.Tables[1].Rows[0][0].ToString().Trim() == "0")
                        {
                        }
                        else
                        {
                            throw new InvalidOperationException();
                        }
                    }
                    else if (ds.Tables.Count == 1)
                    {
                        // Single-table case: only "0" is accepted; any other value is thrown to
                        // the catch block.
                        if (ds.Tables[0].Rows[0][0].ToString().Trim() == "0")
                        {
                        }
                        else
                        {
                            throw new InvalidOperationException();
                        }
                    }
                }
                #endregion

                linea_truncada = "Se recibio";
                // The receipt message is sent through the open transaction before the commit, so
                // it is saved only when the inserts are.
                EnviaMensaje(Archivo, linea_truncada, oConex, tran);
                bSW = true;
                // Commit happens only here, after parsing, every insert and the procedure check
                // have all succeeded.
                tran.Commit();
                oConex.Close();
                return bSW;
            }
            catch (Exception e)
            {
                // Rolling back first undoes the header, detail and procedure work. The message
                // that follows combines the exception text with the last breadcrumb, for example
                // an error on a bad date together with "Esta Armando el Query con datos de
                // archivo".
                tran.Rollback();
                // MensajeError gets the same text, so callers can read the reason after a false
                // return.
                mensajes = e.Message + "\n" + linea_truncada;
                bSW = false;
                MensajeError = mensajes;

                string sSubProceso = "4B3 Lectura de Archivo";

                EnviaMensaje(Archivo, mensajes, oConex, tran);
                oConex.Close();
            }
            return bSW;
        }
    }
}
