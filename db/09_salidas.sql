-- Outbound and service orders: the FH_GESTION rows their pages read (procedures, what each procedure
-- of an entity does, posting messages), the menu entry of the older capture, Calranex's order check.
SET NAMES utf8mb4;
SET SESSION sql_mode = 'STRICT_TRANS_TABLES,NO_ENGINE_SUBSTITUTION,NO_BACKSLASH_ESCAPES';
CREATE DATABASE IF NOT EXISTS FH_GESTION;
CREATE DATABASE IF NOT EXISTS FH_CALRANEX;

ALTER TABLE FH_GESTION.fh_mensaje ADD COLUMN IF NOT EXISTS Men_Nombre VARCHAR(255) NULL;

-- What a procedure does for an entity (id_propiedad): 1 transfer to another warehouse, 2 sends a 3B12
-- request when posted, 3 confirms the 3B12 received, 5 sends the 3A4, 6 may be posted.
CREATE TABLE IF NOT EXISTS FH_GESTION.fh_procedimientopropiedad (
  id_entidad INT NOT NULL,
  id_procedimiento INT NOT NULL,
  id_propiedad INT NOT NULL,
  id_estatus INT NOT NULL DEFAULT 1,
  PRIMARY KEY (id_entidad, id_procedimiento, id_propiedad)
);

INSERT IGNORE INTO FH_GESTION.fh_procedimiento (ID_Procedimiento, Pro_Nombre, Pro_Nombre_en_us, Pro_Tipo) VALUES
(20, 'SALIDA', 'OUTBOUND', 'S'), (21, 'TRASPASO', 'TRANSFER', 'S'), (22, 'SERVICIO', 'SERVICE', 'P');
INSERT IGNORE INTO FH_GESTION.fh_procedimientopropiedad VALUES (2, 20, 6, 1), (2, 21, 1, 1), (2, 21, 6, 1);
-- Calranex (173): an order captured by hand (20) asks for its 3B12; a ticket opened by the B2B engine (14)
-- confirms the 3B12 received; both send the 3A4 and may be posted.
INSERT IGNORE INTO FH_GESTION.fh_procedimientopropiedad VALUES (173, 20, 2, 1), (173, 20, 5, 1), (173, 20, 6, 1),
  (173, 14, 3, 1), (173, 14, 5, 1), (173, 14, 6, 1);
INSERT IGNORE INTO FH_GESTION.fh_estatus (id_Estatus, Est_Nombre, Est_Tipo) VALUES (3, 'Procesado', 1);
INSERT IGNORE INTO FH_GESTION.fh_mensaje (Id_Mensaje, Men_Descripcion, Men_Nombre) VALUES
(60, 'Partida sin afectar', 'Partida sin afectar'), (61, 'Existencia insuficiente en la ubicacion', 'Existencia insuficiente en la ubicacion');

-- The role whose people get the outbound notices (the list's mail button).
INSERT INTO FH_GESTION.fh_gestionparametro (id_persona, pag_parametro, pag_valor)
SELECT NULL, 'id_roll_salida', '1' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM FH_GESTION.fh_gestionparametro g WHERE g.pag_parametro = 'id_roll_salida');

-- The older outbound capture in the menu; the remission button of the outbound list.
INSERT IGNORE INTO FH_GESTION.fh_menu (idMenu, idPadre, idNivel, id_opcion, me_url, Me_Descripcion, Me_en_US, me_FrameDestino) VALUES
(403, 4, 1, 403, 'BrataTo/FH_OrdenSalida.aspx', 'Captura de salidas', 'Outbound capture', 'derecha');
INSERT IGNORE INTO FH_GESTION.fh_opcion (id_opcion, id_modulo, opc_nombre, opc_alias) VALUES
(403, 10, 'Captura de salidas', 'BrataTo/FH_OrdenSalida.aspx'), (2719, 27, 'imgRemision', 'imgRemision');
INSERT IGNORE INTO FH_GESTION.fh_permiso (id_roll, id_opcion) VALUES (1, 403), (1, 2719);

DELIMITER $$
-- 1 when the entity's procedure has the property with the status given, otherwise 0.
CREATE OR REPLACE FUNCTION FH_GESTION.procedimientopropiedad(pEntidad INT, pProcedimiento INT, pPropiedad INT, pEstatus INT)
RETURNS INT DETERMINISTIC
RETURN EXISTS (SELECT 1 FROM FH_GESTION.fh_procedimientopropiedad WHERE id_entidad = pEntidad AND id_procedimiento = pProcedimiento
               AND id_propiedad = pPropiedad AND id_estatus = pEstatus)$$
DELIMITER ;

DELIMITER $$
-- Checks of a Calranex outbound order captured by hand (tipo 1): why it was opened by hand must be given.
CREATE OR REPLACE PROCEDURE FH_CALRANEX.sp_FHL_Validacion(tipo INT, ID_Procedimiento INT, ID_Motivo INT)
  SELECT IF(tipo = 1 AND IFNULL(ID_Motivo, -1) <= 0, 1, 0) AS ERROR,
         IF(tipo = 1 AND IFNULL(ID_Motivo, -1) <= 0, 'Seleccione el motivo del registro manual', '') AS ErrorDesc$$
DELIMITER ;
