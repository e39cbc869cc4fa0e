-- Reports, metrics and billing: FH_GESTION objects of the service summaries and metrics, the
-- customs entries of FH_Quabeza, the parameters and menu rows of the report and billing pages.
SET NAMES utf8mb4;
CREATE DATABASE IF NOT EXISTS FH_GESTION;
CREATE DATABASE IF NOT EXISTS FHL;
CREATE DATABASE IF NOT EXISTS FH_Quabeza;
CREATE DATABASE IF NOT EXISTS Fh_Avaya;

-- A client's count of its stock as uploaded from its file (the file's columns 2, 4 and 10).
CREATE TABLE IF NOT EXISTS Fh_Avaya.FH_Inventario_Cliente (
  ClaveProducto varchar(50) NOT NULL,
  Cantidad decimal(12,2) NULL,
  Ubicacion varchar(50) NULL,
  Fecha datetime NOT NULL,
  Archivo varchar(255) NOT NULL,
  KEY (Archivo)
);

-- FH_GESTION: what the service summaries read. Tables of other areas, with the columns read here.
ALTER TABLE FH_GESTION.fh_incidencia ADD COLUMN IF NOT EXISTS Id_Prioridad int NULL,
  ADD COLUMN IF NOT EXISTS id_estatusEntregaServicio int NULL;

-- The metric groups of each entity, procedure, priority and zone, with the minutes of their processes.
CREATE OR REPLACE VIEW FH_GESTION.vTiemposTotalesxGrupo AS
  SELECT g.ID_Persona AS id_entidad, g.ID_Procedimiento AS id_procedimiento, g.ID_Prioridad AS id_prioridad,
         g.ID_Zona AS Id_Zona, g.ID_Grupo AS id_grupo, g.Descripcion, SUM(d.TiempoDeAtencion) AS TiempoTotal
  FROM FH_GESTION.fh_procesogrupo g LEFT JOIN FH_GESTION.fh_procesogrupodetalle d ON d.ID_Grupo = g.ID_Grupo
  GROUP BY g.ID_Persona, g.ID_Procedimiento, g.ID_Prioridad, g.ID_Zona, g.ID_Grupo, g.Descripcion;

DELIMITER $$
-- The delivery zone of a ticket: tickets keep none here, so 0 (no zone).
CREATE OR REPLACE FUNCTION FH_GESTION.zonacte(pIncidencia int) RETURNS int DETERMINISTIC
  RETURN 0$$

-- Whether a ticket kept its metric: 1 within, 0 outside, 2 without one (no group, no minutes for its
-- group, or else its procedure, or no finished steps). Its time runs from its first step to its last.
CREATE OR REPLACE FUNCTION FH_GESTION.dentrofuerametricagrupo(pIncidencia int, pGrupo int, pOpcion int) RETURNS int
READS SQL DATA
BEGIN
  DECLARE vTiempo int;
  DECLARE vMetrica int;
  IF pGrupo < 0 THEN RETURN 2; END IF;
  SELECT TIMESTAMPDIFF(MINUTE, MIN(d.Ide_FechaInicio), MAX(d.Ide_FechaTermino)) INTO vTiempo
  FROM FH_GESTION.fh_incidenciadetalle d WHERE d.ID_Incidencia = pIncidencia;
  SELECT MAX(v.TiempoTotal) INTO vMetrica FROM FH_GESTION.vTiemposTotalesxGrupo v WHERE v.id_grupo = pGrupo;
  IF vMetrica IS NULL THEN
    SELECT MAX(p.TiempoDeAtencion) INTO vMetrica FROM FH_GESTION.fh_incidencia i
    JOIN FH_GESTION.fh_procedimiento p ON p.ID_Procedimiento = i.Id_Procedimiento WHERE i.Id_Incidencia = pIncidencia;
  END IF;
  IF vTiempo IS NULL OR IFNULL(vMetrica, 0) <= 0 THEN RETURN 2; END IF;
  RETURN IF(vTiempo <= vMetrica, 1, 0);
END$$

-- The tickets of an entity created between two dates (yyyyMMdd), of one procedure and status (0 or
-- NULL: all), with their metric. Tipo (local or foreign) is not recorded for tickets here.
CREATE OR REPLACE PROCEDURE FH_GESTION.sp_rptConcentradoServicios(pPersona int, pFechaInicio varchar(20), pFechaTermino varchar(20),
  pTipo int, pProcedimiento int, pStatus int)
  SELECT i.Id_Incidencia, IFNULL(e.Est_Nombre, i.Id_Estatus) AS Estatus, p.Pro_Nombre AS Procedimiento, i.Id_Procedimiento,
         i.Inc_Identificador AS Identificador, DATE_FORMAT(i.Inc_Fecha_Alta, '%d/%m/%Y %H:%i') AS FechaIncidencia,
         IFNULL(ee.Est_Nombre, '') AS EstatusEntrega, '' AS LocalForaneo, IFNULL(p.TiempoDeAtencion, 0) AS TiempoMetrica,
         (SELECT TIMESTAMPDIFF(MINUTE, MIN(d.Ide_FechaInicio), MAX(d.Ide_FechaTermino)) FROM FH_GESTION.fh_incidenciadetalle d
           WHERE d.ID_Incidencia = i.Id_Incidencia) AS Tiempoatencion,
         i.Id_Prioridad AS prioridad, FH_GESTION.zonacte(i.Id_Incidencia) AS zona,
         ELT(FH_GESTION.dentrofuerametricagrupo(i.Id_Incidencia, 0, 0) + 1, 'No', 'Si', 'Sin Metrica') AS ResultadoMetrica
  FROM FH_GESTION.fh_incidencia i
  LEFT JOIN FH_GESTION.fh_procedimiento p ON p.Id_Procedimiento = i.Id_Procedimiento
  LEFT JOIN FH_GESTION.fh_estatus e ON e.id_estatus = i.Id_Estatus
  LEFT JOIN FH_GESTION.fh_estatus ee ON ee.id_estatus = i.id_estatusEntregaServicio
  WHERE i.Id_Entidad = pPersona AND i.Inc_Fecha_Alta >= pFechaInicio AND i.Inc_Fecha_Alta < pFechaTermino + INTERVAL 1 DAY
    AND IFNULL(pProcedimiento, 0) IN (0, i.Id_Procedimiento) AND IFNULL(pStatus, 0) IN (0, i.Id_Estatus)
  ORDER BY i.Id_Incidencia$$

-- The steps of the tickets of an entity created between two dates (yyyyMMdd, maybe with spaces), each
-- with the metric of its group (minutes of the group and of the step's process) and of its procedure.
-- Tipo (local or foreign) is not recorded for tickets here.
CREATE OR REPLACE PROCEDURE FH_GESTION.sp_WebRptServicios(pFechaInicio varchar(20), pFechaTermino varchar(20), pEntidad int, pTipo int)
  SELECT IFNULL(g.Descripcion, 'Sin Metrica') AS descripcion, i.Id_Incidencia AS servicio, g.TiempoTotal AS TiempoGrupo,
         FH_GESTION.dentrofuerametricagrupo(i.Id_Incidencia, IFNULL(g.id_grupo, -1), 0) AS DentroFueraGrupo,
         d.Ide_FechaInicio AS FechaInicio, IFNULL(g.TiempoTotal, 0) AS TiempoAtencionGrupo, d.Ide_FechaTermino AS fechatermino,
         IFNULL(e.Est_Nombre, i.Id_Estatus) AS estatus, c.Per_RazonSocial AS Entidad, p.Pro_Nombre AS procedimiento,
         i.Inc_Identificador AS identificador, DATE_FORMAT(i.Inc_Fecha_Alta, '%d/%m/%Y %H:%i') AS fechaincidencia, -1 AS LocalForaneo,
         IFNULL(p.TiempoDeAtencion, 0) AS TiempoMetrica2,
         ELT(FH_GESTION.dentrofuerametricagrupo(i.Id_Incidencia, 0, 0) + 1, 'No', 'Si', 'Sin Metrica') AS Resultadometrica,
         IFNULL(ee.Est_Nombre, '') AS EstatusEntrega, IFNULL(d.ID_Proceso, 0) AS id_Proceso, pc.Prc_Nombre AS proceso,
         TIMESTAMPDIFF(MINUTE, d.Ide_FechaInicio, d.Ide_FechaTermino) AS diferenciaminutos, IFNULL(gd.TiempoDeAtencion, 0) AS TiempoDeAtencion,
         r.Per_Nombre AS Per_nombre, IFNULL(i.Id_Prioridad, 0) AS id_prioridad, FH_GESTION.zonacte(i.Id_Incidencia) AS Zona, '' AS MotivoRetraso,
         g.TiempoTotal AS tiempogrupo
  FROM FH_GESTION.fh_incidencia i
  LEFT JOIN FH_GESTION.vTiemposTotalesxGrupo g ON g.id_entidad = i.Id_Entidad AND g.id_procedimiento = i.Id_Procedimiento
    AND g.id_prioridad <=> i.Id_Prioridad AND g.Id_Zona = FH_GESTION.zonacte(i.Id_Incidencia)
  LEFT JOIN FH_GESTION.fh_incidenciadetalle d ON d.ID_Incidencia = i.Id_Incidencia
  LEFT JOIN FH_GESTION.fh_proceso pc ON pc.ID_Proceso = d.ID_Proceso
  LEFT JOIN FH_GESTION.fh_procesogrupodetalle gd ON gd.ID_Grupo = g.id_grupo AND gd.ID_Proceso = d.ID_Proceso
  LEFT JOIN FH_GESTION.fh_persona r ON r.id_persona = d.ID_Persona
  LEFT JOIN FH_GESTION.fh_persona c ON c.id_persona = i.Id_Entidad
  LEFT JOIN FH_GESTION.fh_procedimiento p ON p.ID_Procedimiento = i.Id_Procedimiento
  LEFT JOIN FH_GESTION.fh_estatus e ON e.id_estatus = i.Id_Estatus
  LEFT JOIN FH_GESTION.fh_estatus ee ON ee.id_estatus = i.id_estatusEntregaServicio
  WHERE i.Id_Entidad = pEntidad AND i.Inc_Fecha_Alta >= TRIM(pFechaInicio) AND i.Inc_Fecha_Alta < TRIM(pFechaTermino) + INTERVAL 1 DAY
  ORDER BY i.Id_Incidencia, d.Ide_Secuencia, d.ID_IncidenciaDetalle$$

-- The summary of report R2: the tickets of sp_rptConcentradoServicios, of any procedure and status.
CREATE OR REPLACE PROCEDURE FH_GESTION.sp_rptConcentradoServiciosR2(pPersona int, pFechaInicio varchar(20), pFechaTermino varchar(20), pTipo int)
  CALL FH_GESTION.sp_rptConcentradoServicios(pPersona, pFechaInicio, pFechaTermino, pTipo, 0, 0)$$
DELIMITER ;

-- FHL: the amount billed to each account for a row of its billing data (its RptFacturacion).
CREATE TABLE IF NOT EXISTS FHL.FacturacionCab (
  Id_Cuenta int NOT NULL,
  id_RptFacturacion int NOT NULL,
  id_incidencia bigint NULL,
  FaC_Importe decimal(12,2) NOT NULL,
  FaC_Ciudad varchar(100) NULL,
  FaC_Fecha datetime NULL,
  PRIMARY KEY (Id_Cuenta, id_RptFacturacion)
);

DELIMITER $$
-- The billing grid: the billing data of each account (-1 all) with the rate of its city, read from
-- the account's database; the amount is the one billed, or else the larger of the minimum charge and
-- the price per kilo on the weight (at least the minimum weight). Filters: ticket (-1 all), exit dates
-- (yyyyMMdd, empty for no bound), status (1 pending, 2 billed, other all).
CREATE OR REPLACE PROCEDURE FHL.Sp_WebFacturacionCabConsulta(pTicket decimal(18,0), pFechaIni varchar(20), pFechaFin varchar(20),
  pEstatus varchar(10), pCuenta decimal(18,0))
BEGIN
  DECLARE vFin int DEFAULT 0;
  DECLARE vCuenta int;
  DECLARE vBase varchar(100);
  DECLARE c CURSOR FOR
    SELECT p.id_persona, a.Acc_Base FROM FH_GESTION.fh_persona p
    JOIN FH_GESTION.fh_acceso a ON a.id_acceso = p.id_acceso AND a.Acc_Base = p.Per_RazonSocial
    JOIN information_schema.tables t ON t.table_schema = a.Acc_Base AND t.table_name = 'RptFacturacion'
    WHERE p.Per_Nombre IS NULL AND pCuenta IN (-1, p.id_persona);
  DECLARE CONTINUE HANDLER FOR NOT FOUND SET vFin = 1;
  CREATE OR REPLACE TEMPORARY TABLE tmpFacturacion (Cuenta int, id_RptFacturacion int, id_incidencia bigint, RptF_Odi_Referencia varchar(100),
    RptF_RazonSocial varchar(150), RptF_Car_Descripcion varchar(100), RptF_Bultos int, RptF_Peso decimal(12,2), RptF_Estado varchar(10),
    RptF_Ciudad varchar(100), RptF_CP varchar(10), RptF_FSalida datetime, FacT_PesoMinimo decimal(12,2), FacT_Tarifa decimal(12,2),
    FacT_PrecioKilo decimal(12,2));
  OPEN c;
  cuentas: LOOP
    FETCH c INTO vCuenta, vBase;
    IF vFin THEN LEAVE cuentas; END IF;
    SET @q = CONCAT('INSERT INTO tmpFacturacion SELECT ', vCuenta, ', x.id_RptFacturacion, x.id_incidencia, x.RptF_Odi_Referencia, ',
      'x.RptF_RazonSocial, x.RptF_Car_Descripcion, x.RptF_Bultos, x.RptF_Peso, x.RptF_Estado, x.RptF_Ciudad, x.RptF_CP, x.RptF_FSalida, ',
      't.FacT_PesoMinimo, t.FacT_Tarifa, t.FacT_PrecioKilo FROM `', vBase, '`.RptFacturacion x LEFT JOIN `', vBase,
      '`.FHL_FacturacionTasas t ON t.Ciudad = x.RptF_Ciudad AND t.Id_Estatus = 1 WHERE x.Id_Estatus = 1');
    PREPARE s FROM @q;
    EXECUTE s;
    DEALLOCATE PREPARE s;
  END LOOP;
  CLOSE c;
  SELECT r.id_incidencia AS Ticket, r.Cuenta, DATE_FORMAT(r.RptF_FSalida, '%d/%m/%Y') AS FechaSalida, r.RptF_Ciudad AS Ciudad,
         IFNULL(f.FaC_Importe, r.Calculado) AS Importe, r.RptF_RazonSocial AS Cliente, r.RptF_Odi_Referencia AS Referencia,
         r.RptF_Car_Descripcion AS Carrier, r.RptF_Bultos AS Bultos, r.RptF_Peso AS Peso, r.FacT_PesoMinimo AS PesoMinimo,
         r.FacT_Tarifa AS TarifaMinima, r.FacT_PrecioKilo AS PrecioKilo, r.RptF_Estado AS Estado, r.RptF_CP AS CP,
         IF(f.Id_Cuenta IS NULL, 'PENDIENTE', 'FACTURADO') AS Estatus, r.Calculado AS ImporteTarifa, r.id_RptFacturacion
  FROM (SELECT x.*, CAST(GREATEST(IFNULL(x.FacT_Tarifa, 0),
          IFNULL(x.FacT_PrecioKilo, 0) * GREATEST(IFNULL(x.RptF_Peso, 0), IFNULL(x.FacT_PesoMinimo, 0))) AS decimal(12,2)) AS Calculado
        FROM tmpFacturacion x) r
  LEFT JOIN FHL.FacturacionCab f ON f.Id_Cuenta = r.Cuenta AND f.id_RptFacturacion = r.id_RptFacturacion
  WHERE (pTicket = -1 OR r.id_incidencia = pTicket) AND (pFechaIni = '' OR r.RptF_FSalida >= pFechaIni)
    AND (pFechaFin = '' OR r.RptF_FSalida < pFechaFin + INTERVAL 1 DAY)
    AND (pEstatus NOT IN ('1', '2') OR (pEstatus = '1') = (f.Id_Cuenta IS NULL))
  ORDER BY r.RptF_FSalida, r.Cuenta, r.id_incidencia;
  DROP TEMPORARY TABLE tmpFacturacion;
END$$

-- The billing report (FH_RPT_Facturacion): the rows of the billing grid for the same filters.
CREATE OR REPLACE PROCEDURE FHL.Sp_WebRptFacturacion(pTicket decimal(18,0), pFechaIni varchar(20), pFechaFin varchar(20),
  pEstatus varchar(10), pCuenta decimal(18,0))
  CALL FHL.Sp_WebFacturacionCabConsulta(pTicket, pFechaIni, pFechaFin, pEstatus, pCuenta)$$

-- The amount billed to the account for a row of the billing grid.
CREATE OR REPLACE PROCEDURE FHL.Sp_WebFacturacionCabEdit(pCuenta decimal(18,0), pTicket decimal(18,0), pId decimal(18,0),
  pImporte decimal(12,2), p5 varchar(50), pCiudad varchar(100), p7 varchar(50), p8 varchar(50), p9 varchar(50))
  INSERT INTO FHL.FacturacionCab VALUES (pCuenta, pId, pTicket, pImporte, pCiudad, NOW())
  ON DUPLICATE KEY UPDATE FaC_Importe = pImporte, FaC_Fecha = NOW()$$
DELIMITER ;

-- How many days back the invoice list and the customs entries start.
INSERT INTO FH_GESTION.fh_gestionparametro (id_persona, pag_parametro, pag_valor)
SELECT NULL, v.n, '30' FROM (SELECT 'ID_Dias_FiltroFacturas' n UNION ALL SELECT 'ID_DiasFiltroOrdenDistribucion') v
WHERE NOT EXISTS (SELECT 1 FROM FH_GESTION.fh_gestionparametro g WHERE g.pag_parametro = v.n);

-- FH_Quabeza: the lines of its customs entries (pedimentos); status 1 open, 2 closed.
CREATE TABLE IF NOT EXISTS FH_Quabeza.ImportacionAduana (
  id_ImportacionAduana int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Pedimento varchar(30) NOT NULL,
  FechaPedimento date NOT NULL,
  Aduana varchar(50) NULL,
  Control varchar(30) NULL,
  Referencia varchar(50) NULL,
  Id_Estatus int NOT NULL DEFAULT 1,
  ClaveProducto varchar(50) NULL,
  Descripcion varchar(255) NULL,
  Cantidad decimal(12,2) NULL
);

DELIMITER $$
-- The entries between two dates (yyyyMMdd) whose number, control or reference holds the text (empty or
-- -1: any); status 1 or 3 open, 2 or 4 closed.
CREATE OR REPLACE PROCEDURE FH_Quabeza.SP_PedimentoAduana(pPedimento varchar(30), pControl varchar(30), pReferencia varchar(50),
  pFechaIni varchar(20), pFechaFin varchar(20), pEstatus int)
  SELECT Pedimento, DATE_FORMAT(FechaPedimento, '%d/%m/%Y') AS FechaPedimento, Aduana, Control, Referencia, SUM(Cantidad) AS Cantidad
  FROM FH_Quabeza.ImportacionAduana
  WHERE FechaPedimento BETWEEN pFechaIni AND pFechaFin AND Id_Estatus = IF(pEstatus IN (1, 3), 1, 2)
    AND (pPedimento IN ('', '-1') OR Pedimento LIKE CONCAT('%', pPedimento, '%') OR Control LIKE CONCAT('%', pControl, '%')
         OR Referencia LIKE CONCAT('%', pReferencia, '%'))
  GROUP BY Pedimento, FechaPedimento, Aduana, Control, Referencia
  ORDER BY FechaPedimento, Pedimento$$

-- The lines of one entry (its date as dd/mm/yyyy, control and number).
CREATE OR REPLACE PROCEDURE FH_Quabeza.sp_WebRptImportacionAduana(pFechaIni varchar(20), pFechaFin varchar(20), pControl varchar(30),
  pPedimento varchar(30))
  SELECT Pedimento, DATE_FORMAT(FechaPedimento, '%d/%m/%Y') AS FechaPedimento, Aduana, Control, ClaveProducto, Descripcion, Cantidad
  FROM FH_Quabeza.ImportacionAduana
  WHERE Pedimento = pPedimento AND IFNULL(Control, '') = pControl
    AND (pFechaIni = '' OR FechaPedimento BETWEEN STR_TO_DATE(pFechaIni, '%d/%m/%Y') AND STR_TO_DATE(pFechaFin, '%d/%m/%Y'))
  ORDER BY id_ImportacionAduana$$
DELIMITER ;

-- Menu: the reports open with their report name.
UPDATE FH_GESTION.fh_menu SET me_url = 'principal.aspx?rpt=Concentrado%20de%20Servicios' WHERE idMenu = 904;
UPDATE FH_GESTION.fh_menu SET me_url = 'FH_ConsultaScaneados.aspx?rpt=Scaneados%20Pallet' WHERE idMenu = 905;
INSERT IGNORE INTO FH_GESTION.fh_menu (idMenu, idPadre, idNivel, id_opcion, me_url, Me_Descripcion, Me_en_US, me_FrameDestino) VALUES
(908, 9, 1, 908, 'FH_ConsultaScaneados.aspx?rpt=Scaneados%20Caja', 'Cajas escaneadas', 'Scanned boxes', 'derecha'),
(909, 9, 1, 909, 'principal.aspx?rpt=Resumen%20de%20Servicios', 'Resumen de servicios', 'Service totals', 'derecha'),
(910, 9, 1, 910, 'principal.aspx?rpt=Servicios', 'Métricas de servicios', 'Service metrics', 'derecha'),
(911, 9, 1, 911, 'principal.aspx?rpt=Facturacion_Detallado', 'Facturas detallado', 'Invoice detail', 'derecha'),
(912, 9, 1, 912, 'principal.aspx?rpt=Concentrado%20de%20ServiciosR2', 'Concentrado de servicios R2', 'Service summary R2', 'derecha'),
(913, 9, 1, 913, 'principal.aspx?rpt=Inventario%20FH%20vs%20Cliente', 'Inventario FH vs cliente', 'Stock vs customer', 'derecha'),
(914, 9, 1, 914, 'principal.aspx?rpt=Pick%20List', 'Pick List', 'Pick list', 'derecha'),
(915, 9, 1, 915, 'principal.aspx?rpt=Packing%20List', 'Packing List', 'Packing list', 'derecha');
INSERT IGNORE INTO FH_GESTION.fh_opcion (id_opcion, id_modulo, opc_nombre, opc_alias)
SELECT id_opcion, 10, Me_Descripcion, me_url FROM FH_GESTION.fh_menu WHERE idMenu BETWEEN 908 AND 915;
INSERT IGNORE INTO FH_GESTION.fh_permiso (id_roll, id_opcion) SELECT 1, id_opcion FROM FH_GESTION.fh_opcion WHERE id_opcion BETWEEN 908 AND 915;
