/*
 * Drives service tickets through the web pages, then checks the databases and the files the server
 * writes to disk. Most tests seed an open ticket with NuevoTicket, whose random id also keys its
 * 3B11 header, outbound order and distribution order. Consola then logs in, searches the console
 * by order and returns the session with the row's check box name. The tests post that box with one
 * page button, fill the page that opens and assert the page message, the rows in FH_GESTION and
 * the account database, the 3B3 flat files found by Archivo3b3 and the mails found by Correo.
 * Relaciona seeds a manual ticket and links it to its RMA for the last tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Tests;

/// <summary>Service tickets of the Calranex account (entity 173, database FH_CALRANEX): console, tracking,
/// rescheduling, arrival and closing, RMA cancellation and copy, OND/POD documents, manual tickets.
/// They number tickets and B2B documents as the B2B jobs do (max + 1), so they do not run beside them.</summary>
[Collection("B2B")]
public class IncidenciasTests
{
    /// <summary>
    /// Four directories above the folder the test binaries run from; the run folder under it holds
    /// the out, mail and partners folders these tests read.
    /// </summary>
    static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
    // The B2B out folder (ID_b2b_out, c:\B2B\Calranex\out) under the server's working directory.
    static readonly string Salida = Path.Combine(Root, "run", "c:", "B2B", "Calranex", "out");

    /// <summary>An open ticket of order <paramref name="orden"/> with its 3B11, outbound order and distribution;
    /// its steps: received and picked (done), arrival on site (started) and delivery.</summary>
    static int NuevoTicket(string orden)
    {
        // Ids come from 10,000,000 to 199,999,999, so the step ids t*10+1 to t*10+4 stay under the
        // int maximum: t = 199,999,999 gives at most 1,999,999,994. The same t keys every row this
        // method writes.
        int t = Random.Shared.Next(10_000_000, 200_000_000);
        // Inc_Identificador holds the order, which is what the console and the customers' view
        // search by; the note is the text the customers' view test looks for.
        Db.Execute("FH_GESTION", "insert into fh_incidencia (Id_Incidencia, Id_Entidad, Id_Estatus, Id_Procedimiento, Almacen, Inc_Identificador, Inc_Nota, Inc_Fecha_Alta, Id_Prioridad) values (@t, 173, 1, 14, 1, @o, 'RMA de prueba', now(), 1)", ("@t", t), ("@o", orden));
        // Four steps in sequence 1, 2, 5, 6. The first two have both dates in the past, process 13
        // started two hours ago with no end, and process 8 has neither date nor person. EnSitio
        // and the arrival test find the last two rows by these process ids. Example: t =
        // 12,345,678 gives step ids 123,456,781 to 123,456,784.
        Db.Execute("FH_GESTION", "insert into fh_incidenciadetalle (ID_IncidenciaDetalle, ID_Incidencia, ID_Proceso, ID_Estatus, ID_Persona, Ide_Secuencia, Ide_FechaInicio, Ide_FechaTermino) values " +
            "(@t*10+1, @t, 1, 1, 1301, 1, now() - interval 2 day, now() - interval 2 day), (@t*10+2, @t, 5, 1, 1301, 2, now() - interval 1 day, now() - interval 1 day), " +
            "(@t*10+3, @t, 13, 1, 1301, 5, now() - interval 2 hour, null), (@t*10+4, @t, 8, 1, null, 6, null, null)", ("@t", t));
        // Id_B2B_3B11_Cab equals the ticket id, so the copy test can still find this header by the
        // old id after its Id_Incidencia changes.
        Db.Execute("FH_CALRANEX", "insert into b2b_3b11cab (Id_B2B_3B11_Cab, Id_Incidencia, almacen, C3B11_SOHOrderNumber, C3B11_SOHOrderDate, C3B11_SOHOrderType, C3B11_SOHScac, C3B11_SOHShipping, " +
            "C3B11_SOHTpAccount, C3B11_SOHTpLocation, C3B11_F_RClasCode, C3B11_F_RPartnerId, C3B11_F_RContactName, C3B11_T_RClassCode, C3B11_T_RPartnerId, C3B11_T_RContactName, C3B11_SOHShiptoTelephone) " +
            "values (@t, @t, 1, @o, now(), 'Sales Order', 'FHLX', 'STD', 'ACC01', 'MX1-01', 'Shipper', 'CALRANEX', 'Mesa B2B', 'Carrier', 'FHL', 'Operaciones', '5555555555')", ("@t", t), ("@o", orden));
        // Requested delivery is tomorrow at 10:00; the reschedule test checks that this column is
        // replaced.
        Db.Execute("FH_CALRANEX", "insert into ordensalida (ID_OrdenSalida, id_incidencia, id_procedimiento, Osa_Fecha, OSA_FechaSolEntrega) values (@t, @t, 14, now() - interval 2 day, date(now()) + interval 1 day + interval 10 hour)", ("@t", t));
        // The distribution order lives in the FHL database and gets the same commitment time as
        // the outbound order.
        Db.Execute("FHL", "insert into ordendistribucion (id_incidencia, odi_fechacompromiso, odi_contactodestino, odi_kilometrajelongdistance) values (@t, date(now()) + interval 1 day + interval 10 hour, 'Juan Perez', 0)", ("@t", t));
        return t;
    }

    /// <summary>The 3B3 flat file of the order with the given event code in the out folder, or null.</summary>
    static string Archivo3b3(string orden, string codigo) =>
        Directory.Exists(Salida) ? Directory.GetFiles(Salida, "FHL_3B3_*.txt").Select(File.ReadAllText)
            .FirstOrDefault(x => x.Contains("|" + orden + "|") && x.Contains("|" + codigo + "|")) : null;

    /// <summary>Logs in as the Calranex operator (or the user given) and finds the ticket in the console; returns the name of its check box.</summary>
    static async Task<(Web, string)> Consola(int ticket, string orden, string usuario = "calranex")
    {
        var web = new Web();
        // The user name doubles as the password.
        await web.Login(usuario, usuario);
        await web.Get("fh_DetalleIncidencias.aspx");
        await web.Post(("txtBusqueda", orden), ("imgBuscaOrden!", ""));
        // Singleline lets the dots cross line breaks, and the tempered pattern keeps the match
        // inside one row: it holds only a <tr> whose cells include one reading exactly the ticket
        // id. Group 1 is that row's inner markup.
        var fila = Regex.Match(web.Page, "<tr[^>]*>((?:(?!</tr>).)*>" + ticket + "</td>(?:(?!</tr>).)*)</tr>", RegexOptions.Singleline);
        Assert.True(fila.Success, "the ticket is listed");
        // The first name attribute in the row ending in chkSel0; if none is found the returned
        // name is empty.
        return (web, Regex.Match(fila.Groups[1].Value, "name=\"([^\"]*chkSel0)\"").Groups[1].Value);
    }

    /// <summary>
    /// Seeds a ticket, checks the console row shows its order and the Activo text, then opens its
    /// timeline and the status bar image.
    /// </summary>
    [Fact]
    public async Task TheConsoleListsATicketWithItsStatusBarAndOpensItsTimeline()
    {
        // "RMA" plus seven random digits, from RMA1000000 to RMA9999998.
        var orden = "RMA" + Random.Shared.Next(1_000_000, 9_999_999);
        var ticket = NuevoTicket(orden);
        var (web, casilla) = await Consola(ticket, orden);
        Assert.Contains(">" + orden + "<", web.Page);
        Assert.Contains(">Activo<", web.Page);
        // The image link is read before leaving the console page; it runs up to the first quote
        // after the src value.
        var imagen = Regex.Match(web.Page, "src=.(FH_GeneraImagen.aspx[^'\"]*)").Groups[1].Value;

        // Ticking the row's box and pressing the detail button lands on the detail page, which
        // must name the arrival and delivery steps.
        await web.Post((casilla, "on"), ("imgDetalle!", ""));
        Assert.Contains("fh_incidenciadetalle.aspx", web.Url.AbsolutePath, StringComparison.OrdinalIgnoreCase);
        Assert.Contains("Llegada a sitio", web.Page);
        Assert.Contains("Entrega al cliente", web.Page);

        // The src value sits in HTML, so entities such as &amp; are decoded before it is
        // requested.
        await web.Get(System.Net.WebUtility.HtmlDecode(imagen));
        // JFIF appears in the header of a JPEG, so the body is expected to be an image.
        Assert.Contains("JFIF", web.Page);
    }

    [Fact]
    public async Task ARescheduledTicketGetsItsNewDateAndWritesItsRetaDocument()
    {
        var orden = "RMA" + Random.Shared.Next(1_000_000, 9_999_999);
        var ticket = NuevoTicket(orden);
        var (web, casilla) = await Consola(ticket, orden);
        // The edit button leads to the reschedule page for the ticked ticket.
        await web.Post((casilla, "on"), ("IMG_Edit!", ""));
        Assert.Contains("fh_incidenciaEdit.aspx", web.Url.AbsolutePath);
        var fecha = DateTime.Today.AddDays(3);

        // First save with an empty reason: the page must refuse it and no DDS document may exist
        // yet for this fresh order.
        await web.Post(("da_FechaEntrega", fecha.ToString("dd/MM/yyyy")), ("Ed_TimeEntrega", "15:30"), ("TXT_Motivo", ""), ("imgGuarda!", ""));
        Assert.Contains("Capture el motivo de la reprogramación", web.Page);
        Assert.Null(Archivo3b3(orden, "DDS"));

        // Same date and time, now with a reason.
        await web.Post(("da_FechaEntrega", fecha.ToString("dd/MM/yyyy")), ("Ed_TimeEntrega", "15:30"), ("TXT_Motivo", "Cliente pide otra fecha"), ("imgGuarda!", ""));
        Assert.Contains("Entrega reprogramada", web.Page);
        // "15:30" on the posted day equals that day plus 15.5 hours; with today as day D the
        // stored value must be D+3 at 15:30:00.
        Assert.Equal(fecha.AddHours(15.5), (DateTime)Db.Scalar("FH_CALRANEX", "select OSA_FechaSolEntrega from ordensalida where id_incidencia = @t", ("@t", ticket)));
        // The DDS document of the order carries the RETA field.
        Assert.Contains("|RETA|", Archivo3b3(orden, "DDS"));
    }

    /// <summary>The arrival on site is done and the delivery started.</summary>
    static void EnSitio(int ticket) =>
        Db.Execute("FH_GESTION", "update fh_incidenciadetalle set Ide_FechaTermino = now() - interval 1 hour where ID_Incidencia = @t and ID_Proceso = 13;" +
            "update fh_incidenciadetalle set Ide_FechaInicio = now() - interval 1 hour where ID_Incidencia = @t and ID_Proceso = 8", ("@t", ticket));

    /// <summary>
    /// A POD posted with contact and reason only sets status 3, ends process 8, writes a DPD
    /// document naming the contact and fills the delivery date.
    /// </summary>
    [Fact]
    public async Task APodClosesTheTicketAndWritesItsDeliveryDocument()
    {
        var orden = "RMA" + Random.Shared.Next(1_000_000, 9_999_999);
        var ticket = NuevoTicket(orden);
        // EnSitio first, so process 13 is ended and process 8 started before the POD.
        EnSitio(ticket);
        var (web, casilla) = await Consola(ticket, orden);
        await web.Post((casilla, "on"), ("imgGeneraPOD!", ""));
        Assert.Contains("fh_GeneraPOD.aspx", web.Url.AbsolutePath);

        await web.Post(("ed_Contacto", "Maria Lopez"), ("cboMotivoNoEntrega", "16"), ("imgGuarda!", ""));
        Assert.Contains("Solicitud actualizada.", web.Page);
        Assert.Equal(3, Convert.ToInt32(Db.Scalar("FH_GESTION", "select Id_Estatus from fh_incidencia where Id_Incidencia = @t", ("@t", ticket))));
        Assert.NotNull(Db.Scalar("FH_GESTION", "select Ide_FechaTermino from fh_incidenciadetalle where ID_Incidencia = @t and ID_Proceso = 8", ("@t", ticket)));
        Assert.Contains("|Maria Lopez|", Archivo3b3(orden, "DPD"));
        // IsType fails on a null column, so this proves Osa_FechaEntrega was written.
        Assert.IsType<DateTime>(Db.Scalar("FH_CALRANEX", "select Osa_FechaEntrega from ordensalida where id_incidencia = @t", ("@t", ticket)));
    }

    /// <summary>
    /// The ticket comes from processing a real 3B11 file, not from NuevoTicket.
    /// </summary>
    [Fact]
    public async Task ATicketOpenedByA3B11IsClosedByPodFromTheConsole()
    {
        var orden = B2BTests.Orden();
        Assert.Equal("Archivo Generado", await B2BTests.Procesa("Procesa3b11", B2BTests.Entrada("3B11", orden)));
        // Processing writes the new ticket id on the 3B11 header of the order, which is where the
        // test reads it.
        var ticket = Convert.ToInt32(Db.Scalar("FH_CALRANEX", "select Id_Incidencia from b2b_3b11cab where C3B11_SOHOrderNumber = @o", ("@o", orden)));
        var (web, casilla) = await Consola(ticket, orden);
        await web.Post((casilla, "on"), ("imgLlegadaSitio!", ""));
        // One minute past now, in HH:mm; the same value is posted as arrival and later as delivery
        // hour.
        var hora = DateTime.Now.AddMinutes(1).ToString("HH:mm");
        await web.Post(("Ed_HorallegadaSitio", hora), ("imgGuarda!", ""));
        Assert.Contains("Llega a sitio registrado satisfactoriamente", web.Page);

        (web, casilla) = await Consola(ticket, orden);
        // The console is searched again in a new session before the POD, and the check box name
        // comes from that fresh list.
        await web.Post((casilla, "on"), ("imgGeneraPOD!", ""));
        // Unlike the POD test above, this one posts an explicit delivery date and hour.
        await web.Post(("dtFechaEntrega", DateTime.Today.ToString("dd/MM/yyyy")), ("Ed_HoraEntrega", hora), ("ed_Contacto", "Pedro"), ("cboMotivoNoEntrega", "16"), ("imgGuarda!", ""));
        Assert.Contains("Solicitud actualizada.", web.Page);
        Assert.Equal(3, Convert.ToInt32(Db.Scalar("FH_GESTION", "select Id_Estatus from fh_incidencia where Id_Incidencia = @t", ("@t", ticket))));
        Assert.Contains("|Pedro|", Archivo3b3(orden, "DPD"));
    }

    /// <summary>
    /// Undelivered with reason 17: status 3, the reason stored on the ticket, its text appended to
    /// the note and a CANCEL document with CANCELLED.
    /// </summary>
    [Fact]
    public async Task AnUndeliveredTicketIsClosedWithItsReasonAndWritesItsOndDocument()
    {
        var orden = "RMA" + Random.Shared.Next(1_000_000, 9_999_999);
        var ticket = NuevoTicket(orden);
        EnSitio(ticket);
        var (web, casilla) = await Consola(ticket, orden);
        await web.Post((casilla, "on"), ("imgGeneraOND!", ""));
        Assert.Contains("fh_GeneraOND.aspx", web.Url.AbsolutePath);

        // Only the reason is posted on the OND page.
        await web.Post(("cboMotivoNoEntrega", "17"), ("imgGuarda!", ""));
        Assert.Contains("Solicitud actualizada.", web.Page);
        // One row; columns 0 to 2 are status, delivery status and note.
        var fila = Db.Table("FH_GESTION", "select Id_Estatus, id_estatusEntregaServicio, Inc_Nota from fh_incidencia where Id_Incidencia = @t", ("@t", ticket)).Rows[0];
        // The posted reason 17 must land in id_estatusEntregaServicio.
        Assert.Equal((3, 17), (Convert.ToInt32(fila[0]), Convert.ToInt32(fila[1])));
        Assert.EndsWith("cliente no se encontraba en domicilio", fila[2].ToString());
        // The document is found by the CANCEL event code.
        Assert.Contains("|CANCELLED|", Archivo3b3(orden, "CANCEL"));
    }

    /// <summary>
    /// Builds a ticket in FH_GALROLOR through the outbound and distribution pages, then posts an
    /// OND with reason 18 and checks its event row and the notice file.
    /// </summary>
    [Fact]
    public async Task AnUndeliveredGalrolorTicketGetsItsOndEventAndNotifiesGalrolor()
    {
        // An outbound order of FH_GALROLOR made, posted and given its distribution order through the pages.
        var orden = Web.Unico("OS");
        // Warehouse, customer and product for an order of 2 units in FH_GALROLOR.
        var (almacen, cliente, producto) = SalidasTests.Catalogo("FH_GALROLOR", orden, 2);
        var web = new Web();
        await web.Login();
        // Cabecera returns the ticket id of the new outbound order as text.
        int t = int.Parse(await SalidasTests.Cabecera(web, "FH_GALROLOR", almacen, cliente, orden));
        await SalidasTests.Partida(web, orden, producto, "2", "2");
        await SalidasTests.SalidaInventario(web, orden);
        await web.Get("FH_OrdenDistribucionCabEdit.aspx");
        // The ticket is added to a new distribution order by its id.
        await web.Post(("txtIncidenciasSalida", t.ToString()), ("imgAgregaTicket!", ""));
        // The distribution form fields, plus a start time and the save button, in one post.
        await web.Post(DistribucionTests.DatosDeLaOrden.Append(("txtHoraIncioCompromiso", "09:00")).Append(("imgGuarda!", "")).ToArray());
        Assert.Equal("Orden de distribución guardada", web.Aviso);

        // Its arrival on site, then the delivery not made, from the console.
        var hora = DateTime.Now.AddMinutes(1).ToString("HH:mm");
        (web, var casilla) = await Consola(t, orden, "admin");
        // The console session here is the admin user's, since the ticket belongs to FH_GALROLOR.
        await web.Post((casilla, "on"), ("imgLlegadaSitio!", ""));
        await web.Post(("Ed_HorallegadaSitio", hora), ("imgGuarda!", ""));
        (web, casilla) = await Consola(t, orden, "admin");
        // A second console session, read after the arrival was saved.
        await web.Post((casilla, "on"), ("imgGeneraOND!", ""));
        await web.Post(("dtFechaEntrega", DateTime.Today.ToString("dd/MM/yyyy")), ("Ed_HoraEntrega", hora), ("cboMotivoNoEntrega", "18"), ("imgGuarda!", ""));
        Assert.Contains("Solicitud actualizada.", web.Page);
        // The OND event row in b2b_3b3cab must carry the description of reason 18.
        Assert.Equal("Mala condicion camino", Db.Scalar("FH_GALROLOR", "select C3B3_SSHShipDescription from b2b_3b3cab where Id_Incidencia = @t and C3B3_SSHShipCode = 'OND'", ("@t", t)));
        // Any file in the wsTransfer folder that names wst_02R and has an id_Incidencia element
        // equal to the ticket passes.
        Assert.Contains(Directory.GetFiles(Path.Combine(Root, "run", "partners", "wsTransfer")).Select(File.ReadAllText), x => x.Contains("wst_02R") && x.Contains("<id_Incidencia>" + t + "<"));
    }

    [Fact]
    public async Task ManualTicketsOpenForAdminWithTheRmasOfItsAccount()
    {
        var rma = Web.Unico("RMA");
        // A bare 3B11 header with no ticket; its id is the current maximum plus one, and ifnull
        // gives 1 on an empty table.
        Db.Execute("FH_GALROLOR", "insert into b2b_3b11cab (Id_B2B_3B11_Cab, almacen, C3B11_SOHOrderNumber, C3B11_SOHOrderDate) select ifnull(max(Id_B2B_3B11_Cab), 0) + 1, 1, @o, now() from b2b_3b11cab", ("@o", rma));
        var web = new Web();
        await web.Login();
        await web.Get("FH_RelacionaTicketsManuales.aspx");
        // The admin user's page opens listing this RMA without any search.
        Assert.Contains(">" + rma + "<", web.Page);

        // An earlier search does not filter the lists that the page opens with.
        await web.Post(("txtRMABusqueda", "NINGUNO"), ("imgBuscar!", ""));
        // A plain GET after a search for NINGUNO must still show the full list.
        await web.Get("FH_RelacionaTicketsManuales.aspx");
        Assert.Contains(">" + rma + "<", web.Page);
    }

    /// <summary>The mail recorded by the SMTP stand-in whose text holds <paramref name="texto"/>, or null.</summary>
    static string Correo(string texto) =>
        Directory.GetFiles(Path.Combine(Root, "run", "mail"), "*.eml").Select(File.ReadAllText).FirstOrDefault(x => x.Contains(texto));

    /// <summary>
    /// Cancelling an RMA sets status 2, appends the reason to the note, deletes its stock
    /// reservation and writes an SSG document and a mail naming the product.
    /// </summary>
    [Fact]
    public async Task ACancelledRmaIsInactiveReleasesItsStockAndSendsItsSsgDocumentAndMail()
    {
        var orden = "RMA" + Random.Shared.Next(1_000_000, 9_999_999);
        var ticket = NuevoTicket(orden);
        // The cancel then runs on a ticket with no distribution order.
        Db.Execute("FHL", "delete from ordendistribucion where id_incidencia = @t", ("@t", ticket));
        // Product, serial stock, order line and reservation all keyed by the ticket id; the line's
        // ID_OrdenSalida matches the outbound order NuevoTicket wrote.
        Db.Execute("FH_CALRANEX", "insert into producto (producto, ClaveProducto) values (@t, concat('CLV', @t));" +
            "insert into existenciaserielote (Almacen, Producto, Consecutivo, Serie) values (1, @t, 1, concat('SN', @t));" +
            "insert into ordensalidadetalle (ID_OrdenSalidaDetalle, ID_OrdenSalida, Producto) values (@t, @t, @t);" +
            "insert into ordensalidadetalleapartado (id_ordensalidadetalleapartado, ID_OrdenSalidaDetalle, Almacen, Producto, Consecutivo) values (@t, @t, 1, @t, 1)", ("@t", ticket));
        var (web, casilla) = await Consola(ticket, orden);
        // The cancel button first opens a page asking for the reason.
        await web.Post((casilla, "on"), ("IMG_BorraRMA!", ""));
        Assert.Contains("name=\"TXT_Motivo\"", web.Page);

        await web.Post(("TXT_Motivo", "El cliente cancela"), ("imgGuarda!", ""));
        Assert.Contains("Cancelación realizada", web.Page);
        var fila = Db.Table("FH_GESTION", "select Id_Estatus, Inc_Nota from fh_incidencia where Id_Incidencia = @t", ("@t", ticket)).Rows[0];
        Assert.Equal(2, Convert.ToInt32(fila[0]));
        Assert.EndsWith("El cliente cancela", fila[1].ToString());
        // The reservation row is gone; the expected value is a long zero, so the count must come
        // back boxed as a long.
        Assert.Equal(0L, Db.Scalar("FH_CALRANEX", "select count(*) from ordensalidadetalleapartado where id_ordensalidadetalleapartado = @t", ("@t", ticket)));
        Assert.Contains("|CANCELLED|", Archivo3b3(orden, "SSG"));
        // The mail found by its "RMA Cancel:" plus order text must hold the product key.
        Assert.Contains("CLV" + ticket, Correo("RMA Cancel:" + orden));
    }

    /// <summary>
    /// Saving the arrival hour ends process 13 and starts process 8 at that same minute.
    /// </summary>
    [Fact]
    public async Task TheArrivalOnSiteFinishesThatStepAndStartsTheDelivery()
    {
        var orden = "RMA" + Random.Shared.Next(1_000_000, 9_999_999);
        var ticket = NuevoTicket(orden);
        var (web, casilla) = await Consola(ticket, orden);
        await web.Post((casilla, "on"), ("imgLlegadaSitio!", ""));
        Assert.Contains("fh_llegadaSitio.aspx", web.Url.AbsolutePath);

        var hora = DateTime.Now;
        // Only hours and minutes are posted.
        await web.Post(("Ed_HorallegadaSitio", hora.ToString("HH:mm")), ("imgGuarda!", ""));
        Assert.Contains("Llega a sitio registrado satisfactoriamente", web.Page);
        var pasos = Db.Table("FH_GESTION", "select ID_Proceso, Ide_FechaInicio, Ide_FechaTermino from fh_incidenciadetalle where ID_Incidencia = @t and ID_Proceso in (13, 8) order by Ide_Secuencia", ("@t", ticket));
        // The expected stamp drops seconds to match what was posted: 14:07:42 becomes 14:07:00.
        var llegada = hora.Date.AddHours(hora.Hour).AddMinutes(hora.Minute);
        // Rows come by sequence, so row 0 is process 13 (sequence 5) and row 1 is process 8
        // (sequence 6).
        Assert.Equal(llegada, (DateTime)pasos.Rows[0]["Ide_FechaTermino"]);
        Assert.Equal(llegada, (DateTime)pasos.Rows[1]["Ide_FechaInicio"]);
    }

    [Fact]
    public async Task ABagDeliveredOnSiteClosesTheTicket()
    {
        // Registering a bag number records it in FH_TELBEDOR and sets the ticket to status 3.
        var orden = "RMA" + Random.Shared.Next(1_000_000, 9_999_999);
        // Two tickets of the order: the one ticked is listed second.
        int otro = NuevoTicket(orden), ticket = NuevoTicket(orden);
        // After the swap, ticket holds the smaller of the two ids and Consola ticks that one's
        // row.
        if (ticket > otro) (ticket, otro) = (otro, ticket);
        var (web, casilla) = await Consola(ticket, orden);
        await web.Post((casilla, "on"), ("imgRegistraAviso!", ""));
        Assert.Contains("fh_RegistraAviso.aspx", web.Url.AbsolutePath);

        await web.Post(("txtNoBolsa", "B" + ticket), ("imgGuarda!", ""));
        Assert.Contains("Se registro la bolsa.", web.Page);
        Assert.Equal(1L, Db.Scalar("FH_TELBEDOR", "select count(*) from RegistroBolsa where Id_Incidencia = @t and Rbo_Bolsa = concat('B', @t)", ("@t", ticket)));
        Assert.Equal(3, Convert.ToInt32(Db.Scalar("FH_GESTION", "select Id_Estatus from fh_incidencia where Id_Incidencia = @t", ("@t", ticket))));
    }

    /// <summary>
    /// Copying an RMA moves its 3B11 header to a new ticket in status 1 with the same order.
    /// </summary>
    [Fact]
    public async Task CopyingAnRmaOpensANewTicketThatTakesItsOrder()
    {
        var orden = "RMA" + Random.Shared.Next(1_000_000, 9_999_999);
        var ticket = NuevoTicket(orden);
        var web = new Web();
        await web.Login("calranex", "calranex");
        await web.Get("FH_BuscaRMA.aspx");
        // The copy runs from the RMA search page, given only the order.
        await web.Post(("TxtBoxBuscaRMA", orden), ("imgCopiaRMA!", ""));
        Assert.Contains("Datos guardados", web.Page);
        // The header is found by its own id, which NuevoTicket set to the old ticket id; its
        // Id_Incidencia must now differ.
        var copia = Convert.ToInt32(Db.Scalar("FH_CALRANEX", "select Id_Incidencia from b2b_3b11cab where Id_B2B_3B11_Cab = @t", ("@t", ticket)));
        Assert.NotEqual(ticket, copia);
        var fila = Db.Table("FH_GESTION", "select Id_Estatus, Inc_Identificador from fh_incidencia where Id_Incidencia = @c", ("@c", copia)).Rows[0];
        Assert.Equal((1, orden), (Convert.ToInt32(fila[0]), fila[1].ToString()));
    }

    /// <summary>
    /// A search by order on the customers' view goes straight to the ticket's detail page.
    /// </summary>
    [Fact]
    public async Task TheCustomersViewFindsATicketByItsReferenceAndShowsItsSteps()
    {
        var orden = "RMA" + Random.Shared.Next(1_000_000, 9_999_999);
        var ticket = NuevoTicket(orden);
        var web = new Web();
        await web.Login("calranex", "calranex");
        await web.Get("fh_DetalleIncidencias_Clientes.aspx");
        await web.Post(("txtBusqueda", orden), ("imgBuscaOrden!", ""));
        Assert.Contains("fh_incidenciadetalle_Clientes.aspx", web.Url.AbsolutePath);
        // The ticket id appears in bold on that page, with the steps and the seeded note.
        Assert.Contains("<b>" + ticket + "</b>", web.Page);
        Assert.Contains("Llegada a sitio", web.Page);
        Assert.Contains("RMA de prueba", web.Page);
    }

    /// <summary>Links a ticket opened by hand (in the status given) to its RMA that came without stock, in the account of the user given; returns the RMA.</summary>
    static async Task<string> Relaciona(int estatus, string b = "FH_CALRANEX", string usuario = "calranex", int otm = 0)
    {
        // A fresh RMA and ticket id from the same ranges NuevoTicket uses.
        var rma = "RMA" + Random.Shared.Next(1_000_000, 9_999_999);
        int ticket = Random.Shared.Next(10_000_000, 200_000_000);
        // The ticket gets a single step, process 8, which is ended only when the status is 3; the
        // same SQL batch writes both rows.
        Db.Execute("FH_GESTION", "insert into fh_incidencia (Id_Incidencia, Id_Entidad, Id_Estatus, Id_Procedimiento, Almacen, Inc_Identificador, Inc_Fecha_Alta) values (@t, 173, @e, 14, 1, @o, now());" +
            "insert into fh_incidenciadetalle (ID_IncidenciaDetalle, ID_Incidencia, ID_Proceso, Ide_Secuencia, Ide_FechaInicio, Ide_FechaTermino) values (@t*10+4, @t, 8, 6, now(), if(@e = 3, now(), null))",
            ("@t", ticket), ("@o", rma), ("@e", estatus));
        Db.Execute(b, "insert into TicketManual (Id_Incidencia, Id_MotivoRegistroManual) values (@t, 1);" +
            "insert into b2b_3b11cab (Id_B2B_3B11_Cab, almacen, C3B11_SOHOrderNumber, C3B11_SOHOrderDate, C3B11_SOHScac, C3B11_SOHTpAccount, C3B11_SOHTpLocation, C3B11_F_RPartnerId, C3B11_T_RPartnerId, C3B11_Es_OTM) " +
            "values (@t, 1, @o, now(), 'FHLX', 'ACC01', 'MX1-01', 'CALRANEX', 'FHL', @otm);" +
            // The line of the order, which the 3B13 of a served ticket reads.
            (estatus != 3 ? "" : "insert into b2b_3b11det (Id_B2B_3B11_Det, Id_B2B_3B11_Cab, D3B11_SOILineNumber, D3B11_SOIProduct, D3B11_SOIQuantity, D3B11_SOIUom) values (@t, @t, 1, 'PRD-1', 1, 'EA')"), ("@t", ticket), ("@o", rma), ("@otm", otm));
        var web = new Web();
        await web.Login(usuario, usuario);
        await web.Get("FH_RelacionaTicketsManuales.aspx");
        await web.Post(("txtRMABusqueda", rma), ("imgBuscar!", ""));
        // Name of the first select button in the given grid, read from the current page; empty if
        // the grid has none.
        string Boton(string grid) => Regex.Match(web.Page, "name=\"(" + grid + "\\$[^\"]*\\$btnSel)\"").Groups[1].Value;
        // The RMA row is selected first, then the manual ticket row, each as its own post.
        await web.Post((Boton("grdRMAs"), "Sel."));
        await web.Post((Boton("grdTicketsManuales"), "Sel."));
        // After both picks the page's txtRMA field holds the RMA.
        Assert.Matches("value=\"" + rma + "\" name=\"[^\"]*txtRMA\"", web.Page);

        await web.Post(("imgGuarda!", ""));
        Assert.Contains("Ticket relacionado correctamente", web.Page);
        // Linking writes the ticket id onto the RMA's header in b.
        Assert.Equal(ticket, Convert.ToInt32(Db.Scalar(b, "select Id_Incidencia from b2b_3b11cab where Id_B2B_3B11_Cab = @t", ("@t", ticket))));
        return rma;
    }

    /// <summary>
    /// Marking a calranex user's manual ticket as not to proceed sets its status 2 in FH_CALRANEX,
    /// while an admin session opens the same page in between.
    /// </summary>
    [Fact]
    public async Task AManualTicketMarkedNotToProceedIsMarkedInTheAccountOfItsUser()
    {
        var rma = "RMA" + Random.Shared.Next(1_000_000, 9_999_999);
        int ticket = Random.Shared.Next(10_000_000, 200_000_000);
        Db.Execute("FH_GESTION", "insert into fh_incidencia (Id_Incidencia, Id_Entidad, Id_Estatus, Id_Procedimiento, Almacen, Inc_Identificador, Inc_Fecha_Alta) values (@t, 173, 1, 14, 1, @o, now())", ("@t", ticket), ("@o", rma));
        Db.Execute("FH_CALRANEX", "insert into TicketManual (Id_Incidencia, Id_MotivoRegistroManual) values (@t, 1)", ("@t", ticket));
        var web = new Web();
        await web.Login("calranex", "calranex");
        await web.Get("FH_RelacionaTicketsManuales.aspx");
        await web.Post(("txtRMABusqueda", rma), ("imgBuscar!", ""));
        // Selects the manual ticket's row only, no RMA row.
        await web.Post((Regex.Match(web.Page, "name=\"(grdTicketsManuales\\$[^\"]*\\$btnSel)\"").Groups[1].Value, "Sel."));
        // Meanwhile a user of another account opens the page.
        var admin = new Web();
        // A second session, logged in with the default user, opens the page after the selection
        // and before the button press.
        await admin.Login();
        await admin.Get("FH_RelacionaTicketsManuales.aspx");

        // The not-to-proceed button is pressed in the first session.
        await web.Post(("imgNoProcedeRelacion!", ""));
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("FH_CALRANEX", "select ID_EstatusRelacionTicketManual from TicketManual where Id_Incidencia = @t", ("@t", ticket))));
    }

    [Fact]
    public async Task AdminRelatesAManualTicketToItsAccountsRmaAndTheRelatedFilterListsIt()
    {
        // The admin user links a manual ticket in FH_GALROLOR.
        var rma = await Relaciona(1, "FH_GALROLOR", "admin");
        var web = new Web();
        await web.Login();
        await web.Get("FH_RelacionaTicketsManuales.aspx");
        // ddlEstatusRelacion 1 filters the list by relation status while searching the RMA.
        await web.Post(("txtRMABusqueda", rma), ("ddlEstatusRelacion", "1"), ("imgBuscar!", ""));
        // The page is cut at each "<tr", and one piece must hold both the RMA and the Relacionado
        // text.
        Assert.Contains(web.Page.Split("<tr"), f => f.Contains(">" + rma + "<") && f.Contains(">Relacionado<"));
    }

    /// <summary>
    /// A 3B11 with no ticket is processed, its RMA is picked on the manual tickets page and the no
    /// stock button queues an SSG document with NO STOCK.
    /// </summary>
    [Fact]
    public async Task NoStockOfAnRmaWithoutTicketQueuesItsSsgEvent()
    {
        var rma = B2BTests.Orden();
        var archivo = B2BTests.Entrada("3B11", rma);
        // The 3B11 input file is rewritten in place, with every MX1A replaced by ZZZA, before it
        // is processed.
        File.WriteAllText(Path.Combine(B2BTests.Carpeta("in"), archivo), File.ReadAllText(Path.Combine(B2BTests.Carpeta("in"), archivo)).Replace("MX1A", "ZZZA"));
        // The processing result is not asserted here.
        await B2BTests.Procesa("Procesa3b11", archivo);
        var web = new Web();
        await web.Login("calranex", "calranex");
        await web.Get("FH_RelacionaTicketsManuales.aspx");
        await web.Post(("txtRMABusqueda", rma), ("imgBuscar!", ""));
        // Only the RMA grid row is selected before the no stock button.
        await web.Post((Regex.Match(web.Page, "name=\"(grdRMAs\\$[^\"]*\\$btnSel)\"").Groups[1].Value, "Sel."));
        await web.Post(("imgEnviaNoStock!", ""));
        Assert.Contains("Notificacion No Stock enviada", web.Page);
        Assert.Contains("|NO STOCK|", Archivo3b3(rma, "SSG"));
    }

    [Fact]
    public async Task AManualTicketLinkedToItsRmaWritesTheSirAndItfDocuments()
    {
        // A ticket linked in status 1 writes SIR and ITF documents and a mail whose table has a
        // Referencia cell followed by the RMA.
        var rma = await Relaciona(1);
        Assert.NotNull(Archivo3b3(rma, "SIR"));
        Assert.NotNull(Archivo3b3(rma, "ITF"));
        Assert.NotNull(Correo("<td>Referencia</td><td>" + rma + "<"));
    }

    [Fact]
    public async Task AServedManualTicketLinkedToItsRmaAlsoWritesItsShippingConfirmationAndPod()
    {
        // A ticket linked in status 3 also writes a DPD document and a 3B13 text file naming the
        // RMA, built from the order line Relaciona adds for that status.
        var rma = await Relaciona(3);
        Assert.NotNull(Archivo3b3(rma, "DPD"));
        Assert.Contains(Directory.GetFiles(Salida, "FHL_3B13_*.txt"), f => File.ReadAllText(f).Contains(rma));

        // The shipping confirmation of an OTM order is written as OTM's XML.
        rma = await Relaciona(3, otm: 1);
        // With C3B11_Es_OTM set to 1 the 3B13 comes out as an XML file holding the RMA and a
        // transportedBy element.
        Assert.Contains(Directory.GetFiles(Salida, "FHL_3B13_*.xml").Select(File.ReadAllText), x => x.Contains(rma) && x.Contains("<transportedBy>"));
    }
}
