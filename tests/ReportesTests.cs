/*
 * Tests for billing rates, the billing grid, invoices and the reports opened through
 * principal.aspx. Each test seeds rows under fixed ids, deleting those ids first so a rerun starts
 * from the same data, then drives the pages with Web. Results are checked in the HTML, in stored
 * values read back with Db, or in the first sheet of a downloaded .xls flattened by Filas. Fila,
 * Casilla and Valor find a table row by one of its cell texts. Destino reads a __doPostBack target
 * so paging or a row's export can be replayed by posting __EVENTTARGET.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Tests;

public class ReportesTests
{
    /// <summary>
    /// Passed as the first argument of the Db calls that touch billing, invoice, product and stock
    /// rows.
    /// </summary>
    const string B = "FH_GALROLOR";

    /// <summary>The grid row (tr) that shows the given cell text.</summary>
    static string Fila(string page, string celda) =>
        Regex.Matches(page, "<tr[^>]*>(?:(?!</tr>).)*</tr>", RegexOptions.Singleline).Select(m => m.Value).First(tr => tr.Contains(">" + celda + "<"));

    /// <summary>The name of the input of that row whose name ends with the given one (its check box by default).</summary>
    static string Casilla(string page, string celda, string nombre = "chkSel0") =>
        Regex.Match(Fila(page, celda), "name=\"([^\"]*" + nombre + ")\"").Groups[1].Value;

    /// <summary>
    /// Finds, in the row holding celda, the input whose name ends with nombre, then returns its
    /// HTML-decoded value attribute. An empty string comes back if there is no such input. Fila's
    /// pattern stops each match at its first &lt;/tr&gt;, so a row never takes in the next one, and
    /// it throws if no row holds the text.
    /// </summary>
    static string Valor(string page, string celda, string nombre) =>
        WebUtility.HtmlDecode(Regex.Match(Regex.Match(Fila(page, celda), "<input[^>]*name=\"[^\"]*" + nombre + "\"[^>]*>").Value, "value=\"([^\"]*)\"").Groups[1].Value);

    /// <summary>
    /// Deleting by id or by city leaves one rate per city. The insert fills the columns by
    /// position: id, city, minimum weight, rate, price per kilo, 1 and 1.
    /// </summary>
    static void Tarifa(int id, string ciudad, decimal pesoMinimo, decimal tarifa, decimal precio) =>
        Db.Execute(B, "delete from FHL_FacturacionTasas where id_FacturacionTasas=@i or Ciudad=@c; insert into FHL_FacturacionTasas values (@i, @c, @p, @t, @k, 1, 1)",
            ("@i", id), ("@c", ciudad), ("@p", pesoMinimo), ("@t", tarifa), ("@k", precio));

    /// <summary>
    /// The FHL.FacturacionCab row is removed before its RptFacturacion row. The tests pass the same
    /// city as their Tarifa call, giving one client, one package and an exit date of now.
    /// </summary>
    static void DatosFacturacion(int id, long ticket, string ciudad, decimal peso) =>
        Db.Execute(B, "delete from FHL.FacturacionCab where id_RptFacturacion=@i; delete from RptFacturacion where id_RptFacturacion=@i or id_incidencia=@t;" +
            "insert into RptFacturacion (id_RptFacturacion, id_incidencia, RptF_RazonSocial, RptF_Bultos, RptF_Peso, RptF_Ciudad, RptF_FSalida, Id_Estatus) values (@i, @t, 'CLIENTE 14', 1, @p, @c, now(), 1)",
            ("@i", id), ("@t", ticket), ("@c", ciudad), ("@p", peso));

    [Fact]
    public async Task RateEditedIsUsedByTheBillingGrid()
    {
        Tarifa(1401, "CIUDAD 14A", 1, 10, 2);
        DatosFacturacion(14001, 1400001, "CIUDAD 14A", 10);
        var web = new Web();
        await web.Login();
        var lista = await web.Get("FH_Fac_CatTarifaServiciosCab.aspx");
        // Ticks the row showing the rate id 1401 and opens its editor.
        await web.Post((Casilla(lista, "1401"), "on"), ("imgEdit!", ""));
        Assert.Contains("value=\"2.00\"", web.Page);
        // "TXT_PreioKilo" is spelled as the page spells it.
        await web.Post(("TXT_PreioKilo", "3.5"), ("imgGuarda!", ""));
        Assert.Contains("Registro guardado", web.Page);
        Assert.Equal(3.5m, Db.Scalar(B, "select FacT_PrecioKilo from FHL_FacturacionTasas where id_FacturacionTasas=1401"));

        var grid = await web.Get("FH_FacturacionCab.aspx");
        // The grid expects 10 kg at 3.5 a kilo, so 35.00.
        Assert.Equal("35.00", Valor(grid, "1400001", "Ed_Importe"));
    }

    [Fact]
    public async Task RateWithLettersIsNotSaved()
    {
        Tarifa(1402, "CIUDAD 14B", 1, 10, 2);
        var web = new Web();
        await web.Login();
        await web.Get("FH_Fac_CatTarifaServiciosCabEdit.aspx?id=1402");
        // "diez" is a word, not a number, so the form has to refuse it.
        await web.Post(("TXT_PesoMinimo", "diez"), ("imgGuarda!", ""));
        Assert.Contains("No se guardo, asegure de haber colocado solo numeros", web.Page);
        // The minimum weight must still be the 1 that Tarifa seeded.
        Assert.Equal(1m, Db.Scalar(B, "select FacT_PesoMinimo from FHL_FacturacionTasas where id_FacturacionTasas=1402"));
    }

    [Fact]
    public async Task BillingGridSavesTheAmountTyped()
    {
        Tarifa(1403, "CIUDAD 14C", 0, 50, 1);
        DatosFacturacion(14003, 1400003, "CIUDAD 14C", 5);
        var web = new Web();
        await web.Login();
        var grid = await web.Get("FH_FacturacionCab.aspx");
        // At 1 a kilo, 5 kg would come to 5, yet 50.00 is expected, the rate of 50.
        Assert.Equal("50.00", Valor(grid, "1400003", "Ed_Importe"));
        await web.Post(("Ed_BuscarOrden", "1400003"), ("Img_Busca!", ""));
        // Casilla called with "Ed_Importe" gives the name of the amount box in the ticket's row,
        // which is then posted with 62.5.
        await web.Post((Casilla(web.Page, "1400003", "Ed_Importe"), "62.5"), ("imgGuarda!", ""));
        Assert.Equal(62.5m, Db.Scalar(B, "select FaC_Importe from FHL.FacturacionCab where id_RptFacturacion=14003"));
        grid = await web.Get("FH_FacturacionCab.aspx");
        // The grid now shows the stored 62.50 instead of the computed 50.00.
        Assert.Equal("62.50", Valor(grid, "1400003", "Ed_Importe"));
    }

    [Fact]
    public async Task BillingPrintShowsTheReportOfTheTicket()
    {
        Tarifa(1409, "CIUDAD 14I", 0, 40, 1);
        DatosFacturacion(14009, 1400009, "CIUDAD 14I", 5);
        var web = new Web();
        await web.Login();
        await web.Get("FH_FacturacionCab.aspx");
        await web.Post(("Ed_BuscarOrden", "1400009"), ("imgImprime!", ""));
        Assert.Contains(">Facturacion<", web.Page);
        // The printed report must hold the ticket's row with its city.
        Assert.Contains(">CIUDAD 14I<", Fila(web.Page, "1400009"));
    }

    [Fact]
    public async Task BillingDataOfATicketIsSaved()
    {
        Tarifa(1404, "CIUDAD 14D", 1, 10, 2);
        // The client must exist so the form can pick it by its name.
        Db.Execute(B, "delete from RptFacturacion where id_incidencia=1400004; delete from cliente where Cliente=14004;" +
            "insert into cliente (Cliente, RazonSocial, Status) values (14004, 'Cliente Catorce', 'ACTIVO')");
        var web = new Web();
        await web.Login();
        await web.Get("FH_Fac_Cat_Facturacion.aspx");
        await web.Post(("imgNuevoR!", ""));
        // The date is typed day first, and the client is posted in capitals.
        await web.Post(("txtTicket", "1400004"), ("txtReferencia", "REF14D"), ("cmbClientes", "CLIENTE CATORCE"), ("dtpFechaSalida", "15/07/2025"),
            ("txtBultos", "2"), ("txtPeso", "12.5"), ("cmbCiudad", "CIUDAD 14D"), ("txtCPCliente", "33101"), ("imgGuardaRegistro!", ""));
        Assert.Contains("Registro guardado", web.Page);
        var fila = Db.Table(B, "select RptF_RazonSocial, RptF_Peso, RptF_Ciudad, RptF_FSalida from RptFacturacion where id_incidencia=1400004").Rows[0];
        // The stored company name is the text that was posted, in capitals.
        Assert.Equal("CLIENTE CATORCE", fila[0]);
        Assert.Equal(12.5m, fila[1]);
        // The typed date comes back as that day at midnight.
        Assert.Equal(new DateTime(2025, 7, 15), fila[3]);
    }

    [Fact]
    public async Task InvoiceNumbersAreAssignedToATicket()
    {
        Db.Execute(B, "delete from B2B_3B18CAB where ID_Incidencia=1400005; delete from ordensalida where ID_OrdenSalida=14005;" +
            "delete from cliente where Cliente=14005; delete from entregalugar where Cliente=14005;" +
            "insert into ordensalida (ID_OrdenSalida, id_incidencia, Almacen, Id_Estatus) values (14005, 1400005, 1, 1);" +
            "insert into cliente (Cliente, RazonSocial, Status) values (14005, 'Cliente 14005', 'ACTIVO');" +
            "insert into entregalugar (Cliente, EntregaLugar, Calle, Colonia, CP) values (14005, 1, 'Calle 14', 'Colonia 14', '33100')");
        var web = new Web();
        await web.Login();
        await web.Get("FH_Facturacion.aspx");
        // Adding the ticket has to put it into the tickets list as an option.
        await web.Post(("txtIncidenciasSalida", "1400005"), ("imgAgregaTicket!", ""));
        Assert.Contains("<option value=\"1400005\">1400005</option>", web.Page);
        await web.Post(("cmbClienteDestino", "14005"), ("__EVENTTARGET", "cmbClienteDestino"));
        // Choosing the delivery place through its postback fills the address from entregalugar,
        // which shows as the Colonia value.
        await web.Post(("cmbLugarEntregaDestino", "1"), ("__EVENTTARGET", "cmbLugarEntregaDestino"));
        Assert.Contains("value=\"Colonia 14\"", web.Page);
        await web.Post(("txtFacturaInicial", "F14-001"), ("txtFacturaFinal", "F14-003"), ("txtReferencia", "PED14005"), ("imgGuarda!", ""));
        Assert.Contains("Datos Guardados", web.Page);
        var f = Db.Table(B, "select C3B18_Factura, C3B18_FacturaFinal, C3B18_SalesOrderNumber, C3B18_Cliente from B2B_3B18CAB where ID_Incidencia=1400005").Rows[0];
        // The casts fail if the columns don't come back as strings and an int.
        Assert.Equal(("F14-001", "F14-003", "PED14005", 14005), ((string)f[0], (string)f[1], (string)f[2], (int)f[3]));
    }

    /// <summary>
    /// The header's ticket is id × 100, so 14008 gives 1400800. The single detail line, filled by
    /// position, is PROD-14 with quantity 3 at 12.5.
    /// </summary>
    static void Factura(int id, string factura, string pedido) =>
        Db.Execute(B, "delete from B2B_3B18det where ID_B2B_3B18_Cab=@i; delete from B2B_3B18CAB where ID_B2B_3B18_Cab=@i;" +
            "insert into B2B_3B18CAB (ID_B2B_3B18_Cab, ID_Incidencia, C3B18_Factura, C3B18_SalesOrderNumber, C3B18_Fecha) values (@i, @i * 100, @f, @p, now());" +
            "insert into B2B_3B18det values (@i * 10, @i, 'PROD-14', 'Producto 14', 3, 12.5)",
            ("@i", id), ("@f", factura), ("@p", pedido));

    [Fact]
    public async Task InvoiceListPrintsTheInvoice()
    {
        Factura(14006, "A-14006", "PED14006");
        var web = new Web();
        await web.Login();
        var lista = await web.Get("FH_FacturasCab.aspx");
        // Post returns the response, which must begin with the PDF header "%PDF".
        var pdf = await web.Post((Casilla(lista, "PED14006"), "on"), ("imgImprime!", ""));
        Assert.StartsWith("%PDF", pdf);
        Assert.Contains("A-14006", pdf);
        Assert.Contains("PROD-14", pdf);
    }

    [Fact]
    public async Task InvoiceNumberChangedIsSaved()
    {
        Factura(14007, "A-14007", "PED14007");
        var web = new Web();
        await web.Login();
        var lista = await web.Get("FH_FacturasCab.aspx");
        await web.Post((Casilla(lista, "PED14007"), "on"), ("imgEdit!", ""));
        Assert.Contains("value=\"A-14007\"", web.Page);
        await web.Post(("txtFactura", "B-14007"), ("imgGuarda!", ""));
        Assert.Contains("Datos Guardados", web.Page);
        // The stored invoice number has to be the new one.
        Assert.Equal("B-14007", Db.Scalar(B, "select C3B18_Factura from B2B_3B18CAB where ID_B2B_3B18_Cab=14007"));
    }

    /// <summary>The rows of the first sheet of an .xls, each as its cells' text joined by '|'.</summary>
    public static List<string> Filas(byte[] xls)
    {
        var hoja = new HSSFWorkbook(new MemoryStream(xls)).GetSheetAt(0);
        // Formatting with the invariant culture keeps a value such as 12.5 reading "12.5" whatever
        // the machine culture is.
        var f = new DataFormatter(CultureInfo.InvariantCulture);
        // Enumerating the sheet yields only the rows that exist, and each row joins only the cells
        // it has.
        return hoja.Cast<IRow>().Select(r => string.Join("|", r.Cells.Select(c => f.FormatCellValue(c)))).ToList();
    }

    /// <summary>
    /// Takes the first __doPostBack target as it appears HTML-encoded, stopping at the first
    /// '&amp;', and then decodes it. For example, __doPostBack(&amp;#39;gv$ctl02&amp;#39; gives
    /// gv$ctl02.
    /// </summary>
    static string Destino(string page) => WebUtility.HtmlDecode(Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;").Groups[1].Value);

    [Fact]
    public async Task InvoiceReportChosenInTheFilterExportsToExcel()
    {
        Factura(14008, "A-14008", "PED14008");
        var web = new Web();
        await web.Login();
        await web.Get("principal.aspx?rpt=Facturacion_Detallado");
        await web.Post(("imgReporte!", ""));
        // 37.5 is 3 × 12.5, and 1400800 is the ticket that Factura derived from 14008.
        Assert.Contains(Filas(web.Bytes), f => f.StartsWith("A-14008|1400800|PED14008|") && f.EndsWith("|PROD-14|3|12.5|37.5"));
    }

    /// <summary>
    /// Insert ignore leaves procedures 1401 (SERVICIO 14) and 1402 (OTRO 14) as they are if already
    /// present. The tickets from primero to primero + cuantos - 1 are removed and made again from
    /// seq values below cuantos, so at most 1001 can be made. Each gets the identifier ID14- plus
    /// its seq and the given date.
    /// </summary>
    static void Tickets(int primero, int cuantos, int procedimiento, string fecha) =>
        Db.Execute("FH_GESTION", "insert ignore into fh_procedimiento (ID_Procedimiento, Pro_Nombre, TiempoDeAtencion, Pro_Tipo) values (1401, 'SERVICIO 14', 120, 'P'), (1402, 'OTRO 14', 0, 'P');" +
            "delete from fh_incidenciadetalle where ID_Incidencia between @a and @a + @n - 1; delete from fh_incidencia where Id_Incidencia between @a and @a + @n - 1;" +
            "insert into fh_incidencia (Id_Incidencia, Id_Entidad, Id_Estatus, Id_Procedimiento, Inc_Identificador, Inc_Fecha_Alta) select @a + seq, 2, 1, @p, concat('ID14-', seq), @f from seq_0_to_1000 where seq < @n",
            ("@a", primero), ("@n", cuantos), ("@p", procedimiento), ("@f", fecha));

    [Fact]
    public async Task ServiceSummaryPagesAndExportsToExcel()
    {
        // 11 tickets are made, numbered 1409001 to 1409011.
        Tickets(1409001, 11, 1401, "2001-01-14 10:00");
        var web = new Web();
        await web.Login();
        await web.Get("principal.aspx?rpt=Concentrado%20de%20Servicios");
        var pagina = await web.Post(("da_Ini", "14/01/2001"), ("da_Fin", "14/01/2001"), ("btnGeneraKardex", "Concentrado de Servicios"));
        Assert.Contains(">1409010<", pagina);
        // The first page must show 1409010 but not 1409011.
        Assert.DoesNotContain(">1409011<", pagina);
        // Replays the pager's postback to reach the page that holds the eleventh ticket.
        await web.Post(("__EVENTTARGET", Destino(pagina)));
        Assert.Contains(">1409011<", web.Page);
        await web.Post(("ImExcel!", ""));
        var filas = Filas(web.Bytes);
        // The Excel file must list all 11 tickets, not just one page.
        Assert.Equal(11, filas.Count(f => f.StartsWith("14090") && f.Contains("|SERVICIO 14|")));
    }

    [Fact]
    public async Task ServiceSummaryR2ExportsToExcelAndShowsOnItsPage()
    {
        Tickets(1409401, 2, 1401, "2001-01-20 10:00");
        var web = new Web();
        await web.Login();
        await web.Get("principal.aspx?rpt=Concentrado%20de%20ServiciosR2");
        // Generating this report downloads the Excel file straight away, before its page is
        // opened.
        await web.Post(("da_Ini", "20/01/2001"), ("da_Fin", "20/01/2001"), ("btnGeneraKardex", "Concentrado de ServiciosR2"));
        Assert.Equal(2, Filas(web.Bytes).Count(f => f.StartsWith("14094") && f.Contains("|SERVICIO 14|ID14-")));
        Assert.Contains("<td>1409402</td>", await web.Get("FH_ConsultaConcentradoR2.aspx"));
        await web.Post(("ImExcel!", ""));
        Assert.Equal(2, Filas(web.Bytes).Count(f => f.StartsWith("14094") && f.Contains("|SERVICIO 14|ID14-")));
    }

    [Fact]
    public async Task StockAgainstTheClientsFileShowsTheDifference()
    {
        Db.Execute(B, "delete from existencia where Producto=14011; delete from producto where producto=14011;" +
            "insert into producto (producto, ClaveProducto, Descripcion, status) values (14011, 'CLAVE-14VS', 'Producto vs', 'ACTIVO');" +
            "insert into existencia (Almacen, Producto, Existencia) values (1, 14011, 10);" +
            "delete from Fh_Avaya.FH_Inventario_Cliente where Archivo='inv14.xls';" +
            "insert into Fh_Avaya.FH_Inventario_Cliente values ('CLAVE-14VS', 7, 'A1', now(), 'inv14.xls')");
        var web = new Web();
        await web.Login();
        await web.Get("principal.aspx?rpt=Inventario%20FH%20vs%20Cliente");
        await web.Post(("te_Referencia", "inv14.xls"), ("btnGeneraKardex", "Inventario FH vs Cliente"));
        // The row reads 10 in stock, 7 in the client's file and a difference of 3.
        Assert.Contains("CLAVE-14VS|Producto vs|10|7|3", Filas(web.Bytes));
    }

    [Fact]
    public async Task ServiceReportRunsPagesAndExportsToExcel()
    {
        Tickets(1409301, 11, 1401, "2001-01-19 10:00");
        var web = new Web();
        await web.Login();
        await web.Get("principal.aspx?rpt=Servicios");
        var pagina = await web.Post(("da_Ini", "19/01/2001"), ("da_Fin", "19/01/2001"), ("btnGeneraKardex", "Servicios"));
        Assert.Contains("<td>1409310</td><td>Activo</td><td>FH_GALROLOR</td><td>SERVICIO 14</td>", pagina);
        // The tickets are alike: each row shows its own times, none the times of the ticket after it.
        Assert.Single(Regex.Matches(pagina, "<td>14093\\d\\d</td>(?:<td>[^<]*</td>){5}((?:<td>[^<]*</td>){14})").Select(m => m.Groups[1].Value).Distinct());
        Assert.DoesNotContain(">1409311<", pagina);
        await web.Post(("__EVENTTARGET", Destino(pagina)));
        Assert.Contains("<td>1409311</td>", web.Page);
        await web.Post(("ImExcel!", ""));
        Assert.Equal(11, Filas(web.Bytes).Count(f => f.StartsWith("14093") && f.Contains("|SERVICIO 14|")));
    }

    [Fact]
    public async Task ServiceTotalsCountTheMetricAndExportToExcel()
    {
        // Three tickets of 1401 and two of 1402 are made on the same day, five in all.
        Tickets(1409101, 3, 1401, "2001-01-15 10:00");
        Tickets(1409104, 2, 1402, "2001-01-15 10:00");
        // Two of the SERVICIO 14 tickets get a detail, one lasting 1 hour and the other 3 hours.
        Db.Execute("FH_GESTION", "insert into fh_incidenciadetalle (ID_IncidenciaDetalle, ID_Incidencia, ID_Proceso, Ide_FechaInicio, Ide_FechaTermino) values " +
            "(1409101, 1409101, 1, '2001-01-15 10:00', '2001-01-15 11:00'), (1409102, 1409102, 1, '2001-01-15 10:00', '2001-01-15 13:00')");
        var web = new Web();
        await web.Login();
        await web.Get("principal.aspx?rpt=Resumen%20de%20Servicios");
        var pagina = await web.Post(("da_Ini", "15/01/2001"), ("da_Fin", "15/01/2001"), ("btnGeneraKardex", "Resumen de Servicios"));
        Assert.Contains("<td>Total servicios</td><td>5</td>", pagina);
        // 60.00 is 3 of the 5 tickets, and each 33.33 is 1 of SERVICIO 14's 3.
        Assert.Contains("<td>SERVICIO 14</td><td>3</td><td>60.00</td><td>1</td><td>33.33</td><td>1</td><td>33.33</td>", pagina);
        await web.Post(("ImExcel!", ""));
        // OTRO 14 is 2 of the 5 tickets, so 40.00. Its zero shares read ".00".
        Assert.Contains("OTRO 14|2|40.00|0|.00|0|.00|", Filas(web.Bytes));
    }

    [Fact]
    public async Task ServiceTotalsDrawTheirChart()
    {
        Tickets(1409201, 2, 1402, "2001-01-16 10:00");
        var web = new Web();
        await web.Login();
        await web.Get("principal.aspx?rpt=Resumen%20de%20Servicios");
        await web.Post(("da_Ini", "16/01/2001"), ("da_Fin", "16/01/2001"), ("btnGeneraKardex", "Resumen de Servicios"));
        var grafica = await web.Post(("imgGrafica!", ""));
        // The chart title carries the count of 2 tickets.
        Assert.Contains("Resumen por tipo de servicio(2)", grafica);
        Assert.Matches("<td>OTRO 14\\s*</td>\\s*<td>2\\s*</td>", grafica);
    }

    [Fact]
    public async Task MetricReportsGoThroughTheCrystalStandIn()
    {
        var web = new Web();
        await web.Login();
        await web.Get("principal.aspx?rpt=Servicios");
        // The report button answers with viewer text naming the .rpt file.
        var visor = await web.Post(("da_Ini", "17/01/2001"), ("da_Fin", "18/01/2001"), ("imgReporte!", ""));
        Assert.Contains("Report: MetricaDetallado.rpt", visor);
        var listado = await web.Get("FH_Reporte.aspx?GenConc=1");
        // The listing has to pass the start day from 00:00 and the end day up to 23:59, each as a
        // tab-separated line.
        Assert.Contains("Parameter @FechaInicio\t17/01/2001 00:00", listado);
        Assert.Contains("Parameter @FechaTermino\t18/01/2001 23:59", listado);
        Assert.Contains("Formula Titulo\t'Metrica Concentrado'", listado);
    }

    [Fact]
    public async Task ScannedPalletsShowAndExportToExcel()
    {
        Db.Execute(B, "delete from PalletScaneo where Pallet='PAL-14'; insert into PalletScaneo (id_incidencia, Pallet, Psc_Fecha, Psc_Usuario) values (1400010, 'PAL-14', now(), 'admin')");
        var web = new Web();
        await web.Login();
        var pagina = await web.Get("FH_ConsultaScaneados.aspx?rpt=Scaneados%20Pallet");
        Assert.Contains("<td>1400010</td><td>PAL-14</td>", pagina);
        await web.Post(("ImExcel!", ""));
        Assert.Contains(Filas(web.Bytes), f => f.StartsWith("1400010|PAL-14|"));
    }

    [Fact]
    public async Task CustomsEntryExportsItsLinesToExcel()
    {
        Db.Execute("FH_Quabeza", "delete from ImportacionAduana where Pedimento='PED-14';" +
            "insert into ImportacionAduana (Pedimento, FechaPedimento, Aduana, Control, Referencia, ClaveProducto, Descripcion, Cantidad) values " +
            "('PED-14', curdate(), 'NUEVO LAREDO', 'CTL14', 'REF14', 'PROD-14A', 'Producto A', 5), ('PED-14', curdate(), 'NUEVO LAREDO', 'CTL14', 'REF14', 'PROD-14B', 'Producto B', 7)");
        var web = new Web();
        await web.Login();
        var pagina = await web.Get("FHL_Rpt_PedimentoAduana.aspx");
        var fila = Fila(pagina, "PED-14");
        // The entry's row shows the total, 5 + 7 = 12.00.
        Assert.Contains("<td>12.00</td>", fila);
        // The postback is taken from that row alone, so the export covers that entry.
        await web.Post(("__EVENTTARGET", Destino(fila)));
        var filas = Filas(web.Bytes);
        Assert.Contains(filas, f => f.StartsWith("PED-14|") && f.EndsWith("|CTL14|PROD-14A|Producto A|5"));
        Assert.Contains(filas, f => f.EndsWith("|PROD-14B|Producto B|7"));
    }

    [Fact]
    public async Task ProductReportShowsAndExportsToExcel()
    {
        Db.Execute(B, "delete from producto where producto=14001; insert into producto (producto, ClaveProducto, Descripcion, status) values (14001, 'CLAVE-14', 'Producto catorce', 'ACTIVO')");
        var web = new Web();
        await web.Login();
        Assert.Contains("<td>CLAVE-14</td>", await web.Get("FH_RptProducto.aspx"));
        await web.Post(("ImExcel!", ""));
        // The two empty cells come between the description and ACTIVO.
        Assert.Contains("14001|CLAVE-14|Producto catorce|||ACTIVO", Filas(web.Bytes));
    }

    [Fact]
    public async Task KardexAndDetailedInboundReportsExportToExcel()
    {
        // The product id is twice the warehouse number, so 123456 gives product 246912.
        int a = Random.Shared.Next(100000, 1000000), p = a * 2;
        var clave = "KDX" + a;
        Db.Execute(B, "insert into almacen (almacen, descripcion) values (@a, @k);" +
            "insert into localizacion (almacen, localizacion, descripcion) values (@a, 'A-01', 'Pasillo A');" +
            "insert into producto (producto, claveproducto, descripcion, bserie, status) values (@p, @k, 'Equipo kardex', 'N', 'ACTIVO');" +
            "insert into idiomaproducto (producto, idioma, descripcion) values (@p, 1, 'Equipo kardex');" +
            "insert into ordenentrada (id_ordenentrada, id_incidencia, almacen, oen_referencia, oen_fecha) values (@a, @a, @a, @k, now());" +
            "insert into ordenentradadetalle (id_ordenentradadetalle, id_ordenentrada, producto, oed_consecutivo, oed_cantidad, localizacion) values (@a, @a, @p, 1, 4, 'A-01');" +
            "call sp_CargaEntradaMasivaWeb(0, 0, 0, 0, @a, 1)", ("@a", a), ("@p", p), ("@k", clave));
        var web = new Web();
        await web.Login();
        await web.Get("principal.aspx?rpt=Consulta%20Kardex");
        await web.Post(("cmbAlmacen", a.ToString()), ("Ed_Producto", clave), ("ImgbuscaProd!", ""));
        // A mistyped code searched next leaves no product chosen.
        await web.Post(("Ed_Producto", clave + "X"), ("ImgbuscaProd!", ""));
        Assert.Contains("<option selected=\"selected\" value=\"88888\">", web.Page);
        // The product is then chosen by its id to generate the kardex.
        await web.Post(("cmbProducto", p.ToString()), ("cmbAlmacen", a.ToString()), ("btnGeneraKardex", "Consulta Kardex"));
        // The kardex row has to end with Entrada, the order, the ticket, the clave, the
        // description, 4 and 0.
        Assert.Contains(Filas(web.Bytes), f => f.EndsWith($"|Entrada|{a}|{a}|{clave}|Equipo kardex|4|0"));

        var hoy = DateTime.Today.ToString("dd/MM/yyyy");
        await web.Get("principal.aspx?rpt=Entradas%20Detallado");
        // Today's date matches the now() of the seeded order. RbAfectados picks the affected
        // orders, which the row marks AFECTADA.
        await web.Post(("afecta", "RbAfectados"), ("da_Ini", hoy), ("da_Fin", hoy), ("btnGeneraKardex", "Entradas Detallado"));
        Assert.Contains(Filas(web.Bytes), f => f.StartsWith($"{a}|{clave}|") && f.EndsWith($"|{a}|{clave}|Equipo kardex|4||A-01|AFECTADA"));
    }

    [Fact]
    public async Task GeneratedFileIsDownloadedAndRemoved()
    {
        var archivo = Path.Combine(Path.GetTempPath(), "descarga14.xls");
        File.WriteAllBytes(archivo, new byte[] { 1, 2, 3, 14 });
        var web = new Web();
        await web.Login();
        await web.Get("FH_DescargaArchivo.aspx?FILENAME=" + Uri.EscapeDataString(archivo));
        // The response must be exactly the four bytes written.
        Assert.Equal(new byte[] { 1, 2, 3, 14 }, web.Bytes);
        // Sending the file also removes it from the temp folder.
        Assert.False(File.Exists(archivo));

        // Only the temp folder's files are sent: one elsewhere is neither sent nor removed.
        var fuera = Path.Combine(AppContext.BaseDirectory, "descarga14.xls");
        File.WriteAllBytes(fuera, new byte[] { 1, 2, 3, 14 });
        await web.Get("FH_DescargaArchivo.aspx?FILENAME=" + Uri.EscapeDataString(fuera));
        // Only the file's survival is checked here, not the response.
        Assert.True(File.Exists(fuera));
    }
}
