-- FH_CALRANEX: the tables and procedures of PelvaVia's processors of inbound B2B files (3A4, 4B3,
-- 3B12, SHON, 3C3, 3B18/TCAD, 3C9; examples/Procesa runs them), and FH_CALRANEX_SYSTEM's SIR call.
SET NAMES utf8mb4;
SET SESSION sql_mode = 'STRICT_TRANS_TABLES,NO_ENGINE_SUBSTITUTION,NO_BACKSLASH_ESCAPES';
USE FH_CALRANEX;

-- 3A4 purchase order confirmation (Proc3A4 in, Genera3A4 out) -------------------------------------

CREATE TABLE IF NOT EXISTS b2b_3a4cab (
  Id_B2B_3A4_Cab int NOT NULL PRIMARY KEY,
  Id_Incidencia int NULL,
  almacen int NULL,
  C3A4_DocRegId varchar(10) NULL, C3A4_DocPipId varchar(50) NULL, C3A4_DocFunCode varchar(50) NULL,
  C3A4_DocDocId varchar(255) NULL, C3A4_DocDateTime datetime NULL, C3A4_DocReqId varchar(255) NULL,
  C3A4_DocReqDate datetime NULL,
  C3A4_F_RRegId varchar(10) NULL, C3A4_F_RClassCode varchar(255) NULL, C3A4_F_RPartnerId varchar(255) NULL,
  C3A4_F_RChainCode varchar(255) NULL, C3A4_F_RPartnerCode varchar(255) NULL, C3A4_F_RContactName varchar(255) NULL,
  C3A4_F_REmail varchar(255) NULL, C3A4_F_RTelephone varchar(255) NULL,
  C3A4_T_RRegId varchar(10) NULL, C3A4_T_RClassCode varchar(255) NULL, C3A4_T_RPartnerId varchar(255) NULL,
  C3A4_T_RChainCode varchar(255) NULL, C3A4_T_RPartnerCode varchar(255) NULL, C3A4_T_RContactName varchar(255) NULL,
  C3A4_T_REmail varchar(255) NULL, C3A4_T_RTelephone varchar(255) NULL,
  C3A4_S_TRegId varchar(10) NULL, C3A4_S_TClassCode varchar(255) NULL, C3A4_S_TPartnerCode varchar(255) NULL,
  C3A4_S_TPartnerName varchar(255) NULL, C3A4_S_TLocationCode varchar(255) NULL, C3A4_S_TLocation varchar(255) NULL,
  C3A4_RSFRegId varchar(10) NULL, C3A4_RSFTpAccount varchar(255) NULL, C3A4_RSFTpLocation varchar(255) NULL,
  C3A4_PO_RegId varchar(10) NULL, C3A4_PO_DocumentReference varchar(255) NULL, C3A4_PO_DocumentIdentifier varchar(255) NULL,
  C3A4_PO_PurchaseOrder varchar(255) NULL, C3A4_PO_PurchaseOrderStatus varchar(50) NULL, C3A4_PO_DropShip varchar(50) NULL,
  C3A4_Archivo varchar(500) NULL,
  KEY ix_3a4_incidencia (Id_Incidencia)
);

CREATE TABLE IF NOT EXISTS b2b_3a4det (
  Id_B2B_3A4_Det int NOT NULL PRIMARY KEY,
  Id_B2B_3A4_Cab int NOT NULL,
  D3A4_PRORegId varchar(10) NULL, D3A4_PROBuyerLine varchar(50) NULL, D3A4_PROOrderStatus varchar(50) NULL,
  D3A4_PROReasonCode varchar(255) NULL, D3A4_PROLineNumber varchar(50) NULL, D3A4_PROClasificationCode varchar(255) NULL,
  D3A4_PROProductIdentification varchar(255) NULL, D3A4_PROUnit varchar(50) NULL, D3A4_PRORequestQuantity varchar(50) NULL,
  D3A4_PROScheduledQuantity varchar(50) NULL, D3A4_PROProductQuantity varchar(50) NULL, D3A4_PROTransportationCode varchar(255) NULL,
  D3A4_PROTransportationDate datetime NULL, D3A4_PRODropShip varchar(50) NULL,
  KEY ix_3a4det_cab (Id_B2B_3A4_Cab)
);

-- 4B3 consumption notice (Proc4B3 in, Genera4b3 out) ----------------------------------------------

CREATE TABLE IF NOT EXISTS b2b_4b3cab (
  Id_B2B_4B3_Cab int NOT NULL PRIMARY KEY,
  Id_IncidenciaEntrada int NULL,
  C4B3_DocRegId varchar(10) NULL, C4B3_DocPipId varchar(50) NULL, C4B3_DocFunCode varchar(50) NULL,
  C4B3_DocDocId varchar(255) NULL, C4B3_DocDateTime datetime NULL, C4B3_DocReqId varchar(255) NULL,
  C4B3_DocReqDate varchar(50) NULL,
  C4B3_F_RRegId varchar(10) NULL, C4B3_F_RClassCode varchar(255) NULL, C4B3_F_RPartnerId varchar(255) NULL,
  C4B3_F_RChainCode varchar(255) NULL, C4B3_F_RPartnerCode varchar(255) NULL, C4B3_F_RContactName varchar(255) NULL,
  C4B3_F_REmail varchar(255) NULL, C4B3_F_RTelephone varchar(255) NULL,
  C4B3_T_RRegId varchar(10) NULL, C4B3_T_RClassCode varchar(255) NULL, C4B3_T_RPartnerId varchar(255) NULL,
  C4B3_T_RChainCode varchar(255) NULL, C4B3_T_RPartnerCode varchar(255) NULL, C4B3_T_RContactName varchar(255) NULL,
  C4B3_T_REmail varchar(255) NULL, C4B3_T_RTelephone varchar(255) NULL,
  C4B3_CP_RegId varchar(10) NULL, C4B3_CP_PartnerReference varchar(255) NULL, C4B3_CP_ClassCode varchar(255) NULL,
  C4B3_CP_PartnerName varchar(255) NULL, C4B3_CP_PartnerBusiness varchar(255) NULL, C4B3_CP_LocationCode varchar(255) NULL,
  C4B3_CP_Location varchar(255) NULL,
  C4B3_CONRegId varchar(10) NULL, C4B3_CONDocumentReference varchar(255) NULL, C4B3_CONDocumentIdentifier varchar(255) NULL,
  C4B3_CONDocumentGeneration datetime NULL, C4B3_Archivo varchar(500) NULL,
  KEY ix_4b3_entrada (Id_IncidenciaEntrada),
  KEY ix_4b3_documento (C4B3_CONDocumentIdentifier)
);

CREATE TABLE IF NOT EXISTS b2b_4b3det (
  Id_B2B_4B3_Det int NOT NULL PRIMARY KEY,
  Id_B2B_4B3_Cab int NOT NULL,
  D4B3_COPRegId varchar(10) NULL, D4B3_COPLineNumber varchar(50) NULL, D4B3_COPProductIdentification varchar(255) NULL,
  D4B3_COPProductIdentifier varchar(255) NULL, D4B3_COPDescription varchar(255) NULL, D4B3_COPUnit varchar(50) NULL,
  D4B3_COPConsumption varchar(50) NULL, D4B3_COPConsumptionDate datetime NULL, D4B3_COPProductQuantity varchar(50) NULL,
  D4B3_COPGlobalInventory varchar(255) NULL, D4B3_COPInventoryQuantity varchar(50) NULL,
  KEY ix_4b3det_cab (Id_B2B_4B3_Cab)
);

-- 3B12 shipping order confirmation and request (proc3B12_con, proc3B12_req; Genera3B12 out) ------

CREATE TABLE IF NOT EXISTS b2b_3b12cab (
  Id_B2B_3B12_Cab int NOT NULL PRIMARY KEY,
  Id_Incidencia int NULL,
  almacen int NULL,
  C3B12_DocRegId varchar(10) NULL, C3B12_DocPipId varchar(50) NULL, C3B12_DocFunCode varchar(50) NULL,
  C3B12_DocDocId varchar(255) NULL, C3B12_DocDateTime datetime NULL, C3B12_DocReqId varchar(255) NULL,
  C3B12_DocReqDate datetime NULL,
  C3B12_F_RRegId varchar(10) NULL, C3B12_F_RClassCode varchar(255) NULL, C3B12_F_RPartnerId varchar(255) NULL,
  C3B12_F_RChainCode varchar(255) NULL, C3B12_F_RPartClassCode varchar(255) NULL, C3B12_F_RContactName varchar(255) NULL,
  C3B12_F_REmail varchar(255) NULL, C3B12_F_RTelephone varchar(255) NULL,
  C3B12_T_RRegId varchar(10) NULL, C3B12_T_RClassCode varchar(255) NULL, C3B12_T_RPartnerId varchar(255) NULL,
  C3B12_T_RChainCode varchar(255) NULL, C3B12_T_RPartClassCode varchar(255) NULL, C3B12_T_RContactName varchar(255) NULL,
  C3B12_T_REmail varchar(255) NULL, C3B12_T_RTelephone varchar(255) NULL,
  C3B12_S_FRegId varchar(10) NULL, C3B12_S_FPartnerCode varchar(255) NULL, C3B12_S_FBusinessName varchar(255) NULL,
  C3B12_S_FTpAccount varchar(255) NULL, C3B12_S_FTpLocation varchar(255) NULL,
  C3B12_S_TRegId varchar(10) NULL, C3B12_S_TClassCode varchar(255) NULL, C3B12_S_TPartName varchar(255) NULL,
  C3B12_S_TLocationCode varchar(255) NULL, C3B12_S_TLocation varchar(255) NULL,
  C3B12_SORRegId varchar(10) NULL, C3B12_SOROrderNumber varchar(255) NULL, C3B12_SOROrderDate datetime NULL,
  C3B12_SOROrderStatus varchar(50) NULL, C3B12_SORDocumentReference varchar(255) NULL, C3B12_SORRequestingOrder varchar(255) NULL,
  C3B12_SORMerged varchar(50) NULL, C3B12_SORDutyPaid varchar(50) NULL, C3B12_SORRoutingInformation varchar(255) NULL,
  C3B12_SOROrderReason varchar(255) NULL, C3B12_In bit NULL, C3B12_Archivo varchar(500) NULL,
  KEY ix_3b12_orden (C3B12_SOROrderNumber),
  KEY ix_3b12_incidencia (Id_Incidencia)
);

CREATE TABLE IF NOT EXISTS b2b_3b12det (
  Id_B2B_3B12_Det int NOT NULL PRIMARY KEY,
  Id_B2B_3B12_Cab int NOT NULL,
  D3B12_SLIRegId varchar(10) NULL, D3B12_SLILineNumber varchar(50) NULL, D3B12_SLIClassificationCode varchar(255) NULL,
  D3B12_SLIProductIdentification varchar(255) NULL, D3B12_SLIUnit varchar(50) NULL, D3B12_SLIHazardous varchar(50) NULL,
  D3B12_SLIQuantityRequested varchar(50) NULL, D3B12_SLIQuantityConfirmed varchar(50) NULL,
  D3B12_SLIOrderStatus varchar(50) NULL, D3B12_SLIOrderReason varchar(255) NULL,
  KEY ix_3b12det_cab (Id_B2B_3B12_Cab)
);

-- 3C3 invoice notice (Proc3C3) -------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS b2b_3c3 (
  Id_B2B_3C3 int NOT NULL PRIMARY KEY,
  C3C3_Factura varchar(255) NULL, C3C3_FechaFactura varchar(50) NULL, C3C3_Orden varchar(255) NULL,
  C3C3_Importe decimal(18,2) NULL, C3C3_Moneda varchar(10) NULL,
  C3C3_Archivo varchar(255) NULL, C3C3_Fecha datetime NULL, C3C3_XML longtext NULL,
  KEY ix_3c3_factura (C3C3_Factura)
);

-- 3C9 incident notice (clsFHL_B2B_3C9): the inbound XML register, then the incident -------------

ALTER TABLE FHL_XML_Entrante ADD COLUMN IF NOT EXISTS ID_XML_Tipo int NULL,
  ADD COLUMN IF NOT EXISTS ID_PersonaUsuario int NULL, ADD COLUMN IF NOT EXISTS ID_Estatus int NULL,
  ADD COLUMN IF NOT EXISTS Xen_XML longtext NULL;

CREATE TABLE IF NOT EXISTS b2b_3c9 (
  Id_B2B_3C9 int NOT NULL PRIMARY KEY,
  ID_XML_Entrante int NULL,
  C3C9_DocDocId varchar(255) NULL, C3C9_Orden varchar(255) NULL, C3C9_Codigo varchar(50) NULL,
  C3C9_Descripcion varchar(1000) NULL, ID_PersonaUsuario int NULL, C3C9_Fecha datetime NULL,
  KEY ix_3c9_xml (ID_XML_Entrante)
);

-- 3B18 / TCAD shipping documentation (Proc3b18, ProcTCAD) ------------------------------------------

CREATE TABLE IF NOT EXISTS b2b_tcad (
  Id_B2B_TCAD int NOT NULL PRIMARY KEY,
  TCAD_SO varchar(255) NULL, TCAD_Bultos decimal(18,2) NULL, TCAD_Peso decimal(18,3) NULL,
  TCAD_Pais varchar(10) NULL, TCAD_EsExportacion bit NULL, TCAD_Archivo varchar(255) NULL,
  TCAD_Fecha datetime NULL, TCAD_PesoEnviado decimal(18,3) NULL, TCAD_BultosEnviados decimal(18,2) NULL,
  TCAD_FechaExporta datetime NULL,
  KEY ix_tcad_so (TCAD_SO)
);

-- Settings of the FHL processes in FH_CALRANEX (RutaPendientes: where the 3B18 weight file goes).
CREATE TABLE IF NOT EXISTS FHL_GestionParametro (
  Pag_Parametro varchar(100) NOT NULL PRIMARY KEY,
  Pag_Valor varchar(1000) NULL
);
INSERT IGNORE INTO FHL_GestionParametro (Pag_Parametro, Pag_Valor) VALUES ('RutaPendientes', 'c:\B2B\Calranex\pendientes');

-- Where Proc3b18 leaves a 3B18 that is not a TCAD.
INSERT INTO FH_GESTION.fh_gestionparametro (id_persona, pag_parametro, pag_valor)
SELECT 173, 'ID_b2b_out_destinotxt', 'c:\B2B\Calranex\3b18' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM FH_GESTION.fh_gestionparametro g WHERE g.pag_parametro = 'ID_b2b_out_destinotxt');

DELIMITER $$

-- 4B3 received (Proc4B3, execute @r = Sp_B2B4B3 documento, entidad): ties the newest 4B3 of the
-- document to the ticket it names. When that is an outbound order still open and not posted, the consumption
-- cancels it: the ticket is cancelled, its 3B3 SSG header is written and the return value is 100
-- (the caller then sends the 3B3). 0 otherwise; 1 when no ticket has that reference.
CREATE OR REPLACE PROCEDURE Sp_B2B4B3(IN pDocumento varchar(255), IN pEntidad int)
BEGIN
  DECLARE vInc, vEstatus, vId int;
  SELECT MAX(i.Id_Incidencia) INTO vInc FROM FH_GESTION.fh_incidencia i
   WHERE i.Inc_Identificador = pDocumento AND (pEntidad IS NULL OR i.Id_Entidad = pEntidad);
  IF vInc IS NULL THEN
    SET @RETURN_VALUE = 1;
    SELECT 1 AS Error, CONCAT('No existe el ticket ', IFNULL(pDocumento, '')) AS Descripcion;
  ELSE
    UPDATE b2b_4b3cab c SET c.Id_IncidenciaEntrada = vInc
     WHERE c.Id_B2B_4B3_Cab = (SELECT MAX(x.Id_B2B_4B3_Cab) FROM b2b_4b3cab x WHERE x.C4B3_CONDocumentIdentifier = pDocumento);
    SELECT i.Id_Estatus INTO vEstatus FROM FH_GESTION.fh_incidencia i WHERE i.Id_Incidencia = vInc;
    SET @RETURN_VALUE = 0;
    IF vEstatus = 1 AND EXISTS (SELECT 1 FROM b2b_3b3cab b WHERE b.Id_Incidencia = vInc AND b.C3B3_SSHShipCode = 'SIR')
       AND NOT EXISTS (SELECT 1 FROM salida s WHERE s.Id_Incidencia = vInc) THEN
      UPDATE FH_GESTION.fh_incidencia i SET i.Id_Estatus = 2,
             i.Inc_Nota = LEFT(CONCAT(IFNULL(i.Inc_Nota, ''), ' Cancelado por 4B3'), 4000)
       WHERE i.Id_Incidencia = vInc;
      SELECT IFNULL(MAX(b.Id_B2B_3B3_Cab), 0) + 1 INTO vId FROM b2b_3b3cab b;
      INSERT INTO b2b_3b3cab (Id_B2B_3B3_Cab, Id_Incidencia, almacen, C3B3_DocRegId, C3B3_DocPipId, C3B3_DocFunCode,
        C3B3_DocDocId, C3B3_DocDocVersion, C3B3_DocDateTime,
        C3B3_F_RRegId, C3B3_F_RClassCode, C3B3_F_RPartnerId, C3B3_F_RPartnerName, C3B3_F_RChainCode, C3B3_F_RPartClassCode,
        C3B3_F_RContactName, C3B3_F_REmail, C3B3_F_RTelephone,
        C3B3_T_RRegId, C3B3_T_RClassCode, C3B3_T_RPartnerId, C3B3_T_RPartnerName, C3B3_T_RChainCode, C3B3_T_RPartClassCode,
        C3B3_T_RContactName, C3B3_T_REmail, C3B3_T_RTelephone,
        C3B3_SSHRegId, C3B3_SSHMessageDate, C3B3_SSHOrderNumber, C3B3_SSHSignature, C3B3_SSHScacCode, C3B3_SSHDateTimeEvent,
        C3B3_SSHShipCode, C3B3_SSHShipDescription, C3B3_SSHShipReporting, C3B3_SSHShipReference, C3B3_SSHShipType,
        C3B3_SSHTpAccount, C3B3_SSHTpLocation, C3B3_SSHService, C3B3_SSHWeigth, C3B3_SSHUom, C3B3_SSHPhoneContact)
      SELECT vId, b.Id_Incidencia, b.almacen, b.C3B3_DocRegId, b.C3B3_DocPipId, b.C3B3_DocFunCode,
        CONCAT('3B3', LPAD(vId, 9, '0')), b.C3B3_DocDocVersion, NOW(),
        b.C3B3_F_RRegId, b.C3B3_F_RClassCode, b.C3B3_F_RPartnerId, b.C3B3_F_RPartnerName, b.C3B3_F_RChainCode, b.C3B3_F_RPartClassCode,
        b.C3B3_F_RContactName, b.C3B3_F_REmail, b.C3B3_F_RTelephone,
        b.C3B3_T_RRegId, b.C3B3_T_RClassCode, b.C3B3_T_RPartnerId, b.C3B3_T_RPartnerName, b.C3B3_T_RChainCode, b.C3B3_T_RPartClassCode,
        b.C3B3_T_RContactName, b.C3B3_T_REmail, b.C3B3_T_RTelephone,
        b.C3B3_SSHRegId, NOW(), b.C3B3_SSHOrderNumber, b.C3B3_SSHSignature, b.C3B3_SSHScacCode, NOW(),
        'SSG', 'Shipment Cancelled', b.C3B3_SSHShipReporting, b.C3B3_SSHShipReference, b.C3B3_SSHShipType,
        b.C3B3_SSHTpAccount, b.C3B3_SSHTpLocation, b.C3B3_SSHService, b.C3B3_SSHWeigth, b.C3B3_SSHUom, b.C3B3_SSHPhoneContact
        FROM b2b_3b3cab b
       WHERE b.Id_B2B_3B3_Cab = (SELECT MAX(x.Id_B2B_3B3_Cab) FROM b2b_3b3cab x WHERE x.Id_Incidencia = vInc AND x.C3B3_SSHShipCode = 'SIR');
      SET @RETURN_VALUE = 100;
    END IF;
    SELECT 0 AS Error, '' AS Descripcion;
  END IF;
END$$

-- 3B12 received (proc3B12_req): the order of the newest 3B12 becomes a ticket of the entity (an
-- order already open keeps its ticket). One result set; column 0 is 0 when received.
CREATE OR REPLACE PROCEDURE sp_b2b3b12_Calranex_FHL_Orden(IN pOrden varchar(255), IN pEntidad int)
BEGIN
  DECLARE vCab, vInc int;
  SELECT MAX(c.Id_B2B_3B12_Cab) INTO vCab FROM b2b_3b12cab c WHERE c.C3B12_SOROrderNumber = pOrden;
  IF vCab IS NULL THEN
    SELECT 1 AS Error, CONCAT('No existe la orden ', IFNULL(pOrden, '')) AS Descripcion;
  ELSE
    SELECT MAX(i.Id_Incidencia) INTO vInc FROM FH_GESTION.fh_incidencia i
     WHERE i.Inc_Identificador = pOrden AND i.Id_Entidad = pEntidad AND IFNULL(i.Id_Estatus, 0) <> 2;
    IF vInc IS NULL THEN
      SELECT IFNULL(MAX(i.Id_Incidencia), 0) + 1 INTO vInc FROM FH_GESTION.fh_incidencia i;
      INSERT INTO FH_GESTION.fh_incidencia (Id_Incidencia, Id_Entidad, Id_Estatus, Almacen, Inc_Identificador, Inc_Nota, Inc_Fecha_Alta)
      SELECT vInc, pEntidad, 1, c.almacen, pOrden, CONCAT('3B12 ', IFNULL(c.C3B12_Archivo, '')), NOW()
        FROM b2b_3b12cab c WHERE c.Id_B2B_3B12_Cab = vCab;
      CALL FH_GESTION.sp_b2bPasosTicket(vInc, 14);
    END IF;
    UPDATE b2b_3b12cab c SET c.Id_Incidencia = vInc WHERE c.Id_B2B_3B12_Cab = vCab;
    SELECT 0 AS Error, '' AS Descripcion, vInc AS Id_Incidencia;
  END IF;
END$$

-- SHON shipment order (ProcesoSHON): the order of the XML is stored as a 3B11 order with its lines.
-- Error 1 when the file was already stored.
CREATE OR REPLACE PROCEDURE sp_NuevoStore(IN XML longtext, IN ARchivo varchar(255))
BEGIN
  DECLARE vX longtext DEFAULT XML;
  DECLARE vArchivo varchar(255) DEFAULT ARchivo;
  DECLARE vCab, vDet, i, n int;
  DECLARE vOrden varchar(255) DEFAULT ExtractValue(vX, '/ShipmentOrderNotification/YourRefNumber');
  IF vOrden = '' THEN
    SELECT 2 AS Error, 'El archivo no trae YourRefNumber' AS Descripcion;
  ELSEIF EXISTS (SELECT 1 FROM b2b_3b11cab c WHERE c.C3B11_Archivo = vArchivo AND c.C3B11_SOHOrderNumber = vOrden) THEN
    SELECT 1 AS Error, CONCAT('El archivo ', vArchivo, ' ya se proceso') AS Descripcion;
  ELSE
    SELECT IFNULL(MAX(c.Id_B2B_3B11_Cab), 0) + 1 INTO vCab FROM b2b_3b11cab c;
    INSERT INTO b2b_3b11cab (Id_B2B_3B11_Cab, C3B11_DocRegId, C3B11_DocPipId, C3B11_DocDocId, C3B11_DocDateTime,
      C3B11_SOHRegId, C3B11_SOHOrderNumber, C3B11_SOHOrderDate, C3B11_SOHShipping, C3B11_SOHTpLocation,
      C3B11_SOHShipTo, C3B11_SOHShipToAdd1, C3B11_SOHShipToAdd2, C3B11_SOHShipToCity, C3B11_SOHShipToState,
      C3B11_SOHShipToCountry, C3B11_SOHShipToPostal, C3B11_SOHShiptoContactName, C3B11_SOHShiptoTelephone, C3B11_Archivo)
    VALUES (vCab, 'DOC', 'SHON', vOrden, NOW(), 'SOH', vOrden,
      NULLIF(ExtractValue(vX, '/ShipmentOrderNotification/OrderDate'), ''),
      ExtractValue(vX, '/ShipmentOrderNotification/SHTPRefNumber'), ExtractValue(vX, '/ShipmentOrderNotification/Depot'),
      ExtractValue(vX, '//Receiver/Name'), ExtractValue(vX, '//Receiver/Street'), ExtractValue(vX, '//Receiver/Colonia'),
      ExtractValue(vX, '//Receiver/City'), ExtractValue(vX, '//Receiver/State'), ExtractValue(vX, '//Receiver/Country'),
      ExtractValue(vX, '//Receiver/PostalCode'), ExtractValue(vX, '//Receiver/Contact'), ExtractValue(vX, '//Receiver/Phone'), vArchivo);
    SELECT IFNULL(MAX(d.Id_B2B_3B11_Det), 0) INTO vDet FROM b2b_3b11det d;
    SET i = 1, n = ExtractValue(vX, 'count(/ShipmentOrderNotification/Item)');
    WHILE i <= n DO
      INSERT INTO b2b_3b11det (Id_B2B_3B11_Det, Id_B2B_3B11_Cab, D3B11_SOIRegId, D3B11_SOILineNumber, D3B11_SOIProduct,
        D3B11_SOIProductDesc, D3B11_SOIQuantity)
      VALUES (vDet + i, vCab, 'SOI', i, ExtractValue(vX, CONCAT('/ShipmentOrderNotification/Item[', i, ']/PartNumber')),
        ExtractValue(vX, CONCAT('/ShipmentOrderNotification/Item[', i, ']/Description')),
        ExtractValue(vX, CONCAT('/ShipmentOrderNotification/Item[', i, ']/Quantity')) + 0);
      SET i = i + 1;
    END WHILE;
    SELECT 0 AS Error, '' AS Descripcion, vOrden AS YourRefNumber;
  END IF;
END$$

-- 3C3 invoice received (Proc3C3): the invoice of the XML is stored once.
CREATE OR REPLACE PROCEDURE sp_MELVIFEN_B2B_3C3(IN Xen_XML longtext, IN Archivo varchar(255))
BEGIN
  DECLARE vX longtext DEFAULT Xen_XML;
  DECLARE vArchivo varchar(255) DEFAULT Archivo;
  DECLARE vFactura varchar(255) DEFAULT ExtractValue(vX, '//Invoice/InvoiceNumber');
  DECLARE vId int;
  IF vFactura = '' THEN
    SELECT 2 AS Error, 'El archivo no trae el numero de factura' AS Descripcion;
  ELSEIF EXISTS (SELECT 1 FROM b2b_3c3 f WHERE f.C3C3_Factura = vFactura) THEN
    SELECT 1 AS Error, CONCAT('La factura ', vFactura, ' ya se recibio') AS Descripcion;
  ELSE
    SELECT IFNULL(MAX(f.Id_B2B_3C3), 0) + 1 INTO vId FROM b2b_3c3 f;
    INSERT INTO b2b_3c3 (Id_B2B_3C3, C3C3_Factura, C3C3_FechaFactura, C3C3_Orden, C3C3_Importe, C3C3_Moneda, C3C3_Archivo, C3C3_Fecha, C3C3_XML)
    VALUES (vId, vFactura, ExtractValue(vX, '//Invoice/InvoiceDate'), ExtractValue(vX, '//Invoice/OrderNumber'),
      NULLIF(ExtractValue(vX, '//Invoice/TotalAmount'), ''), ExtractValue(vX, '//Invoice/Currency'), vArchivo, NOW(), vX);
    SELECT 0 AS Error, '' AS Descripcion;
  END IF;
END$$

-- Inbound XML register (guardaXML of the XML readers): a new row; ID_XML_Entrante goes back.
CREATE OR REPLACE PROCEDURE sp_FHL_XML_Entrante(IN ID_XML_Tipo int, IN ID_PersonaUsuario int, IN ID_Estatus int,
  IN Xen_XML_ArchivoNombre varchar(255), IN Xen_XML longtext)
BEGIN
  DECLARE vTipo int DEFAULT ID_XML_Tipo;
  DECLARE vUsuario int DEFAULT ID_PersonaUsuario;
  DECLARE vEstatus int DEFAULT ID_Estatus;
  DECLARE vNombre varchar(255) DEFAULT Xen_XML_ArchivoNombre;
  DECLARE vX longtext DEFAULT Xen_XML;
  DECLARE vId int;
  SELECT IFNULL(MAX(x.ID_XML_Entrante), 0) + 1 INTO vId FROM FHL_XML_Entrante x;
  INSERT INTO FHL_XML_Entrante (ID_XML_Entrante, ID_XML_Tipo, ID_PersonaUsuario, ID_Estatus, Xen_XML_ArchivoNombre, Xen_XML, Xen_Fecha)
  VALUES (vId, vTipo, vUsuario, vEstatus, vNombre, vX, NOW());
  SELECT 0 AS Error, '' AS ErrorDesc, vId AS ID_XML_Entrante;
END$$

-- 3C9 incident (procesa_B2B_3C9): the incident of a registered XML is stored and the XML marked
-- processed (estatus 2).
CREATE OR REPLACE PROCEDURE sp_FHL_B2B_3C9_Almacena(IN ID_XML_Entrante int, IN ID_PersonaUsuario int)
BEGIN
  DECLARE vXml int DEFAULT ID_XML_Entrante;
  DECLARE vUsuario int DEFAULT ID_PersonaUsuario;
  DECLARE vX longtext;
  DECLARE vId int;
  SELECT MAX(x.Xen_XML) INTO vX FROM FHL_XML_Entrante x WHERE x.ID_XML_Entrante = vXml;
  IF IFNULL(ExtractValue(vX, '//Incident/OrderNumber'), '') = '' THEN
    SELECT 1 AS Error, CONCAT('El XML ', IFNULL(vXml, ''), ' no trae incidente') AS ErrorDesc;
  ELSE
    SELECT IFNULL(MAX(b.Id_B2B_3C9), 0) + 1 INTO vId FROM b2b_3c9 b;
    INSERT INTO b2b_3c9 (Id_B2B_3C9, ID_XML_Entrante, C3C9_DocDocId, C3C9_Orden, C3C9_Codigo, C3C9_Descripcion, ID_PersonaUsuario, C3C9_Fecha)
    VALUES (vId, vXml, ExtractValue(vX, '//thisDocumentIdentifier/ProprietaryDocumentIdentifier'), ExtractValue(vX, '//Incident/OrderNumber'),
      ExtractValue(vX, '//Incident/IncidentCode'), ExtractValue(vX, '//Incident/Description'), vUsuario, NOW());
    UPDATE FHL_XML_Entrante x SET x.ID_Estatus = 2 WHERE x.ID_XML_Entrante = vXml;
    SELECT 0 AS Error, '' AS ErrorDesc, vId AS Id_B2B_3C9;
  END IF;
END$$

-- TCAD received (ProcTCAD): the sales order, packages, weight and destination of the shipping
-- documentation. An SO already received is Error 1 (the file goes to SOsReenviados); a document
-- without SO is Error 11 (left with the 3B18s). EsExportacion when the ship-to is not Mexico.
CREATE OR REPLACE PROCEDURE sp_FHL_b2b_3B18(IN Xen_XML longtext, IN Archivo varchar(255))
BEGIN
  DECLARE vX longtext DEFAULT Xen_XML;
  DECLARE vArchivo varchar(255) DEFAULT Archivo;
  DECLARE vSO varchar(255) DEFAULT ExtractValue(vX, '/ShippingDocumentationNotification/ShippingBusinessDocument/HeaderInformation/CommercialInvoice/udc:Identifier');
  DECLARE vPais varchar(10) DEFAULT ExtractValue(vX, '//upi:PartnerDescription[.//upri:ProcessRoleIdentifier="SHT"]//uc:Country');
  DECLARE vPeso decimal(18,3) DEFAULT IFNULL(NULLIF(ExtractValue(vX, '//FreightTotalPhysicalDimension//upd:Value'), ''), 0);
  DECLARE vBultos decimal(18,2) DEFAULT IFNULL(NULLIF(ExtractValue(vX, '//dl:NumberOfPackages'), ''), 0);
  DECLARE vId int;
  IF vSO = '' THEN
    SELECT 11 AS Error, 'El documento no trae SO' AS Descripcion;
  ELSEIF EXISTS (SELECT 1 FROM b2b_tcad t WHERE t.TCAD_SO = vSO) THEN
    SELECT 1 AS Error, CONCAT('La SO ', vSO, ' ya se recibio') AS Descripcion;
  ELSE
    SELECT IFNULL(MAX(t.Id_B2B_TCAD), 0) + 1 INTO vId FROM b2b_tcad t;
    INSERT INTO b2b_tcad (Id_B2B_TCAD, TCAD_SO, TCAD_Bultos, TCAD_Peso, TCAD_Pais, TCAD_EsExportacion, TCAD_Archivo, TCAD_Fecha)
    VALUES (vId, vSO, vBultos, vPeso, vPais, vPais NOT IN ('', 'MX'), vArchivo, NOW());
    SELECT 0 AS Error, '' AS Descripcion, vBultos AS Bultos, vPeso AS Peso, vSO AS SO,
           CASE WHEN vPais NOT IN ('', 'MX') THEN 'True' ELSE 'False' END AS EsExportacion, vPais AS Pais;
  END IF;
END$$

-- Export TCAD sent to SIR (ProcTCAD): the weight and packages sent are recorded on the SO.
CREATE OR REPLACE PROCEDURE sp_FHL_RegistraExporta(IN SO varchar(255), IN Peso decimal(18,3), IN Bultos decimal(18,2))
BEGIN
  DECLARE vSO varchar(255) DEFAULT SO;
  UPDATE b2b_tcad t SET t.TCAD_PesoEnviado = Peso, t.TCAD_BultosEnviados = Bultos, t.TCAD_FechaExporta = NOW() WHERE t.TCAD_SO = vSO;
  IF ROW_COUNT() = 0 THEN
    SELECT 1 AS Error, CONCAT('No existe la SO ', IFNULL(vSO, '')) AS Descripcion;
  ELSE
    SELECT 0 AS Error, '' AS Descripcion;
  END IF;
END$$

DELIMITER ;

-- FH_CALRANEX_SYSTEM: the SIR system's exchange of export weights (ProcTCAD).
CREATE DATABASE IF NOT EXISTS FH_CALRANEX_SYSTEM;
CREATE TABLE IF NOT EXISTS FH_CALRANEX_SYSTEM.FHL_IntercambioTCAD_SIR (
  SO varchar(255) NOT NULL PRIMARY KEY,
  Peso decimal(18,3) NULL, Bultos decimal(18,2) NULL, Fecha datetime NULL
);

DELIMITER $$
CREATE OR REPLACE PROCEDURE FH_CALRANEX_SYSTEM.sp_fhl_intercabioTCAD_SIR(IN SO varchar(255), IN nPeso decimal(18,3), IN nBultos decimal(18,2))
BEGIN
  REPLACE INTO FHL_IntercambioTCAD_SIR (SO, Peso, Bultos, Fecha) VALUES (SO, nPeso, nBultos, NOW());
  SELECT 0 AS Error, '' AS Descripcion;
END$$
DELIMITER ;
