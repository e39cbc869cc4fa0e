-- Inbound and purchase orders: the FH_GESTION catalogs and procedures their pages read (currencies,
-- incoterms, customs offices, countries, posting messages, tickets, mail
-- recipients), FHL's shipping types and units, and Calranex's status-service procedures.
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

-- Seed ------------------------------------------------------------------------------------------------

INSERT IGNORE INTO FH_GESTION.fh_moneda VALUES (1, 'Peso mexicano', 'MXN'), (2, 'Dolar', 'USD');
INSERT IGNORE INTO FH_GESTION.fh_incoterm VALUES (1, 'EXW'), (2, 'FOB'), (3, 'DDP');
INSERT IGNORE INTO FH_GESTION.fh_aduana VALUES (1, 'Nuevo Laredo'), (2, 'Aeropuerto Ciudad de Mexico');
INSERT IGNORE INTO FH_GESTION.fh_pais VALUES (1, 'Mexico', 'Mexico', 'MEX', 'MX'), (2, 'Estados Unidos', 'United States', 'USA', 'US');
INSERT IGNORE INTO FH_GESTION.fh_mensaje VALUES (1, 'Partida afectada'), (2, 'La ubicacion no existe en el almacen');
INSERT IGNORE INTO FHL.tipodeenvio VALUES (1, 'Nacional', 3), (2, 'Importacion', 3);
INSERT IGNORE INTO FHL.unidad VALUES (1, 'PIEZA'), (2, 'CAJA');
-- Days the inbound list shows; the role whose people get the inbound notices; Calranex's label printer.
INSERT INTO FH_GESTION.fh_gestionparametro (id_persona, pag_parametro, pag_valor)
SELECT v.p, v.n, v.v FROM (
  SELECT 173 p, 'ID_Dias_FiltroOrdenEntrada' n, '30' v UNION ALL
  SELECT NULL, 'id_roll_entrada', '1' UNION ALL
  SELECT 173, 'ID_ImpresoraTermicaEtiquetas', 'ZEBRA_RECIBO') v
WHERE NOT EXISTS (SELECT 1 FROM FH_GESTION.fh_gestionparametro g WHERE g.pag_parametro = v.n);

DELIMITER $$
-- 'Genera': opens a ticket of the procedure for the entity with the identifier and note given.
CREATE OR REPLACE PROCEDURE FH_GESTION.Sp_IncidenciasGenera(pAccion VARCHAR(20), pId INT, pProcedimiento INT, pEntidad INT,
  pIdentificador VARCHAR(255), pNota VARCHAR(4000))
BEGIN
  IF pAccion = 'Genera' THEN
    INSERT INTO FH_GESTION.fh_incidencia (Id_Incidencia, Id_Entidad, Id_Estatus, Id_Procedimiento, Inc_Identificador, Inc_Nota, Inc_Fecha_Alta)
    SELECT IFNULL(MAX(Id_Incidencia), 0) + 1, pEntidad, 1, pProcedimiento, pIdentificador, pNota, NOW() FROM FH_GESTION.fh_incidencia;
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
DELIMITER ;
