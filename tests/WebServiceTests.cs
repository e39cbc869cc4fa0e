/*
 * Fetches the service's WSDL and checks that it names the three B2B processing operations.
 */
using System.Threading.Tasks;

namespace Tests;

public class WebServiceTests
{
    [Fact]
    public async Task WsdlListsTheB2BOperations()
    {
        var wsdl = await new Web().Get("ws/Service.asmx?WSDL");
        Assert.Contains("name=\"Procesa3b11\"", wsdl);
        Assert.Contains("name=\"Procesa3b2\"", wsdl);
        Assert.Contains("name=\"Procesa3b14\"", wsdl);
    }
}
