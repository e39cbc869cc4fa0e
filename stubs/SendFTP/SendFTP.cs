// Stand-in for the FTP senders that the code starts (C:\tmp\SendFTP.exe, C:\FH_IntercambioArchivos\SendFTPGaldevia.exe,
// arguments "file,id"): it sends nothing, and records what it is handed in $SENDFTP_DIR (default "ftp"):
// <time>_<program>.txt with its arguments and the file found, and a copy of the file beside it, <time>_<program>_<file name>.
using System;
using System.IO;

static class SendFTP
{
    static int Main(string[] args)
    {
        string carpeta = Environment.GetEnvironmentVariable("SENDFTP_DIR") ?? "ftp";
        string programa = Environment.GetCommandLineArgs()[0], argumentos = string.Join(" ", args);
        string nombre = DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + Path.GetFileNameWithoutExtension(programa.Substring(programa.LastIndexOfAny(new[] { '/', '\\' }) + 1));
        string archivo = Busca("/", Path.GetFullPath(argumentos.Split(',')[0]).TrimStart('/'));
        Directory.CreateDirectory(carpeta);
        File.WriteAllText(Path.Combine(carpeta, nombre + ".txt"), argumentos + "\n" + archivo + "\n");
        if (archivo == null) return 1;
        File.Copy(archivo, Path.Combine(carpeta, nombre + "_" + Path.GetFileName(archivo)));
        return 0;
    }

    // Mono splits the arguments as a shell does and drops their backslashes (c:\x\y.txt arrives as c:xy.txt):
    // the file is found again by matching the rest of the path against the names of each folder.
    static string Busca(string carpeta, string resto)
    {
        if (resto == "") return File.Exists(carpeta) ? carpeta : null;
        if (!Directory.Exists(carpeta)) return null;
        foreach (string entrada in Directory.GetFileSystemEntries(carpeta))
        {
            string n = Path.GetFileName(entrada), r = resto.StartsWith(n) ? Busca(entrada, resto.Substring(n.Length).TrimStart('/')) : null;
            if (r != null) return r;
        }
        return null;
    }
}
