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
}
