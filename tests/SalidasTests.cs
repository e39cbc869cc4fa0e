/*
 * Drives the outbound-order pages of the web application through a Web client and checks the
 * results in the database through Db, mostly in the database named by B. Catalogo seeds a
 * warehouse, a location, a client, a product and its stock. Cabecera creates an order header.
 * Busca finds the order in the list and returns the field that ticks its row, so Partida and
 * SalidaInventario post that field together with their button in one request. Each test makes a
 * unique key with Web.Unico, seeds a catalogue and logs in. It then walks the pages in the order
 * they need: header, then lines, then reservation, then posting. The tests assert on the page
 * notice, generated workbooks, database rows, or mail and B2B files.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Tests;

/// <summary>Outbound orders: header, lines with the stock check, reservations, posting; service orders.</summary>
public class SalidasTests
{
    /// <summary>
    /// Database passed to Db and Catalogo by every test except the Calranex test, which uses its
    /// own constant.
    /// </summary>
    const string B = "FH_GALROLOR";



    /// <summary>
    /// Converts the scalar with Convert.ToInt64, so whatever numeric type the provider returns
    /// compares equal to the long literals used in the asserts.
    /// </summary>
    static long Num(string b, string sql, params (string, object)[] args) => Convert.ToInt64(Db.Scalar(b, sql, args));

    /// <summary>A warehouse with location A-01, a client and a product with stock put in by an inbound order; their keys.</summary>
    internal static (int Almacen, int Cliente, string Producto) Catalogo(string b, string clave, int existencia)
    {
        // The warehouse key is drawn from 100000 to 999999 and the product key is its double, so
        // the two never coincide; for example, 123456 gives product 246912.
        int almacen = Random.Shared.Next(100000, 1000000), producto = almacen * 2;
        // One batch reuses the warehouse key as the client, the client number, the inbound order
        // and its ticket. The inbound detail puts `existencia` units at A-01, and the final
        // stored-procedure call, given that inbound order key, is what turns it into stock.
        Db.Execute(b, "insert into almacen (almacen, descripcion) values (@a, @d);" +
            "insert into localizacion (almacen, localizacion, descripcion) values (@a, 'A-01', 'Pasillo A');" +
            "insert into cliente (cliente, numerocliente, razonsocial, tipocliente) values (@a, @a, @d, 5);" +
            "insert into entregalugar (cliente, entregalugar, calle, ciudad) values (@a, 1, 'Reforma 1', 'Toluca');" +
            "insert into producto (producto, claveproducto, descripcion, bserie) values (@p, @k, 'Equipo', 'N');" +
            "insert into idiomaproducto (producto, idioma, descripcion) values (@p, 1, 'Equipo');" +
            "insert into ordenentrada (id_ordenentrada, id_incidencia, almacen, oen_referencia) values (@a, @a, @a, @d);" +
            "insert into ordenentradadetalle (id_ordenentradadetalle, id_ordenentrada, producto, oed_consecutivo, oed_cantidad, localizacion) values (@a, @a, @p, 1, @n, 'A-01');" +
            "call sp_CargaEntradaMasivaWeb(0, 0, 0, 0, @a, 1)",
            ("@a", almacen), ("@d", "Salidas " + clave), ("@p", producto), ("@k", clave), ("@n", existencia));
        // The client key equals the warehouse key, and the product is returned as its string key
        // (`claveproducto`) because the pages search products by that key, not by the numeric id.
        return (almacen, almacen, clave);
    }

    /// <summary>Makes the header of an outbound order through its edit page; returns its ticket.</summary>
    internal static async Task<string> Cabecera(Web web, string b, int almacen, int cliente, string clave, params (string, string)[] mas)
    {
        await web.Get("FH_OrdenSalidaCab.aspx");
        // A new header must be opened before its fields are posted; the save below goes to the
        // form this click returns.
        await web.Post(("imgNuevo!", ""));
        // Caller fields in `mas` come before the defaults. The delivery date is sent in
        // dd/MM/yyyy, the format the page accepts.
        await web.Post(mas.Concat(new[] { ("cmbProcedimiento", "20"), ("cmbAlmacen", almacen.ToString()), ("cmbCliente", cliente.ToString()),
            ("Ed_Identificador", clave), ("Ed_Referencia", clave), ("da_FechaEntrega", DateTime.Today.ToString("dd/MM/yyyy")),
            ("Ed_TimeEntrega", "10:30"), ("imgGuarda!", "") }).ToArray());
        Assert.Equal("Datos guardados", web.Aviso);
        // The ticket is read back by reference, so `clave` must be unique. The `!` assumes the
        // save created exactly the row being looked up.
        return Db.Scalar(b, "select id_incidencia from ordensalida where osa_referencia=@r", ("@r", clave)).ToString()!;
    }

    /// <summary>Finds the order in the list and ticks its row.</summary>
    static async Task<(string, string)> Busca(Web web, string referencia)
    {
        await web.Get("FH_OrdenSalidaCab.aspx");
        await web.Post(("Ed_BuscarOrden", referencia), ("imgBuscaOrden!", ""));
        // Splits the list into row chunks and takes the first one holding the reference as whole
        // cell text; First throws if the search returned no such row.
        var fila = web.Page.Split("<tr").First(f => f.Contains(">" + referencia + "<"));
        // The checkbox name ends in chkSel0, and "on" is the value a ticked checkbox posts; the
        // pair is posted along with whichever list button comes next.
        return (Regex.Match(fila, "name=\"([^\"]*chkSel0)\"").Groups[1].Value, "on");
    }

    /// <summary>Posts the order found in the list ("Salida de inventario") and answers the page's confirmation.</summary>
    internal static async Task SalidaInventario(Web web, string referencia)
    {
        await web.Post(await Busca(web, referencia), ("imgSalidaInventario!", ""));
        // The posting answers with a script that sets the form action to a URL with `do=`; that
        // URL carries the confirmation.
        var accion = Regex.Match(web.Page, @"\.action='(fh_ordensalidacab\.aspx\?do=[^']*)'").Groups[1].Value;
        Assert.NotEqual("", accion);
        // Rewriting the form action in the held page makes the empty post that follows submit to
        // the confirmation URL, as the script would after the user accepts.
        web.Page = Regex.Replace(web.Page, "(<form[^>]*action=\")[^\"]*", "${1}" + accion);
        await web.Post();
    }

    /// <summary>Opens the lines of the order from the list and saves one line in the capture frame.</summary>
    internal static async Task Partida(Web web, string referencia, string producto, string cantidad, string apartado)
    {
        await web.Post(await Busca(web, referencia), ("imgPartidas!", ""));
        // The lines page only refers to the edit frame, so the frame is fetched directly next.
        Assert.Contains("FH_OrdenSalidaDetEdit.aspx", web.Page);
        await web.Get("FH_OrdenSalidaDetEdit.aspx");
        // The product must be looked up before quantities are saved; the save posts to the form
        // this lookup returns.
        await web.Post(("Ed_Producto", producto), ("ImgbuscaProd!", ""));
        // `cantidad` is the line quantity and `apartado` the part reserved when the line is saved;
        // "0" reserves nothing.
        await web.Post(("Ed_Cantidad", cantidad), ("Ed_PartidaApartado", apartado), ("imgGuarda!", ""));
    }

    [Fact]
    public async Task OrderReservedAndPostedTakesTheStockOut()
    {
        var clave = Web.Unico("OS");
        // Five units in stock: the line takes 3, leaving 2 after posting.
        var (almacen, cliente, producto) = Catalogo(B, clave, 5);
        var web = new Web();
        await web.Login();
        var inc = await Cabecera(web, B, almacen, cliente, clave);

        await Partida(web, clave, producto, "3", "0");
        Assert.Equal("Datos guardados", web.Aviso);
        await web.Get("FH_ordensalidadet.aspx");
        Assert.Contains(">" + producto + "<", web.Page);

        // Reserve the line from the free stock of the frame, as a user picks the row and saves.
        await web.Get("FH_disponible.aspx");
        // Before reserving, the frame shows all 5 units as free stock.
        Assert.Matches(">5<", web.Page);
        // The link target sits HTML-encoded between &#39; quotes; posting it as __EVENTTARGET
        // selects the first row, as a click would.
        await web.Post(("__EVENTTARGET", Regex.Match(web.Page, @"__doPostBack\(&#39;([^&]*)&#39;").Groups[1].Value));
        await web.Post(("imgAparta!", ""));
        await web.Get("FH_apartado.aspx");
        Assert.Contains(">A-01<", web.Page);
        // The 3 units of the line are now reserved in this warehouse.
        Assert.Equal(3L, Num(B, "select cantidad from apartadopt where almacen=@a", ("@a", almacen)));

        await SalidaInventario(web, clave);
        Assert.Equal("Inventario afectado Ticket " + inc, web.Aviso);
        // Posting takes out 5 − 3 = 2 from both the stock total and the A-01 location, and
        // consumes the reservation row.
        Assert.Equal(2L, Num(B, "select existencia from existencia where almacen=@a", ("@a", almacen)));
        Assert.Equal(2L, Num(B, "select cantidad from ubicacionpt where almacen=@a", ("@a", almacen)));
        Assert.Equal(0L, Num(B, "select count(*) from apartadopt where almacen=@a", ("@a", almacen)));
        // The ticket stays open for its delivery.
        Assert.Equal(1L, Num("FH_GESTION", "select id_estatus from fh_incidencia where id_incidencia=@i", ("@i", inc)));

        // The remission (an Excel book) lists what the posted order took out.
        await web.Get("FH_OrdenSalidaCab.aspx");
        await web.Post(("imgRemision!", ""));
        // HSSF reads the legacy .xls format the remission is sent in.
        var hoja = new NPOI.HSSF.UserModel.HSSFWorkbook(new MemoryStream(web.Bytes)).GetSheetAt(0);
        // Null rows are skipped so that gaps in the sheet do not break the join; each row becomes
        // its cells joined by "|".
        var filas = Enumerable.Range(0, hoja.LastRowNum + 1).Select(hoja.GetRow).Where(r => r != null).Select(r => string.Join("|", r.Cells));
        Assert.Contains(filas, f => f.StartsWith(inc + "|") && f.Contains("|" + producto + "|"));
    }

    [Fact]
    public async Task DetailedReportOfAnOrderExportsItsLinesToExcel()
    {
        var clave = Web.Unico("RS");
        // Stock of 2 lets the line reserve all 2 units, so both reports show the A-01 location.
        var (almacen, cliente, producto) = Catalogo(B, clave, 2);
        var web = new Web();
        var landing = await web.Login();
        var inc = await Cabecera(web, B, almacen, cliente, clave);
        await Partida(web, clave, producto, "2", "2");
        await web.Post(await Busca(web, clave), ("ImgReporte!", ""));
        // The report row holds the ticket, the product key, its description, the quantity 2 and
        // the location.
        Assert.Contains(ReportesTests.Filas(web.Bytes), f => f.StartsWith($"{inc}|") && f.Contains($"|{clave}|Equipo|2|A-01|"));

        var hoy = DateTime.Today.ToString("dd/MM/yyyy");
        await web.Get("principal.aspx?rpt=Orden%20de%20Salida%20Detallado");
        // The date range is today only, which is enough because the order was created in this
        // test.
        await web.Post(("da_Ini", hoy), ("da_Fin", hoy), ("btnGeneraKardex", "Orden de Salida Detallado"));
        Assert.Contains(ReportesTests.Filas(web.Bytes), f => f.StartsWith($"{inc}|") && f.Contains($"|{clave}|Equipo|2|A-01|"));

        // The pick list and the packing list of the ticket, from their entries of the reports menu.
        await web.Get(WebUtility.HtmlDecode(Regex.Match(landing, "src=\"(fh_MenuPrincipal.aspx[^\"]*)\"").Groups[1].Value));
        var reportes = await web.Get("fh_MenuPrincipal.aspx?idMenu=9");
        foreach (var lista in new[] { "Pick List", "Packing List" })
        {
            // Each report link is found in the menu with its spaces written as %20, matching how
            // the hrefs are written.
            await web.Get(Regex.Match(reportes, "href='(principal\\.aspx\\?rpt=" + lista.Replace(" ", "%20") + ")'").Groups[1].Value);
            await web.Post(("Ed_Ticket", inc), ("btnGeneraKardex", lista));
            // The workbook is fetched from a separate page after the post.
            await web.Get("GeneraARchivo.aspx");
            Assert.Contains(ReportesTests.Filas(web.Bytes), f => f.StartsWith($"{inc}|") && f.Contains($"|{clave}|Equipo|"));
        }
    }

    [Fact]
    public async Task OrderNoticeIsMailedFromTheList()
    {
        var clave = Web.Unico("CO");
        var (almacen, cliente, producto) = Catalogo(B, clave, 2);
        // Gives user 1 a mail address so that the notice has a recipient.
        Db.Execute("FH_GESTION", "update fh_persona set per_correo='entradas@localhost' where id_persona=1");
        var web = new Web();
        await web.Login();
        await Cabecera(web, B, almacen, cliente, clave);
        await Partida(web, clave, producto, "2", "0");
        await web.Post(await Busca(web, clave), ("imgCorreo!", ""));
        // Scans every .eml in the mail folder; the unique product key ties the match to this
        // order.
        Assert.Contains(Directory.GetFiles(Path.Combine(B2BTests.Root, "run", "mail"), "*.eml").Select(File.ReadAllText),
            m => m.Contains("Orden de Salida") && m.Contains(producto));
    }

    [Fact]
    public async Task OrderRefusedForItsMissingDateIsSavedOnceWhenTheDateIsGivenAndSavedAgain()
    {
        var clave = Web.Unico("OF");
        // Stock of 1 only satisfies Catalogo; this test saves no lines.
        var (almacen, cliente, _) = Catalogo(B, clave, 1);
        var web = new Web();
        await web.Login();
        await web.Get("FH_OrdenSalidaCab.aspx");
        await web.Post(("imgNuevo!", ""));
        // The header is posted without da_FechaEntrega so that the page refuses it.
        await web.Post(("cmbProcedimiento", "20"), ("cmbAlmacen", almacen.ToString()), ("cmbCliente", cliente.ToString()),
            ("Ed_Identificador", clave), ("Ed_Referencia", clave), ("Ed_TimeEntrega", "10:30"), ("imgGuarda!", ""));
        Assert.Equal("Capture la fecha de entrega", web.Aviso);
        // Only the date is posted; the other fields are expected to still be on the form the
        // refusal returned.
        await web.Post(("da_FechaEntrega", DateTime.Today.ToString("dd/MM/yyyy")), ("imgGuarda!", ""));
        Assert.Equal("Datos guardados", web.Aviso);
        await web.Post(("Ed_Obs", "Segunda"), ("imgGuarda!", ""));
        Assert.Equal("Datos guardados", web.Aviso);
        // group_concat over every row with this reference yields only "SEGUNDA", so the two saves
        // left one order, updated in place. The observations come back in upper case.
        Assert.Equal("SEGUNDA", Db.Scalar(B, "select group_concat(osa_observaciones) from ordensalida where osa_referencia=@r", ("@r", clave)));
    }

    [Fact]
    public async Task LineReservingMoreThanTheStockIsRefused()
    {
        var clave = Web.Unico("OX");
        // Stock of 2 against a reservation of 5 must be refused.
        var (almacen, cliente, producto) = Catalogo(B, clave, 2);
        var web = new Web();
        await web.Login();
        var inc = await Cabecera(web, B, almacen, cliente, clave);
        await Partida(web, clave, producto, "5", "5");
        Assert.Equal("La cantidad apartada excede la existencia", web.Aviso);
        // The refused line leaves no detail rows for the ticket.
        Assert.Equal(0L, Num(B, "select count(*) from ordensalidadetalle d join ordensalida o on o.id_ordensalida=d.id_ordensalida where o.id_incidencia=@i", ("@i", inc)));
    }

    [Fact]
    public async Task ServiceOrderIsSavedAndListed()
    {
        var clave = Web.Unico("SV");
        var hoy = DateTime.Today.ToString("dd/MM/yyyy");
        var web = new Web();
        await web.Login();
        await web.Get("FH_OrdenServicioCab.aspx");
        await web.Post(("imgNuevo!", ""));
        // Procedure 22 is used here, where outbound orders use 20. Both the promised delivery and
        // the requested delivery get a date and a time.
        await web.Post(("cmbProcedimiento", "22"), ("Ed_Identificador", clave), ("Ed_Solicitante", "Ana Ruiz"), ("Ed_Obs", "Revisar equipo"),
            ("da_FechaEntrega", hoy), ("Ed_TimeEntrega", "12:00"), ("da_FechaEntragaSolicita", hoy), ("Ed_TimeEntregaSolicita", "09:00"), ("imgGuarda!", ""));
        // The service order is joined across databases to its ticket in FH_GESTION, found by the
        // unique identifier.
        var orden = Db.Table(B, "select o.ose_personasolicita, o.ose_observaciones, i.id_entidad from ordenservicio o " +
            "join FH_GESTION.fh_incidencia i on i.id_incidencia=o.id_incidencia where i.inc_identificador=@c", ("@c", clave));
        // Text fields are stored in upper case, so the row is compared in upper case.
        Assert.Equal("ANA RUIZ|REVISAR EQUIPO|2", string.Join("|", orden.Rows[0].ItemArray));
        await web.Get("FH_OrdenServicioCab.aspx");
        await web.Post(("Ed_BuscarOrden", clave), ("imgBuscaOrden!", ""));
        var fila = web.Page.Split("<tr").First(f => f.Contains(">" + clave + "<"));
        // Ticks the row the same way Busca does for outbound orders, but on the service-order
        // list.
        await web.Post((Regex.Match(fila, "name=\"([^\"]*chkSel0)\"").Groups[1].Value, "on"), ("ImgReporte!", ""));
        var ticket = Db.Scalar("FH_GESTION", "select id_incidencia from fh_incidencia where inc_identificador=@c", ("@c", clave));
        var filas = ReportesTests.Filas(web.Bytes);
        Assert.Contains(filas, f => f.StartsWith(ticket + "|") && f.Contains("|REVISAR EQUIPO|"));
        // No cell of the report may contain the text "<#".
        Assert.DoesNotContain(filas, f => f.Contains("<#"));
    }

    [Fact]
    public async Task HeaderIsEditedAndAReservationReleased()
    {
        var clave = Web.Unico("OE");
        var (almacen, cliente, producto) = Catalogo(B, clave, 4);
        var web = new Web();
        await web.Login();
        await Cabecera(web, B, almacen, cliente, clave);
        // The reserved quantity of the line is taken from the free stock when the line is saved.
        await Partida(web, clave, producto, "3", "2");
        Assert.Equal(2L, Num(B, "select cantidad from apartadopt where almacen=@a", ("@a", almacen)));

        await web.Get("FH_apartado.aspx");
        // Selects the first reservation row shown in the frame.
        await web.Post(("__EVENTTARGET", Regex.Match(web.Page, @"__doPostBack\(&#39;([^&]*)&#39;").Groups[1].Value));
        // Reposting the selected reservation with quantity 1 lowers it from 2 to 1, returning one
        // unit to free stock.
        await web.Post(("Ed_Cantidad", "1"), ("imgAparta!", ""));
        Assert.Equal(1L, Num(B, "select cantidad from apartadopt where almacen=@a", ("@a", almacen)));

        await web.Post(await Busca(web, clave), ("imgEdit!", ""));
        // The edit button loads the header into the form, with the reference as a field value.
        Assert.Contains("value=\"" + clave + "\"", web.Page);
        await web.Post(("Ed_Obs", "Entregar en anden 2"), ("imgGuarda!", ""));
        Assert.Equal("Datos guardados", web.Aviso);
        Assert.Equal("ENTREGAR EN ANDEN 2", Db.Scalar(B, "select osa_observaciones from ordensalida where osa_referencia=@r", ("@r", clave)));
    }

    [Fact]
    public async Task LinesAreLoadedFromAFile()
    {
        var clave = Web.Unico("OF");
        var (almacen, cliente, producto) = Catalogo(B, clave, 5);
        var web = new Web();
        await web.Login();
        var inc = await Cabecera(web, B, almacen, cliente, clave);
        await web.Post(await Busca(web, clave), ("imgCargaPartidas!", ""));
        // Rows 1 and 2 are headings; from row 3 the quantity is in column B and the product in column D.
        var libro = new NPOI.XSSF.UserModel.XSSFWorkbook();
        var hoja = libro.CreateSheet("Partidas");
        hoja.CreateRow(0).CreateCell(0).SetCellValue("Partidas");
        hoja.CreateRow(1).CreateCell(1).SetCellValue("Cantidad");
        var fila = hoja.CreateRow(2);
        // Cell index 1 is column B and index 3 is column D, matching the layout in the comment
        // above.
        fila.CreateCell(1).SetCellValue(4);
        fila.CreateCell(3).SetCellValue(producto);
        var archivo = new MemoryStream();
        libro.Write(archivo);
        await web.PostFile("txtFile", clave + ".xlsx", archivo.ToArray(), ("Button1", "Cargar"));
        // The expected text is matched exactly as the page writes it.
        Assert.Contains("Se ha procesado el archivo existosamente", web.Page);
        // The single loaded line carries the quantity 4 taken from the file.
        Assert.Equal(4L, Num(B, "select d.osd_cantidad from ordensalidadetalle d join ordensalida o on o.id_ordensalida=d.id_ordensalida where o.id_incidencia=@i", ("@i", inc)));
    }

    [Fact]
    public async Task OlderCaptureSavesAnOrderAndItsLine()
    {
        var clave = Web.Unico("BT");
        var (_, _, producto) = Catalogo(B, clave, 1);
        var web = new Web();
        await web.Login();
        await web.Get("BrataTo/FH_OrdenSalida.aspx");
        // Saves two orders whose numbers both start with `clave`, so the search below finds both
        // and the row must be chosen by exact cell text.
        foreach (var orden in new[] { clave, clave + "N" })
            await web.Post(("Ed_Orden", orden), ("cmbProcedimiento", "20"), ("cmbEstatus", "1"), ("Ed_FechaSolEnt", DateTime.Today.ToString("dd/MM/yyyy")),
                ("imgGuardaCabecera!", ""));
        // The older order is found by its number and chosen among the orders found.
        await web.Post(("Ed_BuscarOrden", clave), ("imgBuscaOrden!", ""));
        // The match `>clave<` skips the row of `clave + "N"`.
        var fila = web.Page.Split("<tr").First(f => f.Contains(">" + clave + "<"));
        await web.Post(("__EVENTTARGET", Regex.Match(fila, @"__doPostBack\(&#39;([^&]*)&#39;").Groups[1].Value));
        await web.Post(("Ed_Producto", producto), ("Ed_Cantidad", "2"), ("cmbEstatusDetalle", "1"), ("imgGuardaDetalle!", ""));
        Assert.Contains(">" + producto + "<", web.Page);
        // The line of 2 units is saved against a stock of 1, since this capture reserves nothing.
        Assert.Equal(2L, Num(B, "select d.osd_cantidad from ordensalidadetalle d join ordensalida o on o.id_ordensalida=d.id_ordensalida where o.osa_orden=@o", ("@o", clave)));
    }

    [Fact]
    public async Task PickListOfAnOrderOpensForItsAccount()
    {
        // Insert ignore keeps the account setup repeatable across runs. User 1286 gets access and
        // a role for entity 286.
        Db.Execute("FH_GESTION", "insert ignore into fh_persona (id_persona, Per_Nombre, Per_Alias, Per_Contrasena, per_estatus, per_FechaUltCambioPwd) " +
            "values (1286, 'Surtido', 'surtido286', 'surtido286', 1, now());" +
            "insert ignore into fh_personaacceso (id_persona, id_acceso, id_entidad1) values (1286, 1, 286);" +
            "insert ignore into fh_personaroll (id_persona, id_roll, id_entidad, id_estatus) values (1286, 1, 286, 1)");
        var clave = Web.Unico("PK");
        var (almacen, cliente, producto) = Catalogo(B, clave, 1);
        var web = new Web();
        await web.Login("surtido286", "surtido286");
        var inc = await Cabecera(web, B, almacen, cliente, clave);
        await Partida(web, clave, producto, "1", "1");
        // The pick-list button answers with a script that opens GeneraARchivo.aspx, so the file is
        // fetched from there.
        await web.Post(await Busca(web, clave), ("imgPickList!", ""));
        Assert.Contains("window.open('GeneraARchivo.aspx'", web.Page);
        await web.Get("GeneraARchivo.aspx");
        var hoja = new NPOI.HSSF.UserModel.HSSFWorkbook(new MemoryStream(web.Bytes)).GetSheetAt(0);
        // The fourth row holds the ticket, the reference, the description Catalogo gave, the
        // location, the product key, its name, an empty cell, the same description again and the
        // quantity 1.
        Assert.Equal($"{inc}|{clave}|Salidas {clave}|A-01|{producto}|Equipo||Salidas {clave}|1", string.Join("|", hoja.GetRow(3).Cells));
    }

    [Fact]
    public async Task CalranexOrderSends3A4AndItsPostingA3B12Request()
    {
        const string c = "FH_CALRANEX";
        // Seeds an account bound to entity 173 in the Calranex database, which Cabecera and the
        // stock checks use through `c`.
        Db.Execute("FH_GESTION", "insert ignore into fh_persona (id_persona, Per_Nombre, Per_Alias, Per_Contrasena, per_estatus, per_FechaUltCambioPwd) values (1174, 'Salidas Calranex', 'salida173', 'salida173', 1, now());" +
            "insert ignore into fh_personaacceso (id_persona, id_acceso, id_entidad1) values (1174, 173, 173);" +
            "insert ignore into fh_personaroll (id_persona, id_roll, id_entidad, id_estatus) values (1174, 1, 173, 1)");
        var clave = Web.Unico("CX");
        var (almacen, cliente, producto) = Catalogo(c, clave, 3);
        var web = new Web();
        await web.Login("salida173", "salida173");
        // This database's header needs an extra choice for the manual-registration reason.
        var inc = await Cabecera(web, c, almacen, cliente, clave, ("cboMotivoRegistroManual", "1"));
        await Partida(web, clave, producto, "3", "3");

        await web.Post(await Busca(web, clave), ("ImgEnvia3a4!", ""));
        Assert.Equal("Proceso terminado", web.Aviso);
        await SalidaInventario(web, clave);
        Assert.Equal("Inventario afectado Ticket " + inc, web.Aviso);
        // All 3 units reserved by the line are taken out, so the stock falls to 0.
        Assert.Equal(0L, Num(c, "select existencia from existencia where almacen=@a", ("@a", almacen)));

        foreach (var (pip, tabla) in new[] { ("3A4", "b2b_3a4cab"), ("3B12", "b2b_3b12cab") })
        {
            // The column name is built from the message type, for example c3A4_archivo in
            // b2b_3a4cab.
            var archivo = Db.Scalar(c, $"select c{pip}_archivo from {tabla} where id_incidencia=@i", ("@i", inc)).ToString()!;
            // The stored path may use backslashes, so they become slashes before the file name is
            // taken; "txt" in the name becomes "xml" to locate the file in the outbound Enviar
            // folder.
            var xml = Path.Combine(B2BTests.Carpeta("out"), "Enviar", Path.GetFileName(archivo.Replace('\\', '/')).Replace("txt", "xml"));
            Assert.Contains(producto, File.ReadAllText(xml));
        }
    }
}
