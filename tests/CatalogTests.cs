/*
 * Drives the catalog pages through a logged-in Web session the way a browser would, posting form
 * fields and the names of the buttons pressed (written with a trailing "!"), then checks web.Aviso
 * and what the SQL selects return. Most tests follow one path. Abre logs in and opens the list,
 * and imgNuevo and imgGuarda create the item. The list is then opened again and filtered, and
 * Marca ticks the item's row so imgEdit opens it. Valor reads a field of the edit page, and a
 * second imgGuarda changes it. NuevoCliente is shared by the client tests and leaves the session
 * on the client page after its save.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Tests;

/// <summary>The catalog pages: each item is made on its edit page, found with its list's filter and changed.</summary>
public class CatalogTests
{
    /// <summary>
    /// Database name given as the first argument of this class's Db calls; tests on other databases
    /// pass their name as a literal instead.
    /// </summary>
    const string B = "FH_GALROLOR";



    /// <summary>
    /// Finds the first &lt;input&gt; tag whose name attribute is exactly campo, takes the value
    /// attribute inside that tag and HTML-decodes it; for &lt;input name="txtCiudad"
    /// value="Toluca"&gt; it gives "Toluca". When the field or its value attribute is absent, the
    /// empty group makes the result "", so an assertion on it fails as a plain mismatch instead of
    /// throwing.
    /// </summary>
    static string Valor(Web web, string campo) =>
        WebUtility.HtmlDecode(Regex.Match(Regex.Match(web.Page, $"<input[^>]*name=\"{campo}\"[^>]*>").Value, "value=\"([^\"]*)\"").Groups[1].Value);

    /// <summary>The grid row's check box, ticked, of the row that shows the text.</summary>
    static (string, string) Marca(Web web, string texto)
    {
        // Splitting on "<tr" gives one piece per row, and the text must fill a whole cell
        // (">text<"), so a longer name that only contains it does not match. First throws
        // InvalidOperationException when no row shows the text.
        var fila = web.Page.Split("<tr").First(f => f.Contains(">" + texto + "<"));
        // The pair is a form field ready for Post: the name of the row's check box ending in
        // chkSel0, and "on", the value a browser sends for a ticked box. If the row has no such
        // box, the name comes back empty.
        return (Regex.Match(fila, "name=\"([^\"]*chkSel0)\"").Groups[1].Value, "on");
    }

    static async Task<Web> Abre(string pagina)
    {
        // Each call makes its own session, and the login comes before the first page request.
        var web = new Web();
        await web.Login();
        await web.Get(pagina);
        return web;
    }

    [Fact]
    public async Task WarehouseIsAddedFoundAndChanged()
    {
        var nombre = Web.Unico("ALM");
        var web = await Abre("FH_CatAlmacen.aspx");
        await web.Post(("imgNuevo!", ""));
        await web.Post(("txtDescripcion", nombre), ("txtDiferencia", "-6"), ("txtCiudad", "Toluca"), ("imgGuarda!", ""));
        Assert.Equal("Registro guardado", web.Aviso);
        // The new key is taken by its unique description, so the final check reads this same row
        // after the change.
        var id = Db.Scalar(B, "select almacen from almacen where descripcion=@d", ("@d", nombre));

        await web.Get("FH_CatAlmacen.aspx");
        // The list is filtered by the description before Marca, so the wanted row is on the page
        // being searched.
        await web.Post(("txtDescripcion", nombre), ("imgBuscaOrden!", ""));
        await web.Post(Marca(web, nombre), ("imgEdit!", ""));
        // The edit page must show the city saved by the first post, which shows that imgEdit
        // opened this warehouse.
        Assert.Equal("Toluca", Valor(web, "txtCiudad"));
        await web.Post(("txtCiudad", "Puebla"), ("imgGuarda!", ""));
        Assert.Equal("Registro actualizado", web.Aviso);
        Assert.Equal("Puebla", Db.Scalar(B, "select ciudad from almacen where almacen=@a", ("@a", id)));
    }

    [Fact]
    public async Task LocationOfAWarehouseIsAddedFoundAndChanged()
    {
        var loc = Web.Unico("L");
        // Next free warehouse key: on an empty table ifnull gives 0 + 1 = 1, and with a max of 7
        // it gives 8. The warehouse is inserted here so that cboAlmacen can be posted with its
        // key.
        var almacen = Convert.ToInt32(Db.Scalar(B, "select ifnull(max(almacen),0)+1 from almacen"));
        Db.Execute(B, "insert into almacen (almacen, descripcion) values (@a, @d)", ("@a", almacen), ("@d", "Almacen " + loc));
        var web = await Abre("FH_CatLocalidad.aspx");
        await web.Post(("imgNuevo!", ""));
        await web.Post(("cboAlmacen", almacen.ToString()), ("txtLocalidad", loc), ("TxtGrupo", "G1"), ("imgGuarda!", ""));
        Assert.Equal("Registro guardado", web.Aviso);

        await web.Get("FH_CatLocalidad.aspx");
        await web.Post(("txtLocalidad", loc), ("imgBuscaOrden!", ""));
        await web.Post(Marca(web, loc), ("imgEdit!", ""));
        Assert.Equal("G1", Valor(web, "TxtGrupo"));
        // RbStatus 0 is posted with the new group; the check below expects the status column to
        // read INACTIVO next to G2.
        await web.Post(("TxtGrupo", "G2"), ("RbStatus", "0"), ("imgGuarda!", ""));
        Assert.Equal("Registro actualizado", web.Aviso);
        Assert.Equal("G2 INACTIVO", Db.Scalar(B, "select concat(grupo,' ',status) from localizacion where almacen=@a and localizacion=@l", ("@a", almacen), ("@l", loc)));
    }

    [Fact]
    public async Task CalranexBinLocationIsAddedFoundAndChanged()
    {
        var loc = Web.Unico("R");
        var web = await Abre("fh_CatLocalizaciones.aspx");
        await web.Post(("imgNuevo!", ""));
        // Warehouse 2 of FH_CALRANEX is used as it stands. Only the location is new, and its
        // unique name keeps the row apart.
        await web.Post(("Cbo_Almacen", "2"), ("TXT_Localizacion", loc), ("TXT_DesLocali", "Rack"), ("TXT_Piso", "1"), ("TXT_Pasillo", "A"), ("imgGuarda!", ""));
        Assert.Equal("Datos guardados", web.Aviso);
        Assert.Equal("Rack", Db.Scalar("FH_CALRANEX", "select descripcion from localizacion where almacen=2 and localizacion=@l", ("@l", loc)));

        await web.Get("fh_CatLocalizaciones.aspx");
        // The list is filtered by warehouse, not by location, so Marca picks the new row out of
        // all locations of warehouse 2.
        await web.Post(("TXT_Almacen", "2"), ("imgBuscaOrden!", ""));
        await web.Post(Marca(web, loc), ("imgEdit!", ""));
        // The edit page must show the warehouse's description, compared with the one the almacen
        // table holds for key 2.
        Assert.Equal(Db.Scalar("FH_CALRANEX", "select Descripcion from almacen where Almacen=2"), Valor(web, "TXT_DesAlma"));
        // Location, floor and aisle are posted again along with the new description; the check
        // reads description and floor joined by a space.
        await web.Post(("TXT_Localizacion", loc), ("TXT_DesLocali", "Rack alto"), ("TXT_Piso", "2"), ("TXT_Pasillo", "A"), ("imgGuarda!", ""));
        Assert.Equal("Rack alto 2", Db.Scalar("FH_CALRANEX", "select concat(descripcion,' ',piso) from localizacion where almacen=2 and localizacion=@l", ("@l", loc)));
    }

    [Fact]
    public async Task ProductIsAddedFoundAndChanged()
    {
        var clave = Web.Unico("P");
        var web = await Abre("fh_CatProductos.aspx");
        await web.Post(("imgNuevo!", ""));
        // cbo_Comportamiento S is what the final check expects to find in BSerie after only the
        // description has changed.
        await web.Post(("txtNoProducto", clave), ("txtDescripcion", "Radio " + clave), ("cboFamilia", "1"),
            ("txtMinimo", "1"), ("txtMaximo", "10"), ("cbo_Comportamiento", "S"), ("imgGuarda!", ""));
        Assert.Equal("Datos guardados", web.Aviso);

        await web.Get("fh_CatProductos.aspx");
        // On this list the search box is named TextBox1.
        await web.Post(("TextBox1", clave), ("imgBuscaOrden!", ""));
        await web.Post(Marca(web, clave), ("imgEdit!", ""));
        Assert.Equal("Radio " + clave, Valor(web, "txtDescripcion"));
        await web.Post(("txtDescripcion", "Radio azul"), ("imgGuarda!", ""));
        Assert.Equal("Radio azul S", Db.Scalar(B, "select concat(Descripcion,' ',BSerie) from producto where ClaveProducto=@c", ("@c", clave)));
    }

    [Fact]
    public async Task BrandIsAddedFoundAndChanged()
    {
        var nombre = Web.Unico("MARCA");
        var web = await Abre("FH_MarcaCab.aspx");
        await web.Post(("imgNuevo!", ""));
        // Fabricante 1 is posted only on creation; the final check finds the brand by its new name
        // and expects that manufacturer to be kept.
        await web.Post(("cmbFabricante", "1"), ("txtDescripcion", nombre), ("imgGuarda!", ""));
        // This page's notice is capitalized differently ("Datos Guardados") and is compared
        // exactly.
        Assert.Equal("Datos Guardados", web.Aviso);

        await web.Get("FH_MarcaCab.aspx");
        await web.Post(("txtBusca", nombre), ("imgBuscaOrden!", ""));
        await web.Post(Marca(web, nombre), ("imgEdit!", ""));
        Assert.Equal(nombre, Valor(web, "txtDescripcion"));
        await web.Post(("txtDescripcion", nombre + "X"), ("imgGuarda!", ""));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar(B, "select Fabricante from marca where descripcion=@d", ("@d", nombre + "X"))));
    }

    /// <summary>Saves a new client with its first delivery place from the client page; returns its number.</summary>
    static async Task<string> NuevoCliente(Web web, string prefijo = "")
    {
        // The number is the unique value without its first character and leading zeros, after the
        // optional prefix: were Web.Unico("") to give "X0042", the number would be "42", or "D-42"
        // with the prefix "D-".
        var numero = prefijo + Web.Unico("").Substring(1).TrimStart('0');
        await web.Get("fhCatClientes.aspx");
        await web.Post(("imgNuevo!", ""));
        // Postal code 44100 is looked up before anything is saved, and the assertion checks that
        // the lookup filled the colony on the page.
        await web.Post(("txtCPCliente", "44100"), ("btnBuscaCP!", ""));
        Assert.Equal("CENTRO", Valor(web, "txtColonia"));
        await web.Post(("txtNoCte", numero), ("txtRazonSocial", "Cliente " + numero), ("txtDireccion", "Juarez 1"),
            ("cmbEstado", "JAL"), ("cmbPais", "1"), ("imgGuarda!", ""));
        Assert.Equal("Registro guardado", web.Aviso);
        return numero;
    }

    [Fact]
    public async Task ClientIsAddedFoundAndChanged()
    {
        var web = await Abre("fhCatClientes.aspx");
        var numero = await NuevoCliente(web);
        // Saving a client also stores its first delivery place: the join finds a place of this
        // client whose street is the address posted in NuevoCliente.
        Assert.Equal("Juarez 1", Db.Scalar(B, "select el.Calle from cliente c join entregalugar el on el.Cliente=c.Cliente where c.NumeroCliente=@n", ("@n", numero)));

        await web.Get("fhCatClientes.aspx");
        await web.Post(("txtNoCliente", numero), ("imgBuscaOrden!", ""));
        await web.Post(Marca(web, numero), ("imgEdit!", ""));
        Assert.Equal("Cliente " + numero, Valor(web, "txtRazonSocial"));
        await web.Post(("txtRazonSocial", "Cliente Norte"), ("imgGuarda!", ""));
        Assert.Equal("Registro actualizado", web.Aviso);
        Assert.Equal("Cliente Norte", Db.Scalar(B, "select RazonSocial from cliente where NumeroCliente=@n", ("@n", numero)));
    }

    [Fact]
    public async Task ADalrotroClientKeepsItsNumberAsWritten()
    {
        // NuevoCliente runs on the session CargasTests.Cuenta returns for FH_DALROTRO, with the
        // prefix "D-". The lookup by the full number, prefix included, shows that the number is
        // stored as posted.
        var numero = await NuevoCliente(await CargasTests.Cuenta("FH_DALROTRO", 2679), "D-");
        Assert.Equal("Cliente " + numero, Db.Scalar("FH_DALROTRO", "select RazonSocial from cliente where NumeroCliente=@n", ("@n", numero)));
    }

    [Fact]
    public async Task DeliveryPlaceOfAClientIsAddedFoundAndChanged()
    {
        var web = await Abre("fhCatClientes.aspx");
        var numero = await NuevoCliente(web);
        // This is the client's internal key, used at the end to find its second place.
        var cliente = Db.Scalar(B, "select Cliente from cliente where NumeroCliente=@n", ("@n", numero));
        await web.Get("fhCatClientes.aspx");
        await web.Post(("txtNoCliente", numero), ("imgBuscaOrden!", ""));
        // On the client list, the ticked row and imgLugaresEntrega open that client's delivery
        // places.
        await web.Post(Marca(web, numero), ("imgLugaresEntrega!", ""));
        await web.Post(("imgNuevo!", ""));
        // Days are sent as ",1," and dates as day/month/year with separate times; the list check
        // below expects them shown as Lunes and as year-month-day timestamps.
        await web.Post(("txtDireccion", "Hidalgo 5"), ("txtCPCliente", "44200"), ("cmbEstado", "JAL"), ("cmbPais", "1"),
            ("cmbTipoCliente", "L"), ("cmbZona", "1"), ("cmbDias", ",1,"), ("da_FechaInicio", "15/12/2026"), ("Ed_TimeInicio", "09:00"),
            ("da_FechaTermino", "16/12/2026"), ("Ed_TimeFin", "18:30"), ("imgGuarda!", ""));
        Assert.Equal("Lugar de entrega guardado", web.Aviso);

        // The client's first place (Juarez 1) is listed before it: the search leaves Hidalgo 5 as the only row, and that row is edited.
        await web.Get("fh_catLugarEntregaCte.aspx");
        await web.Post(("txtNoCliente", "Hidalgo"), ("imgBuscar!", ""));
        await web.Post(Marca(web, "Hidalgo 5"), ("imgEdit!", ""));
        Assert.Equal("Hidalgo 5", Valor(web, "txtDireccion"));
        // The \s* allows white space between the start timestamp and the end of its cell.
        Assert.Matches("Lunes</td><td>2026-12-15 09:00:00\\s*</td><td>2026-12-16 18:30:00", web.Page);
        await web.Post(("txtDireccion", "Hidalgo 7"), ("imgGuarda!", ""));
        // EntregaLugar is 2 because NuevoCliente's place is the first, so the place added here is
        // this client's second.
        Assert.Equal("Hidalgo 7", Db.Scalar(B, "select Calle from entregalugar where Cliente=@c and EntregaLugar=2", ("@c", cliente)));
    }

    [Fact]
    public async Task DeliveryPlaceIsAddedRightAfterTheClientIsSaved()
    {
        var web = await Abre("fhCatClientes.aspx");
        var numero = await NuevoCliente(web);
        // The add-place button, named inmgAgregaEntregaLugar, is pressed on the page the client
        // save left, without going back to the list.
        await web.Post(("inmgAgregaEntregaLugar!", ""));
        await web.Post(("txtDireccion", "Morelos 3"), ("txtCPCliente", "44200"), ("cmbEstado", "JAL"), ("cmbPais", "1"), ("cmbTipoCliente", "L"), ("cmbZona", "1"), ("imgGuarda!", ""));
        Assert.Equal("Lugar de entrega guardado", web.Aviso);
        // Exactly one place of this client must have the street Morelos 3.
        Assert.Equal(1L, Db.Scalar(B, "select count(*) from cliente c join entregalugar el on el.Cliente=c.Cliente where c.NumeroCliente=@n and el.Calle='Morelos 3'", ("@n", numero)));
    }

    [Fact]
    public async Task CustomerTypeIsAddedFoundAndChanged()
    {
        var nombre = Web.Unico("TIPO");
        var web = await Abre("fh_CatTipoCliente.aspx");
        await web.Post(("imgNuevo!", ""));
        await web.Post(("txtDescripcion", nombre), ("imgGuarda!", ""));
        Assert.Equal("Registro guardado", web.Aviso);
        // Saved again on the same page, the new type is changed, not added twice.
        await web.Post(("imgGuarda!", ""));
        Assert.Equal(1L, Db.Scalar(B, "select count(*) from tipocliente where Descripcion=@d", ("@d", nombre)));

        await web.Get("fh_CatTipoCliente.aspx");
        // On this page the filter box is also named txtNoCliente.
        await web.Post(("txtNoCliente", nombre), ("imgBuscaOrden!", ""));
        await web.Post(Marca(web, nombre), ("imgEdit!", ""));
        await web.Post(("txtDescripcion", nombre + "X"), ("imgGuarda!", ""));
        Assert.Equal("Registro actualizado", web.Aviso);
        Assert.Equal(1L, Db.Scalar(B, "select count(*) from tipocliente where Descripcion=@d", ("@d", nombre + "X")));
    }

    [Fact]
    public async Task CarrierIsAddedFoundAndChanged()
    {
        var nombre = Web.Unico("TRANSP");
        var web = await Abre("FH_CarrierCab.aspx");
        await web.Post(("imgNuevo!", ""));
        // The carrier's name field is named txtDescripcionCondVta, as on the priority page.
        await web.Post(("txtDescripcionCondVta", nombre), ("imgGuarda!", ""));
        Assert.Equal("Registro guardado", web.Aviso);

        await web.Get("FH_CarrierCab.aspx");
        await web.Post(("txtNoCliente", nombre), ("imgBuscaOrden!", ""));
        await web.Post(Marca(web, nombre), ("imgEdit!", ""));
        await web.Post(("txtDescripcionCondVta", nombre + "X"), ("imgGuarda!", ""));
        Assert.Equal("Registro actualizado", web.Aviso);
        // Carriers are counted in the FHL database, not in B.
        Assert.Equal(1L, Db.Scalar("FHL", "select count(*) from carrier where car_descripcion=@d", ("@d", nombre + "X")));
    }

    [Fact]
    public async Task BoxTypeIsAddedFoundAndChanged()
    {
        var nombre = Web.Unico("CAJA");
        var web = await Abre("FH_Cat_TipoCajaCab.aspx");
        await web.Post(("imgNuevo!", ""));
        await web.Post(("TxtTc_Descripcion", nombre), ("TxtTc_Alto", "10"), ("TxtTc_Largo", "20"), ("TxtTc_Ancho", "30"), ("imgGuarda!", ""));
        Assert.Equal("Tipo de caja guardado", web.Aviso);

        await web.Get("FH_Cat_TipoCajaCab.aspx");
        await web.Post(("TxtBusqueda", nombre), ("imgBuscaOrden!", ""));
        await web.Post(Marca(web, nombre), ("imgEdit!", ""));
        // The edit page shows the length with two decimals, so 20 comes back as "20.00".
        Assert.Equal("20.00", Valor(web, "TxtTc_Largo"));
        await web.Post(("TxtTc_Largo", "25"), ("imgGuarda!", ""));
        // The stored Tc_Largo is compared as the decimal 25.
        Assert.Equal(25m, Db.Scalar(B, "select Tc_Largo from tipocaja where Tc_Descripcion=@d", ("@d", nombre)));
    }

    [Fact]
    public async Task PriorityIsAddedFoundAndChanged()
    {
        var nombre = Web.Unico("PRIO");
        var web = await Abre("fh_catprioridad.aspx");
        await web.Post(("imgNuevo!", ""));
        await web.Post(("txtDescripcionCondVta", nombre), ("imgGuarda!", ""));
        Assert.Equal("Registro guardado", web.Aviso);

        await web.Get("fh_catprioridad.aspx");
        await web.Post(("TextBox1", nombre), ("imgBuscaOrden!", ""));
        await web.Post(Marca(web, nombre), ("imgEdit!", ""));
        await web.Post(("txtDescripcionCondVta", nombre + "X"), ("imgGuarda!", ""));
        Assert.Equal("Registro actualizado", web.Aviso);
        Assert.Equal(1L, Db.Scalar("FH_GESTION", "select count(*) from fh_prioridad where pri_nombre=@d", ("@d", nombre + "X")));

        // The list is filtered again by the old name and then imgMuestraTodo is pressed. The page
        // must then list the priority with the lowest id_prioridad, whole in its cell.
        await web.Get("fh_catprioridad.aspx");
        await web.Post(("TextBox1", nombre), ("imgBuscaOrden!", ""));
        await web.Post(("imgMuestraTodo!", ""));
        Assert.Contains(">" + Db.Scalar("FH_GESTION", "select pri_nombre from fh_prioridad order by id_prioridad limit 1") + "<", web.Page);
    }

    [Fact]
    public async Task SalesConditionIsAddedAndChanged()
    {
        var nombre = Web.Unico("COND");
        var web = new Web();
        // Login's landing page is kept because this test reaches the catalog through the menu
        // instead of Abre.
        var landing = await web.Login();
        // The landing page names the menu in a src attribute, and that address is HTML-decoded
        // (for example &amp; to &) before it is requested.
        await web.Get(WebUtility.HtmlDecode(Regex.Match(landing, "src=\"(fh_MenuPrincipal.aspx[^\"]*)\"").Groups[1].Value));
        await web.Get("fh_MenuPrincipal.aspx?idMenu=1");
        // The single quote after href= is optional, so the link is found whether or not it is
        // quoted.
        await web.Get(Regex.Match(web.Page, "href='?(fh_catcondicionventa\\.aspx)").Groups[1].Value);
        // The id=0 link opens an empty condition.
        await web.Get(Regex.Match(web.Page, "href=\"(fh_condicionventa\\.aspx\\?id=0)\"").Groups[1].Value);
        await web.Post(("txtDescripcionCondVta", nombre), ("imgGuarda!", ""));
        // After the save, txtNoCondicionVta holds the new key, which the row check and the list
        // link then use.
        var id = Valor(web, "txtNoCondicionVta");
        Assert.Equal(nombre, Db.Scalar(B, "select oco_nombre from ordencondicion where id_ordencondicion=@i", ("@i", id)));

        // imgRegresar goes back to the list, where the new key must show as a link to its own edit
        // page.
        await web.Post(("imgRegresar!", ""));
        Assert.Contains($"<a href=\"fh_condicionventa.aspx?id={id}\">{id}</a>", web.Page);
        await web.Get("fh_condicionventa.aspx?id=" + id);
        Assert.Equal(nombre, Valor(web, "txtDescripcionCondVta"));
        await web.Post(("txtDescripcionCondVta", nombre + "X"), ("imgGuarda!", ""));
        Assert.Equal("Registro actualizado", web.Aviso);
        Assert.Equal(nombre + "X", Db.Scalar(B, "select oco_nombre from ordencondicion where id_ordencondicion=@i", ("@i", id)));
    }

    [Fact]
    public async Task TicketRelationIsAddedFoundAndChanged()
    {
        var padre = Web.Unico("T");
        var web = await Abre("FH_Cat_IncidenciaRelacion.aspx");
        // There is no imgNuevo here: the parent ticket is searched first, and the related ticket
        // is saved against it.
        await web.Post(("txtTicketPadre", padre), ("imgBuscaOrden!", ""));
        await web.Post(("TxtTicketHijo", padre + "H"), ("txtReferencia", "Reenvio"), ("imgGuarda!", ""));
        Assert.Equal("Relación guardada", web.Aviso);

        // After the save, the same page lists the child ticket, so it is ticked without reopening
        // the list.
        await web.Post(Marca(web, padre + "H"), ("imgEdit!", ""));
        Assert.Equal("Reenvio", Valor(web, "txtReferencia"));
        await web.Post(("txtReferencia", "Cambio de equipo"), ("cboEstatus", "0"), ("imgGuarda!", ""));
        // cboEstatus 0 must be stored as Id_Estatus 0 next to the new reference.
        Assert.Equal("Cambio de equipo 0", Db.Scalar("FHL", "select concat(Inr_Referencia,' ',Id_Estatus) from fhl_incidenciarelacion where Inr_TicketPadre=@p", ("@p", padre)));
    }

    [Fact]
    public async Task EmptyRequiredFieldsShowTheirMessageAndSaveNothing()
    {
        var nombre = Web.Unico("VACIO");
        // The warehouse edit page opens directly with id=0.
        var web = await Abre("Fh_CatAlmacenEdit.aspx?id=0");
        // Each page is posted with a required field left out. The unique name goes into a field
        // that would be saved, so a count of 0 shows that no row was written.
        await web.Post(("txtCiudad", nombre), ("txtDiferencia", "-6"), ("imgGuarda!", ""));
        Assert.Equal("Es necesario escribir la descripción", web.Aviso);
        Assert.Equal(0L, Db.Scalar(B, "select count(*) from almacen where ciudad=@c", ("@c", nombre)));

        await web.Get("fh_producto.aspx?id=0");
        await web.Post(("txtNoProducto", nombre), ("txtMinimo", "1"), ("txtMaximo", "10"), ("imgGuarda!", ""));
        Assert.Equal("Debes Escribir la descripción", web.Aviso);
        Assert.Equal(0L, Db.Scalar(B, "select count(*) from producto where ClaveProducto=@c", ("@c", nombre)));

        await web.Get("FH_Cat_IncidenciaRelacion.aspx");
        // Without TxtTicketHijo, the relation must be refused.
        await web.Post(("txtTicketPadre", nombre), ("txtReferencia", "Sin hijo"), ("imgGuarda!", ""));
        Assert.Equal("Capture el ticket padre y el ticket relacionado", web.Aviso);
        Assert.Equal(0L, Db.Scalar("FHL", "select count(*) from fhl_incidenciarelacion where Inr_TicketPadre=@p", ("@p", nombre)));
    }
}
