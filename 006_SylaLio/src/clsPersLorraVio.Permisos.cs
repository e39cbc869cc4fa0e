/*
 * Applies role- and person-based permissions to ASP.NET Web Forms pages and offers two small page
 * helpers. Every permission method puts its query text in the shared Sentencia member, calls
 * BuscaInfo and reads the first table of the returned DataSet. The page-level methods work in two
 * passes. They first disable or hide the direct children of the page's main container, then
 * re-enable or show only the controls named in the returned rows, so that order must be kept. The
 * first Permisos overload sets the Leer, Guardar and Ver flags instead of touching controls.
 * ShowMessage raises a browser alert, and GetHeader reads grid column captions from page-local
 * resource files.
 */
using System;
using System.Data;

using System.IO.Compression;
using System.Drawing.Drawing2D;


using System.Xml.Serialization;
using System.Text;
using System.CodeDom.Compiler;
using System.Security.Cryptography;

using System.Net.Mail;
using System.Net.Mime;


namespace SylaLio
	{
	    public partial class clsPersLorraVio
	    {
	        /// <summary>
	        /// Sets the Leer, Guardar and Ver flags for one role and one option, using only the
	        /// first row that sp_webPermisos returns. No controls are changed, so callers read the
	        /// three flags after this returns.
	        /// </summary>
	        public void Permisos(string sRol, string sOpcion)
	        {
	            // Overwrites Sentencia, so any query text left there by an earlier call is
	            // replaced. The procedure gets exactly two arguments: role, then option.
	            Sentencia = "Exec fh_gestion..sp_webPermisos " + Literal(sRol) + "," + Literal(sOpcion);
	            DataSet dsName = BuscaInfo();
	            // With zero rows the else branch runs, so an unknown role/option pair means no
	            // access.
	            if (dsName.Tables[0].Rows.Count > 0)
	            {
	                // A flag is true only for the exact uppercase value "S". "s", "N", an empty
	                // string and a DBNull value (whose ToString is "") all give false.
	                Leer = dsName.Tables[0].Rows[0]["Per_Lectura"].ToString() == "S" ? true : false;
	                Guardar = dsName.Tables[0].Rows[0]["Per_Escritura"].ToString() == "S" ? true : false;
	                Ver = dsName.Tables[0].Rows[0]["Per_Visible"].ToString() == "S" ? true : false;

	            }
	            else
	            {
	                // All three flags are reset to false, so values left from an earlier call
	                // never survive a lookup that finds nothing.
	                Leer = false;
	                Guardar = false;
	                Ver = false;
	            }
	            dsName = null;

	        }

	        /// <summary>
	        /// Shows msgtext in a JavaScript alert when the page loads, by registering a startup
	        /// script block on oPage.
	        /// </summary>
	        public void ShowMessage(string msgtext, System.Web.UI.Page oPage)
	        {

	            // Only the two-character pairs "\r\n" and "\n\r" become spaces; a lone \r or \n is
	            // left in place. Example: "Error\r\nO'Brien" becomes "Error O'Brien" here and
	            // "Error O-Brien" after the quote replacement below.
	            msgtext = msgtext.Replace("\n\r", " ").Replace("\r\n", " ");
	            string strScript;
	            strScript = "<script language='JavaScript'>";
	            // Apostrophes become hyphens because the text is placed inside a single-quoted
	            // JavaScript string literal.
	            strScript += "window.alert('" + msgtext.Replace("'", "-") + "');";
	            strScript += "</script>";
	            // The script is registered under the fixed key "showmessage", and a page keeps
	            // only the first script registered with a given key, so only the first message of
	            // a request is shown.
	            oPage.RegisterStartupScript("showmessage", strScript);
	        }

	        /// <summary>
	        /// Applies per-person security to a page. It disables or hides the direct children of
	        /// the main container, then re-enables or re-shows each control named in the rows
	        /// returned by Sp_Seguridad for this role, entity, person and page.
	        /// </summary>
	        public void PermisosxPersonaPR(System.Web.UI.Page oPage, string sRol, string IDEntidad, string Id_Persona)
	        {
	            DataSet dsName;
	            System.Web.UI.ControlCollection ctrC;
	            System.Web.UI.Control ctrg;
	            string StrConsulta;
	            // The page name comes from the compiled page type. For example,
	            // "ASP.fh_clientes_aspx" becomes "fh_clientes_aspx" and is sent as the fourth
	            // argument.
	            StrConsulta = "fh_gestion..Sp_Seguridad " + Literal(sRol) + "," + Literal(IDEntidad) + "," + Literal(Id_Persona) + "," + Literal(oPage.ToString().Replace("ASP.", ""));
	            Sentencia = StrConsulta;
	            dsName = BuscaInfo();
	            ctrC = null;
	            // When the page has more than one top-level control, the second one (index 1) is
	            // the container. Otherwise the first one is used.
	            if (oPage.Controls.Count > 1)
	            {
	                ctrC = oPage.Controls[1].Controls;
	            }
	            else
	                ctrC = oPage.Controls[0].Controls;
	            // Only the direct children of the container are visited here, so nested controls
	            // keep their state. The is checks also match subclasses of each control type.
	            foreach (System.Web.UI.Control c in ctrC)
	            {
	                if (c.ID != null)
	                    Console.Write(c.ID.Trim());
	                // Image buttons are hidden instead of disabled. The one whose ID is
	                // imgRegresa, compared case-insensitively, is never hidden.
	                if (c is System.Web.UI.WebControls.ImageButton && c.ID.ToUpper() != "imgRegresa".ToUpper())
	                {
	                    ((System.Web.UI.WebControls.ImageButton)c).Visible = false;
	                }
	                if (c is System.Web.UI.WebControls.TextBox)
	                {
	                    ((System.Web.UI.WebControls.TextBox)c).Enabled = false;
	                }
	                if (c is System.Web.UI.WebControls.DropDownList)
	                {
	                    ((System.Web.UI.WebControls.DropDownList)c).Enabled = false;
	                }
	                if (c is System.Web.UI.WebControls.DataGrid)
	                {
	                    ((System.Web.UI.WebControls.DataGrid)c).Enabled = false;
	                }
	                if (c is System.Web.UI.WebControls.CheckBox)
	                {
	                    ((System.Web.UI.WebControls.CheckBox)c).Enabled = false;
	                }
	                // This date picker is switched through its own Habilita method rather than an
	                // Enabled property.
	                if (c is iX.Controls.DatePickerctrl)
	                {
	                    ((iX.Controls.DatePickerctrl)c).Habilita(false);
	                }
	            }
	            // Each row names one control to unlock. If the procedure returns no rows, every
	            // control disabled above stays disabled.
	            foreach (System.Data.DataRow rw in dsName.Tables[0].Rows)
	            {
	                if (oPage.Controls.Count > 1)
	                {
	                    // Opc_nombre is trimmed and must match a control ID that FindControl can
	                    // resolve from the chosen container.
	                    ctrg = oPage.Controls[1].FindControl(rw["Opc_nombre"].ToString().Trim());
	                }
	                else
	                    ctrg = oPage.Controls[0].FindControl(rw["Opc_nombre"].ToString().Trim());

	                // Rows naming controls that are not on this page are skipped silently.
	                if (ctrg != null)
	                {
	                    // Matching here compares the exact runtime type name. A control derived
	                    // from one of these types is disabled by the first loop's is check but is
	                    // not re-enabled by this loop.
	                    if (ctrg.GetType().ToString() == "System.Web.UI.WebControls.TextBox")
	                    {
	                        ((System.Web.UI.WebControls.TextBox)ctrg).Enabled = true;
	                    }
	                    if (ctrg.GetType().ToString() == "System.Web.UI.WebControls.DropDownList")
	                    {
	                        ((System.Web.UI.WebControls.DropDownList)ctrg).Enabled = true;
	                    }
	                    if (ctrg.GetType().ToString() == "System.Web.UI.WebControls.DataGrid")
	                    {
	                        ((System.Web.UI.WebControls.DataGrid)ctrg).Enabled = true;
	                    }
	                    if (ctrg.GetType().ToString() == "TMSWebControls.DatePicker")
	                    {
	                        ((System.Web.UI.WebControls.WebControl)(TMSWebControls.DatePicker)ctrg).Enabled = true;
	                    }
	                    // Image buttons are unlocked by making them visible again, which mirrors
	                    // how the first loop hid them.
	                    if (ctrg.GetType().ToString() == "System.Web.UI.WebControls.ImageButton")
	                    {
	                        ((System.Web.UI.WebControls.ImageButton)ctrg).Visible = true;
	                    }
	                    // This time editor needs both its WebControl Enabled flag and its
	                    // EditorEnabled flag set before it can be edited.
	                    if (ctrg.GetType().ToString() == "TMSWebControls.AdvTimeEdit")
	                    {
	                        ((System.Web.UI.WebControls.WebControl)(TMSWebControls.AdvTimeEdit)ctrg).Enabled = true;
	                        ((TMSWebControls.AdvTimeEdit)ctrg).EditorEnabled = true;
	                    }
	                    if (ctrg.GetType().ToString() == "System.Web.UI.WebControls.CheckBox")
	                    {
	                        ((System.Web.UI.WebControls.CheckBox)ctrg).Enabled = true;
	                    }
	                    if (ctrg.GetType().ToString() == "iX.Controls.DatePickerctrl")
	                    {
	                        ((iX.Controls.DatePickerctrl)ctrg).Habilita(true);
	                    }
	                    if (ctrg.GetType().ToString() == "Westwind.Web.Controls.jQueryDatePicker")
	                    {
	                        ((System.Web.UI.WebControls.WebControl)(Westwind.Web.Controls.jQueryDatePicker)ctrg).Enabled = true;
	                    }

	                }
	            }
	        }
	        /// <summary>
	        /// Same two-pass logic as PermisosxPersonaPR. It adds one rule that hides individual
	        /// DataGrid columns on the fh_detalleincidencias page for entity 173.
	        /// </summary>
	        public void PermisosxPersona(System.Web.UI.Page oPage, string sRol, string IDEntidad, string Id_Persona)
	        {
	            DataSet dsName;
	            System.Web.UI.ControlCollection ctrC;
	            System.Web.UI.Control ctrg;
	            string StrConsulta;
	            StrConsulta = "fh_gestion..Sp_Seguridad " + Literal(sRol) + "," + Literal(IDEntidad) + "," + Literal(Id_Persona) + "," + Literal(oPage.ToString().Replace("ASP.", ""));
	            Sentencia = StrConsulta;
	            dsName = BuscaInfo();
	            ctrC = null;
	            if (oPage.Controls.Count > 1)
	            {
	                ctrC = oPage.Controls[1].Controls;
	            }
	            else
	                ctrC = oPage.Controls[0].Controls;
	            foreach (System.Web.UI.Control c in ctrC)
	            {
	                if (c.ID != null)
	                    Console.Write(c.ID.Trim());
	                if (c is System.Web.UI.WebControls.ImageButton && c.ID.ToUpper() != "imgRegresa".ToUpper())
	                {
	                    ((System.Web.UI.WebControls.ImageButton)c).Visible = false;
	                }
	                if (c is System.Web.UI.WebControls.TextBox)
	                {
	                    ((System.Web.UI.WebControls.TextBox)c).Enabled = false;
	                }
	                if (c is System.Web.UI.WebControls.DropDownList)
	                {
	                    ((System.Web.UI.WebControls.DropDownList)c).Enabled = false;
	                }
	                if (c is System.Web.UI.WebControls.DataGrid)
	                {
	                    ((System.Web.UI.WebControls.DataGrid)c).Enabled = false;
	                }
	                if (c is System.Web.UI.WebControls.CheckBox)
	                {
	                    ((System.Web.UI.WebControls.CheckBox)c).Enabled = false;
	                }
	                if (c is iX.Controls.DatePickerctrl)
	                {
	                    ((iX.Controls.DatePickerctrl)c).Habilita(false);
	                }
	            }
	            foreach (System.Data.DataRow rw in dsName.Tables[0].Rows)
	            {
	                if (oPage.Controls.Count > 1)
	                {
	                    ctrg = oPage.Controls[1].FindControl(rw["Opc_nombre"].ToString().Trim());
	                }
	                else
	                    ctrg = oPage.Controls[0].FindControl(rw["Opc_nombre"].ToString().Trim());

	                if (ctrg != null)
	                {
	                    if (ctrg.GetType().ToString() == "System.Web.UI.WebControls.TextBox")
	                    {
	                        ((System.Web.UI.WebControls.TextBox)ctrg).Enabled = true;
	                    }
	                    if (ctrg.GetType().ToString() == "System.Web.UI.WebControls.DropDownList")
	                    {
	                        ((System.Web.UI.WebControls.DropDownList)ctrg).Enabled = true;
	                    }
	                    if (ctrg.GetType().ToString() == "System.Web.UI.WebControls.DataGrid")
	                    {
	                        ((System.Web.UI.WebControls.DataGrid)ctrg).Enabled = true;
	                        // The page-name check uses the same "ASP." stripping as the query, so
	                        // it compares against the type-derived name, for example
	                        // "fh_detalleincidencias_aspx".
	                        if (oPage.ToString().Replace("ASP.", "") == "fh_detalleincidencias_aspx")
	                        {
	                            // Opc_alias must be a zero-based column index that exists in the
	                            // grid. For example, Opc_alias "2" with IDEntidad "173" hides the
	                            // third column. The grid itself is still enabled above, and
	                            // IDEntidad must equal the string "173" exactly.
	                            if (IsNumeric(rw["Opc_alias"].ToString()) && IDEntidad == "173")
	                            {
	                                ((System.Web.UI.WebControls.DataGrid)ctrg).Columns[int.Parse(rw["Opc_alias"].ToString())].Visible = false;
	                            }
	                        }
	                    }
	                    if (ctrg.GetType().ToString() == "TMSWebControls.DatePicker")
	                    {
	                        ((System.Web.UI.WebControls.WebControl)(TMSWebControls.DatePicker)ctrg).Enabled = true;
	                    }
	                    if (ctrg.GetType().ToString() == "System.Web.UI.WebControls.ImageButton")
	                    {
	                        ((System.Web.UI.WebControls.ImageButton)ctrg).Visible = true;
	                    }
	                    if (ctrg.GetType().ToString() == "TMSWebControls.AdvTimeEdit")
	                    {
	                        ((System.Web.UI.WebControls.WebControl)(TMSWebControls.AdvTimeEdit)ctrg).Enabled = true;
	                        ((TMSWebControls.AdvTimeEdit)ctrg).EditorEnabled = true;
	                    }
	                    if (ctrg.GetType().ToString() == "System.Web.UI.WebControls.CheckBox")
	                    {
	                        ((System.Web.UI.WebControls.CheckBox)ctrg).Enabled = true;
	                    }
	                    if (ctrg.GetType().ToString() == "iX.Controls.DatePickerctrl")
	                    {
	                        ((iX.Controls.DatePickerctrl)ctrg).Habilita(true);
	                    }
	                    if (ctrg.GetType().ToString() == "Westwind.Web.Controls.jQueryDatePicker")
	                    {
	                        ((System.Web.UI.WebControls.WebControl)(Westwind.Web.Controls.jQueryDatePicker)ctrg).Enabled = true;
	                    }

	                }
	            }
	        }
	        /// <summary>
	        /// Applies per-person exceptions. Each row returned by Sp_Seguridad sets either Enabled
	        /// or Visible on a named control to a true/false action value, starting from the same
	        /// disabled baseline as the other methods.
	        /// </summary>
	        public void PermisosxPersonaFH(System.Web.UI.Page oPage, string sRol, string IDEntidad, string Id_Persona)
	        {
	            DataSet dsName;
	            System.Web.UI.ControlCollection ctrC;
	            System.Web.UI.Control ctrg;
	            bool isVisible;
	            string PropAccess;
	            string StrConsulta;
	            // The procedure call is the same as in the other PermisosxPersona methods, so the
	            // rows must also carry Id_PersonaExcept_Accion and Id_PersonaExcept_Propiedad.
	            StrConsulta = "fh_gestion..Sp_Seguridad " + Literal(sRol) + "," + Literal(IDEntidad) + "," + Literal(Id_Persona) + "," + Literal(oPage.ToString().Replace("ASP.", ""));
	            Sentencia = StrConsulta;
	            dsName = BuscaInfo();
	            ctrC = null;
	            if (oPage.Controls.Count > 1)
	            {
	                ctrC = oPage.Controls[1].Controls;
	            }
	            else
	                ctrC = oPage.Controls[0].Controls;
	            foreach (System.Web.UI.Control c in ctrC)
	            {
	                if (c.ID != null)
	                    Console.Write(c.ID.Trim());
	                if (c is System.Web.UI.WebControls.ImageButton && c.ID.ToUpper() != "imgRegresa".ToUpper())
	                {
	                    ((System.Web.UI.WebControls.ImageButton)c).Visible = false;
	                }
	                if (c is System.Web.UI.WebControls.TextBox)
	                {
	                    ((System.Web.UI.WebControls.TextBox)c).Enabled = false;
	                }
	                if (c is System.Web.UI.WebControls.DropDownList)
	                {
	                    ((System.Web.UI.WebControls.DropDownList)c).Enabled = false;
	                }
	                if (c is System.Web.UI.WebControls.DataGrid)
	                {
	                    ((System.Web.UI.WebControls.DataGrid)c).Enabled = false;
	                }
	                if (c is System.Web.UI.WebControls.CheckBox)
	                {
	                    ((System.Web.UI.WebControls.CheckBox)c).Enabled = false;
	                }
	                if (c is iX.Controls.DatePickerctrl)
	                {
	                    ((iX.Controls.DatePickerctrl)c).Habilita(false);
	                }
	            }
	            // Rows are applied in order, so a later row for the same control and property
	            // overrides an earlier one.
	            foreach (System.Data.DataRow rw in dsName.Tables[0].Rows)
	            {

	                if (oPage.Controls.Count > 1)
	                {
	                    ctrg = oPage.Controls[1].FindControl(rw["Opc_nombre"].ToString().Trim());
	                }
	                else
	                    ctrg = oPage.Controls[0].FindControl(rw["Opc_nombre"].ToString().Trim());
	                // The action is parsed before the control lookup, so it must be "True" or
	                // "False" (case-insensitive) even for rows whose control is not on the page;
	                // any other text makes bool.Parse throw. Despite its name, isVisible also
	                // drives Enabled.
	                isVisible = bool.Parse(rw["Id_PersonaExcept_Accion"].ToString().Trim());
	                PropAccess = rw["Id_PersonaExcept_Propiedad"].ToString().Trim();
	                // Example: a row with Opc_nombre "txtFecha", action "True" and property
	                // "Visible" makes txtFecha visible, but it stays disabled from the first pass.
	                if (ctrg != null)
	                {
	                    if (ctrg.GetType().ToString() == "System.Web.UI.WebControls.TextBox")
	                    {
	                        // The property name is compared case-sensitively, so only "Enabled"
	                        // and "Visible" have an effect. Any other value leaves most control
	                        // types unchanged.
	                        if (PropAccess == "Enabled")
	                        {
	                            ((System.Web.UI.WebControls.TextBox)ctrg).Enabled = (bool)isVisible;
	                        }
	                        if (PropAccess == "Visible")
	                        {
	                            ((System.Web.UI.WebControls.TextBox)ctrg).Visible = (bool)isVisible;
	                        }
	                    }
	                    if (ctrg.GetType().ToString() == "System.Web.UI.WebControls.DropDownList")
	                    {
	                        if (PropAccess == "Enabled")
	                        {
	                            ((System.Web.UI.WebControls.DropDownList)ctrg).Enabled = (bool)isVisible;
	                        }
	                        if (PropAccess == "Visible")
	                        {
	                            ((System.Web.UI.WebControls.DropDownList)ctrg).Visible = (bool)isVisible;
	                        }
	                    }
	                    if (ctrg.GetType().ToString() == "System.Web.UI.WebControls.DataGrid")
	                    {
	                        if (PropAccess == "Enabled")
	                        {
	                            ((System.Web.UI.WebControls.DataGrid)ctrg).Enabled = (bool)isVisible;
	                        }
	                        if (PropAccess == "Visible")
	                        {
	                            ((System.Web.UI.WebControls.DataGrid)ctrg).Visible = (bool)isVisible;
	                        }
	                        // On fh_detalleincidencias, a numeric Opc_alias hides that grid column
	                        // whatever the action and property values are, and unlike
	                        // PermisosxPersona there is no entity check.
	                        if (oPage.ToString().Replace("ASP.", "") == "fh_detalleincidencias_aspx")
	                        {
	                            if (IsNumeric(rw["Opc_alias"].ToString()))
	                            {
	                                ((System.Web.UI.WebControls.DataGrid)ctrg).Columns[int.Parse(rw["Opc_alias"].ToString())].Visible = false;
	                            }
	                        }
	                    }
	                    if (ctrg.GetType().ToString() == "TMSWebControls.DatePicker")
	                    {
	                        if (PropAccess == "Enabled")
	                        {
	                            ((System.Web.UI.WebControls.WebControl)(TMSWebControls.DatePicker)ctrg).Enabled = (bool)isVisible;
	                        }
	                        if (PropAccess == "Visible")
	                        {
	                            ((System.Web.UI.Control)(TMSWebControls.DatePicker)ctrg).Visible = (bool)isVisible;
	                        }
	                    }
	                    if (ctrg.GetType().ToString() == "System.Web.UI.WebControls.ImageButton")
	                    {
	                        if (PropAccess == "Enabled")
	                        {
	                            ((System.Web.UI.WebControls.ImageButton)ctrg).Enabled = (bool)isVisible;
	                        }
	                        if (PropAccess == "Visible")
	                        {
	                            ((System.Web.UI.WebControls.ImageButton)ctrg).Visible = (bool)isVisible;
	                        }
	                    }
	                    // EditorEnabled is set from the action on every matching row, even when
	                    // the property is "Visible" or an unknown name.
	                    if (ctrg.GetType().ToString() == "TMSWebControls.AdvTimeEdit")
	                    {
	                        if (PropAccess == "Enabled")
	                        {
	                            ((System.Web.UI.WebControls.WebControl)(TMSWebControls.AdvTimeEdit)ctrg).Enabled = (bool)isVisible;
	                        }
	                        if (PropAccess == "Visible")
	                        {
	                            ((System.Web.UI.Control)(TMSWebControls.AdvTimeEdit)ctrg).Visible = (bool)isVisible;
	                        }
	                        ((TMSWebControls.AdvTimeEdit)ctrg).EditorEnabled = (bool)isVisible;
	                    }
	                    if (ctrg.GetType().ToString() == "System.Web.UI.WebControls.CheckBox")
	                    {
	                        if (PropAccess == "Enabled")
	                        {
	                            ((System.Web.UI.WebControls.CheckBox)ctrg).Enabled = (bool)isVisible;
	                        }
	                        if (PropAccess == "Visible")
	                        {
	                            ((System.Web.UI.WebControls.CheckBox)ctrg).Visible = (bool)isVisible;
	                        }
	                    }
	                    // Habilita receives the action value whatever the property name is, so a
	                    // "Visible" row also enables or disables this picker.
	                    if (ctrg.GetType().ToString() == "iX.Controls.DatePickerctrl")
	                    {
	                        ((iX.Controls.DatePickerctrl)ctrg).Habilita((bool)isVisible);
	                    }
	                    if (ctrg.GetType().ToString() == "Westwind.Web.Controls.jQueryDatePicker")
	                    {
	                        if (PropAccess == "Enabled")
	                        {
	                            ((System.Web.UI.WebControls.WebControl)(Westwind.Web.Controls.jQueryDatePicker)ctrg).Enabled = (bool)isVisible;
	                        }
	                        if (PropAccess == "Visible")
	                        {
	                            ((System.Web.UI.Control)(Westwind.Web.Controls.jQueryDatePicker)ctrg).Visible = (bool)isVisible;
	                        }

	                    }

	                }
	            }
	        }
	        /// <summary>
	        /// Role-only permissions for a page. Options are read by joining fh_opcion, fh_modulo
	        /// and fh_permiso for the page's module and the role, then the same disable-then-unlock
	        /// passes run.
	        /// </summary>
	        public void Permisos(System.Web.UI.Page oPage, string sRol)
	        {
	            Sentencia = "select * from fh_gestion..fh_opcion  o";
	            Sentencia += " inner join fh_gestion..fh_modulo m on m.id_modulo=o.id_modulo";
	            Sentencia += " inner join fh_gestion..fh_permiso p on o.id_opcion=p.id_opcion";
	            DataSet dsName;
	            System.Web.UI.Control ctrg;
	            string StrConsulta;
	            StrConsulta = Sentencia;
	            // Substring(4) drops the leading "ASP." of the page type name. For example,
	            // "ASP.fh_clientes_aspx" gives mod_nombre "fh_clientes_aspx". The where clause is
	            // appended after the joins built above.
	            StrConsulta = StrConsulta + " where mod_nombre=" + Literal(oPage.ToString().Substring(4).Trim()) + " and id_roll=" + Literal(sRol);
	            Sentencia = StrConsulta;
	            dsName = BuscaInfo();
	            // Unlike the PermisosxPersona methods, this always uses Controls[1], so the page
	            // must have at least two top-level controls.
	            foreach (System.Web.UI.Control c in oPage.Controls[1].Controls)
	            {
	                if (c.ID != null)
	                    Console.Write(c.ID.Trim());
	                if (c is System.Web.UI.WebControls.ImageButton && c.ID.ToUpper() != "imgRegresa".ToUpper())
	                {
	                    ((System.Web.UI.WebControls.ImageButton)c).Visible = false;
	                }
	                if (c is System.Web.UI.WebControls.TextBox)
	                {
	                    ((System.Web.UI.WebControls.TextBox)c).Enabled = false;
	                }
	                if (c is System.Web.UI.WebControls.DropDownList)
	                {
	                    ((System.Web.UI.WebControls.DropDownList)c).Enabled = false;
	                }
	                if (c is System.Web.UI.WebControls.DataGrid)
	                {
	                    ((System.Web.UI.WebControls.DataGrid)c).Enabled = false;
	                }
	                if (c is System.Web.UI.WebControls.CheckBox)
	                {
	                    ((System.Web.UI.WebControls.CheckBox)c).Enabled = false;
	                }
	                if (c is iX.Controls.DatePickerctrl)
	                {
	                    ((iX.Controls.DatePickerctrl)c).Habilita(false);
	                }
	            }

	            // select * returns every joined column, and only Opc_nombre is read to find each
	            // control to unlock.
	            foreach (System.Data.DataRow rw in dsName.Tables[0].Rows)
	            {
	                ctrg = oPage.Controls[1].FindControl(rw["Opc_nombre"].ToString().Trim());
	                if (ctrg != null)
	                {
	                    if (ctrg.GetType().ToString() == "System.Web.UI.WebControls.TextBox")
	                    {
	                        ((System.Web.UI.WebControls.TextBox)ctrg).Enabled = true;
	                    }
	                    if (ctrg.GetType().ToString() == "System.Web.UI.WebControls.DropDownList")
	                    {
	                        ((System.Web.UI.WebControls.DropDownList)ctrg).Enabled = true;
	                    }
	                    if (ctrg.GetType().ToString() == "System.Web.UI.WebControls.DataGrid")
	                    {
	                        ((System.Web.UI.WebControls.DataGrid)ctrg).Enabled = true;
	                    }
	                    if (ctrg.GetType().ToString() == "TMSWebControls.DatePicker")
	                    {
	                        ((System.Web.UI.WebControls.WebControl)(TMSWebControls.DatePicker)ctrg).Enabled = true;
	                    }
	                    if (ctrg.GetType().ToString() == "System.Web.UI.WebControls.ImageButton")
	                    {
	                        ((System.Web.UI.WebControls.ImageButton)ctrg).Visible = true;
	                    }
	                    if (ctrg.GetType().ToString() == "TMSWebControls.AdvTimeEdit")
	                    {
	                        ((System.Web.UI.WebControls.WebControl)(TMSWebControls.AdvTimeEdit)ctrg).Enabled = true;
	                        ((TMSWebControls.AdvTimeEdit)ctrg).EditorEnabled = true;
	                    }
	                    if (ctrg.GetType().ToString() == "System.Web.UI.WebControls.CheckBox")
	                    {
	                        ((System.Web.UI.WebControls.CheckBox)ctrg).Enabled = true;
	                    }
	                    if (ctrg.GetType().ToString() == "iX.Controls.DatePickerctrl")
	                    {
	                        ((iX.Controls.DatePickerctrl)ctrg).Habilita(true);
	                    }
	                    if (ctrg.GetType().ToString() == "Westwind.Web.Controls.jQueryDatePicker")
	                    {
	                        ((System.Web.UI.WebControls.WebControl)(Westwind.Web.Controls.jQueryDatePicker)ctrg).Enabled = true;
	                    }

	                }
	            }
	        }
	        /// <summary>
	        /// Returns the header caption for column x of grid strGrid from the page's local
	        /// resource file, or the placeholder "&amp;nbsp" when no usable text is found.
	        /// </summary>
	        public string GetHeader(int x, string strPagina, string strGrid)
	        {
	            // Both replacements turn a page type name into a file name. For example,
	            // "ASP.fh_clientes_aspx" becomes "ASP.fh_clientes.aspx" and then
	            // "fh_clientes.aspx".
	            strPagina = strPagina.Replace("_aspx", ".aspx");
	            strPagina = strPagina.Replace("ASP.", "").Trim();
	            string strValorEncontrado = string.Empty;
	            string strIdiomaKey = "";
	            string strIdiomaResult = string.Empty;
	            // The file-based manager looks for compiled .resources files named after the page,
	            // plus an optional culture suffix, in App_LocalResources under the application
	            // base directory.
	            string localResourcePath = AppDomain.CurrentDomain.BaseDirectory + "App_LocalResources//";
	            System.Resources.ResourceManager resxData = System.Resources.ResourceManager.CreateFileBasedResourceManager(strPagina, localResourcePath, null);
	            System.Globalization.CultureInfo currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
	            // The key joins the grid name, "Col" and the column number. For example, strGrid
	            // "dgDatos" with x = 3 gives "dgDatosCol3".
	            strIdiomaKey = strGrid + "Col" + x.ToString().Trim();
	            // The lookup uses the thread's CurrentCulture, not CurrentUICulture, and falls
	            // back to neutral resources when no culture-specific entry exists.
	            // A page without a resource file is treated like a missing key.
	            try { strValorEncontrado = resxData.GetString(strIdiomaKey, currentCulture); }
	            catch (System.Resources.MissingManifestResourceException) { strValorEncontrado = null; }
	            // A missing key, a missing file and a blank or whitespace-only value all end up as
	            // "&nbsp". Any other value is returned untrimmed.
	            if (strValorEncontrado == null)
	            { 
	                strValorEncontrado = "&nbsp";
	            }
	            else
	            {
	                if (strValorEncontrado.Trim().Length == 0)
	                    strValorEncontrado = "&nbsp";
	            }
	            return strValorEncontrado;

	        }

	    }
	}
