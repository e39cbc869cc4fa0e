/*
 * Reads and writes the menu, role, permission, module, option, procedure, process and user tables
 * of the fh_gestion database for Web Forms pages. It fills DropDownList and DataGrid controls, or
 * returns DataSets and success flags. Each public method writes its SQL into strSQL and registers
 * every value through Parametro, then calls BuscaInfo for queries or Ejecuta for commands. Both
 * pass lstParametros to the command through AsignaParametros, which empties it. Servidor must be
 * set before any call, and the submenu queries also read Entidad; because the SQL and parameters
 * live in fields, calls on one instance must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
namespace SylaLio
{
    /// <summary>
    /// Opens a new SqlConnection for every statement and keeps none between calls, so an instance
    /// holds only its settings (Servidor, Entidad) and the statement currently being built.
    /// </summary>
    public class clsPersMenus
    {
        /// <summary>
        /// SQL text of the statement being prepared; each public method overwrites it and BuscaInfo
        /// or Ejecuta then run whatever it holds at that moment.
        /// </summary>
        string strSQL;
        /// <summary>
        /// Rebuilt from Servidor and the app settings on every BuscaInfo or Ejecuta call, so a
        /// change to Servidor takes effect on the next statement.
        /// </summary>
        string strConn;
        List<System.Data.SqlClient.SqlParameter> lstParametros = new List<System.Data.SqlClient.SqlParameter>();
        private string m_Servidor;

        /// <summary>
        /// Server name placed in the server part of every connection string built by BuscaInfo,
        /// Ejecuta and GuardaProcesosNoAsignados.
        /// </summary>
        public string Servidor
        {
            get { return m_Servidor; }
            set { m_Servidor = value; }
        }
        private string m_Entidad;

        /// <summary>
        /// Read only by ObtieneSubMenus and ObtieneSubSubMenus, which send it as the ID_persona
        /// value; methods that take a parameter named Entidad use that parameter, because it hides
        /// this property inside them.
        /// </summary>
        public string Entidad
        {
            get { return m_Entidad; }
            set { m_Entidad = value; }
        }
        /// <summary>
        /// Leaves Servidor and Entidad unassigned; callers set them through the properties before
        /// the first query.
        /// </summary>
        public clsPersMenus()
        {
            
        }
        /// <summary>
        /// Registra un valor como parámetro de la consulta en construcción y regresa su nombre
        /// </summary>
        string Parametro(object valor)
        {
            // The name comes from the current list size, so the first value of a statement becomes
            // @p0, the next @p1 and so on; GuardaProceso's update, for example, registers Estatus,
            // Descripcion and NoProceso as @p0, @p1 and @p2 in the order they appear in the text.
            string nombre = "@p" + lstParametros.Count;
            // A C# null is sent as an empty string rather than SQL NULL; DBNull.Value is not null,
            // so it passes through unchanged and reaches the server as NULL, as GuardaOpcion
            // relies on.
            lstParametros.Add(new System.Data.SqlClient.SqlParameter(nombre, valor ?? string.Empty));
            return nombre;
        }
        /// <summary>
        /// Pasa los parámetros registrados al comando
        /// </summary>
        void AsignaParametros(System.Data.IDbCommand SQLcmd)
        {
            // Clearing first matters when one command runs several statements, as in
            // GuardaProcesosNoAsignados, so parameters from the previous statement do not stay
            // attached.
            SQLcmd.Parameters.Clear();
            foreach (System.Data.SqlClient.SqlParameter prm in lstParametros)
                SQLcmd.Parameters.Add(prm);
            // Emptying the list resets Parametro's numbering; a second statement built after a
            // query, as in GuardaRol and ValidaUsuario, starts again at @p0 without clashing with
            // names used before.
            lstParametros.Clear();
        }
        /// <summary>
        /// Runs strSQL as a query and returns all its result sets in a new DataSet;
        /// SqlDataAdapter.Fill opens the closed connection itself and closes it afterwards, which
        /// is why no Open call appears here, and server errors propagate to the caller.
        /// </summary>
        System.Data.DataSet BuscaInfo(int op)
        {
            // The same connection string is built in Ejecuta and GuardaProcesosNoAsignados: user
            // and password come from the UsuarioBaseDatos and ContrasenaBaseDatos app settings and
            // the database is always fh_gestion, so any change here must be repeated in both.
            strConn = "server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='fh_gestion'";
            System.Data.IDbConnection SQLcnn = new System.Data.SqlClient.SqlConnection(strConn);
            System.Data.IDbCommand SQLcmd = new System.Data.SqlClient.SqlCommand();
            SQLcmd.CommandText = strSQL;
            SQLcmd.Connection = SQLcnn;
            // Parameters are attached after strSQL is set and before Fill; this also empties
            // lstParametros for the next statement.
            AsignaParametros(SQLcmd);
            System.Data.IDbDataAdapter SQLda = new System.Data.SqlClient.SqlDataAdapter();
            SQLda.SelectCommand = SQLcmd;
            System.Data.DataSet SQLds = new System.Data.DataSet();
            // Fill creates one DataTable per result set; callers read Tables[0], the first one.
            SQLda.Fill(SQLds);
            return SQLds;
        }

        /*
         * CargaCuentas
         * Carga las diferentes cuentas en un dropdownlist que pueden ser atendidas o consultadas por una persona
         * */
        public void CargaCuentas(DropDownList odlDatos,string sPersona)
        {
            // Account rows are fh_persona rows whose razón social matches an access base name,
            // limited to persons with a razón social and no per_nombre, and to access links whose
            // Id_Estatus is not 2.
            strSQL = "select pp.id_Persona id_persona, per_Razonsocial as Acc_base from fh_gestion..fh_personaacceso p";
            strSQL += " inner join fh_gestion..fh_acceso A on p.id_Acceso=a.id_Acceso";
            // The join compares trimmed text on both sides, so leading or trailing spaces do not
            // prevent a match.
            strSQL += " inner join fh_gestion..fh_persona pp on rtrim(ltrim(pp.Per_RazonSocial)) = rtrim(ltrim(a.Acc_Base)) ";
            strSQL += " where p.Id_Estatus <> 2 and per_Razonsocial is  not null and per_nombre is null";
            // For any sPersona other than "27" the list is limited to that persona's own accesses;
            // for "27" no persona filter is added and the GROUP BY folds repeated name and id
            // pairs into one row.
            if(sPersona!="27")
            strSQL += " And p.id_persona=" + Parametro(sPersona);
            else
                strSQL += " group by per_Razonsocial,pp.id_Persona";
            System.Data.DataSet ds = BuscaInfo(0);
            // The empty first item is the no-selection entry; item values are the account persona
            // ids and texts the account names.
            odlDatos.Items.Clear();
            odlDatos.Items.Add("");
            ListItem it;
            foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
            {
                it = new ListItem();
                it.Text = dr["acc_base"].ToString();
                it.Value = dr["id_persona"].ToString();
                odlDatos.Items.Add(it);
            }
        }
        /// <summary>
        /// CargaJerarquias
        /// </summary>
        /// <param name="odlDatos"></param>
        public void CargaJerarquias(DropDownList odlDatos)
        {
            // Levels with status 2 are left out and the rest are ordered by id_jerarquia, the
            // first column.
            strSQL ="select id_jerarquia,jer_Nombre from FH_Jerarquia where id_estatus!=2  order by 1";
            System.Data.DataSet ds = BuscaInfo(0);
            odlDatos.Items.Clear();
            // Added as a plain string, so the prompt's value equals its text.
            odlDatos.Items.Add("Seleccione un Nivel");
            ListItem it;
            foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
            {
                it = new ListItem();
                it.Text  = dr["Jer_Nombre"].ToString();
                it.Value = dr["ID_Jerarquia"].ToString();
                odlDatos.Items.Add(it);
            }
        }
        /// <summary>
        /// CargaEstatus
        /// </summary>
        /// <param name="odlDatos"></param>
        public void CargaEstatus(DropDownList odlDatos)
        {
            // Only est_tipo 1 statuses are listed, in whatever order the server returns them since
            // there is no ORDER BY.
            strSQL = "select * from fh_estatus where est_tipo=1";
            System.Data.DataSet ds = BuscaInfo(0);
            odlDatos.Items.Clear();
            odlDatos.Items.Add("Seleccione un estatus");
            ListItem it;
            foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
            {
                it = new ListItem();
                it.Text = dr["Est_Nombre"].ToString();
                it.Value = dr["id_Estatus"].ToString();
                odlDatos.Items.Add(it);
            }
        }
        /// <summary>
        /// ValidaSecuencia
        /// </summary>
        /// <param name="sidProcedimiento"></param>
        /// <param name="sidPrioridad"></param>
        /// <param name="sidZona"></param>
        /// <param name="sNoSecuencia"></param>
        /// <returns></returns>
        private bool ValidaSecuencia(string sidProcedimiento, string sidPrioridad, string sidZona, string sNoSecuencia)
        {
            strSQL = "select * from fh_procesogrupo where id_procedimiento=" + Parametro(sidProcedimiento) +
                " and id_prioridad =" + Parametro(sidPrioridad) + 
                "  and id_zona="+Parametro(sidZona);
            System.Data.DataSet ds = BuscaInfo(0);

            return true;
        }
        /// <summary>
        /// GuardaProcesoGrupo
        /// </summary>
        /// <param name="NoProcesoGrupo"></param>
        /// <param name="Persona"></param>
        /// <param name="Procedimiento"></param>
        /// <param name="Descripcion"></param>
        /// <param name="Zona"></param>
        /// <param name="Prioridad"></param>
        /// <param name="Secuencia"></param>
        /// <returns></returns>
        public bool GuardaProcesoGrupo(string NoProcesoGrupo, string Persona, string Procedimiento,string Descripcion,
            string Zona, string Prioridad,string Secuencia)
        {
            int reg = 0;
            // A non-blank NoProcesoGrupo edits that group and a blank one creates a new group; an
            // edit changes only procedure and description, while persona, priority, zone and
            // sequence are written only on insert.
            if (NoProcesoGrupo.Trim().Length > 0)
            {
                strSQL = "Update fh_procesogrupo set id_procedimiento=" + Parametro(Procedimiento) +
                    ",Descripcion=" + Parametro(Descripcion.Trim());
                strSQL += " where id_grupo=" + Parametro(NoProcesoGrupo);
            }
            else
            {
                // The new id is computed in the same batch as the insert as MAX(ID_grupo)+1, so
                // with groups 1, 2 and 7 the new group gets 8.
                strSQL = "declare @maxidGrupo numeric;select @maxidGrupo=max(ID_grupo)+1 from fh_procesogrupo;";
                strSQL += " insert into fh_procesogrupo(ID_grupo,ID_Persona, id_Procedimiento, id_prioridad,id_zona,Descripcion, Prc_secuencia)";
                strSQL += " values(@maxidGrupo," + Parametro(Persona) + "," + Parametro(Procedimiento) + "," + Parametro(Prioridad) + "," + Parametro(Zona) + "," + Parametro(Descripcion.Trim()) + "," + Parametro(Secuencia) + ")";
            }
            // Ejecuta returns the affected row count, so true means a group row was inserted or
            // updated; an update whose id matches no row returns false.
            reg = Ejecuta();
            return reg > 0;
        }
        /// <summary>
        /// GuardaProceso
        /// </summary>
        /// <param name="NoProceso"></param>
        /// <param name="Estatus"></param>
        /// <param name="Descripcion"></param>
        /// <returns></returns>
        public bool GuardaProceso(string NoProceso, string Estatus, string Descripcion)
        {
            int reg = 0;
            // A blank NoProceso inserts a process with MAX(ID_Proceso)+1 as its id; otherwise the
            // status and name of that process are overwritten.
            if (NoProceso.Trim().Length > 0)
            {
                strSQL = "Update fh_proceso set id_Estatus=" + Parametro(Estatus) +
                    ",Prc_Nombre=" + Parametro(Descripcion.Trim());
                strSQL += " where id_proceso=" + Parametro(NoProceso);
            }
            else
            {
                strSQL = "declare @maxidProc numeric;select @maxidproc=max(ID_Proceso)+1 from fh_proceso;";
                strSQL += " insert into fh_proceso(ID_Proceso,ID_Estatus, Prc_Nombre)";
                strSQL += " values(@maxidproc," + Parametro(Estatus) + "," + Parametro(Descripcion.Trim()) + ")";
            }
            reg = Ejecuta();
            return reg > 0;
        }
        /// <summary>
        /// GuardaProcesoGrupoDetalle
        /// </summary>
        /// <param name="idProcesoGrupoDetalle"></param>
        /// <param name="idGrupo"></param>
        /// <param name="idProceso"></param>
        /// <param name="TiempoDeAtencion"></param>
        /// <returns></returns>
        public bool GuardaProcesoGrupoDetalle(string idProcesoGrupoDetalle, string idGrupo, string idProceso, string TiempoDeAtencion)
        {
            int reg = 0;
            if (idProcesoGrupoDetalle.Trim().Length > 0)
            {
                strSQL = "update fh_procesogrupodetalle set TiempoDeAtencion=" + Parametro(TiempoDeAtencion) +
                    " where ID_ProcesogrupoDetalle=" + Parametro(idProcesoGrupoDetalle);
            }
            else
            {
                strSQL = "declare @MaxidprocGpoDet numeric;select @MaxidprocGpoDet=max(ID_ProcesogrupoDetalle)+1 from fh_ProcesoGrupoDetalle;";
                strSQL += "INSERT INTO fh_procesogrupodetalle(ID_ProcesogrupoDetalle, ID_Grupo, ID_Proceso, TiempoDeAtencion)";
                strSQL += "values (@MaxidprocGpoDet," + Parametro(idGrupo) + "," + Parametro(idProceso) + "," + Parametro(TiempoDeAtencion) + ")";
            }
            reg = Ejecuta();
            return reg > 0;
        }
        /// <summary>
        /// GuardaProcedimiento
        /// </summary>
        /// <param name="NoProcedimiento"></param>
        /// <param name="Estatus"></param>
        /// <param name="Descripcion"></param>
        /// <param name="Tipo"></param>
        /// <param name="ValidaPrioridad"></param>
        /// <param name="ValidaZona"></param>
        /// <param name="ValidaFechaEntrega"></param>
        /// <returns></returns>
        public bool GuardaProcedimiento(string NoProcedimiento, string Estatus, string Descripcion,string Tipo
             , string ValidaPrioridad ,string ValidaZona ,string ValidaFechaEntrega)
        {
            int reg = 0;
            // The three flags arrive as text and become "1" or "0" before going into the SQL:
            // "True" or "TRUE" gives 1, while "false", an empty string or any other text gives 0,
            // so only these two digits are written into the statement.
            ValidaPrioridad = ValidaPrioridad.ToUpper() == "TRUE" ? "1" : "0";
            ValidaZona = ValidaZona.ToUpper() == "TRUE" ? "1" : "0";
            ValidaFechaEntrega = ValidaFechaEntrega.ToUpper() == "TRUE" ? "1" : "0";
            if (NoProcedimiento.Trim().Length > 0)
            {
                strSQL = "Update fh_procedimiento set id_Estatus=" + Parametro(Estatus) +
                    ",Pro_Nombre=" + Parametro(Descripcion.Trim()) + ",";
                strSQL += "Pro_Tipo=" + Parametro(Tipo) + ", pro_ValidaPrioridad=" + ValidaPrioridad + ",pro_ValidaZona=" + ValidaZona;
                strSQL += ",pro_fechaentregacalculada=" + ValidaFechaEntrega;
                strSQL += " where id_procedimiento=" + Parametro(NoProcedimiento);
            }
            else
            {
                strSQL = "declare @maxidProc numeric;select @maxidproc=max(ID_Procedimiento)+1 from fh_procedimiento;";
                strSQL += " insert into fh_procedimiento(ID_Procedimiento,ID_Estatus, Pro_Nombre, TiempoDeAtencion,Pro_Tipo,pro_ValidaPrioridad,pro_ValidaZona,pro_fechaentregacalculada )";
                // New procedures start with TiempoDeAtencion 0; the update branch leaves that
                // column as it is.
                strSQL += " values(@maxidproc," + Parametro(Estatus) + "," + Parametro(Descripcion.Trim()) + ",0,"+ Parametro(Tipo)+"," + ValidaPrioridad+"," + ValidaZona+"," + ValidaFechaEntrega + ")";
            }
            reg = Ejecuta();
            return reg > 0;
        }
        /// <summary>
        /// GuardaRol
        /// </summary>
        /// <param name="NoRol"></param>
        /// <param name="Descripcion"></param>
        /// <param name="Entidad"></param>
        /// <param name="Estatus"></param>
        /// <param name="Nivel"></param>
        /// <returns></returns>
        public bool GuardaRol(string NoRol, string Descripcion, string Entidad,string Estatus,string Nivel)
        {
            int reg = 0;
            System.Data.DataSet rol;

            // With a role id the name and status are updated. Without one the name is first
            // searched as a substring, and any match turns the save into an update of the first
            // matching role, so saving "VENTA" while "VENTAS NORTE" exists renames that role
            // instead of adding one.
            if (NoRol.Trim().Length > 0)
            {
                strSQL = "update fh_roll set rol_nombre=" + Parametro(Descripcion) + ", Rol_estatus=" + Parametro(Estatus) +
                    " where id_roll=" + Parametro(NoRol);
            }
            else
            {
                strSQL = "select * from fh_roll where rol_nombre like '%' + " + Parametro(Descripcion) + " + '%'";
                // This query consumes the Descripcion parameter, so the statement built next
                // starts its parameter names at @p0 again.
                rol = BuscaInfo(0);
                if (rol.Tables[0].Rows.Count > 0)
                {
                    strSQL = "update fh_roll set rol_nombre=" + Parametro(Descripcion) +
                        ",Rol_estatus=" + Parametro(Estatus);
                    // Rows[0] is whichever match the server returns first, since the search has no
                    // ORDER BY.
                    strSQL += " where id_roll=" + Parametro(rol.Tables[0].Rows[0]["id_roll"].ToString());
                }
                else
                {
                    strSQL = "declare @MaxRol int;select @MaxRol=Max(id_roll)+1 from fh_roll;";
                    strSQL += " insert into fh_roll(id_roll,rol_nombre,rol_estatus,id_jerarquia)";
                    // Only a newly inserted role gets its name upper-cased and its id_jerarquia
                    // from Nivel; the update branches keep Descripcion as given and leave
                    // id_jerarquia untouched.
                    strSQL += " values(@MaxRol," + Parametro(Descripcion.ToUpper()) + "," +Parametro(Estatus) +","+ Parametro(Nivel)+ ")";
                }
            }
            reg = Ejecuta();
            return reg > 0;
        }

        /// <summary>
        /// CargaRoles
        /// </summary>
        /// <param name="cboRol"></param>
        /// <param name="Entidad"></param>
        public void CargaRoles(DropDownList cboRol, string Entidad,string Rol,string Persona)
        {
            // Lists roles ranked below the role Rol: for any Persona other than "27", only roles
            // whose jer_posicion is greater than that role's position are kept, so a role at
            // position 2 sees positions 3 and up; "27" skips this filter.
            strSQL = "select r.* from fh_gestion..fh_roll r";
            strSQL+=" inner join fh_gestion..fh_jerarquia j on j.id_jerarquia = r.id_jerarquia where ";
            if (Persona != "27")
            {
                // WHERE was already written above, so this branch appends its condition followed
                // by AND, and the status test below completes the clause in both cases.
                strSQL+=" jer_posicion>(";
                strSQL += " select jer_posicion from fh_gestion..fh_roll r";
                strSQL += " inner join fh_gestion..fh_jerarquia j on j.id_jerarquia = r.id_jerarquia ";
                strSQL += " where r.id_roll=" + Parametro(Rol);
                strSQL+=" ) and ";
            }
             strSQL +=" rol_Estatus<>2";
            // Roles with Rol_Estatus 2 are left out and the rest are ordered by jerarquía
            // position; the blank first item below is the no-selection entry.
            strSQL += " order by jer_posicion";
            System.Data.DataSet ds = BuscaInfo(0);
            cboRol.Items.Clear();
            cboRol.Items.Add("");
            ListItem it;
            foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
            {
                it = new ListItem();
                it.Text = dr["Rol_Nombre"].ToString();
                it.Value = dr["id_roll"].ToString();
                cboRol.Items.Add(it);
            }
        }

        /// <summary>
        /// MuestraCatProcedimiento
        /// </summary>
        /// <param name="ogrdDatos"></param>
        public void MuestraCatProcedimiento(DataGrid ogrdDatos)
        {
            // Each validation flag becomes an HTML image tag inside the query: 1 yields <img
            // src='images/accept.png'> and any other value, NULL included, the Cancel image; the
            // doubled quotes in the SQL literal come out as single quotes.
            strSQL ="select ID_Procedimiento,p.ID_Estatus,upper(Pro_Nombre) Pro_Nombre,upper(Est_Nombre) estatus, ";
            strSQL += " case when pro_ValidaPrioridad=1 then '<img src=''images/accept.png''>' else '<img src=''images/Cancel.png''>' end as pro_ValidaPrioridad,";
            strSQL += " case when pro_ValidaZona =1 then '<img src=''images/accept.png''>' else '<img src=''images/Cancel.png''>' end as pro_ValidaZona,";
            strSQL += " case when pro_FechaEntregaCalculada =1 then '<img src=''images/accept.png''>' else '<img src=''images/Cancel.png''>' end as pro_FechaEntregaCalculada";
            strSQL+=" from fh_procedimiento p";
            // The inner join drops procedures whose id_Estatus has no row in fh_estatus.
            strSQL+=" inner join fh_estatus e on e.id_estatus= p.id_estatus";
            System.Data.DataSet ds = BuscaInfo(0);
            ogrdDatos.DataSource = ds;
            ogrdDatos.DataBind();
        }
        
        /// <summary>
        /// CargaRoles
        /// </summary>
        /// <param name="No_Persona"></param>
        /// <param name="Entidad"></param>
        /// <param name="cboRol"></param>
        public void CargaRoles(string No_Persona, string Entidad, DropDownList cboRol)
        {
            // Lists only the roles already assigned to No_Persona within the given entidad,
            // ordered by role id and preceded by a blank item; unlike the other overload it does
            // not look at jerarquía.
            strSQL = "select pr.id_roll,rol_nombre from fh_gestion..fh_personaroll pr";
            strSQL += " inner join fh_gestion..fh_roll r on r.id_roll=pr.id_roll";
            strSQL += " where id_persona=" + Parametro(No_Persona) + " and pr.id_entidad=" + Parametro(Entidad);
            strSQL += " order by pr.id_roll";
            System.Data.DataSet ds = BuscaInfo(0);
            cboRol.Items.Clear();
            cboRol.Items.Add("");
            ListItem it;
            foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
            {
                it = new ListItem();
                it.Text = dr["Rol_Nombre"].ToString();
                it.Value = dr["id_roll"].ToString();
                cboRol.Items.Add(it);
            }
        }
        /// <summary>
        /// ValidaUsuario
        /// </summary>
        /// <param name="Usuario"></param>
        /// <param name="Password"></param>
        /// <param name="otxtNombre"></param>
        /// <param name="otxtRol"></param>
        /// <param name="idPersona"></param>
        /// <param name="NombreRoll"></param>
        /// <param name="sEntidad"></param>
        /// <returns></returns>
        public bool ValidaUsuario(string Usuario, string Password, ref string otxtNombre, ref string otxtRol,
            ref string idPersona, ref string NombreRoll,ref string sEntidad)
        {
            // Alias and password must both match exactly; a person with several roles yields
            // several rows, and only the first row supplies the name, role id and role name
            // returned.
            strSQL = "select * from fh_persona P ";
            strSQL += " inner join fh_personaroll pr on pr.id_persona=p.id_persona";
            strSQL += " inner join fh_roll r on pr.id_roll=r.id_roll";
            strSQL += " where Per_Alias=" + Parametro(Usuario);
            strSQL += " and Per_Contrasena=" + Parametro(Password);
            System.Data.DataSet ds = BuscaInfo(0),entidad;
            if (ds.Tables[0].Rows.Count > 0)
            {
                otxtNombre = ds.Tables[0].Rows[0]["per_nombre"].ToString();
                otxtRol = ds.Tables[0].Rows[0]["id_roll"].ToString();
                idPersona = ds.Tables[0].Rows[0]["id_persona"].ToString();
                NombreRoll = ds.Tables[0].Rows[0]["Rol_Nombre"].ToString();
                // Finds the user's parent: the user is joined in as pr and its id_padre is matched
                // to p, so for a user whose id_padre is 3 the row for persona 3 comes back.
                strSQL = "select * from fh_persona p";
                strSQL += " inner join fh_persona pr on pr.id_padre=p.id_persona";
                strSQL += " where  pr.id_persona=" + Parametro(ds.Tables[0].Rows[0]["id_persona"].ToString());
                entidad = BuscaInfo(0);
                if (entidad.Tables[0].Rows.Count > 0)
                {
                    // Both joined tables have an id_persona column; the DataTable keeps the first
                    // one, from p, under that name and renames the second, so this reads the
                    // parent's id rather than the user's.
                    sEntidad = entidad.Tables[0].Rows[0]["id_persona"].ToString();
                }
                else
                    sEntidad = "";
            }
            else
            {
                // idPersona is not assigned here, so on failure it keeps whatever value the caller
                // passed in.
                otxtNombre = "";
                otxtRol = "";
                NombreRoll = "";
                sEntidad = "";
            }
                
            // Success depends only on per_nombre: a matched user whose per_nombre is empty or NULL
            // (DBNull.ToString gives an empty string) is reported as not valid.
            return otxtNombre.Trim().Length>0;
        }
        /// <summary>
        /// MuestraMenusNoAsignados
        /// </summary>
        /// <param name="ogrdDatos"></param>
        /// <param name="sRol"></param>
        /// <param name="Modulo"></param>
        public void MuestraMenusNoAsignados(DataGrid ogrdDatos,string sRol,string Modulo)
        {
            // Lists options of active modules (mod_estatus 1) that have no fh_permiso row for role
            // sRol, by excluding with NOT IN the option ids the role already holds.
            strSQL = "select * from fh_opcion op";
            strSQL+=" inner join fh_modulo mo on mo.id_modulo=op.id_modulo";
            strSQL += " where not id_opcion in (select o.id_opcion from fh_opcion  o ";
            strSQL+=" inner join fh_modulo m on m.id_modulo=o.id_modulo ";
            strSQL+=" inner join fh_permiso p on o.id_opcion=p.id_opcion ";
            strSQL+=" where id_roll=" + Parametro(sRol) +") and mo.mod_estatus=1";
            if (Modulo.Trim().Length > 0 && Modulo.Trim() != "Todos")
                strSQL += " and mo.id_modulo= " + Parametro(Modulo);
            System.Data.DataSet ds = BuscaInfo(0);
            ogrdDatos.DataSource = ds;
            ogrdDatos.DataBind();
            ogrdDatos.DataKeyField = "id_opcion";
        }

        /// <summary>
        /// MuestraMenus
        /// </summary>
        /// <param name="ogrdDatos"></param>
        /// <param name="sRol"></param>
        /// <param name="Modulo"></param>
        public void MuestraMenus(DataGrid ogrdDatos, string sRol, string Modulo)
        {
            // Shows the options role sRol holds in active modules; per_lectura and per_escritura
            // of 'S' become the accept image and any other value the cancel image, with letter
            // case handled by the column's collation.
            strSQL = "select m.*,case when p.per_lectura='S' then '<image src=''images/accept.png''>'";
            strSQL+=" else   '<image src=''images/cancel.png''>' end per_lectura";
            strSQL += " ,case when  p.per_escritura ='S' then '<image src=''images/accept.png''>'";
            strSQL+=" else '<image src=''images/cancel.png''>' ";
            strSQL+=" end per_escritura,p.ID_Opcion,opc_alias ";
            strSQL += " from fh_opcion  o";
            strSQL += " inner join fh_modulo m on m.id_modulo=o.id_modulo";
            strSQL += " inner join fh_permiso p on o.id_opcion=p.id_opcion";
            strSQL += " where id_roll=" + Parametro(sRol) + " and m.mod_estatus=1";
            if (Modulo.Trim().Length > 0 && Modulo!="Todos")
                strSQL += " and m.id_modulo=" + Parametro(Modulo);
            System.Data.DataSet ds = BuscaInfo(0);
            ogrdDatos.DataSource = ds;
            ogrdDatos.DataBind();
        }

        /// <summary>
        /// Ejecuta
        /// </summary>
        /// <returns></returns>
        int Ejecuta()
        {
            // Runs strSQL as a command and returns the affected row count from ExecuteNonQuery,
            // which the Guarda methods turn into true when it is above zero; the connection is
            // opened only after the parameters are attached.
            strConn = "server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='fh_gestion'";
            System.Data.IDbConnection SQLcnn = new System.Data.SqlClient.SqlConnection(strConn);
            System.Data.IDbCommand SQLcmd = new System.Data.SqlClient.SqlCommand();
            SQLcmd.CommandText = strSQL;
            SQLcmd.Connection = SQLcnn;
            AsignaParametros(SQLcmd);
            int reg = 0;
            SQLcnn.Open();
            try
            {
                reg = SQLcmd.ExecuteNonQuery();
            }
            finally
            {
                // Closing in finally releases the connection even when the statement fails; the
                // exception itself still reaches the caller.
                SQLcnn.Close();
            }
            return reg;
        }

        /// <summary>
        /// GuardaModulo
        /// </summary>
        /// <param name="idModulo"></param>
        /// <param name="modNombre"></param>
        /// <param name="modAlias"></param>
        /// <param name="modEstatus"></param>
        /// <returns></returns>
        public bool GuardaModulo(string idModulo, string modNombre, string modAlias,string modEstatus)
        {
            int reg = 0;
            // A non-blank idModulo updates name, alias and status of that module; a blank one
            // inserts a new module with MAX(id_Modulo)+1 as its id.
            if (idModulo.Trim().Length > 0)
            {
                strSQL = "update fh_modulo set mod_nombre=" + Parametro(modNombre) +
                    ", mod_Alias=" + Parametro(modAlias) + ", mod_Estatus=" + Parametro(modEstatus);
                strSQL += " where id_modulo=" + Parametro(idModulo);
            }
            else
            {
                strSQL = "declare @idModulo int;select @idModulo=max(id_Modulo)+1 from fh_modulo;";
                // The insert lists no columns, so the values must follow fh_modulo's column order:
                // id, name, alias, status.
                strSQL += "insert into fh_modulo values (@idModulo," + Parametro(modNombre) + "," + Parametro(modAlias) + "," + Parametro(modEstatus) + ")";
            }
            // Unlike most Guarda methods, any failure of the statement is swallowed here and
            // reported as false, the same as zero rows affected.
            try
            {
                reg = Ejecuta();
            }
            catch (Exception ex)
            {
                reg = 0;
            }
        
            return reg > 0;
        }
        /// <summary>
        /// ConsultaProcGpo
        /// </summary>
        /// <param name="idGrupo"></param>
        /// <returns></returns>
        public System.Data.DataSet ConsultaProcGpo(string idGrupo)
        {
            // Returns the group with its persona's razón social and procedure name; the inner
            // joins return nothing for a group whose persona or procedure row is missing.
            strSQL = "select pg.*,per_Razonsocial,pro_nombre from fh_procesogrupo pg";
            strSQL += " inner join fh_persona p on p.id_persona=pg.id_Persona";
            strSQL += " inner join fh_procedimiento pr on pr.id_procedimiento=pg.id_procedimiento";
            strSQL += " where id_grupo=" + Parametro(idGrupo) ;
            System.Data.DataSet ds = BuscaInfo(0);
            return ds;
        }
        /// <summary>
        /// BuscaModulo
        /// </summary>
        /// <param name="idModulo"></param>
        /// <returns></returns>
        public System.Data.DataSet BuscaModulo(string idModulo)
        {
            // Returns every column of one module; an unknown id gives an empty Tables[0].
            strSQL = "select * from fh_modulo where id_modulo=" + Parametro(idModulo);
            System.Data.DataSet ds = BuscaInfo(0);
            return ds;
        }
        /// <summary>
        /// BuscaModulos
        /// </summary>
        /// <param name="sModulo"></param>
        /// <returns></returns>
        public System.Data.DataSet BuscaModulos(string sModulo)
        {
            // Matches sModulo as a substring of Mod_Nombre, so an empty sModulo matches every
            // module whose name is not NULL; status 1 shows as Activo and anything else as
            // Inactivo.
            strSQL = "select id_modulo, mod_nombre, mod_alias,case when mod_estatus=1 then 'Activo' else 'Inactivo' end mod_estatus from fh_modulo where Mod_Nombre like '%' + " + Parametro(sModulo) + " + '%' order by 1";
            System.Data.DataSet ds = BuscaInfo(0);
            return ds;
        }
        /// <summary>
        /// BuscaProcedimiento
        /// </summary>
        /// <param name="idProcedimiento"></param>
        /// <returns></returns>
        public System.Data.DataSet BuscaProcedimiento(string idProcedimiento)
        {
            // Returns every column of one procedure; an unknown id gives an empty Tables[0].
            strSQL = "select * from fh_procedimiento where ID_Procedimiento=" + Parametro(idProcedimiento);
            System.Data.DataSet ds = BuscaInfo(0);
            return ds;
        }
        /// <summary>
        /// MuestraCatModulos
        /// </summary>
        /// <param name="ogrDatos"></param>
        public void MuestraCatModulos(DataGrid ogrDatos)
        {
            // Upper-cases name and alias for display and labels status 1 ACTIVO and all others
            // INACTIVO, ordered by id_modulo.
            strSQL = "select id_modulo, upper(mod_nombre) mod_nombre, upper(mod_alias) mod_alias ," +
            "case when mod_estatus=1 then 'ACTIVO' else 'INACTIVO' end mod_estatus from fh_modulo order by 1";
            System.Data.DataSet ds = BuscaInfo(0);
            ogrDatos.DataSource = ds;
            ogrDatos.DataBind();
        }
        /// <summary>
        /// MuestraProcedimientos
        /// </summary>
        /// <param name="ocboProcedimientos"></param>
        public void MuestraProcedimientos(DropDownList ocboProcedimientos)
        {
            // The list is cleared and given its blank item before the query runs, so if the query
            // throws the control is left with only the blank item.
            strSQL = "select * from fh_procedimiento";
            ocboProcedimientos.Items.Clear();
            ocboProcedimientos.Items.Add("");
            System.Data.DataSet ds = BuscaInfo(0);
            foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
            {
                ListItem it= new ListItem(dr["pro_Nombre"].ToString(), dr["id_procedimiento"].ToString());
                ocboProcedimientos.Items.Add(it);
            }
        }
        /// <summary>
        /// MuestraPrioridades
        /// </summary>
        /// <param name="ocboPrioridades"></param>
        public void MuestraPrioridades(DropDownList ocboPrioridades)
        {
            // Same pattern as MuestraProcedimientos: every fh_prioridad row with no status filter,
            // text pri_nombre and value id_prioridad.
            strSQL = "select * from fh_prioridad";
            ocboPrioridades.Items.Clear();
            ocboPrioridades.Items.Add("");
            System.Data.DataSet ds = BuscaInfo(0);
            foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
            {
                ListItem it = new ListItem(dr["pri_nombre"].ToString(), dr["id_prioridad"].ToString());
                ocboPrioridades.Items.Add(it);
            }
        }
        /// <summary>
        /// MuestraModulos
        /// </summary>
        /// <param name="ocboModulos"></param>
        public void MuestraModulos(DropDownList ocboModulos)
        {
            // Lists every module by alias, active or not, ordered by id; CargaModulos instead
            // keeps only active modules that have options.
            strSQL = "select id_modulo,mod_alias from fh_modulo order by 1";
            ocboModulos.Items.Clear();
            ocboModulos.Items.Add("");
            System.Data.DataSet ds = BuscaInfo(0);
            foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
            {
                ListItem it = new ListItem(dr["mod_alias"].ToString(), dr["id_modulo"].ToString());
                ocboModulos.Items.Add(it);
            }
        }
        /// <summary>
        /// MuestraProcesoGrupoDetalle
        /// </summary>
        /// <param name="ogrdDatos"></param>
        /// <param name="idGrupo"></param>
        public void MuestraProcesoGrupoDetalle(DataGrid ogrdDatos,string idGrupo)
        {
            // Shows a group's processes with each process's own status name; detail rows whose
            // process or status row is missing are dropped by the inner joins.
            strSQL = "select pgd.*,p.id_estatus,est_nombre,prc_nombre from fh_procesogrupodetalle  pgd";
            strSQL += " inner join fh_proceso p on p.id_proceso=pgd.id_proceso";
            strSQL += " inner join fh_estatus E on p.id_estatus=e.id_estatus";
            strSQL += " where id_grupo=" + Parametro(idGrupo);
            System.Data.DataSet ds = BuscaInfo(0);
            ogrdDatos.DataSource = ds;
            ogrdDatos.DataBind();
        }
        /// <summary>
        /// MuestraProcesoGrupoDetalle
        /// </summary>
        /// <param name="idProcesoGrupoDetalle"></param>
        /// <param name="idGrupo"></param>
        /// <returns></returns>
        public System.Data.DataSet MuestraProcesoGrupoDetalle(string idProcesoGrupoDetalle,string idGrupo)
        {
            // Both group and detail id must match, so a detail id that belongs to another group
            // returns an empty table.
            strSQL = "select * from fh_procesogrupodetalle where id_Grupo=" + Parametro(idGrupo) + " and ID_ProcesogrupoDetalle=" + Parametro(idProcesoGrupoDetalle);
            System.Data.DataSet ds = BuscaInfo(0);
            return ds;
        }
        /// <summary>
        /// MuestraCatProcesoGrupo
        /// </summary>
        /// <param name="ogrdDatos"></param>
        public void MuestraCatProcesoGrupo(DataGrid ogrdDatos)
        {
            // Lists every process group with its procedure name and persona razón social, ordered
            // by procedure id.
            strSQL = "select pg.*,pro_nombre,id_Prioridad,id_Zona,per_razonsocial  from fh_procesogrupo pg";
            strSQL += " inner join fh_procedimiento pr on pr.id_procedimiento=pg.id_procedimiento";
            strSQL += " inner join fh_persona p on p.id_persona=pg.id_persona";
            strSQL += " order by pr.id_procedimiento ";
            System.Data.DataSet ds = BuscaInfo(0);
            ogrdDatos.DataSource = ds;
            ogrdDatos.DataBind();
        }
        /// <summary>
        /// MuestraProcesosNoAsignados
        /// </summary>
        /// <param name="ogrdDatos"></param>
        /// <param name="IdProcedimiento"></param>
        public void MuestraProcesosNoAsignados(DataGrid ogrdDatos,string IdProcedimiento)
        {
            // Shows every process whose status is not 2, left-joined to this procedure's detail
            // rows, so processes already in the procedure carry their Det_Secuencia and the rest
            // carry NULL there.
            strSQL = "select * from fh_proceso p";
            strSQL += " inner join fh_Estatus s on p.id_estatus=s.id_estatus";
            // Filtering inside the derived table keeps the left join from removing unassigned
            // processes; testing id_procedimiento in the outer WHERE would hide them.
            strSQL += " left outer join (Select * from fh_procedimientodetalle where id_procedimiento=" + Parametro(IdProcedimiento) + ") pd on pd.id_proceso=p.id_proceso";
            strSQL += " where p.id_estatus!=2 ";
            System.Data.DataSet ds = BuscaInfo(0);
            ogrdDatos.DataSource = ds;
            ogrdDatos.DataBind();
        }
        /// <summary>
        /// GuardaProcesosNoAsignados
        /// </summary>
        /// <param name="ogrdDatos"></param>
        /// <param name="idProcedimiento"></param>
        /// <returns></returns>
        public bool GuardaProcesosNoAsignados(DataGrid ogrdDatos, string idProcedimiento)
        {
            // Replaces a procedure's whole process list from the grid in one transaction: all its
            // fh_procedimientodetalle rows are deleted, then a row is inserted for each grid row
            // whose txtSecuencia holds a positive whole number. Blank, zero or negative entries
            // are simply not re-added.
            bool regresa = false;
            // Same connection string as BuscaInfo and Ejecuta, but this method opens the
            // connection and runs the transaction itself instead of calling them.
            System.Data.SqlClient.SqlConnection SQLcnn = new System.Data.SqlClient.SqlConnection(
            "server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='fh_gestion'");
            System.Data.SqlClient.SqlTransaction SQLtrans;
            
            System.Data.SqlClient.SqlCommand SQLcmd = SQLcnn.CreateCommand();
            SQLcnn.Open();
            // The command is given the transaction before its first statement, since SqlClient
            // rejects a command on a connection with a pending local transaction unless the
            // command carries it.
            SQLtrans = SQLcnn.BeginTransaction();
            SQLcmd.Connection = SQLcnn;
            SQLcmd.Transaction = SQLtrans;
            
            try
            {
                // The delete is the first statement, so idProcedimiento is @p0 here;
                // AsignaParametros empties the list, so each insert below starts again at @p0.
                SQLcmd.CommandText = "Delete fh_procedimientodetalle where id_procedimiento=" + Parametro(idProcedimiento);
                AsignaParametros(SQLcmd);
                SQLcmd.ExecuteNonQuery();
                for (int f = 0; f < ogrdDatos.Items.Count; f++)
                {
                    // Cell 5 of each row must hold a TextBox with id txtSecuencia and cell 1 must
                    // show the process id as text; a missing textbox gives null here and the
                    // resulting exception rolls everything back.
                    TextBox txt = (TextBox)ogrdDatos.Items[f].Cells[5].FindControl("txtSecuencia");
                    if (txt.Text.Trim().Length > 0)
                    {
                        // IsNumeric accepts any double, so "1.5" passes here but then makes
                        // Convert.ToInt32 throw, which rolls back the delete as well and returns
                        // false.
                        if (IsNumeric(txt.Text.Trim()))
                        {
                            if (Convert.ToInt32(txt.Text.Trim()) > 0)
                            {
                                // Each insert computes its id inside the transaction from the rows
                                // present at that moment, so successive inserts get consecutive
                                // ids after the largest remaining one.
                                strSQL = "declare @id_ProcedimientoDet numeric;select @id_ProcedimientoDet= max(ID_ProcedimientoDetalle)+1 from fh_procedimientodetalle;";
                                strSQL += "insert into fh_procedimientodetalle (ID_ProcedimientoDetalle,ID_Procedimiento,ID_Proceso, Det_Secuencia)";
                                strSQL += "values (@id_ProcedimientoDet," + Parametro(idProcedimiento) + "," + Parametro(ogrdDatos.Items[f].Cells[1].Text) + ",";
                                // The sequence is sent as the textbox text as typed, while the
                                // checks above used the trimmed text.
                                strSQL += Parametro(txt.Text) + ")";
                                SQLcmd.CommandText = strSQL;
                                AsignaParametros(SQLcmd);
                                SQLcmd.ExecuteNonQuery();
                            }
                        }
                    }
                }
                // Commit runs only after every grid row is handled; any exception in the loop
                // skips it and goes to the rollback.
                SQLtrans.Commit();
                regresa = true;
            }
            catch (Exception x)
            {
                try
                {
                    // If Rollback itself throws, the result is still false; the connection is
                    // closed in finally in every case.
                    SQLtrans.Rollback();
                    regresa = false;
                }
                catch (Exception ex)
                {
                    regresa = false;
                }
            }
            finally
            {
                SQLcnn.Close();
            }
            return regresa;
        }
        /// <summary>
        /// MuestraProcesos
        /// </summary>
        /// <param name="ogrdDatos"></param>
        public void MuestraProcesos(DataGrid ogrdDatos)
        {
            // Lists every process with its status name, without the status-2 filter that
            // MuestraProcesosNoAsignados applies.
            strSQL = "select p.*, Est_Nombre from fh_gestion..fh_proceso  p";
            strSQL += " inner join fh_gestion..fh_Estatus s on p.id_estatus=s.id_estatus";
            System.Data.DataSet ds = BuscaInfo(0);
            ogrdDatos.DataSource = ds;
            ogrdDatos.DataBind();
        }
        /// <summary>
        /// MuestraProcedimientoDetalle
        /// </summary>
        /// <param name="idProcedimiento"></param>
        /// <param name="ogrdDatos"></param>
        public void MuestraProcedimientoDetalle(string idProcedimiento, DataGrid ogrdDatos)
        {
            // Shows the procedure's processes in Det_Secuencia order, with the process status name
            // returned as Estatus.
            strSQL = "select p.id_proceso,Prc_Nombre,Est_Nombre Estatus,p.id_Estatus,Det_Secuencia from fh_procedimientodetalle po ";
            strSQL += " inner join fh_procedimiento pr on po.ID_Procedimiento = pr.ID_Procedimiento ";
            strSQL += " inner join fh_proceso p on p.id_proceso=po.id_proceso";
            strSQL += " inner join fh_estatus E on E.id_estatus=p.id_estatus ";
            strSQL += " where po.ID_Procedimiento=" + Parametro(idProcedimiento);
            strSQL += " order by Det_Secuencia";
            System.Data.DataSet ds = BuscaInfo(0);
            ogrdDatos.DataSource = ds;
            ogrdDatos.DataBind();
        }
        
        /// <summary>
        /// CargaModulos
        /// </summary>
        /// <param name="sRol"></param>
        /// <param name="ocboModulos"></param>
        /// <param name="Asignados"></param>
        /// <param name="Modulo"></param>
        public void CargaModulos(string sRol, DropDownList ocboModulos,bool Asignados,string Modulo)
        {
            // DISTINCT over the join to fh_opcion keeps each active module that has at least one
            // option once; modules without options do not appear.
            strSQL = "select distinct mod_alias,m.id_modulo from fh_modulo m";
            strSQL += " inner join fh_opcion o on o.id_modulo=m.id_modulo";
            strSQL += " where m.mod_estatus=1";
            ocboModulos.Items.Clear();
            ocboModulos.Items.Add("");
            ocboModulos.Items.Add("Todos");
            System.Data.DataSet ds = BuscaInfo(0);
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
                {
                    ListItem it = new ListItem(dr["mod_alias"].ToString(), dr["id_modulo"].ToString());
                    ocboModulos.Items.Add(it);
                }
            }
        }
        /// <summary>
        /// CargaProcesos
        /// </summary>
        /// <param name="ocboProcesos"></param>
        /// <param name="Filtrar"></param>
        /// <param name="idGrupo"></param>
        public void CargaProcesos(DropDownList ocboProcesos, bool Filtrar,string idGrupo)
        {
            
            // With Filtrar, active processes already in group idGrupo are left out, so the list
            // offers only processes that can still be added; otherwise every process with
            // id_estatus 1 is listed.
            if (Filtrar)
            {
                strSQL = "select * from fh_proceso where not id_proceso in (select id_proceso from fh_procesogrupodetalle ";
                strSQL += " where id_grupo=" + Parametro(idGrupo) + ") and id_estatus=1";
            }
            else
            {
                strSQL = "select * from fh_proceso where id_estatus=1";
            }
            ocboProcesos.Items.Clear();
            // The prompt is item 0 and its value is its own text.
            ocboProcesos.Items.Add("Seleccione un Proceso");
            System.Data.DataSet ds = BuscaInfo(0);
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
                {
                    ListItem it = new ListItem(dr["Prc_Nombre"].ToString(), dr["id_proceso"].ToString());
                    ocboProcesos.Items.Add(it);
                }
            }
        }
        
        /// <summary>
        /// BuscaRoll
        /// </summary>
        /// <param name="strRol"></param>
        /// <returns></returns>
        public String BuscaRoll(string strRol)
        {
            // Returns the role name for an id; the first row is read directly, so an id with no
            // role makes Rows[0] throw instead of returning a value.
            strSQL = "select * from fh_roll where id_roll=" + Parametro(strRol);
            System.Data.DataSet ds = BuscaInfo(0);
            return ds.Tables[0].Rows[0]["Rol_Nombre"].ToString();
        }
        public String BuscaRoll(int Persona)
        {
            // Returns the id_roll of the first fh_personaroll row for the person, passed as an
            // integer parameter; with several roles, whichever row the server returns first wins.
            strSQL = "select * from fh_personaroll where id_persona=" + Parametro(Persona);
            System.Data.DataSet ds = BuscaInfo(0);
            return ds.Tables[0].Rows[0]["id_roll"].ToString();
        }
        /// <summary>
        /// BuscaPersona
        /// </summary>
        /// <param name="strPersona"></param>
        /// <param name="ocboRoles"></param>
        /// <param name="Entidad"></param>
        /// <returns></returns>
        public System.Data.DataSet BuscaPersona(string strPersona, DropDownList ocboRoles, string Entidad)
        {
            // Searches persons together with their roles, so a person with several roles yields
            // one row per role.
            strSQL = "select * from fh_persona p";
            strSQL += " inner join fh_personaroll pr on pr.id_persona=p.id_persona";
            strSQL += " inner join fh_roll r on  r.id_roll=pr.id_roll";
            // Text that parses as a number is taken as an id, anything else as a substring of
            // per_nombre; a blank strPersona counts as numeric because IsNumeric treats it as 0.
            if (IsNumeric(strPersona))
            {
                strSQL += " where p.id_persona=" + Parametro(strPersona);
            }
            else
            {
                strSQL += " where per_nombre like '%' + " + Parametro(strPersona) + " + '%'";
            }
            // Persons listed as an id_padre in fh_personarelacion are excluded from the result.
            strSQL += " and not p.id_persona in (select id_padre from fh_personarelacion )";
            System.Data.DataSet ds = BuscaInfo(0);
            return ds;
        }
        /// <summary>
        /// MuestraRoles
        /// </summary>
        /// <param name="ogrDatos"></param>
        /// <param name="Filtro"></param>
        public void MuestraRoles(DataGrid ogrDatos, string Filtro)
        {
            // Rol_Estatus 1 shows as ACTIVO, 2 as INACTIVO and any other value, NULL included, as
            // Sin Estatus; a blank Filtro lists every role, ordered by id.
            strSQL = "select Id_Roll,Rol_Nombre, case Rol_Estatus when 1 then 'ACTIVO' when 2 then 'INACTIVO' else 'Sin Estatus' end as Rol_Estatus,j.ID_Jerarquia from fh_roll fr";
            strSQL += " inner join fh_Jerarquia j on fr.id_jerarquia=j.id_jerarquia ";
            if (Filtro.Trim().Length > 0)
                strSQL += " where rol_Nombre like '%' + " + Parametro(Filtro) + " + '%'";
            strSQL += " order by id_roll";
            System.Data.DataSet ds = BuscaInfo(0);
            ogrDatos.DataSource = ds;
            ogrDatos.DataBind();
        }
        /// <summary>
        /// MuestraOpciones
        /// </summary>
        /// <param name="ogrModulos"></param>
        /// <param name="sModulo"></param>
        public void MuestraOpciones(DataGrid ogrModulos, string sModulo)
        {
            strSQL = "select id_opcion,m.id_Modulo,mod_Alias, opc_alias,Opc_Nombre,case when opc_Estatus=1 then 'Activo' else 'Inactivo' end opc_Estatus  from fh_gestion..fh_opcion o";
            strSQL += " inner join fh_gestion..fh_modulo m on  o.id_modulo=m.id_modulo";
            if (sModulo != "Todos")
                strSQL += " where o.id_modulo=" + Parametro(sModulo);
            strSQL += " order by m.id_modulo";
            System.Data.DataSet ds = BuscaInfo(0);
            ogrModulos.DataSource = ds;
            ogrModulos.DataBind();
        }
        /// <summary>
        /// GuardaUsuario
        /// </summary>
        /// <param name="sUsuario"></param>
        /// <param name="sPersona"></param>
        /// <param name="Acceso"></param>
        /// <param name="Nombre"></param>
        /// <param name="ApPaterno"></param>
        /// <param name="ApMaterno"></param>
        /// <param name="Alias"></param>
        /// <param name="Pwd"></param>
        /// <param name="Entidad"></param>
        /// <param name="strRoll"></param>
        /// <param name="Estatus"></param>
        /// <returns></returns>
        public bool GuardaUsuario(string sUsuario, string sPersona, string Acceso, string Nombre,
            string ApPaterno, string ApMaterno, string Alias,
            string Pwd, string Entidad, string strRoll, string Estatus)
        {
            int reg = 0;
                // Saves the user through sp_WebAddUsuario and reads its @resp output back with a
                // trailing SELECT, so the result arrives as the first cell of the DataSet rather
                // than as an output parameter of the command.
                strSQL = "declare @resp int;Exec sp_WebAddUsuario " + Parametro(sUsuario.Trim()) + "," + Parametro(sPersona.Trim()) + "," + Parametro(Acceso.Trim()) + "," + Parametro(Nombre.Trim());
                strSQL += "," + Parametro(ApPaterno.Trim()) + "," + Parametro(ApMaterno.Trim()) + "," + Parametro(Alias.Trim()) + "," + Parametro(Pwd.Trim()) + "," + Parametro(Entidad.Trim()) + "," + Parametro(strRoll.Trim());
                // Argument order matters: the ten trimmed values are @p0 to @p9, the output
                // variable follows, and Estatus, untrimmed, is @p10.
                strSQL += ",@resp output,"+Parametro(Estatus)+";select @resp";
            System.Data.DataSet ds = BuscaInfo(0);
            // A @resp of 1 or more means success; a NULL @resp gives an empty string, which
            // int.Parse rejects with an exception.
            reg = int.Parse(ds.Tables[0].Rows[0][0].ToString());
                return reg>=1;
        }
        /// <summary>
        /// GuardaOpcion
        /// </summary>
        /// <param name="NoOpcion"></param>
        /// <param name="opcNombre"></param>
        /// <param name="Alias"></param>
        /// <param name="idModulo"></param>
        /// <param name="idProceso"></param>
        /// <param name="Estatus"></param>
        /// <returns></returns>
        public bool GuardaOpcion(String NoOpcion, String opcNombre, 
            String Alias, string idModulo, string idProceso, string Estatus)
        {
            int reg = 0;
            // The literal text "null" is turned into DBNull.Value, so it is stored as SQL NULL;
            // any other text, blank included, is sent as given.
            object proceso = idProceso == "null" ? (object)DBNull.Value : idProceso;
            // A blank NoOpcion inserts with MAX(id_opcion)+1 as its id and a non-blank one updates
            // every field of that option.
            if (NoOpcion.Trim().Length == 0)
            {
                strSQL = "declare @id_opcion int; select @id_opcion=max(id_opcion)+1 from fh_opcion;";
                strSQL += "insert into fh_opcion (id_opcion,id_modulo,id_proceso,opc_nombre,opc_alias,opc_Estatus)";
                strSQL += " values(@id_opcion," + Parametro(idModulo) + "," + Parametro(proceso) + "," + Parametro(opcNombre) + "," + Parametro(Alias) + "," + Parametro(Estatus) + ")";
                reg = Ejecuta();
            }
            else
            {
                strSQL = "update fh_opcion set id_modulo=" + Parametro(idModulo) +
                    ",id_proceso=" + Parametro(proceso) + ",opc_nombre=" + Parametro(opcNombre) + ",";
                strSQL += "opc_alias=" + Parametro(Alias) + ",opc_Estatus=" + Parametro(Estatus) + " where id_opcion=" + Parametro(NoOpcion);
                reg = Ejecuta();
            }
            return reg > 0;
        }
        /// <summary>
        /// ClonarUsuario
        /// </summary>
        /// <param name="sPersona"></param>
        /// <param name="Acceso"></param>
        /// <param name="Nombre"></param>
        /// <param name="ApPaterno"></param>
        /// <param name="ApMaterno"></param>
        /// <param name="Alias"></param>
        /// <param name="Pwd"></param>
        /// <param name="Entidad"></param>
        /// <param name="strRoll"></param>
        /// <returns></returns>
        public bool ClonarUsuario(string sPersona, string Acceso, string Nombre,
            string ApPaterno, string ApMaterno, string Alias,
            string Pwd, string Entidad, string strRoll)
        {
            int reg = 0;
            // Passes persona, access, entidad, role and the trimmed alias to sp_webClonaUsuario in
            // that order; true when the procedure reports at least one affected row.
            strSQL = "exec sp_webClonaUsuario " + Parametro(sPersona) + "," + Parametro(Acceso) + "," + Parametro(Entidad) + "," + Parametro(strRoll)+","+ Parametro(Alias.Trim());
            reg = Ejecuta();
            return reg > 0;
        }
        /// <summary>
        /// ClonarRol
        /// </summary>
        /// <param name="strRoll"></param>
        /// <param name="strNvoRoll"></param>
        /// <param name="Jerarquia"></param>
        /// <param name="Entidad"></param>
        /// <param name="NvaEntidad"></param>
        /// <param name="Estatus"></param>
        /// <returns></returns>
        public bool ClonarRol(string strRoll,string strNvoRoll, string Jerarquia,string Entidad,
            string NvaEntidad,string Estatus)
        {
            int reg = 0,rolNvo=0;

            // Copies a role through sp_WebClonaRoll with source role, new role name, jerarquía,
            // source entidad, target entidad and status, in that order; true when any row was
            // affected.
            strSQL = "exec sp_WebClonaRoll " + Parametro(strRoll)+","+ Parametro(strNvoRoll) + "," + Parametro(Jerarquia) + "," +Parametro(Entidad) + "," + Parametro(NvaEntidad) + "," + Parametro(Estatus);
            reg=Ejecuta();
            
            return reg > 0;
        }
        /// <summary>
        /// ConsultaRolesAsignados
        /// </summary>
        /// <param name="Persona"></param>
        /// <param name="sIdentidad"></param>
        /// <returns></returns>
        public System.Data.DataSet ConsultaRolesAsignados(string Persona,string sIdentidad)
        {
            // Returns id and name of each role assigned to the person within entidad sIdentidad.
            strSQL = "select pr.id_roll,rol_Nombre from fh_persona p";
            strSQL += " inner join fh_personaroll pr on pr.id_persona=p.id_persona ";
            strSQL += " inner join fh_roll R on pr.id_roll=R.id_roll";
            strSQL += " where p.id_persona=" + Parametro(Persona) + " and pr.id_entidad="+Parametro(sIdentidad);
            System.Data.DataSet ds = BuscaInfo(0);
            return ds;
        }
        /// <summary>
        /// AgregaOpcion
        /// </summary>
        /// <param name="rol"></param>
        /// <param name="opcion"></param>
        /// <param name="leer"></param>
        /// <param name="guardar"></param>
        /// <param name="sIdentidad"></param>
        /// <returns></returns>
        public bool AgregaOpcion(string rol, string opcion,string leer,string guardar, string sIdentidad)
        {
            bool regresa = false;
            System.Data.DataSet ds;
            // The procedure runs through BuscaInfo, so success is judged only by the absence of an
            // exception: whatever it returns is ignored and any server error becomes false.
            strSQL = "exec sp_webagregaPermiso " + Parametro(rol) + "," + Parametro(opcion) + "," + Parametro(leer) + ","+Parametro(guardar)+"," + Parametro(sIdentidad);
            try
            {
                ds = BuscaInfo(0);
                regresa = true;
            }
            catch (Exception ex)
            {
                regresa = false;
            }
            
            return regresa;
        }
        /// <summary>
        /// EliminaOpcion
        /// </summary>
        /// <param name="rol"></param>
        /// <param name="opcion"></param>
        /// <returns></returns>
        public bool EliminaOpcion(string rol, string opcion)
        {
            bool regresa = false;
            // Deletes the permission linking role and option; false when none existed, so deleting
            // the same pair twice reports false the second time.
            strSQL = "delete fh_permiso where id_roll=" + Parametro(rol) + " and id_opcion=" + Parametro(opcion);
            int reg =Ejecuta();
            if (reg > 0)
            {
                regresa = true;
            }
            else
                regresa = false;
            
            return regresa;
        }
        /// <summary>
        /// MuestraCatUsuario
        /// </summary>
        /// <param name="ogrdUsuarios"></param>
        /// <param name="Filtro"></param>
        public void MuestraCatUsuario(DataGrid ogrdUsuarios, string Filtro)
        {
            // Both branches list persons with a per_nombre, excluding ids 23, 24 and 27 and anyone
            // who is an id_padre in fh_personarelacion, with Nombre built from the trimmed,
            // upper-cased name and two surnames; a non-blank Filtro adds a substring match on
            // per_Nombre.
            if (Filtro.Trim().Length > 0)
            {
                // The inner join on per_estatus leaves out persons whose status has no fh_Estatus
                // row.
                strSQL = "select *,E.est_nombre Estatus,upper(ltrim(rtrim(isnull(per_Nombre,''))))+' '+upper(rtrim(ltrim(isnull(per_Paterno,''))))+  ' '+" +
                "upper(ltrim(rtrim(isnull(per_Materno,'')))) Nombre from fH_persona P inner join fh_Estatus E on E.id_Estatus=P.per_estatus where not per_nombre is null and not p.id_persona in (23,24,27)" +
                " and per_Nombre like '%' + " + Parametro(Filtro) + " + '%' and not p.id_persona in (select id_padre from fh_personarelacion )order by per_Nombre ";
            }
            else
            {
                strSQL = "select *,E.est_nombre Estatus,upper(ltrim(rtrim(isnull(per_Nombre,''))))+' '+upper(rtrim(ltrim(isnull(per_Paterno,''))))+  ' '+" +
                "upper(ltrim(rtrim(isnull(per_Materno,'')))) Nombre  ";
                strSQL += " from fH_persona P ";
                strSQL += " inner join fh_Estatus E on E.id_Estatus=P.per_estatus ";
                strSQL += "  where not per_nombre is null and not p.id_persona in (23,24,27) and not p.id_persona in (select id_padre from fh_personarelacion ) order by per_Nombre";
            }
            System.Data.DataSet ds = BuscaInfo(0);
            ogrdUsuarios.DataSource = ds;
            ogrdUsuarios.DataBind();
        }
        /// <summary>
        /// MuestraCatUsuario
        /// </summary>
        /// <param name="ogrdUsuarios"></param>
        /// <param name="Entidad"></param>
        /// <param name="Persona"></param>
        public void MuestraCatUsuario(DataGrid ogrdUsuarios, string Entidad, string Persona)
        {
            // Stores the caller's role in this entidad in @Rol; if the SELECT matches several
            // rows, the variable keeps the value assigned from the last one.
            strSQL = "declare @Rol int;select @Rol=id_roll from fh_personaroll where id_persona=" + Parametro(Persona) + " and id_entidad=" + Parametro(Entidad) + ";";

            // Grouping in the outer query returns one row per name, person and status, so a person
            // reached through several roles or relations is listed once.
            strSQL += " SELECT DISTINCT t2.nombre, t2.id_persona, t2.per_Estatus,est_nombre as Estatus from (";

            strSQL += " select distinct pr.id_persona,t.id_jerarquia, ltrim(rtrim(upper(per_nombre)))+' '+ltrim(rtrim(isnull(upper(per_paterno),' ')))+' '+" +
                "ltrim(rtrim(isnull(upper(per_materno),' '))) as nombre,rol_Nombre,pr.id_entidad,p.per_Estatus,upper(est_nombre) as est_nombre from fh_personaroll pr ";

            strSQL += " inner join fh_roll fr on pr.id_roll=fr.id_roll";
            // Derived table t pairs a role with every jerarquía whose id is greater than that
            // role's id_jerarquia, so a role at level 3 yields levels 4, 5 and up; the join on t
            // keeps only persons whose role sits on one of those levels.
            strSQL += " inner join " +
                " (" +
                " select j.*,r.id_roll from fh_roll r" +
                " inner join fh_jerarquia j on j.id_jerarquia>r.id_jerarquia" ;
            // For any caller other than "27" the reference role is the caller's own @Rol; for "27"
            // it is role 8.
            if (Persona != "27")
            {
                strSQL +=  " where id_roll=@Rol" ;
            }
            else
            {
                strSQL += " where id_roll=8";
            }
            strSQL += " ) t on t.id_jerarquia=fr.id_jerarquia";

            strSQL += " inner join fh_personarelacion fpr on pr.id_persona=fpr.id_persona ";
            // Callers other than "27" see only persons related to them as id_padre in
            // fh_personarelacion; "27" sees persons with any relation row.
            if (!Persona.Equals("27"))
            {
                strSQL += " and id_padre=" + Parametro(Persona);
            }
            strSQL += " inner join fh_persona p on p.id_persona= pr.id_persona";
            strSQL += " inner join fH_estatus e on p.per_estatus=e.id_estatus";
            // Callers "27" and "24" are not limited to one entidad; every other caller sees only
            // role assignments in the given entidad.
            if (Persona != "27" && Persona != "24")
            {
                strSQL += " where t.id_jerarquia>=fr.id_jerarquia and pr.id_entidad=" + Parametro(Entidad);
            }
            else
            {
                strSQL += " where t.id_jerarquia>=fr.id_jerarquia";
            }
            strSQL += " ) t2";
            strSQL += " left outer join fh_persona p2 on p2.id_persona=t2.id_entidad";
            strSQL += " group by  t2.nombre, t2.id_persona, t2.per_Estatus,est_nombre";
            strSQL += " ORDER BY t2.nombre, t2.id_persona, t2.per_Estatus,est_nombre";
            System.Data.DataSet ds = BuscaInfo(0);
            ogrdUsuarios.DataSource = ds;
            ogrdUsuarios.DataBind();
        }
        /// <summary>
        /// Buscausuario
        /// </summary>
        /// <param name="idUsuario"></param>
        /// <returns></returns>
        public System.Data.DataSet Buscausuario(string idUsuario)
        {
            // One row per role assignment of the person, each with its role as Rol and its
            // entidad.
            strSQL = "select p.*,o.id_roll as Rol,o.ID_Entidad from fh_persona p";
            strSQL += " inner join fh_personaroll o on o.id_persona=p.id_persona ";
            strSQL += " where p.id_persona=" + Parametro(idUsuario);
            System.Data.DataSet ds = BuscaInfo(0);
            return ds;
        }
        /// <summary>
        /// Buscausuario
        /// </summary>
        /// <param name="idUsuario"></param>
        /// <param name="Entidad"></param>
        /// <returns></returns>
        public System.Data.DataSet Buscausuario(int idUsuario, string Entidad)
        {
            // Narrows the previous overload to one entidad; idUsuario is sent as an integer
            // parameter.
            strSQL = "select p.*,o.id_roll as Rol from fh_persona p";
            strSQL += " inner join fh_personaroll o on o.id_persona=p.id_persona ";
            strSQL += " where p.id_persona=" + Parametro(idUsuario) + " and ID_Entidad="+ Parametro(Entidad);
            System.Data.DataSet ds = BuscaInfo(0);
            return ds;
        }
        /// <summary>
        /// consultaCuentas
        /// </summary>
        /// <param name="sPersona"></param>
        /// <returns></returns>
        public System.Data.DataSet consultaCuentas(string sPersona)
        {

            // Unlike CargaCuentas, the name match here is exact with no trimming, access status is
            // not checked, and only account personas with a non-null per_imagen are returned.
            strSQL = "select p.id_persona, acc_base from fh_personaacceso pa";
            strSQL += " inner join fh_acceso a on a.id_Acceso=pa.id_acceso";
            strSQL += " inner join fh_persona p on Per_RazonSocial =a.acc_base";
            strSQL += " where pa.id_persona=" + Parametro(sPersona) + " and not per_imagen is null";
            System.Data.DataSet ds = BuscaInfo(0);
            return ds;
        }
         /// <summary>
        /// MuestraCatOpciones
        /// </summary>
        /// <param name="ogrdOpciones"></param>
        
        public void MuestraCatOpciones(DataGrid ogrdOpciones)
        {
            // Same columns and ordering as MuestraOpciones, with no module filter.
            strSQL = "select id_opcion,m.id_Modulo,mod_Alias, opc_alias,Opc_Nombre,case when opc_Estatus=1 then 'Activo' else 'Inactivo' end opc_Estatus   from fh_gestion..fh_opcion o";
            strSQL += " inner join fh_gestion..fh_modulo m on  o.id_modulo=m.id_modulo";
            strSQL += " order by m.id_modulo";
            System.Data.DataSet ds = BuscaInfo(0);
            ogrdOpciones.DataSource = ds;
            ogrdOpciones.DataBind();
        }
        /// <summary>
        /// IsNumeric
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public bool IsNumeric(string s)
        {
            // Blank text becomes "0" and so counts as numeric; otherwise the text must parse as a
            // double under the current culture, so "12", "-3" and "1.5" pass and "abc" fails. A
            // null s throws at Trim, before the try, instead of returning false.
            if (s.Trim().Length == 0) s = "0";
            try
            {
                double.Parse(s);
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// EncabezadoHTML
        /// </summary>
        /// <returns></returns>
        public string EncabezadoHTML()
        {
            // Returns only the doctype and a HEAD block; the caller must add the BODY and the
            // closing HTML tag.
            string sHTML = "<!DOCTYPE HTML PUBLIC '-//W3C//DTD HTML 4.0 Transitional//EN'>\n";
            sHTML += "<HTML><HEAD>\n";
            sHTML += "<META http-equiv=Content-Type content='text/html; charset=unicode'>\n";
            sHTML += "<META content='MSHTML 6.00.6000.16640' name=GENERATOR>\n";
            sHTML += "<style type='text/css'>\n";
            sHTML += "\t<!--\n";
            sHTML += "body {\n";
            sHTML += "font-family: Geneva, Arial, Helvetica, sans-serif;\n";
            sHTML += "font-size: 10px;\n";
            sHTML += "color:#333333;\n";
            sHTML += "}";
            // The ul#dos rules style the menu list: each link is a 135px-wide block without
            // underline that changes colour on hover.
            sHTML += "ul#dos {  \n";
            sHTML += "list-style:none;\n";
            sHTML += "margin:2;\n";
            sHTML += "padding:0;\n";
            sHTML += "}\n";
            sHTML += "ul#dos li {\n";
            sHTML += "    margin:1px;\n";
            sHTML += "    padding:0;\n";
            sHTML += "    }\n";
            sHTML += "ul#dos li a {\n";
            sHTML += "    display:block;\n";
            sHTML += "    width:135px;\n";
            sHTML += "    height:15;\n";
            sHTML += "    padding:4px 0;\n";
            sHTML += "    text-decoration:none;\n";
            sHTML += "    text-align:left;\n";
            sHTML += "    font-size:10px;\n";
            sHTML += "    color:black;\n";
            sHTML += "    background-color:white;//#fafad2;//#003366;\n";
            sHTML += "    border-left:1px solid #ffffff;//1e90ff;666666;\n";
            sHTML += "    }\n";
            sHTML += "ul#dos li a:hover {\n";
            sHTML += "    color:#4682b4;//FFFFFF;\n";
            sHTML += "    background-color:#dee8d3;//add8e6;//#228b22;\n";
            sHTML += "    border-left-color:C0C0C0;//#000080;//99CC00;\n";
            sHTML += "    }\n";
            sHTML += "--></style>\n";
            sHTML += "</HEAD>\n";
            return sHTML;
             
        }
        /// <summary>
        /// ObtieneSubMenus
        /// </summary>
        /// <param name="idMenu"></param>
        /// <param name="Rol"></param>
        /// <param name="Idioma"></param>
        /// <returns></returns>
        public System.Data.DataSet ObtieneSubMenus(string idMenu, string Rol, string Idioma)
        {
            System.Data.DataSet menus = null;
            // es-BO is handled as es-MX, and blank or es-MX reads Me_Descripcion; any other
            // culture reads Me_en_US here, whatever culture was given.
            if (Idioma.Trim() == "es-BO") Idioma = "es-MX";
            if (Idioma.Trim().Length > 0 && Idioma.Trim() != "es-MX")
            {
                strSQL = "select m.idMenu, me_url, Me_imagen, Me_en_US as Me_Descripcion,me_framedestino,idnivel from fh_menu m";
            }
            else
            {
                strSQL = "select m.idMenu, me_url, Me_imagen, Me_Descripcion,me_framedestino,idnivel from fh_menu m";
            }
            strSQL += " inner join fh_opcion o on o.id_opcion=m.id_opcion";
            strSQL += " inner join fh_permiso p on p.id_opcion=m.id_opcion";
            strSQL += " where " ;

            // Two alternatives select visible level-1 children of idMenu in module 10: the first
            // for a role other than 10, the second only when Rol is 10 and ID_persona equals the
            // Entidad property, which must be set beforehand.
            strSQL += " (id_roll=" + Parametro(Rol) + " and id_modulo=10 and p.Per_visible='s' and idPadre=" + Parametro(idMenu) + " and idnivel=1 and ID_Roll <> 10 )";

            strSQL += " or";
            // Rol is registered three times, so the statement carries six parameters: Rol, idMenu,
            // Rol, idMenu, Rol and Entidad as @p0 to @p5.
            strSQL += " (id_roll=" + Parametro(Rol) + " and id_modulo=10 and p.Per_visible='s' and idPadre=" + Parametro(idMenu) + " and idnivel=1 and "+ Parametro(Rol) +" = 10 And ID_persona = " + Parametro(Entidad) + ")";

            menus = BuscaInfo(0);
            return menus; 
        }
        /// <summary>
        /// ObtieneMenus
        /// </summary>
        /// <param name="Rol"></param>
        /// <param name="Idioma"></param>
        /// <returns></returns>
        public System.Data.DataSet ObtieneMenus(string Rol,string Idioma)
        {
            System.Data.DataSet menus = null;
            // Same culture handling as ObtieneSubMenus for es-BO, es-MX and blank.
            if (Idioma.Trim() == "es-BO") Idioma = "es-MX";
            if (Idioma.Trim().Length > 0 && Idioma.Trim() != "es-MX")
            {
                Idioma = Idioma.Replace('-', '_');
                // A culture such as en-US becomes en_US and names the column [Me_en_US] for the
                // idmenu 0 row; doubling any ] keeps the text inside one bracketed identifier. The
                // other rows always read Me_en_US.
                strSQL = "select idMenu, me_url, Me_imagen,[Me_" + Idioma.Replace("]", "]]") + "] as Me_Descripcion,me_FrameDestino from fh_menu where idmenu=0 union ";
                strSQL += " select m.idMenu, me_url, Me_imagen,Me_en_US as Me_Descripcion,me_FrameDestino from fh_menu m";
            }
            else
            {
                // UNION joins the idmenu 0 row, which has no permission check, with the top-level
                // menus (idPadre 0, idNivel 0) the role may read in module 10; UNION also drops
                // duplicate rows.
                strSQL = "select idMenu, me_url, Me_imagen, Me_Descripcion,me_FrameDestino from fh_menu where idmenu=0 union ";
                strSQL += " select m.idMenu, me_url, Me_imagen, Me_Descripcion,me_FrameDestino from fh_menu m";
            }
            strSQL += " inner join fh_opcion o on o.id_opcion=m.id_opcion";
            strSQL += " inner join fh_permiso p on p.id_opcion=m.id_opcion";
            strSQL += " where id_roll=" + Parametro(Rol) + " and id_modulo=10 and per_Lectura='s'";
            strSQL += " and idPadre=0 and idNivel=0";
            menus = BuscaInfo(0);
            return menus;
           
        }

        /// <summary>
        /// ObtieneSubSubMenus
        /// </summary>
        /// <param name="idSubMenu"></param>
        /// <param name="Rol"></param>
        /// <param name="Idioma"></param>
        /// <returns></returns>
        public System.Data.DataSet ObtieneSubSubMenus(string idSubMenu, string Rol, string Idioma)
        {
            System.Data.DataSet menus = null;
            // Same shape as ObtieneSubMenus for level-2 children, except that a culture other than
            // es-MX picks its own column here, so fr-FR reads [Me_fr_FR].
            if (Idioma.Trim() == "es-BO") Idioma = "es-MX";
            if (Idioma.Trim().Length > 0 && Idioma.Trim() != "es-MX")
            {
                Idioma = Idioma.Replace('-', '_');
                strSQL = "select m.idMenu, me_url, Me_imagen, [Me_" + Idioma.Replace("]", "]]") + "] as Me_Descripcion,me_framedestino from fh_menu m";
            }
            else
            {
                strSQL = "select m.idMenu, me_url, Me_imagen, Me_Descripcion,me_framedestino from fh_menu m";
            }
            strSQL += " inner join fh_opcion o on o.id_opcion=m.id_opcion";
            strSQL += " inner join fh_permiso p on p.id_opcion=m.id_opcion";
            strSQL += " where " ;
            
            strSQL += " (id_roll=" + Parametro(Rol) + " and id_modulo=10 and p.Per_visible='s' and idPadre=" + Parametro(idSubMenu) + " and idnivel=2 and ID_Roll <> 10 )";

            strSQL += " or";
            // As in ObtieneSubMenus, the second alternative depends on the Entidad property, and
            // Rol is registered three times, giving @p0 to @p5.
            strSQL += " (id_roll=" + Parametro(Rol) + " and id_modulo=10 and p.Per_visible='s' and idPadre=" + Parametro(idSubMenu) + " and idnivel=2 and " + Parametro(Rol) + " = 10 And ID_persona = " + Parametro(Entidad) + ")";

            menus = BuscaInfo(0);
            return menus;
        }
    }
}
