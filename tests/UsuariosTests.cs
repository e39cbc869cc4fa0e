/*
 * Integration tests that drive the running web program through `Web` sessions and check both the
 * HTML that comes back and the rows in FH_GESTION. Helpers seed roles, persons and processes
 * straight into the database. Other helpers walk the person and procedure pages. The regex helpers
 * `Fila`, `Casilla` and `Secuencia` find postback targets and control names inside grid HTML. Each
 * test must follow the page order a browser would, because `Post` sends back the form of the last
 * page received. That means getting a page, clicking a button, and only then filling in fields.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Tests;

public class UsuariosTests
{
    /// <summary>
    /// Takes the first eight hex characters of a GUID in "N" format and upper-cases them. For
    /// example, "OPERADOR " becomes a 17-character name. Tests rely on this being unique so that
    /// rows can be read back by name.
    /// </summary>
    static string Nuevo(string prefijo) => prefijo + Guid.NewGuid().ToString("N")[..8].ToUpper();

    /// <summary>The postback target of the "Sel" link of the grid row whose key column holds key.</summary>
    static string Fila(string page, string grid, object key) =>
        Regex.Match(page, $"__doPostBack\\(&#39;({grid}\\$ctl\\d+\\$ctl00)&#39;,&#39;&#39;\\)\">Sel</a></td><td>{key}</td>").Groups[1].Value;

    /// <summary>The name of the check box in column col of the grid row whose key column (after the box) holds key.</summary>
    static string Casilla(string page, string grid, object key, int col = 0) =>
        Regex.Match(page, $"name=\"({grid}\\$ctl\\d+\\$chkSel{col})\" /></td>(<td><input[^>]*/></td>)*<td>{key}</td>").Groups[1].Value;

    /// <summary>
    /// Inserts a role with id max(id_roll)+1, status 1 and the given hierarchy, then reads its id
    /// back by name. The name must be unique, so callers pass a `Nuevo` value.
    /// </summary>
    static int Rol(string nombre, int jerarquia = 3)
    {
        Db.Execute("FH_GESTION", "insert into fh_roll select max(id_roll)+1, @n, 1, @j from fh_roll", ("@n", nombre), ("@j", jerarquia));
        return Convert.ToInt32(Db.Scalar("FH_GESTION", "select id_roll from fh_roll where rol_nombre=@n", ("@n", nombre)));
    }

    /// <summary>
    /// Inserts a person named 'Prueba' with password 'clave' and status 1, then links it to access
    /// 1 and entity 2 and to the role in entity 2. Other tests log in with "clave" or search for
    /// "Prueba".
    /// </summary>
    static int Usuario(string alias, int rol)
    {
        Db.Execute("FH_GESTION", "insert into fh_persona (id_persona, Per_Nombre, Per_Alias, Per_Contrasena, per_estatus, per_FechaUltCambioPwd) select max(id_persona)+1, 'Prueba', @a, 'clave', 1, now() from fh_persona", ("@a", alias));
        var id = Convert.ToInt32(Db.Scalar("FH_GESTION", "select id_persona from fh_persona where Per_Alias=@a", ("@a", alias)));
        Db.Execute("FH_GESTION", "insert into fh_personaacceso (id_persona, id_acceso, id_entidad1) values (@p, 1, 2); insert into fh_personaroll values (@p, @r, 2, 1)", ("@p", id), ("@r", rol));
        return id;
    }

    [Fact]
    public async Task UserCreatedOnThePageLogsInAndIsListed()
    {
        // The role is seeded by SQL, so the role combo on the user page can offer its id.
        var rol = Rol(Nuevo("OPERADOR "));
        var alias = Nuevo("U");
        var web = new Web();
        await web.Login();
        await web.Get("fh_catUsuario.aspx");
        // The New click comes first: the save post is built from the form of the page that click
        // returns.
        await web.Post(("imgNuevo!", ""));
        await web.Post(("txtNombre", "Marta"), ("txtApPater", "Soto"), ("txtApMater", "Vega"), ("txtAlias", alias), ("txtSeguridad", "s3creta"), ("cmbRol", rol.ToString()), ("imgGuardar!", ""));
        Assert.Contains("Usuario Guardado", web.Page);

        // A separate session logs in as the new user. Reaching the page with the "derecha" frame
        // counts as a successful login.
        Assert.Contains("name=\"derecha\"", await new Web().Login(alias, "s3creta"));
        var id = Db.Scalar("FH_GESTION", "select id_persona from fh_persona where Per_Alias=@a", ("@a", alias));
        // `Fila` yields "" when no row matches, so a non-empty target proves the new id is listed.
        Assert.NotEqual("", Fila(await web.Get("fh_catUsuario.aspx"), "grdUsuarios", id));
    }

    [Fact]
    public async Task UserSearchListsOnlyTheUsersOfThatName()
    {
        var alias = Nuevo("B");
        var id = Usuario(alias, Rol(Nuevo("BUSCA ")));
        // The name is set to the unique alias, so a search by that text can match this one person
        // only.
        Db.Execute("FH_GESTION", "update fh_persona set Per_Nombre=@a where id_persona=@p", ("@a", alias), ("@p", id));
        var web = new Web();
        await web.Login();
        await web.Get("fh_catUsuario.aspx");
        await web.Post(("txtBusqueda", alias), ("imgBuscaOrden!", ""));
        Assert.NotEqual("", Fila(web.Page, "grdUsuarios", id));
        // Each grid row has exactly one "Sel" link, so a single match means a single row was
        // listed.
        Assert.Single(Regex.Matches(web.Page, ">Sel</a>"));
    }

    [Fact]
    public async Task UsersPageFindsAUserByName()
    {
        var id = Usuario(Nuevo("U"), 1);
        var clave = Nuevo("C");
        // A unique password makes it possible to search for it as plain text in the page and its
        // view state.
        Db.Execute("FH_GESTION", "update fh_persona set Per_Contrasena=@c where id_persona=@p", ("@c", clave), ("@p", id));
        var web = new Web();
        await web.Login();
        await web.Get("fh_catUsuario.aspx");
        await web.Post(("imgNuevo!", ""));
        await web.Post(("txtBusqueda", "Prueba"), ("imgBuscar!", ""));
        // A row found here is a search hit. Its postback target is used below to choose the user.
        var fila = Fila(web.Page, "grdUsuario", id);
        Assert.NotEqual("", fila);
        // The list sent to the browser, its view state included, holds no password; the user chosen opens with its own.
        var estado = Regex.Match(web.Page, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
        // The view state is Base64. Decoding it as UTF-8 lets any text stored in it be searched
        // alongside the visible page.
        Assert.DoesNotContain(clave, web.Page + System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(estado)));
        // Posting the row's target as `__EVENTTARGET` acts as a click on its "Sel" link.
        await web.Post(("__EVENTTARGET", fila));
        Assert.Contains($"value=\"{clave}\"", web.Page);
    }

    [Fact]
    public async Task UserWithoutNameIsNotSaved()
    {
        var alias = Nuevo("U");
        var web = new Web();
        await web.Login();
        await web.Get("fh_catUsuario.aspx");
        await web.Post(("imgNuevo!", ""));
        await web.Post(("txtAlias", alias), ("txtSeguridad", "x"), ("imgGuardar!", ""));
        Assert.Contains("Debe proporcionar un nombre", web.Page);
        // Compared with 0L because the test expects count(*) to come back as a long.
        Assert.Equal(0L, Db.Scalar("FH_GESTION", "select count(*) from fh_persona where Per_Alias=@a", ("@a", alias)));
    }

    [Fact]
    public async Task RoleIsCreatedThenClonedWithItsOptions()
    {
        // "SUPERVISOR " is 11 characters, so `nombre[11..]` is the eight unique characters.
        var nombre = Nuevo("SUPERVISOR ");
        var web = new Web();
        await web.Login();
        await web.Get("usuariorol.aspx");
        await web.Post(("imgAgregar!", ""));
        await web.Post(("txtDescripcionRol", nombre), ("cmbEstatus", "1"), ("cboNivel", "3"), ("imgGuardar!", ""));
        Assert.Contains("rol guardado satisfactoriamente", web.Page);
        // The query also requires hierarchy 3, confirming the level chosen in `cboNivel` was
        // stored.
        var rol = Convert.ToInt32(Db.Scalar("FH_GESTION", "select id_roll from fh_roll where rol_nombre=@n and id_jerarquia=3", ("@n", nombre)));
        // A new role named by part of an existing role's name takes that role's place.
        await web.Post(("txtDescripcionRol", nombre[11..]), ("imgGuardar!", ""));
        Assert.Contains("rol guardado satisfactoriamente", web.Page);
        Assert.Equal(nombre[11..], Db.Scalar("FH_GESTION", "select rol_nombre from fh_roll where id_roll=@r", ("@r", rol)));
        // Option 201 is granted by SQL so the clone below has a permission to copy.
        Db.Execute("FH_GESTION", "insert into fh_permiso (id_roll, id_opcion) values (@r, 201)", ("@r", rol));

        await web.Get("usuariorol.aspx");
        // The role list is reloaded and the role selected so that the clone button acts on it.
        await web.Post(("__EVENTTARGET", Fila(web.Page, "grdRoles", rol)));
        await web.Post(("imgClonar!", ""));
        var copia = Nuevo("copia ");
        await web.Post(("ed_NuevoRoll", copia), ("cmbNuevaEntidad", "2"), ("cmbJerarquia", "4"), ("cmbEstatus", "1"), ("imgGuardar!", ""));
        Assert.Contains("Rol generado existosamente", web.Page);
        // The clone is looked up by `copia.ToUpper()`, so the assertion expects the new role's
        // name in upper case. It must carry option 201.
        Assert.Equal(201, Db.Scalar("FH_GESTION", "select p.id_opcion from fh_roll r join fh_permiso p on p.id_roll=r.id_roll where r.rol_nombre=@n", ("@n", copia.ToUpper())));
    }

    [Fact]
    public async Task OptionGrantedToARoleAppearsInItsMenu()
    {
        var rol = Rol(Nuevo("CONSULTA "));
        var alias = Nuevo("M");
        // The user's role is the one whose menu is edited below; it logs in later with password
        // "clave".
        Usuario(alias, rol);
        var web = new Web();
        await web.Login();
        await web.Get("Menus.aspx?op=" + rol);
        await web.Post(("imgEditar!", ""));
        // Changing the module combo is sent as its own auto-postback so that the grid of module
        // 10's menus is rendered before boxes are checked.
        await web.Post(("__EVENTTARGET", "cmbModDisponibles"), ("cmbModDisponibles", "10"));
        // Column 1 boxes of the rows keyed 2 and 203 are checked. `Casilla` finds each box by the
        // key cell that follows the row's box cells.
        await web.Post((Casilla(web.Page, "grdMenusDisponibles", 2, 1), "on"), (Casilla(web.Page, "grdMenusDisponibles", 203, 1), "on"), ("Guardar!", ""));
        Assert.Contains("Menu actualizado", web.Page);
        await web.Post(("imgRegresar!", ""));
        // After returning, the page's `AbreVentana` script must open this role's menu view.
        var vista = Regex.Match(web.Page, @"function AbreVentana\(\) \{ window\.open\('([^']*)'").Groups[1].Value;
        Assert.Equal("Menus.aspx?op=" + rol, vista);
        Assert.Contains(">MELVIFEN_Cat_PersonaCab.aspx<", await web.Get(vista));

        var usuario = new Web();
        // The menu frame's src is HTML-encoded in the page, hence `HtmlDecode` before requesting
        // it.
        var menu = Regex.Match(await usuario.Login(alias, "clave"), "src=\"(fh_MenuPrincipal.aspx[^\"]*)\"").Groups[1].Value;
        // The user's menu must offer a link to menu 2.
        Assert.Contains("href='?idMenu=2", await usuario.Get(System.Net.WebUtility.HtmlDecode(menu)));
        var entradas = await usuario.Get("fh_MenuPrincipal.aspx?idMenu=2");
        Assert.Contains("MELVIFEN_Cat_PersonaCab.aspx", entradas);
        // Menu 2's entries show the person page but not the users catalogue.
        Assert.DoesNotContain("fh_catUsuario.aspx", entradas);
    }

    [Fact]
    public async Task ModuleAndMenuOptionAreSaved()
    {
        // The unique module name ends in "_aspx".
        var modulo = Nuevo("prueba_") + "_aspx";
        var web = new Web();
        await web.Login();
        await web.Get("fh_catModulos.aspx");
        await web.Post(("imgNuevo!", ""));
        await web.Post(("txtNombreModulo", modulo), ("txtDescripcionModulo", "Pagina de prueba"), ("imgGuardar!", ""));
        Assert.Contains("modulo guardado exitosamente", web.Page);
        var id = Db.Scalar("FH_GESTION", "select id_modulo from fh_modulo where mod_nombre=@m", ("@m", modulo));

        await web.Get("fh_CatOpcion.aspx");
        await web.Post(("imgNuevo!", ""));
        // `Scalar` returns an object, hence `ToString()` for the combo value.
        await web.Post(("txtNombre", "imgGuardar"), ("txtAliasOpcion", "Guardar"), ("cmbModulo", id.ToString()!), ("imgGuardar!", ""));
        Assert.Contains("Opcion guardada exitosamente", web.Page);
        // The option is expected stored under the new module with no process.
        Assert.Equal("imgGuardar", Db.Scalar("FH_GESTION", "select opc_nombre from fh_opcion where id_modulo=@m and id_proceso is null", ("@m", id)));
    }

    [Fact]
    public async Task PersonGetsARoleInAnAccountAndLogsIn()
    {
        var alias = Nuevo("P");
        // The person gets role 1 in the account row keyed 2 and logs in with "pw1".
        await Persona(alias, 1);
        Assert.Contains("name=\"derecha\"", await new Web().Login(alias, "pw1"));
    }

    /// <summary>A person (PERSONA alias M, password pw1, with the IMEI given) made on the person page and given the role
    /// in FH_GALROLOR's account; its id. Its own session: the person page changes Session["sBase"].</summary>
    internal static async Task<int> Persona(string alias, int rol, string imei = "")
    {
        var web = await NuevaPersona(alias, imei);
        // Read back by alias, which is unique because it comes from `Nuevo`.
        var id = Convert.ToInt32(Db.Scalar("FH_GESTION", "select id_persona from fh_persona where Per_Alias=@a", ("@a", alias)));

        await web.Get("MELVIFEN_Cat_PersonaCab.aspx");
        await web.Post(("TxtBusqueda", alias), ("imgBuscaOrden!", ""));
        // The person's box is checked before opening its roles page; the roles page acts on the
        // checked person.
        await web.Post((Casilla(web.Page, "GrPersona", id), "on"), ("imgRoll!", ""));
        await web.Post(("imgNuevo!", ""));
        // The account row keyed 2 is checked and added before a role can be chosen for it.
        await web.Post((Casilla(web.Page, "DGCuenta", 2), "on"), ("ImgAgregar!", ""));
        await web.Post(("DDLRoll", rol.ToString()), ("imgGuarda!", ""));
        Assert.Contains("Información procesada correctamente.", web.Page);
        return id;
    }

    [Fact]
    public async Task RolesCheckedTogetherAreAllDeleted()
    {
        var alias = Nuevo("R");
        // The session stays on the person page with the person saved.
        var web = await NuevaPersona(alias, "");
        var id = Convert.ToInt32(Db.Scalar("FH_GESTION", "select id_persona from fh_persona where Per_Alias=@a", ("@a", alias)));
        await web.Get("MELVIFEN_Cat_PersonaCab.aspx");
        await web.Post(("TxtBusqueda", alias), ("imgBuscaOrden!", ""));
        await web.Post((Casilla(web.Page, "GrPersona", id), "on"), ("imgRoll!", ""));
        // Each pass reloads the roles page so that New, the account choice and Save start from a
        // fresh form.
        foreach (var rol in new[] { "6", "12" })
        {
            await web.Get("FHL_Cat_PersonaRollCab.aspx");
            await web.Post(("imgNuevo!", ""));
            await web.Post((Casilla(web.Page, "DGCuenta", 2), "on"), ("ImgAgregar!", ""));
            await web.Post(("DDLRoll", rol), ("imgGuarda!", ""));
        }

        await web.Get("FHL_Cat_PersonaRollCab.aspx");
        // The key spans two cells (person id, then role), so each box found is in the row of that
        // person with role 6 or role 12 respectively. Both are deleted in one post.
        await web.Post((Casilla(web.Page, "GrPersonaRoll", $"{id}</td><td>6"), "on"), (Casilla(web.Page, "GrPersonaRoll", $"{id}</td><td>12"), "on"), ("imgEliminar!", ""));

        // No role link of the person is left.
        Assert.Equal(0L, Db.Scalar("FH_GESTION", "select count(*) from fh_personaroll where id_persona=@p", ("@p", id)));
    }

    /// <summary>Saves a new person (PERSONA alias M, password pw1, with the IMEI given) on the person page, in the session given or a new one
    /// logged in; the session stays on the page.</summary>
    static async Task<Web> NuevaPersona(string alias, string imei, Web? web = null)
    {
        // A new logged-in session is made only when none is passed in. This lets a test add a
        // second person in the same session.
        if (web == null)
        {
            web = new Web();
            await web.Login();
        }
        await web.Get("MELVIFEN_Cat_PersonaCab.aspx");
        await web.Post(("imgNuevo!", ""));
        await web.Post(("txtNombre", "PERSONA"), ("txtPaterno", alias), ("txtMaterno", "M"), ("txtAlias", alias), ("txtCon", "pw1"), ("DdlArea", "2"),
            ("TxtIMEI", imei), ("imgGuarda!", ""));
        // The expected message depends on the IMEI: none gives "Información guardada", and any
        // IMEI gives "Teléfono guardado".
        Assert.Contains(imei == "" ? "Información guardada" : "Teléfono guardado", web.Page);
        return web;
    }

    [Fact]
    public async Task APersonSavedWithItsPhoneIsSavedAgain()
    {
        var alias = Nuevo("Q");
        // "35" plus eight characters gives a unique IMEI.
        var web = await NuevaPersona(alias, Nuevo("35"));
        // Saving again from the same page, with an e-mail added, must not report the person's own
        // IMEI as already taken.
        await web.Post(("txtCorreo", alias + "@localhost"), ("imgGuarda!", ""));
        Assert.DoesNotContain("El IMEI ya está asignado", web.Page);
        Assert.Equal(alias + "@localhost", Db.Scalar("FH_GESTION", "select Per_Correo from fh_persona where Per_Alias=@a", ("@a", alias)));

        // The next new person of the session gets its own phone.
        await NuevaPersona(alias + "B", Nuevo("35"), web);
    }

    [Fact]
    public async Task PhoneIsRegisteredForAPerson()
    {
        var alias = Nuevo("T");
        // A user seeded with role 10. The person page is searched by its id as text.
        var id = Usuario(alias, 10);
        var imei = Nuevo("35");
        var web = new Web();
        await web.Login();
        await web.Get("MELVIFEN_Cat_PersonaCab.aspx");
        await web.Post(("TxtBusqueda", id.ToString()), ("imgBuscaOrden!", ""));
        // The person's box is checked before opening the phone form for it.
        await web.Post((Casilla(web.Page, "GrPersona", id), "on"), ("ImgTelefono!", ""));
        await web.Post(("TxtIMEI", imei), ("TxtSerieChip", "8952"), ("TxtDN", "5512345678"), ("TxtMC", "MC1"), ("TxtDescripcion", "Equipo de ruta"),
            ("TxtPlanGPRS", "1GB"), ("TxtPlanTarifa", "Plan 200"), ("TxtPlazo", "12"), ("TxtFechaEntregado", "15/03/2024"),
            ("TxtFechaActivacion", "16/03/2024"), ("TxtFechaVerificacion", "17/03/2024"), ("ImgGuardar!", ""));
        Assert.Contains("Teléfono guardado", web.Page);
        Assert.Contains($"<td>{imei}</td>", web.Page);
        // "15/03/2024" is entered day first and must be read back as 15 March 2024.
        Assert.Equal(new DateTime(2024, 3, 15), Db.Scalar("FH_GESTION", "select PteD_FechaEntregado from FHL_PersonaTelefono where PteI_ID_Persona=@p and PteC_IMEI=@i", ("@p", id), ("@i", imei)));
    }

    /// <summary>
    /// Inserts a process with id max(ID_Proceso)+1 and status 1, then reads its id back by its
    /// unique name.
    /// </summary>
    static int Proceso(string nombre)
    {
        Db.Execute("FH_GESTION", "insert into fh_proceso (ID_Proceso, ID_Estatus, Prc_Nombre) select max(ID_Proceso)+1, 1, @n from fh_proceso", ("@n", nombre));
        return Convert.ToInt32(Db.Scalar("FH_GESTION", "select ID_Proceso from fh_proceso where Prc_Nombre=@n", ("@n", nombre)));
    }

    /// <summary>Opens the process list of a new procedure, through the catalogue, and returns the procedure's id.</summary>
    static async Task<int> ProcesosDeUnProcedimientoNuevo(Web web)
    {
        var nombre = Nuevo("PROC ");
        await web.Get("fh_catProcedimiento.aspx");
        await web.Post(("imgNuevo!", ""));
        await web.Post(("txtDescripcion", nombre), ("cmbEstatus", "1"), ("cmbTipoProcedimiento", "S"), ("chkValidaZona", "on"), ("imgGuardar!", ""));
        Assert.Contains("Procedimiento guardado exitosamente", web.Page);
        // The query also requires `pro_ValidaZona`=1 and type 'S', confirming the check box and
        // type combo were stored.
        var id = Convert.ToInt32(Db.Scalar("FH_GESTION", "select ID_Procedimiento from fh_procedimiento where Pro_Nombre=@n and pro_ValidaZona=1 and Pro_Tipo='S'", ("@n", nombre)));
        await web.Get("fh_catProcedimiento.aspx");
        await web.Post(("__EVENTTARGET", Fila(web.Page, "grdProcedimiento", id)));
        await web.Post(("imgProcesosGrupo!", ""));
        // Leaves the session on the new-process form, whose `grdProceso` grid `Secuencia`
        // searches.
        await web.Post(("imgNuevo!", ""));
        return id;
    }

    /// <summary>
    /// Finds the first sequence box after the cell holding the process id; the lazy `.*?` stops at
    /// the first one. Without Singleline, `.` does not cross a line break, so the cell and the box
    /// must share a line.
    /// </summary>
    static string Secuencia(string page, int proceso) =>
        Regex.Match(page, $"<td>{proceso}</td>.*?name=\"(grdProceso\\$ctl\\d+\\$txtSecuencia)\"").Groups[1].Value;

    [Fact]
    public async Task ProcedureGetsItsProcessesInSequence()
    {
        int a = Proceso(Nuevo("RECIBIR ")), b = Proceso(Nuevo("ENTREGAR "));
        var web = new Web();
        await web.Login();
        var id = await ProcesosDeUnProcedimientoNuevo(web);
        // b is given sequence 1 and a sequence 2, the reverse of their creation order.
        await web.Post((Secuencia(web.Page, b), "1"), (Secuencia(web.Page, a), "2"), ("imgGuardar!", ""));
        Assert.Contains("Informacion guardada", web.Page);
        await web.Post(("imgRegresar!", ""));
        // After returning, b must be listed before a.
        Assert.True(web.Page.IndexOf($"<td>{b}</td>") < web.Page.IndexOf($"<td>{a}</td>"));
        await web.Get("fh_catProcedimiento.aspx");
        await web.Post(("__EVENTTARGET", Fila(web.Page, "grdProcedimiento", id)));
        await web.Post(("imgEditar!", ""));
        await web.Post(("imgDetalleProcedimiento!", ""));
        // The procedure's detail shows the same order.
        Assert.True(web.Page.IndexOf($"<td>{b}</td>") < web.Page.IndexOf($"<td>{a}</td>"));
        // b's sequence 1 is stored, compared as an int.
        Assert.Equal(1, Db.Scalar("FH_GESTION", "select Det_Secuencia from fh_procedimientodetalle where ID_Procedimiento=@p and ID_Proceso=@b", ("@p", id), ("@b", b)));
    }

    [Fact]
    public async Task SequenceWithAGapIsRejected()
    {
        int a = Proceso(Nuevo("PESAR ")), b = Proceso(Nuevo("SELLAR "));
        var web = new Web();
        await web.Login();
        var id = await ProcesosDeUnProcedimientoNuevo(web);
        // Sequence 1 then 3 skips 2 and must be rejected.
        await web.Post((Secuencia(web.Page, a), "1"), (Secuencia(web.Page, b), "3"), ("imgGuardar!", ""));
        Assert.Contains("La secuencia incorrecta, verifique por favor", web.Page);
        // A rejected sequence saves no detail row of the procedure.
        Assert.Equal(0L, Db.Scalar("FH_GESTION", "select count(*) from fh_procedimientodetalle where ID_Procedimiento=@p", ("@p", id)));
    }

    [Fact]
    public async Task ProcessAndProcessGroupAreSaved()
    {
        var proceso = Nuevo("EMPACAR ");
        var web = new Web();
        await web.Login();
        await web.Get("fh_catProceso.aspx");
        await web.Post(("imgNuevo!", ""));
        await web.Post(("txtDescripcion", proceso), ("cmbEstatus", "1"), ("imgGuardar!", ""));
        Assert.Contains("Proceso guardado exitosamente", web.Page);
        var idProceso = Db.Scalar("FH_GESTION", "select ID_Proceso from fh_proceso where Prc_Nombre=@n", ("@n", proceso));

        var grupo = Nuevo("GRUPO ");
        await web.Get("fh_procesogrupo.aspx");
        // Procedure 1, priority 2 and zone 5 are chosen before New.
        await web.Post(("cmbProcedimiento", "1"), ("cmbPrioridades", "2"), ("txtZona", "5"), ("imgNuevo!", ""));
        await web.Post(("txtDescripcion", grupo), ("txtSecuencia", "1"), ("imgGuardar!", ""));
        Assert.Contains("Informacion guardada", web.Page);
        // The query also requires `ID_Persona`=2 along with the priority and zone chosen.
        var idGrupo = Db.Scalar("FH_GESTION", "select ID_Grupo from fh_procesogrupo where Descripcion=@d and ID_Persona=2 and ID_Prioridad=2 and ID_Zona=5", ("@d", grupo));

        await web.Get("fh_procesogrupo.aspx");
        // The group is selected so that its process list opens for it.
        await web.Post(("__EVENTTARGET", Fila(web.Page, "grdProcesoGrupo", idGrupo)));
        await web.Post(("imgProcesos!", ""));
        await web.Post(("imgNuevo!", ""));
        await web.Post(("cmbProceso", idProceso.ToString()!), ("txtTiempoAtencion", "45"), ("imgGuardar!", ""));
        Assert.Contains("Informacion guardada", web.Page);
        // The process is linked to the group with an attention time of 45, compared as an int.
        Assert.Equal(45, Db.Scalar("FH_GESTION", "select TiempoDeAtencion from fh_procesogrupodetalle where ID_Grupo=@g and ID_Proceso=@p", ("@g", idGrupo), ("@p", idProceso)));
    }
}
