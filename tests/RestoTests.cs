using System.Threading.Tasks;

namespace Tests;

/// <summary>Pages that nothing links to and whose code does no work yet: each opens after log-in with its controls.</summary>
public class RestoTests
{
    [Theory]
    [InlineData("FH_EntradaClientes.aspx", "type=\"file\" name=\"fuEntrada\"")]
    [InlineData("fh_ReubicacionDet.aspx", "id=\"form1\"")]
    [InlineData("Fh_inventarioFinal.aspx", "id=\"form1\"")]
    [InlineData("FH_opcion.aspx", "name=\"ImageButton1\"")]
    public async Task PageOpensWithItsControls(string pagina, string control)
    {
        var web = new Web();
        await web.Login();
        var page = await web.Get(pagina);
        Assert.DoesNotContain("Server Error", page);
        Assert.Contains(control, page);
    }
}
