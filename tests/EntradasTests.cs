/*
 * Drives inbound and purchase orders through the web pages. Each test builds its own warehouse,
 * customer and products with Catalogo, so the rows it checks are its own. An inbound order needs
 * its calls in order: Cabecera saves the header, Partida ticks it with Busca and saves a line in
 * the capture frame, and Afecta confirms the posting to stock. The checks then read the stock
 * tables, web.Aviso and the files written under B2BTests.Root/run. Purchase orders follow the same
 * shape with OrdenCompra, BuscaCompra and PartidaCompra, and Elige selects grid rows through their
 * postback links.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Tests;

/// <summary>Inbound orders: the header, its lines and their posting into stock; receipt labels; the notices it sends.</summary>
public class EntradasTests
{


    /// <summary>A warehouse with location A-01, a customer and two products (with UPC) in the database; returns their keys.</summary>
    static (int Almacen, int Cliente, string P1, string P2) Catalogo(string b, string clave)
    {
        // Keys far from the max + 1 that other tests take at the same time.
        int almacen = Random.Shared.Next(100000, 1000000), cliente = almacen, producto = almacen * 2;
        // Random keys run from 100000 to 999999. With 123456, the warehouse and customer are
        // 123456 and the products 246912 and 246913, with keys clave-1 and clave-2. All five rows
        // go in with one call of several statements.
        Db.Execute(b, "insert into almacen (almacen, descripcion, ciudad) values (@a, @d, 'Toluca');" +
            "insert into localizacion (almacen, localizacion, descripcion) values (@a, 'A-01', 'Pasillo A');" +
            "insert into cliente (cliente, numerocliente, razonsocial, tipocliente) values (@c, @c, @d, 5);" +
            "insert into producto (producto, claveproducto, descripcion, upc, bserie) values (@p, @k1, 'Equipo 1', '7501', 'N'), (@p+1, @k2, 'Equipo 2', '7502', 'N')",
            ("@a", almacen), ("@d", "Entradas " + clave), ("@c", cliente), ("@p", producto), ("@k1", clave + "-1"), ("@k2", clave + "-2"));
        // The values returned are the claveproducto keys the pages take, not the numeric ids.
        return (almacen, cliente, clave + "-1", clave + "-2");
    }

    /// <summary>Makes the header of an inbound order through its edit page; returns its ticket.</summary>
    static async Task<string> Cabecera(Web web, string b, int almacen, int cliente, string referencia)
    {
        // The list is opened first so that imgNuevo is pressed on it, whatever page the session
        // was on.
        await web.Get("FH_OrdenEntradaCab.aspx");
        await web.Post(("imgNuevo!", ""));
        await web.Post(("cmbAlmacen", almacen.ToString()), ("cmbCliente", cliente.ToString()), ("Ed_Referencia", referencia),
            ("Ed_Documento", "F-1"), ("Ed_NumeroControl", "NC-1"), ("imgGuarda!", ""));
        Assert.Equal("Datos guardados", web.Aviso);
        // The ticket is read back by the reference, which each test makes unique, and is returned
        // as text.
        return Db.Scalar(b, "select id_incidencia from ordenentrada where oen_referencia=@r", ("@r", referencia)).ToString()!;
    }

    /// <summary>Finds the order in the list and ticks its row; the list is opened anew unless told to stay on the address it has.</summary>
    static async Task<(string, string)> Busca(Web web, string referencia, bool abre = true)
    {
        // When abre is false, the session stays on its current address; one test needs this to
        // search from a confirmed (?do=) address.
        if (abre) await web.Get("FH_OrdenEntradaCab.aspx");
        await web.Post(("Ed_BuscarOrden", referencia), ("imgBuscaOrden!", ""));
        // The list shows the reference in upper case, so the row is found by the upper-cased text
        // filling a whole cell.
        var fila = web.Page.Split("<tr").First(f => f.Contains(">" + referencia.ToUpper() + "<"));
        return (Regex.Match(fila, "name=\"([^\"]*chkSel0)\"").Groups[1].Value, "on");
    }

    /// <summary>Opens the lines of the order from the list and saves one line in the capture frame.</summary>
    static async Task Partida(Web web, string referencia, string producto, string cantidad, string serie = "", string localizacion = "A-01")
    {
        // Each line starts from the list: the order's row is ticked and imgPartidas pressed, then
        // the capture frame is requested at its own address. Nothing is asserted here, so callers
        // check web.Aviso.
        await web.Post(await Busca(web, referencia), ("imgPartidas!", ""));
        await web.Get("FH_OrdenEntradaDetEdit.aspx");
        await web.Post(("Ed_Producto", producto), ("Ed_Cantidad", cantidad), ("Ed_Serie", serie), ("cmbLocalizacion", localizacion), ("imgGuarda!", ""));
    }

    /// <summary>Posts the order from the list, answering yes to the confirmation as the browser does.</summary>
    static async Task Afecta(Web web, string referencia)
    {
        await web.Post(await Busca(web, referencia), ("imgEntradaInventario!", ""));
        // Pressing the button returns a page whose script sets the form's action to
        // fh_ordenentradacab.aspx?do=..., the address a yes in the confirmation posts to.
        var accion = Regex.Match(web.Page, @"\.action='(fh_ordenentradacab\.aspx\?do=[^']*)'").Groups[1].Value;
        // An empty match means no confirmation came back, and the test stops here.
        Assert.NotEqual("", accion);
        // The form's action inside web.Page is rewritten to the confirmed address, and that form
        // is then posted with no fields added.
        web.Page = Regex.Replace(web.Page, "(<form[^>]*action=\")[^\"]*", "${1}" + accion);
        await web.Post();
    }

    [Fact]
    public async Task AnOrderWhoseConfirmationWasCancelledIsNotPostedByTheNextClick()
    {
        const string b = "FH_GALROLOR";
        var clave = Web.Unico("OE");
        var (almacen, cliente, p1, _) = Catalogo(b, clave);
        var web = new Web();
        await web.Login();
        foreach (var referencia in new[] { clave + "A", clave + "B" })
        {
            // Two orders, A and B, are made, each with one line of 1 unit of the first product.
            await Cabecera(web, b, almacen, cliente, referencia);
            await Partida(web, referencia, p1, "1");
        }
        await Afecta(web, clave + "A");
        Assert.Equal("Inventario afectado", web.Aviso);
        // Still on the confirmed address (?do=), the user ticks the other order, cancels its confirmation and searches.
        await web.Post(await Busca(web, clave + "B", false), ("imgEntradaInventario!", ""));
        // The search alone must not post order B: the warehouse's stock stays at the 1 unit of
        // order A.
        await web.Post(("imgBuscaOrden!", ""));
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar(b, "select existencia from existencia where almacen=@a", ("@a", almacen))));

        // Of two orders with one reference, the one confirmed (after the list of both tickets) is posted.
        await Cabecera(web, b, almacen, cliente, clave + "B");
        await Partida(web, clave + "B", p1, "1");
        await Afecta(web, clave + "B");
        Assert.Equal("Inventario afectado", web.Aviso);
    }

    [Fact]
    public async Task OrderWithTwoLinesIsPostedIntoStockAndMailed()
    {
        const string b = "FH_GALROLOR";
        var clave = Web.Unico("OE");
        var (almacen, cliente, p1, p2) = Catalogo(b, clave);
        // Person 1's mail address is set so that the notice can be found by it among the mail
        // files.
        Db.Execute("FH_GESTION", "update fh_persona set per_correo='entradas@localhost' where id_persona=1");
        var web = new Web();
        await web.Login();
        var inc = await Cabecera(web, b, almacen, cliente, clave);

        await Partida(web, clave, p1, "3");
        Assert.Equal("Datos Guardados", web.Aviso);
        await Partida(web, clave, p2, "2");
        Assert.Equal("Datos Guardados", web.Aviso);
        // Both pages of the order's lines are checked, each for one of the two products.
        await web.Get("FH_OrdenEntradaDet.aspx");
        Assert.Contains(">" + p1 + "<", web.Page);
        await web.Get("FH_OrdenEntradaDetCab.aspx");
        Assert.Contains(">" + p2 + "<", web.Page);
        // Before the posting, the warehouse has no stock rows at all.
        Assert.Equal(0L, Convert.ToInt64(Db.Scalar(b, "select count(*) from existencia where almacen=@a", ("@a", almacen))));

        await Afecta(web, clave);
        Assert.Equal("Inventario afectado", web.Aviso);
        // Each stock row is joined to its placement at A-01. Ordered by product key, clave-1 comes
        // before clave-2, and each must hold its line's quantity both in stock and at the
        // location.
        var stock = Db.Table(b, "select p.claveproducto, e.existencia, u.cantidad from existencia e join producto p on p.producto=e.producto " +
            "join ubicacionpt u on u.almacen=e.almacen and u.producto=e.producto and u.localizacion='A-01' where e.almacen=@a order by 1", ("@a", almacen));
        Assert.Equal(new[] { $"{p1} 3 3", $"{p2} 2 2" }, stock.Rows.Cast<System.Data.DataRow>().Select(r => $"{r[0]} {r[1]} {r[2]}"));
        // Counts the mail files that name the set address and both product keys, so only this
        // order's notices are counted.
        int Correos() => Directory.GetFiles(Path.Combine(B2BTests.Root, "run", "mail"), "*.eml").Select(File.ReadAllText)
            .Count(m => m.Contains("entradas@localhost") && m.Contains(p1) && m.Contains(p2));
        Assert.Equal(1, Correos());

        // A fresh session resends the notice with imgCorreo from the list, and the count goes from
        // 1 to 2.
        web = new Web();
        await web.Login();
        await web.Post(await Busca(web, clave), ("imgCorreo!", ""));
        Assert.Equal(2, Correos());
    }

    [Fact]
    public async Task LinesCapturedRightAfterANewHeaderGoToItsOrder()
    {
        const string b = "FH_GALROLOR";
        var clave = Web.Unico("OP");
        var (almacen, cliente, p1, _) = Catalogo(b, clave);
        var web = new Web();
        await web.Login();
        var inc = await Cabecera(web, b, almacen, cliente, clave);
        // imgPartidas is pressed on the page the header save left, with no row ticked, and the
        // line must go to the new order.
        await web.Post(("imgPartidas!", ""));
        await web.Get("FH_OrdenEntradaDetEdit.aspx");
        await web.Post(("Ed_Producto", p1), ("Ed_Cantidad", "2"), ("cmbLocalizacion", "A-01"), ("imgGuarda!", ""));
        Assert.Equal("Datos Guardados", web.Aviso);

        // A line opened from the lines list and then the order's capture opened anew: the next line is added, not written over it.
        await web.Get("FH_OrdenEntradaDet.aspx");
        // The grid's Editar link calls __doPostBack with quotes written as &#39;. Its target,
        // taken up to the first &, is posted as __EVENTTARGET to open the existing line.
        await web.Post(("__EVENTTARGET", Regex.Match(web.Page, @"__doPostBack\(&#39;([^&]*)&#39;,&#39;&#39;\)"">Editar").Groups[1].Value));
        await Partida(web, clave, p1, "5");
        // Ordered by consecutive number, the order's lines must be 2 then 5, so the second capture
        // added a line instead of overwriting the first.
        var lineas = Db.Table(b, "select d.Oed_Cantidad from ordenentradadetalle d join ordenentrada o on o.id_ordenentrada=d.id_ordenentrada where o.id_incidencia=@i order by d.Oed_Consecutivo", ("@i", inc));
        Assert.Equal(new[] { 2m, 5m }, lineas.Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToDecimal(r[0])));
    }

    [Fact]
    public async Task LineWithoutQuantityIsRefused()
    {
        const string b = "FH_GALROLOR";
        var clave = Web.Unico("OV");
        var (almacen, cliente, p1, _) = Catalogo(b, clave);
        var web = new Web();
        await web.Login();
        var inc = await Cabecera(web, b, almacen, cliente, clave);
        // The line is posted with an empty quantity; it must be refused, and the order must keep
        // no lines.
        await Partida(web, clave, p1, "");
        Assert.Equal("No es posible guardar datos", web.Aviso);
        Assert.Equal(0L, Convert.ToInt64(Db.Scalar(b, "select count(*) from ordenentradadetalle d join ordenentrada o on o.id_ordenentrada=d.id_ordenentrada where o.id_incidencia=@i", ("@i", inc))));
    }
    /// <summary>Calranex's account (entity 173, database FH_CALRANEX) and a user of it; logs in with it.</summary>
    static async Task<Web> Calranex()
    {
        // insert ignore skips rows whose keys already exist, so every test that calls this can set
        // up the account and its user.
        Db.Execute("FH_GESTION", "insert ignore into fh_persona (id_persona, Per_Nombre, Per_Alias, Per_Contrasena, per_estatus, per_FechaUltCambioPwd) values (1173, 'Recibo Calranex', 'recibo173', 'recibo173', 1, now());" +
            "insert ignore into fh_personaacceso (id_persona, id_acceso, id_entidad1) values (1173, 173, 173);" +
            "insert ignore into fh_personaroll (id_persona, id_roll, id_entidad, id_estatus) values (1173, 1, 173, 1)");
        var web = new Web();
        // Logs in with that user's alias and password instead of the default login.
        await web.Login("recibo173", "recibo173");
        return web;
    }

    [Fact]
    public async Task ReceiptOfEntity130IsHandedToItsFtpSender()
    {
        const string b = "FH_DALROTRO";
        // Entity 130 is set up as Calranex's is, with its access pointing to database b, and user
        // 1130 logs in to it.
        Db.Execute("FH_GESTION", "insert ignore into fh_acceso (id_acceso, Acc_Servidor, Acc_Base, Acc_ClaveDocufy) values (130, '127.0.0.1', @b, @b);" +
            "insert ignore into fh_persona (id_persona, id_acceso, Per_RazonSocial, per_estatus) values (130, 130, @b, 1);" +
            "insert ignore into fh_persona (id_persona, Per_Nombre, Per_Alias, Per_Contrasena, per_estatus, per_FechaUltCambioPwd) values (1130, 'Recibo 130', 'recibo130', 'recibo130', 1, now());" +
            "insert ignore into fh_personaacceso (id_persona, id_acceso, id_entidad1) values (1130, 130, 130);" +
            "insert ignore into fh_personaroll (id_persona, id_roll, id_entidad, id_estatus) values (1130, 1, 130, 1)", ("@b", b));
        var clave = Web.Unico("OF");
        var (almacen, cliente, p1, _) = Catalogo(b, clave);
        var web = new Web();
        await web.Login("recibo130", "recibo130");
        await Cabecera(web, b, almacen, cliente, clave);
        await Partida(web, clave, p1, "3");
        await Afecta(web, clave);
        Assert.Equal("Inventario afectado", web.Aviso);

        var ftp = Path.Combine(B2BTests.Root, "run", "ftp");
        // Single takes the one FTP copy whose text holds "IV002" plus the reference, ignoring
        // case; it throws if there is none or more than one.
        var copia = Directory.GetFiles(ftp, "*_SendFTPGaldevia_*").Single(f => File.ReadAllText(f).Contains("IV002" + clave, StringComparison.OrdinalIgnoreCase));
        // The companion .txt is the copy's path cut at its last '_', so a copy named
        // a_SendFTPGaldevia_7 leads to a_SendFTPGaldevia.txt, whose first line must end in
        // ",99999".
        Assert.EndsWith(",99999", File.ReadAllLines(copia[..copia.LastIndexOf('_')] + ".txt")[0]);
    }

    static string[] Archivos(params string[] carpeta)
    {
        // Joins Root, run and the given folders, so ("partners", "CalranexDGI") gives
        // Root/run/partners/CalranexDGI.
        var d = Path.Combine(new[] { B2BTests.Root, "run" }.Concat(carpeta).ToArray());
        // A folder that doesn't exist gives an empty array, so a missing output makes
        // Assert.Contains fail instead of throwing.
        return Directory.Exists(d) ? Directory.GetFiles(d).Select(File.ReadAllText).ToArray() : Array.Empty<string>();
    }

    [Fact]
    public async Task CalranexReceiptTellsTheStatusServiceAndPrintsItsLabels()
    {
        const string b = "FH_CALRANEX";
        var rma = Web.Unico("RMA");
        var (almacen, cliente, p1, _) = Catalogo(b, rma);
        // The first product's bserie becomes 'S' before its line is captured with the serial SN
        // plus the reference.
        Db.Execute(b, "update producto set bserie='S' where claveproducto=@p", ("@p", p1));
        var web = await Calranex();
        await Cabecera(web, b, almacen, cliente, rma);
        await Partida(web, rma, p1, "1", "SN" + rma);
        await Afecta(web, rma);
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar(b, "select existencia from existencia where almacen=@a", ("@a", almacen))));
        // The status service's file must hold updateShipmentDelivered with the reference in upper
        // case.
        Assert.Contains(Archivos("partners", "MelvifenStatusUpdateWebServicesService"), x => x.Contains("updateShipmentDelivered") && x.Contains(rma.ToUpper()));

        // Labels are printed from the list: the order is ticked, img_ImprimeEtiquetas opens its
        // lines, and the product's row is ticked before imgImprime.
        await web.Post(await Busca(web, rma), ("img_ImprimeEtiquetas!", ""));
        var fila = web.Page.Split("<tr").First(f => f.Contains(">" + p1 + "<"));
        await web.Post((Regex.Match(fila, "name=\"([^\"]*chkSel0)\"").Groups[1].Value, "on"), ("imgImprime!", ""));
        Assert.Equal("Impresion realizada", web.Aviso);
        Assert.Contains(Archivos("partners", "CalranexDGI"), x => x.Contains("<ProductIdentifier>" + p1 + "</ProductIdentifier>"));
        // The label is ZPL, where ^FD...^FS holds a field's text; one field must hold 1P: plus the
        // product key, and the serial must appear upper-cased.
        Assert.Contains(Archivos("printer", "ZEBRA_RECIBO"), x => x.Contains("^FD1P: " + p1 + "^FS") && x.Contains("SERIAL: SN" + rma.ToUpper()));
    }

    [Fact]
    public async Task CalranexReceiptPostedFromItsLinesTellsThePickup()
    {
        const string b = "FH_CALRANEX";
        var rma = Web.Unico("RMP");
        var (almacen, cliente, p1, _) = Catalogo(b, rma);
        var web = await Calranex();
        await Cabecera(web, b, almacen, cliente, rma);
        await Partida(web, rma, p1, "2");
        // Here the posting starts from the capture page, whose confirmation address is
        // FH_OrdenEntradaDetEdit.aspx?do=... rather than the list's.
        await web.Post(("imgAfectaEntrada!", ""));
        var accion = Regex.Match(web.Page, @"\.action='(FH_OrdenEntradaDetEdit\.aspx\?do=[^']*)'").Groups[1].Value;
        web.Page = Regex.Replace(web.Page, "(<form[^>]*action=\")[^\"]*", "${1}" + accion);
        await web.Post();
        Assert.Equal("Inventario afectado", web.Aviso);
        Assert.Equal(2L, Convert.ToInt64(Db.Scalar(b, "select existencia from existencia where almacen=@a", ("@a", almacen))));
        // This path must report updatePickupMade instead of updateShipmentDelivered.
        Assert.Contains(Archivos("partners", "MelvifenStatusUpdateWebServicesService"), x => x.Contains("updatePickupMade") && x.Contains(rma.ToUpper()));

        // Posted again, it is refused with the page's message and the stock stays.
        await web.Post(("imgAfectaEntrada!", ""));
        // The address taken from the first confirmation is posted again.
        web.Page = Regex.Replace(web.Page, "(<form[^>]*action=\")[^\"]*", "${1}" + accion);
        await web.Post();
        Assert.Equal("La cantidad de la entrada supera a los de la salida", web.Aviso);
        Assert.Equal(2L, Convert.ToInt64(Db.Scalar(b, "select existencia from existencia where almacen=@a", ("@a", almacen))));
        // The return row for the upper-cased reference must keep type P.
        Assert.Equal("P", Db.Scalar(b, "select Wcr_Tipo from WsCalranexReturn where Wcr_Referencia=@r", ("@r", rma.ToUpper())));
    }
    [Fact]
    public async Task ReceiptOfAShipNoticeSendsItsReceiptNotice()
    {
        const string b = "FH_CALRANEX";
        var rma = Web.Unico("ASN");
        var (almacen, cliente, p1, _) = Catalogo(b, rma);
        var web = await Calranex();
        var inc = await Cabecera(web, b, almacen, cliente, rma);
        // A ship-notice header for this ticket is inserted directly, with the warehouse key as its
        // id, document id D plus the reference, and partners CALRANEX and FHL.
        Db.Execute(b, "insert into b2b_3b2cab (Id_B2B_3B2_Cab, Id_Incidencia, almacen, C3B2_DocDocId, C3B2_F_RPartnerId, C3B2_T_RPartnerId) " +
            "values (@a, @i, @a, @d, 'CALRANEX', 'FHL')", ("@i", inc), ("@a", almacen), ("@d", "D" + rma));
        await Partida(web, rma, p1, "4");
        await Afecta(web, rma);
        Assert.Equal("Inventario afectado", web.Aviso);
        // Rows[0] is the ticket's first receipt-notice line. It must carry the document id as
        // order number, CALRANEX in C4B2_T_RPartnerId, the product key and the quantity 4, and it
        // must name a file.
        var aviso = Db.Table(b, "select c.C4B2_RIHOrderNumber, c.C4B2_T_RPartnerId, d.D4B2_RIDProductIdentification, d.D4B2_RIDRecivedQuantity, c.C4B2_Archivo " +
            "from b2b_4b2cab c join b2b_4b2det d on d.Id_B2B_4B2_Cab=c.Id_B2B_4B2_Cab where c.Id_Incidencia=@i", ("@i", inc)).Rows[0];
        Assert.Equal($"D{rma} CALRANEX {p1} 4", $"{aviso[0]} {aviso[1]} {aviso[2]} {aviso[3]}");
        Assert.NotEqual("", aviso[4].ToString());
    }
    [Fact]
    public async Task LinesThatCouldNotBePostedAreListed()
    {
        const string b = "FH_GALROLOR";
        var clave = Web.Unico("OV");
        var (almacen, cliente, p1, p2) = Catalogo(b, clave);
        // The order moves to a warehouse that has location A-01 but not A-02.
        Db.Execute(b, "insert into localizacion (almacen, localizacion, descripcion) values (@a, 'A-02', 'Pasillo A2');" +
            "insert into almacen (almacen, descripcion, ciudad) values (@a + 1000000, @d, 'Toluca');" +
            "insert into localizacion (almacen, localizacion, descripcion) values (@a + 1000000, 'A-01', 'Pasillo A')", ("@a", almacen), ("@d", "Otro " + clave));
        var web = new Web();
        await web.Login();
        await Cabecera(web, b, almacen, cliente, clave);
        await Partida(web, clave, p1, "1");
        // The second line is placed at A-02, a location the second warehouse lacks.
        await Partida(web, clave, p2, "2", "", "A-02");
        await web.Post(await Busca(web, clave), ("imgEdit!", ""));
        // The header moves to the second warehouse. Its key is the random key plus 1000000, so at
        // least 1100000 and above any key Catalogo draws.
        await web.Post(("cmbAlmacen", (almacen + 1000000).ToString()), ("imgGuarda!", ""));
        Assert.Equal("Datos guardados", web.Aviso);
        await Afecta(web, clave);
        // Only the start of the notice is fixed. Consulta.aspx must then list the line left out,
        // with its product and location on one line of HTML, since . doesn't match a newline.
        Assert.StartsWith("Hay partidas que no se afectaron", web.Aviso);
        await web.Get("Consulta.aspx");
        Assert.Matches($"<td>{p2}</td>.*<td>A-02</td>", web.Page);
    }

    [Fact]
    public async Task HeaderIsOpenedFromTheListAndChanged()
    {
        const string b = "FH_GALROLOR";
        var clave = Web.Unico("OH");
        var (almacen, cliente, _, _) = Catalogo(b, clave);
        var web = new Web();
        await web.Login();
        var inc = await Cabecera(web, b, almacen, cliente, clave);
        await web.Post(await Busca(web, clave), ("imgEdit!", ""));
        // The edit page must hold the ticket as a field value, which shows it opened this order.
        Assert.Contains("value=\"" + inc + "\"", web.Page);
        await web.Post(("Ed_Obs", "entrega parcial"), ("imgGuarda!", ""));
        Assert.Equal("Datos guardados", web.Aviso);
        // The observation must be stored upper-cased.
        Assert.Equal("ENTREGA PARCIAL", Db.Scalar(b, "select oen_observaciones from ordenentrada where id_incidencia=@i", ("@i", inc)));
    }
    [Fact]
    public async Task GalrolorReceiptOfAShipNoticeIsReportedToItsTransferService()
    {
        const string b = "FH_GALROLOR";
        var clave = Web.Unico("OT");
        var (almacen, cliente, p1, _) = Catalogo(b, clave);
        var web = new Web();
        await web.Login();
        var inc = await Cabecera(web, b, almacen, cliente, clave);
        // The customs fields are filled and a ship-notice header for the ticket is inserted before
        // the line is captured.
        Db.Execute(b, "update ordenentrada set oen_pedimento='P-1', oen_fechapedimento=now(), oen_aduana='1' where id_incidencia=@i;" +
            "insert into b2b_3b2cab (Id_B2B_3B2_Cab, Id_Incidencia, almacen) values (@a, @i, @a)", ("@i", inc), ("@a", almacen));
        await Partida(web, clave, p1, "5");
        await Afecta(web, clave);
        Assert.Equal("Inventario afectado", web.Aviso);
        // The transfer service's file must hold wsT_01R and the ticket as the whole text of an
        // element.
        Assert.Contains(Archivos("partners", "wsTransfer"), x => x.Contains("wsT_01R") && x.Contains(">" + inc + "<"));
    }

    /// <summary>Clicks the select link of the grid row that shows the text.</summary>
    static async Task Elige(Web web, string texto)
    {
        // The row is found by text filling a whole cell; First throws if no row shows it.
        var fila = web.Page.Split("<tr").First(f => f.Contains(">" + texto + "<"));
        // The postback target sits between HTML-encoded quotes (&#39;) and is decoded before being
        // posted as __EVENTTARGET, the field a browser's postback sets.
        await web.Post(("__EVENTTARGET", WebUtility.HtmlDecode(Regex.Match(fila, @"__doPostBack\(&#39;([^&]*)&#39;").Groups[1].Value)));
    }

    /// <summary>Ticks the purchase order of the warehouse in its list.</summary>
    static async Task<(string, string)> BuscaCompra(Web web, int almacen)
    {
        await web.Get("FH_OrdenCompraCab.aspx");
        await web.Post(("cmbAlmacen", almacen.ToString()), ("imgBuscaOrden!", ""));
        // This takes the first check box on the page, not a chosen row, because each test makes
        // one purchase order per warehouse.
        return (Regex.Match(web.Page, "name=\"([^\"]*chkSel0)\"").Groups[1].Value, "on");
    }

    /// <summary>Makes a purchase order of the warehouse from its list, delivered on 5 March 2026 at 10:05; returns its id and ticket.</summary>
    static async Task<(int Id, int Ticket)> OrdenCompra(Web web, string b, int almacen, string obs, string fecha = "05/03/2026")
    {
        await web.Get("FH_OrdenCompraCab.aspx");
        // The warehouse is chosen in the list before imgNuevo, and hour 10 and minute 5 go in
        // their own combos.
        await web.Post(("cmbAlmacen", almacen.ToString()), ("imgNuevo!", ""));
        await web.Post(("da_FechaEntrega", fecha), ("cmbHoraEntrega", "10"), ("cmbMinutosEntrega", "5"), ("Ed_Obs", obs), ("imgGuarda!", ""));
        // No notice is asserted here. The order is read back by its warehouse, and (0, 0) means
        // none was saved, which the refused-date test relies on.
        var r = Db.Table(b, "select Id_OrdenCompra, Id_Incidencia from ordencompra where almacen=@a", ("@a", almacen)).Rows.Cast<System.Data.DataRow>().FirstOrDefault();
        return r == null ? (0, 0) : (Convert.ToInt32(r[0]), Convert.ToInt32(r[1]));
    }

    /// <summary>Saves a line of the purchase order whose lines are open, from their "Nuevo" button.</summary>
    static async Task PartidaCompra(Web web, string producto, string cantidad)
    {
        await web.Post(("imgNuevo!", ""));
        // Every line is priced at 12.50.
        await web.Post(("Ed_Producto", producto), ("Ed_Cantidad", cantidad), ("Ed_Costo", "12.50"), ("imgGuarda!", ""));
    }

    /// <summary>A purchase order with a line of 3 of the product and serials S1 (reserved by a ticket) and S2; opens its lines.</summary>
    static async Task<string> CompraConSeries(Web web, string b, string clave)
    {
        var (almacen, _, p1, _) = Catalogo(b, clave);
        var (id, _) = await OrdenCompra(web, b, almacen, clave);
        await web.Post(await BuscaCompra(web, almacen), ("imgPartidas!", ""));
        await PartidaCompra(web, p1, "3");
        // Both serials are inserted directly against the order and product, and only S1 gets an
        // Id_IncidenciaApartado.
        Db.Execute(b, "insert into ordencompradetalleserie (Id_OrdenCompra, Producto, Ocs_Serie, Id_IncidenciaApartado) select @o, producto, concat(@p, '-S1'), 77 from producto where claveproducto=@p;" +
            "insert into ordencompradetalleserie (Id_OrdenCompra, Producto, Ocs_Serie) select @o, producto, concat(@p, '-S2') from producto where claveproducto=@p", ("@o", id), ("@p", p1));
        // The session is left on the order's lines page, showing the 3-unit line.
        return p1;
    }

    [Fact]
    public async Task PurchaseOrderLineIsAddedAndChangedFromItsLines()
    {
        const string b = "FH_GALROLOR";
        var clave = Web.Unico("OL");
        var (almacen, _, p1, _) = Catalogo(b, clave);
        var web = new Web();
        await web.Login();
        await OrdenCompra(web, b, almacen, clave);
        await web.Post(await BuscaCompra(web, almacen), ("imgPartidas!", ""));
        // A product key that isn't in the catalog must be refused with the page's message.
        await PartidaCompra(web, clave + "-X", "3");
        Assert.Equal("Capture un producto existente, la cantidad y el costo", web.Aviso);
        // Only the product is posted with this save, and the line must then be listed.
        await web.Post(("Ed_Producto", p1), ("imgGuarda!", ""));
        Assert.Contains(">" + p1 + "<", web.Page);

        await Elige(web, p1);
        await web.Post(("imgEdit!", ""));
        await web.Post(("Ed_Cantidad", "5"), ("cmbTipoSurtido", "0"), ("imgGuarda!", ""));
        // The cost comes back with four decimals (12.5000), next to the new quantity and fill
        // type.
        Assert.Equal("5 12.5000 0", string.Join(" ", Db.Table(b, "select d.Ocd_Cantidad, d.Ocd_Costo, d.Ocd_TipoSurtido from ordencompradetalle d join producto p on p.producto=d.producto where p.claveproducto=@p", ("@p", p1)).Rows.Cast<System.Data.DataRow>().Single().ItemArray));
    }

    [Fact]
    public async Task PurchaseOrderIsMadeAndChangedFromItsList()
    {
        const string b = "FH_GALROLOR";
        var clave = Web.Unico("OC");
        var (almacen, _, _, _) = Catalogo(b, clave);
        var web = new Web();
        await web.Login();
        var (id, ticket) = await OrdenCompra(web, b, almacen, clave);
        Assert.Equal("Datos guardados", web.Aviso);
        // A saved order must have a non-zero ticket.
        Assert.NotEqual(0, ticket);

        await web.Post(await BuscaCompra(web, almacen), ("imgEdit!", ""));
        // The edit page must show the delivery date as it was posted.
        Assert.Contains("value=\"05/03/2026\"", web.Page);
        await web.Post(("Ed_Obs", "urgente"), ("imgGuarda!", ""));
        Assert.Equal("Datos guardados", web.Aviso);
        var oc = Db.Table(b, "select Oco_Observaciones, Oco_FechaSolEntrega from ordencompra where Id_OrdenCompra=@i", ("@i", id)).Rows[0];
        // Date, hour and minute are stored as one value, 10:05 on 5 March 2026, and the
        // observation upper-cased.
        Assert.Equal(("URGENTE", new DateTime(2026, 3, 5, 10, 5, 0)), ((string)oc[0], (DateTime)oc[1]));
    }

    [Fact]
    public async Task PurchaseOrderWithoutDeliveryDateIsRefused()
    {
        const string b = "FH_GALROLOR";
        var (almacen, _, _, _) = Catalogo(b, Web.Unico("OF"));
        var web = new Web();
        await web.Login();
        // An empty date saves nothing, so OrdenCompra finds no row and returns id 0.
        Assert.Equal(0, (await OrdenCompra(web, b, almacen, "sin fecha", "")).Id);
        Assert.Equal("Capture la fecha de entrega", web.Aviso);
    }

    [Fact]
    public async Task PurchaseOrderLineChangesItsFillType()
    {
        const string b = "FH_GALROLOR";
        var web = new Web();
        await web.Login();
        var p1 = await CompraConSeries(web, b, Web.Unico("OD"));
        Assert.Contains(">" + p1 + "<", web.Page);
        await Elige(web, p1);
        // With the line selected, img_TipoSurtido must set its fill type to 0.
        await web.Post(("img_TipoSurtido!", ""));
        Assert.Equal("0", Db.Scalar(b, "select d.Ocd_TipoSurtido from ordencompradetalle d join producto p on p.producto=d.producto where p.claveproducto=@p", ("@p", p1)));
    }

    [Fact]
    public async Task PurchaseOrderLineShowsItsReservedSerials()
    {
        var web = new Web();
        await web.Login();
        var p1 = await CompraConSeries(web, "FH_GALROLOR", Web.Unico("OA"));
        // The first row's box on the lines page is ticked before imgSeries, and that list must
        // show the reserved S1 but not S2.
        await web.Post((Regex.Match(web.Page, "name=\"([^\"]*chkSel0)\"").Groups[1].Value, "on"), ("imgSeries!", ""));
        Assert.Contains(">" + p1 + "-S1<", web.Page);
        Assert.DoesNotContain(p1 + "-S2", web.Page);
    }

    [Fact]
    public async Task PurchaseOrderLineShowsAllItsSerials()
    {
        var web = new Web();
        await web.Login();
        var p1 = await CompraConSeries(web, "FH_GALROLOR", Web.Unico("OS"));
        await Elige(web, p1);
        // The serial page opened after selecting the line must list both serials.
        await web.Get("FH_OrdenCompraDetSerie.aspx");
        Assert.Contains(">" + p1 + "-S1<", web.Page);
        Assert.Contains(">" + p1 + "-S2<", web.Page);
    }

    [Fact]
    public async Task SerialOfAPostedLineGetsItsJob()
    {
        const string b = "FH_GALROLOR";
        var clave = Web.Unico("OJ");
        var (almacen, cliente, p1, _) = Catalogo(b, clave);
        // bserie 'S' is set before the line with serial SJ plus the key is captured and posted.
        Db.Execute(b, "update producto set bserie='S' where claveproducto=@p", ("@p", p1));
        var web = new Web();
        await web.Login();
        await Cabecera(web, b, almacen, cliente, clave);
        await Partida(web, clave, p1, "1", "SJ" + clave);
        await Afecta(web, clave);
        await web.Post(await Busca(web, clave), ("imgPartidas!", ""));
        await web.Get("FH_OrdenEntradaDet.aspx");
        // From the posted order's lines, the product's row is selected and its serial page opened;
        // the serial is shown upper-cased there.
        await Elige(web, p1);
        await web.Get("FH_OrdenEntradaDetSerie.aspx");
        await Elige(web, "SJ" + clave.ToUpper());
        // The job is posted in lower case and must be stored upper-cased.
        await web.Post(("Ed_Job", "j-7"), ("imgGuarda!", ""));
        Assert.Contains("Datos Guardados", web.Page);
        Assert.Equal("J-7", Db.Scalar(b, "select Oed_Job from ordenentradadetalle where Oed_Serie=@s", ("@s", "SJ" + clave)));
    }
}
