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

DELIMITER $$

-- 4B3 received (Proc4B3, execute @r = Sp_B2B4B3 documento, entidad): ties the newest 4B3 of the
-- document to the ticket it names. When that is an outbound order still open, the consumption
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
    IF vEstatus = 1 AND EXISTS (SELECT 1 FROM b2b_3b3cab b WHERE b.Id_Incidencia = vInc AND b.C3B3_SSHShipCode = 'SIR') THEN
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

DELIMITER ;
