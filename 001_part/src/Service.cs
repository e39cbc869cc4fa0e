/*
 * Exposes three SOAP web methods that each hand a caller's client, file name and XML session id to
 * a new Persistencia object and run one of its processing routines. Each call builds its own
 * Persistencia, so no state is shared between requests. The five properties are set before the
 * Procesob call runs. The outcome is reported only as a string, never as an exception to the
 * caller.
 */
using System;
using System.Web.Services;
using PelvaVia;

[WebService(Namespace = "http://BelleLio.com/")]
[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
public class Service : System.Web.Services.WebService
{

    public Service()
    {

       
    }

    /// <summary>
    /// The caller sees "Archivo Generado" when Procesob3b11 returns true, an empty string when it
    /// returns false, and the exception message when it throws.
    /// </summary>
    [WebMethod]
    public string Procesa3b11(String Cliente, string Archivo, string idXMLSession)
    {

        PelvaVia.Persistencia datos = new PelvaVia.Persistencia();
        // Left empty when processing returns false without throwing.
        String Mensaje = "";

        datos.Archivo = Archivo;
        // The server comes from the web.config and the database is fixed, so every request goes
        // to the same database.
        // Only Cliente, Archivo and idXMLSession come from the caller.
        datos.Servidor = System.Configuration.ConfigurationManager.AppSettings["ServidorCalranex"];
        datos.BaseDatos = "fh_calranex";
        datos.ID_XML_Session = idXMLSession;
        datos.Entidad = Cliente;

        try
        {
            if (datos.Procesob3b11())
            {
                Mensaje = "Archivo Generado";
            }
        }
        catch (Exception ex)
        {
            // Only the message text reaches the caller, so it must be told apart from the success
            // string by its content.
            Mensaje = ex.Message;
        }


        return Mensaje;
    }

    /// <summary>
    /// Same flow as Procesa3b11, but it runs Procesob3b2.
    /// </summary>
    [WebMethod]
    public string Procesa3b2(String Cliente, string Archivo, string idXMLSession)
    {

        PelvaVia.Persistencia datos = new PelvaVia.Persistencia();
        String Mensaje = "";

        datos.Archivo = Archivo;
        datos.Servidor = System.Configuration.ConfigurationManager.AppSettings["ServidorCalranex"];
        datos.BaseDatos = "fh_calranex";
        datos.ID_XML_Session = idXMLSession;
        datos.Entidad = Cliente;

        try
        {
            if (datos.Procesob3b2())
            {
                Mensaje = "Archivo Generado";
            }
        }
        catch (Exception ex)
        {
            Mensaje = ex.Message;
        }


        return Mensaje;
    }

    /// <summary>
    /// Same flow as Procesa3b11, but it runs Procesob3b14.
    /// </summary>
    [WebMethod]
    public string Procesa3b14(String Cliente, string Archivo, string idXMLSession)
    {

        PelvaVia.Persistencia datos = new PelvaVia.Persistencia();
        String Mensaje = "";

        datos.Archivo = Archivo;
        datos.Servidor = System.Configuration.ConfigurationManager.AppSettings["ServidorCalranex"];
        datos.BaseDatos = "fh_calranex";
        datos.ID_XML_Session = idXMLSession;
        datos.Entidad = Cliente;

        try
        {
            if (datos.Procesob3b14())
            {
                Mensaje = "Archivo Generado";
            }
        }
        catch (Exception ex)
        {
            Mensaje = ex.Message;
        }


        return Mensaje;
    }
    
}
