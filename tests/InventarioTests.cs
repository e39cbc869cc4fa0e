/*
 * Tests that drive the inventory and relocation pages through Web and check their HTML grids,
 * their .xls downloads and the rows left behind. Entrada seeds a separate warehouse and product
 * for each test under one random number, so tests never share stock. Filas flattens the table rows
 * holding a text into pipe-joined cells, Fila finds the name of such a row's tick box, and
 * Confirma replays a script confirmation. Relocation tests call NuevaOrden, then Partidas, then
 * Reubica, and finally Orden again to post or report the order. Each step relies on the page the
 * Web session was left on by the step before.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using NPOI.HSSF.UserModel;

namespace Tests;

/// <summary>Inventory queries, their Excel exports, relocation orders and the backup of old inbound orders.</summary>
public class InventarioTests
{
    /// <summary>
    /// Passed as the first argument of every Db call in this class.
    /// </summary>
    const string B = "FH_GALROLOR";


    /// <summary>A warehouse with locations A-01 and B-01 and a product, put in at A-01 by posting an inbound order.
    /// The warehouse, product, order and ticket share one number.</summary>
    static (int Almacen, string Clave) Entrada(int cantidad)
    {
        // The number has six digits, from 100000 to 999999. For example, 123456 gives the clave
        // INV123456.
        int a = Random.Shared.Next(100000, 1000000);
        var clave = "INV" + a;
        // The warehouse description is the clave, so the warehouse list reads "INV123456-Toluca",
        // which is what Consulta matches. B-01 starts empty and is where the relocation tests send
        // stock. 'Equipo' is the description the grid assertions expect.
        Db.Execute(B, "insert into almacen (almacen, descripcion, ciudad) values (@a, @k, 'Toluca');" +
            "insert into localizacion (almacen, localizacion, descripcion) values (@a, 'A-01', 'A-01'), (@a, 'B-01', 'B-01');" +
            "insert into producto (producto, claveproducto, descripcion, bserie) values (@a, @k, 'Equipo', 'N');" +
            "insert into idiomaproducto (producto, idioma, descripcion) values (@a, 'INGLES', 'Equipo');" +
            "insert into ordenentrada (id_ordenentrada, id_incidencia, almacen, oen_referencia, oen_fecha) values (@a, @a, @a, @k, now());" +
            "insert into ordenentradadetalle (id_ordenentradadetalle, id_ordenentrada, producto, oed_consecutivo, oed_cantidad, localizacion) " +
            "values (@a, @a, @a, 1, @n, 'A-01');" +
            "call sp_CargaEntradaMasivaWeb(0, 0, 0, 0, @a, 1)", ("@a", a), ("@k", clave), ("@n", cantidad));
        return (a, clave);
    }

    /// <summary>The name of the row's tick box in a grid, for the row that holds the text.</summary>
    static string Fila(Web web, string texto) =>
        Regex.Match(web.Page.Split("<tr").First(f => f.Contains(">" + texto + "<")), "name=\"([^\"]*chkSel0)\"").Groups[1].Value;

    /// <summary>The cells of the grid rows that hold the text, each row as "cell|cell|...".</summary>
    static string[] Filas(Web web, string texto) => web.Page.Split("<tr").Where(f => f.Contains(">" + texto + "<"))
        .Select(f => string.Join("|", Regex.Matches(f, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline).Select(m => m.Groups[1].Value.Trim()))).ToArray();

    /// <summary>Accepts the confirmation the page asks for, posting its form to the address the script gives.</summary>
    static async Task Confirma(Web web)
    {
        // Takes the address from the first script assignment of the form ".action='...?do=...'".
        // Group 1 is the text between the quotes.
        var accion = Regex.Match(web.Page, @"\.action='([^']*\?do=[^']*)'").Groups[1].Value;
        // An empty match means the page asked for no confirmation, so the test stops rather than
        // posting to a blank address.
        Assert.NotEqual("", accion);
        // Rewrites the action attribute of every form tag and keeps its prefix through ${1}. The
        // braces stop the group number from merging with an address that starts with a digit.
        web.Page = Regex.Replace(web.Page, "(<form[^>]*action=\")[^\"]*", "${1}" + accion);
        await web.Post();
    }

    /// <summary>Chooses the warehouse and types the product in the inventory query.</summary>
    static async Task Consulta(Web web, string clave)
    {
        await web.Get("FH_ConsultaInventarioCab.aspx");
        // Picks the cmbAlmacen entry labelled with the clave and "-Toluca", as Entrada made it,
        // and posts the value that entry carries.
        var indice = Regex.Match(web.Page, $"name=\"cmbAlmacen\" value=\"(\\d+)\"[^>]*>{clave}-Toluca").Groups[1].Value;
        await web.Post(("cmbAlmacen", indice), ("ed_Producto", clave), ("imgBusca!", ""));
    }

    /// <summary>
    /// Entrada(5) should give one grid row ending with the product, 'Equipo', 5, the warehouse, 0
    /// and 5. EndsWith lets the leading cells, such as the tick box, vary.
    /// </summary>
    [Fact]
    public async Task StockOfAnInboundOrderShowsInTheQueryAndItsDetail()
    {
        var (almacen, clave) = Entrada(5);
        var web = new Web();
        await web.Login();
        // The frames page must point to the header page before the query is run on it.
        await web.Get("FH_ConsultaInventarioFrames.asp");
        Assert.Contains("FH_ConsultaInventarioCab.aspx", web.Page);
        await Consulta(web, clave);
        Assert.EndsWith($"|{clave}|Equipo|5|{almacen}|0|5", Filas(web, clave).Single());

        // Consultar answers with a script that sets location to the detail page instead of the
        // page itself, so the test reads that address and follows it with Get.
        await web.Post((Fila(web, clave), "on"), ("imgConsultar!", ""));
        var detalle = Regex.Match(web.Page, @"location='(fh_ConsultainventarioDet\.aspx\?[^']*)'").Groups[1].Value;
        await web.Get(detalle);
        Assert.Contains(">A-01<", web.Page);
        Assert.Contains(">" + almacen + "<", web.Page);
        // The detail has to show location A-01, the warehouse and a row with the quantity 5.
        Assert.Contains(Filas(web, clave), f => f.Contains("|5|"));
    }

    /// <summary>
    /// Seven units are put in so the quantity cells can't be confused with the other numbers in the
    /// row.
    /// </summary>
    [Fact]
    public async Task InventoryExcelOpensWithNpoiAndHoldsTheRows()
    {
        var (almacen, clave) = Entrada(7);
        var web = new Web();
        await web.Login();
        await Consulta(web, clave);
        await web.Post((Fila(web, clave), "on"), ("imgExcel!", ""));
        // HSSFWorkbook reads only the legacy .xls format, so opening the download also proves it
        // is such a workbook.
        var hoja = new HSSFWorkbook(new MemoryStream(web.Bytes)).GetSheetAt(0);
        // LastRowNum is zero-based, hence the +1. GetRow returns null for rows never written, and
        // those are dropped.
        var filas = Enumerable.Range(0, hoja.LastRowNum + 1).Select(hoja.GetRow).Where(r => r != null)
            .Select(r => string.Join("|", r.Cells.Select(c => c.ToString()))).ToList();
        // The expected row is the warehouse, product, 'Equipo', A-01, an empty cell, the product
        // again, 7, 0 and 7.
        Assert.Contains($"{almacen}|{clave}|Equipo|A-01||{clave}|7|0|7", filas);
    }

    /// <summary>Finds a relocation order by its reference and ticks it in the orders list; the list is opened anew unless told to stay on the address it has.</summary>
    static async Task<(string, string)> Orden(Web web, string referencia, bool abre = true)
    {
        // Only the cancelled-confirmation test passes abre false, to keep posting from the address
        // the confirmation left.
        if (abre) await web.Get("FH_OrdenReubicacionCab.aspx");
        await web.Post(("Ed_BuscarOrden", referencia), ("imgBuscaOrden!", ""));
        // Returns the tick box name with "on", ready to be passed to Post next to a button field.
        return (Fila(web, referencia), "on");
    }

    /// <summary>Opens the lines of a relocation order from the orders list, then the relocation page of its frames.</summary>
    static async Task Partidas(Web web, string referencia)
    {
        // The answer only names FH_Reubicacion.aspx inside its frames, so the page is fetched
        // directly afterwards.
        await web.Post(await Orden(web, referencia), ("imgPartidas!", ""));
        Assert.Contains("FH_Reubicacion.aspx", web.Page);
        await web.Get("FH_Reubicacion.aspx");
    }

    /// <summary>Logs in and makes, on FH_OrdenReubicacionCab, a relocation order for a new warehouse holding 5 units at A-01.</summary>
    static async Task<(Web, int, string)> NuevaOrden()
    {
        var (almacen, clave) = Entrada(5);
        var web = new Web();
        await web.Login();
        await web.Get("FH_OrdenReubicacionCab.aspx");
        await web.Post(("imgNuevo!", ""));
        // "txtReferecia" is spelled as the page spells it. Using the clave as the reference lets
        // Orden find the order later.
        await web.Post(("cmbAlmacen", almacen.ToString()), ("txtReferecia", clave), ("imgGuarda!", ""));
        Assert.Equal("Datos Guardados", web.Aviso);
        return (web, almacen, clave);
    }

    /// <summary>Finds the product on FH_Reubicacion, ticks its line and relocates the quantity given to B-01.</summary>
    static async Task Reubica(Web web, string clave, string cantidad)
    {
        // Loading the page again for each call makes every relocation start from a fresh form.
        await web.Get("FH_Reubicacion.aspx");
        await web.Post(("txtProducto", clave), ("ImageButton1!", ""));
        await web.Post((Fila(web, clave), "on"), ("txtLocalidadDestino", "B-01"), ("txtCantidad", cantidad), ("imgSalidaInventario!", ""));
    }

    /// <summary>
    /// Of the 5 units, 3 and then 2 are relocated. The second save must also succeed, so a first
    /// line doesn't block the rest, which adds up to exactly what A-01 holds.
    /// </summary>
    [Fact]
    public async Task TheRestOfAPartlyRelocatedStockCanBeRelocated()
    {
        var (web, _, clave) = await NuevaOrden();
        await Partidas(web, clave);
        foreach (var cantidad in new[] { "3", "2" })
        {
            await Reubica(web, clave, cantidad);
            Assert.Equal("Datos Guardados", web.Aviso);
        }
    }

    [Fact]
    public async Task RelocationOrderMovesStockAndTheStockQueryShowsTheNewLocation()
    {
        var (web, almacen, clave) = await NuevaOrden();
        // Scalar returns an object, so the ticket is kept as text for the status check later.
        var ticket = Db.Scalar(B, "select id_incidencia from ordenreubicacioncab where OReubicacionCab_Referencia=@k", ("@k", clave)).ToString()!;

        await Partidas(web, clave);
        await web.Post(("txtProducto", clave), ("ImageButton1!", ""));
        // The trailing &nbsp; is an empty last cell of the row.
        Assert.EndsWith($"|{clave}|Equipo|1|5|A-01|{almacen}|{almacen}|{clave}|&nbsp;", Filas(web, clave).Single());
        await web.Post(("ImExcel!", ""));
        var hoja = new HSSFWorkbook(new MemoryStream(web.Bytes)).GetSheetAt(0);
        // Row index 3 is the fourth sheet row, and its first cell must be the clave.
        Assert.Equal(clave, hoja.GetRow(3).GetCell(0).ToString());
        await Reubica(web, clave, "3");
        Assert.Equal("Datos Guardados", web.Aviso);
        // After a saved line, the script loads the line editor into the second frame (frames[1]),
        // which the test then opens itself.
        Assert.Contains("frames[1].location='FH_OrdenReubicacionDetEdit.aspx'", web.Page);
        await web.Get("FH_OrdenReubicacionDetEdit.aspx");
        Assert.Equal($"{clave}|Equipo|1|{clave}|A-01|B-01|3", Filas(web, clave).Single());

        // Orden reopens the orders list. Posting the order (imgEntradaInventario) asks for a
        // confirmation, which Confirma accepts.
        await web.Post(await Orden(web, clave), ("imgEntradaInventario!", ""));
        await Confirma(web);
        Assert.Equal("Inventario Afectado", web.Aviso);
        Assert.Contains($"|{ticket}|PROCESADA|", Filas(web, clave).Single());
        await web.Post(await Orden(web, clave), ("imgReporteReubicacion!", ""));
        hoja = new HSSFWorkbook(new MemoryStream(web.Bytes)).GetSheetAt(0);
        // The seventh sheet row of the relocation report must repeat the saved line.
        Assert.Equal($"{clave}|Equipo|1|{clave}|A-01|B-01|3", string.Join("|", hoja.GetRow(6).Cells.Select(c => c.ToString())));

        await web.Get("FH_OrdenEntradaDisponibleFrames.asp");
        await web.Get("Fh_OrdenEntradaFiltro.aspx");
        await web.Post(("CBO_Filtro_Almacen", almacen.ToString()), ("txtProducto", clave), ("imgBuscaOrden!", ""));
        await web.Get("fh_InventarioPrincipal.aspx");
        var filas = Filas(web, clave);
        // After 3 of the 5 units are moved, A-01 holds 2 and B-01 holds 3. The range from
        // IndexOf('|') drops the first cell but keeps the leading '|'.
        Assert.Equal(new[] { $"|{almacen}|{clave}|Equipo|A-01|2|0|2|{almacen}", $"|{almacen}|{clave}|Equipo|B-01|3|0|3|{almacen}" },
            filas.Select(f => f[f.IndexOf('|')..]));
        // Ticking the B-01 row and searching should leave those 3 units in the available-stock
        // page.
        await web.Post((Fila(web, "B-01"), "on"), ("imgBuscaOrden!", ""));
        await web.Get("fh_InventarioDisponible.aspx");
        Assert.Contains(Filas(web, clave), f => f.Contains("|B-01|3|0|3"));
    }

    [Fact]
    public async Task AnOrderWhoseConfirmationWasCancelledIsNotPostedByTheNextClick()
    {
        var (web, _, posted) = await NuevaOrden();
        var (_, _, cancelled) = await NuevaOrden();
        foreach (var clave in new[] { posted, cancelled })
        {
            await Partidas(web, clave);
            await Reubica(web, clave, "3");
        }
        // Both orders now have a line of 3 units. Only the first one is posted and confirmed.
        await web.Post(await Orden(web, posted), ("imgEntradaInventario!", ""));
        await Confirma(web);
        Assert.Equal("Inventario Afectado", web.Aviso);
        // Still on the confirmed address (?do=), the user ticks the other order, cancels its confirmation and searches.
        await web.Post(await Orden(web, cancelled, false), ("imgEntradaInventario!", ""));
        await web.Post(("imgBuscaOrden!", ""));
        // PENDIENTE shows the confirmation given to the first order was not applied to the second.
        // Single also requires the order to be listed once.
        Assert.Contains("|PENDIENTE|", Filas(web, cancelled).Single());
    }

    [Fact]
    public async Task TheOrderHeaderOpensAgainAfterItsTicketFieldWasLeftBlankForTheLines()
    {
        var (web, _, _) = await NuevaOrden();
        // The ticket field is posted blank while the order's lines are asked for.
        await web.Post(("txtIncidencia", ""), ("imgPartidas!", ""));
        await web.Get("FH_OrdenReubicacionCabEdit.aspx");
        // The header editor must still render, shown by the presence of its reference field.
        Assert.Contains("id=\"txtReferecia\"", web.Page);
    }

    [Fact]
    public async Task RelocationOfMoreThanTheLocationHoldsIsRefused()
    {
        var (almacen, clave) = Entrada(2);
        // The scalar result of the procedure is taken as the order's ticket, which is used for the
        // count at the end.
        var ticket = Db.Scalar(B, "call Sp_WebOrdenReubicacionCabEdit(0, @a, @k, '', 1, 2)", ("@a", almacen), ("@k", clave)).ToString()!;
        var web = new Web();
        await web.Login();
        await Partidas(web, clave);
        await web.Post(("txtProducto", clave), ("ImageButton1!", ""));
        // 3 units are asked for from A-01, which holds only 2.
        await web.Post((Fila(web, clave), "on"), ("txtLocalidadDestino", "B-01"), ("txtCantidad", "3"), ("imgSalidaInventario!", ""));
        Assert.Equal("La Cantidad destino no puede ser mayor que la de origen", web.Aviso);
        // No line may be joined to that ticket's header, so the refusal saved nothing.
        // Convert.ToInt64 makes the count comparable with 0L whatever numeric type it comes back
        // as.
        Assert.Equal(0L, Convert.ToInt64(Db.Scalar(B, "select count(*) from ordenreubicaciondet d join ordenreubicacioncab c on c.id_ordenreubicacion=d.id_orcab where c.id_incidencia=@t", ("@t", ticket))));
    }

    [Fact]
    public async Task StockBarOpensTheLotsOfAProductAndTheLocationsOfALot()
    {
        var (almacen, clave) = Entrada(4);
        var web = new Web();
        await web.Login();
        await web.Get("fh_InventarioFrames.asp");
        await web.Get("fh_InventarioBarra.aspx");
        // Posting __EVENTTARGET with the drop-down's name replays the postback its change would
        // fire.
        await web.Post(("CBO_Filtro_Almacen", almacen.ToString()), ("__EVENTTARGET", "CBO_Filtro_Almacen"));
        await web.Get("fh_InventarioLote.aspx?id=" + clave);
        // The lot row has to start with 1, the clave, an empty cell, the clave, A-01 and 4.
        Assert.StartsWith($"1|{clave}|&nbsp;|{clave}|A-01|4|", Filas(web, clave).Single());
        // The link to the kit page of the lot numbered 1 is read from the page rather than built
        // by the test.
        var kit = Regex.Match(web.Page, "href=\"(FH_InventarioKit\\.aspx\\?Id=1)\"").Groups[1].Value;
        await web.Get(kit);
        Assert.Equal($"A-01|4|&nbsp;|{clave}|{clave}", Filas(web, clave).Single());
    }

    [Fact]
    public async Task BackupTakesOutTheInboundOrdersOlderThanAYear()
    {
        int a = Random.Shared.Next(100000, 1000000);
        // Two bare orders are seeded, one two years old and one made now (a + 1), each with one
        // line.
        Db.Execute(B, "insert into ordenentrada (id_ordenentrada, id_incidencia, oen_fecha) values (@a, @a, now() - interval 2 year), (@a + 1, @a + 1, now());" +
            "insert into ordenentradadetalle (id_ordenentradadetalle, id_ordenentrada, producto, oed_consecutivo, oed_cantidad) values (@a, @a, 1, 1, 1), (@a + 1, @a + 1, 1, 1, 1)",
            ("@a", a));
        var web = new Web();
        await web.Login();
        await web.Get("FH_OrdenEntradaRespaldar.aspx");
        await web.Post(("imgGuarda!", ""));
        await Confirma(web);
        // The pattern accepts any positive count, since older orders left by other runs may be
        // backed up too.
        Assert.Matches("^Se respaldaron y limpiaron [1-9][0-9]* ordenes de entrada$", web.Aviso);
        // "0 1 1" means the old order is gone, and one header and one line sit in the backup
        // tables.
        Assert.Equal("0 1 1", Db.Scalar(B, "select concat((select count(*) from ordenentrada where id_ordenentrada=@a), ' ', " +
            "(select count(*) from ordenentradarespaldo where id_ordenentrada=@a), ' ', (select count(*) from ordenentradadetallerespaldo where id_ordenentrada=@a))", ("@a", a)));
        // The recent order has to stay in place.
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar(B, "select count(*) from ordenentrada where id_ordenentrada=@a + 1", ("@a", a))));
    }
}
