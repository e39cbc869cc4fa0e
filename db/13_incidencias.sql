-- Service tickets (console, tracking, rescheduling, closing, RMA, OND/POD): FH_GESTION, MELVIFEN and
-- FHL objects of the ticket pages, and the FH_CALRANEX procedures that register their 3B3 events.
SET NAMES utf8mb4;
SET SESSION sql_mode = 'STRICT_TRANS_TABLES,NO_ENGINE_SUBSTITUTION,NO_BACKSLASH_ESCAPES';
CREATE DATABASE IF NOT EXISTS FH_GESTION;
CREATE DATABASE IF NOT EXISTS MELVIFEN;
CREATE DATABASE IF NOT EXISTS FHL;
CREATE DATABASE IF NOT EXISTS FH_CALRANEX;

-- FH_GESTION ----------------------------------------------------------------------------------------

ALTER TABLE FH_GESTION.fh_incidencia ADD COLUMN IF NOT EXISTS Id_Prioridad int NULL,
  ADD COLUMN IF NOT EXISTS id_estatusEntregaServicio int NULL;
-- Whether closing a ticket of the account first checks its outbound order and distribution.
ALTER TABLE FH_GESTION.fh_acceso ADD COLUMN IF NOT EXISTS acc_validasalida bit NOT NULL DEFAULT 0;

-- est_tipo 1: ticket status; 3: outcome of a delivery (16 delivered, the others why not), of an entity.
ALTER TABLE FH_GESTION.fh_estatus ADD COLUMN IF NOT EXISTS Est_Nombre_ES_US varchar(100) NULL,
  ADD COLUMN IF NOT EXISTS id_persona int NULL;
CREATE TABLE IF NOT EXISTS FH_GESTION.fh_estatusentidad (
  id_estatus int NOT NULL,
  id_entidad int NOT NULL,
  PRIMARY KEY (id_estatus, id_entidad)
);
-- Prc_Grupo names the stage a process belongs to (DISTRIBUCION: arrival on site and delivery).
ALTER TABLE FH_GESTION.fh_proceso ADD COLUMN IF NOT EXISTS Prc_Grupo varchar(50) NULL,
  ADD COLUMN IF NOT EXISTS Url_ImgProceso varchar(200) NULL;
-- The steps of a ticket in order (Ide_Secuencia), each started and finished.
CREATE TABLE IF NOT EXISTS FH_GESTION.fh_incidenciadetalle (
  ID_IncidenciaDetalle int NOT NULL PRIMARY KEY,
  ID_Incidencia int NOT NULL,
  ID_Proceso int NOT NULL,
  ID_Estatus int NULL,
  ID_Persona int NULL,
  ID_MotivoRetraso int NULL,
  Ide_Secuencia int NULL,
  Ide_FechaInicio datetime NULL,
  Ide_FechaTermino datetime NULL,
  id_aplicacion int NULL,
  Ide_Latitud varchar(50) NULL,
  Ide_Longitud varchar(50) NULL,
  KEY ix_ide_incidencia (ID_Incidencia)
);
-- Colours of the progress bar of a status, per entity (FH_GeneraImagen).
CREATE TABLE IF NOT EXISTS FH_GESTION.FH_IncidenciaEstatus (
  id_Entidad int NOT NULL,
  Id_Estatus int NOT NULL,
  IES_Color1 char(7) NOT NULL,
  IES_Color2 char(7) NULL,
  PRIMARY KEY (id_Entidad, Id_Estatus)
);

INSERT INTO FH_GESTION.fh_estatus (id_estatus, Est_Nombre, Est_Nombre_ES_US, est_tipo, id_persona) VALUES
(1, 'Activo', 'Active', 1, NULL), (2, 'Inactivo', 'Inactive', 1, NULL), (3, 'Terminado', 'END', 1, NULL),
(16, 'Entrega realizada', 'Delivered', 3, 173), (17, 'cliente no se encontraba en domicilio', 'Customer not at home', 3, 173),
(18, 'Mala condicion camino', 'Bad road conditions', 3, 173), (19, 'Direccion incorrecta', 'Wrong address', 3, 173)
ON DUPLICATE KEY UPDATE Est_Nombre_ES_US = VALUES(Est_Nombre_ES_US);
-- The outcomes each entity records: Calranex (173) and FH_GALROLOR (2).
INSERT IGNORE INTO FH_GESTION.fh_estatusentidad (id_estatus, id_entidad) VALUES (16, 173), (17, 173), (18, 173), (19, 173),
(16, 2), (17, 2), (18, 2), (19, 2);
INSERT IGNORE INTO FH_GESTION.fh_procedimiento (ID_Procedimiento, Pro_Nombre, Pro_Nombre_en_us, Pro_Tipo) VALUES (14, 'ENTREGA A CLIENTE', 'DELIVERY', 'D');
INSERT IGNORE INTO FH_GESTION.fh_proceso (ID_Proceso, Prc_Nombre, Prc_Grupo, Url_ImgProceso) VALUES
(5, 'Surtido', 'ALMACEN', 'images/blank.gif'), (13, 'Llegada a sitio', 'DISTRIBUCION', 'images/blank.gif'),
(8, 'Entrega al cliente', 'DISTRIBUCION', 'images/blank.gif');
INSERT IGNORE INTO FH_GESTION.FH_IncidenciaEstatus (id_Entidad, Id_Estatus, IES_Color1, IES_Color2) VALUES
(2, 1, '#FFCC00', '#33CC33'), (2, 2, '#999999', NULL), (2, 3, '#33CC33', NULL),
(173, 1, '#FFCC00', '#33CC33'), (173, 2, '#999999', NULL), (173, 3, '#33CC33', NULL);

-- The Calranex account: entity 173 (its database FH_CALRANEX) and its user calranex/calranex.
INSERT IGNORE INTO FH_GESTION.fh_acceso (id_acceso, Acc_Servidor, Acc_Base, Acc_ClaveDocufy) VALUES (173, '127.0.0.1', 'FH_CALRANEX', 'CALRANEX');
INSERT IGNORE INTO FH_GESTION.fh_persona (id_persona, id_acceso, Per_Nombre, Per_RazonSocial, Per_Alias, Per_Contrasena, per_estatus, per_FechaUltCambioPwd) VALUES
(173, 173, NULL, 'FH_CALRANEX', NULL, NULL, 1, NULL),
(1301, NULL, 'Operador Calranex', NULL, 'calranex', 'calranex', 1, NOW());
INSERT IGNORE INTO FH_GESTION.fh_personaacceso (id_persona, id_acceso, id_entidad1, Id_Estatus) VALUES (1301, 173, 173, 1);
INSERT IGNORE INTO FH_GESTION.fh_personaroll (id_persona, id_roll, id_entidad, id_estatus) VALUES (1301, 1, 173, 1);

-- Days shown by the ticket consoles, and who gets the ticket notices.
INSERT INTO FH_GESTION.fh_gestionparametro (id_persona, pag_parametro, pag_valor)
SELECT v.p, v.n, v.v FROM (
  SELECT NULL p, 'Id_DIasFiltroEstatusdeServicio' n, '30' v UNION ALL
  SELECT 27, 'ID_CorreoAVisoPOD', 'pod@localhost' UNION ALL
  SELECT 173, 'ID_b2b_CorreoCancelacionRMA', 'rma@localhost' UNION ALL
  SELECT 173, 'CorreoNotificaRelacionTicketManual', 'manuales@localhost') v
WHERE NOT EXISTS (SELECT 1 FROM FH_GESTION.fh_gestionparametro g WHERE g.pag_parametro = v.n);

DELIMITER $$

-- The process that follows pProceso in the steps of the ticket.
CREATE OR REPLACE FUNCTION FH_GESTION.ObtieneSigIDproceso(pIncidencia int, pProceso int) RETURNS int
READS SQL DATA
BEGIN
  RETURN (SELECT d.ID_Proceso FROM FH_GESTION.fh_incidenciadetalle d
           WHERE d.ID_Incidencia = pIncidencia
             AND d.Ide_Secuencia > (SELECT MAX(x.Ide_Secuencia) FROM FH_GESTION.fh_incidenciadetalle x
                                     WHERE x.ID_Incidencia = pIncidencia AND x.ID_Proceso = pProceso)
           ORDER BY d.Ide_Secuencia LIMIT 1);
END$$

-- The last process of the ticket in the given stage (fh_proceso.Prc_Grupo).
CREATE OR REPLACE FUNCTION FH_GESTION.ObtieneMaxIDproceso(pIncidencia int, pGrupo varchar(50)) RETURNS int
READS SQL DATA
BEGIN
  RETURN (SELECT d.ID_Proceso FROM FH_GESTION.fh_incidenciadetalle d
           JOIN FH_GESTION.fh_proceso p ON p.id_proceso = d.ID_Proceso
           WHERE d.ID_Incidencia = pIncidencia AND p.Prc_Grupo = pGrupo
           ORDER BY d.Ide_Secuencia DESC LIMIT 1);
END$$

-- 1 when the steps of the ticket include the arrival on site (process 13), 0 otherwise.
CREATE OR REPLACE PROCEDURE FH_GESTION.sp_WebValidaProcesoLLegadaaSitio(IN pIncidencia int)
BEGIN
  SELECT CASE WHEN EXISTS (SELECT 1 FROM FH_GESTION.fh_incidenciadetalle d
                            WHERE d.ID_Incidencia = pIncidencia AND d.ID_Proceso = 13) THEN 1 ELSE 0 END AS Aplica;
END$$

-- The outcomes (pTipo) an entity may record; pSeleccion 1 puts the unselected entry (-1) first.
CREATE OR REPLACE PROCEDURE FH_GESTION.sp_WebConsultaCatEstatusxEntidad(IN pEntidad int, IN pTipo int, IN pSeleccion int)
BEGIN
  SELECT x.id_Estatus, x.Est_Nombre FROM (
    SELECT -1 AS id_Estatus, 'Sel.' AS Est_Nombre, 0 AS orden FROM DUAL WHERE pSeleccion = 1
    UNION ALL
    SELECT e.id_estatus, e.Est_Nombre, 1 FROM FH_GESTION.fh_estatus e
      JOIN FH_GESTION.fh_estatusentidad se ON se.id_estatus = e.id_estatus
     WHERE se.id_entidad = pEntidad AND e.est_tipo = pTipo) x
  ORDER BY x.orden, x.id_Estatus;
END$$

-- Tickets of every entity for the customers' view: by ticket, reference or tracking number, or by
-- status and dates of creation (yyyyMMdd, empty for no bound). Column 13 is the ticket's entity.
CREATE OR REPLACE PROCEDURE FH_GESTION.Sp_WebDetalleIncidenciasP(IN pEntidad varchar(20), IN pBusqueda varchar(100),
  IN pLang varchar(10), IN pEstatus int, IN pFechaI varchar(8), IN pFechaT varchar(8))
BEGIN
  SELECT i.Inc_Nota, i.Id_Incidencia AS Ticket, i.Inc_Identificador AS Referencia,
         IF(pLang = 'es-MX', e.Est_Nombre, e.Est_Nombre_ES_US) AS Est_Nombre, pr.Pro_Nombre AS Servicio,
         i.Inc_Fecha_Alta AS `Fecha de alta`, IFNULL(s.Sod_Guia, '') AS Guia,
         IF(IFNULL(od.odi_kilometrajelongdistance, 0) > 0, 'Foraneo', 'Local') AS ForaneoLocal,
         t.Ide_FechaTermino, t.Usuario,
         (SELECT ROUND(100 * COUNT(d.Ide_FechaTermino) / COUNT(*)) FROM FH_GESTION.fh_incidenciadetalle d
           WHERE d.ID_Incidencia = i.Id_Incidencia) AS Progreso,
         od.odi_fechacompromiso, od.odi_contactodestino, i.Id_Entidad,
         od.odi_fechacompromiso AS osa_fechasolentrega, t.Ide_FechaTermino AS FechaEntrega,
         t.Ide_Latitud, t.Ide_Longitud
    FROM FH_GESTION.fh_incidencia i
    JOIN FH_GESTION.fh_estatus e ON e.id_estatus = i.Id_Estatus
    LEFT JOIN FH_GESTION.fh_procedimiento pr ON pr.Id_Procedimiento = i.Id_Procedimiento
    LEFT JOIN FHL.ordendistribucion od ON od.id_incidencia = i.Id_Incidencia
    LEFT JOIN FHL.solicitudserviciodistribucion s ON s.Id_Incidencia = i.Id_Incidencia
    LEFT JOIN (SELECT d.ID_Incidencia, d.Ide_FechaTermino, d.Ide_Latitud, d.Ide_Longitud,
                      TRIM(CONCAT(IFNULL(p.Per_Nombre, ''), ' ', IFNULL(p.Per_Paterno, ''))) AS Usuario
                 FROM FH_GESTION.fh_incidenciadetalle d LEFT JOIN FH_GESTION.fh_persona p ON p.id_persona = d.ID_Persona
                WHERE d.ID_Proceso = 8) t ON t.ID_Incidencia = i.Id_Incidencia
   WHERE (pEntidad = '' OR i.Id_Entidad = pEntidad)
     AND (IF(TRIM(pBusqueda) <> '',
             CAST(i.Id_Incidencia AS char) = TRIM(pBusqueda) OR i.Inc_Identificador = TRIM(pBusqueda) OR s.Sod_Guia = TRIM(pBusqueda),
             (pEstatus = 0 OR i.Id_Estatus = pEstatus)
             AND (pFechaI = '' OR i.Inc_Fecha_Alta >= STR_TO_DATE(pFechaI, '%Y%m%d'))
             AND (pFechaT = '' OR i.Inc_Fecha_Alta < STR_TO_DATE(pFechaT, '%Y%m%d') + INTERVAL 1 DAY)))
   ORDER BY i.Id_Incidencia DESC;
END$$

DELIMITER ;

-- MELVIFEN and FHL: distribution orders and tracking -------------------------------------------------

CREATE TABLE IF NOT EXISTS MELVIFEN.ordendistribucion (
  id_incidencia int NOT NULL PRIMARY KEY,
  almacen int NULL,
  id_clientedestino int NULL,
  id_carrier int NULL,
  Odi_FechaCompromiso datetime NULL,
  odi_contactodestino varchar(200) NULL
);
-- The customers' view reads the tracking of every entity from FHL.
CREATE TABLE IF NOT EXISTS FHL.solicitudserviciodistribucion (
  Id_Incidencia int NOT NULL PRIMARY KEY,
  Sod_Guia varchar(50) NULL
);
CREATE TABLE IF NOT EXISTS FHL.SeguimientoGuias (
  guia varchar(50) NOT NULL,
  status varchar(200) NULL,
  Fecha datetime NULL
);
CREATE TABLE IF NOT EXISTS FHL.histseguimientoguias (
  guia varchar(50) NOT NULL,
  status varchar(200) NULL,
  Fecha_Actualizacion datetime NULL
);

-- FH_CALRANEX: 3B3 events registered by the ticket pages --------------------------------------------

DELIMITER $$

-- Reschedule (fh_incidenciaEdit): new delivery date on the outbound order and the
-- 3B3 RETA event (DDS) with it; the reason goes to the ticket's note.
CREATE OR REPLACE PROCEDURE FH_CALRANEX.Sp_B2B3B3_reta(IN pOrden varchar(255), IN pEntidad int, IN pMotivo varchar(1000), IN pFecha varchar(20))
BEGIN
  DECLARE vInc int;
  DECLARE vFecha datetime DEFAULT CAST(NULLIF(TRIM(pFecha), '') AS datetime);
  SELECT MAX(c.Id_Incidencia) INTO vInc FROM FH_CALRANEX.b2b_3b11cab c WHERE c.C3B11_SOHOrderNumber = pOrden;
  IF vInc IS NULL OR vFecha IS NULL THEN
    SELECT 1 AS Error, 'Orden o fecha no validas' AS ErrorDesc;
  ELSE
    UPDATE FH_CALRANEX.ordensalida o SET o.OSA_FechaSolEntrega = vFecha WHERE o.id_incidencia = vInc;
    UPDATE FH_GESTION.fh_incidencia i SET i.Inc_Nota = LEFT(pMotivo, 4000) WHERE i.Id_Incidencia = vInc;
    CALL FH_CALRANEX.sp_b2b3b3_Registra(pOrden, 'DDS', 'RETA', 'SRN', vFecha, '');
    SELECT 0 AS Error, '' AS ErrorDesc;
  END IF;
END$$

-- Delivery not made (TerminaServicio with a reason): the 3B3 OND event of the order.
CREATE OR REPLACE PROCEDURE FH_CALRANEX.sp_b2b3b3_ond(IN pOrden varchar(255), IN pEntidad int)
BEGIN
  CALL FH_CALRANEX.sp_b2b3b3_Registra(pOrden, 'OND', 'NOTDELV', 'MAB', NOW(), '');
  SELECT 0 AS Error, '' AS ErrorDesc;
END$$

-- Delivery made (TerminaServicio): the 3B3 DPD event (POD) with the date and who signed.
CREATE OR REPLACE PROCEDURE FH_CALRANEX.sp_b2b3b3_alterno(IN pOrden varchar(255), IN pEntidad int, IN pFechaPOD varchar(20), IN pContacto varchar(255))
BEGIN
  CALL FH_CALRANEX.sp_b2b3b3_Registra(pOrden, 'DPD', 'POD', 'POD', IFNULL(CAST(NULLIF(TRIM(pFechaPOD), '') AS datetime), NOW()), pContacto);
  SELECT 0 AS Error, '' AS ErrorDesc;
END$$

-- RMA cancelled (fh_CancelaRMA): its reserved stock is released and the 3B3 SSG event queued.
CREATE OR REPLACE PROCEDURE FH_CALRANEX.Sp_b2bCancelaRMA(IN pOrden varchar(255), IN pEntidad int, IN pMotivo varchar(1000))
BEGIN
  DECLARE vInc int;
  SELECT MAX(c.Id_Incidencia) INTO vInc FROM FH_CALRANEX.b2b_3b11cab c WHERE c.C3B11_SOHOrderNumber = pOrden;
  DELETE FROM FH_CALRANEX.apartadopt WHERE Id_Incidencia = vInc;
  DELETE a FROM FH_CALRANEX.ordensalidadetalleapartado a
    JOIN FH_CALRANEX.ordensalidadetalle d ON d.ID_OrdenSalidaDetalle = a.ID_OrdenSalidaDetalle
    JOIN FH_CALRANEX.ordensalida o ON o.ID_OrdenSalida = d.ID_OrdenSalida
   WHERE o.id_incidencia = vInc;
  CALL FH_CALRANEX.sp_b2b3b3_Registra(pOrden, 'SSG', 'CANCELLED', 'SRN', NOW(), LEFT(pMotivo, 255));
  SELECT 0 AS Error, '' AS ErrorDesc;
END$$

-- Copy of an RMA's ticket (FH_BuscaRMA): a new active ticket with its data and steps to be done,
-- to which the RMA's 3B11 moves.
CREATE OR REPLACE PROCEDURE FH_CALRANEX.Sp_CopiaIncidencia(IN pRMA varchar(255))
BEGIN
  DECLARE vCab, vInc, vNvo, vDet int;
  SELECT MAX(c.Id_B2B_3B11_Cab) INTO vCab FROM FH_CALRANEX.b2b_3b11cab c WHERE c.C3B11_SOHOrderNumber = TRIM(pRMA);
  SELECT c.Id_Incidencia INTO vInc FROM FH_CALRANEX.b2b_3b11cab c WHERE c.Id_B2B_3B11_Cab = vCab;
  IF vInc IS NULL THEN
    SELECT 1 AS Error, CONCAT('No existe ticket para el RMA ', pRMA) AS Ierror;
  ELSE
    SELECT MAX(i.Id_Incidencia) + 1 INTO vNvo FROM FH_GESTION.fh_incidencia i;
    SELECT IFNULL(MAX(d.ID_IncidenciaDetalle), 0) INTO vDet FROM FH_GESTION.fh_incidenciadetalle d;
    INSERT INTO FH_GESTION.fh_incidencia (Id_Incidencia, Id_Entidad, Id_Estatus, Id_Procedimiento, Almacen, Inc_Identificador,
      Inc_Nota, Inc_Fecha_Alta, Id_Prioridad)
    SELECT vNvo, i.Id_Entidad, 1, i.Id_Procedimiento, i.Almacen, i.Inc_Identificador, CONCAT('Copia del ticket ', vInc), NOW(), i.Id_Prioridad
      FROM FH_GESTION.fh_incidencia i WHERE i.Id_Incidencia = vInc;
    INSERT INTO FH_GESTION.fh_incidenciadetalle (ID_IncidenciaDetalle, ID_Incidencia, ID_Proceso, ID_Estatus, ID_Persona, Ide_Secuencia)
    SELECT vDet + ROW_NUMBER() OVER (ORDER BY d.Ide_Secuencia), vNvo, d.ID_Proceso, 1, d.ID_Persona, d.Ide_Secuencia
      FROM FH_GESTION.fh_incidenciadetalle d WHERE d.ID_Incidencia = vInc;
    UPDATE FH_CALRANEX.b2b_3b11cab c SET c.Id_Incidencia = vNvo WHERE c.Id_B2B_3B11_Cab = vCab;
    SELECT 0 AS Error, '' AS Ierror, vNvo AS Id_Incidencia;
  END IF;
END$$

DELIMITER ;
