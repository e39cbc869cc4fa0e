-- Inbound and purchase orders: the FH_GESTION catalogs and procedures their pages read (currencies,
-- incoterms, customs offices, countries, posting messages, tickets, mail
-- recipients), FHL's shipping types and units, Calranex's status-service procedures and its 4B2 receipt notices.
SET NAMES utf8mb4;
SET SESSION sql_mode = 'STRICT_TRANS_TABLES,NO_ENGINE_SUBSTITUTION,NO_BACKSLASH_ESCAPES';
CREATE DATABASE IF NOT EXISTS FH_GESTION;
CREATE DATABASE IF NOT EXISTS FHL;
CREATE DATABASE IF NOT EXISTS FH_CALRANEX;

-- FH_GESTION ----------------------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS FH_GESTION.fh_moneda (
  Id_Moneda INT NOT NULL PRIMARY KEY,
  Mon_Descripcion VARCHAR(50) NOT NULL,
  Mon_Clave CHAR(3) NULL
);
CREATE TABLE IF NOT EXISTS FH_GESTION.fh_incoterm (
  ID_TerminoComerNeg INT NOT NULL PRIMARY KEY,
  inct_Descripcion VARCHAR(50) NOT NULL
);
CREATE TABLE IF NOT EXISTS FH_GESTION.fh_aduana (
  ID_Aduana INT NOT NULL PRIMARY KEY,
  Adu_Nombre VARCHAR(100) NOT NULL
);
CREATE TABLE IF NOT EXISTS FH_GESTION.fh_pais (
  Id_Pais INT NOT NULL PRIMARY KEY,
  Pa_Descripcion VARCHAR(100) NOT NULL,
  Pa_Descripcion_Ingles VARCHAR(100) NULL,
  Pa_Clave CHAR(3) NULL,
  Pa_Clave2 CHAR(2) NULL
);
-- Why a line of a posting was not posted (cargaentradamasiva.Estatus).
CREATE TABLE IF NOT EXISTS FH_GESTION.fh_mensaje (
  Id_Mensaje INT NOT NULL PRIMARY KEY,
  Men_Descripcion VARCHAR(255) NOT NULL
);

-- FHL -----------------------------------------------------------------------------------------------

-- te_tipo 3: where an inbound shipment comes from.
CREATE TABLE IF NOT EXISTS FHL.tipodeenvio (
  id_TipoEnvio INT NOT NULL PRIMARY KEY,
  Te_descripcion VARCHAR(100) NOT NULL,
  te_tipo INT NOT NULL
);
CREATE TABLE IF NOT EXISTS FHL.unidad (
  Id_Unidad INT NOT NULL PRIMARY KEY,
  Descripcion VARCHAR(50) NOT NULL
);

-- FH_CALRANEX: what its status service was told ('P' pickup made, 'D' shipment delivered).
CREATE TABLE IF NOT EXISTS FH_CALRANEX.WsCalranexReturn (
  ID_WsCalranexReturn INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Wcr_Tipo CHAR(1) NOT NULL,
  Wcr_Fecha DATETIME NULL,
  Wcr_Referencia VARCHAR(255) NULL,
  Wcr_Respuesta VARCHAR(1000) NULL,
  ID_Persona INT NULL,
  id_aplicacion INT NULL,
  Wcr_FechaRegistro DATETIME NOT NULL
);

-- 4B2 receipt notice of a ticket that came with a 3B2 ship notice (Genera4b2 sends the newest).
CREATE TABLE IF NOT EXISTS FH_CALRANEX.b2b_4b2cab (
  Id_B2B_4B2_Cab int NOT NULL PRIMARY KEY,
  Id_Incidencia int NULL,
  almacen int NULL,
  C4B2_DocRegId varchar(10) NULL, C4B2_DocPipId varchar(50) NULL, C4B2_DocFunCode varchar(50) NULL,
  C4B2_DocDocId varchar(255) NULL, C4B2_DocDateTime datetime NULL, C4B2_DocVersion varchar(20) NULL,
  C4B2_F_RRegId varchar(10) NULL, C4B2_F_RClassCode varchar(255) NULL, C4B2_F_RPartnerId varchar(255) NULL,
  C4B2_F_RPartnerName varchar(255) NULL, C4B2_F_RChainCode varchar(255) NULL, C4B2_F_RPartClassCode varchar(255) NULL,
  C4B2_F_RContactName varchar(255) NULL, C4B2_F_REmail varchar(255) NULL, C4B2_F_RTelephone varchar(255) NULL,
  C4B2_T_RRegId varchar(10) NULL, C4B2_T_RClassCode varchar(255) NULL, C4B2_T_RPartnerId varchar(255) NULL,
  C4B2_T_RPartnerName varchar(255) NULL, C4B2_T_RChainCode varchar(255) NULL, C4B2_T_RPartClassCode varchar(255) NULL,
  C4B2_T_RContactName varchar(255) NULL, C4B2_T_REmail varchar(255) NULL, C4B2_T_RTelephone varchar(255) NULL,
  C4B2_RCVRegId varchar(10) NULL, C4B2_RCVIdentificaLocation varchar(255) NULL, C4B2_RCVTpAccount varchar(255) NULL,
  C4B2_RCVTpLocation varchar(255) NULL,
  C4B2_RIHRegId varchar(10) NULL, C4B2_RIHOrderNumber varchar(255) NULL, C4B2_RIHOrderType varchar(255) NULL,
  C4B2_RIHReceipReport datetime NULL, C4B2_RIHTotalRecived int NULL, C4B2_RIHReceiptDate datetime NULL,
  C4B2_RIHTrackingReference varchar(255) NULL, C4B2_RIHTrackingCode varchar(255) NULL, C4B2_RIHJobNumber varchar(50) NULL,
  C4B2_Archivo varchar(500) NULL,
  KEY ix_4b2_incidencia (Id_Incidencia)
);

CREATE TABLE IF NOT EXISTS FH_CALRANEX.b2b_4b2det (
  Id_B2B_4B2_Det int NOT NULL PRIMARY KEY,
  Id_B2B_4B2_Cab int NOT NULL,
  D4B2_RIDLineNumber int NULL, D4B2_RIDProductIdentification varchar(255) NULL, D4B2_RIDUom varchar(50) NULL,
  D4B2_RIDAcceptedQuantity int NULL, D4B2_RIDRecivedQuantity int NULL, D4B2_RIDPartnerCode varchar(255) NULL,
  D4B2_SERSerial varchar(255) NULL,
  KEY ix_4b2det_cab (Id_B2B_4B2_Cab)
);

-- Seed ------------------------------------------------------------------------------------------------

INSERT IGNORE INTO FH_GESTION.fh_moneda VALUES (1, 'Peso mexicano', 'MXN'), (2, 'Dolar', 'USD');
INSERT IGNORE INTO FH_GESTION.fh_incoterm VALUES (1, 'EXW'), (2, 'FOB'), (3, 'DDP');
INSERT IGNORE INTO FH_GESTION.fh_aduana VALUES (1, 'Nuevo Laredo'), (2, 'Aeropuerto Ciudad de Mexico');
INSERT IGNORE INTO FH_GESTION.fh_pais VALUES (1, 'Mexico', 'Mexico', 'MEX', 'MX'), (2, 'Estados Unidos', 'United States', 'USA', 'US');
INSERT IGNORE INTO FH_GESTION.fh_mensaje (Id_Mensaje, Men_Descripcion) VALUES (1, 'Partida afectada'), (2, 'La ubicacion no existe en el almacen');
INSERT IGNORE INTO FHL.tipodeenvio (id_TipoEnvio, Te_descripcion, te_tipo) VALUES (1, 'Nacional', 3), (2, 'Importacion', 3);
INSERT IGNORE INTO FHL.unidad (Id_Unidad, Descripcion) VALUES (1, 'PIEZA'), (2, 'CAJA');
-- Days the inbound list shows; the role whose people get the inbound notices; Calranex's label printer; the folder of
-- entity 130's receipt files, which SendFTPGaldevia sends.
INSERT INTO FH_GESTION.fh_gestionparametro (id_persona, pag_parametro, pag_valor)
SELECT v.p, v.n, v.v FROM (
  SELECT 173 p, 'ID_Dias_FiltroOrdenEntrada' n, '30' v UNION ALL
  SELECT NULL, 'id_roll_entrada', '1' UNION ALL
  SELECT 173, 'ID_ImpresoraTermicaEtiquetas', 'ZEBRA_RECIBO' UNION ALL
  SELECT 130, 'ID_Out_Origen', 'c:\FH_IntercambioArchivos') v
WHERE NOT EXISTS (SELECT 1 FROM FH_GESTION.fh_gestionparametro g WHERE g.pag_parametro = v.n);

DELIMITER $$
-- 'Genera': opens a ticket of the procedure, with its steps, for the entity with the identifier, note, priority and warehouse given.
CREATE OR REPLACE PROCEDURE FH_GESTION.Sp_IncidenciasGenera(pAccion VARCHAR(20), pId INT, pProcedimiento INT, pEntidad INT,
  pIdentificador VARCHAR(255), pNota VARCHAR(4000), pPrioridad INT, pAlmacen INT)
BEGIN
  IF pAccion = 'Genera' THEN
    INSERT INTO FH_GESTION.fh_incidencia (Id_Incidencia, Id_Entidad, Id_Estatus, Id_Procedimiento, Inc_Identificador, Inc_Nota, Inc_Fecha_Alta,
      Id_Prioridad, Almacen)
    SELECT LAST_INSERT_ID(IFNULL(MAX(Id_Incidencia), 0) + 1), pEntidad, 1, pProcedimiento, pIdentificador, pNota, NOW(), pPrioridad, pAlmacen
    FROM FH_GESTION.fh_incidencia;
    -- The new ticket is what exec @r = Sp_IncidenciasGenera gives.
    SET @RETURN_VALUE = LAST_INSERT_ID();
    CALL FH_GESTION.sp_b2bPasosTicket(@RETURN_VALUE, pProcedimiento);
  END IF;
END$$

-- The mail addresses of the people of the entity (its name) whose role is the one of parameter pParametro.
CREATE OR REPLACE PROCEDURE FH_GESTION.sp_webobtieneCorreos(pParametro VARCHAR(100), pEntidad VARCHAR(100))
  SELECT DISTINCT p.per_correo FROM FH_GESTION.fh_persona p
  JOIN FH_GESTION.fh_personaroll r ON r.id_persona = p.id_persona AND r.id_estatus = 1
  JOIN FH_GESTION.fh_persona e ON e.id_persona = r.id_entidad AND e.Per_RazonSocial = pEntidad
  WHERE r.id_roll IN (SELECT g.pag_valor FROM FH_GESTION.fh_gestionparametro g WHERE g.pag_parametro = pParametro)
    AND TRIM(IFNULL(p.per_correo, '')) <> ''$$

-- The Calranex reference (RMA) of a posted inbound ticket, when it was posted and by whom.
CREATE OR REPLACE PROCEDURE FH_CALRANEX.sp_MELVIFEN_ValidaTicketRecoleccion(pTicket INT)
  SELECT o.Oen_Referencia AS req_Reference_ReferenceID, e.Fecha AS Ide_FechaTermino, e.Id_Persona AS ID_Persona
  FROM FH_CALRANEX.ordenentrada o JOIN FH_CALRANEX.entrada e ON e.Id_Incidencia = o.ID_Incidencia
  WHERE o.ID_Incidencia = pTicket AND TRIM(IFNULL(o.Oen_Referencia, '')) <> ''$$

CREATE OR REPLACE PROCEDURE FH_CALRANEX.sp_RegistraWsCalranexReturn(pTipo CHAR(1), pFecha VARCHAR(30), pReferencia VARCHAR(255),
  pRespuesta VARCHAR(1000), pPersona INT, pAplicacion INT)
  INSERT INTO FH_CALRANEX.WsCalranexReturn (Wcr_Tipo, Wcr_Fecha, Wcr_Referencia, Wcr_Respuesta, ID_Persona, id_aplicacion, Wcr_FechaRegistro)
  VALUES (pTipo, IF(pFecha REGEXP '^[0-9]{8} ', STR_TO_DATE(pFecha, '%Y%m%d %H:%i'), CAST(pFecha AS DATETIME)), pReferencia, pRespuesta, pPersona, pAplicacion, NOW())$$
-- Whether the receipt of a ticket answers a 4B3 consumption notice (ErrorDesc 4B3) or is a 4B2.
CREATE OR REPLACE PROCEDURE FH_CALRANEX.sp_FHL_OrdenEntrada_4B_Decide(ID_Incidencia int, DevuelveSet int)
  SELECT IF(EXISTS (SELECT 1 FROM FH_CALRANEX.b2b_4b3cab c WHERE c.Id_IncidenciaEntrada = ID_Incidencia), '4B3', '4B2') AS ErrorDesc$$

-- The 4B2 of a posted ticket with a 3B2: the parties of the 3B2 reversed, one line per product and
-- serial received.
CREATE OR REPLACE PROCEDURE FH_CALRANEX.Sp_B2B4B2_inserta(pIncidencia int)
BEGIN
  DECLARE vCab, vId, vDet int;
  SELECT MAX(c.Id_B2B_3B2_Cab) INTO vCab FROM FH_CALRANEX.b2b_3b2cab c WHERE c.Id_Incidencia = pIncidencia;
  IF vCab IS NOT NULL THEN
    SELECT IFNULL(MAX(Id_B2B_4B2_Cab), 0) + 1 INTO vId FROM FH_CALRANEX.b2b_4b2cab;
    INSERT INTO FH_CALRANEX.b2b_4b2cab (Id_B2B_4B2_Cab, Id_Incidencia, almacen, C4B2_DocRegId, C4B2_DocPipId, C4B2_DocFunCode,
      C4B2_DocDocId, C4B2_DocDateTime, C4B2_DocVersion,
      C4B2_F_RRegId, C4B2_F_RClassCode, C4B2_F_RPartnerId, C4B2_F_RPartnerName, C4B2_F_RChainCode, C4B2_F_RPartClassCode,
      C4B2_F_RContactName, C4B2_F_REmail, C4B2_F_RTelephone,
      C4B2_T_RRegId, C4B2_T_RClassCode, C4B2_T_RPartnerId, C4B2_T_RPartnerName, C4B2_T_RChainCode, C4B2_T_RPartClassCode,
      C4B2_T_RContactName, C4B2_T_REmail, C4B2_T_RTelephone,
      C4B2_RCVRegId, C4B2_RCVIdentificaLocation, C4B2_RCVTpAccount, C4B2_RCVTpLocation,
      C4B2_RIHRegId, C4B2_RIHOrderNumber, C4B2_RIHOrderType, C4B2_RIHReceipReport, C4B2_RIHTotalRecived, C4B2_RIHReceiptDate,
      C4B2_RIHTrackingReference, C4B2_RIHTrackingCode, C4B2_RIHJobNumber)
    SELECT vId, pIncidencia, c.almacen, 'DOC', '4B2', 'Request', CONCAT('4B2', LPAD(vId, 9, '0')), NOW(), 'V01.00',
      'F_R', c.C3B2_T_RClassCode, c.C3B2_T_RPartnerId, c.C3B2_T_RContactName, c.C3B2_T_RChainCode, c.C3B2_T_RPartClassCode,
      c.C3B2_T_RContactName, c.C3B2_T_REmail, c.C3B2_T_RTelephone,
      'T_R', c.C3B2_F_RClassCode, c.C3B2_F_RPartnerId, c.C3B2_F_RContactName, c.C3B2_F_RChainCode, c.C3B2_F_RPartClassCode,
      c.C3B2_F_RContactName, c.C3B2_F_REmail, c.C3B2_F_RTelephone,
      'RCV', a.Descripcion, c.C3B2_ST_TpAccount, c.C3B2_ST_TpLocation,
      'RIH', c.C3B2_DocDocId, 'ASN', IFNULL(e.Fecha, NOW()),
      (SELECT SUM(d.Cantidad) FROM FH_CALRANEX.detalleentrada d WHERE d.Almacen = e.Almacen AND d.`AñoEPT` = e.`AñoEPT` AND d.EntradaPT = e.EntradaPT),
      IFNULL(e.Fecha, NOW()), c.C3B2_ASNTrackingIdentifier, c.C3B2_ASNTrackingCode, pIncidencia
    FROM FH_CALRANEX.b2b_3b2cab c
    LEFT JOIN FH_CALRANEX.entrada e ON e.Id_Incidencia = pIncidencia
    LEFT JOIN FH_CALRANEX.almacen a ON a.Almacen = IFNULL(e.Almacen, c.almacen)
    WHERE c.Id_B2B_3B2_Cab = vCab;
    SELECT IFNULL(MAX(Id_B2B_4B2_Det), 0) INTO vDet FROM FH_CALRANEX.b2b_4b2det;
    INSERT INTO FH_CALRANEX.b2b_4b2det (Id_B2B_4B2_Det, Id_B2B_4B2_Cab, D4B2_RIDLineNumber, D4B2_RIDProductIdentification, D4B2_RIDUom,
      D4B2_RIDAcceptedQuantity, D4B2_RIDRecivedQuantity, D4B2_RIDPartnerCode, D4B2_SERSerial)
    SELECT vDet + ROW_NUMBER() OVER (ORDER BY d.Renglon), vId, d.Renglon, p.ClaveProducto, 'EA', d.Cantidad, d.Cantidad, p.ClaveProducto, s.Serie
    FROM FH_CALRANEX.entrada e
    JOIN FH_CALRANEX.detalleentrada d ON d.Almacen = e.Almacen AND d.`AñoEPT` = e.`AñoEPT` AND d.EntradaPT = e.EntradaPT
    JOIN FH_CALRANEX.producto p ON p.producto = d.Producto
    LEFT JOIN FH_CALRANEX.existenciaserielote s ON s.Almacen = d.Almacen AND s.Producto = d.Producto AND s.Consecutivo = d.Consecutivo
    WHERE e.Id_Incidencia = pIncidencia;
  END IF;
  SELECT vId AS Id_B2B_4B2_Cab;
END$$
DELIMITER ;

-- Menu entry of the purchase orders.
INSERT IGNORE INTO FH_GESTION.fh_menu (idMenu, idPadre, idNivel, id_opcion, me_url, Me_Descripcion, Me_en_US, me_FrameDestino) VALUES
(304, 3, 1, 304, 'FH_OrdenCompraCab.aspx', 'Órdenes de compra', 'Purchase orders', 'derecha');
INSERT IGNORE INTO FH_GESTION.fh_opcion (id_opcion, id_modulo, opc_nombre, opc_alias)
SELECT id_opcion, 10, Me_Descripcion, me_url FROM FH_GESTION.fh_menu WHERE idMenu = 304;
INSERT IGNORE INTO FH_GESTION.fh_permiso (id_roll, id_opcion) VALUES (1, 304);
