-- FH_GESTION: log-in, accounts, roles, menus, permissions and parameters.
SET NAMES utf8mb4;
CREATE DATABASE IF NOT EXISTS FH_GESTION;
USE FH_GESTION;

CREATE TABLE IF NOT EXISTS fh_acceso (
  id_acceso INT NOT NULL PRIMARY KEY,
  Acc_Servidor VARCHAR(50) NULL,
  Acc_Base VARCHAR(100) NULL,
  Acc_ClaveDocufy VARCHAR(50) NULL,
  ClienteGlobal INT NULL
);

CREATE TABLE IF NOT EXISTS fh_persona (
  id_persona INT NOT NULL PRIMARY KEY,
  id_Padre INT NULL,
  id_acceso INT NULL,
  Per_Nombre VARCHAR(100) NULL,
  Per_RazonSocial VARCHAR(100) NULL,
  Per_Alias VARCHAR(50) NULL,
  Per_Contrasena VARCHAR(50) NULL,
  per_estatus INT NOT NULL DEFAULT 1,
  per_FechaUltCambioPwd DATETIME NULL,
  per_imagen VARCHAR(100) NULL
);

CREATE TABLE IF NOT EXISTS fh_personaacceso (
  id_persona INT NOT NULL,
  id_acceso INT NOT NULL,
  id_entidad1 INT NULL,
  Id_Estatus INT NOT NULL DEFAULT 1,
  pa_Almacen1 VARCHAR(50) NULL,
  Id_ClienteGrupo INT NULL,
  PRIMARY KEY (id_persona, id_acceso)
);

CREATE TABLE IF NOT EXISTS fh_roll (
  id_roll INT NOT NULL PRIMARY KEY,
  rol_nombre VARCHAR(100) NOT NULL,
  rol_estatus INT NOT NULL DEFAULT 1,
  id_jerarquia INT NULL
);

CREATE TABLE IF NOT EXISTS fh_personaroll (
  id_persona INT NOT NULL,
  id_roll INT NOT NULL,
  id_entidad INT NOT NULL,
  id_estatus INT NOT NULL DEFAULT 1,
  PRIMARY KEY (id_persona, id_roll, id_entidad)
);

-- mod_nombre of a page's module is its class name without "ASP.", e.g. fh_ordensalidacab_aspx.
CREATE TABLE IF NOT EXISTS fh_modulo (
  id_modulo INT NOT NULL PRIMARY KEY,
  mod_nombre VARCHAR(128) NOT NULL,
  mod_alias VARCHAR(100) NULL,
  mod_estatus INT NOT NULL DEFAULT 1
);

-- In module 10 an option is a menu entry; in a page's module opc_nombre is the ID of a control.
CREATE TABLE IF NOT EXISTS fh_opcion (
  id_opcion INT NOT NULL PRIMARY KEY,
  id_modulo INT NOT NULL,
  id_proceso INT NULL,
  opc_nombre VARCHAR(100) NOT NULL,
  opc_alias VARCHAR(100) NULL,
  opc_Estatus INT NOT NULL DEFAULT 1
);

-- ID_persona is the entity (customer) of the rows of role 10, otherwise 0.
CREATE TABLE IF NOT EXISTS fh_permiso (
  id_roll INT NOT NULL,
  id_opcion INT NOT NULL,
  per_Lectura CHAR(1) NOT NULL DEFAULT 'S',
  per_Escritura CHAR(1) NOT NULL DEFAULT 'S',
  Per_visible CHAR(1) NOT NULL DEFAULT 'S',
  ID_persona INT NOT NULL DEFAULT 0,
  PRIMARY KEY (id_roll, id_opcion, ID_persona)
);

-- A person's own setting for a control: the property (Enabled or Visible) and its value.
CREATE TABLE IF NOT EXISTS fh_personaexcept (
  id_persona INT NOT NULL,
  id_opcion INT NOT NULL,
  Id_PersonaExcept_Accion TINYINT(1) NOT NULL DEFAULT 1,
  Id_PersonaExcept_Propiedad VARCHAR(20) NOT NULL DEFAULT 'Enabled',
  PRIMARY KEY (id_persona, id_opcion)
);

-- idNivel 0: areas (me_url null, they open their entries); 1: entries, shown in frame me_FrameDestino.
CREATE TABLE IF NOT EXISTS fh_menu (
  idMenu INT NOT NULL PRIMARY KEY,
  idPadre INT NULL,
  idNivel INT NULL,
  id_opcion INT NULL,
  me_url VARCHAR(200) NULL,
  Me_imagen VARCHAR(100) NULL,
  Me_Descripcion VARCHAR(100) NULL,
  Me_en_US VARCHAR(100) NULL,
  me_FrameDestino VARCHAR(50) NULL
);

CREATE TABLE IF NOT EXISTS fh_gestionparametro (
  id_persona INT NULL,
  pag_parametro VARCHAR(100) NOT NULL,
  pag_valor VARCHAR(1000) NULL,
  KEY (pag_parametro)
);

-- The controls of a page that the role may use, each with the person's own setting
-- (by default Enabled = True). Called as fh_gestion..Sp_Seguridad rol, entidad, persona, pagina.
CREATE OR REPLACE PROCEDURE Sp_Seguridad(pRol VARCHAR(20), pEntidad VARCHAR(20), pPersona VARCHAR(20), pPagina VARCHAR(128))
  SELECT o.Opc_nombre, o.Opc_alias,
         IF(IFNULL(x.Id_PersonaExcept_Accion, 1), 'True', 'False') AS Id_PersonaExcept_Accion,
         IFNULL(x.Id_PersonaExcept_Propiedad, 'Enabled') AS Id_PersonaExcept_Propiedad
  FROM fh_opcion o
  INNER JOIN fh_modulo m ON m.id_modulo = o.id_modulo
  INNER JOIN fh_permiso p ON p.id_opcion = o.id_opcion
  LEFT JOIN fh_personaexcept x ON x.id_opcion = o.id_opcion AND x.id_persona = pPersona
  WHERE m.mod_nombre = pPagina AND p.id_roll = pRol AND (p.id_roll <> 10 OR p.ID_persona = pEntidad);

-- Seed: the account of customer FH_GALROLOR (persona 2), user admin/admin (persona 1) with role 1.
INSERT IGNORE INTO fh_acceso (id_acceso, Acc_Servidor, Acc_Base, Acc_ClaveDocufy) VALUES (1, '127.0.0.1', 'FH_GALROLOR', 'GALROLOR');
INSERT IGNORE INTO fh_persona (id_persona, id_acceso, Per_Nombre, Per_RazonSocial, Per_Alias, Per_Contrasena, per_estatus, per_FechaUltCambioPwd) VALUES
(1, NULL, 'Administrador', NULL, 'admin', 'admin', 1, NOW()),
(2, 1, NULL, 'FH_GALROLOR', NULL, NULL, 1, NULL);
INSERT IGNORE INTO fh_personaacceso (id_persona, id_acceso, id_entidad1, Id_Estatus) VALUES (1, 1, 2, 1);
INSERT IGNORE INTO fh_roll (id_roll, rol_nombre, rol_estatus) VALUES (1, 'ADMINISTRADOR', 1);
INSERT IGNORE INTO fh_personaroll (id_persona, id_roll, id_entidad, id_estatus) VALUES (1, 1, 2, 1);

-- The menu (module 10): one option per menu row, id_opcion = idMenu.
INSERT IGNORE INTO fh_modulo VALUES (10, 'Menu', 'MENU', 1);
INSERT IGNORE INTO fh_menu (idMenu, idPadre, idNivel, id_opcion, me_url, Me_Descripcion, Me_en_US, me_FrameDestino) VALUES
(0, NULL, NULL, NULL, 'logout.aspx', 'Terminar sesión', 'Log out', '_top'),
(1, 0, 0, 1, NULL, 'Catálogos', 'Catalogs', NULL),
(101, 1, 1, 101, 'FH_CatAlmacen.aspx', 'Almacenes', 'Warehouses', 'derecha'),
(102, 1, 1, 102, 'FH_CatLocalidad.aspx', 'Localidades', 'Locations', 'derecha'),
(103, 1, 1, 103, 'fh_CatLocalizaciones.aspx', 'Localizaciones', 'Bin locations', 'derecha'),
(104, 1, 1, 104, 'fh_CatProductos.aspx', 'Productos', 'Products', 'derecha'),
(105, 1, 1, 105, 'FH_MarcaCab.aspx', 'Marcas', 'Brands', 'derecha'),
(106, 1, 1, 106, 'fhCatClientes.aspx', 'Clientes', 'Customers', 'derecha'),
(107, 1, 1, 107, 'fh_CatTipoCliente.aspx', 'Tipos de cliente', 'Customer types', 'derecha'),
(109, 1, 1, 109, 'FH_CarrierCab.aspx', 'Transportistas', 'Carriers', 'derecha'),
(110, 1, 1, 110, 'FH_Cat_TipoCajaCab.aspx', 'Tipos de caja', 'Box types', 'derecha'),
(2, 0, 0, 2, NULL, 'Usuarios y roles', 'Users and roles', NULL),
(201, 2, 1, 201, 'fh_catUsuario.aspx', 'Usuarios', 'Users', 'derecha'),
(202, 2, 1, 202, 'usuariorol.aspx', 'Roles', 'Roles', 'derecha'),
(203, 2, 1, 203, 'MELVIFEN_Cat_PersonaCab.aspx', 'Personas', 'People', 'derecha'),
(204, 2, 1, 204, 'fh_CatOpcion.aspx', 'Opciones de menú', 'Menu options', 'derecha'),
(205, 2, 1, 205, 'fh_catModulos.aspx', 'Módulos', 'Modules', 'derecha'),
(206, 2, 1, 206, 'fh_catProcedimiento.aspx', 'Procedimientos', 'Procedures', 'derecha'),
(3, 0, 0, 3, NULL, 'Entradas', 'Inbound', NULL),
(301, 3, 1, 301, 'FH_OrdenEntradaCab.aspx', 'Órdenes de entrada', 'Inbound orders', 'derecha'),
(302, 3, 1, 302, 'FH_OrdenEntradaDisponible.aspx', 'Disponible por lote', 'Stock by lot', 'derecha'),
(303, 3, 1, 303, 'FH_OrdenEntradaRespaldar.aspx', 'Respaldar órdenes', 'Back up orders', 'derecha'),
(4, 0, 0, 4, NULL, 'Salidas', 'Outbound', NULL),
(401, 4, 1, 401, 'FH_OrdenSalidaCab.aspx', 'Órdenes de salida', 'Outbound orders', 'derecha'),
(402, 4, 1, 402, 'FH_OrdenServicioCab.aspx', 'Órdenes de servicio', 'Service orders', 'derecha'),
(5, 0, 0, 5, NULL, 'Distribución', 'Distribution', NULL),
(501, 5, 1, 501, 'FH_OrdenDistribucionCabEdit.aspx', 'Orden de distribución', 'Distribution order', 'derecha'),
(503, 5, 1, 503, 'FH_Manifiesto_Cab.aspx', 'Manifiestos', 'Manifests', 'derecha'),
(505, 5, 1, 505, 'FH_EscaneoBolsaCab.aspx', 'Escaneo de bolsas', 'Bag scanning', 'derecha'),
(6, 0, 0, 6, NULL, 'Inventario', 'Inventory', NULL),
(601, 6, 1, 601, 'FH_ConsultaInventarioCab.aspx', 'Consulta de inventario', 'Inventory query', 'derecha'),
(602, 6, 1, 602, 'fh_InventarioPrincipal.aspx', 'Existencias', 'Stock', 'derecha'),
(604, 6, 1, 604, 'FH_OrdenReubicacionCab.aspx', 'Órdenes de reubicación', 'Relocation orders', 'derecha'),
(7, 0, 0, 7, NULL, 'Cargas', 'Uploads', NULL),
(701, 7, 1, 701, 'FH_CargaPedidos.aspx', 'Pedidos', 'Orders', 'derecha'),
(702, 7, 1, 702, 'FH_CargaSalida.aspx', 'Entradas y salidas', 'Inbound and outbound', 'derecha'),
(703, 7, 1, 703, 'FH_CargaGuias.aspx', 'Guías', 'Tracking numbers', 'derecha'),
(704, 7, 1, 704, 'FH_CargaImeis.aspx', 'IMEIs', 'IMEIs', 'derecha'),
(705, 7, 1, 705, 'FH_CargaManifiesto.aspx', 'Manifiesto', 'Manifest', 'derecha'),
(706, 7, 1, 706, 'FH_CargaMaximoMinimo.aspx', 'Máximos y mínimos', 'Min/max stock', 'derecha'),
(707, 7, 1, 707, 'FH_CargaZonaExtendida.aspx', 'Zona extendida', 'Extended zone', 'derecha'),
(708, 7, 1, 708, 'FH_CargaProductoRecolectable.aspx', 'Productos recolectables', 'Collectable products', 'derecha'),
(709, 7, 1, 709, 'FH_ImportacionCarga.aspx', 'Importación de pedidos', 'Order import', 'derecha'),
(710, 7, 1, 710, 'fh_EntradaInicial.aspx', 'Inventario inicial', 'Opening stock', 'derecha'),
(711, 7, 1, 711, 'FH_Inventario_Cliente.aspx', 'Inventario del cliente', 'Customer stock', 'derecha'),
(8, 0, 0, 8, NULL, 'Incidencias', 'Tickets', NULL),
(801, 8, 1, 801, 'fh_DetalleIncidencias.aspx', 'Consola de incidencias', 'Ticket console', 'derecha'),
(802, 8, 1, 802, 'fh_DetalleIncidencias_Clientes.aspx', 'Incidencias del cliente', 'Customer tickets', 'derecha'),
(803, 8, 1, 803, 'FH_BuscaRMA.aspx', 'Copiar RMA', 'Copy RMA', 'derecha'),
(804, 8, 1, 804, 'FH_RelacionaTicketsManuales.aspx', 'Tickets manuales', 'Manual tickets', 'derecha'),
(9, 0, 0, 9, NULL, 'Reportes', 'Reports', NULL),
(901, 9, 1, 901, 'principal.aspx?rpt=Consulta%20Kardex', 'Kardex', 'Kardex', 'derecha'),
(902, 9, 1, 902, 'principal.aspx?rpt=Entradas%20Detallado', 'Entradas detallado', 'Inbound detail', 'derecha'),
(903, 9, 1, 903, 'principal.aspx?rpt=Orden%20de%20Salida%20Detallado', 'Salidas detallado', 'Outbound detail', 'derecha'),
(904, 9, 1, 904, 'ConsultaConcentrado.aspx', 'Concentrado de servicios', 'Service summary', 'derecha'),
(905, 9, 1, 905, 'FH_ConsultaScaneados.aspx', 'Escaneados', 'Scanned', 'derecha'),
(906, 9, 1, 906, 'FH_RptProducto.aspx', 'Productos', 'Products', 'derecha'),
(907, 9, 1, 907, 'FHL_Rpt_PedimentoAduana.aspx', 'Pedimentos', 'Customs entries', 'derecha'),
(10, 0, 0, 10, NULL, 'Facturación', 'Billing', NULL),
(1001, 10, 1, 1001, 'FH_FacturacionCab.aspx', 'Facturación', 'Billing', 'derecha'),
(1002, 10, 1, 1002, 'FH_FacturasCab.aspx', 'Facturas', 'Invoices', 'derecha'),
(1003, 10, 1, 1003, 'FH_Fac_CatTarifaServiciosCab.aspx', 'Tarifas', 'Rates', 'derecha'),
(1004, 10, 1, 1004, 'FH_Fac_Cat_Facturacion.aspx', 'Datos de facturación', 'Billing data', 'derecha');
-- Pages that work on a record chosen in another page open only from there, not from the menu (rows of earlier loads go):
-- a client's delivery places, the documents, pallets and printing of the distribution orders chosen in their list,
-- a kit's locations, the relocation of the order chosen in FH_OrdenReubicacionCab.
DELETE FROM fh_menu WHERE idMenu IN (108, 502, 504, 506, 603, 605);
INSERT IGNORE INTO fh_opcion (id_opcion, id_modulo, opc_nombre, opc_alias) SELECT id_opcion, 10, Me_Descripcion, me_url FROM fh_menu WHERE id_opcion IS NOT NULL;

-- The pages that check their controls through Sp_Seguridad, and their controls.
INSERT IGNORE INTO fh_modulo VALUES
(21, 'fh_apartado_aspx', 'Apartado', 1), (22, 'fh_disponible_aspx', 'Disponible', 1),
(23, 'fh_consultaordendet_aspx', 'Consulta de orden', 1), (24, 'fh_ordendistribucioncabedit_aspx', 'Orden de distribución', 1),
(25, 'fh_ordenentradacab_aspx', 'Órdenes de entrada', 1), (26, 'fh_ordenentradadetedit_aspx', 'Partida de entrada', 1),
(27, 'fh_ordensalidacab_aspx', 'Órdenes de salida', 1), (28, 'fh_ordensalidadetedit_aspx', 'Partida de salida', 1),
(29, 'fh_detalleincidencias_aspx', 'Consola de incidencias', 1);
INSERT IGNORE INTO fh_opcion (id_opcion, id_modulo, opc_nombre) VALUES
(2101,21,'Gr_Cabecera'), (2102,21,'Ed_Cantidad'), (2103,21,'imgAparta'), (2104,21,'ImgbuscaProd'), (2105,21,'Ed_Lote'), (2106,21,'Ed_Serie'),
(2201,22,'Gr_Cabecera'), (2202,22,'Ed_Cantidad'), (2203,22,'imgAparta'), (2204,22,'ImgbuscaProd'), (2205,22,'Ed_Lote'), (2206,22,'Ed_Serie'),
(2301,23,'Gr_Producto'), (2302,23,'Gr_Nota'), (2303,23,'txtNotas'), (2304,23,'grdDetalleGuia'), (2305,23,'imgPedidoPDF'),
(2401,24,'m_cboCteOrigen'), (2402,24,'m_cboCteDestino'), (2403,24,'m_cboEntregaDestino'), (2404,24,'m_cboEntregaOrigen'), (2405,24,'Ed_Cliente'),
(2406,24,'txtKmLongDistance'), (2407,24,'txtTicket'), (2408,24,'cmbTicket'), (2409,24,'ddlCedis'), (2410,24,'imgAgregaTicket'),
(2411,24,'imgMuestraTickets'), (2412,24,'txtIncidenciasSalida'), (2413,24,'imgRetiraTicket'), (2414,24,'cboEmpresaResponsable'),
(2415,24,'Ed_Orden'), (2416,24,'cmbProcedimiento'), (2417,24,'cboTransporte'), (2418,24,'txtHoraIncioCompromiso'), (2419,24,'txtHoraCita'),
(2420,24,'txtSolicita'), (2421,24,'cmbEstatus'), (2422,24,'chkMayorista'), (2423,24,'chkMinorista'), (2424,24,'cmbPrioridad'),
(2425,24,'txtReferencia'), (2426,24,'TxtPedido'), (2427,24,'txtIdClienteOrigen'), (2428,24,'txtClienteOrigen'), (2429,24,'imgBuscaClienteOrigen'),
(2430,24,'cboCteOrigen'), (2431,24,'ed_Contacto'), (2432,24,'lblIDEntregaLugarOrigen'), (2433,24,'txtEntregaLugarOrigen'),
(2434,24,'imgEntregaLugarOrigen'), (2435,24,'cmbLugarEntregaOrigen'), (2436,24,'txtCalle'), (2437,24,'txtColonia'), (2438,24,'txtCP'),
(2439,24,'txtEntidad'), (2440,24,'txtLocaForaneoOrigen'), (2441,24,'txtZonaEntrega'), (2442,24,'txtIdClienteDestino'), (2443,24,'txtClienteDestino'),
(2444,24,'imgBuscaClienteDestino'), (2445,24,'cmbClienteDestino'), (2446,24,'ed_ContactoDestino'), (2447,24,'txtIdLugarEntregaDestino'),
(2448,24,'txtLugarEntregaDestino'), (2449,24,'imgBuscaLugarEntregaDestino'), (2450,24,'cmbLugarEntregaDestino'), (2451,24,'txtCalleCteDestino'),
(2452,24,'txtColoniaCteDestino'), (2453,24,'txtCPDestino'), (2454,24,'txtEntidadDestino'), (2455,24,'txtLocaForaneoDest'),
(2456,24,'txtZonaDestino'), (2457,24,'txtAutorizaLongDistance'), (2458,24,'cboContactoCallCenter'), (2459,24,'cmbTipoEnvio'),
(2460,24,'cmbTipoServII'), (2461,24,'cboTipoServicio'), (2462,24,'cboUnidadMedida'), (2463,24,'cboUnidadMedidas'), (2464,24,'txtCantidad'),
(2465,24,'txtPiezas'), (2466,24,'txtPeso'), (2467,24,'txtLongitud'), (2468,24,'txtBultosFact'), (2469,24,'txtAlto'),
(2470,24,'chkRestriccionCamion'), (2471,24,'txtAncho'), (2472,24,'cmbTipoUnidad'), (2473,24,'chkMatPeligroso'), (2474,24,'ed_Guia'),
(2475,24,'chkImportacion'), (2476,24,'txtImportacion'), (2477,24,'chkExportacion'), (2478,24,'txtExportacion'), (2479,24,'txtIDClienteAFacturar'),
(2480,24,'txtClienteAFacturar'), (2481,24,'imgBuscaClienteAFacturar'), (2482,24,'cboSolicitud'), (2483,24,'cboServicioAdicional'),
(2484,24,'txtCantidadServAd'), (2485,24,'txtMonto'), (2486,24,'txtNoPersonas'), (2487,24,'imgAgregar'), (2488,24,'imgEliminaServAd'),
(2489,24,'grdServiciosAdicionales'), (2490,24,'cmbEstadoOrigen'), (2491,24,'cmbEstadoDestino'), (2492,24,'cboTipoServicioFacturacion'),
(2493,24,'Ed_Obs'), (2494,24,'imgGuarda'), (2495,24,'imgGuardaSinNotificar'), (2496,24,'imgRegistroTarifaFacDist'),
(2501,25,'Gr_Cabecera'), (2502,25,'imgRegresar'), (2503,25,'imgNuevo'), (2504,25,'imgEdit'), (2505,25,'imgPartidas'), (2506,25,'imgDocumentos'),
(2507,25,'imgEntradaInventario'), (2508,25,'imgCorreo'), (2509,25,'imgAfectaSinNotificacion'), (2510,25,'ImgFactura'), (2511,25,'ImgReporte'),
(2512,25,'img_ImprimeEtiquetas'), (2513,25,'imgBuscaOrden'), (2514,25,'Ed_BuscarOrden'), (2515,25,'cmbEstatus'), (2516,25,'imgMensaje'),
(2601,26,'Ed_KitProducto'), (2602,26,'ImgbuscaProd'), (2603,26,'cmbKitProducto'), (2604,26,'cmbEstatusDetalle'), (2605,26,'Ed_Cantidad'),
(2606,26,'imgGuarda'), (2607,26,'Ed_Job'), (2608,26,'Ed_Lote'), (2609,26,'Ed_Peso'), (2610,26,'Ed_KitSerie'), (2611,26,'cmbLocalizacion'),
(2612,26,'ImgKitbuscaProd'), (2613,26,'cmbProducto'), (2614,26,'Ed_Producto'), (2615,26,'Ed_Serie'), (2616,26,'Ed_Costo'), (2617,26,'chLote'),
(2618,26,'chSerie'), (2619,26,'Ed_Incidencia'), (2620,26,'Ed_Orden'), (2621,26,'Ed_SerieFabrica'), (2622,26,'ed_CantidadASN'), (2623,26,'Ed_Tarima'),
(2624,26,'chkPermiteDiferencia'), (2625,26,'imgCatProductos'), (2626,26,'imgBuscaTodoskit'), (2627,26,'cboPaisOrigen'), (2628,26,'cmbCosto'),
(2629,26,'imgLocDGI'), (2630,26,'cmbUnidadComercial'), (2631,26,'TxtAduana'), (2632,26,'txtSecuenciaFactura'), (2633,26,'txtNOM'),
(2634,26,'TxtPedimento'), (2635,26,'imgNuevo'), (2636,26,'chkCapturaContinua'), (2637,26,'imgAfectaEntrada'),
(2701,27,'imgRegresar'), (2702,27,'ImgReporte'), (2703,27,'ImgEnvia3a4'), (2704,27,'imgPickList'), (2705,27,'imgMensaje'), (2706,27,'imgNuevo'),
(2707,27,'imgEdit'), (2708,27,'imgPartidas'), (2709,27,'Gr_Cabecera'), (2710,27,'ImExcel'), (2711,27,'imgDocumentos'), (2712,27,'imgCargaPartidas'),
(2713,27,'imgPedidoPDF'), (2714,27,'imgSalidaInventario'), (2715,27,'Ed_BuscarOrden'), (2716,27,'cmbEstatus'), (2717,27,'imgBuscaOrden'),
(2718,27,'imgCorreo'),
(2801,28,'Ed_Cantidad'), (2802,28,'Ed_Serie'), (2803,28,'Ed_TipoCambio'), (2804,28,'Ed_Costo'), (2805,28,'Ed_Compra'), (2806,28,'Ed_Existencia'),
(2807,28,'Ed_Disponible'), (2808,28,'Ed_Apartado'), (2809,28,'Ed_PartidaApartado'), (2810,28,'imgGuarda'), (2811,28,'Ed_Producto'),
(2812,28,'ImgbuscaProd'), (2813,28,'imgCatProductos'), (2814,28,'cmbProducto'), (2815,28,'Ed_IdOrdenCompra'),
(2901,29,'grIncidencias'), (2902,29,'imgMuestraTodo'), (2903,29,'imgDetalle'), (2904,29,'IMG_Edit'), (2905,29,'IMG_BorraRMA'),
(2906,29,'imgGeneraPOD'), (2907,29,'imgGeneraOND'), (2908,29,'imgLlegadaSitio'), (2909,29,'imgRegistraAviso'), (2910,29,'imgBuscaOrden'),
(2911,29,'txtBusqueda'), (2912,29,'cboStatus'), (2913,29,'chkBuscaGuia');
UPDATE fh_opcion SET opc_alias = opc_nombre WHERE opc_alias IS NULL;

-- Role 1 may use every option; on FH_ConsultaOrdenDet admin's PDF button is shown.
INSERT IGNORE INTO fh_permiso (id_roll, id_opcion) SELECT 1, id_opcion FROM fh_opcion;
INSERT IGNORE INTO fh_personaexcept VALUES (1, 2305, 1, 'Visible');
