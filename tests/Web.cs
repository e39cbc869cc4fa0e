using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Tests;

/// <summary>A browser session against the running program: cookies, pages, form postbacks and SOAP calls.</summary>
public class Web
{
    public const string Base = "http://127.0.0.1:8080/";
    readonly HttpClient client = new(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true });

    /// <summary>The last page received and its address.</summary>
    public string Page = "";
    public Uri Url = new(Base);
    /// <summary>The body of the last reply as received (a file the page sends).</summary>
    public byte[] Bytes = Array.Empty<byte>();

    public async Task<string> Get(string path) => await Keep(await client.GetAsync(new Uri(Url, path)));

    /// <summary>Posts the current page's form back as a browser would: its fields as they stand, changed by the given ones.
    /// An image button is clicked by passing its name (name.x and name.y are sent); a link or auto-postback control by __EVENTTARGET.</summary>
    public async Task<string> Post(params (string Name, string Value)[] changes)
    {
        var (target, fields) = Form(changes);
        return await Keep(await client.PostAsync(target, new FormUrlEncodedContent(fields)));
    }

    /// <summary>Posts the form as Post does, as multipart/form-data with one file chosen in the file field named.</summary>
    public Task<string> PostFile(string field, string fileName, byte[] content, params (string Name, string Value)[] changes) =>
        PostFiles(new[] { (field, fileName, content) }, changes);

    /// <summary>PostFile with a file chosen in each of the file fields named.</summary>
    public async Task<string> PostFiles((string Field, string FileName, byte[] Content)[] files, params (string Name, string Value)[] changes)
    {
        var (target, fields) = Form(changes);
        var body = new MultipartFormDataContent();
        foreach (var (name, value) in fields) body.Add(new StringContent(value), name);
        foreach (var (field, fileName, content) in files) body.Add(new ByteArrayContent(content), field, fileName);
        return await Keep(await client.PostAsync(target, body));
    }

    (Uri, Dictionary<string, string>) Form((string Name, string Value)[] changes)
    {
        var fields = FormFields(Page);
        foreach (var (name, value) in changes)
        {
            if (name.EndsWith("!")) { var button = name.TrimEnd('!'); fields[button + ".x"] = "1"; fields[button + ".y"] = "1"; }
            else fields[name] = value;
        }
        var action = Regex.Match(Page, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value;
        return (new Uri(Url, WebUtility.HtmlDecode(action)), fields);
    }

    /// <summary>The message that the last page shows in its alert (clsPersLorraVio.ShowMessage), or "".</summary>
    public string Aviso => WebUtility.HtmlDecode(Regex.Match(Page, @"window\.alert\('(.*?)'\);").Groups[1].Value);

    /// <summary>A key no earlier run has used: the prefix and eight digits of the clock.</summary>
    public static string Unico(string prefijo) => prefijo + (DateTime.UtcNow.Ticks / 10 % 100000000);

    /// <summary>Logs in through InicioSesion.aspx and returns the page it lands on.</summary>
    public async Task<string> Login(string user = "admin", string password = "admin")
    {
        await Get(Base + "InicioSesion.aspx");
        return await Post(("edUname", user), ("edPasswd", password), ("imgAcceso!", ""));
    }

    async Task<string> Keep(HttpResponseMessage reply)
    {
        Url = reply.RequestMessage!.RequestUri!;
        Bytes = await reply.Content.ReadAsByteArrayAsync();
        Page = await reply.Content.ReadAsStringAsync();
        return Page;
    }

    /// <summary>The fields a browser would send: inputs with values, checked boxes, each enabled select's chosen option, text areas.</summary>
    static Dictionary<string, string> FormFields(string html)
    {
        var fields = new Dictionary<string, string>();
        string Attr(string tag, string name) => WebUtility.HtmlDecode(Regex.Match(tag, $"\\b{name}=\"([^\"]*)\"").Groups[1].Value);
        foreach (Match m in Regex.Matches(html, "<input[^>]*>", RegexOptions.IgnoreCase))
        {
            var type = Attr(m.Value, "type").ToLowerInvariant();
            var name = Attr(m.Value, "name");
            if (name == "" || type is "submit" or "image" or "button" or "file") continue;
            if (type is "checkbox" or "radio" && !m.Value.Contains("checked")) continue;
            fields[name] = type is "checkbox" && !m.Value.Contains("value=") ? "on" : Attr(m.Value, "value");
        }
        foreach (Match m in Regex.Matches(html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
        {
            if (Regex.IsMatch(m.Value, "^<select[^>]*disabled", RegexOptions.IgnoreCase)) continue;
            var options = Regex.Matches(m.Groups[2].Value, "<option([^>]*)>", RegexOptions.IgnoreCase).Select(o => o.Groups[1].Value).ToList();
            var chosen = options.FirstOrDefault(o => o.Contains("selected")) ?? options.FirstOrDefault();
            if (chosen != null) fields[WebUtility.HtmlDecode(m.Groups[1].Value)] = Attr(chosen, "value");
        }
        foreach (Match m in Regex.Matches(html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            fields[WebUtility.HtmlDecode(m.Groups[1].Value)] = WebUtility.HtmlDecode(m.Groups[2].Value);
        fields["__EVENTTARGET"] = "";
        fields["__EVENTARGUMENT"] = "";
        return fields;
    }

    /// <summary>Calls an operation of the B2B web service (/ws/Service.asmx) and returns its result text.</summary>
    public async Task<string> Soap(string operation, params (string Name, string Value)[] args)
    {
        var body = new StringBuilder($"<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><{operation} xmlns=\"http://BelleLio.com/\">");
        foreach (var (name, value) in args) body.Append($"<{name}>{WebUtility.HtmlEncode(value)}</{name}>");
        body.Append($"</{operation}></soap:Body></soap:Envelope>");
        var request = new HttpRequestMessage(HttpMethod.Post, Base + "ws/Service.asmx") { Content = new StringContent(body.ToString(), Encoding.UTF8, "text/xml") };
        request.Headers.Add("SOAPAction", $"\"http://BelleLio.com/{operation}\"");
        var reply = await (await client.SendAsync(request)).Content.ReadAsStringAsync();
        var result = Regex.Match(reply, $"<{operation}Result(?: />|>(.*?)</{operation}Result>)", RegexOptions.Singleline);
        return result.Success ? WebUtility.HtmlDecode(result.Groups[1].Value) : reply;
    }
}
