/*
 * Builds a shipping order confirmation notification as one XML string from a DataSet of three
 * tables, and returns whether the build finished. The first row of table 0 supplies every header
 * value: contacts, dates, dimensions, routing and ship-to. Table 2 supplies one carrier
 * identification block per pallet row. Table 1 supplies the line items, grouped into
 * ShipmentLineItem elements by consecutive product, with one ManufacturerProfile for each row that
 * has a serial number. The markup is built by string concatenation in document order, and the line
 * items are collected in a separate buffer that is spliced in after ShipmentInformation closes.
 * Any exception ends the build and makes the method return false.
 */
using System;
using System.Data;
using FENRADEX.Seguridad;

namespace PelvaVia
{
    public partial class Persistencia : clsFHL_LecturaXML
    {
        //***************************************FORCE HANDLER LOGISTICA**************************************************************************************//
        //***********************************ENTRADA  CORE2LOG********************************************************************************************//
        public bool Genera3b13OTM(DataSet dsOTM, ref string sXML)
        {
            // Stays false until the closing root tag has been appended, so a true result means the
            // whole document was built; the catch block sets it false again on any failure.
            bool fResult = false;
            string sXMLArma = "";
            // Product of the previous table 1 row. It starts empty, so the first row always opens
            // a line item unless its product is also empty.
            string sProduct_Old = "";
            // Closing markup for the ShippingContainer that is currently open. It is rebuilt on
            // every table 1 row and written only when the product changes or the loop ends.
            string sCierreContenedor = "";
            // Collects all ShipmentLineItem markup apart from sXML, because the line items have to
            // be closed one product behind and are appended to sXML in one piece after
            // ShipmentInformation.
            string sLineas = "";
            string sSerial = "";
            string sSerialLine = "";
            int iContSerial = 0;
            float VOlumenCm, VolumenDec;
            try
            {
                // Name, contact and address values are XML-escaped before being joined into the
                // markup, so an "&" or "<" in them keeps the document well-formed.
                sXML = "<?xml version=\"1.0\"?>" + Environment.NewLine;
                // The DOCTYPE only names the DTD by its system identifier; the method never loads
                // or validates against it, since the document exists only as a string.
                sXML = sXML + "<!DOCTYPE Pip3B13ShippingOrderConfirmationNotification SYSTEM  \"3B13_MS_V01_04_ShippingOrderConfirmationNotification.dtd\">" + Environment.NewLine;
                sXML = sXML + "<Pip3B13ShippingOrderConfirmationNotification>" + Environment.NewLine;
                sXML = sXML + "   <fromRole>" + Environment.NewLine;
                sXML = sXML + "      <PartnerRoleDescription>" + Environment.NewLine;
                sXML = sXML + "         <ContactInformation>" + Environment.NewLine;
                // Every header value is read from Tables[0].Rows[0] and any further rows in table
                // 0 are ignored. An empty table 0, a missing table or a missing column throws,
                // which lands in the catch and returns false.
                sXML = sXML + "            <contactName>" + System.Security.SecurityElement.Escape(dsOTM.Tables[0].Rows[0]["C3B13_F_RContactName"].ToString().Trim()) + "</contactName>" + Environment.NewLine;
                sXML = sXML + "            <EmailAddress>" + System.Security.SecurityElement.Escape(dsOTM.Tables[0].Rows[0]["C3B13_F_REmail"].ToString().Trim()) + "</EmailAddress>" + Environment.NewLine;
                sXML = sXML + "            <telephoneNumber>" + dsOTM.Tables[0].Rows[0]["C3B13_F_RTelephone"].ToString().Trim() + "</telephoneNumber>" + Environment.NewLine;
                sXML = sXML + "         </ContactInformation>" + Environment.NewLine;
                sXML = sXML + "         <GlobalPartnerRoleClassificationCode>Shipping Provider</GlobalPartnerRoleClassificationCode>" + Environment.NewLine;
                sXML = sXML + "         <PartnerDescription>" + Environment.NewLine;
                sXML = sXML + "            <BusinessDescription>" + Environment.NewLine;
                sXML = sXML + "               <GlobalBusinessIdentifier>" + dsOTM.Tables[0].Rows[0]["C3B13_T_RPartnerId"].ToString().Trim() + "</GlobalBusinessIdentifier>" + Environment.NewLine;
                sXML = sXML + "               <GlobalSupplyChainCode>Electronic Components</GlobalSupplyChainCode>" + Environment.NewLine;
                sXML = sXML + "            </BusinessDescription>" + Environment.NewLine;
                sXML = sXML + "            <GlobalPartnerClassificationCode>Warehouser</GlobalPartnerClassificationCode>" + Environment.NewLine;
                sXML = sXML + "         </PartnerDescription>" + Environment.NewLine;
                sXML = sXML + "      </PartnerRoleDescription>" + Environment.NewLine;
                sXML = sXML + "   </fromRole>" + Environment.NewLine;
                sXML = sXML + "   <GlobalDocumentFunctionCode>Request</GlobalDocumentFunctionCode>" + Environment.NewLine;
                sXML = sXML + "   <ShipmentConfirmation>" + Environment.NewLine;
                sXML = sXML + "      <OrderInformation>" + Environment.NewLine;
                sXML = sXML + "         <orderDateTime>" + Environment.NewLine;
                // The custom format takes year, month, day, 24-hour hour, minutes and seconds from
                // the parsed value. T, .000 and Z are copied as literal characters, so
                // milliseconds always print as .000 and the time is not converted to another zone.
                // A parsed time of 14:05:09 prints its time part as T140509.000Z. DateTime.Parse
                // uses the current culture, and text it cannot read throws into the catch.
                sXML = sXML + "            <DateTimeStamp>" + string.Format("{0:yyyyMMddTHHmmss.000Z}", DateTime.Parse(dsOTM.Tables[0].Rows[0]["C3B13_SCHOrderDate"].ToString().Trim())) + "</DateTimeStamp>" + Environment.NewLine;
                sXML = sXML + "         </orderDateTime>" + Environment.NewLine;
                sXML = sXML + "         <orderNumber>" + Environment.NewLine;
                sXML = sXML + "            <ProprietaryDocumentIdentifier>" + dsOTM.Tables[0].Rows[0]["C3B13_SCHOrderNumber"].ToString().Trim() + "</ProprietaryDocumentIdentifier>" + Environment.NewLine;
                sXML = sXML + "         </orderNumber>" + Environment.NewLine;
                sXML = sXML + "      </OrderInformation>" + Environment.NewLine;
                sXML = sXML + "      <ShipmentInformation>" + Environment.NewLine;
                sXML = sXML + "         <containerTotalCount>" + Environment.NewLine;
                // The container count is the fixed value 1, whatever the number of rows in tables
                // 1 and 2.
                sXML = sXML + "            <CountableAmount>1</CountableAmount>" + Environment.NewLine;
                sXML = sXML + "         </containerTotalCount>" + Environment.NewLine;
                sXML = sXML + "         <DateInformation>" + Environment.NewLine;
                sXML = sXML + "            <actualShipDate>" + Environment.NewLine;
                // The actual ship date is the ship date C3B13_SCHShipDateTime.
                sXML = sXML + "               <DateTimeStamp>" + string.Format("{0:yyyyMMddTHHmmss.000Z}", DateTime.Parse(dsOTM.Tables[0].Rows[0]["C3B13_SCHShipDateTime"].ToString().Trim())) + "</DateTimeStamp>" + Environment.NewLine;
                sXML = sXML + "            </actualShipDate>" + Environment.NewLine;
                sXML = sXML + "         </DateInformation>" + Environment.NewLine;
                sXML = sXML + "         <freightTotalPhysicalDimension>" + Environment.NewLine;
                sXML = sXML + "            <PhysicalDimension>" + Environment.NewLine;
                sXML = sXML + "               <LinearPhysicalDimension>" + Environment.NewLine;
                sXML = sXML + "                  <GlobalPhysicalUnitOfMeasureCode>Decimeter</GlobalPhysicalUnitOfMeasureCode>" + Environment.NewLine;
                // HeightDimension carries the text of C3B13_Volumen as stored. Length and width go
                // out as empty elements under a Decimeter unit.
                sXML = sXML + "                  <HeightDimension>" + dsOTM.Tables[0].Rows[0]["C3B13_Volumen"].ToString().Trim() + "</HeightDimension>" + Environment.NewLine;
                sXML = sXML + "                    <LengthDimension></LengthDimension>" + Environment.NewLine;
                sXML = sXML + "                    <WidthDimension></WidthDimension>" + Environment.NewLine;
                sXML = sXML + "               </LinearPhysicalDimension>" + Environment.NewLine;
                sXML = sXML + "               <MassPhysicalDimension>" + Environment.NewLine;
                //CAMBIO PARA ENVIAR VOLUMEN*****************************************************//
                VOlumenCm = 0;
                VolumenDec = 0;
                // Multiplies the values of C3B13_Alto, C3B13_Largo and C3B13_Ancho and divides the
                // product by 6000. For 50, 40 and 30 that is 60000 / 6000 = 10. float.Parse reads
                // with the current culture, so the decimal separator in the stored text must match
                // it, and a blank or non-numeric value throws into the catch.
                VOlumenCm = float.Parse(dsOTM.Tables[0].Rows[0]["C3B13_Alto"].ToString()) * float.Parse(dsOTM.Tables[0].Rows[0]["C3B13_Largo"].ToString()) * float.Parse(dsOTM.Tables[0].Rows[0]["C3B13_Ancho"].ToString());
                VOlumenCm = VOlumenCm / 6000;
                sXML = sXML + "\t\t\t\t  <Volume>" + Environment.NewLine;
                sXML = sXML + "\t\t\t\t    <GlobalPhysicalUnitOfMeasureCode>Kilogram</GlobalPhysicalUnitOfMeasureCode>" + Environment.NewLine;
                // The 0.## format rounds to at most two decimals and drops trailing zeros: 10
                // prints as 10, 10.5 as 10.5 and 2.3456 as 2.35. The result goes out in a Mass
                // element inside Volume, labelled Kilogram.
                sXML = sXML + "\t\t\t\t    <Mass>" + string.Format("{0:0.##}", VOlumenCm) + "</Mass>" + Environment.NewLine;
                sXML = sXML + "\t\t\t\t  </Volume>" + Environment.NewLine;
                //*************************************************************************************************
                sXML = sXML + "                  <Weight>" + Environment.NewLine;
                sXML = sXML + "                     <GlobalPhysicalUnitOfMeasureCode>Kilogram</GlobalPhysicalUnitOfMeasureCode>" + Environment.NewLine;
                // The weight is copied as text without being parsed, so no number or culture check
                // is made on it.
                sXML = sXML + "                     <Mass>" + dsOTM.Tables[0].Rows[0]["C3B13_Peso"].ToString().Trim() + "</Mass>" + Environment.NewLine;//peso
                sXML = sXML + "                  </Weight>" + Environment.NewLine;
                sXML = sXML + "               </MassPhysicalDimension>" + Environment.NewLine;
                sXML = sXML + "            </PhysicalDimension>" + Environment.NewLine;
                sXML = sXML + "         </freightTotalPhysicalDimension>" + Environment.NewLine;
                sXML = sXML + "         <isOrderConsolidated>" + Environment.NewLine;
                // The consolidated, merged and partial-shipment flags are fixed at No and do not
                // depend on the data.
                sXML = sXML + "            <AffirmationIndicator>No</AffirmationIndicator>" + Environment.NewLine;
                sXML = sXML + "         </isOrderConsolidated>" + Environment.NewLine;
                sXML = sXML + "         <isOrderMerged>" + Environment.NewLine;
                sXML = sXML + "            <AffirmationIndicator>No</AffirmationIndicator>" + Environment.NewLine;
                sXML = sXML + "         </isOrderMerged>" + Environment.NewLine;
                sXML = sXML + "         <isPartialShipment>" + Environment.NewLine;
                sXML = sXML + "            <AffirmationIndicator>No</AffirmationIndicator>" + Environment.NewLine;
                sXML = sXML + "         </isPartialShipment>" + Environment.NewLine;
                sXML = sXML + "         <manifestNumber>" + Environment.NewLine;
                // TotalTarimas must parse as an integer; otherwise the build fails into the catch.
                // A value of 3 is written as the manifest identifier 3, while 0 or a negative
                // number gives an empty self-closing identifier.
                if (int.Parse(dsOTM.Tables[0].Rows[0]["TotalTarimas"].ToString().Trim()) > 0)
                {
                    sXML = sXML + "           <ProprietaryDocumentIdentifier>" + dsOTM.Tables[0].Rows[0]["TotalTarimas"].ToString().Trim() + "</ProprietaryDocumentIdentifier>" + Environment.NewLine;
                }
                else
                {
                    sXML = sXML + "           <ProprietaryDocumentIdentifier/>" + Environment.NewLine;
                }
                sXML = sXML + "       </manifestNumber>" + Environment.NewLine;
                sXML = sXML + "         <RoutingInformation>" + Environment.NewLine;
                sXML = sXML + "         <FreightPaymentInformation>" + Environment.NewLine;
                sXML = sXML + "         <freightCharges>" + Environment.NewLine;
                sXML = sXML + "         <FinancialAmount>" + Environment.NewLine;
                sXML = sXML + "              <GlobalCurrencyCode>USD</GlobalCurrencyCode>" + Environment.NewLine;
                // The freight and handling charges are sent as USD with an empty MonetaryAmount;
                // no amount is read from the DataSet.
                sXML = sXML + "         <MonetaryAmount/>" + Environment.NewLine;
                sXML = sXML + "           </FinancialAmount>" + Environment.NewLine;
                sXML = sXML + "         </freightCharges>" + Environment.NewLine;
                sXML = sXML + "         <HandlingInformation>" + Environment.NewLine;
                sXML = sXML + "         <GlobalSpecialHandlingCode>Cleared for Export</GlobalSpecialHandlingCode>" + Environment.NewLine;
                sXML = sXML + "         <handlingCharges>" + Environment.NewLine;
                sXML = sXML + "         <FinancialAmount>" + Environment.NewLine;
                sXML = sXML + "         <GlobalCurrencyCode>USD</GlobalCurrencyCode>" + Environment.NewLine;
                sXML = sXML + "         <MonetaryAmount/>" + Environment.NewLine;
                sXML = sXML + "         </FinancialAmount>" + Environment.NewLine;
                sXML = sXML + "         </handlingCharges>" + Environment.NewLine;
                sXML = sXML + "         </HandlingInformation>" + Environment.NewLine;
                sXML = sXML + "         </FreightPaymentInformation>" + Environment.NewLine;
                // The shipment mode is fixed at Air and the routing sequence number at 1.
                sXML = sXML + "            <GlobalShipmentModeCode>Air</GlobalShipmentModeCode>" + Environment.NewLine;
                sXML = sXML + "            <SequenceNumber>1</SequenceNumber>" + Environment.NewLine;
                sXML = sXML + "                <shipVia>" + Environment.NewLine;
                sXML = sXML + "               <PartnerDescription>" + Environment.NewLine;
                sXML = sXML + "                  <BusinessDescription>" + Environment.NewLine;
                sXML = sXML + "                     <businessName>" + Environment.NewLine;
                // The shipVia partner has an empty business name and NA location identifiers; none
                // of it comes from the data.
                sXML = sXML + "                        <FreeFormText/>" + Environment.NewLine;
                sXML = sXML + "                     </businessName>" + Environment.NewLine;
                sXML = sXML + "                  </BusinessDescription>" + Environment.NewLine;
                sXML = sXML + "                  <GlobalPartnerClassificationCode>Warehouser</GlobalPartnerClassificationCode>" + Environment.NewLine;
                sXML = sXML + "                  <PhysicalLocation>" + Environment.NewLine;
                sXML = sXML + "                     <PartnerLocationIdentification>" + Environment.NewLine;
                sXML = sXML + "                        <ProprietaryDomainIdentifier>NA</ProprietaryDomainIdentifier>" + Environment.NewLine;
                sXML = sXML + "                        <ProprietaryLocationIdentifier>NA</ProprietaryLocationIdentifier>" + Environment.NewLine;
                sXML = sXML + "                     </PartnerLocationIdentification>" + Environment.NewLine;
                sXML = sXML + "                  </PhysicalLocation>" + Environment.NewLine;
                sXML = sXML + "               </PartnerDescription>" + Environment.NewLine;
                sXML = sXML + "            </shipVia>" + Environment.NewLine;
                sXML = sXML + "            <transportedBy>" + Environment.NewLine;
                sXML = sXML + "               <PartnerDescription>" + Environment.NewLine;
                sXML = sXML + "                  <BusinessDescription>" + Environment.NewLine;
                sXML = sXML + "                     <businessName>" + Environment.NewLine;
                sXML = sXML + "                        <FreeFormText>" + System.Security.SecurityElement.Escape(dsOTM.Tables[0].Rows[0]["C3B13_SCHTransportedName"].ToString().Trim()) + "</FreeFormText>" + Environment.NewLine;
                sXML = sXML + "                     </businessName>" + Environment.NewLine;
                DataRow drPallet;
                // TotalTarimas is parsed a second time here to choose between one block per pallet
                // row and a single placeholder block.
                if (int.Parse(dsOTM.Tables[0].Rows[0]["TotalTarimas"].ToString().Trim()) > 0)
                {
                    // Writes one PartnerBusinessIdentification for each row of table 2, with
                    // TipoPallet as its authority, so two pallet rows give two blocks. If
                    // TotalTarimas is positive but table 2 has no rows, no block is written at
                    // all.
                    foreach (DataRow drP in dsOTM.Tables[2].Rows)
                    {
                        drPallet = drP;
                        sXML = sXML + "                       <PartnerBusinessIdentification>" + Environment.NewLine;
                        sXML = sXML + "                       <ProprietaryBusinessIdentifier>NA</ProprietaryBusinessIdentifier>" + Environment.NewLine;
                        sXML = sXML + "                       <ProprietaryDomainIdentifier>NA</ProprietaryDomainIdentifier>" + Environment.NewLine;
                        sXML = sXML + "                       <ProprietaryIdentifierAuthority>" + drPallet["TipoPallet"].ToString().Trim() + "</ProprietaryIdentifierAuthority>" + Environment.NewLine;
                        sXML = sXML + "                       </PartnerBusinessIdentification>" + Environment.NewLine;
                    }
                }
                else
                {//CAMBIO PARA AGREGAR EL BLOQUE aun cuando no haya palets
                    // Without pallets, one placeholder block with an empty authority is still
                    // written, so transportedBy always holds at least one identification when
                    // TotalTarimas is 0 or less.
                    sXML = sXML + "                       <PartnerBusinessIdentification>" + Environment.NewLine;
                    sXML = sXML + "                       <ProprietaryBusinessIdentifier>NA</ProprietaryBusinessIdentifier>" + Environment.NewLine;
                    sXML = sXML + "                       <ProprietaryDomainIdentifier>NA</ProprietaryDomainIdentifier>" + Environment.NewLine;
                    sXML = sXML + "                       <ProprietaryIdentifierAuthority></ProprietaryIdentifierAuthority>" + Environment.NewLine;
                    sXML = sXML + "                       </PartnerBusinessIdentification>" + Environment.NewLine;
                }
                sXML = sXML + "                  </BusinessDescription>" + Environment.NewLine;
                sXML = sXML + "                  <GlobalPartnerClassificationCode>Carrier</GlobalPartnerClassificationCode>" + Environment.NewLine;
                sXML = sXML + "                  <PhysicalLocation>" + Environment.NewLine;
                sXML = sXML + "                     <PartnerLocationIdentification>" + Environment.NewLine;
                // Uses the transport mode as the domain identifier when it has text after
                // trimming, and NA when it is blank.
                if (dsOTM.Tables[0].Rows[0]["c3B13_Transport_Mode"].ToString().Trim().Trim().Length > 0)
                {
                    sXML = sXML + "                        <ProprietaryDomainIdentifier>" + dsOTM.Tables[0].Rows[0]["c3B13_Transport_Mode"].ToString().Trim() + "</ProprietaryDomainIdentifier>" + Environment.NewLine;
                }
                else sXML = sXML + "                        <ProprietaryDomainIdentifier>NA</ProprietaryDomainIdentifier>" + Environment.NewLine;
                // Uses the service level as the location identifier when it has text after
                // trimming, and FHL when it is blank.
                if (dsOTM.Tables[0].Rows[0]["C3B13_Service_Level"].ToString().Trim().Length > 0)
                {
                    sXML = sXML + "                        <ProprietaryLocationIdentifier>" + dsOTM.Tables[0].Rows[0]["C3B13_Service_Level"].ToString().Trim() + "</ProprietaryLocationIdentifier>" + Environment.NewLine;
                }
                else sXML = sXML + "                        <ProprietaryLocationIdentifier>FHL</ProprietaryLocationIdentifier>" + Environment.NewLine;
                sXML = sXML + "                     </PartnerLocationIdentification>" + Environment.NewLine;
                sXML = sXML + "                  </PhysicalLocation>" + Environment.NewLine;
                sXML = sXML + "               </PartnerDescription>" + Environment.NewLine;
                sXML = sXML + "            </transportedBy>" + Environment.NewLine;
                sXML = sXML + "         </RoutingInformation>" + Environment.NewLine;
                sXML = sXML + "         <shipFrom>" + Environment.NewLine;
                sXML = sXML + "            <PartnerDescription>" + Environment.NewLine;
                sXML = sXML + "               <BusinessDescription>" + Environment.NewLine;
                sXML = sXML + "                  <businessName>" + Environment.NewLine;
                // The shipFrom business name and its FHL domain are fixed text. Only the location
                // identifier is taken from C3B13_SCHTransportedLocation.
                sXML = sXML + "                     <FreeFormText>NORTHWIND WAREHOUSING</FreeFormText>" + Environment.NewLine;
                sXML = sXML + "                  </businessName>" + Environment.NewLine;
                sXML = sXML + "               </BusinessDescription>" + Environment.NewLine;
                sXML = sXML + "               <GlobalPartnerClassificationCode>Warehouser</GlobalPartnerClassificationCode>" + Environment.NewLine;
                sXML = sXML + "               <PhysicalLocation>" + Environment.NewLine;
                sXML = sXML + "                  <PartnerLocationIdentification>" + Environment.NewLine;
                sXML = sXML + "                     <ProprietaryDomainIdentifier>FHL</ProprietaryDomainIdentifier>" + Environment.NewLine;
                sXML = sXML + "                     <ProprietaryLocationIdentifier>" + dsOTM.Tables[0].Rows[0]["C3B13_SCHTransportedLocation"].ToString().Trim() + "</ProprietaryLocationIdentifier>" + Environment.NewLine;
                sXML = sXML + "                  </PartnerLocationIdentification>" + Environment.NewLine;
                sXML = sXML + "               </PhysicalLocation>" + Environment.NewLine;
                sXML = sXML + "            </PartnerDescription>" + Environment.NewLine;
                sXML = sXML + "         </shipFrom>" + Environment.NewLine;
                sXML = sXML + "         <shipTo>" + Environment.NewLine;
                sXML = sXML + "            <PartnerDescription>" + Environment.NewLine;
                sXML = sXML + "               <BusinessDescription>" + Environment.NewLine;
                sXML = sXML + "                  <businessName>" + Environment.NewLine;
                // The ship-to values come from the C3B11_ columns of the same first header row.
                sXML = sXML + "                     <FreeFormText>" + System.Security.SecurityElement.Escape(dsOTM.Tables[0].Rows[0]["C3B11_SOHShipTo"].ToString().Trim()) + "</FreeFormText>" + Environment.NewLine;
                sXML = sXML + "                  </businessName>" + Environment.NewLine;
                sXML = sXML + "               </BusinessDescription>" + Environment.NewLine;
                sXML = sXML + "               <GlobalPartnerClassificationCode>End User</GlobalPartnerClassificationCode>" + Environment.NewLine;
                sXML = sXML + "               <ContactInformation>" + Environment.NewLine;
                sXML = sXML + "                  <contactName>" + System.Security.SecurityElement.Escape(dsOTM.Tables[0].Rows[0]["C3B11_SOHShipToContactName"].ToString().Trim()) + "</contactName>" + Environment.NewLine;
                sXML = sXML + "                  <telephoneNumber>" + dsOTM.Tables[0].Rows[0]["C3B11_SOHShipToTelephone"].ToString().Trim() + "</telephoneNumber>" + Environment.NewLine;
                sXML = sXML + "               </ContactInformation>" + Environment.NewLine;
                sXML = sXML + "               <PhysicalLocation>" + Environment.NewLine;
                sXML = sXML + "                  <PhysicalAddress>" + Environment.NewLine;
                sXML = sXML + "                     <addressLine1>" + Environment.NewLine;
                sXML = sXML + "                        <FreeFormText>" + System.Security.SecurityElement.Escape(dsOTM.Tables[0].Rows[0]["C3B11_SOHShipToAdd1"].ToString().Trim()) + "</FreeFormText>" + Environment.NewLine;
                sXML = sXML + "                     </addressLine1>" + Environment.NewLine;
                sXML = sXML + "                     <cityName>" + Environment.NewLine;
                sXML = sXML + "                        <FreeFormText>" + System.Security.SecurityElement.Escape(dsOTM.Tables[0].Rows[0]["C3B11_SOHShipToCity"].ToString().Trim()) + "</FreeFormText>" + Environment.NewLine;
                sXML = sXML + "                     </cityName>" + Environment.NewLine;
                sXML = sXML + "                     <GlobalCountryCode>" + dsOTM.Tables[0].Rows[0]["C3B11_SOHShipToCountry"].ToString().Trim() + "</GlobalCountryCode>" + Environment.NewLine;
                sXML = sXML + "                     <postOfficeBoxIdentifier>" + Environment.NewLine;
                sXML = sXML + "                        <FreeFormText>" + System.Security.SecurityElement.Escape(dsOTM.Tables[0].Rows[0]["C3B11_SOHShipToPostal"].ToString().Trim()) + "</FreeFormText>" + Environment.NewLine;
                sXML = sXML + "                     </postOfficeBoxIdentifier>" + Environment.NewLine;
                sXML = sXML + "                     <regionName>" + Environment.NewLine;
                // The region name is always NA; no region is read from the data.
                sXML = sXML + "                        <FreeFormText>NA</FreeFormText>" + Environment.NewLine;
                sXML = sXML + "                     </regionName>" + Environment.NewLine;
                sXML = sXML + "                  </PhysicalAddress>" + Environment.NewLine;
                sXML = sXML + "               </PhysicalLocation>" + Environment.NewLine;
                sXML = sXML + "            </PartnerDescription>" + Environment.NewLine;
                sXML = sXML + "         </shipTo>" + Environment.NewLine;
                sXML = sXML + "      </ShipmentInformation>" + Environment.NewLine;
                // Counts the line items opened so far, plus one. It is 1 only before the first
                // product group, which is how the loop tells whether a previous line item needs
                // closing.
                int iCont = 1;
                // Table 1 must be ordered so that rows of the same product are next to each other.
                // Products A, A, B give two line items, but A, B, A give three, because grouping
                // compares each row only with the row before it.
                foreach (DataRow drSeriales in dsOTM.Tables[1].Rows)
                {
                    DataRow drRowB = drSeriales;
                    // A product change starts a new line item. The values written in this block,
                    // such as line number, quantity, tracking reference and container serial, come
                    // from the first row of the group only.
                    if (sProduct_Old != drRowB["D3B13_SCDProduct"].ToString().Trim())
                    {
                        if (iCont > 1)
                        {
                            // Closes the previous line item before opening a new one. sCierreContenedor holds
                            // the closing QuantityInformation, ShippingContainerItem and
                            // ShippingContainer tags from the previous row, so it must be appended
                            // before "</ShipmentLineItem>". iCont is 1 only before the first line
                            // item, which keeps a stray closing tag out of the start.
                            sLineas = sLineas + sCierreContenedor + "      </ShipmentLineItem>" + Environment.NewLine;
                        }
                        // Opens ShipmentLineItem, ShippingContainer and ShippingContainerItem and
                        // leaves all three open, so the following serial profiles land inside
                        // ShippingContainerItem until the closing markup is written.
                        sLineas = sLineas + "      <ShipmentLineItem>" + Environment.NewLine;
                        sLineas = sLineas + "         <GlobalProductUnitOfMeasureCode>Each</GlobalProductUnitOfMeasureCode>" + Environment.NewLine;
                        sLineas = sLineas + "         <isPartialShipment>" + Environment.NewLine;
                        sLineas = sLineas + "            <AffirmationIndicator>No</AffirmationIndicator>" + Environment.NewLine;
                        sLineas = sLineas + "         </isPartialShipment>" + Environment.NewLine;
                        // The line number is written without trimming, unlike most other values.
                        sLineas = sLineas + "            <LineNumber>" + drRowB["D3B13_SCDLineNumber"].ToString() + "</LineNumber>" + Environment.NewLine;
                        sLineas = sLineas + "                  <productDescription>" + Environment.NewLine;
                        sLineas = sLineas + "                     <TextualDescription>" + Environment.NewLine;
                        sLineas = sLineas + "                        <primary>" + Environment.NewLine;
                        sLineas = sLineas + "                           <FreeFormText>1</FreeFormText>" + Environment.NewLine;
                        sLineas = sLineas + "                        </primary>" + Environment.NewLine;
                        sLineas = sLineas + "                     </TextualDescription>" + Environment.NewLine;
                        sLineas = sLineas + "                  </productDescription>" + Environment.NewLine;
                        sLineas = sLineas + "         <ProductIdentification>" + Environment.NewLine;
                        sLineas = sLineas + "            <PartnerProductIdentification>" + Environment.NewLine;
                        sLineas = sLineas + "               <GlobalPartnerClassificationCode>Warehouser</GlobalPartnerClassificationCode>" + Environment.NewLine;
                        sLineas = sLineas + "               <ProprietaryProductIdentifier>" + drRowB["D3B13_SCDProduct"].ToString().Trim() + "</ProprietaryProductIdentifier>" + Environment.NewLine;
                        sLineas = sLineas + "               <revisionIdentifier>" + Environment.NewLine;
                        // The revision identifier and the primary description are fixed text and
                        // are not read from the row.
                        sLineas = sLineas + "               <FreeFormText>123</FreeFormText>" + Environment.NewLine;
                        sLineas = sLineas + "               </revisionIdentifier>" + Environment.NewLine;
                        sLineas = sLineas + "            </PartnerProductIdentification>" + Environment.NewLine;
                        sLineas = sLineas + "         </ProductIdentification>" + Environment.NewLine;
                        sLineas = sLineas + "         <QuantityInformation>" + Environment.NewLine;
                        sLineas = sLineas + "            <shippedQuantity>" + Environment.NewLine;
                        // This shippedQuantity comes from the group's first row. The inner one in
                        // sCierreContenedor comes from the group's last row, so the two differ if
                        // the rows of one product carry different quantities.
                        sLineas = sLineas + "               <ProductQuantity>" + drRowB["Quantity"].ToString().Trim() + "</ProductQuantity>" + Environment.NewLine;
                        sLineas = sLineas + "            </shippedQuantity>" + Environment.NewLine;
                        sLineas = sLineas + "         </QuantityInformation>" + Environment.NewLine;
                        sLineas = sLineas + "         <ShippingContainer>" + Environment.NewLine;
                        sLineas = sLineas + "            <FreightTrackingReference>" + Environment.NewLine;
                        sLineas = sLineas + "               <GlobalTrackingReferenceTypeCode>Master Airwaybill Number</GlobalTrackingReferenceTypeCode>" + Environment.NewLine;
                        // The tracking reference and the container serial identifier are taken
                        // once per product group, from its first row.
                        sLineas = sLineas + "               <ProprietaryShipmentTrackingIdentifier>" + drRowB["D3B13_SCDReference"].ToString().Trim() + "</ProprietaryShipmentTrackingIdentifier>" + Environment.NewLine;
                        sLineas = sLineas + "            </FreightTrackingReference>" + Environment.NewLine;
                        sLineas = sLineas + "            <shippingContainerIdentifier>" + Environment.NewLine;
                        sLineas = sLineas + "               <ProprietarySerialIdentifier>" + drRowB["D3B13_SCDProductSerial"].ToString().Trim() + "</ProprietarySerialIdentifier>" + Environment.NewLine;
                        sLineas = sLineas + "            </shippingContainerIdentifier>" + Environment.NewLine;
                        sLineas = sLineas + "            <ShippingContainerItem>" + Environment.NewLine;
                        // Remembers this product so that following rows with the same product only
                        // add serial profiles to the open container item.
                        sProduct_Old = drRowB["D3B13_SCDProduct"].ToString().Trim();
                        iCont = iCont + 1;
                    }
                    sSerial = drRowB["D3B13_SCDProduct"].ToString().Trim();
                    // Each row that passes this check adds one ManufacturerProfile to the
                    // ShippingContainerItem opened for its product, so a product with three serial
                    // rows carries three profiles in one item.
                    if (sSerialLine != drRowB["D3B13_SCSSerialNumber"].ToString().Trim())
                    {
                        sLineas = sLineas + "              <ManufacturerProfile>" + Environment.NewLine;
                        // countryOfOrigin is written only when COO has text, and is left out
                        // entirely when it is blank.
                        if (drRowB["COO"].ToString().Trim().Length > 0)
                        {
                            sLineas = sLineas + "                <countryOfOrigin>" + Environment.NewLine;
                            sLineas = sLineas + "                    <GlobalCountryCode>" + drRowB["COO"].ToString().Trim() + "</GlobalCountryCode>" + Environment.NewLine;
                            sLineas = sLineas + "                </countryOfOrigin>" + Environment.NewLine;
                        }
                        sLineas = sLineas + "                <shippedProductSerialIdentifier>" + Environment.NewLine;
                        if (drRowB["D3B13_SCSSerialNumber"].ToString().Trim().Length == 0)
                            sLineas = sLineas + "                  <ProprietarySerialIdentifier/>" + Environment.NewLine;
                        else
                            sLineas = sLineas + "                  <ProprietarySerialIdentifier>" + drRowB["D3B13_SCSSerialNumber"].ToString().Trim() + "</ProprietarySerialIdentifier>" + Environment.NewLine;
                        sLineas = sLineas + "                </shippedProductSerialIdentifier>" + Environment.NewLine;
                        sLineas = sLineas + "              </ManufacturerProfile>" + Environment.NewLine;
                        iContSerial = iContSerial + 1;
                    }
                    // Rebuilt on every row, so when the product changes or the loop ends, the
                    // closing markup written is the one built from the last row of the group. For
                    // rows A qty 5 then A qty 7, the inner quantity reads 7.
                    sCierreContenedor = "              <QuantityInformation>" + Environment.NewLine;
                    sCierreContenedor = sCierreContenedor + "                <shippedQuantity>" + Environment.NewLine;
                    sCierreContenedor = sCierreContenedor + "                  <ProductQuantity>" + drRowB["Quantity"].ToString() + "</ProductQuantity>" + Environment.NewLine;
                    sCierreContenedor = sCierreContenedor + "              </shippedQuantity>" + Environment.NewLine;
                    sCierreContenedor = sCierreContenedor + "              </QuantityInformation>" + Environment.NewLine;
                    sCierreContenedor = sCierreContenedor + "            </ShippingContainerItem>" + Environment.NewLine;
                    sCierreContenedor = sCierreContenedor + "         </ShippingContainer>" + Environment.NewLine;
                    iContSerial = 0;
                }
                // Closes the last line item. If table 1 has no rows, sCierreContenedor is still empty and
                // this writes a lone "</ShipmentLineItem>" with no opening tag.
                sLineas = sLineas + sCierreContenedor + "      </ShipmentLineItem>" + Environment.NewLine;
                // The line items are placed after ShipmentInformation and before
                // ShipmentConfirmation closes.
                sXML = sXML + sLineas;
                sXML = sXML + "   </ShipmentConfirmation>" + Environment.NewLine;
                sXML = sXML + "   <thisDocumentGenerationDateTime>" + Environment.NewLine;
                // The generation timestamp is read from C3B13_DocDateTime, not from the clock,
                // using the same literal T, .000 and Z format as the other dates.
                sXML = sXML + "      <DateTimeStamp>" + string.Format("{0:yyyyMMddTHHmmss.000Z}", DateTime.Parse(dsOTM.Tables[0].Rows[0]["C3B13_DocDateTime"].ToString().Trim())) + "</DateTimeStamp>" + Environment.NewLine;
                sXML = sXML + "   </thisDocumentGenerationDateTime>" + Environment.NewLine;
                sXML = sXML + "   <thisDocumentIdentifier>" + Environment.NewLine;
                // The document identifier is copied from C3B13_DocDocId without checks.
                sXML = sXML + "      <ProprietaryDocumentIdentifier>" + dsOTM.Tables[0].Rows[0]["C3B13_DocDocId"].ToString().Trim() + "</ProprietaryDocumentIdentifier>" + Environment.NewLine;
                sXML = sXML + "   </thisDocumentIdentifier>" + Environment.NewLine;
                // The whole toRole block is fixed text: contact, role, business identifier and
                // classification are not read from the DataSet.
                sXML = sXML + "   <toRole>" + Environment.NewLine;
                sXML = sXML + "      <PartnerRoleDescription>" + Environment.NewLine;
                sXML = sXML + "         <ContactInformation>" + Environment.NewLine;
                sXML = sXML + "            <contactName>Global Support</contactName>" + Environment.NewLine;
                sXML = sXML + "            <EmailAddress>b2b-support@partner.example</EmailAddress>" + Environment.NewLine;
                sXML = sXML + "            <telephoneNumber>0000000000</telephoneNumber>" + Environment.NewLine;
                sXML = sXML + "         </ContactInformation>" + Environment.NewLine;
                sXML = sXML + "         <GlobalPartnerRoleClassificationCode>Shipper</GlobalPartnerRoleClassificationCode>" + Environment.NewLine;
                sXML = sXML + "         <PartnerDescription>" + Environment.NewLine;
                sXML = sXML + "            <BusinessDescription>" + Environment.NewLine;
                sXML = sXML + "               <GlobalBusinessIdentifier>112195347</GlobalBusinessIdentifier>" + Environment.NewLine;
                sXML = sXML + "               <GlobalSupplyChainCode>Electronic Components</GlobalSupplyChainCode>" + Environment.NewLine;
                sXML = sXML + "            </BusinessDescription>" + Environment.NewLine;
                sXML = sXML + "            <GlobalPartnerClassificationCode>Manufacturer</GlobalPartnerClassificationCode>" + Environment.NewLine;
                sXML = sXML + "         </PartnerDescription>" + Environment.NewLine;
                sXML = sXML + "      </PartnerRoleDescription>" + Environment.NewLine;
                sXML = sXML + "   </toRole>" + Environment.NewLine;
                sXML = sXML + "</Pip3B13ShippingOrderConfirmationNotification>" + Environment.NewLine;
                // Reached only when every step above has finished, so true means sXML holds the
                // complete document through the closing root tag.
                fResult = true;
            }
            catch (Exception)
            {
                // Any exception lands here: a missing table, row or column, or a date, integer or
                // float that will not parse. Because sXML is a ref parameter assigned step by
                // step, the caller is left holding whatever text was built before the failure.
                fResult = false;
            }
            // The caller must check this flag before using sXML, because false can come with a
            // partly built string.
            return fResult;
        }
    }
}
