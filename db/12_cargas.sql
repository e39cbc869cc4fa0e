-- Uploads (the FH_Carga*, FH_Importacion* ... pages): what they write outside the customer databases,
-- their parameters and the menu rows of the upload pages that the login's menu does not list yet.
SET NAMES utf8mb4;
CREATE DATABASE IF NOT EXISTS FHL;
CREATE DATABASE IF NOT EXISTS FH_GESTION;

-- The extended-zone coverage by postal code (emptied by each extended-zone upload).
CREATE TABLE IF NOT EXISTS FHL.cobertura_cp (
  id_cp INT NOT NULL,
  id_carrier INT NOT NULL,
  PRIMARY KEY (id_cp, id_carrier)
);

-- The columns an extended-zone file heads (row 2); the required columns of an opening-stock file
-- (FH_GALROLOR's), of its header and of its lines.
INSERT INTO FH_GESTION.fh_gestionparametro (id_persona, pag_parametro, pag_valor)
SELECT NULL, v.n, v.v FROM (
  SELECT 'ID_Campos_CargaZonaExtendida' n, 'CP,IATA,830,11,14,24,2D' v UNION ALL
  SELECT 'ID_CamposobligatoriosCabeceraEntrada', 'Almacen,Documento' UNION ALL
  SELECT 'ID_CamposObligatoriosPartidasEntrada', 'UPC,Cantidad') v
WHERE NOT EXISTS (SELECT 1 FROM FH_GESTION.fh_gestionparametro g WHERE g.pag_parametro = v.n);

-- Calranex's outbound file (FH_CargaArchivoSalidasCalranex): after the first four columns, one column
-- per column of the file, named as it heads them (spaces as _).
CREATE TABLE IF NOT EXISTS FH_CALRANEX.FHL_Imp_ArchivoSalidasCalranex (
  ID_Imp_ArchivoSalidasCalranex INT NOT NULL PRIMARY KEY,
  ID_PersonaUsuario INT NULL,
  Ars_FechaRegistro DATETIME NULL,
  Ars_NombreArchivo VARCHAR(255) NULL,
  Service_Order VARCHAR(50) NULL,
  Ticket INT NULL,
  Ship_Date DATETIME NULL,
  Tracking VARCHAR(50) NULL,
  Weight DECIMAL(18,4) NULL
);

DELIMITER $$
-- The rows of a file stay when each names a known ticket. Called with a named argument.
CREATE OR REPLACE PROCEDURE FH_CALRANEX.sp_FHL_Imp_ArchivoSalidasCalranexProcesa(Ars_NombreArchivo VARCHAR(255))
BEGIN
  DECLARE vTicket INT;
  SELECT MIN(a.Ticket) INTO vTicket FROM FH_CALRANEX.FHL_Imp_ArchivoSalidasCalranex a
  WHERE a.Ars_NombreArchivo = Ars_NombreArchivo AND NOT EXISTS (SELECT 1 FROM FH_GESTION.fh_incidencia i WHERE i.Id_Incidencia = a.Ticket);
  IF vTicket IS NOT NULL THEN
    SELECT 1 AS Error, CONCAT('No existe el ticket ', vTicket) AS ErrorDesc;
  ELSE
    SELECT 0 AS Error, 'Archivo procesado' AS ErrorDesc;
  END IF;
END$$
DELIMITER ;

DELIMITER $$
-- A manifest for the stops of a client in a manifest file: a new route of the operator (by name) and
-- the client as its reference; answers its number.
CREATE OR REPLACE PROCEDURE FHL.sp_webCargaManifiesto(pPersona INT, pOperador VARCHAR(100), pPlaca VARCHAR(50), pMoviles VARCHAR(50),
  pFolio VARCHAR(50), pCliente VARCHAR(150), pDestino VARCHAR(150), pRuta VARCHAR(50), pPedido VARCHAR(50))
BEGIN
  DECLARE vId INT;
  SELECT IFNULL(MAX(id_manifiesto), 0) + 1 INTO vId FROM FHL.fh_manifiesto;
  INSERT INTO FHL.fh_manifiesto (id_manifiesto, ma_clave, ma_fecha, ma_referencia, ma_zonacliente, ma_fechaEmbarque, id_persona,
    id_personaOperador, id_estatus, id_entidad)
  VALUES (vId, CONCAT('M', vId), NOW(), pCliente, pDestino, NOW(), pPersona,
    (SELECT MIN(id_persona) FROM FH_GESTION.fh_persona WHERE Per_Nombre = pOperador), 1, 2695);
  SELECT vId AS manifiesto;
END$$
DELIMITER ;

-- The boxes of an order (an orders file's distribution order): the box's handling unit and its units.
ALTER TABLE FHL.ordendistribuciondetalle ADD COLUMN IF NOT EXISTS odi_LoteASN VARCHAR(50) NULL,
  ADD COLUMN IF NOT EXISTS odi_CantidadASN INT NULL;

-- Menu entries of the upload pages that the login's menu does not list yet.
INSERT IGNORE INTO FH_GESTION.fh_menu (idMenu, idPadre, idNivel, id_opcion, me_url, Me_Descripcion, Me_en_US, me_FrameDestino) VALUES
(712, 7, 1, 712, 'FH_EntradaProductos_bk.aspx', 'Catálogo de productos', 'Product catalog', 'derecha'),
(713, 7, 1, 713, 'm_FH_SalidaMasiva.aspx', 'Salida masiva', 'Bulk outbound', 'derecha'),
(714, 7, 1, 714, 'FH_CargaArchivosPC.aspx', 'Pedidos y cajas', 'Orders and boxes', 'derecha'),
(715, 7, 1, 715, 'FH_CargaArchivoTaltedex.aspx', 'Archivo de entrada (ASN)', 'ASN file', 'derecha'),
(716, 7, 1, 716, 'FH_CargaArchivoSalidasCalranex.aspx', 'Salidas Calranex', 'Calranex outbound', 'derecha'),
(717, 7, 1, 717, 'FH_CargaeDocument.aspx', 'eDocuments', 'eDocuments', 'derecha'),
(718, 7, 1, 718, 'FHL_CargaOSBright.aspx', 'Órdenes de servicio', 'Service orders', 'derecha'),
(719, 7, 1, 719, 'FH_ImportacionPartida.aspx', 'Importación de partidas', 'Line items import', 'derecha'),
(720, 7, 1, 720, 'FH_ImportacionReEtiquetado.aspx', 'Re-etiquetado', 'Relabelling', 'derecha');
INSERT IGNORE INTO FH_GESTION.fh_opcion (id_opcion, id_modulo, opc_nombre, opc_alias)
SELECT id_opcion, 10, Me_Descripcion, me_url FROM FH_GESTION.fh_menu WHERE idMenu BETWEEN 712 AND 720;
INSERT IGNORE INTO FH_GESTION.fh_permiso (id_roll, id_opcion) SELECT 1, id_opcion FROM FH_GESTION.fh_menu WHERE idMenu BETWEEN 712 AND 720;
