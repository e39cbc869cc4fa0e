-- Inbound and purchase orders: the FH_GESTION catalogs and procedures their pages read (statuses,
-- procedures, currencies, incoterms, customs offices, countries, posting messages, tickets, mail
-- recipients), FHL's shipping types and units, and Calranex's status-service procedures.
SET NAMES utf8mb4;
SET SESSION sql_mode = 'STRICT_TRANS_TABLES,NO_ENGINE_SUBSTITUTION,NO_BACKSLASH_ESCAPES';
CREATE DATABASE IF NOT EXISTS FH_GESTION;
CREATE DATABASE IF NOT EXISTS FHL;
CREATE DATABASE IF NOT EXISTS FH_CALRANEX;

-- FH_GESTION ----------------------------------------------------------------------------------------

ALTER TABLE FH_GESTION.fh_persona ADD COLUMN IF NOT EXISTS per_correo VARCHAR(200) NULL;

CREATE TABLE IF NOT EXISTS FH_GESTION.fh_estatus (
  id_estatus int NOT NULL PRIMARY KEY,
  Est_Nombre varchar(100) NOT NULL,
  Est_Nombre_ES_US varchar(100) NULL,
  est_tipo int NOT NULL DEFAULT 1,
  id_persona int NULL
);
-- pro_tipo: S service, D distribution, E inbound.
CREATE TABLE IF NOT EXISTS FH_GESTION.fh_procedimiento (
  Id_Procedimiento int NOT NULL PRIMARY KEY,
  Pro_Nombre varchar(100) NOT NULL,
  Pro_Tipo char(1) NOT NULL DEFAULT 'S'
);
ALTER TABLE FH_GESTION.fh_procedimiento ADD COLUMN IF NOT EXISTS Pro_Nombre_en_us varchar(100) NULL;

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
