<%@ Application Language="C#" %>
<script runat="server">
    // Stand-in for the partners' servers: records the body of each request a service receives
    // to run/partners/<service>/<timestamp>_<n>.xml.
    static int numero;

    void Application_BeginRequest(object sender, EventArgs e)
    {
        if (Request.HttpMethod != "POST") return;
        string carpeta = System.IO.Path.GetFullPath(System.IO.Path.Combine(HttpRuntime.AppDomainAppPath, "../../run/partners",
            System.IO.Path.GetFileNameWithoutExtension(Request.FilePath)));
        System.IO.Directory.CreateDirectory(carpeta);
        var cuerpo = new System.IO.MemoryStream();
        Request.InputStream.CopyTo(cuerpo);
        Request.InputStream.Position = 0;
        System.IO.File.WriteAllBytes(System.IO.Path.Combine(carpeta, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" +
            System.Threading.Interlocked.Increment(ref numero) + ".xml"), cuerpo.ToArray());
    }
</script>
