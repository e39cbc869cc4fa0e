using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Tests;

public class ReportesTests
{
    const string B = "FH_GALROLOR";

    /// <summary>The name of the check box in the grid row that shows the given cell text.</summary>
    static string Casilla(string page, string celda)
    {
        foreach (Match tr in Regex.Matches(page, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline))
            if (tr.Value.Contains(">" + celda + "<"))
                return Regex.Match(tr.Value, "name=\"([^\"]*chkSel0)\"").Groups[1].Value;
        throw new Exception("no row with " + celda);
    }

    /// <summary>The value of the input whose name ends with the given name, in the row that shows the text.</summary>
    static string Campo(string page, string celda, string nombre)
    {
        foreach (Match tr in Regex.Matches(page, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline))
            if (tr.Value.Contains(">" + celda + "<"))
            {
                var input = Regex.Match(tr.Value, "<input[^>]*name=\"[^\"]*" + nombre + "\"[^>]*>").Value;
                return WebUtility.HtmlDecode(Regex.Match(input, "value=\"([^\"]*)\"").Groups[1].Value);
            }
        throw new Exception("no row with " + celda);
    }

    static string NombreCampo(string page, string celda, string nombre)
    {
        foreach (Match tr in Regex.Matches(page, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline))
            if (tr.Value.Contains(">" + celda + "<"))
                return Regex.Match(tr.Value, "name=\"([^\"]*" + nombre + ")\"").Groups[1].Value;
        throw new Exception("no row with " + celda);
    }

    static void Tarifa(int id, string ciudad, decimal pesoMinimo, decimal tarifa, decimal precio) =>
        Db.Execute(B, "delete from FHL_FacturacionTasas where id_FacturacionTasas=@i or Ciudad=@c; insert into FHL_FacturacionTasas values (@i, @c, @p, @t, @k, 1, 1)",
            ("@i", id), ("@c", ciudad), ("@p", pesoMinimo), ("@t", tarifa), ("@k", precio));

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
        await web.Post((Casilla(lista, "1401"), "on"), ("imgEdit!", ""));
        Assert.Contains("value=\"2.00\"", web.Page);
        await web.Post(("TXT_PreioKilo", "3.5"), ("imgGuarda!", ""));
        Assert.Contains("Registro guardado", web.Page);
        Assert.Equal(3.5m, Db.Scalar(B, "select FacT_PrecioKilo from FHL_FacturacionTasas where id_FacturacionTasas=1401"));

        var grid = await web.Get("FH_FacturacionCab.aspx");
        Assert.Equal("35.00", Campo(grid, "1400001", "Ed_Importe"));
    }

    [Fact]
    public async Task RateWithLettersIsNotSaved()
    {
        Tarifa(1402, "CIUDAD 14B", 1, 10, 2);
        var web = new Web();
        await web.Login();
        await web.Get("FH_Fac_CatTarifaServiciosCabEdit.aspx?id=1402");
        await web.Post(("TXT_PesoMinimo", "diez"), ("imgGuarda!", ""));
        Assert.Contains("No se guardo, asegure de haber colocado solo numeros", web.Page);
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
        Assert.Equal("50.00", Campo(grid, "1400003", "Ed_Importe"));
        await web.Post(("Ed_BuscarOrden", "1400003"), ("Img_Busca!", ""));
        await web.Post((NombreCampo(web.Page, "1400003", "Ed_Importe"), "62.5"), ("imgGuarda!", ""));
        Assert.Equal(62.5m, Db.Scalar(B, "select FaC_Importe from FHL.FacturacionCab where id_RptFacturacion=14003"));
        grid = await web.Get("FH_FacturacionCab.aspx");
        Assert.Equal("62.50", Campo(grid, "1400003", "Ed_Importe"));
    }

    [Fact]
    public async Task BillingDataOfATicketIsSaved()
    {
        Tarifa(1404, "CIUDAD 14D", 1, 10, 2);
        Db.Execute(B, "delete from RptFacturacion where id_incidencia=1400004; delete from cliente where Cliente=14004;" +
            "insert into cliente (Cliente, RazonSocial, Status) values (14004, 'Cliente Catorce', 'ACTIVO')");
        var web = new Web();
        await web.Login();
        await web.Get("FH_Fac_Cat_Facturacion.aspx");
        await web.Post(("imgNuevoR!", ""));
        await web.Post(("txtTicket", "1400004"), ("txtReferencia", "REF14D"), ("cmbClientes", "CLIENTE CATORCE"), ("dtpFechaSalida", "07/07/2025"),
            ("txtBultos", "2"), ("txtPeso", "12.5"), ("cmbCiudad", "CIUDAD 14D"), ("txtCPCliente", "33101"), ("imgGuardaRegistro!", ""));
        Assert.Contains("Registro guardado", web.Page);
        var fila = Db.Table(B, "select RptF_RazonSocial, RptF_Peso, RptF_Ciudad, RptF_FSalida from RptFacturacion where id_incidencia=1400004").Rows[0];
        Assert.Equal("CLIENTE CATORCE", fila[0]);
        Assert.Equal(12.5m, fila[1]);
        Assert.Equal(new DateTime(2025, 7, 7), fila[3]);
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
        await web.Post(("txtIncidenciasSalida", "1400005"), ("imgAgregaTicket!", ""));
        Assert.Contains("<option value=\"1400005\">1400005</option>", web.Page);
        await web.Post(("cmbClienteDestino", "14005"), ("__EVENTTARGET", "cmbClienteDestino"));
        await web.Post(("cmbLugarEntregaDestino", "1"), ("__EVENTTARGET", "cmbLugarEntregaDestino"));
        Assert.Contains("value=\"Colonia 14\"", web.Page);
        await web.Post(("txtFacturaInicial", "F14-001"), ("txtFacturaFinal", "F14-003"), ("txtReferencia", "PED14005"), ("imgGuarda!", ""));
        Assert.Contains("Datos Guardados", web.Page);
        var f = Db.Table(B, "select C3B18_Factura, C3B18_FacturaFinal, C3B18_SalesOrderNumber, C3B18_Cliente from B2B_3B18CAB where ID_Incidencia=1400005").Rows[0];
        Assert.Equal(("F14-001", "F14-003", "PED14005", 14005), ((string)f[0], (string)f[1], (string)f[2], (int)f[3]));
    }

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
        Assert.Equal("B-14007", Db.Scalar(B, "select C3B18_Factura from B2B_3B18CAB where ID_B2B_3B18_Cab=14007"));
    }
}
