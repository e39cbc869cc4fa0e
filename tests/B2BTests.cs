/*
 * Drives the B2B processing end to end. Each test copies an XML template from tests/B2B into the
 * in folder under a fresh order number. It then starts the file through a SOAP operation of the
 * web service (Procesa) or by running the Procesa example under Mono (Ejemplo). Finally it checks
 * the rows left in FH_CALRANEX and FH_GESTION and the files written under out/Enviar, rcv or
 * run/mail. Ticket seeds an open ticket straight into fh_incidencia for documents that must meet
 * an existing order. Every query filters on the test's own order or file name, so rows from other
 * tests and runs do not match.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Tests;

/// <summary>The B2B web service (/ws/Service.asmx) on RosettaNet files put in the in folder (run/c:/B2B/Calranex/in).</summary>
[Collection("B2B")]
public class B2BTests
{
    /// <summary>
    /// Resolved once, when the class is first used, and shared with CargasTests. Raiz climbs from
    /// the test binary folder one parent at a time until a folder holding start.sh is found; if
    /// none holds it, the climb ends in an exception at the file system root.
    /// </summary>
    public static readonly string Root = Raiz(AppContext.BaseDirectory);
    /// <summary>
    /// BaseDirectory ends with a slash, and GetDirectoryName of "/a/b/" is "/a/b", the same folder;
    /// trimming the slash first makes each step go up one level.
    /// </summary>
    static string Raiz(string d) => File.Exists(Path.Combine(d, "start.sh")) ? d : Raiz(Path.GetDirectoryName(d.TrimEnd('/'))!);
    public static string Carpeta(string nombre) => Path.Combine(Root, "run", "c:", "B2B", "Calranex", nombre);

    /// <summary>Writes tests/B2B/pip.xml with its order and document id into the in folder; returns the file name.</summary>
    public static string Entrada(string pip, string orden)
    {
        var archivo = $"{pip}_{orden}.xml";
        // The template carries the placeholders ORDEN and DOCID; the document id becomes D plus
        // the order, which the tests look for as "D" + orden.
        var xml = File.ReadAllText(Path.Combine(Root, "tests", "B2B", pip + ".xml")).Replace("ORDEN", orden).Replace("DOCID", "D" + orden);
        File.WriteAllText(Path.Combine(Carpeta("in"), archivo), xml);
        return archivo;
    }

    /// <summary>
    /// T plus the first ten hex digits of a new GUID in upper case, eleven characters in all; with
    /// only 0-9 and A-F, a name built from it holds a lower-case "xml" only in its extension.
    /// </summary>
    public static string Orden() => "T" + Guid.NewGuid().ToString("N")[..10].ToUpper();

    /// <summary>
    /// Posts the operation with client 173, the file name in the in folder and a session id of S
    /// plus that name; the tests expect "Archivo Generado" for a processed file and "" for a
    /// missing one.
    /// </summary>
    public static Task<string> Procesa(string operacion, string archivo) =>
        new Web().Soap(operacion, ("Cliente", "173"), ("Archivo", archivo), ("idXMLSession", "S" + archivo));

    /// <summary>Runs examples/Procesa (tipo, the file in the in folder) under Mono from run/, as the server runs (with stubs/winpath); returns what it prints.</summary>
    static async Task<string> Ejemplo(string tipo, string archivo)
    {
        var psi = new ProcessStartInfo("mono", $"{Root}/examples/Procesa/bin/Procesa.exe {tipo} {Path.Combine(Carpeta("in"), archivo)}")
        { WorkingDirectory = Path.Combine(Root, "run"), RedirectStandardOutput = true };
        psi.Environment["MONO_IOMAP"] = "all";
        psi.Environment["LD_PRELOAD"] = Path.Combine(Root, "run", "lib", "libwinpath.so");
        using var p = Process.Start(psi)!;
        // Output is read to the end before waiting: a child writing more than the pipe holds would
        // otherwise block, and the wait would never end.
        var salida = await p.StandardOutput.ReadToEndAsync();
        await p.WaitForExitAsync();
        return salida.Trim();
    }

    /// <summary>An open ticket (fh_incidencia) for the order; returns its id.</summary>
    static int Ticket(string orden)
    {
        // One thousand above the highest ticket, or 1000 for an empty table: with a highest ticket
        // of 5200 it takes 6200.
        var ticket = Convert.ToInt32(Db.Scalar("FH_GESTION", "select ifnull(max(Id_Incidencia), 0) + 1000 from fh_incidencia"));
        Db.Execute("FH_GESTION", "insert into fh_incidencia (Id_Incidencia, Id_Entidad, Id_Estatus, Almacen, Inc_Identificador) values (@i, 173, 1, 1, @o)", ("@i", ticket), ("@o", orden));
        return ticket;
    }

    [Fact]
    public async Task ShippingOrderIsStoredAndItsReceiptAndEtaQueued()
    {
        var orden = Orden();
        var archivo = Entrada("3B11", orden);

        Assert.Equal("Archivo Generado", await Procesa("Procesa3b11", archivo));

        // Processing leaves a .txt of the same name beside the XML; Replace changes every "xml" in
        // the name, which only the extension holds here.
        Assert.True(File.Exists(Path.Combine(Carpeta("in"), archivo.Replace("xml", "txt"))));
        // Header and line are matched on both order and file name, so only this run's rows count,
        // and Single proves one line was stored.
        var cab = Db.Table("FH_CALRANEX", "select c.Id_Incidencia, c.almacen, c.C3B11_DocDocId, d.D3B11_SOIProduct, d.D3B11_SOIQuantity from b2b_3b11cab c join b2b_3b11det d on d.Id_B2B_3B11_Cab = c.Id_B2B_3B11_Cab where c.C3B11_SOHOrderNumber = @o and c.C3B11_Archivo = @a", ("@o", orden), ("@a", archivo));
        Assert.Single(cab.Rows);
        Assert.Equal(("D" + orden, "PN-100", 2, 1), ((string)cab.Rows[0]["C3B11_DocDocId"], (string)cab.Rows[0]["D3B11_SOIProduct"], (int)cab.Rows[0]["D3B11_SOIQuantity"], (int)cab.Rows[0]["almacen"]));
        Assert.Equal(orden, Db.Scalar("FH_GESTION", "select Inc_Identificador from fh_incidencia where Id_Incidencia = @i", ("@i", cab.Rows[0]["Id_Incidencia"])));
        var b3b3 = Db.Table("FH_CALRANEX", "select C3B3_SSHShipCode, C3B3_Archivo from b2b_3b3cab where C3B3_SSHOrderNumber = @o order by C3B3_SSHShipCode", ("@o", orden));
        // Ordered by ship code, so ITF comes before SIR; fewer than two rows throw on the index
        // rather than failing an assertion.
        Assert.Equal(new[] { "ITF", "SIR" }, new[] { (string)b3b3.Rows[0][0], (string)b3b3.Rows[1][0] });
        foreach (System.Data.DataRow r in b3b3.Rows)
            Assert.Contains($"<Campo>{orden}</Campo>", File.ReadAllText(Path.Combine(Carpeta("out"), "Enviar", (string)r["C3B3_Archivo"])));
    }

    [Fact]
    public async Task ALineWithoutAmountIsStoredWithoutTheAmountOfTheLineBefore()
    {
        var orden = Orden();
        var archivo = Entrada("3B11", orden);
        var ruta = Path.Combine(Carpeta("in"), archivo);
        File.WriteAllText(ruta, File.ReadAllText(ruta).Replace("</ProductLineItem>", "</ProductLineItem><ProductLineItem><LineNumber>2</LineNumber><ProductIdentifier>PN-101</ProductIdentifier>" +
            "<ProductDescription>Cable</ProductDescription><ShippedQuantity>1</ShippedQuantity><GlobalProductUnitOfMeasureCode>EA</GlobalProductUnitOfMeasureCode><HazardousMaterial>N</HazardousMaterial><MonetaryAmount/></ProductLineItem>"));

        Assert.Equal("Archivo Generado", await Procesa("Procesa3b11", archivo));

        Assert.Equal("150.5000,0.0000", Db.Scalar("FH_CALRANEX", "select group_concat(d.D3B11_SOIValuation order by d.D3B11_SOILineNumber) from b2b_3b11cab c join b2b_3b11det d on d.Id_B2B_3B11_Cab = c.Id_B2B_3B11_Cab where c.C3B11_Archivo = @a", ("@a", archivo)));
    }

    [Fact]
    public async Task ShipNoticeIsStoredWithItsSerials()
    {
        var envio = Orden();
        var archivo = Entrada("3B2", envio);

        Assert.Equal("Archivo Generado", await Procesa("Procesa3b2", archivo));

        var cab = Db.Table("FH_CALRANEX", "select Id_B2B_3B2_Cab, Id_Incidencia, almacen from b2b_3b2cab where C3B2_DocDocId = @d and C3B2_ASNShipIdentifier = @e", ("@d", "D" + envio), ("@e", envio));
        Assert.Single(cab.Rows);
        Assert.Equal(1, cab.Rows[0]["almacen"]);
        Assert.Equal("SN-1,SN-2", Db.Scalar("FH_CALRANEX", "select group_concat(D3B2_AISProductSerial order by Id_B2B_3B2_Det) from b2b_3b2det where Id_B2B_3B2_Cab = @c and D3B2_ASIProductIdentification = 'PN-200'", ("@c", cab.Rows[0]["Id_B2B_3B2_Cab"])));
        Assert.Equal(envio, Db.Scalar("FH_GESTION", "select Inc_Identificador from fh_incidencia where Id_Incidencia = @i", ("@i", cab.Rows[0]["Id_Incidencia"])));
    }

    [Fact]
    public async Task CancellationCancelsTheTicketAndWritesTheConfirmation()
    {
        var orden = Orden();
        var ticket = Ticket(orden);
        // A 3B11 header ties the order to the seeded ticket; its id is the highest plus one,
        // computed inside the same insert.
        Db.Execute("FH_CALRANEX", "insert into b2b_3b11cab (Id_B2B_3B11_Cab, Id_Incidencia, almacen, C3B11_SOHOrderNumber) select ifnull(max(Id_B2B_3B11_Cab), 0) + 1, @i, 1, @o from b2b_3b11cab", ("@i", ticket), ("@o", orden));
        var archivo = Entrada("3B14", orden);

        Assert.Equal("Archivo Generado", await Procesa("Procesa3b14", archivo));

        Assert.Equal(2, Db.Scalar("FH_GESTION", "select Id_Estatus from fh_incidencia where Id_Incidencia = @i", ("@i", ticket)));
        var resp = Db.Table("FH_CALRANEX", "select C3B14_CORCancelation, C3B14_Archivo from b2b_3b14cab where C3B14_COROrderNumber = @o and C3B14_DocFunCode = 'Response'", ("@o", orden));
        Assert.Equal("Accept", resp.Rows[0][0]);
        // On Linux GetFileName does not split at backslashes, so they become slashes before the
        // name is taken and looked up in out/Enviar.
        var xml = File.ReadAllText(Path.Combine(Carpeta("out"), "Enviar", Path.GetFileName(((string)resp.Rows[0][1]).Replace('\\', '/'))));
        Assert.Contains("<Campo>D" + orden + "</Campo>", xml);
        Assert.Contains("<Campo>Accept</Campo>", xml);
    }

    [Fact]
    public async Task AnOrderWhoseOutboundOrderWasPostedIsNotCancelled()
    {
        var orden = Web.Unico("OS");
        var (almacen, cliente, producto) = SalidasTests.Catalogo("FH_CALRANEX", orden, 2);
        var web = new Web();
        await web.Login("calranex", "calranex");
        var ticket = await SalidasTests.Cabecera(web, "FH_CALRANEX", almacen, cliente, orden, ("cboMotivoRegistroManual", "1"));
        await SalidasTests.Partida(web, orden, producto, "2", "2");
        await SalidasTests.SalidaInventario(web, orden);

        Assert.Equal("Archivo Generado", await Procesa("Procesa3b14", Entrada("3B14", orden)));

        Assert.NotEqual(2, Db.Scalar("FH_GESTION", "select Id_Estatus from fh_incidencia where Id_Incidencia = @i", ("@i", ticket)));
        var resp = Db.Table("FH_CALRANEX", "select C3B14_CORCancelation, C3B14_CORRejected from b2b_3b14cab where C3B14_COROrderNumber = @o and C3B14_DocFunCode = 'Response'", ("@o", orden));
        Assert.Equal(("Reject", "Order already shipped"), ((string)resp.Rows[0][0], (string)resp.Rows[0][1]));
    }

    [Fact]
    public async Task ResentShippingDocumentationEndsInItsResentFolder()
    {
        var orden = Orden();
        var archivo = Entrada("TCAD", orden);
        Assert.Equal("Procesado", await Ejemplo("TCAD", archivo));

        Entrada("TCAD", orden);
        Assert.Equal($"No procesado: La SO {orden} ya se recibio", await Ejemplo("TCAD", archivo));

        var hoy = DateTime.Now;
        // The refused file is filed under rcv/b2b_TCAD/SOsReenviados in year, month and day
        // folders, taken from the local clock after the run.
        Assert.True(File.Exists(Path.Combine(Carpeta("rcv"), "b2b_TCAD", "SOsReenviados", hoy.ToString("yyyy"), hoy.ToString("MM"), hoy.ToString("dd"), archivo)));
    }

    [Fact]
    public async Task ShipmentOrderNotificationOpensTheTicketOfItsOrder()
    {
        var orden = Orden();
        await Ejemplo("SHON", Entrada("SHON", orden));

        // count(*) comes back as a 64-bit integer, so the expected value is 1L: a boxed int 1
        // would not equal it.
        Assert.Equal(1L, Db.Scalar("FH_GESTION", "select count(*) from fh_incidencia where Inc_Identificador = @o", ("@o", orden)));
    }

    [Fact]
    public async Task MissingFileIsNotProcessed()
    {
        var archivo = "3B11_" + Orden() + ".xml";

        Assert.Equal("", await Procesa("Procesa3b11", archivo));

        Assert.Equal(0L, Db.Scalar("FH_CALRANEX", "select count(*) from b2b_3b11cab where C3B11_Archivo = @a", ("@a", archivo)));
        // A mail left in run/mail names the file in its subject and body; the file name is new
        // each run, so mails from earlier runs cannot match.
        Assert.Contains(Directory.GetFiles(Path.Combine(Root, "run", "mail"), "*.eml").Select(File.ReadAllText),
            m => m.Contains("Subject: B2B " + archivo) && m.Contains("No copio el archivo: " + archivo));
    }

    [Fact]
    public async Task RejectedPurchaseOrderConfirmationIsStoredAndCancelsTheOrder()
    {
        var orden = Orden();
        var ticket = Ticket(orden);
        var archivo = Entrada("3A4", orden);
        File.WriteAllText(Path.Combine(Carpeta("in"), archivo), File.ReadAllText(Path.Combine(Carpeta("in"), archivo)).Replace("ESTATUS", "Reject"));

        Assert.Equal("Procesado", await Ejemplo("3A4", archivo));

        var cab = Db.Table("FH_CALRANEX", "select c.C3A4_PO_PurchaseOrderStatus, c.C3A4_DocReqDate, d.D3A4_PROProductIdentification, d.D3A4_PROTransportationDate from b2b_3a4cab c join b2b_3a4det d on d.Id_B2B_3A4_Cab = c.Id_B2B_3A4_Cab where c.C3A4_PO_PurchaseOrder = @o and c.C3A4_Archivo = @a", ("@o", orden), ("@a", archivo));
        Assert.Equal(("Reject", new DateTime(2024, 1, 7, 9, 0, 0), "PN-300", new DateTime(2024, 1, 10)), ((string)cab.Rows[0][0], (DateTime)cab.Rows[0][1], (string)cab.Rows[0][2], (DateTime)cab.Rows[0][3]));
        Assert.Equal(2, Db.Scalar("FH_GESTION", "select Id_Estatus from fh_incidencia where Id_Incidencia = @i", ("@i", ticket)));
    }

    [Fact]
    public async Task ConsumptionOfAnOpenOrderIsStoredAndQueuesItsCancellation()
    {
        var orden = Orden();
        var ticket = Ticket(orden);
        Db.Execute("FH_CALRANEX", "insert into b2b_3b3cab (Id_B2B_3B3_Cab, Id_Incidencia, C3B3_DocRegId, C3B3_DocDateTime, C3B3_F_RRegId, C3B3_T_RRegId, C3B3_SSHRegId, C3B3_SSHMessageDate, C3B3_SSHDateTimeEvent, C3B3_SSHOrderNumber, C3B3_SSHShipCode) select ifnull(max(Id_B2B_3B3_Cab), 0) + 1, @i, 'DOC', now(), 'F_R', 'T_R', 'SSH', now(), now(), @o, 'SIR' from b2b_3b3cab", ("@i", ticket), ("@o", orden));
        var archivo = Entrada("4B3", orden);

        Assert.Equal("Procesado", await Ejemplo("4B3", archivo));

        var cab = Db.Table("FH_CALRANEX", "select c.Id_IncidenciaEntrada, d.D4B3_COPProductIdentifier, d.D4B3_COPConsumptionDate from b2b_4b3cab c join b2b_4b3det d on d.Id_B2B_4B3_Cab = c.Id_B2B_4B3_Cab where c.C4B3_CONDocumentIdentifier = @o", ("@o", orden));
        Assert.Equal((ticket, "PN-400", new DateTime(2024, 1, 9, 7, 0, 0)), ((int)cab.Rows[0][0], (string)cab.Rows[0][1], (DateTime)cab.Rows[0][2]));
        Assert.Equal(2, Db.Scalar("FH_GESTION", "select Id_Estatus from fh_incidencia where Id_Incidencia = @i", ("@i", ticket)));
        // Besides moving the ticket to status 2, processing queues an SSG message whose file in
        // out/Enviar carries that code.
        var ssg = (string)Db.Scalar("FH_CALRANEX", "select C3B3_Archivo from b2b_3b3cab where C3B3_SSHOrderNumber = @o and C3B3_SSHShipCode = 'SSG'", ("@o", orden));
        Assert.Contains("<Campo>SSG</Campo>", File.ReadAllText(Path.Combine(Carpeta("out"), "Enviar", ssg)));
    }
}
