-- Catalogs kept outside the customer databases: carriers, priorities, delivery zones, postal codes,
-- ticket relations, client statuses, and the locations of Calranex; the menu rows of the catalog pages.
SET NAMES utf8mb4;
CREATE DATABASE IF NOT EXISTS FHL;
CREATE DATABASE IF NOT EXISTS FH_GESTION;
CREATE DATABASE IF NOT EXISTS SELDELIN;
CREATE DATABASE IF NOT EXISTS FH_CALRANEX;

CREATE TABLE IF NOT EXISTS FHL.carrier (
  Id_carrier INT NOT NULL PRIMARY KEY,
  car_descripcion VARCHAR(100) NULL,
  Car_Tipo INT NULL
);

CREATE TABLE IF NOT EXISTS FHL.fh_EntidadZona (
  ID_EntidadZona INT NOT NULL PRIMARY KEY,
  ID_Entidad INT NOT NULL,
  EZO_ClaveZona VARCHAR(20) NOT NULL
);

CREATE TABLE IF NOT EXISTS FHL.codigopostal (
  id_cp INT NOT NULL PRIMARY KEY,
  id_pais INT NULL,
  id_carrier INT NULL,
  cod_cp VARCHAR(10) NULL,
  cod_iata VARCHAR(10) NULL,
  cod_830 INT NULL,
  cod_11 INT NULL,
  cod_14 INT NULL,
  cod_24 INT NULL,
  cod_2D INT NULL,
  cod_compex INT NULL,
  cod_entidadzona VARCHAR(20) NULL,
  cod_delegacion_municipio VARCHAR(100) NULL,
  KEY (cod_cp)
);

-- A ticket (padre) and the tickets related to it; Id_Estatus 1 active, 0 inactive.
CREATE TABLE IF NOT EXISTS FHL.fhl_incidenciarelacion (
  id_IncidenciaRelacion INT NOT NULL PRIMARY KEY,
  Inr_TicketPadre VARCHAR(50) NOT NULL,
  Inr_TicketHijo VARCHAR(50) NOT NULL,
  Inr_Referencia VARCHAR(255) NULL,
  Id_Estatus INT NOT NULL DEFAULT 1,
  id_persona INT NULL,
  Inr_Fecha DATETIME NULL,
  KEY (Inr_TicketPadre)
);

CREATE TABLE IF NOT EXISTS FH_GESTION.fh_ZonaEntrega (Id_Zona INT NOT NULL PRIMARY KEY, Zon_Nombre VARCHAR(100) NULL);

CREATE TABLE IF NOT EXISTS SELDELIN.fh_estatus (Id_estatus INT NOT NULL PRIMARY KEY, Est_Nombre VARCHAR(50) NOT NULL, Est_tipo INT NULL);
INSERT IGNORE INTO SELDELIN.fh_estatus (Id_estatus, Est_Nombre, Est_tipo) VALUES (1, 'ACTIVO', 1), (2, 'INACTIVO', 1);

-- Calranex's locations (fh_CatLocalizaciones reads them there).
CREATE TABLE IF NOT EXISTS FH_CALRANEX.localizacion (
  almacen INT NOT NULL,
  localizacion VARCHAR(50) NOT NULL,
  descripcion VARCHAR(100) NULL,
  grupo VARCHAR(50) NULL,
  piso VARCHAR(20) NULL,
  pasillo VARCHAR(20) NULL,
  status INT NOT NULL DEFAULT 1,
  PRIMARY KEY (almacen, localizacion)
);

DELIMITER $$
-- Modo 0: the relations of ticket pPadre; 1: saves one (pId 0 adds it), answering Error and ErrorDesc; 2: the statuses.
CREATE OR REPLACE PROCEDURE FHL.sp_FHL_IncidenciaRelacion(pModo INT, pId INT, pPadre VARCHAR(50), pHijo VARCHAR(50),
  pReferencia VARCHAR(255), pPersona INT, pEstatus INT)
BEGIN
  IF pModo = 0 THEN
    SELECT r.id_IncidenciaRelacion, r.Id_Estatus, r.Inr_TicketHijo, r.Inr_Referencia,
           IF(r.Id_Estatus = 1, 'Activa', 'Inactiva') AS Estatus, r.Inr_Fecha
    FROM fhl_incidenciarelacion r WHERE r.Inr_TicketPadre = pPadre ORDER BY r.id_IncidenciaRelacion;
  ELSEIF pModo = 2 THEN
    SELECT 0 AS id, 'Inactiva' AS Descripcion UNION ALL SELECT 1, 'Activa';
  ELSEIF IFNULL(pPadre, '') = '' OR IFNULL(pHijo, '') = '' THEN
    SELECT 1 AS Error, 'Capture el ticket padre y el ticket relacionado' AS ErrorDesc;
  ELSEIF pPadre = pHijo THEN
    SELECT 2 AS Error, 'Un ticket no se relaciona consigo mismo' AS ErrorDesc;
  ELSE
    IF pId = 0 THEN
      INSERT INTO fhl_incidenciarelacion (id_IncidenciaRelacion, Inr_TicketPadre, Inr_TicketHijo, Inr_Referencia, Id_Estatus, id_persona, Inr_Fecha)
      SELECT IFNULL(MAX(id_IncidenciaRelacion), 0) + 1, pPadre, pHijo, pReferencia, pEstatus, pPersona, NOW() FROM fhl_incidenciarelacion;
    ELSE
      UPDATE fhl_incidenciarelacion SET Inr_TicketHijo = pHijo, Inr_Referencia = pReferencia, Id_Estatus = pEstatus,
        id_persona = pPersona, Inr_Fecha = NOW() WHERE id_IncidenciaRelacion = pId;
    END IF;
    SELECT 0 AS Error, 'Relación guardada' AS ErrorDesc;
  END IF;
END$$
DELIMITER ;

-- Menu entries of the catalog pages that the login's menu does not list yet.
INSERT IGNORE INTO FH_GESTION.fh_menu (idMenu, idPadre, idNivel, id_opcion, me_url, Me_Descripcion, Me_en_US, me_FrameDestino) VALUES
(111, 1, 1, 111, 'fh_catprioridad.aspx', 'Prioridades', 'Priorities', 'derecha'),
(112, 1, 1, 112, 'fh_condicionventa.aspx?id=0', 'Condiciones de venta', 'Sales conditions', 'derecha'),
(113, 1, 1, 113, 'FH_Cat_IncidenciaRelacion.aspx', 'Relación de tickets', 'Ticket relations', 'derecha');
INSERT IGNORE INTO FH_GESTION.fh_opcion (id_opcion, id_modulo, opc_nombre, opc_alias)
SELECT id_opcion, 10, Me_Descripcion, me_url FROM FH_GESTION.fh_menu WHERE idMenu IN (111, 112, 113);
INSERT IGNORE INTO FH_GESTION.fh_permiso (id_roll, id_opcion) VALUES (1, 111), (1, 112), (1, 113);
-- Sales conditions open on their list (fh_catcondicionventa), which opens each one and a new one.
UPDATE FH_GESTION.fh_menu SET me_url = 'fh_catcondicionventa.aspx' WHERE idMenu = 112;
