/*
 * Converts a RosettaNet shipping documentation notification read from one XML file into a reshaped
 * notification written to another file, as one method of the Persistencia partial class.
 * Genera_3b18_RB_yyyy loads the source into an XmlDocument and copies values out of it, mostly by
 * fixed child positions and in a few places by namespace-aware XPath queries. It streams those
 * values through an XmlWriter in a fixed element order. Pais only changes where the
 * special-handling code is looked for. The method returns true once the whole file has been
 * written and closed, and returns false, after logging through Bitacora, when any step inside its
 * try block throws.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Data.SqlClient;

namespace PelvaVia {
	public partial class Persistencia : clsFHL_LecturaXML {
		
		/// <summary>
		/// Reads ArchivoOrigen, replaces the file at ArchivoDestino, and uses Pais only in one
		/// comparison against "CO". Nearly every value is found by a fixed child index, so the
		/// source must keep exactly the element order these indices expect: one extra element,
		/// comment or processing instruction shifts every later position. An index past the end of
		/// an XmlNodeList returns null, so a missing node shows up as a NullReferenceException on
		/// the next property access, and the catch turns that into a false result.
		/// </summary>
		private bool Genera_3b18_RB_yyyy(string ArchivoOrigen, string ArchivoDestino, string Pais) {
            bool salida = false;
            // okmx, okpe and okbo start false. The routing loop sets one of them when a partner
            // whose role code is SHT has the country MX, PE or BO.
            bool okmx = false, okpe = false, okbo = false, ifchanged = false;
            // val is a single scratch buffer reused for every copied value. A branch that does not
            // assign it leaves the previous value in place, and that older value is what gets
            // written next.
            String val = "";
            String valstr = "";
            XmlDocument xDoc = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities that the source
            // refers to.
            xDoc.XmlResolver = null;

            // Load runs before the try, so a missing or malformed source file throws to the caller
            // instead of producing a false return. PreserveWhitespace keeps its default of false,
            // so whitespace between elements is not loaded as nodes; every positional index below
            // depends on that.
            xDoc.Load(@ArchivoOrigen);

            XmlNode root = xDoc.DocumentElement;

            // The manager serves only the SelectNodes queries for Instructions,
            // ManufacturerProfile, QuantityInformation, the order-line BusinessDocumentReference
            // and UnitOfMeasure. XPath matches on namespace URI, so the source must use these
            // exact URIs, though its prefixes may differ. The Name comparisons further down work
            // the other way and match the source's literal prefixes. These URIs and versions are
            // independent of the declarations written to the output.
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xDoc.NameTable);
            // The empty prefix sets the manager's default namespace; every query below still uses
            // an explicit prefix.
            nsmgr.AddNamespace("", "urn:rosettanet:specification:interchange:ShippingDocumentationNotification:xsd:schema:02.07");
            nsmgr.AddNamespace("dcsp", "urn:rosettanet:specification:domain:Logistics:ContainerSpecification:xsd:codelist:01.01");
            nsmgr.AddNamespace("dcst", "urn:rosettanet:specification:domain:Logistics:CustomsType:xsd:codelist:01.03");
            nsmgr.AddNamespace("dfpt", "urn:rosettanet:specification:domain:Logistics:FreightPaymentTerms:xsd:codelist:01.03");
            nsmgr.AddNamespace("dic", "urn:rosettanet:specification:domain:Logistics:Incoterms:xsd:codelist:01.03");
            nsmgr.AddNamespace("dlit", "urn:rosettanet:specification:domain:Logistics:InstructionType:xsd:codelist:01.00");
            nsmgr.AddNamespace("dldr", "urn:rosettanet:specification:domain:Logistics:LotDiscrepancyReason:xsd:codelist:01.03");
            nsmgr.AddNamespace("dnecc", "urn:rosettanet:specification:domain:Logistics:NationalExportControlClassification:xsd:codelist:01.03");
            nsmgr.AddNamespace("dpiac", "urn:rosettanet:specification:domain:Logistics:PortIdentifierAuthorityCode:xsd:codelist:01.03");
            nsmgr.AddNamespace("dptt", "urn:rosettanet:specification:domain:Logistics:PortType:xsd:codelist:01.03");
            nsmgr.AddNamespace("drlc", "urn:rosettanet:specification:domain:Logistics:ReturnLabelCode:xsd:codelist:01.03");
            nsmgr.AddNamespace("drl", "urn:rosettanet:specification:domain:Logistics:RouteLocation:xsd:codelist:01.03");
            nsmgr.AddNamespace("dsdc", "urn:rosettanet:specification:domain:Logistics:ShipDateCode:xsd:codelist:01.03");
            nsmgr.AddNamespace("dscd", "urn:rosettanet:specification:domain:Logistics:ShipmentChangeDisposition:xsd:codelist:01.03");
            nsmgr.AddNamespace("dsm", "urn:rosettanet:specification:domain:Logistics:ShipmentMode:xsd:codelist:01.05");
            nsmgr.AddNamespace("dsd", "urn:rosettanet:specification:domain:Logistics:ShippingDocument:xsd:codelist:01.02");
            nsmgr.AddNamespace("dtrt", "urn:rosettanet:specification:domain:Logistics:TrackingReferenceType:xsd:codelist:01.06");
            // dl is the prefix used by the Instructions and ManufacturerProfile queries, so those
            // elements are found only when they sit under this exact Logistics schema URI.
            nsmgr.AddNamespace("dl", "urn:rosettanet:specification:domain:Logistics:xsd:schema:02.22");
            nsmgr.AddNamespace("dacc", "urn:rosettanet:specification:domain:Procurement:AccountClassification:xsd:codelist:01.03");
            nsmgr.AddNamespace("dat", "urn:rosettanet:specification:domain:Procurement:ActionType:xsd:codelist:01.04");
            nsmgr.AddNamespace("dbpq", "urn:rosettanet:specification:domain:Procurement:BookPriceQualifier:xsd:codelist:01.04");
            nsmgr.AddNamespace("dccc", "urn:rosettanet:specification:domain:Procurement:CreditCardClassification:xsd:codelist:01.03");
            nsmgr.AddNamespace("dcrt", "urn:rosettanet:specification:domain:Procurement:CustomerType:xsd:codelist:01.03");
            nsmgr.AddNamespace("dpdt", "urn:rosettanet:specification:domain:Procurement:DateType:xsd:codelist:01.00");
            nsmgr.AddNamespace("dpe", "urn:rosettanet:specification:domain:Procurement:Event:xsd:codelist:01.00");
            nsmgr.AddNamespace("dft", "urn:rosettanet:specification:domain:Procurement:FinanceTerms:xsd:codelist:01.03");
            nsmgr.AddNamespace("dfe", "urn:rosettanet:specification:domain:Procurement:ForecastEvent:xsd:codelist:01.03");
            nsmgr.AddNamespace("dfrt", "urn:rosettanet:specification:domain:Procurement:ForecastReferenceType:xsd:codelist:01.03");
            nsmgr.AddNamespace("dit", "urn:rosettanet:specification:domain:Procurement:InventoryType:xsd:codelist:01.03");
            nsmgr.AddNamespace("dltcc", "urn:rosettanet:specification:domain:Procurement:LeadTimeClassificationCode:xsd:codelist:01.03");
            nsmgr.AddNamespace("doa", "urn:rosettanet:specification:domain:Procurement:OrderAdmin:xsd:codelist:01.03");
            nsmgr.AddNamespace("dpc", "urn:rosettanet:specification:domain:Procurement:PaymentCondition:xsd:codelist:01.03");
            nsmgr.AddNamespace("dpts", "urn:rosettanet:specification:domain:Procurement:PaymentTerms:xsd:codelist:01.04");
            nsmgr.AddNamespace("dpsr", "urn:rosettanet:specification:domain:Procurement:ProductSubstitutionReason:xsd:codelist:01.03");
            nsmgr.AddNamespace("dpcm", "urn:rosettanet:specification:domain:Procurement:PurchaseMethod:xsd:codelist:01.03");
            nsmgr.AddNamespace("dr", "urn:rosettanet:specification:domain:Procurement:Response:xsd:codelist:01.04");
            nsmgr.AddNamespace("dslt", "urn:rosettanet:specification:domain:Procurement:SaleType:xsd:codelist:01.04");
            nsmgr.AddNamespace("dst", "urn:rosettanet:specification:domain:Procurement:ShipmentTerms:xsd:codelist:01.03");
            nsmgr.AddNamespace("dsfr", "urn:rosettanet:specification:domain:Procurement:SpecialFulfillmentRequest:xsd:codelist:01.03");
            nsmgr.AddNamespace("dsh", "urn:rosettanet:specification:domain:Procurement:SpecialHandling:xsd:codelist:01.04");
            nsmgr.AddNamespace("dtec", "urn:rosettanet:specification:domain:Procurement:TaxExemptionCode:xsd:codelist:01.03");
            nsmgr.AddNamespace("dtq", "urn:rosettanet:specification:domain:Procurement:TotalQualifier:xsd:codelist:01.03");
            nsmgr.AddNamespace("dtt", "urn:rosettanet:specification:domain:Procurement:TransactionType:xsd:codelist:01.04");
            nsmgr.AddNamespace("dte", "urn:rosettanet:specification:domain:Procurement:TransportEvent:xsd:codelist:01.03");
            // dp backs the RequestingOrderLineItemReference step of the order-line query in the
            // line-item loop.
            nsmgr.AddNamespace("dp", "urn:rosettanet:specification:domain:Procurement:xsd:schema:02.28");
            nsmgr.AddNamespace("rat", "urn:rosettanet:specification:domain:Shared:AmountType:xsd:codelist:01.03");
            nsmgr.AddNamespace("rfob", "urn:rosettanet:specification:domain:Shared:FreeOnBoard:xsd:codelist:01.01");
            nsmgr.AddNamespace("ri", "urn:rosettanet:specification:domain:Shared:Interval:xsd:codelist:01.01");
            nsmgr.AddNamespace("rict", "urn:rosettanet:specification:domain:Shared:InvoiceChargeType:xsd:codelist:01.02");
            nsmgr.AddNamespace("rmat", "urn:rosettanet:specification:domain:Shared:MonetaryAmountType:xsd:codelist:01.01");
            nsmgr.AddNamespace("rpkt", "urn:rosettanet:specification:domain:Shared:PackageType:xsd:codelist:01.01");
            nsmgr.AddNamespace("rpktc", "urn:rosettanet:specification:domain:Shared:PackageTypeCode:xsd:codelist:01.01");
            nsmgr.AddNamespace("rpm", "urn:rosettanet:specification:domain:Shared:PaymentMethod:xsd:codelist:01.02");
            nsmgr.AddNamespace("rpmt", "urn:rosettanet:specification:domain:Shared:PaymentType:xsd:codelist:01.01");
            nsmgr.AddNamespace("rptc", "urn:rosettanet:specification:domain:Shared:PricingTypeCode:xsd:codelist:01.04");
            nsmgr.AddNamespace("rrt", "urn:rosettanet:specification:domain:Shared:RateType:xsd:codelist:01.01");
            nsmgr.AddNamespace("rssl", "urn:rosettanet:specification:domain:Shared:ShippingServiceLevel:xsd:codelist:01.01");
            nsmgr.AddNamespace("rwtc", "urn:rosettanet:specification:domain:Shared:WarrantyType:xsd:codelist:01.01");
            // sha backs the whole-document QuantityInformation query that picks a quantity for
            // each line item.
            nsmgr.AddNamespace("sha", "urn:rosettanet:specification:domain:Shared:xsd:schema:01.17");
            nsmgr.AddNamespace("idt", "urn:rosettanet:specification:interchange:DeliveryType:xsd:codelist:01.00");
            nsmgr.AddNamespace("ssdh", "urn:rosettanet:specification:system:StandardDocumentHeader:xsd:schema:01.23");
            nsmgr.AddNamespace("sft", "urn:rosettanet:specification:system:TPIRFileType:xsd:codelist:01.01");
            nsmgr.AddNamespace("uat", "urn:rosettanet:specification:universal:AbstractType:xsd:schema:01.02");
            nsmgr.AddNamespace("uci", "urn:rosettanet:specification:universal:ContactInformation:xsd:schema:01.04");
            nsmgr.AddNamespace("uc", "urn:rosettanet:specification:universal:Country:xsd:codelist:01.02");
            nsmgr.AddNamespace("ucs", "urn:rosettanet:specification:universal:CountrySubdivision:xsd:codelist:01.02");
            nsmgr.AddNamespace("ucr", "urn:rosettanet:specification:universal:Currency:xsd:codelist:01.03");
            nsmgr.AddNamespace("udt", "urn:rosettanet:specification:universal:DataType:xsd:schema:01.04");
            nsmgr.AddNamespace("ud", "urn:rosettanet:specification:universal:Dates:xsd:schema:01.03");
            // udc backs the BusinessDocumentReference step of the order-line query, which must sit
            // directly under the dp reference.
            nsmgr.AddNamespace("udc", "urn:rosettanet:specification:universal:Document:xsd:schema:01.12");
            nsmgr.AddNamespace("udct", "urn:rosettanet:specification:universal:DocumentType:xsd:codelist:01.13");
            nsmgr.AddNamespace("ul", "urn:rosettanet:specification:universal:Language:xsd:codelist:01.02");
            nsmgr.AddNamespace("ulc", "urn:rosettanet:specification:universal:Locations:xsd:schema:01.04");
            nsmgr.AddNamespace("umtq", "urn:rosettanet:specification:universal:MimeTypeQualifier:xsd:codelist:01.02");
            nsmgr.AddNamespace("ume", "urn:rosettanet:specification:universal:MonetaryExpression:xsd:schema:01.06");
            nsmgr.AddNamespace("upi", "urn:rosettanet:specification:universal:PartnerIdentification:xsd:schema:01.16");
            nsmgr.AddNamespace("upd", "urn:rosettanet:specification:universal:PhysicalDimension:xsd:schema:01.07");
            nsmgr.AddNamespace("upri", "urn:rosettanet:specification:universal:ProcessRoleIdentifier:xsd:codelist:01.11");
            nsmgr.AddNamespace("updi", "urn:rosettanet:specification:universal:ProductIdentification:xsd:schema:01.04");
            nsmgr.AddNamespace("utt", "urn:rosettanet:specification:universal:TaxType:xsd:codelist:01.02");
            // uuom backs the UnitOfMeasure query; the first child text of the chosen match becomes
            // the unit of each line item.
            nsmgr.AddNamespace("uuom", "urn:rosettanet:specification:universal:UnitOfMeasure:xsd:codelist:01.04");
            nsmgr.AddNamespace("uwt", "urn:rosettanet:specification:universal:WeightType:xsd:codelist:01.02");
            nsmgr.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");

            // Everything from creating the destination to closing the writer shares this one try.
            // A failure at any element stops the rest of the output and the method returns false.
            try {
                string xmlfin = ArchivoDestino;
                Bitacora("Se generara el Archivo: " + xmlfin);
                // The previous destination file is removed before writing starts, so it is gone
                // even when the conversion then fails.
                if (File.Exists(xmlfin)) File.Delete(xmlfin);
                // The output uses tab indentation, writes the XML declaration, and puts each
                // attribute on its own line. Encoding.UTF8 also makes the writer emit a byte order
                // mark at the start of the file.
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = "\t";
                settings.Encoding = System.Text.Encoding.UTF8;
                settings.OmitXmlDeclaration = false;
                settings.NewLineOnAttributes = true;
                // The using block disposes the writer, which flushes and closes the file, before
                // success is logged. An exception inside the block still closes the file on its
                // way to the catch.
                using (XmlWriter writer = XmlWriter.Create(xmlfin, settings)) {
                    writer.WriteStartDocument();
                    // The root has no prefix and no default namespace is declared, so the root and
                    // every element later written without a prefix end up in no namespace.
                    writer.WriteStartElement("ShippingDocumentationNotification");
                    // Each xmlns declaration binds a prefix that later calls pass together with a
                    // null namespace. The writer resolves such a prefix to the URI declared here,
                    // and a prefix with no declaration in scope makes the writer throw. The output
                    // URIs leave out the urn:rosettanet: start used by the input manager's URIs
                    // and carry their own version numbers.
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
                    // xsi:schemaLocation pairs a namespace string with a schema file name,
                    // separated by one space, and relies on the xsi prefix declared just above it.
                    writer.WriteAttributeString("xsi", "schemaLocation", null, "specification:interchange:ShippingDocumentationNotification:xsd:schema:02.04 ShippingDocumentationNotification_02_04.xsd");



                    // xDoc.ChildNodes[1] is the root element only when exactly one node, such as
                    // the XML declaration, comes before it; without a declaration, index 1 is past
                    // the end and yields null. Under the root, child 0 is the header read here,
                    // and child 1 is the business document read from ShippingBusinessDocument
                    // onward.
                    writer.WriteStartElement("ssdh","DocumentHeader",null);
                    writer.WriteStartElement("ssdh", "DocumentInformation", null);
                    // Creation is the first child of the header's first child. Identifier and
                    // Version below are the first and second children of that same node's second
                    // child.
                    val = xDoc.ChildNodes[1].ChildNodes[0].ChildNodes[0].ChildNodes[0].InnerText;
                    writer.WriteElementString("ssdh", "Creation", null, val);
                    writer.WriteStartElement("ssdh", "DocumentIdentification", null);
                    val = xDoc.ChildNodes[1].ChildNodes[0].ChildNodes[0].ChildNodes[1].ChildNodes[0].InnerText;
                    writer.WriteElementString("ssdh", "Identifier", null, val);
                    // StandardDocumentIdentification is nested inside DocumentIdentification, so
                    // Version ends up two levels below DocumentInformation.
                    writer.WriteStartElement("ssdh", "StandardDocumentIdentification", null);
                    val = xDoc.ChildNodes[1].ChildNodes[0].ChildNodes[0].ChildNodes[1].ChildNodes[1].InnerText;
                    writer.WriteElementString("ssdh", "Version", null, val);
                    // These three closes end StandardDocumentIdentification,
                    // DocumentIdentification and DocumentInformation in that order, leaving
                    // DocumentHeader open for Receiver and Sender.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    
                    // Receiver reads header child 1. Its child 0 gives the contact name and phone
                    // at positions 0 and 1, and its child 1 gives the partner name and DUNS at
                    // positions 0 and 1.
                    writer.WriteStartElement("ssdh", "Receiver", null);
                    writer.WriteStartElement("ssdh", "ContactInformation", null);

                    val = xDoc.ChildNodes[1].ChildNodes[0].ChildNodes[1].ChildNodes[0].ChildNodes[0].InnerText;
                    writer.WriteElementString("uci", "Contact", null, val);
                    val = xDoc.ChildNodes[1].ChildNodes[0].ChildNodes[1].ChildNodes[0].ChildNodes[1].InnerText;
                    writer.WriteElementString("uci", "Phone", null, val);
                    writer.WriteEndElement();
                    writer.WriteStartElement("upi", "PartnerIdentification", null);
                    val = xDoc.ChildNodes[1].ChildNodes[0].ChildNodes[1].ChildNodes[1].ChildNodes[0].InnerText;
                    writer.WriteElementString("upi", "PartnerName", null, val);
                    val = xDoc.ChildNodes[1].ChildNodes[0].ChildNodes[1].ChildNodes[1].ChildNodes[1].InnerText;
                    writer.WriteElementString("udt", "DUNS", null, val);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    
                    // Sender reads header child 2 in the same layout as Receiver, except that only
                    // the DUNS is copied from its partner identification, taken from that node's
                    // first child.
                    writer.WriteStartElement("ssdh", "Sender", null);
                    writer.WriteStartElement("uci", "ContactInformation", null);
                    val = xDoc.ChildNodes[1].ChildNodes[0].ChildNodes[2].ChildNodes[0].ChildNodes[0].InnerText;
                    writer.WriteElementString("uci", "Contact", null, val);
                    val = xDoc.ChildNodes[1].ChildNodes[0].ChildNodes[2].ChildNodes[0].ChildNodes[1].InnerText;
                    writer.WriteElementString("uci", "Phone", null, val);
                    writer.WriteEndElement();
                    writer.WriteStartElement("upi", "PartnerIdentification", null);
                    // The sender's partner name is a fixed literal and is not read from the
                    // source.
                    writer.WriteElementString("upi", "PartnerName", null, "Calranex");
                    val = xDoc.ChildNodes[1].ChildNodes[0].ChildNodes[2].ChildNodes[1].ChildNodes[0].InnerText;
                    writer.WriteElementString("udt", "DUNS", null, val);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    // This third close ends DocumentHeader; the two closes before it end
                    // PartnerIdentification and Sender.
                    writer.WriteEndElement();


                    // The business document is root child 1. Its child 0 is header information,
                    // its child 1 is shipment information, and any children named ShipmentLineItem
                    // are read later in the line-item loop.
                    writer.WriteStartElement("ShippingBusinessDocument");
                    writer.WriteStartElement("HeaderInformation");
                    writer.WriteStartElement("dl", "BillOfLading", null);
                    writer.WriteStartElement("dl", "FreightReference", null);
                    writer.WriteStartElement("udct", "DocumentType", null);
                    // Each coded element below gets constant identifier, codeListVersion and
                    // agency attributes. Only its text content comes from the source, and it is
                    // written after the attributes and before the element is closed.
                    writer.WriteStartAttribute("identifier");
                    writer.WriteValue("DocumentType");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("codeListVersion");
                    writer.WriteValue("01.03");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("agency");
                    writer.WriteValue("RosettaNet");
                    writer.WriteEndAttribute();
                    // Bill-of-lading values come from header-information child 0, whose first
                    // child holds the document type at position 0 and the identifier at position
                    // 1.
                    val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[0].ChildNodes[0].ChildNodes[0].InnerText; ;
                    writer.WriteString(val);
                    writer.WriteEndElement();
                    val=xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[0].ChildNodes[0].ChildNodes[1].InnerText;
                    writer.WriteElementString("udc", "Identifier", null, val);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    
                    // The commercial invoice is header-information child 1, read as document type,
                    // identifier and revision at positions 0, 1 and 2.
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
                    val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[1].ChildNodes[0].InnerText;
                    writer.WriteString(val);
                    writer.WriteEndElement();

                    val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[1].ChildNodes[1].InnerText;
                    // This Identifier is written without a prefix, so it falls in no namespace,
                    // unlike the udc:Identifier used for the bill of lading.
                    writer.WriteElementString("Identifier", val);
                    val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[1].ChildNodes[2].InnerText;
                    writer.WriteElementString("udc", "Revision", null, val);
                    writer.WriteEndElement();
                    
                    // Order information is header-information child 2. The first child of its
                    // first child holds the order document type and identifier at positions 0 and
                    // 1.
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
                    val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[2].ChildNodes[0].ChildNodes[0].ChildNodes[0].InnerText;
                    writer.WriteString(val);
                    writer.WriteEndElement();
                    val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[2].ChildNodes[0].ChildNodes[0].ChildNodes[1].InnerText;
                    writer.WriteElementString("udc", "Identifier", null, val);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
            
                    // RequestingOrderInformation is still written inside ShippingOrderInformation.
                    // It reads positions 1 and 2 of the reference node, not 0 and 1, so that
                    // node's first child is skipped. IsOrderToBeMerged is the second child of
                    // order-information child 1.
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
                    val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[2].ChildNodes[1].ChildNodes[0].ChildNodes[1].InnerText;
                    writer.WriteString(val);
                    writer.WriteEndElement();
                    val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[2].ChildNodes[1].ChildNodes[0].ChildNodes[2].InnerText;
                    writer.WriteElementString("udc", "Identifier", null, val);
                    writer.WriteEndElement();
                    val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[2].ChildNodes[1].ChildNodes[1].InnerText;
                    writer.WriteElementString("IsOrderToBeMerged", val);
                    writer.WriteEndElement();
                    
                    // These closes end ShippingOrderInformation and HeaderInformation, leaving
                    // only ShippingBusinessDocument open.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    // ShipmentInformation is business-document child 1. Its child 0 supplies the
                    // actual ship date as whole inner text.
                    writer.WriteStartElement("ShipmentInformation");
                    writer.WriteStartElement("dl", "DateInformation", null);
                    val= xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[0].InnerText;
                    writer.WriteElementString("dl", "ActualShipDate", null, val);
                    writer.WriteEndElement();
               
                    // Declaration information is shipment child 1. Its child 0 holds the
                    // referenced document's type and identifier, and the first child of its child
                    // 1 is the declarant partner used below.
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
                    val=xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[0].InnerText;
                    writer.WriteString(val);
                    writer.WriteEndElement();
                    val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[1].InnerText;
                    writer.WriteElementString("udc", "Identifier", null, val);
                    writer.WriteEndElement();
                    
                    // The declarant's contact name and phone are the first two children of the
                    // partner's child 0.
                    writer.WriteStartElement("Declarant");
                    writer.WriteStartElement("upi", "SpecifiedFullPartner", null);
                    writer.WriteStartElement("uci", "ContactInformation", null);
                    val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[0].ChildNodes[0].InnerText;
                    writer.WriteElementString("uci", "Contact", null, val);
                    val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[0].ChildNodes[1].InnerText;
                    writer.WriteElementString("uci", "Phone", null, val);
                    writer.WriteEndElement();
                    
                    // A partner with more than two children is taken to carry an identification
                    // node at position 1. Its name, alternative authority and identifier are
                    // copied from there, and Authority and Identifier are written without a
                    // prefix.
                    if(xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes.Count > 2) {
                        writer.WriteStartElement("upi", "PartnerIdentification", null);
                        val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[1].ChildNodes[0].InnerText;
                        writer.WriteElementString("upi", "PartnerName", null, val);
                        writer.WriteStartElement("ulc", "AlternativeIdentifier", null);
                        val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[1].ChildNodes[1].ChildNodes[0].InnerText;
                        writer.WriteElementString("Authority", val);
                        val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[1].ChildNodes[1].ChildNodes[1].InnerText;
                        writer.WriteElementString("Identifier", val);
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }

                    int aux = 0;
                    // aux points at the address node: position 2 when the identification node is
                    // present, else position 1. For example, a partner with contact,
                    // identification and address children has 3 children, so aux is 2; with only
                    // contact and address it has 2, so aux is 1.
                    if (xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes.Count > 2) aux = 2;else aux = 1;
                    writer.WriteStartElement("ulc", "PhysicalAddress", null);
                    val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[aux].ChildNodes[0].InnerText;
                    writer.WriteElementString("ulc", "AddressLine1", null, val);
                    val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[aux].ChildNodes[1].InnerText;
                    writer.WriteElementString("ulc", "AddressLine2", null, val);
                    val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[aux].ChildNodes[2].InnerText;
                    writer.WriteElementString("ulc", "CityName", null, val);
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
                    val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[aux].ChildNodes[3].InnerText;
                    writer.WriteString(val);
                    writer.WriteEndElement();
                    // The postal code is optional and is copied only when the address node has a
                    // fifth child. An address with four children is written without PostalCode.
                    if(xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[aux].ChildNodes.Count >= 5) {
                        val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[0].ChildNodes[aux].ChildNodes[4].InnerText;
                        writer.WriteElementString("ulc", "PostalCode", null, val);
                    }
                    // These four closes end PhysicalAddress, SpecifiedFullPartner, Declarant and
                    // DeclarationInformation, returning to ShipmentInformation.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                
                    // Total weight comes from shipment child 2, whose first grandchild holds the
                    // unit code at position 0 and the numeric value at position 1.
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
                    val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[2].ChildNodes[0].ChildNodes[0].ChildNodes[0].InnerText;
                    writer.WriteString(val);
                    writer.WriteEndElement();
                    val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[2].ChildNodes[0].ChildNodes[0].ChildNodes[1].InnerText;
                    writer.WriteElementString("upd", "Value", null, val);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    
                    // Declared value comes from shipment child 3 in the same layout: the amount is
                    // at position 0 and the currency code at position 1 of its first grandchild.
                    writer.WriteStartElement("dl", "FreightValuation", null);
                    writer.WriteStartElement("dl", "DeclaredValue", null);
                    writer.WriteStartElement("ume", "FinancialAmount", null);
                    val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[3].ChildNodes[0].ChildNodes[0].ChildNodes[0].InnerText;
                    writer.WriteElementString("ume", "Amount", null, val);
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
                    val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[3].ChildNodes[0].ChildNodes[0].ChildNodes[1].InnerText;
                    writer.WriteString(val);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    
                    // Incoterms is shipment child 5, read as whole inner text; child 4 is never
                    // read. The attributes here are written in the reverse order of the other
                    // coded elements.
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
                    val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[5].InnerText;
                    writer.WriteString(val);
                    writer.WriteEndElement();
                    // The query searches the whole document, not only the shipment section, and
                    // runs again on every loop test and access. Each match becomes one
                    // Instructions element, with Notes taken from its first child. No matches
                    // means no Instructions elements are written.
                    for(int i = 0; i < xDoc.SelectNodes("//dl:Instructions", nsmgr).Count; i++){
                        writer.WriteStartElement("dl", "Instructions", null);
                        val = xDoc.SelectNodes("//dl:Instructions", nsmgr).Item(i).ChildNodes[0].InnerText;
                        writer.WriteElementString("dl", "Notes", null, val);
                        // The shipping-instructions code is written only when the match's second
                        // child has non-blank text, and it is written trimmed. A match with fewer
                        // than two children throws here.
                        if(xDoc.SelectNodes("//dl:Instructions", nsmgr).Item(i).ChildNodes[1].InnerText.Trim().Length > 0) {
                            val = xDoc.SelectNodes("//dl:Instructions", nsmgr).Item(i).ChildNodes[1].InnerText.Trim();
                            writer.WriteElementString("dl", "ShippingInstructionsCode", null, val);
                        }
                        writer.WriteEndElement();
                    }
                    // The flag positions depend on how many Instructions elements the query found.
                    // With more than one, both flags are looked up by name at shipment positions 8
                    // and 9.
                    if(xDoc.SelectNodes("//dl:Instructions", nsmgr).Count > 1) {
                        // When the name does not match, the flag is written empty.
                        if(xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[8].Name == "IsInsuranceRequired")
                            val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[8].InnerText;
                        else
                            val = "";
                        writer.WriteElementString("IsInsuranceRequired", val);
                        if(xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[9].Name == "IsIntraCompanyTransfer")
                            val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[9].InnerText;
                        else
                            val = "";
                        writer.WriteElementString("IsIntraCompanyTransfer", val);
                    } else {
                        // With one or no Instructions element, the insurance flag is position 6
                        // when it has that name, otherwise position 7 regardless of name. The
                        // intra-company flag is position 7 when it has that name, otherwise the
                        // first child of position 8. For example, if position 6 holds an
                        // Instructions element, the insurance flag falls through to position 7.
                        if(xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[6].Name == "IsInsuranceRequired")
                            val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[6].InnerText;
                        else
                            val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[7].InnerText;
                        writer.WriteElementString("IsInsuranceRequired", val);
                        if(xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[7].Name == "IsIntraCompanyTransfer")
                            val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[7].InnerText;
                        else
                            val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[8].ChildNodes[0].InnerText;
                        writer.WriteElementString("IsIntraCompanyTransfer", val);
                    }
                    // RoutingInformation stays open until after TrackingReference, so
                    // SequenceNumber, ShipmentMode, SpecialHandlingInstruction and
                    // TrackingReference are all written inside it.
                    writer.WriteStartElement("RoutingInformation");
                    int eq = 0;
                    // contr is the shipment position of the source routing node: 11 when position
                    // 11 has that name, 12 when position 12 does, and 11 again when neither
                    // matches. Position 12 is only checked when position 11 is not the routing
                    // node.
                    int contr = 11;
                    if(xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[11].Name == "RoutingInformation")
                        contr = 11;
                    else if (xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[12].Name == "RoutingInformation")
                        contr = 12;
                    for(int i = 0; i < xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[contr].ChildNodes.Count; i++) {
                        // eq is the last child index of the entry's first child, where the role
                        // code is expected. For example, a first child with 5 children gives eq 4,
                        // the same position later written as ProcessRoleIdentifier. eq is computed
                        // before the name test, so every child of the routing node needs a first
                        // child.
                        eq = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[contr].ChildNodes[i].ChildNodes[0].ChildNodes.Count - 1;
                        // Name includes the source prefix, so a partner description written with
                        // any prefix other than upi is skipped. Only the SHF, SHT and BIT roles
                        // are copied, and other routing children produce no output.
                        if(xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[contr].ChildNodes[i].Name == "upi:PartnerDescription" &&
                            (xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[contr].ChildNodes[i].ChildNodes[0].ChildNodes[eq].InnerText == "SHF" ||
                                xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[contr].ChildNodes[i].ChildNodes[0].ChildNodes[eq].InnerText == "SHT" ||
                                xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[contr].ChildNodes[i].ChildNodes[0].ChildNodes[eq].InnerText == "BIT")) {

                            writer.WriteStartElement("upi", "PartnerDescription", null);
                            writer.WriteStartElement("upi", "FullPartner", null);
                            writer.WriteStartElement("uci", "ContactInformation", null);
                            val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[contr].ChildNodes[i].ChildNodes[0].ChildNodes[0].ChildNodes[0].InnerText;
                            // A contact of NA, in any letter case, is replaced by the next child
                            // of the contact-information node when that child exists; otherwise NA
                            // itself is written.
                            if (val.ToUpper() == "NA") {
                                if (xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[contr].ChildNodes[i].ChildNodes[0].ChildNodes[0].ChildNodes[1] != null)
                                    val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[contr].ChildNodes[i].ChildNodes[0].ChildNodes[0].ChildNodes[1].InnerText;
                            }
                            writer.WriteElementString("uci", "Contact", null, val);
                            writer.WriteEndElement();
                            writer.WriteStartElement("ulc", "PhysicalAddress", null);
                            // Address children are copied in source order, each matched by its
                            // prefixed name. Names other than the four address lines, the city and
                            // uc:Country are dropped.
                            for(int j = 0; j < xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[contr].ChildNodes[i].ChildNodes[0].ChildNodes[3].ChildNodes.Count; j++) {
                                val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[contr].ChildNodes[i].ChildNodes[0].ChildNodes[3].ChildNodes[j].InnerText;
                                switch(xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[contr].ChildNodes[i].ChildNodes[0].ChildNodes[3].ChildNodes[j].Name) {
                                    case "ulc:AddressLine1":
                                        writer.WriteElementString("ulc", "AddressLine1", null, val);
                                        break;
                                    case "ulc:AddressLine2":
                                        writer.WriteElementString("ulc", "AddressLine2", null, val);
                                        break;
                                    case "ulc:AddressLine3":
                                        writer.WriteElementString("ulc", "AddressLine3", null, val);
                                        break;
                                    case "ulc:AddressLine4":
                                        writer.WriteElementString("ulc", "AddressLine4", null, val);
                                        break;
                                    case "ulc:CityName":
                                        writer.WriteElementString("ulc", "CityName", null, val);
                                        break;
                                    case "uc:Country":
                                        // The source uc:Country becomes a udct:Country element
                                        // with fixed code-list attributes and the source code as
                                        // its text.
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
                                        writer.WriteString(val);
                                        writer.WriteEndElement();
                                        // Only the ship-to partner, role SHT, sets the country
                                        // flags; countries of SHF and BIT partners are written but
                                        // do not set them.
                                        if(xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[contr].ChildNodes[i].ChildNodes[0].ChildNodes[eq].InnerText == "SHT") {
                                            if(val == "MX")
                                                okmx = true;
                                            if(val == "PE")
                                                okpe = true;
                                            if(val == "BO")
                                                okbo = true;
                                        }
                                        break;
                                }
                            }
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
                            // The process role comes from the partner's child 4 as whole inner
                            // text.
                            val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[contr].ChildNodes[i].ChildNodes[0].ChildNodes[4].InnerText;
                            writer.WriteString(val);
                            writer.WriteEndElement();
                            writer.WriteEndElement();
                            writer.WriteEndElement();
                        }
                    }


                    // SequenceNumber is taken from position 6 or 7 of shipment child 12 when that
                    // node exists, else from position 6 of child 11. If child 12 exists but
                    // neither position is named SequenceNumber, val is not reassigned and keeps
                    // its previous value.
                    if(xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[12] != null) {
                        if(xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[12].ChildNodes[6].Name == "SequenceNumber")
                            val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[12].ChildNodes[6].InnerText;
                        if(xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[12].ChildNodes[7].Name == "SequenceNumber")
                            val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[12].ChildNodes[7].InnerText;
                    } else
                        val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[11].ChildNodes[6].InnerText;
                    writer.WriteElementString("SequenceNumber", val);

                    // ShipmentMode is written under the upri prefix with a single space as both
                    // its codeListVersion and its content; no source value is read for it.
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

                    // The special-handling code is the first child of one chosen node. Outside CO
                    // this is child 7 of shipment node 11, or its child 8 when child 7 is named
                    // dsm:ShipmentMode; if node 11 has no child 7, node 12 is used with the same
                    // rule. For example, a node 11 with dsm:ShipmentMode at position 7 takes the
                    // code from child 8.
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
                    
                    if (Pais != "CO") {
                        if (xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[11].ChildNodes[7] == null) {
                            if (xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[12].ChildNodes[7].Name != "dsm:ShipmentMode") {
                                val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[12].ChildNodes[7].ChildNodes[0].InnerText;
                            } else {
                                val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[12].ChildNodes[8].ChildNodes[0].InnerText;
                            }
                        } else {
                            if (xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[11].ChildNodes[7].Name == "dsm:ShipmentMode") {
                                val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[11].ChildNodes[8].ChildNodes[0].InnerText;
                            } else {
                                val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[11].ChildNodes[7].ChildNodes[0].InnerText;
                            }
                        }
                    } else {
                        // For CO, node 12 is tried first with the same rule. When node 12 has no
                        // child 7, node 13 is used, taking child 8 when child 8 itself is named
                        // dsm:ShipmentMode, else child 7.
                        if (xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[12].ChildNodes[7] != null) {
                            if(xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[12].ChildNodes[7].Name != "dsm:ShipmentMode") {
                                val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[12].ChildNodes[7].ChildNodes[0].InnerText;
                            } else {
                                val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[12].ChildNodes[8].ChildNodes[0].InnerText;
                            }
                        } else {
                            if(xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[13].ChildNodes[8].Name == "dsm:ShipmentMode") {
                                val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[13].ChildNodes[8].ChildNodes[0].InnerText;
                            } else {
                                val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[13].ChildNodes[7].ChildNodes[0].InnerText;
                            }
                        }
                    }
                    writer.WriteString(val);
                    writer.WriteEndElement();

                    // The handling text is the second child of the node chosen by the non-CO rule,
                    // whatever Pais is, so for CO it may come from a different node than the code
                    // above.
                    if(xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[11].ChildNodes[7] == null) {
                        if (xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[12].ChildNodes[7].Name != "dsm:ShipmentMode") {
                            val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[12].ChildNodes[7].ChildNodes[1].InnerText;
                        } else {
                            val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[12].ChildNodes[8].ChildNodes[1].InnerText;
                        }
                    } else {
                        if (xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[11].ChildNodes[7].Name == "dsm:ShipmentMode") {
                            val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[11].ChildNodes[8].ChildNodes[1].InnerText;
                        } else {
                            val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[1].ChildNodes[11].ChildNodes[7].ChildNodes[1].InnerText;
                        }
                    }
                    writer.WriteElementString("dp", "Text", null, val);
                    writer.WriteEndElement();

                    // TrackingReference carries a single-space tracking identifier and a type
                    // element with single-space attributes and empty content; nothing is read from
                    // the source for it.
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
                    val = "";
                    writer.WriteString(val);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    // These closes end RoutingInformation and ShipmentInformation, leaving
                    // ShippingBusinessDocument open for the line items.
                    writer.WriteEndElement();
                    writer.WriteEndElement();

                    // k is the 0-based index of the current line item. The whole-document searches
                    // inside the loop use it to pick the matching profile, quantity, reference and
                    // unit.
                    int k = 0;
                    // Only business-document children named exactly ShipmentLineItem, with no
                    // prefix, are converted; other children are skipped without advancing k.
                    for(int i = 0; i < xDoc.ChildNodes[1].ChildNodes[1].ChildNodes.Count; i++) {
                        if(xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[i].Name != "ShipmentLineItem")
                            continue;
                        writer.WriteStartElement("ShipmentLineItem");
                        writer.WriteStartElement("dl", "ExportLicense", null);
                        // Line-item fields are read by position: 0 license, 1 valuation, 2
                        // handbook, 3 and 4 two tariff entries, 5 hazardous flag, 6 line number, 7
                        // description, 8 product identification, 9 quantity.
                        val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[i].ChildNodes[0].InnerText;
                        writer.WriteElementString("dl", "LicenseIdentifier", null, val);
                        writer.WriteEndElement();
                        writer.WriteStartElement("dl", "FreightValuation", null);
                        writer.WriteStartElement("dl", "DeclaredValue", null);
                        writer.WriteStartElement("dl", "FinancialAmount", null);
                        // Amount and currency sit at positions 0 and 1 of the valuation's first
                        // grandchild, the same layout as the shipment-level valuation.
                        val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[i].ChildNodes[1].ChildNodes[0].ChildNodes[0].ChildNodes[0].InnerText;
                        writer.WriteElementString("ume", "Amount", null, val);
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
                        val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[i].ChildNodes[1].ChildNodes[0].ChildNodes[0].ChildNodes[1].InnerText;
                        writer.WriteString(val);
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        writer.WriteStartElement("dl", "Handbook", null);
                        val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[i].ChildNodes[2].ChildNodes[0].InnerText;
                        writer.WriteElementString("dl", "ItemSerialIdentifier", null, val);
                        writer.WriteEndElement();
                        // Two tariff entries are written for every line item, from positions 3 and
                        // 4, each with its code at position 0 and its country at position 1.
                        writer.WriteStartElement("dl", "HarmonizedTariffScheduleInformation", null);
                        val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[i].ChildNodes[3].ChildNodes[0].InnerText;
                        writer.WriteElementString("dl", "Code", null, val);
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
                        val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[i].ChildNodes[3].ChildNodes[1].InnerText;
                        writer.WriteString(val);
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        writer.WriteStartElement("dl", "HarmonizedTariffScheduleInformation", null);
                        val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[i].ChildNodes[4].ChildNodes[0].InnerText;
                        writer.WriteElementString("dl", "Code", null, val);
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
                        val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[i].ChildNodes[4].ChildNodes[1].InnerText;
                        writer.WriteString(val);
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[i].ChildNodes[5].InnerText;
                        writer.WriteElementString("dl", "IsHazardousMaterial", null, val);
                        val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[i].ChildNodes[6].InnerText;
                        writer.WriteElementString("LineNumber", val);
                        writer.WriteStartElement("ProductDescription", null);
                        val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[i].ChildNodes[7].ChildNodes[0].InnerText;
                        writer.WriteElementString("updi", "Primary", null, val);
                        // The summary is optional: a description with only one child writes an
                        // empty Summary element instead of leaving it out.
                        if(xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[i].ChildNodes[7].ChildNodes[1] != null)
                            val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[i].ChildNodes[7].ChildNodes[1].InnerText;
                        else
                            val = "";
                        writer.WriteElementString("updi", "Summary", null, val);
                        writer.WriteEndElement();
                        writer.WriteStartElement("ProductIdentificationInformation", null);
                        val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[i].ChildNodes[8].ChildNodes[0].InnerText;
                        writer.WriteElementString("updi", "ProductName", null, val);
                        writer.WriteStartElement("ulc", "AlternativeIdentifier", null);
                        val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[i].ChildNodes[8].ChildNodes[1].ChildNodes[0].InnerText;
                        writer.WriteElementString("ulc", "Authority", null, val);
                        val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[i].ChildNodes[8].ChildNodes[1].ChildNodes[1].InnerText;
                        writer.WriteElementString("ulc", "Identifier", null, val);
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        writer.WriteStartElement("sha", "QuantityInformation", null);
                        val = xDoc.ChildNodes[1].ChildNodes[1].ChildNodes[i].ChildNodes[9].ChildNodes[0].InnerText;
                        // This ShippedQuantity comes from the item's own child 9 and is
                        // independent of the quantity found by the whole-document search below.
                        writer.WriteElementString("sha", "ShippedQuantity", null, val);
                        writer.WriteEndElement();
                        writer.WriteStartElement("ShippingContainer", null);
                        writer.WriteStartElement("ShippingContainerItem", null);
                        // These values are reset for each line item. If a search below finds no
                        // node, the output uses these defaults, with serie holding one empty
                        // string.
                        string[] serie = { "" };
                        int fy = 0;
                        string pais = "";
                        string qord = "";
                        string tipodoc = "";
                        string iddoc = "";
                        string um = "";
                        /* Llenamos en serie los seriales */
                        foreach(XmlNode node in xDoc.SelectNodes("//dl:ManufacturerProfile", nsmgr)) {
                            // When the second child is missing there are no serials; splitting the
                            // empty string gives one empty entry.
                            if(node.ChildNodes[1] != null)
                                serie = node.ChildNodes[1].InnerText.Split(',');
                            else
                                serie = "".Split(',');
                            pais = node.ChildNodes[0].InnerText;
                            if(fy == k) {
                                break;
                            }
                            fy++;
                        }
                        fy = 0;
                        // Keeps the QuantityInformation at 0-based position 2k+1, the second of
                        // each consecutive pair across the whole document. For example, k 0 breaks
                        // at fy 1 and k 1 at fy 3. With fewer nodes, the last one read remains,
                        // and with none qord stays empty.
                        foreach(XmlNode node in xDoc.SelectNodes("//sha:QuantityInformation", nsmgr)) {
                            qord = node.ChildNodes[0].InnerText;
                            if(fy + 1 == (k + 1) * 2) {
                                break;
                            }
                            fy++;
                        }
                        fy = 0;
                        // Counts only references whose first child is SAO and keeps the identifier
                        // of the k-th one. For example, types SAO, X, SAO with k 1 skip X and stop
                        // at the second SAO. With fewer matches, iddoc keeps the last SAO
                        // identifier found, or stays empty when there is none.
                        foreach(XmlNode node in xDoc.SelectNodes("//dp:RequestingOrderLineItemReference/udc:BusinessDocumentReference", nsmgr)) {
                            tipodoc = node.ChildNodes[0].InnerText;
                            if (tipodoc != "SAO") continue;
                            iddoc = node.ChildNodes[1].InnerText;
                            if(fy == k) {
                                break;
                            }
                            fy++;
                        }
                        // fy counts the units read in this loop.
                        fy = 0;
                        // As with the profiles, the k-th unit in document order is kept, and with
                        // fewer units the last one read remains.
                        foreach(XmlNode node in xDoc.SelectNodes("//uuom:UnitOfMeasure", nsmgr)) {
                            um = node.ChildNodes[0].InnerText;
                            if(fy == k) {
                                break;
                            }
                            fy++;
                        }
                        // One ManufacturerProfile is written per comma-separated serial, all with
                        // the same country. For example, "A1, B2," splits into "A1", " B2" and "",
                        // giving three profiles: two with serials A1 and B2 and a third with no
                        // serial.
                        foreach(String s in serie) {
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
                            writer.WriteString(pais);
                            // CountryOfOrigin is closed in both branches first, so the serial is
                            // written as its sibling inside ManufacturerProfile. A blank entry
                            // gives a profile with only the country.
                            if(s.Trim().Length > 0) {
                                writer.WriteEndElement();
                                val = s.Trim();
                                writer.WriteElementString("dl", "ProductSerialIdentifier", null, val);
                                writer.WriteEndElement();
                            } else {
                                writer.WriteEndElement();
                                writer.WriteEndElement();
                            }
                        }
                        // This quantity inside ShippingContainerItem is the one found by the
                        // whole-document search, not the item's own child 9.
                        writer.WriteStartElement("sha", "QuantityInformation", null);
                        writer.WriteElementString("sha", "ShippedQuantity", null, qord);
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
                        // tipodoc holds the type of the last reference read, which may not be SAO
                        // when no SAO reference matched.
                        writer.WriteString(tipodoc);
                        writer.WriteEndElement();
                        // This Identifier uses the udct prefix and carries the SAO identifier,
                        // which is empty when none was found.
                        writer.WriteElementString("udct", "Identifier", null, iddoc);
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        // This close ends ShippingContainerItem, so UnitOfMeasure below becomes
                        // its sibling inside ShippingContainer; the last two closes then end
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
                        writer.WriteString(um);
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        // k advances only after a ShipmentLineItem has been fully written, which
                        // keeps the document-wide searches in step with the items.
                        k++;
                    }


                    // After all line items, a ShippingDocument code with the fixed value CIN is
                    // written as the last child of ShippingBusinessDocument.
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

                    // This ends ShippingBusinessDocument. WriteEndDocument then closes the root
                    // element, which is still open at this point.
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }

                // Success is logged and reported only after the writer has been disposed, so true
                // means the whole file was written and closed.
                Bitacora("Se genero Archivo para RB ");
                salida = true;
            
            } catch(Exception e) {
                // Any exception inside the try, including the NullReferenceExceptions caused by
                // missing positional nodes, is logged with its message and turned into false. The
                // earlier deletion of the destination is not undone.
                Bitacora("Fayuler: " + e.Message);
                salida = false;
            }
            return salida;
        }
	}
}
