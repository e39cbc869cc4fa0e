using System;
using System.IO;
using System.Runtime.InteropServices;

namespace PelvaVia
{
   // Clase encargada del proceso de seleccion y envío de impresiones a una impresora seleccionada.  
   public class RawPrinterHelper
   {
      // Structure and API declarions:
      [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
      public class DOCINFOA
      {
         /// <summary>
         /// Sequential layout keeps the three ANSI string pointers in the order of the Win32
         /// level-1 document info structure, and StartDocPrinter is called with level 1.
         /// pOutputFile stays null, so the job goes to the printer port rather than to a file.
         /// </summary>
         [MarshalAs(UnmanagedType.LPStr)]
         public string pDocName;
         [MarshalAs(UnmanagedType.LPStr)]
         public string pOutputFile;
         [MarshalAs(UnmanagedType.LPStr)]
         public string pDataType; 
      }

      #region Allow open, close, start doc, end doc, start page, end page, write printer
      /// <summary>
      /// The A entry points take ANSI strings, which matches DOCINFOA. SetLastError lets
      /// Marshal.GetLastWin32Error report why a call returned false.
      /// </summary>
      [DllImport("winspool.Drv", EntryPoint="OpenPrinterA", SetLastError=true, CharSet=CharSet.Ansi, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
      public static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] string szPrinter, out IntPtr hPrinter, IntPtr pd);

      [DllImport("winspool.Drv", EntryPoint="ClosePrinter", SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
      public static extern bool ClosePrinter(IntPtr hPrinter);

      [DllImport("winspool.Drv", EntryPoint="StartDocPrinterA", SetLastError=true, CharSet=CharSet.Ansi, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
      public static extern bool StartDocPrinter(IntPtr hPrinter, Int32 level, [In, MarshalAs(UnmanagedType.LPStruct)] DOCINFOA di);

      [DllImport("winspool.Drv", EntryPoint="EndDocPrinter", SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
      public static extern bool EndDocPrinter(IntPtr hPrinter);

      [DllImport("winspool.Drv", EntryPoint="StartPagePrinter", SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
      public static extern bool StartPagePrinter(IntPtr hPrinter);

      [DllImport("winspool.Drv", EntryPoint="EndPagePrinter", SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
      public static extern bool EndPagePrinter(IntPtr hPrinter);

      [DllImport("winspool.Drv", EntryPoint="WritePrinter", SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
      public static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, Int32 dwCount, out Int32 dwWritten);
      #endregion
      
      /*Método que envía hacia la impresora los bytes indicados (por ejemplo, comandos de impresoras zebra (ZPL))*/
      public static bool SendBytesToPrinter(string szPrinterName, IntPtr pBytes, Int32 dwCount)
      {
         Int32 dwError = 0, dwWritten = 0;
         IntPtr hPrinter = new IntPtr(0);
         DOCINFOA di = new DOCINFOA();
         bool bSuccess = false; // Assume failure unless you specifically succeed.

         di.pDocName = "Impresion de Etiquetas";
         // RAW tells the spooler to pass the bytes through unchanged, so printer command languages
         // such as ZPL reach the device as written.
         di.pDataType = "RAW";

         // Open the printer.
         if( OpenPrinter(szPrinterName.Normalize(), out hPrinter, IntPtr.Zero) )
         {
            // Start a document.
            if( StartDocPrinter(hPrinter, 1, di) )
            {
               // Start a page.
               if( StartPagePrinter(hPrinter) )
               {
                  // Write your bytes.
                  bSuccess = WritePrinter(hPrinter, pBytes, dwCount, out dwWritten);
                  // Each end or close call runs only when its matching start succeeded, and it
                  // runs even if the write failed. This releases the page, the document and the
                  // handle once they are opened. Their return values are ignored.
                  EndPagePrinter(hPrinter);
               }
               EndDocPrinter(hPrinter);
            }
            ClosePrinter(hPrinter);
         }
         // If you did not succeed, GetLastError may give more information
         // about why not.
         if( bSuccess == false )
         {
            dwError = Marshal.GetLastWin32Error();
         }
         return bSuccess;
      }

      /*Método para hacer llamada al método que envía comandos de impresión registrados en archivos del tipo *.prn */
      public static bool SendFileToPrinter(string szPrinterName, string szFileName)
      {
         // Open the file.
         FileStream fs = new FileStream(szFileName, FileMode.Open);
         // Create a BinaryReader on the file.
         BinaryReader br = new BinaryReader(fs);

         Byte[] bytes = new Byte[fs.Length];
         bool success = false;
         IntPtr ptrUnmanagedBytes = new IntPtr(0);
         // Convert.ToInt32 throws OverflowException for files of 2 GB or more.
         int nLength = Convert.ToInt32(fs.Length);

         bytes = br.ReadBytes(nLength); // Copia el archivo
         // WritePrinter needs an unmanaged pointer. This block must be released with
         // FreeCoTaskMem, as is done after sending.
         ptrUnmanagedBytes = Marshal.AllocCoTaskMem(nLength); // Convierte de byte[] en puntero sin ningún tipo de protección de memoria.
         Marshal.Copy(bytes,0,ptrUnmanagedBytes,nLength); // Asigna el puntero sin ningún tipo de protección de memoria en una cadena de texto.
         success = SendBytesToPrinter(szPrinterName, ptrUnmanagedBytes, nLength);
         Marshal.FreeCoTaskMem(ptrUnmanagedBytes);

         // Cerrando archivo
         fs.Close();
         return success;
      }

      /*Método para hacer llamada al método que envía comandos de impresión contenidos en una cadena de texto */
      public static bool SendStringToPrinter(string szPrinterName, string szString)
      {
         IntPtr pBytes;
         // The character count is used as the byte count. StringToCoTaskMemAnsi appends a
         // terminating null that is not sent: "ABC" gives a 4-byte buffer and 3 bytes written.
         Int32 dwCount;
         // How many characters are in the string?
         dwCount = szString.Length;
         // Assume that the printer is expecting ANSI text, and then convert
         // the string to ANSI text.
         pBytes = Marshal.StringToCoTaskMemAnsi(szString);
         // Send the converted ANSI string to the printer.
         bool success = SendBytesToPrinter(szPrinterName, pBytes, dwCount);
         // Releases the buffer allocated by StringToCoTaskMemAnsi.
         Marshal.FreeCoTaskMem(pBytes);
         return success;
      }
   }
}
