namespace SylaLio
{
    public partial class FHL_Cat_PersonaTelefonoCab
    {
        protected System.Web.UI.HtmlControls.HtmlInputImage imgPartidas;
        protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.ScriptManager ScriptManager1;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected System.Web.UI.WebControls.Label LblTitulo;
        protected System.Web.UI.WebControls.DataGrid DGPersonaTel;
        protected System.Web.UI.WebControls.Label LblSubT2;
        protected System.Web.UI.WebControls.Label LblIdPersona;
        protected System.Web.UI.WebControls.TextBox TxtIdPersona;
        protected System.Web.UI.WebControls.Label LblIMEI;
        protected System.Web.UI.WebControls.TextBox TxtIMEI;
        protected System.Web.UI.WebControls.Label LblSerieChip;
        protected System.Web.UI.WebControls.TextBox TxtSerieChip;
        protected System.Web.UI.WebControls.Label LblDN;
        protected System.Web.UI.WebControls.TextBox TxtDN;
        protected System.Web.UI.WebControls.Label LblMC;
        protected System.Web.UI.WebControls.TextBox TxtMC;
        protected System.Web.UI.WebControls.Label LblDescripcion;
        protected System.Web.UI.WebControls.TextBox TxtDescripcion;
        protected System.Web.UI.WebControls.Label LblPlanGPRS;
        protected System.Web.UI.WebControls.TextBox TxtPlanGPRS;
        protected System.Web.UI.WebControls.Label LblPlanTarifa;
        protected System.Web.UI.WebControls.TextBox TxtPlanTarifa;
        protected System.Web.UI.WebControls.Label LblPlazo;
        protected System.Web.UI.WebControls.TextBox TxtPlazo;
        protected System.Web.UI.WebControls.Label LblFechaEntregado;
        protected System.Web.UI.WebControls.TextBox TxtFechaEntregado;
        protected System.Web.UI.WebControls.ImageButton ImgBtnEnt;
        protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected AjaxControlToolkit.MaskedEditExtender MaskedEditExtender1;
        protected System.Web.UI.WebControls.Label LblFechaActivacion;
        protected System.Web.UI.WebControls.TextBox TxtFechaActivacion;
        protected System.Web.UI.WebControls.ImageButton ImgBtnAct;
        protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
        protected AjaxControlToolkit.MaskedEditExtender MaskedEditExtender2;
        protected System.Web.UI.WebControls.Label LblFechaVerificacion;
        protected System.Web.UI.WebControls.TextBox TxtFechaVerificacion;
        protected System.Web.UI.WebControls.ImageButton ImgBtnVer;
        protected AjaxControlToolkit.CalendarExtender CalendarExtender3;
        protected AjaxControlToolkit.MaskedEditExtender MaskedEditExtender3;
        protected System.Web.UI.WebControls.Label LblEstatus;
        protected System.Web.UI.WebControls.DropDownList DDLEstatus;
        protected System.Web.UI.WebControls.Label LblComentario;
        protected System.Web.UI.WebControls.TextBox TxtComentario;
        protected System.Web.UI.WebControls.Label LblFechaActualiza;
        protected System.Web.UI.WebControls.TextBox TxtFechaActualiza;
        protected AjaxControlToolkit.MaskedEditExtender MaskedEditExtender4;
        protected System.Web.UI.WebControls.Label LblFechaRegistro;
        protected System.Web.UI.WebControls.TextBox TxtFechaRegistro;
        protected AjaxControlToolkit.MaskedEditExtender MaskedEditExtender5;
        protected System.Web.UI.WebControls.ImageButton ImgRegresar;
        protected System.Web.UI.WebControls.ImageButton ImgNuevo;
        protected System.Web.UI.WebControls.ImageButton ImgGuardar;
    }
}
