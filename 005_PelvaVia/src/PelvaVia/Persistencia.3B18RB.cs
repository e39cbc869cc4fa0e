/*
 * Converts an XML shipping documentation notification into a new XML file with the same root
 * element name. Values are read from the source and streamed through an XmlWriter into a fixed
 * element layout. The one method loads the source into an XmlDocument and registers XPath
 * prefixes. It then writes the output strictly in document order: a document header with receiver
 * and sender, header information, shipment information with the declarant, routing partners and
 * instructions, one block per shipment line item, and a closing document-type code. Most values
 * come from fixed child positions in the source tree; a few come from document-wide searches by
 * tag name or XPath. The result is a boolean, and progress and errors are passed to Bitacora.
 */
using System;
using System.Web;

using System.Data.OleDb;
using System.Data.SqlClient;
using System.Xml;
using System.IO;
using System.Net.Mail;
using System.Text;
using System.Security.Cryptography;



namespace PelvaVia
{
    public partial class Persistencia : clsFHL_LecturaXML
    {
        /// <summary>
        /// Returns true only when every write has run and the using block has closed the writer. An
        /// exception thrown inside the try is passed to Bitacora with its message and gives false.
        /// Loading the source and building the namespace table happen before the try, so an
        /// unreadable path or malformed source throws out of this method to the caller rather than
        /// returning false.
        /// </summary>
        private bool Genera_3b18_RB(string ArchivoOrigen, string ArchivoDestino, string Pais)
        {
            // Starts false and is set to true only after the writer has been disposed, so any
            // exception thrown while writing leaves it false.
            Boolean BLRet = false;
            // These three flags are set only inside the routing-partner loop. Each becomes true
            // when a copied partner's country code is MX, PE or BO and that partner's fifth child
            // reads SHT. They start false and nothing in this method sets them back to false.
            Boolean X3Pais = false;
            Boolean X3PaisMid = false;
            Boolean X3PaisBO = false;

            // Scratch value reused for every copied field. Each read overwrites it just before the
            // write that consumes it, so its content matters only between those two statements.
            string sImporte = "";
            //Leer archivo XML.
            XmlDocument myXMLDocument = new XmlDocument();
            // With no resolver, external DTDs or entities referenced by the source file are not
            // fetched while it loads.
            myXMLDocument.XmlResolver = null;
            // XmlDocument.PreserveWhitespace is false by default, so whitespace-only text between
            // elements is dropped on load. The positional ChildNodes indexes used below therefore
            // count elements, plus any comments or processing instructions the source contains;
            // one extra comment node shifts every index after it.
            myXMLDocument.Load(ArchivoOrigen);
            XmlNode _node = myXMLDocument.DocumentElement;
            // The manager is built on the document's own NameTable. Only SelectNodes and
            // SelectNodes/SelectSingleNode calls consult it; positional ChildNodes access and
            // GetElementsByTagName ignore it.
            XmlNamespaceManager _nsMgr = new XmlNamespaceManager(myXMLDocument.NameTable);

            // Every XPath query below writes an explicit prefix. XPath 1.0 in SelectNodes treats
            // an unprefixed name as having no namespace, whatever is registered under the empty
            // prefix here.
            _nsMgr.AddNamespace("", "urn:rosettanet:specification:interchange:ShippingDocumentationNotification:xsd:schema:02.07");
            _nsMgr.AddNamespace("dcsp", "urn:rosettanet:specification:domain:Logistics:ContainerSpecification:xsd:codelist:01.01");
            _nsMgr.AddNamespace("dcst", "urn:rosettanet:specification:domain:Logistics:CustomsType:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dfpt", "urn:rosettanet:specification:domain:Logistics:FreightPaymentTerms:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dic", "urn:rosettanet:specification:domain:Logistics:Incoterms:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dlit", "urn:rosettanet:specification:domain:Logistics:InstructionType:xsd:codelist:01.00");
            _nsMgr.AddNamespace("dldr", "urn:rosettanet:specification:domain:Logistics:LotDiscrepancyReason:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dnecc", "urn:rosettanet:specification:domain:Logistics:NationalExportControlClassification:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dpiac", "urn:rosettanet:specification:domain:Logistics:PortIdentifierAuthorityCode:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dptt", "urn:rosettanet:specification:domain:Logistics:PortType:xsd:codelist:01.03");
            _nsMgr.AddNamespace("drlc", "urn:rosettanet:specification:domain:Logistics:ReturnLabelCode:xsd:codelist:01.03");
            _nsMgr.AddNamespace("drl", "urn:rosettanet:specification:domain:Logistics:RouteLocation:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dsdc", "urn:rosettanet:specification:domain:Logistics:ShipDateCode:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dscd", "urn:rosettanet:specification:domain:Logistics:ShipmentChangeDisposition:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dsm", "urn:rosettanet:specification:domain:Logistics:ShipmentMode:xsd:codelist:01.05");
            _nsMgr.AddNamespace("dsd", "urn:rosettanet:specification:domain:Logistics:ShippingDocument:xsd:codelist:01.02");
            _nsMgr.AddNamespace("dtrt", "urn:rosettanet:specification:domain:Logistics:TrackingReferenceType:xsd:codelist:01.06");
            // XPath matching compares namespace URIs, not prefixes. A query such as
            // //dl:Instructions finds only source elements whose URI equals the one registered
            // here, version suffix included. The prefix the source file itself uses does not
            // matter for these queries.
            _nsMgr.AddNamespace("dl", "urn:rosettanet:specification:domain:Logistics:xsd:schema:02.22");
            _nsMgr.AddNamespace("dacc", "urn:rosettanet:specification:domain:Procurement:AccountClassification:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dat", "urn:rosettanet:specification:domain:Procurement:ActionType:xsd:codelist:01.04");
            _nsMgr.AddNamespace("dbpq", "urn:rosettanet:specification:domain:Procurement:BookPriceQualifier:xsd:codelist:01.04");
            _nsMgr.AddNamespace("dccc", "urn:rosettanet:specification:domain:Procurement:CreditCardClassification:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dcrt", "urn:rosettanet:specification:domain:Procurement:CustomerType:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dpdt", "urn:rosettanet:specification:domain:Procurement:DateType:xsd:codelist:01.00");
            _nsMgr.AddNamespace("dpe", "urn:rosettanet:specification:domain:Procurement:Event:xsd:codelist:01.00");
            _nsMgr.AddNamespace("dft", "urn:rosettanet:specification:domain:Procurement:FinanceTerms:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dfe", "urn:rosettanet:specification:domain:Procurement:ForecastEvent:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dfrt", "urn:rosettanet:specification:domain:Procurement:ForecastReferenceType:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dit", "urn:rosettanet:specification:domain:Procurement:InventoryType:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dltcc", "urn:rosettanet:specification:domain:Procurement:LeadTimeClassificationCode:xsd:codelist:01.03");
            _nsMgr.AddNamespace("doa", "urn:rosettanet:specification:domain:Procurement:OrderAdmin:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dpc", "urn:rosettanet:specification:domain:Procurement:PaymentCondition:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dpts", "urn:rosettanet:specification:domain:Procurement:PaymentTerms:xsd:codelist:01.04");
            _nsMgr.AddNamespace("dpsr", "urn:rosettanet:specification:domain:Procurement:ProductSubstitutionReason:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dpcm", "urn:rosettanet:specification:domain:Procurement:PurchaseMethod:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dr", "urn:rosettanet:specification:domain:Procurement:Response:xsd:codelist:01.04");
            _nsMgr.AddNamespace("dslt", "urn:rosettanet:specification:domain:Procurement:SaleType:xsd:codelist:01.04");
            _nsMgr.AddNamespace("dst", "urn:rosettanet:specification:domain:Procurement:ShipmentTerms:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dsfr", "urn:rosettanet:specification:domain:Procurement:SpecialFulfillmentRequest:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dsh", "urn:rosettanet:specification:domain:Procurement:SpecialHandling:xsd:codelist:01.04");
            _nsMgr.AddNamespace("dtec", "urn:rosettanet:specification:domain:Procurement:TaxExemptionCode:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dtq", "urn:rosettanet:specification:domain:Procurement:TotalQualifier:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dtt", "urn:rosettanet:specification:domain:Procurement:TransactionType:xsd:codelist:01.04");
            _nsMgr.AddNamespace("dte", "urn:rosettanet:specification:domain:Procurement:TransportEvent:xsd:codelist:01.03");
            _nsMgr.AddNamespace("dp", "urn:rosettanet:specification:domain:Procurement:xsd:schema:02.28");
            _nsMgr.AddNamespace("rat", "urn:rosettanet:specification:domain:Shared:AmountType:xsd:codelist:01.03");
            _nsMgr.AddNamespace("rfob", "urn:rosettanet:specification:domain:Shared:FreeOnBoard:xsd:codelist:01.01");
            _nsMgr.AddNamespace("ri", "urn:rosettanet:specification:domain:Shared:Interval:xsd:codelist:01.01");
            _nsMgr.AddNamespace("rict", "urn:rosettanet:specification:domain:Shared:InvoiceChargeType:xsd:codelist:01.02");
            _nsMgr.AddNamespace("rmat", "urn:rosettanet:specification:domain:Shared:MonetaryAmountType:xsd:codelist:01.01");
            _nsMgr.AddNamespace("rpkt", "urn:rosettanet:specification:domain:Shared:PackageType:xsd:codelist:01.01");
            _nsMgr.AddNamespace("rpktc", "urn:rosettanet:specification:domain:Shared:PackageTypeCode:xsd:codelist:01.01");
            _nsMgr.AddNamespace("rpm", "urn:rosettanet:specification:domain:Shared:PaymentMethod:xsd:codelist:01.02");
            _nsMgr.AddNamespace("rpmt", "urn:rosettanet:specification:domain:Shared:PaymentType:xsd:codelist:01.01");
            _nsMgr.AddNamespace("rptc", "urn:rosettanet:specification:domain:Shared:PricingTypeCode:xsd:codelist:01.04");
            _nsMgr.AddNamespace("rrt", "urn:rosettanet:specification:domain:Shared:RateType:xsd:codelist:01.01");
            _nsMgr.AddNamespace("rssl", "urn:rosettanet:specification:domain:Shared:ShippingServiceLevel:xsd:codelist:01.01");
            _nsMgr.AddNamespace("rwtc", "urn:rosettanet:specification:domain:Shared:WarrantyType:xsd:codelist:01.01");
            _nsMgr.AddNamespace("sha", "urn:rosettanet:specification:domain:Shared:xsd:schema:01.17");
            _nsMgr.AddNamespace("idt", "urn:rosettanet:specification:interchange:DeliveryType:xsd:codelist:01.00");
            _nsMgr.AddNamespace("ssdh", "urn:rosettanet:specification:system:StandardDocumentHeader:xsd:schema:01.23");
            _nsMgr.AddNamespace("sft", "urn:rosettanet:specification:system:TPIRFileType:xsd:codelist:01.01");
            _nsMgr.AddNamespace("uat", "urn:rosettanet:specification:universal:AbstractType:xsd:schema:01.02");
            _nsMgr.AddNamespace("uci", "urn:rosettanet:specification:universal:ContactInformation:xsd:schema:01.04");
            _nsMgr.AddNamespace("uc", "urn:rosettanet:specification:universal:Country:xsd:codelist:01.02");
            _nsMgr.AddNamespace("ucs", "urn:rosettanet:specification:universal:CountrySubdivision:xsd:codelist:01.02");
            _nsMgr.AddNamespace("ucr", "urn:rosettanet:specification:universal:Currency:xsd:codelist:01.03");
            _nsMgr.AddNamespace("udt", "urn:rosettanet:specification:universal:DataType:xsd:schema:01.04");
            _nsMgr.AddNamespace("ud", "urn:rosettanet:specification:universal:Dates:xsd:schema:01.03");
            _nsMgr.AddNamespace("udc", "urn:rosettanet:specification:universal:Document:xsd:schema:01.12");
            _nsMgr.AddNamespace("udct", "urn:rosettanet:specification:universal:DocumentType:xsd:codelist:01.13");
            _nsMgr.AddNamespace("ul", "urn:rosettanet:specification:universal:Language:xsd:codelist:01.02");
            _nsMgr.AddNamespace("ulc", "urn:rosettanet:specification:universal:Locations:xsd:schema:01.04");
            _nsMgr.AddNamespace("umtq", "urn:rosettanet:specification:universal:MimeTypeQualifier:xsd:codelist:01.02");
            _nsMgr.AddNamespace("ume", "urn:rosettanet:specification:universal:MonetaryExpression:xsd:schema:01.06");
            _nsMgr.AddNamespace("upi", "urn:rosettanet:specification:universal:PartnerIdentification:xsd:schema:01.16");
            _nsMgr.AddNamespace("upd", "urn:rosettanet:specification:universal:PhysicalDimension:xsd:schema:01.07");
            _nsMgr.AddNamespace("upri", "urn:rosettanet:specification:universal:ProcessRoleIdentifier:xsd:codelist:01.11");
            _nsMgr.AddNamespace("updi", "urn:rosettanet:specification:universal:ProductIdentification:xsd:schema:01.04");
            _nsMgr.AddNamespace("utt", "urn:rosettanet:specification:universal:TaxType:xsd:codelist:01.02");
            _nsMgr.AddNamespace("uuom", "urn:rosettanet:specification:universal:UnitOfMeasure:xsd:codelist:01.04");
            _nsMgr.AddNamespace("uwt", "urn:rosettanet:specification:universal:WeightType:xsd:codelist:01.02");
            // This prefix list serves only queries against the source. The declarations written on
            // the output root further down are separate literals with their own URIs and versions,
            // so editing one list does not change the other.
            _nsMgr.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");

            // Everything from deleting the old output to the last element is inside this try. Any
            // exception, including an index that lands on a missing node, ends in the catch with a
            // false result.
            try
            {
                string Arch = ArchivoDestino;
                Bitacora("Se generara el Archivo: " + Arch);

                // Removes output left at the destination path by an earlier run before the new
                // file is opened.
                if (System.IO.File.Exists(Arch)) System.IO.File.Delete(Arch);

                // Output uses tab indentation, UTF-8 and an explicit XML declaration.
                // NewLineOnAttributes puts each attribute on its own line, which includes each of
                // the many namespace declarations on the root element.
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = ("\t");
                settings.Encoding = UTF8Encoding.UTF8;
                settings.OmitXmlDeclaration = false;
                settings.NewLineOnAttributes = true;

                // Disposing the writer at the end of the using block flushes and closes the file.
                // This also happens when an exception leaves elements open, so the file is
                // released before the catch runs.
                using (XmlWriter writer = XmlWriter.Create(Arch, settings))
                {
                    writer.WriteStartDocument();
                    // No default xmlns is written, so the root and every element written later
                    // without a prefix, such as ShippingBusinessDocument or LineNumber, are in no
                    // namespace.
                    writer.WriteStartElement("ShippingDocumentationNotification");
                    // Passing "xmlns" as the prefix writes a namespace declaration like
                    // xmlns:dcsp="..." on the root. These root declarations are the only bindings
                    // in scope for the prefixed writes below, which pass a null namespace. The
                    // writer looks each such prefix up among them, and a prefix not declared here
                    // makes the write throw.
                    writer.WriteAttributeString("xmlns", "dcsp", null, "specification:domain:Logistics:ContainerSpecification:xsd:codelist:01.01");
                    writer.WriteAttributeString("xmlns", "dcst", null, "specification:domain:Logistics:CustomsType:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dfpt", null, "specification:domain:Logistics:FreightPaymentTerms:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dic", null, "specification:domain:Logistics:Incoterms:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "tns", null, "specification:domain:Logistics:LotDiscrepancyReason:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dnecc", null, "specification:domain:Logistics:NationalExportControlClassification:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dpiac", null, "specification:domain:Logistics:PortIdentifierAuthorityCode:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "tns0", null, "specification:domain:Logistics:PortType:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "tns1", null, "specification:domain:Logistics:ReturnLabelCode:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "drl", null, "specification:domain:Logistics:RouteLocation:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "tns2", null, "specification:domain:Logistics:ShipDateCode:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dscd", null, "specification:domain:Logistics:ShipmentChangeDisposition:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dsm", null, "specification:domain:Logistics:ShipmentMode:xsd:codelist:01.05");
                    writer.WriteAttributeString("xmlns", "dsd", null, "specification:domain:Logistics:ShippingDocument:xsd:codelist:01.02");
                    writer.WriteAttributeString("xmlns", "dtrt", null, "specification:domain:Logistics:TrackingReferenceType:xsd:codelist:01.06");
                    writer.WriteAttributeString("xmlns", "dl", null, "specification:domain:Logistics:xsd:schema:02.07");
                    writer.WriteAttributeString("xmlns", "dacc", null, "specification:domain:Procurement:AccountClassification:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dbpq", null, "specification:domain:Procurement:BookPriceQualifier:xsd:codelist:01.04");
                    writer.WriteAttributeString("xmlns", "dccc", null, "specification:domain:Procurement:CreditCardClassification:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dcrt", null, "specification:domain:Procurement:CustomerType:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dft", null, "specification:domain:Procurement:FinanceTerms:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dfe", null, "specification:domain:Procurement:ForecastEvent:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dfrt", null, "specification:domain:Procurement:ForecastReferenceType:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dit", null, "specification:domain:Procurement:InventoryType:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dltcc", null, "specification:domain:Procurement:LeadTimeClassificationCode:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "doa", null, "specification:domain:Procurement:OrderAdmin:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dpc", null, "specification:domain:Procurement:PaymentCondition:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dpts", null, "specification:domain:Procurement:PaymentTerms:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dpsr", null, "specification:domain:Procurement:ProductSubstitutionReason:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dpcm", null, "specification:domain:Procurement:PurchaseMethod:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dslt", null, "specification:domain:Procurement:SaleType:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dst", null, "specification:domain:Procurement:ShipmentTerms:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dsfr", null, "specification:domain:Procurement:SpecialFulfillmentRequest:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dsh", null, "specification:domain:Procurement:SpecialHandling:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dtec", null, "specification:domain:Procurement:TaxExemptionCode:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dtq", null, "specification:domain:Procurement:TotalQualifier:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dtt", null, "specification:domain:Procurement:TransactionType:xsd:codelist:01.04");
                    writer.WriteAttributeString("xmlns", "dte", null, "specification:domain:Procurement:TransportEvent:xsd:codelist:01.03");
                    writer.WriteAttributeString("xmlns", "dp", null, "specification:domain:Procurement:xsd:schema:02.05");
                    writer.WriteAttributeString("xmlns", "rat", null, "specification:domain:Shared:AmountType:xsd:codelist:01.01");
                    writer.WriteAttributeString("xmlns", "rfob", null, "specification:domain:Shared:FreeOnBoard:xsd:codelist:01.01");
                    writer.WriteAttributeString("xmlns", "ri", null, "specification:domain:Shared:Interval:xsd:codelist:01.01");
                    writer.WriteAttributeString("xmlns", "rict", null, "specification:domain:Shared:InvoiceChargeType:xsd:codelist:01.01");
                    writer.WriteAttributeString("xmlns", "rmat", null, "specification:domain:Shared:MonetaryAmountType:xsd:codelist:01.01");
                    writer.WriteAttributeString("xmlns", "rpkt", null, "specification:domain:Shared:PackageType:xsd:codelist:01.01");
                    writer.WriteAttributeString("xmlns", "rpktc", null, "specification:domain:Shared:PackageTypeCode:xsd:codelist:01.01");
                    writer.WriteAttributeString("xmlns", "rpm", null, "specification:domain:Shared:PaymentMethod:xsd:codelist:01.01");
                    writer.WriteAttributeString("xmlns", "rpmt", null, "specification:domain:Shared:PaymentType:xsd:codelist:01.01");
                    writer.WriteAttributeString("xmlns", "rptc", null, "specification:domain:Shared:PricingTypeCode:xsd:codelist:01.02");
                    writer.WriteAttributeString("xmlns", "rrt", null, "specification:domain:Shared:RateType:xsd:codelist:01.01");
                    writer.WriteAttributeString("xmlns", "rssl", null, "specification:domain:Shared:ShippingServiceLevel:xsd:codelist:01.01");
                    writer.WriteAttributeString("xmlns", "rwtc", null, "specification:domain:Shared:WarrantyType:xsd:codelist:01.01");
                    writer.WriteAttributeString("xmlns", "sha", null, "specification:domain:Shared:xsd:schema:01.04");
                    writer.WriteAttributeString("xmlns", "idt", null, "specification:interchange:DeliveryType:xsd:codelist:01.00");
                    writer.WriteAttributeString("xmlns", "ssdh", null, "specification:system:StandardDocumentHeader:xsd:schema:01.10");
                    writer.WriteAttributeString("xmlns", "sft", null, "specification:system:TPIRFileType:xsd:codelist:01.01");
                    writer.WriteAttributeString("xmlns", "uat", null, "specification:universal:AbstractType:xsd:schema:01.02");
                    writer.WriteAttributeString("xmlns", "uci", null, "specification:universal:ContactInformation:xsd:schema:01.02");
                    writer.WriteAttributeString("xmlns", "uc", null, "specification:universal:Country:xsd:codelist:01.02");
                    writer.WriteAttributeString("xmlns", "tns4", null, "specification:universal:CountrySubdivision:xsd:codelist:01.02");
                    writer.WriteAttributeString("xmlns", "ucr", null, "specification:universal:Currency:xsd:codelist:01.02");
                    writer.WriteAttributeString("xmlns", "udt", null, "specification:universal:DataType:xsd:schema:01.03");
                    writer.WriteAttributeString("xmlns", "ud", null, "specification:universal:Dates:xsd:schema:01.03");
                    writer.WriteAttributeString("xmlns", "udc", null, "specification:universal:Document:xsd:schema:01.03");
                    writer.WriteAttributeString("xmlns", "udct", null, "specification:universal:DocumentType:xsd:codelist:01.04");
                    writer.WriteAttributeString("xmlns", "ul", null, "specification:universal:Language:xsd:codelist:01.02");
                    writer.WriteAttributeString("xmlns", "ulc", null, "specification:universal:Locations:xsd:schema:01.03");
                    writer.WriteAttributeString("xmlns", "umtq", null, "specification:universal:MimeTypeQualifier:xsd:codelist:01.02");
                    writer.WriteAttributeString("xmlns", "ume", null, "specification:universal:MonetaryExpression:xsd:schema:01.02");
                    writer.WriteAttributeString("xmlns", "upi", null, "specification:universal:PartnerIdentification:xsd:schema:01.07");
                    writer.WriteAttributeString("xmlns", "upd", null, "specification:universal:PhysicalDimension:xsd:schema:01.03");
                    writer.WriteAttributeString("xmlns", "upri", null, "specification:universal:ProcessRoleIdentifier:xsd:codelist:01.04");
                    writer.WriteAttributeString("xmlns", "updi", null, "specification:universal:ProductIdentification:xsd:schema:01.03");
                    writer.WriteAttributeString("xmlns", "utt", null, "specification:universal:TaxType:xsd:codelist:01.02");
                    writer.WriteAttributeString("xmlns", "uuom", null, "specification:universal:UnitOfMeasure:xsd:codelist:01.02");
                    writer.WriteAttributeString("xmlns", "uwt", null, "specification:universal:WeightType:xsd:codelist:01.01");
                    writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                    // The xsi prefix is declared on the previous line, so this attribute resolves.
                    // Its value pairs a namespace string with a schema file name, separated by a
                    // space.
                    writer.WriteAttributeString("xsi", "schemaLocation", null, "specification:interchange:ShippingDocumentationNotification:xsd:schema:02.04 ShippingDocumentationNotification_02_04.xsd");

                    // DocumentHeader holds DocumentInformation, Receiver and Sender, and closes
                    // before ShippingBusinessDocument begins. Each WriteEndElement closes the
                    // innermost open element, so the number of closes after each group must match
                    // its opens.
                    writer.WriteStartElement("ssdh", "DocumentHeader", null);
                    writer.WriteStartElement("ssdh", "DocumentInformation", null);

                    // ChildNodes[1] of the document is taken as the root element. That holds when
                    // the source begins with an XML declaration and has nothing else before the
                    // root. XmlNodeList indexing returns null past the end, so a shorter path
                    // makes the next .ChildNodes throw, which the catch turns into false. This
                    // value is the root's first child, then its first child, then that node's
                    // first child.
                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[0].ChildNodes[0].ChildNodes[0].InnerText;
                    writer.WriteElementString("ssdh", "Creation", null, sImporte);
                    writer.WriteStartElement("ssdh", "DocumentIdentification", null);

                    // The same header node's second child provides the document identifier at
                    // position 0 and, two lines down, the standard version at position 1.
                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[0].ChildNodes[0].ChildNodes[1].ChildNodes[0].InnerText;
                    writer.WriteElementString("ssdh", "Identifier", null, sImporte);

                    writer.WriteStartElement("ssdh", "StandardDocumentIdentification", null);
                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[0].ChildNodes[0].ChildNodes[1].ChildNodes[1].InnerText;
                    writer.WriteElementString("ssdh", "Version", null, sImporte);
                    // These three closes end StandardDocumentIdentification,
                    // DocumentIdentification and DocumentInformation, in that order.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();

                    writer.WriteStartElement("ssdh", "Receiver", null);
                    writer.WriteStartElement("ssdh", "ContactInformation", null);

                    // Receiver data comes from the root's first child, second child. Its first
                    // child holds contact and phone at positions 0 and 1, and its second child
                    // holds partner name and DUNS at positions 0 and 1.
                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[0].ChildNodes[1].ChildNodes[0].ChildNodes[0].InnerText;
                    writer.WriteElementString("uci", "Contact", null, sImporte);

                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[0].ChildNodes[1].ChildNodes[0].ChildNodes[1].InnerText;
                    writer.WriteElementString("uci", "Phone", null, sImporte);

                    writer.WriteEndElement();
                    writer.WriteStartElement("upi", "PartnerIdentification", null);

                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[0].ChildNodes[1].ChildNodes[1].ChildNodes[0].InnerText;
                    writer.WriteElementString("upi", "PartnerName", null, sImporte);

                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[0].ChildNodes[1].ChildNodes[1].ChildNodes[1].InnerText;
                    writer.WriteElementString("udt", "DUNS", null, sImporte);

                    // Closes PartnerIdentification and then Receiver, so Sender is written as the
                    // next sibling inside DocumentHeader.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteStartElement("ssdh", "Sender", null);
                    writer.WriteStartElement("uci", "ContactInformation", null);

                    // Sender data comes from the root's first child, third child, laid out like
                    // the receiver: contact and phone under its first child, and the DUNS value
                    // under its second child.
                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[0].ChildNodes[2].ChildNodes[0].ChildNodes[0].InnerText;
                    writer.WriteElementString("uci", "Contact", null, sImporte);

                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[0].ChildNodes[2].ChildNodes[0].ChildNodes[1].InnerText;
                    writer.WriteElementString("uci", "Phone", null, sImporte);

                    writer.WriteEndElement();
                    writer.WriteStartElement("upi", "PartnerIdentification", null);
                    // The sender's PartnerName is a fixed literal, not read from the source. Only
                    // the DUNS below comes from the input, at position 0 of the sender's second
                    // child.
                    writer.WriteElementString("upi", "PartnerName", null, "Calranex");
                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[0].ChildNodes[2].ChildNodes[1].ChildNodes[0].InnerText;
                    writer.WriteElementString("udt", "DUNS", null, sImporte);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    // Closes DocumentHeader. Everything up to the final close of
                    // ShippingBusinessDocument is read from the root's second child, the business
                    // body of the source.
                    writer.WriteEndElement();
                    writer.WriteStartElement("ShippingBusinessDocument");
                    writer.WriteStartElement("HeaderInformation");
                    writer.WriteStartElement("dl", "BillOfLading", null);
                    writer.WriteStartElement("dl", "FreightReference", null);
                    // DocumentType elements carry three fixed attributes: identifier,
                    // codeListVersion 01.03 and agency. Only the element text comes from the
                    // source. The same pattern repeats for every code element below, with its own
                    // identifier and version.
                    writer.WriteStartElement("udct", "DocumentType", null);
                    writer.WriteStartAttribute("identifier");
                    writer.WriteValue("DocumentType");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("codeListVersion");
                    writer.WriteValue("01.03");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("agency");
                    writer.WriteValue("RosettaNet");
                    writer.WriteEndAttribute();
                    // The bill of lading reference sits at body → first child → first child →
                    // first child. Its first child gives the document type and its second child
                    // gives the identifier.
                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[0].ChildNodes[0].ChildNodes[0].InnerText;
                    writer.WriteString(sImporte);
                    writer.WriteEndElement();

                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[0].ChildNodes[0].ChildNodes[1].InnerText;
                    writer.WriteElementString("udc", "Identifier", null, sImporte);
                    // The two closes end FreightReference and BillOfLading; CommercialInvoice
                    // follows as a sibling inside HeaderInformation.
                    writer.WriteEndElement();
                    writer.WriteEndElement();

                    writer.WriteStartElement("CommercialInvoice");
                    writer.WriteStartElement("udct", "DocumentType", null);
                    writer.WriteStartAttribute("identifier");
                    writer.WriteValue("DocumentType");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("codeListVersion");
                    writer.WriteValue("01.03");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("agency");
                    writer.WriteValue("RosettaNet");
                    writer.WriteEndAttribute();
                    // The commercial invoice reads the second child of the body's first child in
                    // order: document type at 0, identifier at 1, revision at 2.
                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[1].ChildNodes[0].InnerText;
                    writer.WriteString(sImporte);
                    writer.WriteEndElement();

                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[1].ChildNodes[1].InnerText;
                    // This Identifier is written without a prefix, so unlike the prefixed
                    // identifiers nearby it lands in no namespace.
                    writer.WriteElementString("Identifier", sImporte);

                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[1].ChildNodes[2].InnerText;
                    writer.WriteElementString("udc", "Revision", null, sImporte);

                    writer.WriteEndElement();
                    // Order data comes from the fifth child (index 4) of the body's first child.
                    // Its first child holds the order reference, and its second child holds the
                    // requesting order reference plus the merge flag.
                    writer.WriteStartElement("ShippingOrderInformation");
                    writer.WriteStartElement("dl", "OrderInformation", null);
                    writer.WriteStartElement("dl", "OrderReference", null);
                    writer.WriteStartElement("udct", "DocumentType", null);
                    writer.WriteStartAttribute("identifier");
                    writer.WriteValue("DocumentType");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("codeListVersion");
                    writer.WriteValue("01.03");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("agency");
                    writer.WriteValue("RosettaNet");
                    writer.WriteEndAttribute();
                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[4].ChildNodes[0].ChildNodes[0].ChildNodes[0].InnerText;
                    writer.WriteString(sImporte);
                    writer.WriteEndElement();

                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[4].ChildNodes[0].ChildNodes[0].ChildNodes[1].InnerText;
                    writer.WriteElementString("udc", "Identifier", null, sImporte);
                    writer.WriteEndElement();
                    writer.WriteEndElement();

                    writer.WriteStartElement("RequestingOrderInformation");
                    writer.WriteStartElement("udc", "BusinessDocumentReference", null);
                    writer.WriteStartElement("udct", "DocumentType", null);
                    writer.WriteStartAttribute("identifier");
                    writer.WriteValue("DocumentType");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("codeListVersion");
                    writer.WriteValue("01.03");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("agency");
                    writer.WriteValue("RosettaNet");
                    writer.WriteEndAttribute();
                    // Here the document type and identifier are the second and third children (1
                    // and 2) of the requesting reference node. Its first child is not copied.
                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[4].ChildNodes[1].ChildNodes[0].ChildNodes[1].InnerText;
                    writer.WriteString(sImporte);
                    writer.WriteEndElement();

                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[4].ChildNodes[1].ChildNodes[0].ChildNodes[2].InnerText;
                    writer.WriteElementString("udc", "Identifier", null, sImporte);
                    writer.WriteEndElement();

                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[4].ChildNodes[1].ChildNodes[1].InnerText;
                    writer.WriteElementString("IsOrderToBeMerged", sImporte);
                    // Three closes end RequestingOrderInformation, ShippingOrderInformation and
                    // HeaderInformation. ShipmentInformation then opens as the next child of
                    // ShippingBusinessDocument.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteStartElement("ShipmentInformation");
                    writer.WriteStartElement("dl", "DateInformation", null);

                    // GetElementsByTagName matches the qualified name as written in the source, so
                    // only an element literally named dl:ActualShipDate is found, whatever
                    // namespace it has. The first match is used. With no match, indexing [0]
                    // yields null and the read throws.
                    sImporte =myXMLDocument.GetElementsByTagName("dl:ActualShipDate")[0].InnerText;
                    writer.WriteElementString("dl", "ActualShipDate", null, sImporte);
                    writer.WriteEndElement();

                    writer.WriteStartElement("DeclarationInformation");
                    writer.WriteStartElement("udc", "BusinessDocumentReference", null);
                    writer.WriteStartElement("udct", "DocumentType", null);
                    writer.WriteStartAttribute("identifier");
                    writer.WriteValue("DocumentType");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("codeListVersion");
                    writer.WriteValue("01.03");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("agency");
                    writer.WriteValue("RosettaNet");
                    writer.WriteEndAttribute();
                    // Declaration data is the second child of the body's third child. Its first
                    // child gives document type and identifier, and its second child leads to the
                    // declarant.
                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[2].ChildNodes[1].ChildNodes[0].ChildNodes[0].InnerText;
                    writer.WriteString(sImporte);
                    writer.WriteEndElement();
                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[2].ChildNodes[1].ChildNodes[0].ChildNodes[1].InnerText;
                    writer.WriteElementString("udc", "Identifier", null, sImporte);
                    writer.WriteEndElement();
                    writer.WriteStartElement("Declarant");
                    writer.WriteStartElement("upi", "SpecifiedFullPartner", null);
                    writer.WriteStartElement("uci", "ContactInformation", null);

                    // The declarant node D is body → 3rd → 2nd → 2nd → 1st. Contact is D's first
                    // child's first child's first child, and phone is under the third child of D's
                    // first child; the second child there is not copied.
                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[2].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[0].ChildNodes[0].ChildNodes[0].InnerText;
                    writer.WriteElementString("uci", "Contact", null, sImporte);

                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[2].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[0].ChildNodes[2].ChildNodes[0].InnerText;
                    writer.WriteElementString("uci", "Phone", null, sImporte);
                    writer.WriteEndElement();
                    // A declarant with more than two children has a partner identification at
                    // position 1. From it the code copies PartnerName, then the Authority and
                    // Identifier pair under its second child. Those two are written without a
                    // prefix, so they are in no namespace.
                    if (myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[2].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes.Count > 2)
                    {
                        writer.WriteStartElement("upi", "PartnerIdentification", null);
                        sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[2].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[1].ChildNodes[0].InnerText;
                        writer.WriteElementString("upi", "PartnerName", null, sImporte);
                        writer.WriteStartElement("ulc", "AlternativeIdentifier", null);

                        sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[2].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[1].ChildNodes[1].ChildNodes[0].InnerText;
                        writer.WriteElementString("Authority", sImporte);

                        sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[2].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[1].ChildNodes[1].ChildNodes[1].InnerText;
                        writer.WriteElementString("Identifier", sImporte);
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }

                    // Picks where the address sits in the declarant node. For example, children
                    // [contact, identification, address] give a count of 3, so Nposi is 2;
                    // children [contact, address] give Nposi 1. The same count test decides
                    // whether the identification block above was written.
                    int Nposi = 0;
                    if (myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[2].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes.Count > 2)
                        Nposi = 2;
                    else
                        Nposi = 1;

                    writer.WriteStartElement("ulc", "PhysicalAddress", null);

                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[2].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[Nposi].ChildNodes[0].InnerText;
                    writer.WriteElementString("ulc", "AddressLine1", null, sImporte);

                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[2].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[Nposi].ChildNodes[1].InnerText;
                    writer.WriteElementString("ulc", "AddressLine2", null, sImporte);

                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[2].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[Nposi].ChildNodes[2].InnerText;
                    writer.WriteElementString("ulc", "CityName", null, sImporte);

                    writer.WriteStartElement("udct", "Country", null);
                    writer.WriteStartAttribute("identifier");
                    writer.WriteValue("Country");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("codeListVersion");
                    writer.WriteValue("01.01");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("agency");
                    writer.WriteValue("RosettaNet");
                    writer.WriteEndAttribute();

                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[2].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[Nposi].ChildNodes[3].InnerText;
                    writer.WriteString(sImporte);
                    writer.WriteEndElement();

                    // PostalCode is written only when the address has a fifth child. For example,
                    // four children mean the element is left out entirely rather than written
                    // empty.
                    if (myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[2].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[Nposi].ChildNodes.Count >= 5)
                    {
                        sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[2].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[Nposi].ChildNodes[4].InnerText;
                        writer.WriteElementString("ulc", "PostalCode", null, sImporte);
                    }
                    // These four closes end PhysicalAddress, SpecifiedFullPartner, Declarant and
                    // DeclarationInformation, returning to ShipmentInformation.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteStartElement("FreightTotalPhysicalDimension");
                    writer.WriteStartElement("dl", "MassPhysicalDimension", null);
                    writer.WriteStartElement("upd", "Weight", null);
                    writer.WriteStartElement("upd", "Unit", null);
                    writer.WriteStartAttribute("identifier");
                    writer.WriteValue("UnitOfMeasure");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("codeListVersion");
                    writer.WriteValue("01.01");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("agency");
                    writer.WriteValue("RosettaNet");
                    writer.WriteEndAttribute();
                    // Gross weight comes from body → 3rd → 3rd → 1st → 1st, with the unit code at
                    // position 0 and the numeric value at position 1. Both are copied as text
                    // without any conversion.
                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[2].ChildNodes[2].ChildNodes[0].ChildNodes[0].ChildNodes[0].InnerText;
                    writer.WriteString(sImporte);
                    writer.WriteEndElement();

                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[2].ChildNodes[2].ChildNodes[0].ChildNodes[0].ChildNodes[1].InnerText;
                    writer.WriteElementString("upd", "Value", null, sImporte);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteStartElement("dl", "FreightValuation", null);
                    writer.WriteStartElement("dl", "DeclaredValue", null);
                    writer.WriteStartElement("ume", "FinancialAmount", null);

                    // The declared value is at body → 3rd → 4th → 1st → 1st: the amount at
                    // position 0 and the currency code at position 1. The amount text is copied
                    // unchanged.
                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[2].ChildNodes[3].ChildNodes[0].ChildNodes[0].ChildNodes[0].InnerText;
                    writer.WriteElementString("ume", "Amount", null, sImporte);
                    writer.WriteStartElement("ucr", "Currency", null);
                    writer.WriteStartAttribute("identifier");
                    writer.WriteValue("Currency");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("codeListVersion");
                    writer.WriteValue("01.01");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("agency");
                    writer.WriteValue("RosettaNet");
                    writer.WriteEndAttribute();

                    sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[2].ChildNodes[3].ChildNodes[0].ChildNodes[0].ChildNodes[1].InnerText;
                    writer.WriteString(sImporte);
                    writer.WriteEndElement();
                    // Closes FinancialAmount, DeclaredValue and FreightValuation so that Incoterms
                    // is written directly under ShipmentInformation.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    // The attributes are written in a different order than on the other code
                    // elements; XML gives attribute order no meaning. The text is taken from the
                    // first source element literally named dic:Incoterms.
                    writer.WriteStartElement("dic", "Incoterms", null);
                    writer.WriteStartAttribute("agency");
                    writer.WriteValue("RosettaNet");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("codeListVersion");
                    writer.WriteValue("01.01");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("identifier");
                    writer.WriteValue("Incoterms");
                    writer.WriteEndAttribute();
                    sImporte = myXMLDocument.GetElementsByTagName("dic:Incoterms")[0].InnerText;
                    writer.WriteString(sImporte);
                    writer.WriteEndElement();

                    // Each pass re-runs the //dl:Instructions query over the whole source and
                    // takes item j, so instruction blocks are copied in document order. For each
                    // block, the first child becomes Notes.
                    for (int j = 0; j < myXMLDocument.SelectNodes("//dl:Instructions", _nsMgr).Count; j++)
                    {
                        writer.WriteStartElement("dl", "Instructions", null);

                        sImporte = myXMLDocument.SelectNodes("//dl:Instructions", _nsMgr).Item(j).ChildNodes[0].InnerText;
                        writer.WriteElementString("dl", "Notes", null, sImporte);

                        // ShippingInstructionsCode is emitted only when the block's second child
                        // has non-blank text after trimming. For example, "  " writes nothing and
                        // " ABC " writes ABC. A block with only one child makes ChildNodes[1]
                        // null, and the read throws.
                        if (myXMLDocument.SelectNodes("//dl:Instructions", _nsMgr).Item(j).ChildNodes[1].InnerText.Trim().Length > 0)
                        {

                            sImporte = myXMLDocument.SelectNodes("//dl:Instructions", _nsMgr).Item(j).ChildNodes[1].InnerText.Trim();

                            writer.WriteElementString("dl", "ShippingInstructionsCode", null, sImporte);
                        }
                        writer.WriteEndElement();
                    }
                    // Matches by unprefixed tag name anywhere in the source and uses the first
                    // hit; IsIntraCompanyTransfer below works the same way.
                    sImporte = myXMLDocument.GetElementsByTagName("IsInsuranceRequired")[0].InnerText;
                    writer.WriteElementString("IsInsuranceRequired", sImporte);

                    sImporte = myXMLDocument.GetElementsByTagName("IsIntraCompanyTransfer")[0].InnerText;
                    writer.WriteElementString("IsIntraCompanyTransfer", sImporte);

                    // RoutingInformation stays open until after the tracking reference. It
                    // contains the filtered partners, SequenceNumber, ShipmentMode, the special
                    // handling instruction and TrackingReference.
                    writer.WriteStartElement("RoutingInformation");

                    // Walks every upi:PartnerDescription in the source, in document order. The
                    // role code is read from the upri:ProcessRoleIdentifier child of each
                    // description's first child.
                    foreach (XmlNode _nRI in myXMLDocument.SelectNodes("//upi:PartnerDescription", _nsMgr))
                    {
                        // Only partners whose role code's inner XML equals exactly SHF, SHT or BIT
                        // are copied; other roles are skipped without output. If the first child
                        // has no ProcessRoleIdentifier child, SelectSingleNode returns null and
                        // the comparison throws.
                        if (_nRI.ChildNodes[0].SelectSingleNode("upri:ProcessRoleIdentifier", _nsMgr).InnerXml == "SHF" || _nRI.ChildNodes[0].SelectSingleNode("upri:ProcessRoleIdentifier", _nsMgr).InnerXml == "SHT" || _nRI.ChildNodes[0].SelectSingleNode("upri:ProcessRoleIdentifier", _nsMgr).InnerXml == "BIT")
                        {
                            writer.WriteStartElement("upi", "PartnerDescription", null);
                            writer.WriteStartElement("upi", "FullPartner", null);
                            writer.WriteStartElement("uci", "ContactInformation", null);

                            // Contact is the inner XML of the first child of the partner's first
                            // grandchild. Because InnerXml is used, any markup inside it is passed
                            // to WriteElementString as text.
                            sImporte = _nRI.ChildNodes[0].ChildNodes[0].ChildNodes[0].InnerXml;
                            writer.WriteElementString("uci", "Contact", null, sImporte);

                            writer.WriteEndElement();

                            writer.WriteStartElement("ulc", "PhysicalAddress", null);

                            _nRI.ChildNodes[0].SelectNodes("ulc:PhysicalAddress", _nsMgr);

                            // Iterates the children of the first ulc:PhysicalAddress under the
                            // partner's first child. Their source order is kept in the output. A
                            // partner with no such address makes [0] null and the loop condition
                            // throws.
                            for (int ii = 0; ii < _nRI.ChildNodes[0].SelectNodes("ulc:PhysicalAddress", _nsMgr)[0].ChildNodes.Count; ii++)
                            {

                                sImporte = _nRI.ChildNodes[0].SelectNodes("ulc:PhysicalAddress", _nsMgr)[0].ChildNodes[ii].InnerXml;
                                string xrec = _nRI.ChildNodes[0].SelectNodes("ulc:PhysicalAddress", _nsMgr)[0].ChildNodes[ii].Name;
                                // Dispatch is on the qualified Name, prefix included. Only the
                                // listed names are copied. A child using another prefix, or any
                                // other element such as a postal code, is dropped without output.
                                switch (xrec)
                                {
                                    case "ulc:AddressLine1":
                                        writer.WriteElementString("ulc", "AddressLine1", null, sImporte);
                                        break;
                                    case "ulc:AddressLine2":
                                        writer.WriteElementString("ulc", "AddressLine2", null, sImporte);
                                        break;
                                    case "ulc:AddressLine3":
                                        writer.WriteElementString("ulc", "AddressLine3", null, sImporte);
                                        break;
                                    case "ulc:AddressLine4":
                                        writer.WriteElementString("ulc", "AddressLine4", null, sImporte);
                                        break;
                                    case "ulc:CityName":
                                        writer.WriteElementString("ulc", "CityName", null, sImporte);
                                        break;
                                    // Country is re-emitted as udct:Country with fixed attributes
                                    // around the source code text.
                                    case "uc:Country":

                                        writer.WriteStartElement("udct", "Country", null);
                                        writer.WriteStartAttribute("identifier");
                                        writer.WriteValue("Country");
                                        writer.WriteEndAttribute();
                                        writer.WriteStartAttribute("codeListVersion");
                                        writer.WriteValue("01.01");
                                        writer.WriteEndAttribute();
                                        writer.WriteStartAttribute("agency");
                                        writer.WriteValue("RosettaNet");
                                        writer.WriteEndAttribute();

                                        writer.WriteString(sImporte);
                                        writer.WriteEndElement();
                                        // The SHT test reads the fifth child of the partner's
                                        // first child by position, separately from the role lookup
                                        // above. For example, a SHT partner with country PE sets
                                        // X3PaisMid. A first child with fewer than five children
                                        // makes this read throw.
                                        if (_nRI.ChildNodes[0].ChildNodes[4].InnerText == "SHT")
                                        {
                                            if (sImporte == "MX") X3Pais = true;
                                            if (sImporte == "PE") X3PaisMid = true;
                                            if (sImporte == "BO") X3PaisBO = true;
                                        }
                                        break;
                                }
                            }

                            // Closes the output PhysicalAddress. The role code is then written
                            // again as the element text, and FullPartner and PartnerDescription
                            // are closed.
                            writer.WriteEndElement();
                            writer.WriteStartElement("upri", "ProcessRoleIdentifier", null);
                            writer.WriteStartAttribute("identifier");
                            writer.WriteValue("ProcessRoleIdentifier");
                            writer.WriteEndAttribute();
                            writer.WriteStartAttribute("codeListVersion");
                            writer.WriteValue("01.03");
                            writer.WriteEndAttribute();
                            writer.WriteStartAttribute("agency");
                            writer.WriteValue("RosettaNet");
                            writer.WriteEndAttribute();

                            sImporte = _nRI.ChildNodes[0].SelectSingleNode("upri:ProcessRoleIdentifier", _nsMgr).InnerXml;
                            writer.WriteString(sImporte);
                            writer.WriteEndElement();
                            writer.WriteEndElement();
                            writer.WriteEndElement();
                        }
                    }

                    // Takes the first element named SequenceNumber anywhere in the source.
                    sImporte = myXMLDocument.GetElementsByTagName("SequenceNumber")[0].InnerText;
                    writer.WriteElementString("SequenceNumber", sImporte);

                    // ShipmentMode is written with fixed single-space placeholders for its version
                    // and text; none of it is read from the source.
                    writer.WriteStartElement("upri", "ShipmentMode", null);
                    writer.WriteStartAttribute("identifier");
                    writer.WriteValue("ShipmentMode");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("codeListVersion");
                    writer.WriteValue(" ");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("agency");
                    writer.WriteValue("RosettaNet");
                    writer.WriteEndAttribute();
                    writer.WriteString(" ");
                    writer.WriteEndElement();
                    // The special handling block is entirely fixed: the code CAR and a fixed Text
                    // literal, independent of the input.
                    writer.WriteStartElement("dp", "SpecialHandlingInstruction", null);
                    writer.WriteStartElement("dsh", "SpecialHandling", null);
                    writer.WriteStartAttribute("identifier");
                    writer.WriteValue("SpecialHandling");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("codeListVersion");
                    writer.WriteValue("01.01");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("agency");
                    writer.WriteValue("RosettaNet");
                    writer.WriteEndAttribute();
                    writer.WriteString("CAR");
                    writer.WriteEndElement();
                    writer.WriteElementString("dp", "Text", null, "MELVIFEN");
                    writer.WriteEndElement();
                    // TrackingReference is filled with blank placeholders. The type element's text
                    // comes from sImporte, which is cleared just before.
                    writer.WriteStartElement("dl", "TrackingReference", null);
                    writer.WriteElementString("dl", "ShipmentTrackingIdentifier", null, " ");
                    writer.WriteStartElement("dtrt", "TrackingReferenceType", null);
                    writer.WriteStartAttribute("identifier");
                    writer.WriteValue("TrackingReferenceType");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("codeListVersion");
                    writer.WriteValue(" ");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("agency");
                    writer.WriteValue(" ");
                    writer.WriteEndAttribute();
                    sImporte = "";
                    writer.WriteString(sImporte);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    // Closes RoutingInformation and then ShipmentInformation. Line items are
                    // therefore written as direct children of ShippingBusinessDocument.
                    writer.WriteEndElement();
                    writer.WriteEndElement();

                    // Counts the line items written so far, so during an item it is that item's
                    // zero-based ordinal. The document-wide searches inside the loop use it to
                    // pick the matching occurrence.
                    int ik = 0;
                    // Scans the body's direct children and acts only on those named exactly
                    // ShipmentLineItem. The comparison uses the qualified Name, so a prefixed
                    // element in the source is skipped.
                    for (int k = 0; k < myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes.Count; k++)
                    {
                        if (myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[k].Name == "ShipmentLineItem")
                        {

                            writer.WriteStartElement("ShipmentLineItem");
                            writer.WriteStartElement("dl", "ExportLicense", null);

                            // Every line item is read by fixed position: license at 1, value at 2,
                            // handbook at 3, two tariff entries at 4 and 5, hazardous flag at 6,
                            // line number at 7, description at 8, product identification at 9 and
                            // quantity at 10. Position 0 is not copied.
                            sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[k].ChildNodes[1].InnerText;
                            writer.WriteElementString("dl", "LicenseIdentifier", null, sImporte);
                            writer.WriteEndElement();
                            writer.WriteStartElement("dl", "FreightValuation", null);
                            writer.WriteStartElement("dl", "DeclaredValue", null);
                            writer.WriteStartElement("dl", "FinancialAmount", null);

                            // Amount and currency come from the first and second children of value
                            // → first child → first child.
                            sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[k].ChildNodes[2].ChildNodes[0].ChildNodes[0].ChildNodes[0].InnerText;
                            writer.WriteElementString("ume", "Amount", null, sImporte);
                            writer.WriteStartElement("ucr", "Currency", null);
                            writer.WriteStartAttribute("identifier");
                            writer.WriteValue("Currency");
                            writer.WriteEndAttribute();
                            writer.WriteStartAttribute("codeListVersion");
                            writer.WriteValue("01.01");
                            writer.WriteEndAttribute();
                            writer.WriteStartAttribute("agency");
                            writer.WriteValue("RosettaNet");
                            writer.WriteEndAttribute();

                            sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[k].ChildNodes[2].ChildNodes[0].ChildNodes[0].ChildNodes[1].InnerText;
                            writer.WriteString(sImporte);
                            writer.WriteEndElement();
                            writer.WriteEndElement();
                            writer.WriteEndElement();
                            writer.WriteEndElement();
                            writer.WriteStartElement("dl", "Handbook", null);

                            // The handbook's first child is written as ItemSerialIdentifier.
                            sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[k].ChildNodes[3].ChildNodes[0].InnerText;
                            writer.WriteElementString("dl", "ItemSerialIdentifier", null, sImporte);
                            writer.WriteEndElement();
                            writer.WriteStartElement("dl", "HarmonizedTariffScheduleInformation", null);

                            // Each tariff entry supplies its code at position 0 and its country at
                            // position 1. Two entries are always written, so a line item must have
                            // both.
                            sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[k].ChildNodes[4].ChildNodes[0].InnerText;
                            writer.WriteElementString("dl", "Code", null, sImporte);
                            writer.WriteStartElement("uc", "Country", null);
                            writer.WriteStartAttribute("identifier");
                            writer.WriteValue("Country");
                            writer.WriteEndAttribute();
                            writer.WriteStartAttribute("codeListVersion");
                            writer.WriteValue("01.01");
                            writer.WriteEndAttribute();
                            writer.WriteStartAttribute("agency");
                            writer.WriteValue("RosettaNet");
                            writer.WriteEndAttribute();

                            sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[k].ChildNodes[4].ChildNodes[1].InnerText;
                            writer.WriteString(sImporte);
                            writer.WriteEndElement();
                            writer.WriteEndElement();
                            writer.WriteStartElement("dl", "HarmonizedTariffScheduleInformation", null);

                            sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[k].ChildNodes[5].ChildNodes[0].InnerText;
                            writer.WriteElementString("dl", "Code", null, sImporte);
                            writer.WriteStartElement("uc", "Country", null);
                            writer.WriteStartAttribute("identifier");
                            writer.WriteValue("Country");
                            writer.WriteEndAttribute();
                            writer.WriteStartAttribute("codeListVersion");
                            writer.WriteValue("01.01");
                            writer.WriteEndAttribute();
                            writer.WriteStartAttribute("agency");
                            writer.WriteValue("RosettaNet");
                            writer.WriteEndAttribute();

                            sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[k].ChildNodes[5].ChildNodes[1].InnerText;
                            writer.WriteString(sImporte);
                            writer.WriteEndElement();
                            writer.WriteEndElement();

                            sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[k].ChildNodes[6].InnerText;
                            writer.WriteElementString("dl", "IsHazardousMaterial", null, sImporte);

                            sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[k].ChildNodes[7].InnerText;
                            writer.WriteElementString("LineNumber", sImporte);

                            writer.WriteStartElement("ProductDescription", null);

                            sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[k].ChildNodes[8].ChildNodes[0].InnerText;
                            writer.WriteElementString("updi", "Primary", null, sImporte);

                            // Summary is optional: without a second description child the indexer
                            // returns null and an empty Summary element is written instead.
                            if (myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[k].ChildNodes[8].ChildNodes[1] != null)
                                sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[k].ChildNodes[8].ChildNodes[1].InnerText;
                            else
                                sImporte = "";

                            writer.WriteElementString("updi", "Summary", null, sImporte);
                            writer.WriteEndElement();
                            writer.WriteStartElement("ProductIdentificationInformation", null);

                            // Product name is read from position 0. Authority and identifier come
                            // from the first and second children of position 1 and are written
                            // under ulc.
                            sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[k].ChildNodes[9].ChildNodes[0].InnerText;
                            writer.WriteElementString("updi", "ProductName", null, sImporte);
                            writer.WriteStartElement("ulc", "AlternativeIdentifier", null);

                            sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[k].ChildNodes[9].ChildNodes[1].ChildNodes[0].InnerText;
                            writer.WriteElementString("ulc", "Authority", null, sImporte);

                            sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[k].ChildNodes[9].ChildNodes[1].ChildNodes[1].InnerText;
                            writer.WriteElementString("ulc", "Identifier", null, sImporte);
                            writer.WriteEndElement();
                            writer.WriteEndElement();
                            writer.WriteStartElement("sha", "QuantityInformation", null);

                            // Copies the shipped quantity at line level from the item's eleventh
                            // child. The container block below takes its own quantity from a
                            // document-wide search.
                            sImporte = myXMLDocument.ChildNodes[1].ChildNodes[1].ChildNodes[k].ChildNodes[10].ChildNodes[0].InnerText;
                            writer.WriteElementString("sha", "ShippedQuantity", null, sImporte);
                            writer.WriteEndElement();
                            writer.WriteStartElement("ShippingContainer", null);
                            writer.WriteStartElement("ShippingContainerItem", null);

                            // These values are reset for each line item. Each is filled by
                            // scanning the whole source and stopping at the occurrence that
                            // belongs to item ik.
                            string[] ArrOriCoun = { "" };
                            int ij = 0;
                            string SManufprofile = "", SQuantityInformation = "", SRequestingOrderLineItemReference = "", SRequestingOrderLineItemReference2 = "", sUoM = "";
                            // Stops at zero-based match ik of //dl:ManufacturerProfile. With fewer
                            // matches the last one's values remain, and with none the defaults
                            // give one empty profile. The second child is split on commas, for
                            // example "S1, S2" gives ["S1", " S2"]. The first child supplies the
                            // country of origin.
                            foreach (XmlNode _nManuf in myXMLDocument.SelectNodes("//dl:ManufacturerProfile", _nsMgr))
                            {
                                // A profile with no second child splits an empty string, which
                                // yields one empty entry. That still produces a single
                                // ManufacturerProfile with no serial.
                                if (_nManuf.ChildNodes[1] != null) ArrOriCoun = _nManuf.ChildNodes[1].InnerText.Split(',');
                                else ArrOriCoun = "".Split(',');
                                SManufprofile = _nManuf.ChildNodes[0].InnerText;
                                if (ij == ik) 
                                {
                                    break;
                                }
                                ij++;
                            }
                            ij = 0;

                            // Stops when ij+1 equals (ik+1)*2, that is at zero-based match 2*ik+1.
                            // For example, item 0 takes the second //sha:QuantityInformation and
                            // item 2 takes the sixth. If the matches run out, the last one's first
                            // child is used.
                            foreach (XmlNode _nQuant in myXMLDocument.SelectNodes("//sha:QuantityInformation", _nsMgr))
                            {
                                SQuantityInformation = _nQuant.ChildNodes[0].InnerText;
                                if (ij + 1 == ((ik + 1) * 2))
                                {
                                    break;
                                }
                                ij++;
                            }
                            ij = 0;
                            // Entries whose first child text is not SAO are skipped and not
                            // counted. Among SAO entries, the one at zero-based position ik
                            // supplies the identifier from its second child. For example, texts
                            // [X, SAO a, SAO b] with ik 1 select b. If no break occurs, the
                            // reference holds the last entry's first child text, which may be
                            // something other than SAO.
                            foreach (XmlNode _nRequest in myXMLDocument.SelectNodes("//dp:RequestingOrderLineItemReference/udc:BusinessDocumentReference", _nsMgr))
                            {
                                SRequestingOrderLineItemReference = _nRequest.ChildNodes[0].InnerText;
                                if (SRequestingOrderLineItemReference != "SAO")
                                {
                                    continue;

                                }
                                else
                                {
                                    SRequestingOrderLineItemReference2 = _nRequest.ChildNodes[1].InnerText;
                                    if (ij == ik)
                                    {
                                        break;
                                    }
                                    ij++;
                                }
                            }
                            // The loop exits on the UnitOfMeasure whose position in the whole
                            // document equals ik. Otherwise the last unit in the
                            // document is used.
                            ij = 0;
                            foreach (XmlNode _nUoM in myXMLDocument.SelectNodes("//uuom:UnitOfMeasure", _nsMgr))
                            {
                                sUoM = _nUoM.ChildNodes[0].InnerText;
                                if (ij == ik)
                                {
                                    break;
                                }
                                ij++;
                            }
                            // Writes one ManufacturerProfile per comma-separated entry, each
                            // repeating the same country of origin.
                            foreach (string ArrOriCoun1 in ArrOriCoun)
                            {
                                writer.WriteStartElement("dl", "ManufacturerProfile", null);
                                writer.WriteStartElement("udct", "CountryOfOrigin", null);
                                writer.WriteStartAttribute("identifier");
                                writer.WriteValue("Country");
                                writer.WriteEndAttribute();
                                writer.WriteStartAttribute("codeListVersion");
                                writer.WriteValue("01.01");
                                writer.WriteEndAttribute();
                                writer.WriteStartAttribute("agency");
                                writer.WriteValue("RosettaNet");
                                writer.WriteEndAttribute();
                                writer.WriteString(SManufprofile);
                                // Both branches close two elements. With a serial, CountryOfOrigin
                                // closes, ProductSerialIdentifier is written inside the profile,
                                // and then the profile closes. Without one, both close
                                // immediately.
                                if (ArrOriCoun1.Trim().Length > 0)
                                {
                                    writer.WriteEndElement();
                                    sImporte = ArrOriCoun1.Trim();
                                    writer.WriteElementString("dl", "ProductSerialIdentifier", null, sImporte);
                                    writer.WriteEndElement();
                                }
                                else
                                {
                                    writer.WriteEndElement();
                                    writer.WriteEndElement();
                                }
                            }
                            // The container quantity uses the value picked by the 2*ik+1 search,
                            // not the line-level quantity written earlier.
                            writer.WriteStartElement("sha", "QuantityInformation", null);

                            writer.WriteElementString("sha", "ShippedQuantity", null, SQuantityInformation);
                            writer.WriteEndElement();
                            writer.WriteStartElement("dp", "RequestingOrderLineItemReference", null);
                            writer.WriteStartElement("udc", "BusinessDocumentReference", null);
                            writer.WriteStartElement("udct", "DocumentType", null);
                            writer.WriteStartAttribute("identifier");
                            writer.WriteValue("DocumentType");
                            writer.WriteEndAttribute();
                            writer.WriteStartAttribute("codeListVersion");
                            writer.WriteValue("01.03");
                            writer.WriteEndAttribute();
                            writer.WriteStartAttribute("agency");
                            writer.WriteValue("RosettaNet");
                            writer.WriteEndAttribute();
                            // Document type and identifier come from the SAO scan. The identifier
                            // is written under the udct prefix.
                            writer.WriteString(SRequestingOrderLineItemReference);
                            writer.WriteEndElement();
                            writer.WriteElementString("udct", "Identifier", null, SRequestingOrderLineItemReference2);
                            writer.WriteEndElement();

                            writer.WriteEndElement();
                            // Closes ShippingContainerItem, so UnitOfMeasure becomes its sibling
                            // inside ShippingContainer. The last two closes then end
                            // ShippingContainer and ShipmentLineItem.
                            writer.WriteEndElement();
                            writer.WriteStartElement("uuom", "UnitOfMeasure", null);
                            writer.WriteStartAttribute("identifier");
                            writer.WriteValue("UnitOfMeasure");
                            writer.WriteEndAttribute();
                            writer.WriteStartAttribute("codeListVersion");
                            writer.WriteValue("01.01");
                            writer.WriteEndAttribute();
                            writer.WriteStartAttribute("agency");
                            writer.WriteValue("RosettaNet");
                            writer.WriteEndAttribute();
                            writer.WriteString(sUoM);
                            writer.WriteEndElement();

                            writer.WriteEndElement();
                            writer.WriteEndElement();
                            // Incremented only for ShipmentLineItem children, so other body
                            // children do not shift the occurrence picked for later items.
                            ik++;
                        }
                    }
                    // The closing document-type code is the fixed value CIN, followed by the close
                    // of ShippingBusinessDocument. WriteEndDocument then closes the root element.
                    writer.WriteStartElement("dsd", "ShippingDocument", null);
                    writer.WriteStartAttribute("identifier");
                    writer.WriteValue("ShippingDocument");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("codeListVersion");
                    writer.WriteValue("01.01");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("agency");
                    writer.WriteValue("RosettaNet");
                    writer.WriteEndAttribute();
                    writer.WriteString("CIN");
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }

                // Logged after the using block, so this message appears only once the file has
                // been fully written and closed.
                Bitacora("Se genero Archivo para RB ");
                BLRet = true;
            }
            catch (Exception e)
            {
                // Only the exception message is logged. The partly written destination file is
                // left in place and the method returns false.
                Bitacora("Fayuler: " + e.Message);
                BLRet = false;
            }
            return BLRet;
        }
    }
}
