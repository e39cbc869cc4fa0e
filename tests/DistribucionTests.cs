/*
 * Drives the distribution pages end to end: each test seeds its rows through Db, walks the pages
 * with Web's GETs and form posts, then checks web.Aviso, the page text, database rows and files
 * the program writes under B2BTests.Root. All rows seeded for one ticket share the number Nuevo
 * hands out, so ticket, client, product, outbound order and distribution order are all found by
 * that id. Each post acts on the page the previous one returned, so the steps of a test must stay
 * in order, and Marca ticks rows on whatever page is current.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Tests;

/// <summary>Distribution orders from outbound tickets, their lines, documents, pallets, bags and rate; manifests and their stops.</summary>
public class DistribucionTests
{
    /// <summary>
    /// The two account databases the tests seed; G's tickets are always made for entity 2 and C's
    /// for entity 173, and the C account is used with the calranex login.
    /// </summary>
    const string G = "FH_GALROLOR", C = "FH_CALRANEX";
    /// <summary>
    /// Starts at the Unix seconds modulo 10,000,000 times 100, so runs started in different seconds
    /// begin 100 numbers apart: a remainder of 456 gives 45,600 and the first ticket is 45,601. The
    /// largest start, 999,999,900, still fits an int.
    /// </summary>
    static int siguiente = (int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() % 10000000) * 100;
    /// <summary>
    /// Interlocked.Increment returns the incremented value, so two callers never get the same
    /// number.
    /// </summary>
    static int Nuevo() => Interlocked.Increment(ref siguiente);


    /// <summary>
    /// Splits the page on "&lt;tr" and takes the first row holding a cell whose whole text is
    /// texto, then returns the name of that row's checkbox ending in chkSel plus columna with the
    /// value "on", which a browser posts for a ticked checkbox. First throws if no row matches; a
    /// row without that checkbox gives an empty name. Columna 1 matches only a name ending exactly
    /// in chkSel1, because the closing quote must follow.
    /// </summary>
    static (string, string) Marca(Web web, string texto, int columna = 0)
    {
        var fila = web.Page.Split("<tr").First(f => f.Contains(">" + texto + "<"));
        return (Regex.Match(fila, "name=\"([^\"]*chkSel" + columna + ")\"").Groups[1].Value, "on");
    }

    /// <summary>
    /// A missing folder gives an empty array, so a count taken before the program first writes
    /// there is 0.
    /// </summary>
    static string[] Archivos(params string[] ruta) =>
        Directory.Exists(Path.Combine(ruta)) ? Directory.GetFiles(Path.Combine(ruta)) : Array.Empty<string>();

    /// <summary>An outbound ticket of the account b: its client and delivery place, warehouse, product line and shipment.</summary>
    static int TicketDeSalida(string b, int entidad)
    {
        int t = Nuevo();
        // One batch creates the incidence in FH_GESTION and, in account b, the client, its
        // delivery place 1, the product with key P plus t and subcollection RECOLECTABLE, an
        // outbound order for 2 pieces and an AFECTADA outbound record, all under id t with
        // procedure 14. Insert ignore lets every ticket reuse warehouse 1 once it exists.
        Db.Execute(b, "insert into FH_GESTION.fh_incidencia (Id_Incidencia, Id_Entidad, Id_Estatus, Id_Procedimiento, Inc_Identificador, Inc_Fecha_Alta) values (@t, @e, 1, 14, concat('RMA', @t), now());" +
            "insert into cliente (Cliente, NumeroCliente, RazonSocial, Status) values (@t, @t, concat('CLIENTE ', @t), 'ACTIVO');" +
            "insert into entregalugar (Cliente, EntregaLugar, Calle, Colonia, Ciudad, CP, Estado, ForaneoLocal, Zona, Contacto) values (@t, 1, concat('CALLE ', @t), 'CENTRO', 'CDMX', '06000', 'CDMX', '0', 1, 'JUAN');" +
            "insert ignore into almacen (almacen, descripcion, ciudad) values (1, 'ALMACEN CENTRAL', 'MONTERREY');" +
            "insert into producto (producto, ClaveProducto, Descripcion, SubCollection) values (@t, concat('P', @t), 'PIEZA', 'RECOLECTABLE');" +
            "insert into idiomaproducto (producto, idioma, Descripcion) values (@t, 1, 'PIEZA');" +
            "insert into ordensalida (Id_OrdenSalida, Id_Incidencia, Almacen, Id_Cliente, EntregaLugar, Id_Procedimiento, Id_Estatus, Osa_Fecha, Osa_FechaSolEntrega) values (@t, @t, 1, @t, 1, 14, 1, now(), now() + interval 2 day);" +
            "insert into ordensalidadetalle (Id_OrdenSalidaDetalle, Id_OrdenSalida, Producto, Osd_Cantidad) values (@t, @t, @t, 2);" +
            "insert into salida (id_salida, SalidaPT, Almacen, `AñoSPT`, Id_Incidencia, Status) values (@t, @t, 1, 2026, @t, 'AFECTADA')", ("@t", t), ("@e", entidad));
        return t;
    }

    /// <summary>The distribution order of an outbound ticket (its id is the ticket), with reference RMA + ticket.</summary>
    static int OrdenDeTicket(string b, int entidad, int estatus = 1)
    {
        int t = TicketDeSalida(b, entidad);
        // The order lives in FHL under the ticket's id, with Odi_Base naming the account, order
        // number OD- plus t, reference RMA plus t, destination client and street copied from the
        // seeded ones, and status estatus (3 for the manifest tests).
        Db.Execute("FHL", "insert into ordendistribucion (Id_OrdenDistribucion, Id_Incidencia, Id_Entidad, Odi_Base, Odi_Orden, Odi_Referencia, Id_ClienteDestino, Id_EntregaLugarDestino," +
            " Odi_RazonSocialDestino, Odi_DireccionDestino, Id_Procedimiento, Id_Estatus, Odi_ForaneoLocal, Odi_Fecha, Odi_FechaCompromiso)" +
            " values (@t, @t, @e, @b, concat('OD-', @t), concat('RMA', @t), @t, 1, concat('CLIENTE ', @t), concat('CALLE ', @t), 14, @s, 0, now(), now() + interval 1 day)",
            ("@t", t), ("@e", entidad), ("@b", b), ("@s", estatus));
        // Links the account's outbound order back to the distribution order, the same column the
        // first test expects a save on the page to fill.
        Db.Execute(b, "update ordensalida set ID_IncidenciaOrdenDistribucion = @t where Id_Incidencia = @t", ("@t", t));
        return t;
    }

    static async Task<Web> Abre(string pagina, string usuario = "admin")
    {
        var web = new Web();
        // Logs in with the user name as the password too.
        await web.Login(usuario, usuario);
        await web.Get(pagina);
        return web;
    }

    /// <summary>The orders list with the order of the ticket ticked.</summary>
    static async Task<Web> ListaConOrden(int ticket, string usuario = "admin")
    {
        var web = await Abre("FH_OrdenDistribucionCab.aspx", usuario);
        // Only searches the list for the ticket; callers tick its row afterwards with Marca.
        await web.Post(("Ed_BuscarOrden", ticket.ToString()), ("imgBuscaOrden!", ""));
        return web;
    }

    /// <summary>
    /// Fields every order save posts; tests append the commitment time, procedure 18 for the
    /// long-distance account, and the save button. Without txtHoraIncioCompromiso the save is
    /// refused, as the third test shows.
    /// </summary>
    internal static readonly (string, string)[] DatosDeLaOrden =
    {
        ("txtIdClienteOrigen", "1"), ("txtClienteOrigen", "FHL"), ("lblIDEntregaLugarOrigen", "1"), ("txtEntregaLugarOrigen", "ALMACEN"),
        ("cmbTipoEnvio", "5"), ("cboTipoServicio", "1"), ("cboUnidadMedida", "1"), ("cmbEstatus", "1"), ("cmbProcedimiento", "14"), ("txtPeso", "5")
    };

    [Fact]
    public async Task OrderMadeFromATicketIsSavedLinkedAndNotified()
    {
        int t = TicketDeSalida(G, 2);
        var web = await Abre("FH_OrdenDistribucionCabEdit.aspx");
        // The ticket is added before the save so the order takes its client and address; the page
        // then shows the seeded street.
        await web.Post(("txtIncidenciasSalida", t.ToString()), ("imgAgregaTicket!", ""));
        Assert.Contains("CALLE " + t, web.Page);
        // Choosing the additional service posts back on its own, through __EVENTTARGET, before its
        // quantity and people are added.
        await web.Post(("cboServicioAdicional", "1"), ("__EVENTTARGET", "cboServicioAdicional"));
        await web.Post(("txtCantidadServAd", "2"), ("txtNoPersonas", "3"), ("imgAgregar!", ""));
        await web.Post(DatosDeLaOrden.Append(("txtHoraIncioCompromiso", "09:00")).Append(("imgGuarda!", "")).ToArray());

        Assert.Equal("Orden de distribución guardada", web.Aviso);
        // Joining the row's two values gives "2 3": quantity 2 and 3 people for service 1.
        Assert.Equal("2 3", string.Join(" ", Db.Table("FHL", "select s.Osa_Cantidad, s.Osa_NoPersonas from ordendistribucionservadicionales s" +
            " join ordendistribucion o on o.Id_OrdenDistribucion = s.Id_OrdenDistribucion where o.Id_Incidencia = @t and s.Id_ServicioAdicional = 1", ("@t", t)).Rows[0].ItemArray));
        Assert.Equal("RMA" + t, Db.Scalar("FHL", "select Odi_Referencia from ordendistribucion where Id_Incidencia = @t", ("@t", t)));
        Assert.Equal(t, Convert.ToInt32(Db.Scalar(G, "select ID_IncidenciaOrdenDistribucion from ordensalida where Id_Incidencia = @t", ("@t", t))));
        // COUNT comes back from MariaDB as a 64-bit integer, hence 1L.
        Assert.Equal(1L, Db.Scalar(G, "select count(*) from b2b_3b13cab where Id_Incidencia = @t", ("@t", t)));
        // The save also leaves a file under run/partners/wsTransfer whose XML carries the ticket
        // as id_Incidencia.
        Assert.Contains(Archivos(B2BTests.Root, "run", "partners", "wsTransfer").Select(File.ReadAllText), x => x.Contains("<id_Incidencia>" + t + "<"));
    }

    [Fact]
    public async Task CalranexOrderOfALongDistanceTicketGeneratesItsShippingConfirmation()
    {
        int t = TicketDeSalida(C, 173);
        // Moves the ticket to procedure 18 in both tables and seeds a 3B11 header and line with
        // sales order SO plus t; each id is the table's highest plus one, or 1 when the table is
        // empty, through ifnull.
        Db.Execute(C, "update FH_GESTION.fh_incidencia set Id_Procedimiento = 18 where Id_Incidencia = @t; update ordensalida set Id_Procedimiento = 18 where Id_Incidencia = @t;" +
            "insert into b2b_3b11cab (Id_B2B_3B11_Cab, Id_Incidencia, almacen, C3B11_SOHOrderNumber, C3B11_SOHOrderType) select ifnull(max(Id_B2B_3B11_Cab), 0) + 1, @t, 1, concat('SO', @t), 'Field' from b2b_3b11cab;" +
            "insert into b2b_3b11det (Id_B2B_3B11_Det, Id_B2B_3B11_Cab, D3B11_SOILineNumber, D3B11_SOIProduct, D3B11_SOIQuantity)" +
            " select ifnull(max(Id_B2B_3B11_Det), 0) + 1, (select Id_B2B_3B11_Cab from b2b_3b11cab where Id_Incidencia = @t), 1, concat('P', @t), 2 from b2b_3b11det", ("@t", t));
        var web = await Abre("FH_OrdenDistribucionCabEdit.aspx", "calranex");
        await web.Post(("txtIncidenciasSalida", t.ToString()), ("imgAgregaTicket!", ""));
        await web.Post(DatosDeLaOrden.Append(("cmbProcedimiento", "18")).Append(("txtHoraIncioCompromiso", "09:00")).Append(("imgGuarda!", "")).ToArray());

        Assert.Equal("Orden de distribución guardada", web.Aviso);
        Assert.Equal("SO" + t, Db.Scalar(C, "select C3B13_SCHOrderNumber from b2b_3b13cab where Id_Incidencia = @t", ("@t", t)));
        // The sales order number must reach both the 3B13 header and an FHL_3B13_ XML file in the
        // out folder.
        Assert.Contains(Directory.GetFiles(B2BTests.Carpeta("out"), "FHL_3B13_*.xml").Select(File.ReadAllText), x => x.Contains("SO" + t));
    }

    [Fact]
    public async Task OrderWithoutCommitmentTimeIsRefusedAndNothingSaved()
    {
        int t = TicketDeSalida(G, 2);
        var web = await Abre("FH_OrdenDistribucionCabEdit.aspx");
        await web.Post(("txtIncidenciasSalida", t.ToString()), ("imgAgregaTicket!", ""));
        // The same fields, without txtHoraIncioCompromiso.
        await web.Post(DatosDeLaOrden.Append(("imgGuarda!", "")).ToArray());

        Assert.Equal("La hora de inicio del compromiso es requerida", web.Aviso);
        // After the refusal no order row may exist for the ticket.
        Assert.Equal(0L, Db.Scalar("FHL", "select count(*) from ordendistribucion where Id_Incidencia = @t", ("@t", t)));
    }

    [Fact]
    public async Task LineIsAddedToAnOrderAndListed()
    {
        int t = OrdenDeTicket(G, 2);
        var web = await ListaConOrden(t);
        // Ticks the order's row by its ticket cell and opens its lines.
        await web.Post(Marca(web, t.ToString()), ("imgPartidas!", ""));
        await web.Post(("imgNuevo!", ""));
        await web.Post(("cmbProducto", "P" + t), ("Ed_Cantidad", "3"), ("imgGuarda!", ""));
        Assert.Equal("Datos Guardados", web.Aviso);

        await web.Post(("imgRegresa!", ""));
        // Single requires exactly one row showing the product key and quantity 3.00; RECOLECTABLE
        // comes from the seeded product.
        var fila = web.Page.Split("<tr").Single(f => f.Contains(">P" + t + "<") && f.Contains(">3.00<"));
        Assert.Contains("RECOLECTABLE", fila);
    }

    [Fact]
    public async Task CalranexLabelOfALineReachesTheLabelPrinterOncePerPrint()
    {
        int t = OrdenDeTicket(C, 173);
        // One line with serial SN plus t, the text both the labels and the line's checkbox row are
        // matched on.
        Db.Execute("FHL", "insert into ordendistribuciondetalle (ID_OrdenDistribucionDetalle, ID_OrdenDistribucion, Producto, Cantidad, Serie)" +
            " values (@t, @t, @t, 1, concat('SN', @t))", ("@t", t));
        // Counting files before printing keeps the check independent of jobs earlier tests left in
        // the same folder.
        var antes = Archivos(B2BTests.Root, "run", "printer", "ZEBRA-ODI").Length;
        var web = await ListaConOrden(t, "calranex");
        await web.Post(Marca(web, t.ToString()), ("imgPartidas!", ""));
        await web.Post(Marca(web, "SN" + t), ("ImgImprimeEtiqueta!", ""));
        // Marca runs again on the page the first print returned, so the checkbox is found afresh.
        await web.Post(Marca(web, "SN" + t), ("ImgImprimeEtiqueta!", ""));

        var trabajos = Archivos(B2BTests.Root, "run", "printer", "ZEBRA-ODI");
        // Each print must add exactly one job.
        Assert.Equal(antes + 2, trabajos.Length);
        var etiquetas = trabajos.Select(File.ReadAllText).Where(x => x.Contains("Numero de Serie : SN" + t)).ToList();
        Assert.Equal(2, etiquetas.Count);
        // ^XA opens a ZPL label format, so one match per file means one label per print.
        Assert.All(etiquetas, e => Assert.Single(Regex.Matches(e, @"\^XA")));
        Assert.Contains("RMA : RMA" + t, etiquetas[0]);
        Assert.Contains("Favor de retornar", etiquetas[0]);
        // The label goes only to the printer folder; no file under run/c:/tmp may mention the
        // serial.
        Assert.DoesNotContain(Archivos(B2BTests.Root, "run", "c:", "tmp").Select(File.ReadAllText), x => x.Contains("SN" + t));
    }

    [Fact]
    public async Task DocumentOfAnOrderIsAddedListedAndRemoved()
    {
        int t = OrdenDeTicket(G, 2);
        var web = await ListaConOrden(t);
        await web.Post(Marca(web, t.ToString()), ("imgDocumentos!", ""));
        // The reply only has to name the documents list page; the test then opens the edit page by
        // GET.
        Assert.Contains("FH_OrdeDistribucionDocumentosCab.aspx", web.Page);
        await web.Get("FH_OrdenDistribucionDocumentos.aspx");
        await web.Post(("txtDocumentos", "FACTURA " + t), ("imgGuarda!", ""));
        Assert.Equal("Registro actualizado", web.Aviso);

        await web.Get("FH_OrdeDistribucionDocumentosCab.aspx");
        var fila = web.Page.Split("<tr").Single(f => f.Contains(">FACTURA " + t + "<"));
        // The listed document must carry the order's reference RMA plus t.
        Assert.Contains(">RMA" + t + "<", fila);
        var id = Db.Scalar("FHL", "select id_OrdenDistribucionDoc from ordendistribuciondocumentos where id_Incidencia = @t", ("@t", t));
        // Requesting the list with do set to the document's id removes that document.
        await web.Get("FH_OrdeDistribucionDocumentosCab.aspx?do=" + id);
        Assert.Equal("Se dio de baja el documento", web.Aviso);
        Assert.DoesNotContain("FACTURA " + t, web.Page);
    }

    [Fact]
    public async Task PalletsOfATicketAreNumberedAndSaved()
    {
        int t = OrdenDeTicket(G, 2);
        var web = await ListaConOrden(t);
        await web.Post(Marca(web, t.ToString()), ("imgPallets!", ""));
        await web.Post(("DdlOdp_TipoPallet", "EUROPEO"), ("TxtOdp_Largo", "1.2"), ("TxtOdp_Ancho", "0.8"), ("TxtOdp_Alto", "1.5"), ("TxtOdp_Peso", "250"), ("imgGuardar!", ""));
        Assert.Equal("Pallet guardado", web.Aviso);
        // A second save with a non-numeric length must be refused and add no row, which the
        // single-row check below confirms.
        await web.Post(("TxtOdp_Largo", "x"), ("TxtOdp_Ancho", "1"), ("TxtOdp_Alto", "1"), ("TxtOdp_Peso", "1"), ("imgGuardar!", ""));
        Assert.Equal("Largo debe de ser un dato númerico.", web.Aviso);

        var pallet = Db.Table("FHL", "select Odp_NumPallet, Odp_TipoPallet, Odp_Peso from ordendistribucionpallet where ID_Incidencia = @t", ("@t", t));
        Assert.Equal(1, pallet.Rows.Count);
        // Pallet number 1, its type and the weight with two decimals: "1 EUROPEO 250.00".
        Assert.Equal("1 EUROPEO 250.00", string.Join(" ", pallet.Rows[0].ItemArray));
    }

    [Fact]
    public async Task BagIsScannedForATicketAndClosedByItsSecondScan()
    {
        int t = TicketDeSalida(G, 2);
        var bolsa = "B" + t;
        var web = await Abre("FH_EscaneoBolsaCab.aspx");
        await web.Post(("txtTicket", t.ToString()), ("txtBolsa", bolsa), ("imgGuarda!", ""));
        // A first scan leaves the notice empty; the same bag again is refused.
        Assert.Equal("", web.Aviso);
        await web.Post(("txtTicket", t.ToString()), ("txtBolsa", bolsa), ("imgGuarda!", ""));
        Assert.Equal("La bolsa " + bolsa + " ya fue escaneada", web.Aviso);

        await web.Get("FH_EscaneoBolsa.aspx");
        // Typing the bag number posts back through __EVENTTARGET, which must apply the scan and
        // set Bol_FechaApli.
        await web.Post(("TxtNoBolsa", bolsa), ("__EVENTTARGET", "TxtNoBolsa"));
        Assert.Equal(1L, Db.Scalar("FHL", "select count(*) from fh_bolsa where ID_Incidencia = @t and Bol_NoBolsaApliScan = @b and Bol_FechaApli is not null", ("@t", t), ("@b", bolsa)));
        await web.Post(("TxtNoBolsa", "X" + bolsa), ("__EVENTTARGET", "TxtNoBolsa"));
        // An unknown bag is reported in the page text, not in web.Aviso.
        Assert.Contains("No se encontro el registro con el No. de bolsa X" + bolsa, web.Page);
    }

    [Fact]
    public async Task BillingRateOfAnOrderIsTakenFromTheRateTable()
    {
        int t = OrdenDeTicket(G, 2);
        // The order is given CEDIS 1 before its rate is looked up; the page then names CEDIS
        // CENTRO.
        Db.Execute("FHL", "update ordendistribucion set Id_Cedis = 1 where Id_Incidencia = @t", ("@t", t));
        var web = await Abre("FH_OrdenDistribucionCabEdit.aspx");
        await web.Post(("txtTicket", t.ToString()), ("imgRegistroTarifaFacDist!", ""));
        Assert.Contains("id=\"lblCedisDesc\">CEDIS CENTRO<", web.Page);
        await web.Post(("imgBuscaOrden!", ""));
        // Ticks the rate row whose amount cell reads 4200.00 and edits it.
        await web.Post(Marca(web, "4200.00"), ("imgEdit!", ""));
        await web.Post(("imgGuarda!", ""));

        Assert.Equal("Tarifa guardada", web.Aviso);
        var tarifa = Db.Table("FHL", "select ID_Tabulador, Id_EstadoOrigen, Id_EstadoDestino, ID_VehiculoFamilia from ordendistribucion where Id_Incidencia = @t", ("@t", t));
        // The tabulator, origin and destination states and vehicle family of that rate row must
        // end up on the order: 2, 9, 19 and 2.
        Assert.Equal("2 9 19 2", string.Join(" ", tarifa.Rows[0].ItemArray));
    }

    [Fact]
    public async Task LongDistanceDriveIsAuthorizedAndMailed()
    {
        int t = TicketDeSalida(C, 173);
        Db.Execute(C, "update FH_GESTION.fh_incidencia set Id_Procedimiento = 18 where Id_Incidencia = @t; update ordensalida set Id_Procedimiento = 18 where Id_Incidencia = @t", ("@t", t));
        var web = await Abre("FH_OrdenDistribucionCabEdit.aspx", "calranex");
        await web.Post(("txtIncidenciasSalida", t.ToString()), ("imgAgregaTicket!", ""));
        // Saves a procedure-18 order with 300 km and call-center contact 1301.
        await web.Post(DatosDeLaOrden.Append(("cmbProcedimiento", "18")).Append(("txtHoraIncioCompromiso", "09:00"))
            .Append(("txtKmLongDistance", "300")).Append(("cboContactoCallCenter", "1301")).Append(("imgGuarda!", "")).ToArray());
        Assert.Equal("Orden de distribución guardada", web.Aviso);
        // The incidence is set to status 3 straight in the database before the long-distance page
        // is opened.
        Db.Execute(C, "update FH_GESTION.fh_incidencia set Id_Estatus = 3 where Id_Incidencia = @t", ("@t", t));
        web = await ListaConOrden(t, "calranex");
        await web.Post(Marca(web, t.ToString()), ("imgLongDistance!", ""));
        Assert.Contains(">P" + t + "<", web.Page);
        await web.Post(("imgEnviaCorreo!", ""));
        // Sending without an authorizer is refused before any mail goes out.
        Assert.Equal("La persona que autoriza el LDD es requerida", web.Aviso);
        await web.Post(("txtAutorizaLDD", "GERENTE " + t), ("imgEnviaCorreo!", ""));

        Assert.Equal("Se envio notificacion", web.Aviso);
        Assert.Equal("GERENTE " + t, Db.Scalar("FHL", "select odi_AutorizacionLongDistance from ordendistribucion where Id_Incidencia = @t", ("@t", t)));
        // Single demands exactly one mail file with this subject text; it must go to ldd@localhost
        // and be logged once in fh_correo as type 1.
        var correo = Archivos(B2BTests.Root, "run", "mail").Select(File.ReadAllText).Single(x => x.Contains("Ticket " + t + " Notificacion de Long Distance Drive Referencia"));
        Assert.Contains("ldd@localhost", correo);
        Assert.Equal(1L, Db.Scalar("FH_GESTION", "select count(*) from fh_correo where Id_Incidencia = @t and Cor_Tipo = 1", ("@t", t)));
    }

    /// <summary>A person with the IMEI of his phone and a role in FH_GALROLOR's account (the manifests' operators 6 and 12,
    /// helpers 24 and 21, forklift operators 23), made on the person page; its id and name.</summary>
    static async Task<(int Id, string Nombre)> Persona(int rol)
    {
        var alias = Web.Unico("OP");
        // alias[2..] drops the alias's first two characters for the third argument; the returned
        // name is the one the pages are expected to show for that person.
        return (await UsuariosTests.Persona(alias, rol, alias[2..]), "PERSONA " + alias + " M");
    }

    [Fact]
    public async Task OrdersGoOnAManifestAndItsStopsAreReordered()
    {
        int t1 = OrdenDeTicket(G, 2), t2 = OrdenDeTicket(G, 2);
        var operador = await Persona(6);
        var web = await Abre("FH_Manifiesto_Cab.aspx");
        await web.Post(("imgNuevo!", ""));
        // Choosing the vehicle posts back on its own before the rest of the header is filled.
        await web.Post(("cmbvehiculo", "1"), ("__EVENTTARGET", "cmbvehiculo"));
        // The start date goes in as dd/MM/yyyy and is checked below as ma_fechaEmbarque.
        await web.Post(("cmbOperador", operador.Id.ToString()), ("cmbNumEco", "1"), ("txtReferencia", "RUTA " + t1), ("cmbZona", "1"),
            ("da_Ini", DateTime.Today.ToString("dd/MM/yyyy")), ("imgGuarda!", ""));
        Assert.Equal("Se registro el Manifiesto", web.Aviso);

        await web.Get("FH_Manifiesto_Cab.aspx");
        await web.Post(("txtDescripcion", "RUTA " + t1), ("imgBuscaOrden!", ""));
        await web.Post(Marca(web, "RUTA " + t1), ("imgEdit!", ""));
        await web.Post(("txtZonaCli", "NORTE"), ("imgGuarda!", ""));
        Assert.Equal("Se registro el Manifiesto", web.Aviso);
        // Equal compares today's date with the stored value, so the saved date must carry no time
        // of day.
        Assert.Equal(DateTime.Today, Db.Scalar("FHL", "select ma_fechaEmbarque from fh_manifiesto where ma_referencia = @r and ma_zonacliente = 'NORTE'", ("@r", "RUTA " + t1)));

        await web.Get("FH_Manifiesto_Cab.aspx");
        await web.Post(("txtDescripcion", "RUTA " + t1), ("imgBuscaOrden!", ""));
        await web.Post(Marca(web, "RUTA " + t1), ("imgPartidas!", ""));
        Assert.Contains("FH_ManifiestoDet_Edit.aspx", web.Page);
        await web.Get("FH_Manifiesto_CabDet.aspx");
        Assert.Contains("value=\"" + operador.Nombre + "\"", web.Page);
        await web.Get("FH_ManifiestoDet.aspx");
        // Both orders are ticked in the same post, each found by its RMA cell.
        await web.Post(Marca(web, "RMA" + t1), Marca(web, "RMA" + t2), ("imgGuarda!", ""));

        await web.Get("FH_ManifiestoDet_Edit.aspx");
        // Stops are located by their "| ticket |" text; t1 is listed first after saving.
        Assert.True(web.Page.IndexOf("| " + t1 + " |") < web.Page.IndexOf("| " + t2 + " |"));
        // After this reorder postback t2 must be listed first and carry consecutivo 1.
        await web.Post(("__EVENTTARGET", "ReorderList1"), ("__EVENTARGUMENT", "reorder:0:1"));
        Assert.True(web.Page.IndexOf("| " + t2 + " |") < web.Page.IndexOf("| " + t1 + " |"));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("FHL", "select d.consecutivo from fh_manifiestodetalle d join ordendistribucion o on o.Id_OrdenDistribucion = d.id_ordendistribucion where o.Id_Incidencia = @t", ("@t", t2))));
    }

    [Fact]
    public async Task ManifestIsAssignedItsOrdersPrintedAndClosed()
    {
        int t = OrdenDeTicket(G, 2, 3);
        var (operador, montacarguista) = (await Persona(12), await Persona(23));
        var web = await Abre("fh_catmanifiestos.aspx");
        await web.Post(("imgNuevo!", ""));
        // Column 1 picks the checkbox named chkSel1 in the ticket's row; the added order must then
        // appear before the GrSolicitudesDist grid in the page.
        await web.Post(("cmbTipoEnvio", "0"), Marca(web, t.ToString(), 1), ("imgAgregarSol!", ""));
        Assert.Contains(">OD-" + t + "<", web.Page.Split("id=\"GrSolicitudesDist\"")[0]);
        await web.Post(("cmbOperador", operador.Id.ToString()), ("cmbUnidadTransporte", "1"), ("cmbZona", "1"),
            ("cmbMontacarguista", montacarguista.Id.ToString()), ("cmbEstatus", "1"), ("imgGuardar!", ""));
        Assert.Equal("Se registro el Manifiesto", web.Aviso);
        // The manifest id is read back through the order's manifest line.
        var manifiesto = Db.Scalar("FHL", "select d.id_Manifiesto from fh_manifiestodetalle d join ordendistribucion o on o.Id_OrdenDistribucion = d.id_ordendistribucion where o.Id_Incidencia = @t", ("@t", t)).ToString();

        await web.Get("fh_catmanifiestos.aspx");
        await web.Post(("txtBusqueda", manifiesto!), ("imgBuscar!", ""));
        var fila = web.Page.Split("<tr").Single(f => f.Contains(">" + manifiesto + "<") && f.Contains(operador.Nombre));
        // Selects the manifest by posting the __doPostBack target taken from its row's link, whose
        // quotes appear HTML-encoded as &#39;.
        await web.Post(("__EVENTTARGET", Regex.Match(fila, @"__doPostBack\(&#39;([^&]*)&#39;").Groups[1].Value));
        await web.Post(("imgGenManifiesto!", ""));
        // The reply is the PDF itself, checked by its %PDF header and the seeded client's name.
        Assert.StartsWith("%PDF", web.Page);
        Assert.Contains("CLIENTE " + t, web.Page);

        await web.Get("fh_catmanifiestos.aspx");
        // The postback target found in the earlier row is reused to select the manifest again.
        await web.Post(("txtBusqueda", manifiesto), ("__EVENTTARGET", Regex.Match(fila, @"__doPostBack\(&#39;([^&]*)&#39;").Groups[1].Value));
        await web.Post(("imgTerminaServicio!", ""));
        Assert.Equal("Manifiesto actualizado", web.Aviso);
        // Ending the service must leave the manifest in status 3.
        Assert.Equal(3, Convert.ToInt32(Db.Scalar("FHL", "select id_estatus from fh_manifiesto where id_manifiesto = @m", ("@m", manifiesto))));
    }

    [Fact]
    public async Task OrdersAreAssignedToANewManifestFromTheOlderPage()
    {
        int t = OrdenDeTicket(G, 2, 3);
        var (operador, montacarguista, auxiliar) = (await Persona(12), await Persona(23), await Persona(21));
        var web = await Abre("fh_catmanifiestos.aspx");
        // The older assignment page is opened by GET after the catalogue, in the same Web.
        await web.Get("fh_AsignaSolicitudDist.aspx");
        await web.Post(("cmbTipoEnvio", "0"), Marca(web, t.ToString(), 1), ("imgAgregarSol!", ""));
        await web.Post(("cmbOperador", operador.Id.ToString()), ("cmbUnidadTransporte", "1"), ("cmbZona", "2"), ("cmbMontacarguista", montacarguista.Id.ToString()),
            ("cmbAuxiliar", auxiliar.Id.ToString()), ("cmbEstatus", "1"), ("imgGuardar!", ""));

        Assert.Equal("Se registraron todas las solicitudes", web.Aviso);
        // The zone chosen on the page, 2, must be stored on the manifest that holds the order's
        // line.
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("FHL", "select m.id_zona from fh_manifiesto m join fh_manifiestodetalle d on d.id_Manifiesto = m.id_manifiesto" +
            " join ordendistribucion o on o.Id_OrdenDistribucion = d.id_ordendistribucion where o.Id_Incidencia = @t", ("@t", t))));
    }

    [Fact]
    public async Task RouteSheetListsTheActiveClients()
    {
        int t = TicketDeSalida(G, 2);
        var web = await Abre("FH_Hojaruta_OdsOtsMasivo.aspx");
        // The seeded ACTIVO client is offered by its number, with placeholder option 0 selected.
        Assert.Contains("value=\"" + t + "\">CLIENTE " + t + "<", web.Page);
        Assert.Contains("selected=\"selected\" value=\"0\">Seleccione un cliente<", web.Page);
    }

    [Fact]
    public async Task TicketDetailShowsTheOrderItsDeliveryAndWaybill()
    {
        int t = OrdenDeTicket(G, 2);
        // Seeds a waybill whose reference is the ticket followed by RMA plus the ticket, and the
        // incidence's first detail row.
        Db.Execute(G, "insert into fhl_imppaqueteriaA (ImpPaq_Guia, ImpPaq_Referencia, ImpPaq_Contacto, ImpPaq_Fecha) values (concat('G', @t), concat(@t, ' RMA', @t), 'RECIBE', now());" +
            "insert into FH_GESTION.fh_incidenciadetalle (ID_IncidenciaDetalle, ID_Incidencia, ID_Proceso, Ide_Secuencia, Ide_FechaInicio) values (@t, @t, 1, 1, now())", ("@t", t));
        var web = await Abre("FH_ConsultaOrdenDet.aspx?inc=" + t);
        Assert.Contains("id=\"txtOrden\">RMA" + t + "<", web.Page);
        Assert.Contains("id=\"txtcalle\">CALLE " + t + "<", web.Page);
        Assert.Contains("id=\"Guia\">G" + t + "<", web.Page);
        Assert.Contains("id=\"lblContacto\">RECIBE<", web.Page);
        // REGISTRO must appear after the Gr_Nota element.
        Assert.Contains(">REGISTRO<", web.Page.Split("id=\"Gr_Nota\"")[1]);
    }
}
