-- Where the code finds the stand-ins of its mail server and partners (stubs/Smtp, stubs/Partners).
SET NAMES utf8mb4;
CREATE DATABASE IF NOT EXISTS FH_GESTION;

-- Mail: the SMTP stand-in on 127.0.0.1:2525.
INSERT INTO FH_GESTION.fh_gestionparametro (id_persona, pag_parametro, pag_valor)
SELECT v.p, v.n, v.v FROM (
  SELECT 2 p, 'ID_ServidorCorreoSMTP' n, '127.0.0.1' v UNION ALL
  SELECT 173, 'ID_ServidorCorreoSMTP', '127.0.0.1') v
WHERE NOT EXISTS (SELECT 1 FROM FH_GESTION.fh_gestionparametro g WHERE g.pag_parametro = v.n AND g.id_persona = v.p);

DELIMITER $$
CREATE PROCEDURE IF NOT EXISTS FH_GESTION.sp_MELVIFEN_ParametrosCorreo()
BEGIN
  SELECT '127.0.0.1' AS Servidor, 2525 AS PuertoSMTP, 'avisos@localhost' AS Usuario, '' AS Password,
         'avisos@localhost' AS UsuarioMensaje;
END$$
DELIMITER ;

-- Calranex's DGI disposition service (stubs/Partners/CalranexDGI.ashx), read by parameter name alone.
INSERT INTO FH_GESTION.fh_gestionparametro (id_persona, pag_parametro, pag_valor)
SELECT v.p, v.n, v.v FROM (
  SELECT 173 p, 'ID_URL_DGI_CALRANEX_WEBSERVICE' n, 'http://127.0.0.1:8080/stubs/CalranexDGI.ashx' v UNION ALL
  SELECT 173, 'ID_USR_WEBSERVICE_CALRANEX', 'fhl' UNION ALL
  SELECT 173, 'ID_PWD_USR_WEBSERVICE_CALRANEX', 'fhl') v
WHERE NOT EXISTS (SELECT 1 FROM FH_GESTION.fh_gestionparametro g WHERE g.pag_parametro = v.n);
