-- Users, roles, persons, menus and the procedures/processes catalogue (FH_GESTION, SeldeLin).
SET NAMES utf8mb4;
USE FH_GESTION;

ALTER TABLE fh_persona
  ADD COLUMN IF NOT EXISTS Per_Paterno VARCHAR(100) NULL,
  ADD COLUMN IF NOT EXISTS Per_Materno VARCHAR(100) NULL,
  ADD COLUMN IF NOT EXISTS Per_Correo VARCHAR(100) NULL,
  ADD COLUMN IF NOT EXISTS per_rfc VARCHAR(20) NULL,
  ADD COLUMN IF NOT EXISTS ID_AreaLaboral INT NULL;

CREATE TABLE IF NOT EXISTS fh_estatus (
  id_Estatus INT NOT NULL PRIMARY KEY,
  Est_Nombre VARCHAR(50) NOT NULL,
  Est_Tipo INT NULL
);
INSERT IGNORE INTO fh_estatus (id_Estatus, Est_Nombre, Est_Tipo) VALUES (1, 'Activo', 1), (2, 'Inactivo', 1);

-- Levels of the roles: a user manages the users and roles of the levels below his own.
CREATE TABLE IF NOT EXISTS fh_jerarquia (
  ID_Jerarquia INT NOT NULL PRIMARY KEY,
  Jer_Nombre VARCHAR(50) NOT NULL,
  Jer_Posicion INT NOT NULL,
  ID_Estatus INT NOT NULL DEFAULT 1
);
INSERT IGNORE INTO fh_jerarquia VALUES (1, 'DIRECCION', 1, 1), (2, 'GERENCIA', 2, 1), (3, 'SUPERVISION', 3, 1), (4, 'OPERACION', 4, 1);
UPDATE fh_roll SET id_jerarquia = 1 WHERE id_roll = 1 AND id_jerarquia IS NULL;
-- Role 10: the customers; the entity of FH_GALROLOR holds it.
INSERT IGNORE INTO fh_roll VALUES (10, 'CLIENTE', 1, 4);
-- Roles 6 and 24: the manifests' operators (drivers, with the IMEI of their phone) and helpers; 12, 21 and 23: the
-- operators, helpers and forklift operators of the distribution manifests (fh_catmanifiestos, fh_AsignaSolicitudDist).
INSERT IGNORE INTO fh_roll VALUES (6, 'OPERADOR', 1, 4), (24, 'AUXILIAR', 1, 4), (12, 'OPERADOR DE DISTRIBUCION', 1, 4),
  (21, 'AUXILIAR DE DISTRIBUCION', 1, 4), (23, 'MONTACARGUISTA', 1, 4);
INSERT IGNORE INTO fh_personaroll VALUES (2, 10, 2, 1);

-- Who created each user (id_padre).
CREATE TABLE IF NOT EXISTS fh_personarelacion (
  id_persona INT NOT NULL,
  id_padre INT NOT NULL,
  PRIMARY KEY (id_persona, id_padre)
);

CREATE TABLE IF NOT EXISTS FHL_AreaLaboral (
  ID_AreaLaboral INT NOT NULL PRIMARY KEY,
  AlbC_Descripcion VARCHAR(100) NOT NULL
);
INSERT IGNORE INTO FHL_AreaLaboral VALUES (1, 'ADMINISTRACION'), (2, 'OPERACIONES'), (3, 'SISTEMAS');

CREATE TABLE IF NOT EXISTS FHL_PersonaTelefono (
  PteI_ID_Persona INT NOT NULL,
  PteC_IMEI VARCHAR(30) NOT NULL,
  PteC_NumeroSerieChip VARCHAR(30) NULL,
  PteC_DN VARCHAR(20) NULL,
  PteC_MC VARCHAR(20) NULL,
  PteC_Descripcion VARCHAR(100) NULL,
  PteC_PlanGPRS VARCHAR(50) NULL,
  PteC_PlanTarifario VARCHAR(50) NULL,
  PteC_Plazo VARCHAR(20) NULL,
  PteD_FechaEntregado DATETIME NULL,
  PteD_FechaActivacion DATETIME NULL,
  PteD_FechaVerificacion DATETIME NULL,
  PteI_ID_Estatus INT NOT NULL DEFAULT 1,
  PteT_Comentario VARCHAR(200) NULL,
  PteD_FechaUltCambio DATETIME NULL,
  PteD_FechaRegistro DATETIME NULL,
  PteI_ID_Usuario INT NULL,
  PRIMARY KEY (PteI_ID_Persona, PteC_IMEI)
);

-- Persons allowed to create users (alias and password) from the person catalogue.
INSERT INTO fh_gestionparametro (pag_parametro, pag_valor)
  SELECT 'Permiso_Usuario', ',1,27,' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM fh_gestionparametro WHERE pag_parametro = 'Permiso_Usuario');

CREATE TABLE IF NOT EXISTS fh_prioridad (
  Id_Prioridad INT NOT NULL PRIMARY KEY,
  Pri_Nombre VARCHAR(50) NOT NULL
);
INSERT IGNORE INTO fh_prioridad VALUES (1, 'ALTA'), (2, 'MEDIA'), (3, 'BAJA');

-- Pro_Tipo: E entradas, S salidas, P servicios. New ids are max + 1, so each table keeps a first row.
CREATE TABLE IF NOT EXISTS fh_procedimiento (
  ID_Procedimiento INT NOT NULL PRIMARY KEY,
  ID_Estatus INT NOT NULL DEFAULT 1,
  Pro_Nombre VARCHAR(100) NOT NULL,
  Pro_Nombre_en_us VARCHAR(100) NULL,
  TiempoDeAtencion INT NOT NULL DEFAULT 0,
  Pro_Tipo CHAR(1) NULL,
  pro_ValidaPrioridad INT NOT NULL DEFAULT 0,
  pro_ValidaZona INT NOT NULL DEFAULT 0,
  pro_FechaEntregaCalculada INT NOT NULL DEFAULT 0
);
INSERT IGNORE INTO fh_procedimiento (ID_Procedimiento, Pro_Nombre, Pro_Nombre_en_us, Pro_Tipo) VALUES (1, 'RECEPCION', 'RECEIVING', 'E');

CREATE TABLE IF NOT EXISTS fh_proceso (
  ID_Proceso INT NOT NULL PRIMARY KEY,
  ID_Estatus INT NOT NULL DEFAULT 1,
  Prc_Nombre VARCHAR(100) NOT NULL
);
INSERT IGNORE INTO fh_proceso (ID_Proceso, ID_Estatus, Prc_Nombre) VALUES (1, 1, 'REGISTRO');

CREATE TABLE IF NOT EXISTS fh_procedimientodetalle (
  ID_ProcedimientoDetalle INT NOT NULL PRIMARY KEY,
  ID_Procedimiento INT NOT NULL,
  ID_Proceso INT NOT NULL,
  Det_Secuencia INT NOT NULL
);
INSERT IGNORE INTO fh_procedimientodetalle VALUES (1, 1, 1, 1);

-- A customer's (ID_Persona) service group of a procedure, by priority and zone.
CREATE TABLE IF NOT EXISTS fh_procesogrupo (
  ID_Grupo INT NOT NULL PRIMARY KEY,
  ID_Persona INT NOT NULL,
  ID_Procedimiento INT NOT NULL,
  ID_Prioridad INT NULL,
  ID_Zona INT NULL,
  Descripcion VARCHAR(100) NULL,
  Prc_Secuencia INT NULL
);
INSERT IGNORE INTO fh_procesogrupo VALUES (1, 2, 1, 1, 0, 'RECEPCION GALROLOR', 1);

CREATE TABLE IF NOT EXISTS fh_procesogrupodetalle (
  ID_ProcesogrupoDetalle INT NOT NULL PRIMARY KEY,
  ID_Grupo INT NOT NULL,
  ID_Proceso INT NOT NULL,
  TiempoDeAtencion INT NULL
);
INSERT IGNORE INTO fh_procesogrupodetalle VALUES (1, 1, 1, 60);

-- Menu entries of the processes and their groups, for role 1.
INSERT IGNORE INTO fh_menu (idMenu, idPadre, idNivel, id_opcion, me_url, Me_Descripcion, Me_en_US, me_FrameDestino) VALUES
(207, 2, 1, 207, 'fh_catProceso.aspx', 'Procesos', 'Processes', 'derecha'),
(208, 2, 1, 208, 'fh_procesogrupo.aspx', 'Grupos de procesos', 'Process groups', 'derecha');
INSERT IGNORE INTO fh_opcion (id_opcion, id_modulo, opc_nombre, opc_alias) VALUES
(207, 10, 'Procesos', 'fh_catProceso.aspx'), (208, 10, 'Grupos de procesos', 'fh_procesogrupo.aspx');
INSERT IGNORE INTO fh_permiso (id_roll, id_opcion) VALUES (1, 207), (1, 208);

DELIMITER $$
-- Creates (pUsuario <= 0) or updates a user of the account pEntidad with role pRoll; pResp: its id, 0 when the alias is taken.
CREATE OR REPLACE PROCEDURE sp_WebAddUsuario(pUsuario INT, pPersona INT, pAcceso VARCHAR(10), pNombre VARCHAR(100), pPaterno VARCHAR(100),
  pMaterno VARCHAR(100), pAlias VARCHAR(50), pPwd VARCHAR(50), pEntidad INT, pRoll INT, OUT pResp INT, pEstatus INT)
BEGIN
  DECLARE vId INT DEFAULT pUsuario;
  SET pResp = 0;
  IF NOT EXISTS (SELECT 1 FROM fh_persona WHERE Per_Alias = pAlias AND id_persona <> pUsuario) THEN
    IF pUsuario <= 0 THEN
      SELECT IFNULL(MAX(id_persona), 0) + 1 INTO vId FROM fh_persona;
      INSERT INTO fh_persona (id_persona, id_Padre, Per_Nombre, Per_Paterno, Per_Materno, Per_Alias, Per_Contrasena, per_estatus, per_FechaUltCambioPwd)
        VALUES (vId, pEntidad, pNombre, pPaterno, pMaterno, pAlias, pPwd, IFNULL(pEstatus, 1), NOW());
      INSERT IGNORE INTO fh_personarelacion VALUES (vId, pPersona);
    ELSE
      UPDATE fh_persona SET Per_Nombre = pNombre, Per_Paterno = pPaterno, Per_Materno = pMaterno, Per_Alias = pAlias,
        per_FechaUltCambioPwd = IF(Per_Contrasena = pPwd, per_FechaUltCambioPwd, NOW()), Per_Contrasena = pPwd, per_estatus = IFNULL(pEstatus, per_estatus)
        WHERE id_persona = vId;
      DELETE FROM fh_personaroll WHERE id_persona = vId AND id_entidad = pEntidad;
    END IF;
    INSERT INTO fh_personaroll (id_persona, id_roll, id_entidad, id_estatus) VALUES (vId, pRoll, pEntidad, 1);
    INSERT IGNORE INTO fh_personaacceso (id_persona, id_acceso, id_entidad1, Id_Estatus)
      SELECT vId, id_acceso, pEntidad, 1 FROM fh_persona WHERE id_persona = pEntidad AND id_acceso IS NOT NULL;
    SET pResp = vId;
  END IF;
END$$

-- New role pNombre with the options of role pRol; rows of the customers' role move from pEntidad to pNvaEntidad.
CREATE OR REPLACE PROCEDURE sp_WebClonaRoll(pRol INT, pNombre VARCHAR(100), pJerarquia INT, pEntidad INT, pNvaEntidad INT, pEstatus INT)
BEGIN
  DECLARE vId INT;
  SELECT MAX(id_roll) + 1 INTO vId FROM fh_roll;
  INSERT INTO fh_permiso (id_roll, id_opcion, per_Lectura, per_Escritura, Per_visible, ID_persona)
    SELECT vId, id_opcion, per_Lectura, per_Escritura, Per_visible, IF(ID_persona = pEntidad, pNvaEntidad, ID_persona)
    FROM fh_permiso WHERE id_roll = pRol;
  INSERT INTO fh_roll (id_roll, rol_nombre, rol_estatus, id_jerarquia) VALUES (vId, pNombre, pEstatus, pJerarquia);
END$$

-- Grants an option to a role: pLeer 'S' for reading, pGuardar 'S' for writing; a second call adds the other flag.
CREATE OR REPLACE PROCEDURE sp_webagregaPermiso(pRol INT, pOpcion INT, pLeer CHAR(1), pGuardar CHAR(1), pEntidad INT)
  INSERT INTO fh_permiso (id_roll, id_opcion, per_Lectura, per_Escritura, Per_visible, ID_persona)
  VALUES (pRol, pOpcion, IF(pLeer = 'S', 'S', 'N'), IF(pGuardar = 'S', 'S', 'N'), 'S', IF(pRol = 10, pEntidad, 0))
  ON DUPLICATE KEY UPDATE per_Lectura = IF(pLeer = 'S', 'S', per_Lectura), per_Escritura = IF(pGuardar = 'S', 'S', per_Escritura)$$

-- Persons (accion 0 new, 1 edit) and companies (2 new, with their account; 3 edit). Companies send 13 arguments:
-- their account is pIdAcceso and pArea holds the user. A person keeps the IMEI of his phone (per_imei), as the manifests read their operators.
CREATE OR REPLACE PROCEDURE FHLsp_PersonaDetInsert(pAccion INT, pIdPersona INT, pEstatus INT, pNombre VARCHAR(100), pPaterno VARCHAR(100),
  pMaterno VARCHAR(100), pAlias VARCHAR(50), pContrasena VARCHAR(50), pCorreo VARCHAR(100), pRazonSocial VARCHAR(100), pRFC VARCHAR(20),
  pIdAcceso INT, pArea INT, pUsuario INT, pIMEI VARCHAR(30))
BEGIN
  DECLARE vId INT DEFAULT pIdPersona;
  DECLARE vAcceso INT DEFAULT pIdAcceso;
  IF pAccion IN (0, 1) AND pAlias <> '' AND EXISTS (SELECT 1 FROM fh_persona WHERE Per_Alias = pAlias AND id_persona <> pIdPersona) THEN
    SELECT 1 AS Error, 'El usuario ya existe' AS Mensaje, pIdPersona AS ID_Persona, pIdAcceso AS ID_Acceso;
  ELSE
    IF pAccion IN (0, 2) THEN
      SELECT IFNULL(MAX(id_persona), 0) + 1 INTO vId FROM fh_persona;
    END IF;
    IF pAccion = 2 THEN
      SELECT IFNULL(MAX(id_acceso), 0) + 1 INTO vAcceso FROM fh_acceso;
      INSERT INTO fh_acceso (id_acceso, Acc_Servidor, Acc_Base)
        SELECT vAcceso, (SELECT Acc_Servidor FROM fh_acceso ORDER BY id_acceso LIMIT 1), pRazonSocial;
    END IF;
    IF pAccion = 0 THEN
      INSERT INTO fh_persona (id_persona, Per_Nombre, Per_Paterno, Per_Materno, Per_Alias, Per_Contrasena, Per_Correo, per_rfc, per_estatus, ID_AreaLaboral, per_FechaUltCambioPwd, per_imei)
        VALUES (vId, pNombre, pPaterno, pMaterno, NULLIF(pAlias, ''), NULLIF(pContrasena, ''), pCorreo, pRFC, pEstatus, pArea, NOW(), NULLIF(pIMEI, ''));
    ELSEIF pAccion = 1 THEN
      UPDATE fh_persona SET Per_Nombre = pNombre, Per_Paterno = pPaterno, Per_Materno = pMaterno, Per_Alias = NULLIF(pAlias, ''),
        Per_Contrasena = IFNULL(NULLIF(pContrasena, ''), Per_Contrasena), Per_Correo = pCorreo, per_rfc = pRFC, per_estatus = pEstatus, ID_AreaLaboral = pArea,
        per_imei = IFNULL(NULLIF(pIMEI, ''), per_imei) WHERE id_persona = vId;
    ELSEIF pAccion = 2 THEN
      INSERT INTO fh_persona (id_persona, id_acceso, Per_RazonSocial, Per_Correo, per_rfc, per_estatus) VALUES (vId, vAcceso, pRazonSocial, pCorreo, pRFC, pEstatus);
    ELSE
      UPDATE fh_persona SET Per_RazonSocial = pRazonSocial, Per_Correo = pCorreo, per_rfc = pRFC, per_estatus = pEstatus WHERE id_persona = vId;
    END IF;
    SELECT 0 AS Error, 'Información guardada' AS Mensaje, vId AS ID_Persona, vAcceso AS ID_Acceso;
  END IF;
END$$

-- Persons with a first name like pFiltro, to edit one of them.
CREATE OR REPLACE PROCEDURE FHLsp_PersonaDetAdd(pFiltro VARCHAR(100))
  SELECT id_persona AS Id_Persona, CONCAT_WS(' ', Per_Nombre, Per_Paterno, Per_Materno) AS RazonSocial
  FROM fh_persona WHERE Per_Nombre IS NOT NULL AND CONCAT_WS(' ', Per_Nombre, Per_Paterno, Per_Materno) LIKE CONCAT('%', pFiltro, '%')
  ORDER BY 2$$

-- A person's phones: 1 adds pIMEI, 2 updates it, 3 retires pIMEI (status pEstatus) and adds pIMEINuevo with the same data.
CREATE OR REPLACE PROCEDURE FHLsp_PersonaTelefono(pAccion INT, pPersona INT, pIMEI VARCHAR(30), pSerie VARCHAR(30), pDN VARCHAR(20), pMC VARCHAR(20),
  pDescripcion VARCHAR(100), pPlanGPRS VARCHAR(50), pPlanTarifa VARCHAR(50), pPlazo VARCHAR(20), pFechaEntregado DATETIME, pFechaActivacion DATETIME,
  pFechaVerificacion DATETIME, pEstatus INT, pIMEINuevo VARCHAR(30), pComentario VARCHAR(200), pUsuario INT)
BEGIN
  DECLARE vIMEI VARCHAR(30) DEFAULT IF(pAccion = 3, pIMEINuevo, pIMEI);
  IF pAccion IN (1, 3) AND EXISTS (SELECT 1 FROM FHL_PersonaTelefono WHERE PteC_IMEI = vIMEI AND PteI_ID_Estatus = 1) THEN
    SELECT 1 AS Error, 'El IMEI ya está asignado' AS Mensaje, pPersona AS NoPersona;
  ELSE
    IF pAccion = 2 THEN
      UPDATE FHL_PersonaTelefono SET PteC_NumeroSerieChip = pSerie, PteC_DN = pDN, PteC_MC = pMC, PteC_Descripcion = pDescripcion,
        PteC_PlanGPRS = pPlanGPRS, PteC_PlanTarifario = pPlanTarifa, PteC_Plazo = pPlazo, PteD_FechaEntregado = pFechaEntregado,
        PteD_FechaActivacion = pFechaActivacion, PteD_FechaVerificacion = pFechaVerificacion, PteI_ID_Estatus = pEstatus,
        PteT_Comentario = pComentario, PteD_FechaUltCambio = NOW(), PteI_ID_Usuario = pUsuario
        WHERE PteI_ID_Persona = pPersona AND PteC_IMEI = pIMEI;
    ELSE
      IF pAccion = 3 THEN
        UPDATE FHL_PersonaTelefono SET PteI_ID_Estatus = pEstatus, PteD_FechaUltCambio = NOW(), PteI_ID_Usuario = pUsuario
          WHERE PteI_ID_Persona = pPersona AND PteC_IMEI = pIMEI;
      END IF;
      INSERT INTO FHL_PersonaTelefono VALUES (pPersona, vIMEI, pSerie, pDN, pMC, pDescripcion, pPlanGPRS, pPlanTarifa, pPlazo, pFechaEntregado,
        pFechaActivacion, pFechaVerificacion, IF(pAccion = 3, 1, pEstatus), pComentario, NOW(), NOW(), pUsuario);
    END IF;
    SELECT 0 AS Error, 'Teléfono guardado' AS Mensaje, pPersona AS NoPersona;
  END IF;
END$$

-- A person's role in the accounts: 0 checks person, account and role; 1 gives the role in the account; 2 takes the role from every account.
CREATE OR REPLACE PROCEDURE FHLsp_PersonaRollCuenta(pAccion INT, pPersona INT, pCuenta INT, pRoll INT)
BEGIN
  IF pAccion = 0 AND (NOT EXISTS (SELECT 1 FROM fh_persona WHERE id_persona = pPersona AND Per_Nombre IS NOT NULL)
      OR NOT EXISTS (SELECT 1 FROM fh_persona WHERE id_persona = pCuenta AND id_acceso IS NOT NULL)
      OR NOT EXISTS (SELECT 1 FROM fh_roll WHERE id_roll = pRoll)) THEN
    SELECT 1 AS Error, 'La persona, la cuenta o el rol no existen' AS Mensaje;
  ELSE
    IF pAccion = 1 THEN
      INSERT INTO fh_personaroll (id_persona, id_roll, id_entidad, id_estatus) VALUES (pPersona, pRoll, pCuenta, 1)
        ON DUPLICATE KEY UPDATE id_estatus = 1;
      INSERT IGNORE INTO fh_personaacceso (id_persona, id_acceso, id_entidad1, Id_Estatus)
        SELECT pPersona, id_acceso, pCuenta, 1 FROM fh_persona WHERE id_persona = pCuenta;
    ELSEIF pAccion = 2 THEN
      DELETE FROM fh_personaroll WHERE id_persona = pPersona AND id_roll = pRoll;
    END IF;
    SELECT 0 AS Error, '' AS Mensaje;
  END IF;
END$$
DELIMITER ;

-- The person catalogue.
CREATE DATABASE IF NOT EXISTS SeldeLin;
USE SeldeLin;

CREATE TABLE IF NOT EXISTS SeldeLinParametro (
  Pag_Parametro VARCHAR(100) NOT NULL PRIMARY KEY,
  Pag_Valor VARCHAR(1000) NULL
);
-- Persons (",id,") who manage phones (Permiso_IMEI) or users (Permiso_Usuario).
INSERT IGNORE INTO SeldeLinParametro VALUES ('Permiso_IMEI', ',1,27,'), ('Permiso_Usuario', ',1,27,');

DELIMITER $$
-- Persons by id (pNumero, '88888' for all) or name (pTexto, '-1' for all); companies only for pPersona 27.
CREATE OR REPLACE PROCEDURE FHLsp_PersonaCab(pNumero VARCHAR(20), pTexto VARCHAR(100), pPersona INT)
  SELECT p.id_persona AS Id_Persona,
         IF(p.Per_Nombre IS NULL, p.Per_RazonSocial, CONCAT_WS(' ', p.Per_Nombre, p.Per_Paterno, p.Per_Materno)) AS Nombre,
         IF(p.Per_Nombre IS NULL, 'Persona Moral', 'Persona Fisica') AS Tipo, p.Per_Alias, e.Est_Nombre AS Estatus
  FROM FH_GESTION.fh_persona p
  LEFT JOIN FH_GESTION.fh_estatus e ON e.id_Estatus = p.per_estatus
  WHERE (IFNULL(pNumero, '88888') = '88888' OR p.id_persona = pNumero)
    AND (IFNULL(pTexto, '-1') = '-1' OR IF(p.Per_Nombre IS NULL, p.Per_RazonSocial, CONCAT_WS(' ', p.Per_Nombre, p.Per_Paterno, p.Per_Materno)) LIKE CONCAT('%', pTexto, '%'))
    AND (IFNULL(pPersona, 0) = 27 OR p.Per_Nombre IS NOT NULL)
  ORDER BY 2$$
DELIMITER ;
