// Stand-in for the ATEB EDI translator (ATEB.Traductor.CallTraduction): RosettaNet XML <-> pipe-separated
// flat file, with the maps built in (MapsPath is kept but not read).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace ATEB.Traductor
{
    public class CallTraduction
    {
        // Incoming PIPs (XML -> flat): element -> record tag. The root gives DOC (prefixed with the PIP code),
        // fromRole F_R, toRole T_R; a record's fields are its text leaves in document order, leaves of nested
        // records apart; records come out in document order.
        private static readonly Dictionary<string, string> Entrada = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "3B11", "ShippingOrder=SOH SpecialHandlingInstruction=SON ProductLineItem=SOI" },
            { "3B2", "purchasedBy=PUR shipFrom=SF_ soldBy=SOL shipTo=ST_ transportedBy=TRN Shipment=ASN ProductLineItem=ASI SerialNumber=AIS" },
            { "3B14Req", "ShippingOrderCancellation=COR" },
            { "3A4Con", "shipTo=S_T shipFrom=RSF PurchaseOrder=PO_ ProductLineItem=PRO" },
            { "3B12Con", "shipFrom=S_F shipTo=S_T ShippingOrder=SOR ProductLineItem=SLI" },
            { "4B3", "ConsumingPartner=CP_ Consumption=CON ProductConsumption=COP" },
        };

        // Outgoing PIPs (flat -> XML): each line is an element named by its tag, each field a <Campo>, except the
        // fields named here as "TAG:position".
        private static readonly Dictionary<string, string> Salida = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "3B3", "" }, { "4B2", "" }, { "3B14Con", "" }, { "3A4Req", "" }, { "3B12Req", "" }, { "3B12Con", "" },
            { "3B13", "SCH:7=MassPhysicalDimension/GrossWeight SCH:8=MassPhysicalDimension/GlobalPhysicalUnitOfMeasureCode" },
        };

        public string MapsPath { get; set; }
        public string FileNameResponse { get; set; }
        public string Error { get; private set; } = "";

        public bool RunTraduction(string from, string to, string pip, string inputPath)
        {
            Error = "";
            try
            {
                string mapa;
                // A PIP goes out when it is sent to CALRANEX (3B12Con goes both ways).
                if (!to.Equals("CALRANEX", StringComparison.OrdinalIgnoreCase) && Entrada.TryGetValue(pip, out mapa))
                    XmlAPlano(pip, Mapa(mapa + " fromRole=F_R toRole=T_R"), inputPath);
                else if (Salida.TryGetValue(pip, out mapa))
                    PlanoAXml(pip, Mapa(mapa), inputPath);
                else
                {
                    Error = "No existe mapa para " + from + " -> " + to + " PIP " + pip;
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Error = ex.Message;
                return false;
            }
        }

        private static Dictionary<string, string> Mapa(string texto)
        {
            var mapa = new Dictionary<string, string>();
            foreach (string par in texto.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                mapa[par.Split('=')[0]] = par.Split('=')[1];
            return mapa;
        }

        private static string Ruta(string ruta)
        {
            return Path.DirectorySeparatorChar == '/' ? ruta.Replace('\\', '/') : ruta;
        }

        private void XmlAPlano(string pip, Dictionary<string, string> mapa, string inputPath)
        {
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(Ruta(inputPath));
            var lineas = new List<string>();
            Registro(doc.DocumentElement, "DOC|" + Regex.Match(pip.ToUpper(), @"^\d[A-Z]\d+").Value, mapa, lineas);
            File.WriteAllText(Ruta(FileNameResponse), string.Join("\r\n", lineas) + "\r\n", new UTF8Encoding(false));
        }

        private static void Registro(XmlElement e, string tag, Dictionary<string, string> mapa, List<string> lineas)
        {
            int pos = lineas.Count;
            lineas.Add(null);
            var campos = new StringBuilder(tag + "|");
            Hojas(e, campos, mapa, lineas);
            lineas[pos] = campos.ToString();
        }

        private static void Hojas(XmlElement e, StringBuilder campos, Dictionary<string, string> mapa, List<string> lineas)
        {
            bool hoja = true;
            foreach (XmlNode n in e.ChildNodes)
            {
                var h = n as XmlElement;
                if (h == null) continue;
                hoja = false;
                string tag;
                if (mapa.TryGetValue(h.LocalName, out tag)) Registro(h, tag, mapa, lineas);
                else Hojas(h, campos, mapa, lineas);
            }
            if (hoja) campos.Append(Regex.Replace(e.InnerText.Trim(), @"[\r\n|]", " ") + "|");
        }

        private void PlanoAXml(string pip, Dictionary<string, string> nombres, string inputPath)
        {
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));
            XmlElement raiz = (XmlElement)doc.AppendChild(doc.CreateElement("Pip" + pip));
            foreach (string linea in File.ReadAllLines(Ruta(inputPath)))
            {
                if (linea.Trim().Length == 0) continue;
                string[] campos = linea.Split('|');
                int total = linea.EndsWith("|") ? campos.Length - 1 : campos.Length;
                XmlElement registro = (XmlElement)raiz.AppendChild(doc.CreateElement(XmlConvert.EncodeLocalName(campos[0])));
                for (int i = 1; i < total; i++)
                {
                    string ruta;
                    if (!nombres.TryGetValue(campos[0] + ":" + i, out ruta)) ruta = "Campo";
                    string[] partes = ruta.Split('/');
                    XmlElement padre = registro;
                    if (partes.Length > 1)
                    {
                        padre = registro.LastChild as XmlElement;
                        if (padre == null || padre.Name != partes[0])
                            padre = (XmlElement)registro.AppendChild(doc.CreateElement(partes[0]));
                    }
                    padre.AppendChild(doc.CreateElement(partes[partes.Length - 1])).InnerText = campos[i];
                }
            }
            doc.Save(Ruta(FileNameResponse));
        }
    }
}
