/*
 * Writes the role-based side menu straight into the response with Response.Write. On the first
 * request it stores Pagina, Logo and Usuario from the query string in session and writes a header
 * with language links, date, logo, user name and logout text. On every request it lists the
 * top-level rows from ObtieneMenus. Under the row whose idMenu matches the session's idMenu it
 * nests MuestraSubMenus, which nests MuestraSubSubMenus for each of its rows. The session keys
 * idMenu, sRol, Entidad and lang and the field lsPagina are shared across these methods.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

namespace SylaLio
{
    public class fh_MenuPrincipal : System.Web.UI.Page
    {
        clsPersMenus oPers = new clsPersMenus();
        private String strHTML = "";
        private string strSQL = "";
        /// <summary>
        /// Replaced from Session["Pagina"] only on the first request; on postbacks it keeps "0",
        /// which is non-empty. Its emptiness decides whether pagina is added to links and whether
        /// the footer reads "Pruebas" or "Produccion".
        /// </summary>
        private string lsPagina="0";
        private string lang = "";
        private clsMensajes oMens = new clsMensajes();


        protected void Page_Load(object sender, EventArgs e)
        {
            // The flag links written below send ?lang=..., and query-string keys are looked up
            // without regard to case, so this stores the chosen language for later requests.
            if (Request.QueryString["Lang"] != null)
            {
                Session["Lang"] = Request.QueryString["Lang"];
            }
            // Response.Redirect ends the request, so nothing below runs without a server in
            // session.
            if (Session["sServidor"] == null)
                Response.Redirect("logout.aspx");
            // A server value in session is required before any menu query is made.
            oPers.Servidor = Session["sServidor"].ToString();
            // The idMenu query value is stored in session only when session has none yet.
            if (Session["idMenu"] == null)
                if (Request.QueryString["IdMenu"] != null)
                {
                    Session.Add("idMenu", Request.QueryString["idMenu"]);
                }
                else
                {
                    if(Request.QueryString["idMenu"]!=null)
                    {
                        Session.Add("idMenu", Request.QueryString["idMenu"]);
                    }

                }
         
            if (!this.Page.IsPostBack)
            {
                // On a first visit the query string must carry Pagina, because Trim on a missing
                // value throws.
                if(Session["Pagina"]==null)
                Session.Add("Pagina", Request.QueryString["Pagina"].Trim());
                lsPagina = Session["Pagina"].ToString().Trim(); 
                strHTML  = "<BODY bgcolor='#f3f3f3' >\n";
                strHTML += "<form  id='Menu' action='#' method='post'>\n";
                strHTML += "<table style='width: 226px; height: 28px' border='0' cellSpacing='0' cellPadding='0'>\n";
                strHTML+="<tr align='center'><td>";
                // The date uses the server's current culture long format.
                strHTML +="<a href='?lang=es-MX'><img border='0' src='images/Mexico.ico'></a></td><td><a href='?lang=en-US'><img border='0' src='images/United States.ico'></a></td><td><font face='tahoma' size='1' color='darkgray'>" + DateTime.Today.ToLongDateString() + "</font></td>"; 
                strHTML += "</tr></Table>";

                strHTML += "<div>\n";
                strHTML += "    <table style='width: 226px; height: 238px' background='images/encabezado.PNG' border='0' cellSpacing='0' cellPadding='0'>\n";
                strHTML += "<tr>\n";
                strHTML += "<td style='width: 47px'>\n";
                strHTML += "&nbsp;</td>\n";
                strHTML += "<td style='width: 147px'>\n";
                strHTML += "&nbsp;</td>\n";
                strHTML += "<td style='width: 99px'>\n";
                strHTML += "&nbsp;</td>\n";
                strHTML += "</tr>\n";
                strHTML += "<tr>\n";
                strHTML += "<td style='width: 47px'>\n";
                strHTML += "&nbsp;</td>\n";
                strHTML += "<td style='width: 147px'>\n";
                strHTML += "&nbsp;</td>\n";
                strHTML += "<td style='width: 99px'>\n";
                strHTML += "&nbsp;</td>\n";
                strHTML += "</tr>\n";
                strHTML += "<tr>\n";
                strHTML += "<td style='width: 47px'>\n";
                strHTML += "&nbsp;</td>\n";
                strHTML += "<td style='width: 147px'>\n";
                strHTML += "&nbsp;</td>\n";
                strHTML += "<td style='width: 99px'>\n";
                strHTML += "&nbsp;</td>\n";
                strHTML += "</tr>\n";
                strHTML += "<tr>\n";
                strHTML += "<td style='width: 47px'>\n";
                strHTML += "&nbsp;</td>\n";
                strHTML += "<td style='width: 147px'>\n";
                strHTML += "&nbsp;</td>\n";
                strHTML += "<td style='width: 99px'>\n";
                strHTML += "</td>\n";
                strHTML += "</tr>\n";
                strHTML += "<tr>\n";
                strHTML += "<td style='width: 47px; height: 44px;'>\n";
                strHTML += "&nbsp;</td>\n";
                strHTML += "<td style='width: 147px; height: 44px;'>\n";
                strHTML += "&nbsp;</td>\n";
                strHTML += "<td style='width: 99px; height: 44px;'>\n";
                strHTML += "</td>\n";
                strHTML += "</tr>\n";
                strHTML += "<tr>\n";
                strHTML += "<td style='width: 47px; height: 21px;'>\n";
                // Logo is taken from the query string once and then reused from session;
                // HtmlAttributeEncode keeps the value inside the src attribute.
                if(Session["Logo"]==null)
                    Session.Add("Logo", Request.QueryString["Logo"].Trim());
                strHTML +="<Img ID='imgLogo' src='images/" + HttpUtility.HtmlAttributeEncode(Session["Logo"].ToString().Trim()) + "' /></td>\n";
                strHTML += "<td style='width: 147px; height: 21px;'>\n";
                if (Session["Usuario"] == null)
                    Session.Add("Usuario", Request.QueryString["Usuario"].Trim());
                // Only exactly "en-US" gives English labels; any other value gives Spanish. A
                // missing key also gives Spanish, because Convert.ToString(null) returns "".
                if (Convert.ToString(Session["Lang"]) != "en-US")
                {
                    strHTML += "&nbsp;<Font face='Tahoma' Size=1>Usuario:</Font><font face='tahoma' size=1>" + HttpUtility.HtmlEncode(Session["Usuario"].ToString().Trim()) + "</font></td>\n";
                }
                else
                    strHTML += "&nbsp;<Font face='Tahoma' Size=1>User:</Font><font face='tahoma' size=1>" + HttpUtility.HtmlEncode(Session["Usuario"].ToString().Trim()) + "</font></td>\n";     
                strHTML += "<td style='width: 99px; height: 21px;'>\n";
                strHTML += "</td>\n";
                strHTML += "</tr>\n";
                strHTML += "<tr>\n";
                strHTML += "<td style='width: 47px; height: 5px;'>\n";
                strHTML += "</td>\n";
                strHTML += "<td style='width: 147px; height: 5px;'>\n";
                // This tag is sent to the browser as plain text; the page parser never sees text
                // passed to Response.Write.
                strHTML += "&nbsp;<asp:Label ID='lblCargo' runat='server' Text='Cargo:' Font-Names='Tahoma' Font-Size='X-Small'></asp:Label></td>\n\r";
                strHTML += "<td style='width: 99px; height: 5px;'>\n";
                strHTML += "</td>\n";
                strHTML += "</tr>\n";
                strHTML += "<tr>\n";
                strHTML += "<td style='width: 47px; height: 22px;'>\n";
                strHTML += "</td>\n";
                strHTML += "<td style='width: 147px; height: 22px;'>\n";
                strHTML+="<a href='logout.asp' target='_top'>\n";
                if (Convert.ToString(Session["Lang"]) != "en-US")
                {
                    strHTML += "<Font Size=1>Terminar Sesion</Font></td>\n";
                }
                else
                    strHTML += "<Font Size=1>Logout</Font></td>\n";   
                strHTML += "<td style='width: 99px; height: 22px;'>\n";
                strHTML += "</td>\n";
                strHTML += "</tr>\n";
                strHTML += "</table>\n";
                strHTML += "<TABLE style='WIDTH: 232px; HEIGHT: 128px' cellSpacing='0' cellPadding='0' width='232'\n";
                strHTML += "border='0'>\n";
                strHTML += "<TR>\n";
                strHTML += "<TD bgColor='silver'><IMG style='LEFT: 1px; TOP: 0px' height=3 alt  ='' src='images/barra1gris.PNG' width=232 ></TD>\n";
                strHTML += "<TD><IMG alt='' src='images/esqMenudergris.PNG'></TD>\n";
                strHTML += "</TR>\n";
                strHTML += "\t<TR background='images/cuerpo_menu.png' height='125'>\n";
                strHTML += "\t\t<TD align='left' bgcolor='white'><div><ul id='dos'>\n";
                 // The header HTML and this block end inside the open <ul id='dos'>, so the list
                 // items written below land in it. On postbacks this whole block is skipped.
                 Response.Write(oPers.EncabezadoHTML());
                 Response.Write(strHTML);
            }

            if (Session["lang"] != null)
                lang = Session["lang"].ToString().Trim();
            // Session["sRol"] must be set; the same role is passed into every link built below.
            DataSet dsMenus = oPers.ObtieneMenus(Session["sRol"].ToString(), lang);
            if (dsMenus.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in dsMenus.Tables[0].Rows)
                {
                    if (dr["idMenu"] != DBNull.Value)
                    {
                        if (dr["me_url"] != DBNull.Value)
                        {
                            // A row with a URL and idMenu other than "0" links to adm.aspx with
                            // the role and Pagina, for example op=3&Pagina=abc. A row with idMenu
                            // "0" links straight to Me_url in its target frame.
                            if (dr["idMenu"].ToString() != "0")
                            {
                                Response.Write("<li><a href="
                                + "adm.aspx?op=" + Session["sRol"].ToString() +  "&Pagina=" + ParametroUrl(lsPagina) + ">&nbsp<img src='"
                                + dr["Me_imagen"].ToString().Trim() + "' border=0>&nbsp "
                                + dr["Me_descripcion"].ToString().Trim() + "</a>\n");
                            }
                            else
                                Response.Write("<li><a href="+dr["Me_url"].ToString().Trim()
                                    + " target='" + dr["me_FrameDestino"].ToString()
                                + "'>&nbsp<img src='" + dr["Me_imagen"].ToString().Trim()
                                + "' border=0>&nbsp " + dr["Me_descripcion"].ToString().Trim() + "</a>\n");                           
                        }
                        else
                        {
                            // A row with an id but no URL reloads this page with its idMenu and
                            // role selected, adding pagina only when lsPagina is non-empty.
                            if(lsPagina.Trim().Length>0)
                            Response.Write("<li><a href='?idMenu=" + dr["idMenu"].ToString().Trim()
                            +"&Rol="+Session["sRol"].ToString()+"&pagina="+ParametroUrl(lsPagina)+"'>&nbsp<img src='"
                            + dr["Me_imagen"].ToString().Trim() + "' border=0>&nbsp "+ dr["Me_descripcion"].ToString().Trim() + "</a>\n");
                            else
                            Response.Write("<li><a href='?idMenu=" + dr["idMenu"].ToString().Trim()
                            +"&Rol="+Session["sRol"].ToString()+"'>&nbsp<img src='"
                            + dr["Me_imagen"].ToString().Trim() + "' border=0>&nbsp "+ dr["Me_descripcion"].ToString().Trim() + "</a>\n");
                        }
                        // Remembers the selected menu the first time an idMenu arrives in the
                        // query string.
                        if (Session["idMenu"] == null)
                        {
                            if (Request.QueryString["idMenu"] != null)
                            {
                                Session.Add("idMenu", Request.QueryString["idMenu"].Trim());
                            }

                        }
                    }
                    else
                        Response.Write("<li><a href='?idMenu=" + dr["idMenu"].ToString().Trim()
                        + "&Rol="+Session["sRol"].ToString()
                        + "&Pagina="+ParametroUrl(lsPagina)+"'>&nbsp "
                        + dr["Me_descripcion"].ToString().Trim()
                        +"</a>\n");
                        // This block runs for every row, because the else above controls only the
                        // single Response.Write.
                        String editp = "0";
                        // If both session and query string hold idMenu, the query value replaces
                        // the session one and becomes editp. If only session holds it, editp stays
                        // "0" and no submenu opens.
                        if (Session["idMenu"] != null)
                        {
                            if (Request.QueryString["idMenu"] != null)
                            {
                                Session["idMenu"] = Request.QueryString["idMenu"];
                                editp = Session["idMenu"].ToString();
                            }

                        }
                        else
                        {
                            // If session lacks idMenu, editp takes the query value when present.
                            // Otherwise session gets "0", so the Parse and comparison below have a
                            // value.
                            if (Request.QueryString["idMenu"] != null)
                                editp = Request.QueryString["idMenu"];
                            else
                                if (Request.QueryString["idMenu"] != null)
                                {
                                    editp = Request.QueryString["idMenu"];
                                    Session.Add("idMenu", Request.QueryString["idMenu"]);
                                }
                                else
                                    Session.Add("idMenu", "0");
                        }
                        // Int32.Parse throws when the idMenu value is not numeric. For example,
                        // ?idMenu=5 sets session idMenu to "5" and editp to 5, so submenus are
                        // written only under the row whose idMenu is "5".
                        if ((Int32.Parse(editp) > 0) && (Session["idMenu"].ToString() == dr["idMenu"].ToString()))
                            MuestraSubMenus(lang);
                    Response.Write("</li>\n");
                }
            }
            Response.Write("\t</ul>\n");
            Response.Write("</div>\n");
            Response.Write("</TD>\n");
            Response.Write("\t\t\t<TD bgcolor='#dcdcdc'>&nbsp;</TD>\n");
            Response.Write("\t\t</TR>\n");
            Response.Write("\t\t<tr>\n");
            Response.Write("\t\t\t<td bgcolor='#dcdcdc'><IMG height=3 alt='' src='images/barra1gris.PNG' width=226></td>\n");
            Response.Write("\t\t\t<td><IMG alt='' src='images/EsqBajoMenuder.PNG'></td>\n");
            Response.Write("\t\t</tr>\n");
            Response.Write("\t\t<tr><td><font size=1 color=gainsboro>\n");
            // The footer depends on lsPagina being non-empty, which includes its initial "0".
            if (lsPagina.Trim().Length > 0)
            Response.Write("Pruebas");
            else
            Response.Write("Produccion");
            Response.Write("</td></tr>\n");
            Response.Write("</TABLE>\n");
            Response.Write("</form>\n");
            Response.Write("</body>\n");
            Response.Write("</html>\n");

        }

        /// <summary>
        /// Encodes the value for the URL first, then for the HTML attribute, so "a b&amp;c" becomes
        /// "a+b%26c".
        /// </summary>
        private static string ParametroUrl(string valor)
        {
            return HttpUtility.HtmlAttributeEncode(HttpUtility.UrlEncode(valor));
        }

        #region MuestraSubSubMenu
        /// <summary>
        /// Entidad is copied from session before the query, and every row is wrapped in its own
        /// &lt;ul&gt;. Links always open in the 'derecha' frame, and pagina is appended with
        /// '&amp;' only for rows that have an image.
        /// </summary>
        private void MuestraSubSubMenus(String IdSubMenu, String Roll,String Idioma)
        {
            oPers.Entidad = Session["Entidad"].ToString();
            DataSet dsSubSubMenus = oPers.ObtieneSubSubMenus(IdSubMenu, Roll, Idioma);
            if (dsSubSubMenus.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in dsSubSubMenus.Tables[0].Rows)
                {
                    Response.Write("<ul>\n");
                    if (dr["me_imagen"] != DBNull.Value)
                    {
                        if(lsPagina.Trim().Length>0)
                        Response.Write("<li><a href='" + dr["Me_url"].ToString().Trim() + "&pagina="+ParametroUrl(lsPagina)+"' target='derecha'><img src='"
                        + dr["Me_imagen"].ToString().Trim() + "' border='0' >&nbsp " + dr["Me_descripcion"].ToString().Trim() + " </a></li>\n");
                        else
                        Response.Write("<li><a href='" + dr["Me_url"].ToString().Trim() + "' target='derecha'><img src='"
                        + dr["Me_imagen"].ToString().Trim() + "' border='0' >&nbsp " + dr["Me_descripcion"].ToString().Trim() + " </a></li>\n");
                    }
                    else
                        Response.Write("<li><a href='" + dr["Me_url"].ToString().Trim() + "' target='derecha'>&nbsp "
                      + dr["Me_descripcion"].ToString().Trim() + " </a></li>");
                    Response.Write("</ul>\n");
                }
            }
        }

        #endregion


        #region MuestraSubMenu
        /// <summary>
        /// Submenus come from the session's idMenu and sRol in the given language. Every row, with
        /// or without a URL, gets its own &lt;ul&gt; and then its sub-submenus.
        /// </summary>
        private void MuestraSubMenus(String Idioma)
        {
             oPers.Entidad = Session["Entidad"].ToString();
             DataSet dsSubMenus = oPers.ObtieneSubMenus(Session["idMenu"].ToString(), Session["sRol"].ToString(), Idioma);
            if (dsSubMenus.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in dsSubMenus.Tables[0].Rows)
                {
                    Response.Write("<ul>\n");
                            if (dr["me_url"] != DBNull.Value)
                            {
                                if (dr["me_imagen"] != DBNull.Value)
                                {
                                    // A row's own target frame is used when present, otherwise
                                    // 'derecha'. Here pagina is appended with '?', not '&'.
                                    if (dr["me_framedestino"] != DBNull.Value)
                                        if(lsPagina.Trim().Length>0)
                                        Response.Write("<li><a href='" + dr["me_url"].ToString().Trim() 
                                        + "?pagina="+ParametroUrl(lsPagina)+"' target='" 
                                        + dr["me_framedestino"].ToString().Trim() + "'>&nbsp<img src='" 
                                        + dr["me_imagen"].ToString().Trim() + "' border='0' >&nbsp " 
                                        + dr["Me_descripcion"].ToString().Trim() + " </a></li>\n");
                                        else
                                        Response.Write("<li><a href='" + dr["me_url"].ToString().Trim()
                                        + "' target='" + dr["me_framedestino"].ToString().Trim() + "'>&nbsp<img src='"
                                        + dr["me_imagen"].ToString().Trim() + "' border='0' >&nbsp "
                                        + dr["Me_descripcion"].ToString().Trim() + " </a></li>\n");
                                    else
                                        Response.Write("<li><a href='" + dr["me_url"].ToString().Trim() + "' target='derecha'>&nbsp<img src='"
                                            + dr["me_imagen"].ToString().Trim() + "' border='0' >&nbsp "
                                            + dr["Me_descripcion"].ToString().Trim() + " </a></li>\n");
                                }
                                else
                                    Response.Write("<li><a href='" + dr["me_url"].ToString().Trim() + "' target='derecha'>&nbsp "
                                        + dr["Me_descripcion"].ToString().Trim() + " </a></li>\n");
                            }
                            else
                                if (dr["me_imagen"] != DBNull.Value)
                                {
                                    // Rows without a URL get a '#' link, so they only show text
                                    // and image.
                                    Response.Write("<li><a href='#'>&nbsp<img src='" + dr["me_imagen"].ToString().Trim()
                                        + "' border='0' target='derecha'>&nbsp "
                                        + dr["Me_descripcion"].ToString().Trim() + " </a></li>");
                                }
                                else
                                {
                                 Response.Write("<li><a href='#'>&nbsp " + dr["Me_descripcion"].ToString().Trim() + " </a></li>");
                                }
                            // The sub-submenu language comes from Session["lang"], not from the
                            // Idioma parameter; Convert.ToString turns a missing key into "".
                            MuestraSubSubMenus(dr["idmenu"].ToString(), Session["sRol"].ToString().Trim(),Convert.ToString(Session["lang"]).Trim());
                    Response.Write("</ul>\n");
                }
            }
        }
        #endregion
    }
}
