using System;
using System.IO;

namespace PelvaVia
{
    /// <summary>
    /// Writes timestamped entries to one log file per day.
    /// </summary>
    public class clsFHL_Bitacora
    {
        /// <summary>
        /// Escribe el mensaje especificado en un archivo diario, cuya ruta es [\\TMP\Bitacora\FH_CALRANEX\DGI_Lectora\CarpetaAnio(4 digitos)\CarpetaMes(2 digitos)\Fecha(8 digitos).txt]
        /// De forma predeterminada, la carpeta de inicio es [C:\]
        /// </summary>
        /// <param name="sMensaje"></param>
        public void Escribe(string sMensaje)
        {
            // Builds c:\TMP\Bitacora\FH_CALRANEX\DGI_Lectora\2024\03\20240314.txt for 14 March 2024.
            string sArchivo = @"c:" + 
                                    Path.DirectorySeparatorChar+ "TMP"+
                                    Path.DirectorySeparatorChar + "Bitacora" +
                                    Path.DirectorySeparatorChar + "FH_CALRANEX"+
                                    Path.DirectorySeparatorChar + "DGI_Lectora"  +
                                    Path.DirectorySeparatorChar + System.DateTime.Now.ToString("yyyy") +
                                    Path.DirectorySeparatorChar + System.DateTime.Now.ToString("MM") +
                                    Path.DirectorySeparatorChar + System.DateTime.Now.ToString("yyyyMMdd") + ".txt";

            // The year and month folders are created the first time they are needed.
            if (!Directory.Exists(Path.GetDirectoryName(sArchivo)))
                Directory.CreateDirectory(Path.GetDirectoryName(sArchivo));

            // Appends, so all calls on the same day go to one file with an HH:mm:ss prefix on each
            // line.
            using (StreamWriter info = new StreamWriter(sArchivo, true))
            {
                info.WriteLine(System.DateTime.Now.ToString("HH:mm:ss")+"| "+sMensaje);
                info.Close();
            }
        }



    }
}
