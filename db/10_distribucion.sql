-- Distribution orders, their services, lines, documents, pallets, bags and billing rate; manifests and
-- their stops; printers (FHL, FH_GESTION, FH_GALROLOR's 3B13 of a distribution ticket).
SET NAMES utf8mb4;
SET SESSION sql_mode = 'STRICT_TRANS_TABLES,NO_ENGINE_SUBSTITUTION,NO_BACKSLASH_ESCAPES';
CREATE DATABASE IF NOT EXISTS FHL;
CREATE DATABASE IF NOT EXISTS FH_GESTION;
CREATE DATABASE IF NOT EXISTS FH_CALRANEX;
CREATE DATABASE IF NOT EXISTS FH_GALROLOR;

-- Catalogs of the order page -----------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS FHL.tipodeservicio (id_TipoServicio INT NOT NULL PRIMARY KEY, ts_Descripcion VARCHAR(100) NULL);
-- Units and sending types (the inbound area's tables): a unit's short name and description; te_tipo 1
-- local or foreign sending (its text matches the delivery place's LocalForaneo), 2 and 4 send mode.
ALTER TABLE FHL.unidad ADD COLUMN IF NOT EXISTS Unidad VARCHAR(50) NULL, ADD COLUMN IF NOT EXISTS Descripcion1 VARCHAR(100) NULL;
CREATE TABLE IF NOT EXISTS FHL.tipounidadtransporte (id_TipoUnidad INT NOT NULL PRIMARY KEY, tu_Descripcion VARCHAR(100) NULL);
CREATE TABLE IF NOT EXISTS FHL.serviciosadicionales (
  id_ServicioAdicional INT NOT NULL PRIMARY KEY,
  sa_Descripcion VARCHAR(100) NULL,
  sa_PideMonto BIT NOT NULL DEFAULT 0,
  sa_PidePersonas BIT NOT NULL DEFAULT 0
);
-- The companies that may answer for an order.
CREATE TABLE IF NOT EXISTS FHL.cliente (cliente INT NOT NULL PRIMARY KEY, RazonSocial VARCHAR(150) NULL);
CREATE TABLE IF NOT EXISTS FHL.fhl_catestado (id_estado INT NOT NULL PRIMARY KEY, id_pais VARCHAR(5) NOT NULL, ciu_Descripcion VARCHAR(100) NULL);
-- Billing: service types, distribution centres, rate types, vehicle families, zones and the rate table.
CREATE TABLE IF NOT EXISTS FHL.fhl_tiposerviciodistribucion (id INT NOT NULL PRIMARY KEY, Descripcion VARCHAR(100) NULL);
CREATE TABLE IF NOT EXISTS FHL.fhl_cedis (ID_Cedis INT NOT NULL PRIMARY KEY, Cedis_Descripcion VARCHAR(100) NULL);
CREATE TABLE IF NOT EXISTS FHL.fhl_tipotarifa (id INT NOT NULL PRIMARY KEY, Descripcion VARCHAR(100) NULL, ID_Cedis INT NULL);
CREATE TABLE IF NOT EXISTS FHL.fhl_vehiculofamilia (id INT NOT NULL PRIMARY KEY, Descripcion VARCHAR(100) NULL);
CREATE TABLE IF NOT EXISTS FHL.fhl_zonafacturacion (id INT NOT NULL PRIMARY KEY, Descripcion VARCHAR(100) NULL);
CREATE TABLE IF NOT EXISTS FHL.fhl_tabuladordistribucion (
  ID_Tabulador INT NOT NULL PRIMARY KEY,
  ID_Cedis INT NOT NULL,
  ID_TipoTarifa INT NOT NULL,
  ID_EstadoOrigen INT NOT NULL,
  ID_EstadoDestino INT NOT NULL,
  ID_VehiculoFamilia INT NOT NULL,
  ID_TipoServicioFacturacion INT NOT NULL,
  ID_ZonaFacturacion INT NOT NULL,
  Tab_Tarifa DECIMAL(18,2) NULL
);

INSERT IGNORE INTO FHL.tipodeservicio VALUES (1, 'NORMAL'), (2, 'URGENTE');
INSERT IGNORE INTO FHL.unidad (Id_Unidad, Descripcion) VALUES (3, 'TARIMA');
UPDATE FHL.unidad SET Unidad = Descripcion, Descripcion1 = Descripcion WHERE Unidad IS NULL;
INSERT IGNORE INTO FHL.tipodeenvio (id_TipoEnvio, te_Descripcion, te_tipo) VALUES (5, 'Local', 1), (6, 'Foraneo', 1), (3, 'Terrestre', 2),
  (4, 'Aereo', 2), (7, 'Zona Extendida', 2), (11, 'Mensajeria', 4);
INSERT IGNORE INTO FHL.tipounidadtransporte VALUES (1, 'CAMIONETA'), (2, 'TORTON');
INSERT IGNORE INTO FHL.serviciosadicionales VALUES (1, 'MANIOBRA', 0, 1), (2, 'ESCOLTA', 1, 1), (3, 'SEGURO', 1, 0);
INSERT IGNORE INTO FHL.cliente VALUES (1, 'FHL LOGISTICA');
INSERT IGNORE INTO FHL.carrier (Id_carrier, car_descripcion, Car_Tipo) VALUES (1, 'FLOTA PROPIA', 1), (2, 'DHL', 2);
INSERT IGNORE INTO FHL.fhl_catestado VALUES (9, 'MEX', 'CIUDAD DE MEXICO'), (15, 'MEX', 'ESTADO DE MEXICO'), (19, 'MEX', 'NUEVO LEON');
INSERT IGNORE INTO FHL.fhl_tiposerviciodistribucion VALUES (1, 'ENTREGA'), (2, 'RECOLECCION');
INSERT IGNORE INTO FHL.fhl_cedis VALUES (1, 'CEDIS CENTRO'), (2, 'CEDIS NORTE');
INSERT IGNORE INTO FHL.fhl_tipotarifa VALUES (1, 'POR VIAJE', 1), (2, 'POR KILO', 1), (3, 'POR VIAJE', 2);
INSERT IGNORE INTO FHL.fhl_vehiculofamilia VALUES (1, 'LIGERO'), (2, 'PESADO');
INSERT IGNORE INTO FHL.fhl_zonafacturacion VALUES (1, 'METROPOLITANA'), (2, 'FORANEA');
INSERT IGNORE INTO FHL.fhl_tabuladordistribucion VALUES (1, 1, 1, 9, 15, 1, 1, 1, 850), (2, 1, 1, 9, 19, 2, 1, 2, 4200);

-- Distribution orders ------------------------------------------------------------------------------

-- An order delivers the outbound order(s) of a ticket (Id_Incidencia: the outbound ticket when there
-- is one, otherwise a new ticket); destination name and address are kept as they were when saved.
CREATE TABLE IF NOT EXISTS FHL.ordendistribucion (
  Id_OrdenDistribucion INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Id_Incidencia INT NOT NULL,
  Id_Entidad INT NULL,
  Odi_Base VARCHAR(50) NULL,
  Odi_Orden VARCHAR(30) NULL,
  Odi_Referencia VARCHAR(100) NULL,
  Odi_Pedido VARCHAR(50) NULL,
  Odi_Guia VARCHAR(50) NULL,
  Odi_ContactoOrigen VARCHAR(100) NULL,
  Odi_ContactoDestino VARCHAR(100) NULL,
  Id_ClienteOrigen INT NULL,
  Id_ClienteDestino INT NULL,
  Id_EntregaLugarOrigen INT NULL,
  Id_EntregaLugarDestino INT NULL,
  Odi_NumeroInterior INT NULL,
  Odi_RazonSocialDestino VARCHAR(150) NULL,
  Odi_DireccionDestino VARCHAR(300) NULL,
  Odi_ZonaCliente VARCHAR(50) NULL,
  Id_Solicitante INT NULL,
  Odi_Solicita VARCHAR(100) NULL,
  Id_TipoUnidad INT NULL,
  Id_Procedimiento INT NULL,
  Id_UnidadMedida INT NULL,
  Id_UnidadMedidas INT NULL,
  Id_Carrier INT NULL,
  Odi_Transporte VARCHAR(100) NULL,
  Id_TipoServicio VARCHAR(10) NULL,
  Odi_ForaneoLocal INT NULL,
  odi_ModoEnvio INT NULL,
  Odi_FechaSolicitud DATETIME NULL,
  Odi_FechaCompromiso DATETIME NULL,
  Odi_HoraCita VARCHAR(10) NULL,
  Odi_HoraInicioCompromiso VARCHAR(10) NULL,
  Odi_Cantidad DECIMAL(18,2) NULL,
  Odi_Piezas INT NULL,
  odi_Peso DECIMAL(18,2) NULL,
  Odi_BultosFacturar INT NULL,
  Odi_Longitud DECIMAL(18,2) NULL,
  Odi_Alto DECIMAL(18,2) NULL,
  Odi_Ancho DECIMAL(18,2) NULL,
  Odi_RestriccionCamion BIT NOT NULL DEFAULT 0,
  Odi_MaterialPeligroso BIT NOT NULL DEFAULT 0,
  Odi_TipoCliente INT NULL,
  Odi_ImportacionExportacion INT NULL,
  Odi_ImporteImpExp DECIMAL(18,2) NULL,
  Odi_Observaciones VARCHAR(250) NULL,
  Id_Estatus INT NULL,
  Id_ClienteAFacturar INT NULL,
  Id_EmpresaResponsable INT NULL,
  Id_EstadoOrigen INT NULL,
  Id_EstadoDestino INT NULL,
  Id_TipoServicioFacturacion INT NULL,
  Id_Cedis INT NULL,
  ID_Tabulador INT NULL,
  ID_VehiculoFamilia INT NULL,
  ID_ZonaFacturacion INT NULL,
  ID_TipoTarifa INT NULL,
  odi_KilometrajeLongDistance VARCHAR(20) NULL,
  odi_AutorizacionLongDistance VARCHAR(100) NULL,
  odi_FechaAutorizaLongDistance DATETIME NULL,
  odi_ContactoCallCenter INT NULL,
  Id_ZonaEntrega INT NULL,
  Osa_QrCode VARCHAR(255) NULL,
  Id_Persona INT NULL,
  Odi_Fecha DATETIME NULL,
  KEY (Id_Incidencia),
  KEY (Odi_Orden)
);

CREATE TABLE IF NOT EXISTS FHL.ordendistribucionservadicionales (
  Id_OrdenDistribucion INT NOT NULL,
  Id_ServicioAdicional INT NOT NULL,
  Osa_Cantidad INT NULL,
  Osa_Monto DECIMAL(18,2) NULL,
  Osa_NoPersonas INT NULL,
  Osa_Observaciones VARCHAR(250) NULL,
  Id_Entidad INT NULL,
  PRIMARY KEY (Id_OrdenDistribucion, Id_ServicioAdicional)
);

-- Lines of an order by product of its account (the product's status and type are the line's); the older lines are kept apart.
CREATE TABLE IF NOT EXISTS FHL.ordendistribuciondetalle (
  ID_OrdenDistribucionDetalle INT NOT NULL PRIMARY KEY,
  ID_OrdenDistribucion INT NOT NULL,
  Producto INT NOT NULL,
  Cantidad DECIMAL(18,2) NOT NULL DEFAULT 0,
  Odd_Estatus INT NULL,
  Job VARCHAR(50) NULL,
  Lote VARCHAR(100) NULL,
  Serie VARCHAR(100) NULL,
  KitProducto VARCHAR(50) NULL,
  KitSerie VARCHAR(100) NULL,
  FCaducidad DATETIME NULL,
  Peso DECIMAL(18,2) NULL,
  CostoUSD DECIMAL(18,4) NULL,
  Id_Persona INT NULL,
  KEY (ID_OrdenDistribucion)
);
CREATE TABLE IF NOT EXISTS FHL.ordendistribuciondetalle_historico_menor_2011 LIKE FHL.ordendistribuciondetalle;

CREATE TABLE IF NOT EXISTS FHL.ordendistribuciondocumentos (
  id_OrdenDistribucionDoc INT NOT NULL PRIMARY KEY,
  id_OrdenDistribucion INT NULL,
  id_Incidencia INT NOT NULL,
  odiDoc_Documentos VARCHAR(1000) NULL,
  odiDoc_Referencia VARCHAR(100) NULL,
  odiDoc_Fecha DATETIME NULL
);

CREATE TABLE IF NOT EXISTS FHL.ordendistribucionpallet (
  ID_OrdenDistribucionPallet INT NOT NULL PRIMARY KEY,
  ID_Incidencia INT NOT NULL,
  Odp_NumPallet INT NOT NULL,
  Odp_TipoPallet VARCHAR(50) NULL,
  Odp_Ancho DECIMAL(18,2) NULL,
  Odp_Largo DECIMAL(18,2) NULL,
  Odp_Alto DECIMAL(18,2) NULL,
  Odp_Peso DECIMAL(18,2) NULL,
  Id_Estatus INT NOT NULL DEFAULT 1,
  Id_Persona INT NULL,
  Odp_Fecha DATETIME NULL,
  KEY (ID_Incidencia)
);

-- A bag of a ticket: scanned when packed (Cel) and when its delivery is closed (Apli).
CREATE TABLE IF NOT EXISTS FHL.fh_bolsa (
  ID_Bolsa INT NOT NULL PRIMARY KEY,
  ID_Incidencia INT NOT NULL,
  Bol_NoBolsaCelScan VARCHAR(50) NOT NULL,
  Bol_FechaCel DATETIME NULL,
  Bol_NoBolsaApliScan VARCHAR(50) NULL,
  Bol_FechaApli DATETIME NULL,
  KEY (Bol_NoBolsaCelScan)
);

-- The account's printers of the distribution orders and the label printer of its orders.
CREATE TABLE IF NOT EXISTS FH_GESTION.fh_impresora (
  id_impresora INT NOT NULL PRIMARY KEY,
  imp_descripcion VARCHAR(100) NOT NULL,
  imp_direccion VARCHAR(200) NOT NULL
);
INSERT IGNORE INTO FH_GESTION.fh_impresora VALUES (1, 'Impresora de distribucion', 'IMP-DISTRIBUCION');
INSERT INTO FH_GESTION.fh_gestionparametro (id_persona, pag_parametro, pag_valor)
SELECT v.p, v.n, v.v FROM (
  SELECT 173 p, 'ID_Impresora_Etiquetas_ODI' n, 'ZEBRA-ODI' v UNION ALL
  SELECT NULL, 'ID_Dias_FiltroOrdenSalida', '30' UNION ALL
  SELECT 173, 'ID_b2b_correosLDDNotificacion', 'ldd@localhost' UNION ALL
  SELECT 173, 'ID_b2b_correosLDDConfirmacion', 'ldd-confirma@localhost') v
WHERE NOT EXISTS (SELECT 1 FROM FH_GESTION.fh_gestionparametro g WHERE g.pag_parametro = v.n);

-- The mail of a ticket (FH_AutorizaLDD): Cor_Tipo 1 notice, 2 authorization, 3 confirmation.
CREATE TABLE IF NOT EXISTS FH_GESTION.fh_correo (
  Id_Correo INT NOT NULL PRIMARY KEY,
  Id_Entidad INT NULL,
  Id_Incidencia INT NULL,
  Cor_De VARCHAR(100) NULL,
  Cor_Para VARCHAR(500) NULL,
  Cor_Asunto VARCHAR(255) NULL,
  Cor_FechaEnvio DATETIME NULL,
  Cor_CuerpoMensaje TEXT NULL,
  Cor_Tipo INT NULL,
  id_Estatus INT NULL,
  KEY (Id_Incidencia)
);

-- The Calranex account (entity 173, database FH_CALRANEX) and its user calranex/calranex, as the ticket area seeds them.
INSERT IGNORE INTO FH_GESTION.fh_acceso (id_acceso, Acc_Servidor, Acc_Base, Acc_ClaveDocufy) VALUES (173, '127.0.0.1', 'FH_CALRANEX', 'CALRANEX');
INSERT IGNORE INTO FH_GESTION.fh_persona (id_persona, id_acceso, Per_Nombre, Per_RazonSocial, Per_Alias, Per_Contrasena, per_estatus, per_FechaUltCambioPwd) VALUES
(173, 173, NULL, 'FH_CALRANEX', NULL, NULL, 1, NULL),
(1301, NULL, 'Operador Calranex', NULL, 'calranex', 'calranex', 1, NOW());
INSERT IGNORE INTO FH_GESTION.fh_personaacceso (id_persona, id_acceso, id_entidad1, Id_Estatus) VALUES (1301, 173, 173, 1);
INSERT IGNORE INTO FH_GESTION.fh_personaroll (id_persona, id_roll, id_entidad, id_estatus) VALUES (1301, 1, 173, 1);
-- Who may send the long-distance mail of a ticket being served.
INSERT INTO FH_GESTION.fh_gestionparametro (id_persona, pag_parametro, pag_valor)
SELECT NULL, 'ID_EmiteCorreoLDD', ',1,1301,' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM FH_GESTION.fh_gestionparametro g WHERE g.pag_parametro = 'ID_EmiteCorreoLDD');

ALTER TABLE FH_GESTION.fh_persona ADD COLUMN IF NOT EXISTS per_imei VARCHAR(50) NULL;
ALTER TABLE FH_CALRANEX.almacen ADD COLUMN IF NOT EXISTS ciudad VARCHAR(100) NULL,
  ADD COLUMN IF NOT EXISTS diferenciazonahoraria INT NULL;
ALTER TABLE FH_GESTION.fh_proceso ADD COLUMN IF NOT EXISTS Prc_Nombre_en_us VARCHAR(100) NULL;
INSERT IGNORE INTO FH_GESTION.fh_procedimiento (ID_Procedimiento, Pro_Nombre, Pro_Nombre_en_us, Pro_Tipo) VALUES
(14, 'ENTREGA A CLIENTE', 'DELIVERY', 'D'), (18, 'LONG DISTANCE DRIVE', 'LONG DISTANCE DRIVE', 'D');
INSERT IGNORE INTO FH_GESTION.fh_estatus (id_Estatus, Est_Nombre, Est_Tipo) VALUES (3, 'Terminado', 1);

-- Manifests --------------------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS FHL.zona (zona INT NOT NULL PRIMARY KEY, descripcion VARCHAR(100) NULL);
CREATE TABLE IF NOT EXISTS FHL.fh_tipovehiculo (id_tipovehiculo INT NOT NULL PRIMARY KEY, tv_descripcion VARCHAR(100) NULL);
CREATE TABLE IF NOT EXISTS FHL.fh_transporteunidad (
  id_unidadtransporte INT NOT NULL PRIMARY KEY,
  id_tipovehiculo INT NOT NULL,
  unt_noEconomico INT NULL,
  Unt_Nombre VARCHAR(100) NULL
);
CREATE TABLE IF NOT EXISTS FH_GESTION.fh_tipovehiculo (id_tipovehiculo INT NOT NULL PRIMARY KEY, tv_descripcion VARCHAR(100) NULL);
CREATE TABLE IF NOT EXISTS FH_GESTION.fh_transporteunidad (
  id_unidadtransporte INT NOT NULL PRIMARY KEY,
  id_tipovehiculo INT NOT NULL,
  unt_noEconomico INT NULL,
  Unt_Nombre VARCHAR(100) NULL
);
INSERT IGNORE INTO FHL.zona VALUES (1, 'NORTE'), (2, 'SUR');
INSERT IGNORE INTO FHL.fh_tipovehiculo VALUES (1, 'CAMIONETA'), (2, 'TORTON');
INSERT IGNORE INTO FHL.fh_transporteunidad VALUES (1, 1, 101, 'CAMIONETA 101'), (2, 2, 201, 'TORTON 201');
INSERT IGNORE INTO FH_GESTION.fh_tipovehiculo SELECT * FROM FHL.fh_tipovehiculo;
INSERT IGNORE INTO FH_GESTION.fh_transporteunidad SELECT * FROM FHL.fh_transporteunidad;
INSERT IGNORE INTO FH_GESTION.fh_ZonaEntrega (Id_Zona, Zon_Nombre) VALUES (1, 'NORTE'), (2, 'SUR');

-- A route: its crew (operator, helper, forklift driver), vehicle (id_unidadTransporte: the vehicle
-- type, id_TransUnid its unit), zone and shipping date; id_estatus 3 when its service ended.
CREATE TABLE IF NOT EXISTS FHL.fh_manifiesto (
  id_manifiesto INT NOT NULL PRIMARY KEY,
  ma_clave VARCHAR(20) NULL,
  ma_fecha DATETIME NULL,
  ma_referencia VARCHAR(100) NULL,
  ma_zonacliente VARCHAR(50) NULL,
  ma_fechaEmbarque DATETIME NULL,
  id_persona INT NULL,
  id_personaOperador INT NULL,
  id_auxiliar INT NULL,
  id_montacarguista INT NULL,
  id_supervisor INT NULL,
  id_unidadTransporte INT NULL,
  id_TransUnid INT NULL,
  id_zona INT NULL,
  id_tipoenvio INT NULL,
  id_estatus INT NOT NULL DEFAULT 1,
  id_entidad INT NULL
);
-- A stop of a route: an order, in the order of consecutivo.
CREATE TABLE IF NOT EXISTS FHL.fh_manifiestodetalle (
  ID_ManifiestoDetalle INT NOT NULL PRIMARY KEY,
  id_Manifiesto INT NOT NULL,
  id_Entidad INT NULL,
  id_ordendistribucion INT NOT NULL,
  consecutivo INT NULL,
  KEY (id_Manifiesto)
);

DELIMITER $$

-- Order page -------------------------------------------------------------------------------------

CREATE OR REPLACE PROCEDURE FHL.sp_FHL_TipoServicioDistribucion(pId INT)
  SELECT id, Descripcion FROM FHL.fhl_tiposerviciodistribucion WHERE pId = 0 OR id = pId ORDER BY id$$

CREATE OR REPLACE PROCEDURE FHL.sp_FHL_ConsultaCatEstado(pId INT, pPais VARCHAR(5), pTexto1 VARCHAR(50), pTexto2 VARCHAR(50),
  pActivos INT, pOtro INT)
  SELECT id_estado, ciu_Descripcion FROM FHL.fhl_catestado
  WHERE (pId = 0 OR id_estado = pId) AND id_pais = pPais ORDER BY ciu_Descripcion$$

-- Saves an order (pAccion INSERT or UPDATE of pOrden) and answers Error, ErrorDesc, Id_OrdenDistribucion
-- and Ticket. A new order takes the outbound ticket given, or opens a ticket of the account's entity.
CREATE OR REPLACE PROCEDURE FHL.Sp_WebOrdenDistribucionCabEdit(pId INT, pTicket INT, pBase VARCHAR(50),
  pClienteOrigen INT, pClienteDestino INT, pLugarOrigen INT, pLugarDestino INT, pSolicitante INT, pTipoUnidad INT,
  pCero INT, pProcedimiento INT, pUnidadMedida INT, pCarrier INT, pUno INT, pAnio INT, pOrden VARCHAR(30),
  pFechaServicio DATETIME, pFechaEntrega DATETIME, pTipoServicio VARCHAR(10), pTipoEnvio INT, pCeroTexto VARCHAR(10),
  pGuia VARCHAR(50), pContacto VARCHAR(100), pContactoDestino VARCHAR(100), pCantidad DECIMAL(18,2), pPeso DECIMAL(18,2),
  pBlanco VARCHAR(10), pRestriccion INT, pPeligroso INT, pObservaciones VARCHAR(250), pAccion VARCHAR(10), pEstatus INT,
  pHoraCita VARCHAR(10), pBultos INT, pSolicita VARCHAR(100), pTransporte VARCHAR(100), pTipoCliente INT,
  pImpExp INT, pImporte DECIMAL(18,2), pModoEnvio INT, pRol INT, pReferencia VARCHAR(100), pUnidadMedidas INT, pPiezas INT,
  pClienteAFacturar INT, pHoraInicio VARCHAR(10), pNumeroInterior INT, pLongitud DECIMAL(18,2), pAlto DECIMAL(18,2),
  pAncho DECIMAL(18,2), pPedido VARCHAR(50), pEmpresa INT, pEstadoOrigen INT, pEstadoDestino INT, pTipoServicioFac INT,
  pCedis INT)
proc: BEGIN
  DECLARE vId, vTicket, vEntidad INT;
  IF pBase NOT REGEXP '^[A-Za-z0-9_]+$' THEN
    SELECT 1 AS Error, 'Cuenta invalida' AS ErrorDesc, 0 AS Id_OrdenDistribucion, 0 AS Ticket;
    LEAVE proc;
  END IF;
  SET @vRazon = NULL, @vDireccion = NULL, @vZona = NULL;
  EXECUTE IMMEDIATE CONCAT('SELECT c.RazonSocial, CONCAT_WS('', '', el.Calle, el.Colonia, el.Ciudad, el.CP), el.ZonaCliente ',
    'INTO @vRazon, @vDireccion, @vZona FROM `', pBase, '`.cliente c LEFT JOIN `', pBase,
    '`.entregalugar el ON el.Cliente = c.Cliente AND el.EntregaLugar = ? WHERE c.Cliente = ?') USING pLugarDestino, pClienteDestino;
  IF pAccion = 'UPDATE' THEN
    SELECT Id_OrdenDistribucion, Id_Incidencia INTO vId, vTicket FROM FHL.ordendistribucion WHERE Odi_Orden = pOrden LIMIT 1;
    IF vId IS NULL THEN
      SELECT 2 AS Error, CONCAT('No existe la orden ', pOrden) AS ErrorDesc, 0 AS Id_OrdenDistribucion, 0 AS Ticket;
      LEAVE proc;
    END IF;
    UPDATE FHL.ordendistribucion SET Id_ClienteDestino = pClienteDestino, Id_EntregaLugarDestino = pLugarDestino,
      Odi_RazonSocialDestino = @vRazon, Odi_DireccionDestino = @vDireccion, Id_Carrier = pCarrier, Odi_Transporte = pTransporte,
      Odi_Guia = pGuia, Odi_ContactoOrigen = pContacto, Odi_ContactoDestino = pContactoDestino, Id_Estatus = pEstatus,
      Odi_Observaciones = pObservaciones, Odi_Referencia = pReferencia, Odi_Pedido = pPedido
    WHERE Id_OrdenDistribucion = vId;
    SELECT 0 AS Error, '' AS ErrorDesc, vId AS Id_OrdenDistribucion, vTicket AS Ticket;
    LEAVE proc;
  END IF;
  IF pTicket > 0 AND EXISTS (SELECT 1 FROM FHL.ordendistribucion WHERE Id_Incidencia = pTicket) THEN
    SELECT 3 AS Error, CONCAT('El ticket ', pTicket, ' ya tiene orden de distribucion') AS ErrorDesc, 0 AS Id_OrdenDistribucion, 0 AS Ticket;
    LEAVE proc;
  END IF;
  SELECT MIN(id_persona) INTO vEntidad FROM FH_GESTION.fh_persona WHERE Per_RazonSocial = pBase;
  IF pTicket > 0 THEN
    SET vTicket = pTicket;
  ELSE
    SELECT IFNULL(MAX(Id_Incidencia), 0) + 1 INTO vTicket FROM FH_GESTION.fh_incidencia;
    INSERT INTO FH_GESTION.fh_incidencia (Id_Incidencia, Id_Entidad, Id_Estatus, Id_Procedimiento, Inc_Identificador, Inc_Fecha_Alta)
    VALUES (vTicket, vEntidad, 1, pProcedimiento, pReferencia, NOW());
    CALL FH_GESTION.sp_b2bPasosTicket(vTicket, pProcedimiento);
  END IF;
  SELECT IFNULL(MAX(Id_OrdenDistribucion), 0) + 1 INTO vId FROM FHL.ordendistribucion;
  INSERT INTO FHL.ordendistribucion (Id_OrdenDistribucion, Id_Incidencia, Id_Entidad, Odi_Base, Odi_Orden, Odi_Referencia, Odi_Pedido,
    Odi_Guia, Odi_ContactoOrigen, Odi_ContactoDestino, Id_ClienteOrigen, Id_ClienteDestino, Id_EntregaLugarOrigen,
    Id_EntregaLugarDestino, Odi_NumeroInterior, Odi_RazonSocialDestino, Odi_DireccionDestino, Odi_ZonaCliente, Id_Solicitante,
    Odi_Solicita, Id_TipoUnidad, Id_Procedimiento, Id_UnidadMedida, Id_UnidadMedidas, Id_Carrier, Odi_Transporte, Id_TipoServicio,
    Odi_ForaneoLocal, odi_ModoEnvio, Odi_FechaSolicitud, Odi_FechaCompromiso, Odi_HoraCita, Odi_HoraInicioCompromiso, Odi_Cantidad,
    Odi_Piezas, odi_Peso, Odi_BultosFacturar, Odi_Longitud, Odi_Alto, Odi_Ancho, Odi_RestriccionCamion, Odi_MaterialPeligroso,
    Odi_TipoCliente, Odi_ImportacionExportacion, Odi_ImporteImpExp, Odi_Observaciones, Id_Estatus, Id_ClienteAFacturar,
    Id_EmpresaResponsable, Id_EstadoOrigen, Id_EstadoDestino, Id_TipoServicioFacturacion, Id_Cedis, Id_Persona, Odi_Fecha)
  VALUES (vId, vTicket, vEntidad, pBase, CONCAT('OD', pAnio, '-', LPAD(vId, 6, '0')), pReferencia, pPedido,
    NULLIF(pGuia, ''), pContacto, pContactoDestino, pClienteOrigen, pClienteDestino, pLugarOrigen,
    pLugarDestino, pNumeroInterior, @vRazon, @vDireccion, @vZona, pSolicitante,
    pSolicita, pTipoUnidad, pProcedimiento, pUnidadMedida, pUnidadMedidas, pCarrier, pTransporte, pTipoServicio,
    (SELECT IF(te_Descripcion = 'Foraneo', 1, 0) FROM FHL.tipodeenvio WHERE id_TipoEnvio = pTipoEnvio), pModoEnvio, IFNULL(pFechaServicio, NOW()), pFechaEntrega, pHoraCita, pHoraInicio,
    pCantidad, pPiezas, pPeso, pBultos, pLongitud, pAlto, pAncho, pRestriccion, pPeligroso,
    pTipoCliente, pImpExp, pImporte, pObservaciones, pEstatus, NULLIF(pClienteAFacturar, -1),
    NULLIF(pEmpresa, -1), NULLIF(pEstadoOrigen, 0), NULLIF(pEstadoDestino, 0), NULLIF(pTipoServicioFac, 0), NULLIF(pCedis, 0),
    pSolicitante, NOW());
  SELECT 0 AS Error, '' AS ErrorDesc, vId AS Id_OrdenDistribucion, vTicket AS Ticket;
END$$

-- One extra service of an order (its id, quantity, amount and people as the grid shows them).
CREATE OR REPLACE PROCEDURE FHL.sp_webOrdenDistribucionServAdi(pOrden INT, pServicio VARCHAR(20), pCantidad VARCHAR(20),
  pMonto VARCHAR(20), pPersonas VARCHAR(20), pEntidad INT, pObservaciones VARCHAR(250))
  REPLACE INTO FHL.ordendistribucionservadicionales VALUES (pOrden, pServicio, NULLIF(TRIM(pCantidad), ''),
    NULLIF(TRIM(pMonto), ''), NULLIF(TRIM(pPersonas), ''), pObservaciones, pEntidad)$$

-- Adds (pIdDet -1) or changes a line of an order by product key of the account pBase.
CREATE OR REPLACE PROCEDURE FHL.Sp_WebOrdenDistribucionDetEdit(pOrden INT, pIdDet INT, pClave VARCHAR(50), pCantidad DECIMAL(18,2),
  pEstatus INT, pPersona INT, pJob VARCHAR(50), pLote VARCHAR(100), pSerie VARCHAR(100), pCosto DECIMAL(18,4), pX INT,
  pKitSerie VARCHAR(100), pPeso DECIMAL(18,2), pBSerie VARCHAR(5), pKit VARCHAR(50), pCaducidad DATETIME, pBase VARCHAR(50))
proc: BEGIN
  DECLARE vProducto INT;
  IF pBase NOT REGEXP '^[A-Za-z0-9_]+$' THEN LEAVE proc; END IF;
  SET @vProd = NULL;
  EXECUTE IMMEDIATE CONCAT('SELECT producto INTO @vProd FROM `', pBase, '`.producto WHERE ClaveProducto = ?')
    USING TRIM(pClave);
  SET vProducto = @vProd;
  IF vProducto IS NULL THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'El producto no existe';
  END IF;
  IF pIdDet > 0 THEN
    UPDATE FHL.ordendistribuciondetalle SET Producto = vProducto, Cantidad = pCantidad, Odd_Estatus = pEstatus,
      Job = pJob, Lote = pLote, Serie = pSerie, CostoUSD = pCosto, KitSerie = pKitSerie, Peso = pPeso,
      FCaducidad = pCaducidad, Id_Persona = pPersona
    WHERE ID_OrdenDistribucionDetalle = pIdDet;
  ELSE
    INSERT INTO FHL.ordendistribuciondetalle (ID_OrdenDistribucionDetalle, ID_OrdenDistribucion, Producto, Cantidad, Odd_Estatus,
      Job, Lote, Serie, KitSerie, FCaducidad, Peso, CostoUSD, Id_Persona)
    SELECT IFNULL(MAX(ID_OrdenDistribucionDetalle), 0) + 1, pOrden, vProducto, pCantidad, pEstatus, pJob, pLote, pSerie, pKitSerie,
      pCaducidad, pPeso, pCosto, pPersona
    FROM FHL.ordendistribuciondetalle;
  END IF;
END$$

-- Documents of a ticket's order: each save adds one.
CREATE OR REPLACE PROCEDURE FHL.sp_OrdendistribucionDocumentos(pTicket INT, pReferencia VARCHAR(100), pDocumentos VARCHAR(1000))
  INSERT INTO FHL.ordendistribuciondocumentos (id_OrdenDistribucionDoc, id_OrdenDistribucion, id_Incidencia, odiDoc_Documentos,
    odiDoc_Referencia, odiDoc_Fecha)
  SELECT IFNULL(MAX(id_OrdenDistribucionDoc), 0) + 1,
    (SELECT MIN(Id_OrdenDistribucion) FROM FHL.ordendistribucion WHERE Id_Incidencia = pTicket), pTicket, pDocumentos, pReferencia, NOW()
  FROM FHL.ordendistribuciondocumentos$$

-- Pallets of a ticket (all, or pallet pNum).
CREATE OR REPLACE PROCEDURE FHL.sp_WebOrdenDistribucionPalletConsulta(pTicket INT, pNum INT)
  SELECT ID_OrdenDistribucionPallet, Odp_NumPallet, Odp_TipoPallet, Odp_Largo, Odp_Ancho, Odp_Alto, Odp_Peso
  FROM FHL.ordendistribucionpallet
  WHERE ID_Incidencia = pTicket AND Id_Estatus = 1 AND (pNum IS NULL OR Odp_NumPallet = pNum)
  ORDER BY Odp_NumPallet$$

-- Saves a pallet (pId 0 adds it, numbered next when pNum is 0); answers Error and Mensaje.
CREATE OR REPLACE PROCEDURE FHL.sp_WebOrdenDistribucionPalletConsultaEdit(pId INT, pTicket INT, pPersona INT, pNum INT,
  pTipo VARCHAR(50), pAncho DECIMAL(18,2), pLargo DECIMAL(18,2), pAlto DECIMAL(18,2), pPeso DECIMAL(18,2), pEstatus INT)
proc: BEGIN
  IF NOT EXISTS (SELECT 1 FROM FHL.ordendistribucion WHERE Id_Incidencia = pTicket) THEN
    SELECT 1 AS Error, CONCAT('El ticket ', pTicket, ' no tiene orden de distribucion') AS Mensaje;
    LEAVE proc;
  END IF;
  IF pNum = 0 THEN
    SELECT IFNULL(MAX(Odp_NumPallet), 0) + 1 INTO pNum FROM FHL.ordendistribucionpallet WHERE ID_Incidencia = pTicket AND Id_Estatus = 1;
  END IF;
  IF EXISTS (SELECT 1 FROM FHL.ordendistribucionpallet WHERE ID_Incidencia = pTicket AND Odp_NumPallet = pNum AND Id_Estatus = 1
             AND ID_OrdenDistribucionPallet <> pId) THEN
    SELECT 2 AS Error, CONCAT('El pallet ', pNum, ' ya existe en el ticket') AS Mensaje;
    LEAVE proc;
  END IF;
  IF pId = 0 THEN
    INSERT INTO FHL.ordendistribucionpallet (ID_OrdenDistribucionPallet, ID_Incidencia, Odp_NumPallet, Odp_TipoPallet, Odp_Ancho,
      Odp_Largo, Odp_Alto, Odp_Peso, Id_Estatus, Id_Persona, Odp_Fecha)
    SELECT IFNULL(MAX(ID_OrdenDistribucionPallet), 0) + 1, pTicket, pNum, pTipo, pAncho, pLargo, pAlto, pPeso, pEstatus, pPersona, NOW()
    FROM FHL.ordendistribucionpallet;
  ELSE
    UPDATE FHL.ordendistribucionpallet SET Odp_NumPallet = pNum, Odp_TipoPallet = pTipo, Odp_Ancho = pAncho, Odp_Largo = pLargo,
      Odp_Alto = pAlto, Odp_Peso = pPeso, Id_Estatus = pEstatus, Id_Persona = pPersona, Odp_Fecha = NOW()
    WHERE ID_OrdenDistribucionPallet = pId;
  END IF;
  SELECT 0 AS Error, 'Pallet guardado' AS Mensaje;
END$$

CREATE OR REPLACE PROCEDURE FHL.sp_WebOrdenDistribucionPalletConsultaElimina(pId INT, pTicket INT)
  DELETE FROM FHL.ordendistribucionpallet WHERE ID_OrdenDistribucionPallet = pId AND ID_Incidencia = pTicket$$

-- Closes the delivery of a bag: its second scan.
CREATE OR REPLACE PROCEDURE FHL.SP_WebTerminoXBolsa(pBolsa VARCHAR(50), pId INT, pTicket INT)
  UPDATE FHL.fh_bolsa SET Bol_NoBolsaApliScan = pBolsa, Bol_FechaApli = NOW()
  WHERE ID_Bolsa = pId AND ID_Incidencia = pTicket$$

-- Galrolor's shipping notice (3B13) of a distribution ticket, before FH_wsTransfer is told.
CREATE OR REPLACE PROCEDURE FH_GALROLOR.sp_b2b3b13(pIncidencia INT, pFechaPOD VARCHAR(50), pContacto VARCHAR(255))
BEGIN
  DELETE FROM FH_GALROLOR.b2b_3b13cab WHERE Id_Incidencia = pIncidencia;
  INSERT INTO FH_GALROLOR.b2b_3b13cab (Id_B2B_3B13_Cab, Id_Incidencia, C3B13_DocRegId, C3B13_DocPipId, C3B13_DocFunCode,
    C3B13_DocDocId, C3B13_DocDateTime, C3B13_SCHRegId, C3B13_SCHOrderNumber, C3B13_SCHShipDateTime, C3B13_SCHWeight,
    C3B13_SCHTransportedName, C3B13_SCHReferenceIdentifier, C3B13_T_RContactName)
  SELECT (SELECT IFNULL(MAX(Id_B2B_3B13_Cab), 0) + 1 FROM FH_GALROLOR.b2b_3b13cab), pIncidencia, 'DOC', '3B13', 'Request',
    o.Odi_Orden, NOW(), 'SCH', o.Odi_Referencia, IFNULL(o.Odi_FechaCompromiso, NOW()), o.odi_Peso, o.Odi_Transporte,
    pIncidencia, IFNULL(NULLIF(pContacto, ''), o.Odi_ContactoDestino)
  FROM FHL.ordendistribucion o WHERE o.Id_Incidencia = pIncidencia;
END$$

-- Billing rate of a distribution ticket. pModo: 0 the rates of the centre and rate type; 1 and 2 origin
-- and destination states; 3 vehicle families; 4 zones; 5 service types; 6 the ticket's procedure
-- and centre; 7 saves the ticket's rate; 8 the ticket's rate; 10 rate types of the centre;
-- 11 centres; 12 changes the ticket's centre.
CREATE OR REPLACE PROCEDURE FHL.sp_FHL_FacturacionDistribucion(pModo INT, pBase VARCHAR(50), pTicket VARCHAR(20),
  pProcedimiento VARCHAR(20), pTabulador VARCHAR(20), pOrigen INT, pDestino INT, pFamilia INT, pTipoEnvio INT, pZona INT,
  pPersona INT, pTexto VARCHAR(50), pCedis VARCHAR(20), pTipoTarifa VARCHAR(20))
BEGIN
  DECLARE vTicket INT DEFAULT IF(pTicket REGEXP '^[0-9]+$', pTicket, NULL);
  CASE pModo
  WHEN 0 THEN
    SELECT t.ID_Tabulador, t.ID_EstadoOrigen, t.ID_EstadoDestino, t.ID_VehiculoFamilia, t.ID_TipoServicioFacturacion,
      t.ID_ZonaFacturacion, eo.ciu_Descripcion AS Origen, ed.ciu_Descripcion AS Destino, t.Tab_Tarifa AS Tarifa
    FROM FHL.fhl_tabuladordistribucion t
    LEFT JOIN FHL.fhl_catestado eo ON eo.id_estado = t.ID_EstadoOrigen
    LEFT JOIN FHL.fhl_catestado ed ON ed.id_estado = t.ID_EstadoDestino
    WHERE t.ID_Cedis = IF(pCedis REGEXP '^[0-9]+$', pCedis, 0)
      AND (IFNULL(pTipoTarifa, '') IN ('', '0') OR t.ID_TipoTarifa = pTipoTarifa)
    ORDER BY t.ID_Tabulador;
  WHEN 1 THEN SELECT 0 AS id, 'Seleccione' AS Descripcion UNION ALL SELECT id_estado, ciu_Descripcion FROM FHL.fhl_catestado;
  WHEN 2 THEN SELECT 0 AS id, 'Seleccione' AS Descripcion UNION ALL SELECT id_estado, ciu_Descripcion FROM FHL.fhl_catestado;
  WHEN 3 THEN SELECT 0 AS id, 'Seleccione' AS Descripcion UNION ALL SELECT id, Descripcion FROM FHL.fhl_vehiculofamilia;
  WHEN 4 THEN SELECT 0 AS id, 'Seleccione' AS Descripcion UNION ALL SELECT id, Descripcion FROM FHL.fhl_zonafacturacion;
  WHEN 5 THEN SELECT 0 AS id, 'Seleccione' AS Descripcion UNION ALL SELECT id, Descripcion FROM FHL.fhl_tiposerviciodistribucion;
  WHEN 6 THEN
    SELECT o.Id_Procedimiento AS id, p.Pro_Nombre AS descripcion, IFNULL(o.ID_Tabulador, '') AS id_tabulador,
      IFNULL(o.Id_Cedis, 0) AS id_cedis, IFNULL(c.Cedis_Descripcion, '') AS cedis
    FROM FHL.ordendistribucion o
    LEFT JOIN FH_GESTION.fh_procedimiento p ON p.ID_Procedimiento = o.Id_Procedimiento
    LEFT JOIN FHL.fhl_cedis c ON c.ID_Cedis = o.Id_Cedis
    WHERE o.Id_Incidencia = vTicket;
  WHEN 7 THEN
    IF NOT EXISTS (SELECT 1 FROM FHL.ordendistribucion WHERE Id_Incidencia = vTicket) THEN
      SELECT 1 AS Error, 'El ticket no tiene orden de distribucion' AS ErrorDesc;
    ELSEIF pOrigen = 0 OR pDestino = 0 OR pTipoEnvio = 0 THEN
      SELECT 2 AS Error, 'Seleccione origen, destino y tipo de envio' AS ErrorDesc;
    ELSE
      UPDATE FHL.ordendistribucion SET ID_Tabulador = NULLIF(pTabulador, ''), Id_EstadoOrigen = pOrigen, Id_EstadoDestino = pDestino,
        ID_VehiculoFamilia = NULLIF(pFamilia, 0), Id_TipoServicioFacturacion = pTipoEnvio, ID_ZonaFacturacion = NULLIF(pZona, 0),
        ID_TipoTarifa = NULLIF(pTipoTarifa, 0)
      WHERE Id_Incidencia = vTicket;
      SELECT 0 AS Error, 'Tarifa guardada' AS ErrorDesc;
    END IF;
  WHEN 8 THEN
    SELECT IFNULL(Id_EstadoOrigen, 0) AS ID_EstadoOrigen, IFNULL(Id_EstadoDestino, 0) AS ID_EstadoDestino,
      IFNULL(ID_VehiculoFamilia, 0) AS ID_vehiculofamilia, IFNULL(ID_ZonaFacturacion, 0) AS ID_zonafacturacion,
      IFNULL(Id_TipoServicioFacturacion, 0) AS ID_TipoServicioFacturacion
    FROM FHL.ordendistribucion WHERE Id_Incidencia = vTicket;
  WHEN 10 THEN
    SELECT 0 AS id, 'Todas' AS Descripcion UNION ALL
    SELECT id, Descripcion FROM FHL.fhl_tipotarifa WHERE ID_Cedis = IF(pCedis REGEXP '^[0-9]+$', pCedis, 0);
  WHEN 11 THEN SELECT -1 AS ID_Cedis, 'Seleccione' AS Cedis_Descripcion UNION ALL SELECT ID_Cedis, Cedis_Descripcion FROM FHL.fhl_cedis;
  WHEN 12 THEN
    UPDATE FHL.ordendistribucion SET Id_Cedis = pCedis WHERE Id_Incidencia = vTicket;
    SELECT IF(ROW_COUNT() > 0, 0, 1) AS Error, IF(ROW_COUNT() > 0, 'Cedis actualizado', 'El ticket no tiene orden de distribucion') AS ErrorDesc;
  END CASE;
END$$

-- Manifests ---------------------------------------------------------------------------------------

CREATE OR REPLACE FUNCTION FHL.NombreCte(pTicket INT) RETURNS VARCHAR(150) READS SQL DATA
  RETURN (SELECT Odi_RazonSocialDestino FROM FHL.ordendistribucion WHERE Id_Incidencia = pTicket LIMIT 1)$$
CREATE OR REPLACE FUNCTION FHL.DirCte(pTicket INT) RETURNS VARCHAR(300) READS SQL DATA
  RETURN (SELECT Odi_DireccionDestino FROM FHL.ordendistribucion WHERE Id_Incidencia = pTicket LIMIT 1)$$
CREATE OR REPLACE FUNCTION FHL.zonaCte(pTicket INT) RETURNS INT READS SQL DATA
  RETURN (SELECT Id_ZonaEntrega FROM FHL.ordendistribucion WHERE Id_Incidencia = pTicket LIMIT 1)$$

-- The entity's manifests of the dates (yyyyMMdd) whose reference holds pTexto: id, reference,
-- operator, helper, vehicle, unit, zone, shipping type, status, date.
CREATE OR REPLACE PROCEDURE FHL.sp_WebManifiestoCabConsulta(pIni DATETIME, pFin DATETIME, pTexto VARCHAR(100), pEntidad INT)
  SELECT m.id_manifiesto AS Manifiesto, m.ma_referencia AS Referencia,
    CONCAT_WS(' ', op.Per_Nombre, op.Per_Paterno, op.Per_Materno) AS Operador,
    CONCAT_WS(' ', aux.Per_Nombre, aux.Per_Paterno, aux.Per_Materno) AS Auxiliar,
    tv.tv_descripcion AS Vehiculo, tu.unt_noEconomico AS NoEconomico, z.descripcion AS Zona,
    IF(m.id_tipoenvio = 1, 'Local', 'Foraneo') AS TipoEnvio, e.Est_Nombre AS Estatus, m.ma_fecha AS Fecha,
    m.ma_fechaEmbarque AS FechaEmbarque
  FROM FHL.fh_manifiesto m
  LEFT JOIN FH_GESTION.fh_persona op ON op.id_persona = m.id_personaOperador
  LEFT JOIN FH_GESTION.fh_persona aux ON aux.id_persona = m.id_auxiliar
  LEFT JOIN FHL.fh_tipovehiculo tv ON tv.id_tipovehiculo = m.id_unidadTransporte
  LEFT JOIN FHL.fh_transporteunidad tu ON tu.id_unidadtransporte = m.id_TransUnid
  LEFT JOIN FHL.zona z ON z.zona = m.id_zona
  LEFT JOIN FH_GESTION.fh_estatus e ON e.id_Estatus = m.id_estatus
  WHERE m.id_entidad = pEntidad AND m.ma_fecha >= pIni AND m.ma_fecha < pFin + INTERVAL 1 DAY
    AND IFNULL(m.ma_referencia, '') LIKE CONCAT('%', IFNULL(pTexto, ''), '%')
  ORDER BY m.id_manifiesto DESC$$

-- Saves a manifest. FH_ManifiestoCab_Edit sends 14 arguments (captured by, vehicle type, helper,
-- manifest (0 new), captured by, operator, reference, client zone, zone, 0, shipping type,
-- date yyyyMMdd, unit, entity); fh_ManifiestoCabEdit and fh_AsignaSolicitudDist send 10 (operator,
-- entity, unit, zone, shipping type, forklift driver, helper, manifest (0 new), status, captured
-- by) and read the new manifest as maximo.
CREATE OR REPLACE PROCEDURE FHL.sp_WebManifiestoAdd(p1 INT, p2 INT, p3 INT, p4 INT, p5 INT, p6 INT, p7 VARCHAR(100),
  p8 VARCHAR(50), p9 INT, p10 INT, p11 INT, p12 DATETIME, p13 INT, p14 INT)
BEGIN
  DECLARE vId INT;
  IF p14 IS NOT NULL THEN
    IF p4 > 0 THEN
      UPDATE FHL.fh_manifiesto SET id_unidadTransporte = p2, id_auxiliar = NULLIF(p3, -1), id_personaOperador = p6,
        ma_referencia = p7, ma_zonacliente = p8, id_zona = NULLIF(p9, -1), id_tipoenvio = p11,
        ma_fechaEmbarque = p12, id_TransUnid = p13
      WHERE id_manifiesto = p4;
    ELSE
      SELECT IFNULL(MAX(id_manifiesto), 0) + 1 INTO vId FROM FHL.fh_manifiesto;
      INSERT INTO FHL.fh_manifiesto (id_manifiesto, ma_clave, ma_fecha, ma_referencia, ma_zonacliente, ma_fechaEmbarque, id_persona,
        id_personaOperador, id_auxiliar, id_unidadTransporte, id_TransUnid, id_zona, id_tipoenvio, id_estatus, id_entidad)
      VALUES (vId, LPAD(vId, 6, '0'), NOW(), p7, p8, p12, p1, p6, NULLIF(p3, -1), p2, p13,
        NULLIF(p9, -1), p11, 1, p14);
    END IF;
  ELSEIF p8 > 0 THEN
    UPDATE FHL.fh_manifiesto SET id_persona = p1, id_unidadTransporte = p3, id_zona = p4, id_tipoenvio = p5,
      id_montacarguista = NULLIF(p6, -1), id_auxiliar = NULLIF(p7, -1), id_estatus = p9
    WHERE id_manifiesto = p8;
  ELSE
    SELECT IFNULL(MAX(id_manifiesto), 0) + 1 INTO vId FROM FHL.fh_manifiesto;
    INSERT INTO FHL.fh_manifiesto (id_manifiesto, ma_clave, ma_fecha, id_persona, id_unidadTransporte, id_zona, id_tipoenvio,
      id_montacarguista, id_auxiliar, id_supervisor, id_estatus, id_entidad)
    VALUES (vId, LPAD(vId, 6, '0'), NOW(), p1, p3, p4, p5, NULLIF(p6, -1), NULLIF(p7, -1), p10, p9, p2);
    SELECT vId AS maximo;
  END IF;
END$$

-- The entity's orders of the dates that no manifest holds, whose reference or client holds pTexto.
CREATE OR REPLACE PROCEDURE FHL.sp_webManifiestoObtieneActivos(pTexto VARCHAR(100), pIni DATETIME, pFin DATETIME, pEntidad INT)
  SELECT o.Id_Incidencia AS Ticket, o.Odi_Referencia AS Referencia, o.Odi_Orden AS Orden, o.Odi_RazonSocialDestino AS Cliente,
    o.Odi_DireccionDestino AS Direccion, o.Odi_FechaCompromiso AS FechaCompromiso
  FROM FHL.ordendistribucion o
  WHERE o.Id_Entidad = pEntidad AND o.Odi_Fecha BETWEEN pIni AND pFin
    AND NOT EXISTS (SELECT 1 FROM FHL.fh_manifiestodetalle d WHERE d.id_ordendistribucion = o.Id_OrdenDistribucion)
    AND CONCAT(IFNULL(o.Odi_Referencia, ''), ' ', IFNULL(o.Odi_RazonSocialDestino, '')) LIKE CONCAT('%', IFNULL(pTexto, ''), '%')
  ORDER BY o.Id_OrdenDistribucion$$

-- Puts the entity's orders of a reference on the manifest, as its last stops.
CREATE OR REPLACE PROCEDURE FHL.sp_WebManifiestoAsignaDet(pManifiesto INT, pReferencia VARCHAR(100), pEntidad INT)
BEGIN
  SET @n = (SELECT IFNULL(MAX(ID_ManifiestoDetalle), 0) FROM FHL.fh_manifiestodetalle);
  SET @c = (SELECT IFNULL(MAX(consecutivo), 0) FROM FHL.fh_manifiestodetalle WHERE id_Manifiesto = pManifiesto);
  -- error 2 when the reference has no order left to assign (the manifest upload reads it).
  SELECT IF(EXISTS (SELECT 1 FROM FHL.ordendistribucion o WHERE o.Odi_Referencia = pReferencia AND o.Id_Entidad = pEntidad
    AND NOT EXISTS (SELECT 1 FROM FHL.fh_manifiestodetalle d WHERE d.id_ordendistribucion = o.Id_OrdenDistribucion)), 0, 2) AS error;
  INSERT INTO FHL.fh_manifiestodetalle (ID_ManifiestoDetalle, id_Manifiesto, id_Entidad, id_ordendistribucion, consecutivo)
  SELECT @n := @n + 1, pManifiesto, pEntidad, o.Id_OrdenDistribucion, @c := @c + 1
  FROM FHL.ordendistribucion o
  WHERE o.Odi_Referencia = pReferencia AND o.Id_Entidad = pEntidad
    AND NOT EXISTS (SELECT 1 FROM FHL.fh_manifiestodetalle d WHERE d.id_ordendistribucion = o.Id_OrdenDistribucion)
  ORDER BY o.Id_OrdenDistribucion;
END$$

-- The stops of a manifest in their order; a stop is known by its order's ticket.
CREATE OR REPLACE PROCEDURE FHL.sp_webManifiestoObtieneAsignados(pManifiesto INT)
  SELECT o.Odi_RazonSocialDestino AS razonsocial, o.Id_Incidencia AS odi_referencia, o.Odi_ZonaCliente AS odi_zonacliente,
    o.Odi_DireccionDestino AS calle, d.consecutivo
  FROM FHL.fh_manifiestodetalle d JOIN FHL.ordendistribucion o ON o.Id_OrdenDistribucion = d.id_ordendistribucion
  WHERE d.id_Manifiesto = pManifiesto ORDER BY d.consecutivo, d.ID_ManifiestoDetalle$$

-- Gives a stop of the manifest (by its order's ticket) its place in the route.
CREATE OR REPLACE PROCEDURE FHL.sp_webManifiestoQuitaDet(pManifiesto VARCHAR(20), pTicket INT, pConsecutivo INT)
  UPDATE FHL.fh_manifiestodetalle d JOIN FHL.ordendistribucion o ON o.Id_OrdenDistribucion = d.id_ordendistribucion
  SET d.consecutivo = pConsecutivo
  WHERE d.id_Manifiesto = pManifiesto AND o.Id_Incidencia = pTicket$$

DELIMITER ;

-- The list of distribution orders opens from the menu.
INSERT IGNORE INTO FH_GESTION.fh_menu (idMenu, idPadre, idNivel, id_opcion, me_url, Me_Descripcion, Me_en_US, me_FrameDestino) VALUES
(507, 5, 1, 507, 'FH_OrdenDistribucionCab.aspx', 'Órdenes de distribución', 'Distribution orders', 'derecha'),
(508, 5, 1, 508, 'fh_catmanifiestos.aspx', 'Asignación de manifiestos', 'Manifest assignment', 'derecha'),
(509, 5, 1, 509, 'FH_EscaneoBolsa.aspx', 'Cierre por bolsa', 'Bag closing', 'derecha'),
(510, 5, 1, 510, 'FH_Hojaruta_OdsOtsMasivo.aspx', 'Hoja de ruta', 'Route sheet', 'derecha');
INSERT IGNORE INTO FH_GESTION.fh_opcion (id_opcion, id_modulo, opc_nombre, opc_alias)
SELECT id_opcion, 10, Me_Descripcion, me_url FROM FH_GESTION.fh_menu WHERE idMenu BETWEEN 507 AND 510;
INSERT IGNORE INTO FH_GESTION.fh_permiso (id_roll, id_opcion) VALUES (1, 507), (1, 508), (1, 509), (1, 510);
