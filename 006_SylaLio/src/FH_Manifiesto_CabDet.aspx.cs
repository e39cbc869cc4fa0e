/*
 * Shows the header data of one manifest in text boxes. On the first request it copies connection
 * values from session into oPers and builds one SQL statement joining the manifest with its
 * people, zone, vehicle type and transport unit. The statement is filtered by the manifest id kept
 * in session, and the first returned row is copied into the page's boxes.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace SylaLio
{
    public class FH_Manifiesto_CabDet : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected Label lbTitulo;
        protected Label lbManifiesto;
        protected Label lbMan;
        protected TextBox txtManifiesto;
        protected Label lbOperador;
        protected TextBox txtOperador;
        protected Label lbAuxiliar;
        protected TextBox txtAuxiliar;
        protected Label lbReferencia;
        protected TextBox txtReferencia;
        protected Label lbZonaCliente;
        protected TextBox txtZonaCliente;
        protected Label lbVehiculo;
        protected TextBox txtVehiculo;
        protected Label lblFechaEmbarque;
        protected TextBox txtFechaEmbarque;
        protected Label lblTipoEnvio;
        protected TextBox txtTipoEnvio;
        protected Label lblZona;
        protected TextBox txtZona;
        protected Label lblNumEco;
        protected TextBox txtNumEco;

        /// <summary>
        /// Filled from session on every request in Page_Load.
        /// </summary>
        string lsServidor = "", lsBase="", lsIdPersona ="", lsEntidad="";
        clsPersLorraVio oPers = new clsPersLorraVio();
        protected void Page_Load(object sender, EventArgs e)
        {
            // Variable de sesion 
            lsServidor = Session["sServidor"].ToString();
            lsBase = Session["sBase"].ToString();
            lsIdPersona = Session["Id_persona"].ToString();
            lsEntidad = Session["Entidad"].ToString();
            // Server and database must be set on oPers before LLenaObjetos runs its query.
            oPers.Servidor = lsServidor;
            oPers.DataBase = lsBase;
            // On postbacks the boxes keep their text through ASP.NET state, so the query runs only
            // once.
            if (!IsPostBack)
            {
                LLenaObjetos();

            }
        }

        private void LLenaObjetos()
        {
            // Operator, zone and vehicle type use inner joins, so a manifest missing any of them
            // returns no row. Each person name is nombre + ' ' + paterno + ' ' + materno with NULL
            // parts made '', so a missing auxiliar gives two spaces. Style 103 formats the date as
            // dd/mm/yyyy. id_tipoenvio 1 gives 'Local'; any other value, NULL included, gives
            // 'Foraneo'.
            oPers.Sentencia = "select id_manifiesto manifiesto,ma_referencia referencia,isnull(rtrim(op.Per_nombre),'')+' '+isnull(rtrim(op.per_Paterno),'')+' '+isnull(rtrim(op.per_Materno),'') operador, "
                + "isnull(rtrim(aux.Per_nombre),'')+' '+isnull(rtrim(aux.per_Paterno),'')+' '+isnull(rtrim(aux.per_Materno),'') auxiliar, "
                + "isnull(rtrim(mon.Per_nombre),'')+' '+isnull(rtrim(mon.per_Paterno),'')+' '+isnull(rtrim(mon.per_Materno),'') montacarguista,ma_zonacliente, "
                + "zo.descripcion zona,convert(char(20),ma_fechaEmbarque,103) entrega, "
                + "case when id_tipoenvio =1 then 'Local' "
                +  "else 'Foraneo' "
               + "end tipo,tv_descripcion,unt_noEconomico "
               + "from fhl..fh_manifiesto man with(nolock) "
               + "inner join fh_gestion..fh_persona op with(nolock)on op.id_persona=man.id_personaOperador "
               + "left join fh_gestion..fh_persona mon with(nolock)on mon.id_persona=man.id_montacarguista "
               + "left join fh_gestion..fh_persona aux with(nolock)on aux.id_persona=man.id_auxiliar "
               + "inner join fhl..zona zo with(nolock)on zo.zona=man.id_zona "
               + "inner join fhl..fh_tipovehiculo ve with(nolock)on ve.id_tipovehiculo=man.id_unidadTransporte "
               + "left join  fhl..fh_transporteunidad tu with(nolock)on tu.id_tipovehiculo=ve.id_tipovehiculo and tu.id_unidadtransporte=man.id_transunid ";
               long idManifiesto;
               // When the session value is not a number, TryParse leaves 0 and the filter becomes
               // id_manifiesto=0. Only the parsed long enters the SQL text.
               long.TryParse(Session["id_manifiesto"].ToString(), out idManifiesto);
               oPers.Sentencia+="where \tid_manifiesto="+idManifiesto.ToString();
                DataSet dsManifiesto = oPers.BuscaInfo();
            // Only the first row is used; with no rows the boxes keep their markup defaults.
            if(dsManifiesto.Tables[0].Rows.Count>0)
            {
                txtManifiesto.Text = dsManifiesto.Tables[0].Rows[0]["manifiesto"].ToString();
                txtReferencia.Text = dsManifiesto.Tables[0].Rows[0]["referencia"].ToString();
                txtOperador.Text = dsManifiesto.Tables[0].Rows[0]["operador"].ToString();
                txtAuxiliar.Text = dsManifiesto.Tables[0].Rows[0]["auxiliar"].ToString();
                txtZonaCliente.Text = dsManifiesto.Tables[0].Rows[0]["ma_zonacliente"].ToString();
                txtVehiculo.Text = dsManifiesto.Tables[0].Rows[0]["tv_descripcion"].ToString();
                txtTipoEnvio.Text = dsManifiesto.Tables[0].Rows[0]["tipo"].ToString();
                txtFechaEmbarque.Text = dsManifiesto.Tables[0].Rows[0]["entrega"].ToString();
                txtZona.Text = dsManifiesto.Tables[0].Rows[0]["zona"].ToString();
                txtNumEco.Text = dsManifiesto.Tables[0].Rows[0]["unt_noEconomico"].ToString();
 
            }
        }
    }
}
