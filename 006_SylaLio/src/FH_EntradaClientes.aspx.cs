/*
 * Declares only the page's controls: a file upload, save, back and error-log buttons, labels, a
 * link and a checkbox. No event handlers are defined for them here.
 */
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using FlexCel.Report;
using FlexCel.Core;




namespace SylaLio
{
    public class FH_EntradaClientes : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected Label lbTitulo;
        protected FileUpload fuEntrada;
        protected ImageButton imgRegresa;
        protected ImageButton imgGuarda;
        protected Label lbMensaje;
        protected Label lblProductos;
        protected HyperLink hlnkArchivoProc;
        protected ImageButton imgMuestraError;
        protected CheckBox chkAfectaInventario;
    }
}
