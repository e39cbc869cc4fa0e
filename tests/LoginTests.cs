using System.Threading.Tasks;

namespace Tests;

public class LoginTests
{
    [Fact]
    public async Task LoginPageShowsUserAndPasswordFields()
    {
        var page = await new Web().Get("InicioSesion.aspx");
        Assert.Contains("name=\"edUname\"", page);
        Assert.Contains("type=\"password\" name=\"edPasswd\"", page);
        Assert.Contains("__VIEWSTATE", page);
    }
}
