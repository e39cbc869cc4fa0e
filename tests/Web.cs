using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Tests;

/// <summary>A browser session against the running program: cookies, pages and SOAP calls.</summary>
public class Web
{
    public const string Base = "http://127.0.0.1:8080/";
    readonly HttpClient client = new(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true });

    public async Task<string> Get(string path) => await client.GetStringAsync(Base + path);

    /// <summary>Calls an operation of the B2B web service (/ws/Service.asmx) and returns its result text.</summary>
    public async Task<string> Soap(string operation, params (string Name, string Value)[] args)
    {
        var body = new StringBuilder($"<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><{operation} xmlns=\"http://BelleLio.com/\">");
        foreach (var (name, value) in args) body.Append($"<{name}>{WebUtility.HtmlEncode(value)}</{name}>");
        body.Append($"</{operation}></soap:Body></soap:Envelope>");
        var request = new HttpRequestMessage(HttpMethod.Post, Base + "ws/Service.asmx") { Content = new StringContent(body.ToString(), Encoding.UTF8, "text/xml") };
        request.Headers.Add("SOAPAction", $"\"http://BelleLio.com/{operation}\"");
        var reply = await (await client.SendAsync(request)).Content.ReadAsStringAsync();
        var result = Regex.Match(reply, $"<{operation}Result>(.*?)</{operation}Result>", RegexOptions.Singleline);
        return result.Success ? WebUtility.HtmlDecode(result.Groups[1].Value) : reply;
    }
}
