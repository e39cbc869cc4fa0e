/*
 * Lets a user build the list of accounts tied to a role for the person in Session["NoPersona"] and
 * save that list through the FHLsp_PersonaRollCuenta procedure. Session["AccionRoll"] picks the
 * mode: "0" offers a dropdown of roles the person does not yet have, and "1" works on the role
 * named in Session["Roll"] and preloads its current accounts. Accounts are ticked in the DGCuenta
 * checkbox grid, copied into ListBoxPro by ImgAgregar and removed by ImgQuitar. imgGuarda then
 * sends ListBoxPro to the procedure one item at a time. Every query goes through oPers: the SQL is
 * put in Sentencia, and BuscaInfo returns a DataSet whose first table is read.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Configuration;

namespace SylaLio
{
    public partial class FHL_Cat_PersonaRollDet : System.Web.UI.Page
    {
        /// <summary>
        /// A new page instance is built on each request, so these fields start fresh every time.
        /// That is why Page_Load sets the server and database on postbacks too.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        clsMensajes oMensajes = new clsMensajes();
        /// <summary>
        /// Scratch buffer for the SQL text. CargaGridCuenta and CargaListCuenta overwrite it before
        /// each query.
        /// </summary>
        string strSQL = "";

        /// <summary>
        /// The connection settings run before the postback check because button handlers query
        /// through oPers as well. Message language, title, mode setup and list loading happen only
        /// on the first request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            //programacion del servidor
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = "FH_Gestion";

            if (!Page.IsPostBack)
                {
                oMensajes.Idioma = Session["lang"].ToString();
                oMensajes.Pagina = "FHL_Cat_PersonaRollDet";

                //obtiene la razón social de la session
                LblRazonSocial.Text = Session["RazonSocial"].ToString().Trim();


                // The two modes are tested separately, so an AccionRoll value other than "0" or
                // "1" skips both blocks and only the grid loads.
                if (Session["AccionRoll"].ToString() == "0")
                {
                    LblTitulo.Text = "Asignar Cuentas";
                    Session["Roll"] = "";
                    DDLRoll.Visible = true;
                    LblRollR.Visible = false;

                   
                    //mediante el perfil del usuario llena el cmbRol correspondiente
                    LlenaComboRollPersona();


                }

                // In edit mode the role is fixed, so the dropdown is hidden and ListBoxPro starts
                // with the accounts the role already holds.
                if (Session["AccionRoll"].ToString() == "1")
                {
                    LblTitulo.Text = "Asignar Cuentas al Roll : " + Session["Roll"].ToString().Trim();
                    DDLRoll.Visible = false;
                    LblRollR.Visible = true;
                    LblRollR.Text = Session["Roll"].ToString().Trim();
                  

                    //carga las cuentas que tiene el Roll
                    CargaListCuenta();
                }

               
                //por default el campo de busqueda no esta chekado
                CargaGridCuenta(false);
            }

        }


        /// <summary>
        /// Fills DDLRoll with roles the current person does not already hold, sorted by name.
        /// </summary>
        private void LlenaComboRollPersona()
        {
            oPers.Sentencia = "SELECT ID_Roll, Rol_Nombre FROM fh_roll WITH(NOLOCK)  ";
         
            oPers.Sentencia += "WHERE ID_Roll NOT IN ( ";
            // The subquery removes every role already linked to Session["NoPersona"] in
            // FH_PersonaRoll, so a role cannot be offered twice.
            oPers.Sentencia += "SELECT ID_Roll FROM FH_PersonaRoll WHERE ID_Persona = " + Session["NoPersona"].ToString().Trim() + " GROUP BY ID_Roll) ";

            // When Session["Id_Persona"] is anything other than "27", the role named Sistemas is
            // left out of the list.
            if(Session["Id_Persona"].ToString() != "27")
            {
                oPers.Sentencia += "AND Rol_Nombre <> 'Sistemas' ";
            }

            oPers.Sentencia += "ORDER BY 2 ";
            DataSet ds = oPers.BuscaInfo();
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The blank first item keeps SelectedValue at "" until a role is chosen, and
                // imgGuarda_Click checks for that. When no roles come back, nothing is added, so
                // the dropdown stays empty and SelectedValue is also "".
                DDLRoll.Items.Add("");
                DDLRoll.SelectedIndex = 0;
                ListItem Li;

                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    Li = new ListItem(row["Rol_Nombre"].ToString().Trim(), row["ID_Roll"].ToString().Trim());
                    DDLRoll.Items.Add(Li);
                }

            }
        }


        /// <summary>
        /// Binds DGCuenta to the accounts available for selection. When Filtrado is true, the rows
        /// are narrowed by the TxtBusqueda text.
        /// </summary>
        private void CargaGridCuenta(bool Filtrado)
        {
            // Returns distinct persons that have a business name but no personal name and are
            // linked through an access row whose status is not 2. The id and name become grid
            // cells 1 and 2, which ImgAgregar_Click reads.
            strSQL = "select distinct(pp.id_Persona)as id_persona, per_Razonsocial as Acc_base from fh_gestion..fh_personaacceso p";
            strSQL += " inner join fh_gestion..fh_acceso A on p.id_Acceso=a.id_Acceso";
            strSQL += " inner join fh_gestion..fh_persona pp on p.id_entidad1=pp.id_persona";
            strSQL += " where p.Id_Estatus <> 2 and per_Razonsocial is  not null and per_nombre is null";

                if (Filtrado)
                {
                    // Single quotes are doubled inside the LIKE literal, so O'Hara becomes
                    // O''Hara. Percent and underscore typed by the user still act as wildcards.
                    strSQL += " and per_Razonsocial like '%" + TxtBusqueda.Text.Trim().Replace("'", "''") + "%'";
                }

            strSQL += " Order by per_Razonsocial";


            oPers.Sentencia = strSQL;
            DataSet ds = new DataSet();
            ds = oPers.BuscaInfo();

            DGCuenta.DataSource = ds;
            // This is the page-level DataBind, so it binds every control on the page that has a
            // data source, not only DGCuenta.
            DataBind();

        }

        /// <summary>
        /// Loads into ListBoxPro the active accounts (ID_Estatus=1) already assigned to the session
        /// role for the session person. Text is the trimmed business name and the value is
        /// ID_Entidad.
        /// </summary>
        private void CargaListCuenta()
        {
            strSQL = "SELECT pr.ID_Entidad ,RTRIM(p.Per_RazonSocial) Per_RazonSocial ";
            strSQL += "FROM FH_PersonaRoll pr WITH(NOLOCK) ";
            strSQL += "INNER JOIN FH_Roll r WITH(NOLOCK) ON r.ID_Roll=pr.ID_Roll ";
            strSQL += "INNER JOIN FH_Persona p WITH(NOLOCK) ON p.Id_Persona=pr.ID_Entidad ";
            strSQL += "WHERE pr.ID_Estatus=1 AND pr.ID_Roll=" + Session["ID_Roll"].ToString().Trim();
            strSQL += " AND pr.ID_Persona=" + Session["NoPersona"].ToString().Trim();
            strSQL += " ORDER BY p.Per_RazonSocial";

            oPers.Sentencia = strSQL;
            DataSet ds = oPers.BuscaInfo();

            ListBoxPro.DataSource = ds.Tables[0].DefaultView;
            ListBoxPro.DataTextField = "Per_RazonSocial";
            ListBoxPro.DataValueField = "ID_Entidad";
            DataBind();
        }

        /// <summary>
        /// Toggles select-all on the grid's checkbox column. The first click ticks every row and
        /// the next clears them, with chkSelTodos holding the current state.
        /// </summary>
        protected void imgSeleccionar_Click(object sender, ImageClickEventArgs e)
        {
            if (DGCuenta.Items.Count > 0)
            {
                chkSelTodos.Checked = !chkSelTodos.Checked;
                //Hace un cast de la columna número 0 que es donde está el checkbox a la clase CheckBoxColumn
                DataGridControls.CheckBoxColumn MyGridTemplateColumn = (DataGridControls.CheckBoxColumn)DGCuenta.Columns[0];
                MyGridTemplateColumn.SeleccionarTodos(chkSelTodos.Checked);
            }
        }

        protected void imgRegresar_Click(object sender, ImageClickEventArgs e)
        {

            Response.Redirect("FHL_Cat_PersonaRollCab.aspx");
        }

        protected void imgBuscaOrden_Click(object sender, ImageClickEventArgs e)
        {
            // The filter is used whenever the untrimmed text is non-empty. Three spaces still
            // filter, but trimming turns the pattern into '%%', which matches every row.
            CargaGridCuenta(TxtBusqueda.Text.Length > 0);
        }

        protected void imgMuestraTodo_Click(object sender, ImageClickEventArgs e)
        {
            CargaGridCuenta(false);
        }

        /// <summary>
        /// Copies the ticked grid rows into ListBoxPro, skipping any row whose name text is already
        /// in the list.
        /// </summary>
        protected void ImgAgregar_Click(object sender, ImageClickEventArgs e)
        {
            //verifica que se haya seleccionado por lo menos un registro en el DataGrid////////////
            DataGridControls.CheckBoxColumn MyGridTemplateColumn = (DataGridControls.CheckBoxColumn)DGCuenta.Columns[0];
            if (MyGridTemplateColumn.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Para realizar esta acción por lo menos debe seleccionar una Cuenta.", this);
            }
            else
            {
                //////////////////////////////
                int i; //variable del indice del datagrid recorrido
                int ya;//variable que valida que no se haya insertado previamente ese cliente
                int y;  //variable de recorrido del while
                //se guardan en memoria las variables//
                string strValor;
                string strTexto;
                //////////////////////////////////////
                ListItem MyItem;
                // The indexes come from the checkbox column and are used directly as
                // DGCuenta.Items positions.
                int[] selectedIndexes = MyGridTemplateColumn.SelectedIndexes;
                for (int j = 0; j < selectedIndexes.Length; j++)
                {
                    i = selectedIndexes[j];

                    //////////////////////////////////////
                    if (DGCuenta.Items[i].Cells[1].Text != null)
                    {
                        ya = 0;
                        y = 0;
                        //Se busca si ya se insertó previamente ese cliente/////////
                        while (y <= ListBoxPro.Items.Count - 1)
                        {
                            // The match is made on display text (ListItem.ToString returns Text)
                            // and not on the account id. Two accounts with the same trimmed name
                            // therefore count as duplicates, and only the first one is added.
                            if (ListBoxPro.Items[y].ToString().Trim() == DGCuenta.Items[i].Cells[2].Text.Trim())
                            {
                                ya = 1;
                            }
                            y += 1;
                        }
                        //////////////////////////////////////////////////////////////
                        if (ya == 0)
                        {
                            //en caso de que no se haya insertado se crea
                            //un ListItem con los valores de la cuenta.
                            strValor = DGCuenta.Items[i].Cells[1].Text.Trim();
                            // Cell 1 holds the account id, which becomes the list value sent to
                            // the procedure. Cell 2 holds the name, which becomes the list text.
                            strTexto = DGCuenta.Items[i].Cells[2].Text.Trim();
                            MyItem = new ListItem();
                            MyItem.Value = strValor;
                            MyItem.Text = strTexto;
                            //y luego se insertan en el listbox.  
                            ListBoxPro.Items.Add(MyItem);
                        }

                    }
                }
            }
        }

        protected void ImgQuitar_Click(object sender, ImageClickEventArgs e)
        {
            // Removes only the first selected item. If nothing is selected, SelectedItem is null
            // and the list is left unchanged.
            ListBoxPro.Items.Remove(ListBoxPro.SelectedItem);
        }

        /// <summary>
        /// Normalises an id before it is concatenated into a procedure call. For example, " 0042 "
        /// gives "42" and "-7" stays "-7". Text that is not an integer throws FormatException, and
        /// a value outside the long range throws OverflowException.
        /// </summary>
        private static string ValorNumerico(string valor)
        {
            return long.Parse(valor.Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Saves ListBoxPro for the role. Each path makes a first procedure call whose Error column
        /// must be "0" before the per-account calls run.
        /// </summary>
        protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
        {
            int VRes = 0;
            string strMensaje = "";
            string strRoll = "";
            DataSet dsRes;

            if (Session["AccionRoll"].ToString() == "0")
            {

                // An empty value means the blank placeholder item from LlenaComboRollPersona is
                // still selected.
                if (DDLRoll.SelectedValue.ToString() == "")
                {
                    oPers.ShowMessage("Seleccione un Roll.", this);
                    return;
                }

                //valida que se haya insertado previamente un cliente a un listbox
                if (ListBoxPro.Items.Count == 0)
                {
                    oPers.ShowMessage("Debe seleccionar la(s) cuenta(s) para el Roll " + DDLRoll.SelectedItem.ToString().Trim() + ".", this);
                    return;
                }

                // Selecting item 0 makes SelectedItem return the first account for the call with
                // mode 0.
                ListBoxPro.Items[0].Selected = true;
                oPers.Sentencia = "EXECUTE FHLsp_PersonaRollCuenta 0," + Session["NoPersona"].ToString().Trim() + "," + ValorNumerico(ListBoxPro.SelectedItem.Value) + "," + ValorNumerico(DDLRoll.SelectedValue.ToString());
                dsRes = oPers.BuscaInfo();
                if (dsRes.Tables[0].Rows[0]["Error"].ToString() == "0")
                {
                    //graba los registros en el ListBox
                    int i = 0;
                    DataSet ds;

                    // Each pass selects item i, calls the procedure with mode 1 for it, and then
                    // clears the selection. Without ClearSelection, SelectedItem would keep
                    // returning the lower-index item that was already selected.
                    while (i <= ListBoxPro.Items.Count - 1)
                    {
                        ListBoxPro.Items[i].Selected = true;
                        oPers.Sentencia = "EXECUTE FHLsp_PersonaRollCuenta 1," + Session["NoPersona"].ToString().Trim() + "," + ValorNumerico(ListBoxPro.SelectedItem.Value) + "," + ValorNumerico(DDLRoll.SelectedValue.ToString());
                        ds = oPers.BuscaInfo();
                        // Builds a trail of the ids processed so far. With values 5 and 9, where 9
                        // fails, the message ends "Cuenta(s): 5,9,".
                        strRoll = strRoll + ListBoxPro.SelectedItem.Value + ",";
                        // The loop does not stop on a failure. strMensaje keeps the last failing
                        // item's message, and VRes stays 1 once set.
                        if (ds.Tables[0].Rows[0]["Error"].ToString().Trim() != "0")
                        {
                            VRes = 1;
                            strMensaje = ds.Tables[0].Rows[0]["Mensaje"].ToString().Trim() + ". Cuenta(s): " + strRoll;
                        }
                        ListBoxPro.ClearSelection();
                        i = i + 1;
                    }

                    // Only a fully clean run disables saving and editing, which blocks a second
                    // submission from this page. After any failure, the controls stay enabled.
                    if (VRes == 0)
                    {
                        imgGuarda.Enabled = false;
                        DDLRoll.Enabled = false;
                        ImgAgregar.Enabled = false;
                        ImgQuitar.Enabled = false;
                        oPers.ShowMessage("Información procesada correctamente.", this);
                        return;
                    }
                    oPers.ShowMessage(strMensaje, this);

                }
                else
                {
                    oPers.ShowMessage(dsRes.Tables[0].Rows[0]["Mensaje"].ToString().Trim(), this);
                
                }
                
            }

            // In edit mode the procedure is first called with mode 2, account 0 and
            // Session["Id_Roll"]. Only after that does the same mode 0 then mode 1 sequence as
            // above run, using the session role instead of DDLRoll.
            if (Session["AccionRoll"].ToString() == "1")
            {

                //valida que se haya insertado previamente un cliente a un listbox
                if (ListBoxPro.Items.Count == 0)
                {
                    oPers.ShowMessage("Debe seleccionar la(s) cuenta(s) para el Roll " + Session["Roll"].ToString().Trim() + ".", this);
                    return;
                }

                oPers.Sentencia = "EXECUTE FHLsp_PersonaRollCuenta 2," + Session["NoPersona"].ToString().Trim() + ",0," + Session["Id_Roll"].ToString().Trim();
                dsRes = oPers.BuscaInfo();

                if (dsRes.Tables[0].Rows[0]["Error"].ToString() == "0")
                {

                    ListBoxPro.Items[0].Selected = true;
                    oPers.Sentencia = "EXECUTE FHLsp_PersonaRollCuenta 0," + Session["NoPersona"].ToString().Trim() + "," + ValorNumerico(ListBoxPro.SelectedItem.Value) + "," + Session["Id_Roll"].ToString().Trim();
                    DataSet ds = oPers.BuscaInfo();
                    if (ds.Tables[0].Rows[0]["Error"].ToString() == "0")
                    {
                        //graba los registros en el ListBox
                        int i = 0;
                        DataSet ds1;

                        while (i <= ListBoxPro.Items.Count - 1)
                        {
                            ListBoxPro.Items[i].Selected = true;
                            oPers.Sentencia = "EXECUTE FHLsp_PersonaRollCuenta 1," + Session["NoPersona"].ToString().Trim() + "," + ValorNumerico(ListBoxPro.SelectedItem.Value) + "," + Session["Id_Roll"].ToString().Trim();
                            ds1 = oPers.BuscaInfo();
                            strRoll = strRoll + ListBoxPro.SelectedItem.Value + ",";
                            if (ds1.Tables[0].Rows[0]["Error"].ToString().Trim() != "0")
                            {
                                VRes = 1;
                                strMensaje = ds1.Tables[0].Rows[0]["Mensaje"].ToString().Trim() + ". Cuenta(s): " + strRoll;
                            }
                            ListBoxPro.ClearSelection();
                            i = i + 1;
                        }

                        if (VRes == 0)
                        {
                            imgGuarda.Enabled = false;
                            DDLRoll.Enabled = false;
                            ImgAgregar.Enabled = false;
                            ImgQuitar.Enabled = false;
                            oPers.ShowMessage("Información procesada correctamente.", this);
                            return;
                        }
                        oPers.ShowMessage(strMensaje, this);

                    }
                    else
                    {
                        // Shows the message from the mode 0 call. The mode 2 call succeeded
                        // earlier, so its effect is already applied even though no account calls
                        // followed.
                        oPers.ShowMessage(ds.Tables[0].Rows[0]["Mensaje"].ToString().Trim(), this);
                    }
                
                }
                else
                {
                    oPers.ShowMessage(dsRes.Tables[0].Rows[0]["Mensaje"].ToString().Trim(), this);
                }
            }
        }
    }
}
