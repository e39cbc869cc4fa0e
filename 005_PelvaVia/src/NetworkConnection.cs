/*
 * Maps a remote disk share through the Windows mpr.dll networking functions for as long as the
 * object lives. The constructor describes the share in a NetResource and adds the connection with
 * the given credentials. Dispose, or the finalizer if Dispose is never called, cancels the
 * connection by the name kept in _networkName.
 */
using System;
using System.Runtime.InteropServices;
using System.Net;


public class NetworkConnection : IDisposable
{
    string _networkName;

    //Import de la libreria mpr.dll para el acceso a funciones de red expuestas en mpr.dll:
    /// <summary>
    /// Microsoft.MultipleProviderRouter Function Imports
    /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa384416(v=vs.85).aspx
    /// </summary>

    [DllImport("mpr.dll")]
    private static extern int WNetAddConnection2(NetResource netResource,string password, string username, int flags);
    
    [DllImport("mpr.dll")]
    private static extern int WNetCancelConnection2(string name, int flags, bool force);


    public NetworkConnection(string networkName, NetworkCredential credentials)
    {
        _networkName = networkName;

        NetResource netResource = new NetResource();
        netResource.Scope = ResourceScope.GlobalNetwork;
        netResource.ResourceType = ResourceType.Disk;
        netResource.DisplayType = ResourceDisplaytype.Share;
        netResource.RemoteName = networkName;

        var userName = string.IsNullOrEmpty(credentials.Domain)
            ? credentials.UserName
            : string.Format(@"{0}\{1}", credentials.Domain, credentials.UserName);

        WNetAddConnection2(netResource, credentials.Password, userName, 0);
    }

    ~NetworkConnection()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Passing true as force cancels the connection even while files are open on it; the
        // disposing flag does not change this work.
        WNetCancelConnection2(_networkName, 0, true);
        return;
    }
}
/// <summary>
/// Sequential layout keeps the field order of the Windows NETRESOURCE structure, and because this
/// is a class it is marshalled as a pointer.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
class NetResource
{
    public ResourceScope Scope;
    public ResourceType ResourceType;
    public ResourceDisplaytype DisplayType;
    public int Usage;
    public string LocalName;
    public string RemoteName;
    public string Comment;
    public string Provider;
}

public enum ResourceScope : int
{
    Connected = 1,
    GlobalNetwork,
    Remembered,
    Recent,
    Context
};

public enum ResourceType : int
{
    Any = 0,
    Disk = 1,
    Print = 2,
    Reserved = 8,
}

public enum ResourceDisplaytype : int
{
    Generic = 0x0,
    Domain = 0x01,
    Server = 0x02,
    Share = 0x03,
    File = 0x04,
    Group = 0x05,
    Network = 0x06,
    Root = 0x07,
    Shareadmin = 0x08,
    Directory = 0x09,
    Tree = 0x0a,
    Ndscontainer = 0x0b
}
