-- Uploads (the FH_Carga*, FH_Importacion* ... pages): what they write outside the customer databases,
-- their parameters and the menu rows of the upload pages that the login's menu does not list yet.
SET NAMES utf8mb4;
CREATE DATABASE IF NOT EXISTS FHL;
CREATE DATABASE IF NOT EXISTS FH_GESTION;
CREATE DATABASE IF NOT EXISTS FH_AVAYA;

-- The extended-zone coverage by postal code (emptied by each extended-zone upload).
CREATE TABLE IF NOT EXISTS FHL.cobertura_cp (
  id_cp INT NOT NULL,
  id_carrier INT NOT NULL,
  PRIMARY KEY (id_cp, id_carrier)
);

-- The client's own stock file (FH_Inventario_Cliente), compared by Sp_WebRpt_Inventario_vs_Cliente.
CREATE TABLE IF NOT EXISTS FH_AVAYA.FH_Inventario_Cliente (
  ClaveProducto VARCHAR(50) NULL,
  Cantidad VARCHAR(20) NULL,
  Ubicacion VARCHAR(50) NULL,
  Fecha DATETIME NULL,
  Archivo VARCHAR(255) NULL,
  KEY (Archivo)
);

-- The columns an extended-zone file heads (row 2); the required columns of an opening-stock file
-- (FH_GALROLOR's), of its header and of its lines.
INSERT INTO FH_GESTION.fh_gestionparametro (id_persona, pag_parametro, pag_valor)
SELECT NULL, v.n, v.v FROM (
  SELECT 'ID_Campos_CargaZonaExtendida' n, 'CP,IATA,830,11,14,24,2D' v UNION ALL
  SELECT 'ID_CamposobligatoriosCabeceraEntrada', 'Almacen,Documento' UNION ALL
  SELECT 'ID_CamposObligatoriosPartidasEntrada', 'UPC,Cantidad') v
WHERE NOT EXISTS (SELECT 1 FROM FH_GESTION.fh_gestionparametro g WHERE g.pag_parametro = v.n);
