-- Inventory pages: the menu entries of the framed pages open their framesets; days the relocation list shows.
SET NAMES utf8mb4;
CREATE DATABASE IF NOT EXISTS FH_GESTION;

UPDATE FH_GESTION.fh_menu SET me_url = 'FH_ConsultaInventarioFrames.asp' WHERE idMenu = 601;
UPDATE FH_GESTION.fh_menu SET me_url = 'fh_InventarioFrames.asp' WHERE idMenu = 602;
UPDATE FH_GESTION.fh_menu SET me_url = 'FH_OrdenEntradaDisponibleFrames.asp' WHERE idMenu = 302;
-- FH_Reubicacion works on the relocation order chosen in FH_OrdenReubicacionCab (entry 604), so it has no entry of its own.
DELETE FROM FH_GESTION.fh_menu WHERE idMenu = 605;

INSERT INTO FH_GESTION.fh_gestionparametro (id_persona, pag_parametro, pag_valor)
SELECT NULL, 'ID_Dias_FiltroOrdenSalida', '30' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM FH_GESTION.fh_gestionparametro g WHERE g.pag_parametro = 'ID_Dias_FiltroOrdenSalida');
