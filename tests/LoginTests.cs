/*
 * Drives the site's login and menus over HTTP with a fresh Web session per test. Each Web instance
 * keeps its cookies and the last page, so calls within a test build on that page and that session.
 * One test first rewrites user 90's rows in the database to set up an expired password.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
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
    }

    [Fact]
    public async Task KnownUserLandsOnTheMenuOfItsRole()
    {
        var web = new Web();
        var landing = await web.Login();
        Assert.Contains("name=\"derecha\"", landing);
        // Takes the address of the menu frame from the landing page and decodes it, since entities
        // such as &amp; in the attribute would break the request.
        var menuUrl = Regex.Match(landing, "src=\"(fh_MenuPrincipal.aspx[^\"]*)\"").Groups[1].Value;
        var menu = await web.Get(System.Net.WebUtility.HtmlDecode(menuUrl));
        Assert.Contains("logout.aspx", menu);
        // Takes the first area id that the menu links to, for example "href='?idMenu=5" gives "5".
        var area = Regex.Match(menu, "href='\\?idMenu=(\\d+)").Groups[1].Value;
        var submenu = await web.Get("fh_MenuPrincipal.aspx?idMenu=" + area);
        // The header's logout link is removed first, so the match has to come from an entry of the
        // area itself.
        Assert.Matches("href=\\S*\\.aspx", submenu.Replace("logout.aspx", ""));

        // The menu's header link, logout.asp, ends the session.
        await web.Get(Regex.Match(menu, "href='(logout\\.asp)'").Groups[1].Value);
        // Web.Get stores the reply in Page, so this checks that the logout link led back to the
        // login form.
        Assert.Contains("name=\"edUname\"", web.Page);
        await web.Get("fh_MenuPrincipal.aspx?idMenu=" + area);
        // With the session ended, the menu must no longer link to the area it listed before.
        Assert.DoesNotContain("idMenu=" + area, web.Page);
    }

    [Fact]
    public async Task MenuEntriesOpenWithoutARecordChosenFirst()
    {
        var web = new Web();
        var landing = await web.Login();
        await web.Get(System.Net.WebUtility.HtmlDecode(Regex.Match(landing, "src=\"(fh_MenuPrincipal.aspx[^\"]*)\"").Groups[1].Value));
        foreach (var area in new[] { 1, 5, 6 })
        {
            // Collects the menu entries that open in the "derecha" frame.
            var entradas = Regex.Matches(await web.Get("fh_MenuPrincipal.aspx?idMenu=" + area), "<a href='(\\w+\\.aspx)' target='derecha'>").Select(m => m.Groups[1].Value).ToList();
            Assert.NotEmpty(entradas);
            Assert.DoesNotContain("FH_OrdeDistribucionDocumentosCab.aspx", entradas);
            foreach (var pagina in entradas)
                Assert.DoesNotContain("Error 500", await web.Get(pagina));
        }
    }

    [Fact]
    public async Task WrongPasswordShowsTheMessageAndNoMenu()
    {
        var page = await new Web().Login("admin", "otra");
        Assert.Contains("Usuario o contraseña no válidos", page);
        Assert.DoesNotContain("derecha", page);
    }

    [Fact]
    public async Task ExpiredPasswordIsChangedAndSaved()
    {
        // Deletes and then recreates user 90 so that reruns start from the same rows; the password
        // change date lies 60 days back.
        Db.Execute("FH_GESTION", "delete from fh_personaroll where id_persona=90; delete from fh_personaacceso where id_persona=90; delete from fh_persona where id_persona=90;" +
            "insert into fh_persona (id_persona, Per_Alias, Per_Nombre, Per_Contrasena, per_estatus, per_FechaUltCambioPwd) values (90, 'vencido', 'Vencido', 'vieja', 1, now() - interval 60 day);" +
            "insert into fh_personaacceso (id_persona, id_acceso, id_entidad1) values (90, 1, 2); insert into fh_personaroll (id_persona, id_roll, id_entidad, id_estatus) values (90, 1, 2, 1)");
        var web = new Web();
        var page = await web.Login("vencido", "vieja");
        Assert.Contains("name=\"txtNvoPwd\"", page);
        // The trailing "!" makes Post click the image button by sending imgGuardar.x and
        // imgGuardar.y.
        await web.Post(("txtNvoPwd", "nueva"), ("imgGuardar!", ""));
        Assert.Equal("nueva", Db.Scalar("FH_GESTION", "select Per_Contrasena from fh_persona where id_persona=90"));
        Assert.Contains("name=\"derecha\"", web.Page);
    }

    [Fact]
    public async Task OlderLoginPageLogsInWithTheAccount()
    {
        var web = new Web();
        await web.Get("WebForm1.aspx");
        // Posts the same field names and button as InicioSesion.aspx.
        var landing = await web.Post(("edUname", "admin"), ("edPasswd", "admin"), ("imgAcceso!", ""));
        Assert.Contains("name=\"derecha\"", landing);
    }
}
