-- FH_CALRANEX: the B2B tables of the Calranex web service (3B11, 3B2, 3B14 in; 3B3, 3B13, 3B14 out),
-- the procedures and functions those jobs call, and the FH_GESTION rows and tables they read.
SET NAMES utf8mb4;
SET SESSION sql_mode = 'STRICT_TRANS_TABLES,NO_ENGINE_SUBSTITUTION,NO_BACKSLASH_ESCAPES';
CREATE DATABASE IF NOT EXISTS FH_CALRANEX;
CREATE DATABASE IF NOT EXISTS FH_GESTION;

-- FH_GESTION: parameters and tickets -------------------------------------------------------------

CREATE TABLE IF NOT EXISTS FH_GESTION.fh_incidencia (
  Id_Incidencia int NOT NULL PRIMARY KEY,
  Id_Entidad int NULL,
  Id_Estatus int NULL,
  Id_Procedimiento int NULL,
  Almacen int NULL,
  Inc_Identificador varchar(255) NULL,
  Inc_Nota varchar(4000) NULL,
  Inc_Fecha_Alta datetime NULL,
  KEY ix_inc_identificador (Inc_Identificador)
);

-- The B2B folders (inbound XML and translated flat files, XML being processed, outgoing files), the
-- DGI switch of Calranex (173), off as the DGI web service cannot be reached here, and who gets the
-- B2B notices.
INSERT INTO FH_GESTION.fh_gestionparametro (id_persona, pag_parametro, pag_valor)
SELECT v.p, v.n, v.v FROM (
  SELECT 173 p, 'ID_b2b_in' n, 'c:\B2B\Calranex\in' v UNION ALL
  SELECT 173, 'ID_b2b_rcv', 'c:\B2B\Calranex\rcv' UNION ALL
  SELECT 173, 'ID_b2b_out', 'c:\B2B\Calranex\out' UNION ALL
  SELECT 173, 'ID_DGI_estatus', '0' UNION ALL
  SELECT 173, 'ID_b2b_CorreoNotificacion', 'b2b@localhost') v
WHERE NOT EXISTS (SELECT 1 FROM FH_GESTION.fh_gestionparametro g WHERE g.pag_parametro = v.n);

DELIMITER $$
-- SMTP settings of the notices (the local mail stand-in); FH_GESTION's own file may define it first.
CREATE PROCEDURE IF NOT EXISTS FH_GESTION.sp_FHL_ParametrosCorreo()
BEGIN
  SELECT '127.0.0.1' AS Servidor, 2525 AS PuertoSMTP, 'b2b@localhost' AS Usuario, '' AS Password,
         'b2b@localhost' AS UsuarioMensaje;
END$$
DELIMITER ;

USE FH_CALRANEX;

-- Tables ------------------------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS almacen (
  Almacen int NOT NULL PRIMARY KEY,
  Descripcion varchar(255) NULL
);

-- Calranex depots, described by their code: a 3B11/3B2 location is valid when its first three letters
-- open a description, a 3B12 location when they are one.
INSERT INTO almacen (Almacen, Descripcion)
SELECT v.a, v.d FROM (
  SELECT 1 a, 'MX1' d UNION ALL SELECT 2, 'RMX' UNION ALL
  SELECT 3, 'DMX' UNION ALL SELECT 4, 'BMX' UNION ALL
  SELECT 5, 'HMX') v
WHERE NOT EXISTS (SELECT 1 FROM almacen x WHERE x.Almacen = v.a);

CREATE TABLE IF NOT EXISTS b2b_archivo (
  Id_b2b_archivo int NOT NULL,
  Arc_nombre varchar(255) NULL,
  Id_estatus char(1) NULL,
  Arc_fecha datetime NULL,
  Arc_movimiento char(1) NULL,
  Arc_monitor_web varchar(255) NULL,
  Arc_num_orden varchar(255) NULL,
  KEY ix_arc_nombre (Arc_nombre)
);

CREATE TABLE IF NOT EXISTS b2b_3b11cab (
  Id_B2B_3B11_Cab int NOT NULL PRIMARY KEY,
  Id_Incidencia int NULL,
  almacen int NULL,
  C3B11_DocRegId varchar(10) NULL, C3B11_DocPipId varchar(255) NULL, C3B11_DocFunCode varchar(255) NULL,
  C3B11_DocDocId varchar(255) NULL, C3B11_DocDateTime datetime NULL,
  C3B11_F_RRegId varchar(10) NULL, C3B11_F_RClasCode varchar(255) NULL, C3B11_F_RPartnerId varchar(255) NULL,
  C3B11_F_RChainCode varchar(255) NULL, C3B11_F_RPartClassCode varchar(255) NULL, C3B11_F_RContactName varchar(255) NULL,
  C3B11_F_REmail varchar(255) NULL, C3B11_F_RTelephone varchar(255) NULL,
  C3B11_T_RRegId varchar(10) NULL, C3B11_T_RClassCode varchar(255) NULL, C3B11_T_RPartnerId varchar(255) NULL,
  C3B11_T_RChainCode varchar(255) NULL, C3B11_T_RPartClassCode varchar(255) NULL, C3B11_T_RContactName varchar(255) NULL,
  C3B11_T_REmail varchar(255) NULL, C3B11_T_RTelephone varchar(255) NULL,
  C3B11_SOHRegId varchar(10) NULL, C3B11_SOHOrderNumber varchar(255) NULL, C3B11_SOHOrderDate datetime NULL,
  C3B11_SOHOrderType varchar(255) NULL, C3B11_SOHDeliveryId varchar(255) NULL, C3B11_SOHMerged varchar(255) NULL,
  C3B11_SOHRequest datetime NULL, C3B11_SOHDutyPaid varchar(255) NULL, C3B11_SOHShipping varchar(255) NULL,
  C3B11_SOHTransported varchar(255) NULL, C3B11_SOHScac varchar(255) NULL, C3B11_SOHShipFrom varchar(255) NULL,
  C3B11_SOHTpAccount varchar(255) NULL, C3B11_SOHTpLocation varchar(255) NULL, C3B11_SOHShipTo varchar(255) NULL,
  C3B11_SOHShipToAdd1 varchar(255) NULL, C3B11_SOHShipToAdd2 varchar(255) NULL, C3B11_SOHShipToAdd3 varchar(255) NULL,
  C3B11_SOHShipToAdd4 varchar(255) NULL, C3B11_SOHShipToCity varchar(255) NULL, C3B11_SOHShipToState varchar(255) NULL,
  C3B11_SOHShipToCountry varchar(255) NULL, C3B11_SOHShipToPostal varchar(50) NULL,
  C3B11_SOHShiptoContactName varchar(255) NULL, C3B11_SOHShiptoTelephone varchar(255) NULL,
  C3B11_SONRegId varchar(10) NULL, C3B11_SONInsCode varchar(255) NULL, C3B11_SONInsNote varchar(1000) NULL,
  C3B11_SOHTipoFecha varchar(10) NULL, C3B11_Archivo varchar(255) NULL,
  C3B11_Es_OTM bit NULL, C3B11_CarrierServiceLevel varchar(255) NULL, C3B11_SCAC_CODE varchar(255) NULL,
  C3B11_SCAC varchar(255) NULL, C3B11_TransportMode varchar(255) NULL,
  C3B11_RazonNoProcesado varchar(255) NULL,
  KEY ix_3b11_orden (C3B11_SOHOrderNumber),
  KEY ix_3b11_incidencia (Id_Incidencia)
);

CREATE TABLE IF NOT EXISTS b2b_3b11det (
  Id_B2B_3B11_Det int NOT NULL PRIMARY KEY,
  Id_B2B_3B11_Cab int NOT NULL,
  D3B11_SOIRegId varchar(10) NULL, D3B11_SOILineNumber int NULL, D3B11_SOIProduct varchar(255) NULL,
  D3B11_SOIProductDesc varchar(255) NULL, D3B11_SOIQuantity int NULL, D3B11_SOIUom varchar(50) NULL,
  D3B11_SOIHazardous varchar(50) NULL, D3B11_SOIValuation decimal(18,4) NULL, D3B11_SOICurrencyCode varchar(10) NULL,
  KEY ix_3b11det_cab (Id_B2B_3B11_Cab)
);

CREATE TABLE IF NOT EXISTS b2b_3b3cab (
  Id_B2B_3B3_Cab int NOT NULL PRIMARY KEY,
  Id_Incidencia int NULL,
  almacen int NULL,
  C3B3_DocRegId varchar(10) NULL, C3B3_DocPipId varchar(10) NULL, C3B3_DocFunCode varchar(50) NULL,
  C3B3_DocDocId varchar(255) NULL, C3B3_DocDocVersion varchar(20) NULL, C3B3_DocDateTime datetime NULL,
  C3B3_F_RRegId varchar(10) NULL, C3B3_F_RClassCode varchar(255) NULL, C3B3_F_RPartnerId varchar(255) NULL,
  C3B3_F_RPartnerName varchar(255) NULL, C3B3_F_RChainCode varchar(255) NULL, C3B3_F_RPartClassCode varchar(255) NULL,
  C3B3_F_RContactName varchar(255) NULL, C3B3_F_REmail varchar(255) NULL, C3B3_F_RTelephone varchar(255) NULL,
  C3B3_T_RRegId varchar(10) NULL, C3B3_T_RClassCode varchar(255) NULL, C3B3_T_RPartnerId varchar(255) NULL,
  C3B3_T_RPartnerName varchar(255) NULL, C3B3_T_RChainCode varchar(255) NULL, C3B3_T_RPartClassCode varchar(255) NULL,
  C3B3_T_RContactName varchar(255) NULL, C3B3_T_REmail varchar(255) NULL, C3B3_T_RTelephone varchar(255) NULL,
  C3B3_SSHRegId varchar(10) NULL, C3B3_SSHMessageDate datetime NULL, C3B3_SSHOrderNumber varchar(255) NULL,
  C3B3_SSHSignature varchar(255) NULL, C3B3_SSHScacCode varchar(255) NULL, C3B3_SSHDateTimeEvent datetime NULL,
  C3B3_SSHShipCode varchar(10) NULL, C3B3_SSHShipDescription varchar(255) NULL, C3B3_SSHShipReporting varchar(255) NULL,
  C3B3_SSHShipReference varchar(255) NULL, C3B3_SSHShipType varchar(10) NULL, C3B3_SSHTpAccount varchar(255) NULL,
  C3B3_SSHTpLocation varchar(255) NULL, C3B3_SSHService varchar(255) NULL, C3B3_SSHWeigth decimal(18,2) NULL,
  C3B3_SSHUom varchar(10) NULL, C3B3_SSHPhoneContact varchar(255) NULL,
  C3B3_Archivo varchar(500) NULL,
  KEY ix_3b3_orden (C3B3_SSHOrderNumber, C3B3_SSHShipCode),
  KEY ix_3b3_incidencia (Id_Incidencia)
);

CREATE TABLE IF NOT EXISTS b2b_3b13cab (
  Id_B2B_3B13_Cab int NOT NULL PRIMARY KEY,
  Id_Incidencia int NULL,
  almacen int NULL,
  C3B13_DocRegId varchar(10) NULL, C3B13_DocPipId varchar(10) NULL, C3B13_DocFunCode varchar(50) NULL,
  C3B13_DocDocId varchar(255) NULL, C3B13_DocDateTime datetime NULL, C3B13_DocDocVersion varchar(20) NULL,
  C3B13_F_RRegId varchar(10) NULL, C3B13_F_RClassCode varchar(255) NULL, C3B13_F_RPartnerId varchar(255) NULL,
  C3B13_F_RPartnerName varchar(255) NULL, C3B13_F_RChainCode varchar(255) NULL, C3B13_F_RPartClassCode varchar(255) NULL,
  C3B13_F_RContactName varchar(255) NULL, C3B13_F_REmail varchar(255) NULL, C3B13_F_RTelephone varchar(255) NULL,
  C3B13_T_RRegId varchar(10) NULL, C3B13_T_RClassCode varchar(255) NULL, C3B13_T_RPartnerId varchar(255) NULL,
  C3B13_T_RPartnerName varchar(255) NULL, C3B13_T_RChainCode varchar(255) NULL, C3B13_T_RPartClassCode varchar(255) NULL,
  C3B13_T_RContactName varchar(255) NULL, C3B13_T_REmail varchar(255) NULL, C3B13_T_RTelephone varchar(255) NULL,
  C3B13_S_FRegId varchar(10) NULL, C3B13_S_FShipName varchar(255) NULL, C3B13_S_FTpAccount varchar(255) NULL,
  C3B13_S_FTpLocation varchar(255) NULL,
  C3B13_SCHRegId varchar(10) NULL, C3B13_SCHOrderNumber varchar(255) NULL, C3B13_SCHShipDateTime datetime NULL,
  C3B13_SCHWeight decimal(18,2) NULL, C3B13_SCHUom varchar(10) NULL, C3B13_SCHConsolodated varchar(10) NULL,
  C3B13_SCHMerged varchar(255) NULL, C3B13_SCHPartial varchar(10) NULL, C3B13_SCHShipCode varchar(255) NULL,
  C3B13_SCHRouting varchar(255) NULL, C3B13_SCHTransportedName varchar(255) NULL, C3B13_SCHTransportedCode varchar(255) NULL,
  C3B13_SCHTransportedLocation varchar(255) NULL, C3B13_SCHOrderDate datetime NULL, C3B13_SCHReferenceCode varchar(255) NULL,
  C3B13_SCHReferenceIdentifier varchar(255) NULL, C3B13_SCHJobNumber varchar(255) NULL,
  C3B13_Volumen decimal(18,4) NULL, C3B13_Peso decimal(18,4) NULL, C3B13_Alto decimal(18,4) NULL,
  C3B13_Ancho decimal(18,4) NULL, C3B13_Largo decimal(18,4) NULL, C3B13_Service_Level varchar(255) NULL,
  C3B13_Transport_Mode varchar(255) NULL, TotalTarimas int NULL, C3B13_Archivo varchar(500) NULL,
  KEY ix_3b13_incidencia (Id_Incidencia)
);

CREATE TABLE IF NOT EXISTS b2b_3b13det (
  Id_B2B_3B13_Det int NOT NULL PRIMARY KEY,
  Id_B2B_3B13_Cab int NOT NULL,
  Id_Incidencia int NULL,
  D3B13_SCDLineNumber int NULL, D3B13_SCDProduct varchar(255) NULL, D3B13_SCDQuantity int NULL,
  D3B13_SCDUom varchar(50) NULL, D3B13_SCDPartial varchar(10) NULL, D3B13_SCDReference varchar(255) NULL,
  D3B13_SCDReferenceCode varchar(255) NULL, D3B13_SCDProductSerial varchar(255) NULL, D3B13_SCSSerialNumber varchar(255) NULL,
  KEY ix_3b13det_incidencia (Id_Incidencia)
);

CREATE TABLE IF NOT EXISTS b2b_3b2cab (
  Id_B2B_3B2_Cab int NOT NULL PRIMARY KEY,
  Id_Incidencia int NULL,
  almacen int NULL,
  C3B2_DocRegId varchar(10) NULL, C3B2_DocPipId varchar(255) NULL, C3B2_DocFunCode varchar(255) NULL,
  C3B2_DocDocId varchar(255) NULL, C3B2_DocDateTime datetime NULL,
  C3B2_F_RRegId varchar(10) NULL, C3B2_F_RClassCode varchar(255) NULL, C3B2_F_RPartnerId varchar(255) NULL,
  C3B2_F_RChainCode varchar(255) NULL, C3B2_F_RPartClassCode varchar(255) NULL, C3B2_F_RContactName varchar(255) NULL,
  C3B2_F_REmail varchar(255) NULL, C3B2_F_RTelephone varchar(255) NULL,
  C3B2_T_RRegId varchar(10) NULL, C3B2_T_RClassCode varchar(255) NULL, C3B2_T_RPartnerId varchar(255) NULL,
  C3B2_T_RChainCode varchar(255) NULL, C3B2_T_RPartClassCode varchar(255) NULL, C3B2_T_RContactName varchar(255) NULL,
  C3B2_T_REmail varchar(255) NULL, C3B2_T_RTelephone varchar(255) NULL,
  C3B2_PURRegId varchar(10) NULL, C3B2_PURPurchasedCode varchar(255) NULL, C3B2_PURPurchasedName varchar(255) NULL,
  C3B2_SF_RegId varchar(10) NULL, C3B2_SF_ShipCode varchar(255) NULL, C3B2_SF_ShipFrom varchar(255) NULL,
  C3B2_SF_ShipFromAdd1 varchar(255) NULL, C3B2_SF_ShipFromAdd2 varchar(255) NULL, C3B2_SF_ShipFromCity varchar(255) NULL,
  C3B2_SF_ShipFromState varchar(255) NULL, C3B2_SF_ShipFromCountry varchar(255) NULL, C3B2_SF_ShipFromPostal varchar(50) NULL,
  C3B2_SOLRegId varchar(10) NULL, C3B2_SOLSoldByCode varchar(255) NULL, C3B2_SOLSoldByName varchar(255) NULL,
  C3B2_ST_RegId varchar(10) NULL, C3B2_ST_ShipToCode varchar(255) NULL, C3B2_ST_ShipToName varchar(255) NULL,
  C3B2_ST_TpAccount varchar(255) NULL, C3B2_ST_TpLocation varchar(255) NULL,
  C3B2_TRNRegId varchar(10) NULL, C3B2_TRNTransportedCode varchar(255) NULL, C3B2_TRNTransportedName varchar(255) NULL,
  C3B2_ASNRegId varchar(10) NULL, C3B2_ASNShipIdentifier varchar(255) NULL, C3B2_ASNShipDateTime varchar(50) NULL,
  C3B2_ASNShipDateCode varchar(255) NULL, C3B2_ASNShipLevel varchar(255) NULL, C3B2_ASNCarrier varchar(255) NULL,
  C3B2_ASNNumberContainers varchar(50) NULL, C3B2_ASNWeight varchar(50) NULL, C3B2_ASNUom varchar(50) NULL,
  C3B2_ASNTrackingCode varchar(255) NULL, C3B2_ASNTrackingIdentifier varchar(255) NULL, C3B2_ASNChangeReason varchar(255) NULL,
  C3B2_Archivo varchar(255) NULL, C3B2_STProprietaryBusinessIdentifier varchar(255) NULL,
  C3B2_ST_ProprietaryDomainIdentifier varchar(255) NULL, C3B2_ST_ProprietaryIdentifierAuthority varchar(255) NULL,
  KEY ix_3b2_docid (C3B2_DocDocId),
  KEY ix_3b2_incidencia (Id_Incidencia)
);

CREATE TABLE IF NOT EXISTS b2b_3b2det (
  Id_B2B_3B2_Det int NOT NULL PRIMARY KEY,
  Id_B2B_3B2_Cab int NOT NULL,
  D3B2_ASIRegId varchar(10) NULL, D3B2_ASILineNumber varchar(20) NULL, D3B2_ASIDocumentReference varchar(255) NULL,
  D3B2_ASIDocumentIdentifier varchar(255) NULL, D3B2_ASIShippedLotQuantity varchar(50) NULL, D3B2_ASIUom varchar(50) NULL,
  D3B2_ASIProductIdentification varchar(255) NULL, D3B2_ASIProductCode varchar(255) NULL, D3B2_ASIShippedQuantity int NULL,
  D3B2_ASIHazardous varchar(50) NULL, D3B2_AISRegId varchar(10) NULL, D3B2_AISProductSerial varchar(255) NULL,
  KEY ix_3b2det_cab (Id_B2B_3B2_Cab)
);

CREATE TABLE IF NOT EXISTS b2b_3b14cab (
  Id_B2B_3B14_Cab int NOT NULL PRIMARY KEY,
  Id_Incidencia int NULL,
  almacen int NULL,
  C3B14_DocRegId varchar(10) NULL, C3B14_DocPipId varchar(255) NULL, C3B14_DocFunCode varchar(255) NULL,
  C3B14_DocDocId varchar(255) NULL, C3B14_DocDateTime datetime NULL,
  C3B14_F_RRegId varchar(10) NULL, C3B14_F_RClassCode varchar(255) NULL, C3B14_F_RPartnerId varchar(255) NULL,
  C3B14_F_RChainCode varchar(255) NULL, C3B14_F_RPartClassCode varchar(255) NULL, C3B14_F_RContactName varchar(255) NULL,
  C3B14_F_REmail varchar(255) NULL, C3B14_F_RTelephone varchar(255) NULL,
  C3B14_T_RRegId varchar(10) NULL, C3B14_T_RClassCode varchar(255) NULL, C3B14_T_RPartnerId varchar(255) NULL,
  C3B14_T_RChainCode varchar(255) NULL, C3B14_T_RPartClassCode varchar(255) NULL, C3B14_T_RContactName varchar(255) NULL,
  C3B14_T_REmail varchar(255) NULL, C3B14_T_RTelephone varchar(255) NULL,
  C3B14_CORRegId varchar(10) NULL, C3B14_CORBusiness varchar(255) NULL, C3B14_CORBusinessCode varchar(255) NULL,
  C3B14_CORTpAccount varchar(255) NULL, C3B14_CORTpLocation varchar(255) NULL, C3B14_COROrderNumber varchar(255) NULL,
  C3B14_COROrderType varchar(255) NULL, C3B14_COROrderDate datetime NULL, C3B14_COROrder2 varchar(255) NULL,
  C3B14_CORCancelation varchar(50) NULL, C3B14_CORRejected varchar(255) NULL,
  C3B14_ID_XMLSession varchar(255) NULL, C3B14_Archivo varchar(500) NULL, C3B14_MessageTrackingID varchar(255) NULL,
  KEY ix_3b14_orden (C3B14_COROrderNumber)
);

-- Register of the inbound messages that the B2B gateway hands over (file name -> tracking id).
CREATE TABLE IF NOT EXISTS FHL_XML_Entrante (
  ID_XML_Entrante int NOT NULL PRIMARY KEY,
  Xen_XML_ArchivoNombre varchar(255) NULL,
  Xen_MessageTrackingID varchar(255) NULL,
  Xen_Fecha datetime NULL,
  KEY ix_xen_archivo (Xen_XML_ArchivoNombre)
);

DELIMITER $$

-- Functions ---------------------------------------------------------------------------------------

-- Name of an outgoing flat file: PIP, then the time to the microsecond (the callers wait between two
-- files of one run); the .txt becomes .xml after translation.
CREATE OR REPLACE FUNCTION NombreArchivo(Tipo varchar(20)) RETURNS varchar(255)
NOT DETERMINISTIC
BEGIN
  RETURN CONCAT('FHL_', UPPER(TRIM(Tipo)), '_', DATE_FORMAT(NOW(6), '%Y%m%d%H%i%s%f'), '.txt');
END$$

-- Placeholder serial for a 3B2 line that comes without one, unique per warehouse and line.
CREATE OR REPLACE FUNCTION NoSerial(pAlmacen int) RETURNS char(50)
NOT DETERMINISTIC READS SQL DATA
BEGIN
  DECLARE vSig int;
  SELECT IFNULL(MAX(d.Id_B2B_3B2_Det), 0) + 1 INTO vSig FROM b2b_3b2det d;
  RETURN CONCAT('NS', LPAD(IFNULL(pAlmacen, 0), 3, '0'), LPAD(vSig, 10, '0'));
END$$

-- Procedures --------------------------------------------------------------------------------------

-- The steps of a ticket that the B2B engine or a page opens, with its procedure: registered (done); an
-- outbound order or a delivery (procedures of type S or D, as 14) then waits for its arrival on site
-- (started) and the delivery.
CREATE OR REPLACE PROCEDURE FH_GESTION.sp_b2bPasosTicket(IN pInc int, IN pProcedimiento int)
BEGIN
  UPDATE FH_GESTION.fh_incidencia i SET i.Id_Procedimiento = pProcedimiento WHERE i.Id_Incidencia = pInc;
  INSERT INTO FH_GESTION.fh_incidenciadetalle (ID_IncidenciaDetalle, ID_Incidencia, ID_Proceso, ID_Estatus, Ide_Secuencia,
    Ide_FechaInicio, Ide_FechaTermino)
  SELECT m.n + p.s, pInc, p.proceso, 1, p.s, IF(p.s < 3, NOW(), NULL), IF(p.s = 1, NOW(), NULL)
    FROM (SELECT IFNULL(MAX(d.ID_IncidenciaDetalle), 0) n FROM FH_GESTION.fh_incidenciadetalle d) m
    JOIN (SELECT 1 s, 1 proceso UNION ALL SELECT 2, 13 UNION ALL SELECT 3, 8) p
      ON p.s = 1 OR (SELECT r.Pro_Tipo FROM FH_GESTION.fh_procedimiento r WHERE r.ID_Procedimiento = pProcedimiento) IN ('S', 'D');
END$$

-- 3B11 received (Procesob3b11, ProcesoSHON): checks the newest header of the order, opens its ticket
-- and queues the automatic 3B3 SIR (order received) and ITF (ETA). Column 0: 0 ok, 1 no order,
-- 17 invalid depot.
CREATE OR REPLACE PROCEDURE sp_b2b3b11(IN pOrden varchar(255), IN pEntidad int)
BEGIN
  DECLARE vCab, vAlmacen, vInc, vId int;
  DECLARE vDepot varchar(255);
  SELECT MAX(c.Id_B2B_3B11_Cab) INTO vCab FROM b2b_3b11cab c WHERE c.C3B11_SOHOrderNumber = pOrden;
  IF vCab IS NULL THEN
    SELECT 1 AS Error, CONCAT('No existe la orden ', pOrden) AS ErrorDesc, NULL AS Id_Incidencia;
  ELSE
    SELECT TRIM(c.C3B11_SOHTpLocation) INTO vDepot FROM b2b_3b11cab c WHERE c.Id_B2B_3B11_Cab = vCab;
    SELECT MIN(a.Almacen) INTO vAlmacen FROM almacen a
     WHERE LENGTH(vDepot) >= 3 AND SUBSTRING(a.Descripcion, 1, 3) = SUBSTRING(vDepot, 1, 3);
    IF vAlmacen IS NULL THEN
      SELECT 17 AS Error, 'Depot Invalido' AS ErrorDesc, NULL AS Id_Incidencia;
    ELSE
      -- An order sent again keeps its open ticket and the 3B3 already queued for it.
      SELECT MAX(c.Id_Incidencia) INTO vInc FROM b2b_3b11cab c
        JOIN FH_GESTION.fh_incidencia i ON i.Id_Incidencia = c.Id_Incidencia
       WHERE c.C3B11_SOHOrderNumber = pOrden AND IFNULL(i.Id_Estatus, 0) <> 2;
      IF vInc IS NOT NULL THEN
        UPDATE b2b_3b11cab c SET c.Id_Incidencia = vInc, c.almacen = vAlmacen WHERE c.Id_B2B_3B11_Cab = vCab;
      ELSE
        SELECT IFNULL(MAX(i.Id_Incidencia), 0) + 1 INTO vInc FROM FH_GESTION.fh_incidencia i;
        INSERT INTO FH_GESTION.fh_incidencia (Id_Incidencia, Id_Entidad, Id_Estatus, Almacen, Inc_Identificador, Inc_Nota, Inc_Fecha_Alta)
        SELECT vInc, pEntidad, 1, vAlmacen, c.C3B11_SOHOrderNumber, CONCAT('3B11 ', IFNULL(c.C3B11_Archivo, '')), NOW()
          FROM b2b_3b11cab c WHERE c.Id_B2B_3B11_Cab = vCab;
        UPDATE b2b_3b11cab c SET c.Id_Incidencia = vInc, c.almacen = vAlmacen WHERE c.Id_B2B_3B11_Cab = vCab;
        CALL FH_GESTION.sp_b2bPasosTicket(vInc, 14);
        -- Its outbound order and distribution to the ship-to of the order, for the date it asks.
        INSERT INTO ordensalida (ID_OrdenSalida, Id_Incidencia, Id_Procedimiento, Id_Estatus, Osa_Referencia, Osa_Fecha,
          Osa_FechaSolEntrega, Almacen)
        SELECT (SELECT IFNULL(MAX(o.ID_OrdenSalida), 0) + 1 FROM ordensalida o), vInc, 14, 1, c.C3B11_SOHOrderNumber, NOW(),
          c.C3B11_SOHRequest, vAlmacen FROM b2b_3b11cab c WHERE c.Id_B2B_3B11_Cab = vCab;
        INSERT INTO FHL.ordendistribucion (Id_Incidencia, Id_Entidad, Odi_Base, Odi_Referencia, Odi_ContactoDestino,
          Odi_RazonSocialDestino, Odi_DireccionDestino, Id_Procedimiento, Id_Estatus, Odi_Fecha, Odi_FechaCompromiso)
        SELECT vInc, pEntidad, DATABASE(), c.C3B11_SOHOrderNumber, c.C3B11_SOHShiptoContactName, c.C3B11_SOHShipTo,
          CONCAT_WS(' ', c.C3B11_SOHShipToAdd1, c.C3B11_SOHShipToAdd2, c.C3B11_SOHShipToCity), 14, 1, NOW(), c.C3B11_SOHRequest
          FROM b2b_3b11cab c WHERE c.Id_B2B_3B11_Cab = vCab;
        SELECT IFNULL(MAX(b.Id_B2B_3B3_Cab), 0) INTO vId FROM b2b_3b3cab b;
        INSERT INTO b2b_3b3cab (Id_B2B_3B3_Cab, Id_Incidencia, almacen, C3B3_DocRegId, C3B3_DocPipId, C3B3_DocFunCode,
          C3B3_DocDocId, C3B3_DocDocVersion, C3B3_DocDateTime,
          C3B3_F_RRegId, C3B3_F_RClassCode, C3B3_F_RPartnerId, C3B3_F_RPartnerName, C3B3_F_RChainCode, C3B3_F_RPartClassCode,
          C3B3_F_RContactName, C3B3_F_REmail, C3B3_F_RTelephone,
          C3B3_T_RRegId, C3B3_T_RClassCode, C3B3_T_RPartnerId, C3B3_T_RPartnerName, C3B3_T_RChainCode, C3B3_T_RPartClassCode,
          C3B3_T_RContactName, C3B3_T_REmail, C3B3_T_RTelephone,
          C3B3_SSHRegId, C3B3_SSHMessageDate, C3B3_SSHOrderNumber, C3B3_SSHSignature, C3B3_SSHScacCode, C3B3_SSHDateTimeEvent,
          C3B3_SSHShipCode, C3B3_SSHShipDescription, C3B3_SSHShipReporting, C3B3_SSHShipReference, C3B3_SSHShipType,
          C3B3_SSHTpAccount, C3B3_SSHTpLocation, C3B3_SSHService, C3B3_SSHWeigth, C3B3_SSHUom, C3B3_SSHPhoneContact)
        SELECT vId + s.n, vInc, vAlmacen, 'DOC', '3B3', 'Request',
          CONCAT('3B3', LPAD(vId + s.n, 9, '0')), 'V01.00', NOW(),
          'F_R', c.C3B11_T_RClassCode, c.C3B11_T_RPartnerId, c.C3B11_T_RContactName, c.C3B11_T_RChainCode, c.C3B11_T_RPartClassCode,
          c.C3B11_T_RContactName, c.C3B11_T_REmail, c.C3B11_T_RTelephone,
          'T_R', c.C3B11_F_RClasCode, c.C3B11_F_RPartnerId, c.C3B11_F_RContactName, c.C3B11_F_RChainCode, c.C3B11_F_RPartClassCode,
          c.C3B11_F_RContactName, c.C3B11_F_REmail, c.C3B11_F_RTelephone,
          'SSH', NOW(), c.C3B11_SOHOrderNumber, '', c.C3B11_SOHScac,
          CASE WHEN s.n = 2 AND c.C3B11_SOHTipoFecha IN ('R', 'S') AND c.C3B11_SOHRequest > NOW() THEN c.C3B11_SOHRequest ELSE NOW() END,
          s.codigo, s.descripcion, SUBSTRING(vDepot, 1, 3), vInc, 'SRN',
          c.C3B11_SOHTpAccount, c.C3B11_SOHTpLocation, c.C3B11_SOHShipping, 0, 'KGM', c.C3B11_SOHShiptoTelephone
          FROM b2b_3b11cab c
          JOIN (SELECT 1 n, 'SIR' codigo, 'Shipment Information Received' descripcion
                UNION ALL SELECT 2, 'ITF', 'In Transit - Estimated Arrival') s
         WHERE c.Id_B2B_3B11_Cab = vCab;
      END IF;
      SELECT 0 AS Error, '' AS ErrorDesc, vInc AS Id_Incidencia;
    END IF;
  END IF;
END$$

-- 3B2 advance ship notice received (Procesob3b2): checks the newest header of the document and its
-- lines, and opens the receiving ticket. The caller reads Error ('0' ok) and ErrorDesc.
CREATE OR REPLACE PROCEDURE sp_b2b3b2(IN pDocDocId varchar(255), IN pEntidad int)
BEGIN
  DECLARE vCab, vAlmacen, vInc int;
  DECLARE vDepot varchar(255);
  SELECT MAX(c.Id_B2B_3B2_Cab) INTO vCab FROM b2b_3b2cab c WHERE c.C3B2_DocDocId = pDocDocId;
  IF vCab IS NULL THEN
    SELECT 1 AS Error, CONCAT('No existe el aviso ', pDocDocId) AS ErrorDesc;
  ELSEIF NOT EXISTS (SELECT 1 FROM b2b_3b2det d WHERE d.Id_B2B_3B2_Cab = vCab) THEN
    SELECT 2 AS Error, CONCAT('El aviso ', pDocDocId, ' no tiene partidas') AS ErrorDesc;
  ELSE
    SELECT TRIM(c.C3B2_ST_TpLocation), c.Id_Incidencia INTO vDepot, vInc FROM b2b_3b2cab c WHERE c.Id_B2B_3B2_Cab = vCab;
    SELECT MIN(a.Almacen) INTO vAlmacen FROM almacen a
     WHERE LENGTH(vDepot) >= 3 AND SUBSTRING(a.Descripcion, 1, 3) = SUBSTRING(vDepot, 1, 3);
    IF vAlmacen IS NULL THEN
      SELECT 17 AS Error, CONCAT('Depot Invalido ', IFNULL(vDepot, '')) AS ErrorDesc;
    ELSE
      IF vInc IS NULL THEN
        SELECT IFNULL(MAX(i.Id_Incidencia), 0) + 1 INTO vInc FROM FH_GESTION.fh_incidencia i;
        INSERT INTO FH_GESTION.fh_incidencia (Id_Incidencia, Id_Entidad, Id_Estatus, Almacen, Inc_Identificador, Inc_Nota, Inc_Fecha_Alta)
        SELECT vInc, pEntidad, 1, vAlmacen, c.C3B2_ASNShipIdentifier, CONCAT('3B2 ', IFNULL(c.C3B2_Archivo, '')), NOW()
          FROM b2b_3b2cab c WHERE c.Id_B2B_3B2_Cab = vCab;
        UPDATE b2b_3b2cab c SET c.Id_Incidencia = vInc, c.almacen = vAlmacen WHERE c.Id_B2B_3B2_Cab = vCab;
        CALL FH_GESTION.sp_b2bPasosTicket(vInc, 1);
      END IF;
      SELECT 0 AS Error, '' AS ErrorDesc, vInc AS Id_Incidencia;
    END IF;
  END IF;
END$$

-- Cancellation of an order (Procesob3b14 with the 3B14 response row; 3A4/3B12 rejections and the
-- cancel page with -1/0 and pForzar 1). A shipped order (ticket status 3, or its outbound order
-- posted) is refused unless forced;
-- otherwise the ticket is cancelled (status 2). The answer is written on the response row.
CREATE OR REPLACE PROCEDURE sp_b2b3b14(IN pOrden varchar(255), IN pIdCab int, IN pForzar int)
BEGIN
  DECLARE vInc, vAlmacen, vEstatus int;
  DECLARE vCancela varchar(50) DEFAULT 'Accept';
  DECLARE vMotivo varchar(255) DEFAULT '';
  SELECT MAX(c.Id_Incidencia), MAX(c.almacen) INTO vInc, vAlmacen FROM b2b_3b11cab c
   WHERE c.Id_B2B_3B11_Cab = (SELECT MAX(x.Id_B2B_3B11_Cab) FROM b2b_3b11cab x WHERE x.C3B11_SOHOrderNumber = pOrden);
  -- An order that came without a 3B11 (3A4, 3B12) is found by its ticket.
  IF vInc IS NULL THEN
    SELECT MAX(i.Id_Incidencia) INTO vInc FROM FH_GESTION.fh_incidencia i WHERE i.Inc_Identificador = pOrden;
    SELECT MAX(i.Almacen) INTO vAlmacen FROM FH_GESTION.fh_incidencia i WHERE i.Id_Incidencia = vInc;
  END IF;
  SELECT MAX(i.Id_Estatus) INTO vEstatus FROM FH_GESTION.fh_incidencia i WHERE i.Id_Incidencia = vInc;
  IF vInc IS NULL THEN
    SET vCancela = 'Reject', vMotivo = 'Order not found';
  ELSEIF (vEstatus = 3 OR EXISTS (SELECT 1 FROM salida s WHERE s.Id_Incidencia = vInc)) AND IFNULL(pForzar, 0) <> 1 THEN
    SET vCancela = 'Reject', vMotivo = 'Order already shipped';
  ELSEIF IFNULL(vEstatus, 0) <> 2 THEN
    UPDATE FH_GESTION.fh_incidencia i
       SET i.Id_Estatus = 2, i.Inc_Nota = LEFT(CONCAT(IFNULL(i.Inc_Nota, ''), ' Cancelado por 3B14'), 4000)
     WHERE i.Id_Incidencia = vInc;
  END IF;
  IF IFNULL(pIdCab, 0) > 0 THEN
    UPDATE b2b_3b14cab b SET b.Id_Incidencia = vInc, b.almacen = vAlmacen,
           b.C3B14_CORCancelation = vCancela, b.C3B14_CORRejected = vMotivo
     WHERE b.Id_B2B_3B14_Cab = pIdCab;
  END IF;
  SELECT CASE WHEN vCancela = 'Accept' THEN 0 ELSE 1 END AS Error, vMotivo AS ErrorDesc,
         vCancela AS C3B14_CORCancelation, vMotivo AS C3B14_CORRejected;
END$$

-- 3B13 shipping confirmation of a ticket (Genera3b13 and siblings): rebuilds b2b_3b13cab/det from
-- the 3B11 order of the ticket; pFechaPOD (text, may be empty) is the ship date.
CREATE OR REPLACE PROCEDURE sp_b2b3b13(IN pIncidencia int, IN pEntidad int, IN pFechaPOD varchar(50), IN pContacto varchar(255))
BEGIN
  DECLARE vCab, vId, vIdDet int;
  DECLARE vFecha datetime;
  SET vFecha = IFNULL(CAST(NULLIF(TRIM(pFechaPOD), '') AS datetime), NOW());
  SELECT MAX(c.Id_B2B_3B11_Cab) INTO vCab FROM b2b_3b11cab c WHERE c.Id_Incidencia = pIncidencia;
  IF vCab IS NULL THEN
    SELECT 1 AS Error, CONCAT('El ticket ', IFNULL(pIncidencia, ''), ' no tiene orden 3B11') AS ErrorDesc;
  ELSE
    DELETE FROM b2b_3b13det WHERE b2b_3b13det.Id_Incidencia = pIncidencia;
    DELETE FROM b2b_3b13cab WHERE b2b_3b13cab.Id_Incidencia = pIncidencia;
    SELECT IFNULL(MAX(b.Id_B2B_3B13_Cab), 0) + 1 INTO vId FROM b2b_3b13cab b;
    INSERT INTO b2b_3b13cab (Id_B2B_3B13_Cab, Id_Incidencia, almacen, C3B13_DocRegId, C3B13_DocPipId, C3B13_DocFunCode,
      C3B13_DocDocId, C3B13_DocDateTime, C3B13_DocDocVersion,
      C3B13_F_RRegId, C3B13_F_RClassCode, C3B13_F_RPartnerId, C3B13_F_RPartnerName, C3B13_F_RChainCode, C3B13_F_RPartClassCode,
      C3B13_F_RContactName, C3B13_F_REmail, C3B13_F_RTelephone,
      C3B13_T_RRegId, C3B13_T_RClassCode, C3B13_T_RPartnerId, C3B13_T_RPartnerName, C3B13_T_RChainCode, C3B13_T_RPartClassCode,
      C3B13_T_RContactName, C3B13_T_REmail, C3B13_T_RTelephone,
      C3B13_S_FRegId, C3B13_S_FShipName, C3B13_S_FTpAccount, C3B13_S_FTpLocation,
      C3B13_SCHRegId, C3B13_SCHOrderNumber, C3B13_SCHShipDateTime, C3B13_SCHWeight, C3B13_SCHUom, C3B13_SCHConsolodated,
      C3B13_SCHMerged, C3B13_SCHPartial, C3B13_SCHShipCode, C3B13_SCHRouting, C3B13_SCHTransportedName,
      C3B13_SCHTransportedCode, C3B13_SCHTransportedLocation, C3B13_SCHOrderDate, C3B13_SCHReferenceCode,
      C3B13_SCHReferenceIdentifier, C3B13_SCHJobNumber, C3B13_Volumen, C3B13_Peso, C3B13_Alto, C3B13_Ancho, C3B13_Largo,
      C3B13_Service_Level, C3B13_Transport_Mode, TotalTarimas)
    SELECT vId, pIncidencia, c.almacen, 'DOC', '3B13', 'Request', CONCAT('3B13', LPAD(vId, 9, '0')), NOW(), 'V01.04',
      'F_R', c.C3B11_T_RClassCode, c.C3B11_T_RPartnerId, c.C3B11_T_RContactName, c.C3B11_T_RChainCode, c.C3B11_T_RPartClassCode,
      IFNULL(NULLIF(TRIM(pContacto), ''), c.C3B11_T_RContactName), c.C3B11_T_REmail, c.C3B11_T_RTelephone,
      'T_R', c.C3B11_F_RClasCode, c.C3B11_F_RPartnerId, c.C3B11_F_RContactName, c.C3B11_F_RChainCode, c.C3B11_F_RPartClassCode,
      c.C3B11_F_RContactName, c.C3B11_F_REmail, c.C3B11_F_RTelephone,
      'S_F', a.Descripcion, c.C3B11_SOHTpAccount, c.C3B11_SOHTpLocation,
      'SCH', c.C3B11_SOHOrderNumber, vFecha, 0, 'KGM', 'N',
      c.C3B11_SOHMerged, 'N', c.C3B11_SOHShipping, c.C3B11_SOHTransported, IFNULL(c.C3B11_SCAC, c.C3B11_SOHScac),
      IFNULL(c.C3B11_SCAC_CODE, c.C3B11_SOHScac), c.C3B11_SOHShipFrom, c.C3B11_SOHOrderDate, c.C3B11_SOHOrderType,
      c.C3B11_SOHOrderNumber, pIncidencia, 0, 0, 0, 0, 0, c.C3B11_CarrierServiceLevel, c.C3B11_TransportMode, 0
      FROM b2b_3b11cab c LEFT JOIN almacen a ON a.Almacen = c.almacen
     WHERE c.Id_B2B_3B11_Cab = vCab;
    SELECT IFNULL(MAX(d.Id_B2B_3B13_Det), 0) INTO vIdDet FROM b2b_3b13det d;
    INSERT INTO b2b_3b13det (Id_B2B_3B13_Det, Id_B2B_3B13_Cab, Id_Incidencia, D3B13_SCDLineNumber, D3B13_SCDProduct,
      D3B13_SCDQuantity, D3B13_SCDUom, D3B13_SCDPartial, D3B13_SCDReference, D3B13_SCDReferenceCode)
    SELECT vIdDet + ROW_NUMBER() OVER (ORDER BY d.Id_B2B_3B11_Det), vId, pIncidencia, d.D3B11_SOILineNumber, d.D3B11_SOIProduct,
      d.D3B11_SOIQuantity, d.D3B11_SOIUom, 'N', c.C3B11_SOHOrderNumber, c.C3B11_SOHOrderType
      FROM b2b_3b11det d JOIN b2b_3b11cab c ON c.Id_B2B_3B11_Cab = d.Id_B2B_3B11_Cab
     WHERE d.Id_B2B_3B11_Cab = vCab;
    SELECT 0 AS Error, '' AS ErrorDesc, vId AS Id_B2B_3B13_Cab;
  END IF;
END$$

-- Whether the 3B11 order of a ticket came as OTM (Genera3b13, Genera3b13_Reenvio).
CREATE OR REPLACE PROCEDURE sp_FHL_ValidaOrdenOTM(IN Id_incidencia int)
BEGIN
  DECLARE vInc int DEFAULT Id_incidencia;
  DECLARE vOTM bit(1) DEFAULT 0;
  SELECT IFNULL(MAX(c.C3B11_Es_OTM), 0) INTO vOTM FROM b2b_3b11cab c
   WHERE c.Id_B2B_3B11_Cab = (SELECT MAX(x.Id_B2B_3B11_Cab) FROM b2b_3b11cab x WHERE x.Id_Incidencia = vInc);
  SELECT vOTM AS EsOTM;
END$$

-- Tracking id that the B2B gateway registered for an inbound file (Procesob3b14).
CREATE OR REPLACE PROCEDURE sp_FHL_ObtieneTrackinID(IN Archivo varchar(255))
BEGIN
  DECLARE vArchivo varchar(255) DEFAULT Archivo;
  SELECT x.Xen_MessageTrackingID, x.ID_XML_Entrante FROM FHL_XML_Entrante x
   WHERE x.Xen_XML_ArchivoNombre = vArchivo ORDER BY x.ID_XML_Entrante DESC LIMIT 1;
END$$

DELIMITER ;
