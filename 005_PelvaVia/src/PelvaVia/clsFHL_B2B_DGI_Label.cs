/*
 * Builds a SOAP disposition request from the DGI_ fields, sends it through
 * ConsumeCalranex_WS.ExecWebService, records the request and the response, and prints a thermal
 * label in ZPL. ConsumeWS drives the whole path. It loads the connection parameters and builds the
 * request, writes the request to a dated file and a database row, runs the 3B3 ROC generation,
 * calls the service, then stores the response and tries to print. Every database step sets the
 * inherited Sentencia and runs it, so the order of calls decides which values each statement sees.
 * ToZPL draws the label from the DGI_ properties, and each optional row appears only when its
 * value is non-blank.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using FENRADEX.Seguridad;

            
namespace PelvaVia
{
    /// <summary>
    /// Inherits its statement, result and XML storage members from clsFHL_LecturaXML. One instance
    /// carries one label through ConsumeWS.
    /// </summary>
    public class clsFHL_B2B_DGI_Label : clsFHL_LecturaXML
    {
        /// <summary>
        /// Log writer for the request XML and for failures while storing the response.
        /// </summary>
        clsFHL_Bitacora oLog = new clsFHL_Bitacora();

        #region Atributos
        private Int32 v_ID_B2B_DGI_Label;
        private String v_ID_Incidencia;
        private Int32 v_ID_OrdenEntradaDetalle;
        private DateTime v_DGI_FechaRegistro;
        private String v_DGI_LocationIdentifier;
        private String v_DGI_RMA_Disposition;
        private String v_DGI_RMAIdentifier;
        private String v_DGI_ProductIdentifier;
        private String v_DGI_SerialIdentifier;
        private String v_DGI_TAN;
        private String v_DGI_TANVersion;
        private String v_DGI_CountryOfOrigin;
        private String v_DGI_WayBill;
        private String v_DGI_ConditionCode;
        private String v_DGI_DiscrepancyCaseNumber;
        private String v_DGI_DualUseFlag;
        private String v_DGI_MiscellaneousFlag;
        private String v_DGI_DispositionInstruction;
        private String v_DGI_TransportationMode;
        private String v_DGI_SupplementalDispositionInstruction;
        private String v_DGI_SpecialDispositionInstruction;
        private String v_DGI_SpecialInstructionIndicator;
        private String v_DGI_FACaseNumber;
        private String v_DGI_FACustomerRequestedFlag;
        private String v_DGI_FALevelOfService;
        private String v_DGI_DefaultCOO;
        private Int32 v_ID_XML_Saliente;
        private Int32 v_ID_B2B_DGI_Label_WS_Call;
        private String v_Xsa_XML_ArchivoNombre;
        private String v_WS_Response;

        private String v_WayBill;
        /// <summary>
        /// Connection values; DGI_WS_User and DGI_WS_Password are copied into jConsume by
        /// configuraConsumoWebService.
        /// </summary>
        private String v_DGI_WS_URL;
        private String v_DGI_WS_User;
        private String v_DGI_WS_Password;
        #endregion Atributos

        #region Propiedades
        /// <summary>
        /// Raw reply text from jConsume.Consume, which guardaRespuestaXML writes to the response
        /// file.
        /// </summary>
        public String WS_Response
        {
            get { return v_WS_Response; }
            set { v_WS_Response = value; }
        }
        public String DGI_WS_URL
        {
            get { return v_DGI_WS_URL; }
            set { v_DGI_WS_URL = value; }
        }
        public String DGI_WS_User
        {
            get { return v_DGI_WS_User; }
            set { v_DGI_WS_User = value; }
        }
        public String DGI_WS_Password
        {
            get { return v_DGI_WS_Password; }
            set { v_DGI_WS_Password = value; }
        }
        public String Usuario
        {
            get { return v_Usuario; }
            set { v_Usuario = value; }
        }
        #endregion Propoeidades

        /// <summary>
        /// Fixes the inherited ID_XML_Tipo and ID_Estatus for every instance before any XML is
        /// stored.
        /// </summary>
        public clsFHL_B2B_DGI_Label()
        {
            ID_XML_Tipo = 2;
            ID_Estatus = 1;
        }

        /// <summary>
        /// Runs the full exchange and returns true once the response is stored. Each earlier step
        /// returns false on its own failure, and the later steps are then skipped. Label printing
        /// runs last and its exceptions are discarded, so a printing failure still yields true. On
        /// a false return the reason is in the inherited result members, set by generaResultado or
        /// by the failing step.
        /// </summary>
        public bool ConsumeWS()
        {
            bool bRegresa = false;

            // Must run first: it creates jConsume and fills xml_request, which the next four steps
            // read.
            configuraConsumoWebService();

            if (!guardaConsumoXML(xml_request))
                return false;
                        
            // Runs after guardaConsumoXML because it sends Xsa_XML_ArchivoNombre, which that
            // method sets.
            if (!guarda_FHL_B2B_DGI_Label_WS_Call(xml_request))
                return false;

            // Done before the service call, so a 3B3 ROC failure means the service is never
            // called.
            if (!genera_3B3_ROC())
                return false;            
            
            try
            {
                // An exception here becomes a message result and false. The request file and the
                // request row already written are kept.
                WS_Response = jConsume.Consume( xml_request );
            }
            catch (Exception oEx)
            {
                generaResultado((int)TiposDeResultado.Mensaje, "No se realizó la llamada al Web Service. " + oEx.Message);
                return bRegresa;
            }

            // A failure while storing the reply returns false, even though the service has already
            // answered.
            if (!guardaRespuestaXML())
                return bRegresa;

            try
            {
                // Any exception from the printer lookup, the data load or the print is swallowed
                // below. emiteEtiquetaDGI also returns quietly when no printer is set up.
                emiteEtiquetaDGI();
            }
            catch
            {
                //No se guarda la emisión de la etiqueta, el proceso debería haber terminado.
            }

            bRegresa = true;
            return bRegresa;
        }

        /// <summary>
        /// Prints one label: finds the printer for ID_Incidencia, reloads the label data, renders
        /// ZPL and sends it raw. When no printer is found it leaves a message result and returns
        /// without printing or throwing. When called directly, ID_Incidencia must not be null,
        /// because getPrinteName calls Replace on it.
        /// </summary>
        public void emiteEtiquetaDGI()
        {
            if (!getPrinteName())
                return;
                        
            cargaDatosEtiqueta();
            ToZPL();
                        
            // Sends a freshly rendered ToZPL string to the printer name that getPrinteName
            // trimmed.
            RawPrinterHelper.SendStringToPrinter(ID_ImpresoraTermicaEtiquetas, ToZPL());
        }

        private void cargaDatosEtiqueta()
        {
            Sentencia = "EXEC sp_FHL_B2B_DGI_Label_Emite " +
                        "@ID_B2B_DGI_Label = " + (ID_B2B_DGI_Label <= 0 ? "NULL" : ID_B2B_DGI_Label.ToString()) + "," +
                        "@ID_OrdenEntradaDetalle = " + (ID_OrdenEntradaDetalle <= 0 ? "NULL" : ID_OrdenEntradaDetalle.ToString());
            
            GeneraSet();
            asignaValores();
        }

        /// <summary>
        /// Looks up the thermal printer for the incident with option 3. Single quotes in
        /// ID_Incidencia are doubled, so a value like AB'1 is sent as 'AB''1'. Returns false with a
        /// message when the printer name is null, empty or only spaces; otherwise it keeps the name
        /// trimmed.
        /// </summary>
        private bool getPrinteName()
        {
            bool bRegresa = false;

            Sentencia = "EXEC sp_FHL_GestionParametro_ImpresoraTermica @opcion=3,@id_incidencia= '" + ID_Incidencia.Replace("'", "''") + "'";
            GeneraSet();
            asignaValores();

            // No line in this class assigns the printer name before this check, so it holds
            // whatever asignaValores or a caller left in it.
            if (ID_ImpresoraTermicaEtiquetas == null || ID_ImpresoraTermicaEtiquetas.Trim().Length == 0)
            {
                generaResultado((int)TiposDeResultado.Mensaje, "No está definida impresora alguna para la emisión de etiquetas.");
                return bRegresa;
            }

            ID_ImpresoraTermicaEtiquetas = ID_ImpresoraTermicaEtiquetas.Trim();

            bRegresa = true;
            return bRegresa;
        }

        /// <summary>
        /// Public backing field of ID_ImpresoraTermicaEtiquetas; both names reach the same value.
        /// </summary>
        public string v_ID_ImpresoraTermicaEtiquetas;
        public string ID_ImpresoraTermicaEtiquetas
        {
            get { return v_ID_ImpresoraTermicaEtiquetas; }
            set { v_ID_ImpresoraTermicaEtiquetas = value; }
        }

        /// <summary>
        /// Renders the label on a fresh encoder with ImpresoraPPP 203 and returns its text. A 3.75
        /// by 3.75 frame at offset 0.125 holds rows split by full-width rules at 0.525, 0.925,
        /// 1.325, 1.725, 2.125, 2.525, 3.025 and 3.375, with the first five rows 0.4 apart. The
        /// rules are drawn whether or not a row has data, so blank rows stay as empty bands and the
        /// layout never shifts.
        /// </summary>
        public string ToZPL()
        {
            clsFHL_ZPL_Codificador zpl = new clsFHL_ZPL_Codificador();
            zpl.ImpresoraPPP = 203;

            // Thickness passed to the frame and to every rule in this method.
            int IntLineWidthInDots = 3;

            zpl.XA();

            //Marco principal
            zpl.iFO(0.125, 0.125); //Posición global
            zpl.iGB(3.75, 3.75, IntLineWidthInDots);
            zpl.FS();

            //Renglón de encabezado PID
            zpl.iFO(0.166, 0.14);
            // Each heading is written twice, at x 0.166 and x 0.17, so the overlapping copies
            // print heavier than a single pass would.
            zpl.iA("0", "N", zpl.pt13);
            zpl.FD("PID");
            zpl.FS();

            zpl.iFO(0.17, 0.14);
            zpl.iA("0", "N", zpl.pt13);
            zpl.FD("PID");
            zpl.FS();

            // The PID heading, text and barcode are drawn unconditionally, unlike the rows below,
            // with the text in the smaller pt08 size under the heading.
            zpl.iFO(0.165, 0.365);
            zpl.iA("0", "N", zpl.pt08);
            zpl.FD(DGI_ProductIdentifier);
            zpl.FS();

            // Barcode of the same product ID, placed to the right starting at x 1.50 within the
            // row.
            zpl.iFO(1.50, 0.205);
            zpl.BY(2);
            zpl.iBC("N", 0.25, false, false, false, "N");
            zpl.FD(DGI_ProductIdentifier);
            zpl.FS();

            //X---------------   RENGLON 2  ------------------X
            zpl.iFO(0.125, 0.525);
            zpl.iGB(3.75, 0, IntLineWidthInDots);
            zpl.FS();

            // The serial row, like the RMA, MADE IN and TAN rows below, is written only when its
            // value has a non-space character; a value of only spaces is skipped.
            if (DGI_SerialIdentifier != null && DGI_SerialIdentifier.Trim().Length != 0)
            {
                //Renglón de encabezado SN
                zpl.iFO(0.166, 0.54);
                zpl.iA("0", "N", zpl.pt13);
                zpl.FD("SN");
                zpl.FS();

                zpl.iFO(0.17, 0.54);
                zpl.iA("0", "N", zpl.pt13);
                zpl.FD("SN");
                zpl.FS();

                zpl.iFO(0.165, 0.765);
                zpl.iA("0", "N", zpl.pt08);
                zpl.FD(DGI_SerialIdentifier);
                zpl.FS();

                zpl.iFO(1.50, 0.605);
                zpl.BY(2, 2.1m);
                zpl.iBC("N", 0.25, false, false, false, "N");
                zpl.FD(DGI_SerialIdentifier);
                zpl.FS();
            }
            //X---------------   RENGLON 3  ------------------X
            zpl.iFO(0.125, 0.925);
            zpl.iGB(3.75, 0, IntLineWidthInDots);
            zpl.FS();

            // The RMA row uses DGI_RMAIdentifier for both its text and its barcode.
            if (DGI_RMAIdentifier != null && DGI_RMAIdentifier.Trim().Length != 0)
            {
                //Renglón de encabezado RMA
                zpl.iFO(0.166, 0.94);
                zpl.iA("0", "N", zpl.pt13);
                zpl.FD("RMA");
                zpl.FS();

                zpl.iFO(0.17, 0.94);
                zpl.iA("0", "N", zpl.pt13);
                zpl.FD("RMA");
                zpl.FS();

                zpl.iFO(0.165, 1.165);
                zpl.iA("0", "N", zpl.pt08);
                zpl.FD(DGI_RMAIdentifier);
                zpl.FS();

                zpl.iFO(1.50, 1.005);
                zpl.BY(3, 2.2m);
                zpl.iBC("N", 0.25, false, false, false, "N");
                zpl.FD(DGI_RMAIdentifier);
                zpl.FS();
            }
            //X---------------   RENGLON 4  ------------------X
            zpl.iFO(0.125, 1.325);
            zpl.iGB(3.75, 0, IntLineWidthInDots);
            zpl.FS();

            // The MADE IN row prints and encodes DGI_CountryOfOrigin.
            if (DGI_CountryOfOrigin != null && DGI_CountryOfOrigin.Trim().Length != 0)
            {
                //Renglón de encabezado MADE IN
                zpl.iFO(0.166, 1.34);
                zpl.iA("0", "N", zpl.pt13);
                zpl.FD("MADE IN");
                zpl.FS();

                zpl.iFO(0.17, 1.34);
                zpl.iA("0", "N", zpl.pt13);
                zpl.FD("MADE IN");
                zpl.FS();

                zpl.iFO(0.165, 1.565);
                zpl.iA("0", "N", zpl.pt08);
                zpl.FD(DGI_CountryOfOrigin);
                zpl.FS();

                zpl.iFO(1.50, 1.405);
                zpl.BY(3, 2.3m);
                zpl.iBC("N", 0.25, false, false, false, "N");
                zpl.FD(DGI_CountryOfOrigin);
                zpl.FS();
            }
            //X---------------   RENGLON 5  ------------------X
            zpl.iFO(0.125, 1.725);
            zpl.iGB(3.75, 0, IntLineWidthInDots);
            zpl.FS();

            if (DGI_TAN != null && DGI_TAN.Trim().Length != 0)
            {
                //Renglón de encabezado TAN/VER
                zpl.iFO(0.166, 1.74);
                zpl.iA("0", "N", zpl.pt13);
                zpl.FD("TAN/VER");
                zpl.FS();

                zpl.iFO(0.17, 1.74);
                zpl.iA("0", "N", zpl.pt13);
                zpl.FD("TAN/VER");
                zpl.FS();

                zpl.iFO(0.165, 1.965);
                zpl.iA("0", "N", zpl.pt08);
                zpl.FD(DGI_TAN);
                zpl.FS();

                zpl.iFO(1.50, 1.805);
                zpl.BY(2, 2.4m);
                zpl.iBC("N", 0.25, false, false, false, "N");
                zpl.FD(DGI_TAN);
                zpl.FS();
            }
            //X---------------   RENGLON 6  ------------------X
            zpl.iFO(0.125, 2.125);
            zpl.iGB(3.75, 0, IntLineWidthInDots);
            zpl.FS();
                        
            // Reused for each heading in the lower area; every block assigns it before use.
            string sEncabezado = "";

            //Area divisor
            if (DGI_LocationIdentifier != null && DGI_LocationIdentifier.Trim().Length > 0)
            {
                //Texto de encabezado Received In
                sEncabezado = "Received In: ";
                // Left-column small text in font D. The location goes at y 2.18 and the
                // discrepancy case at y 2.365, each drawn in two passes at x 0.165 and 0.166.
                zpl.iWriteText(0.165, 2.18, "D", "N", zpl.pt05, sEncabezado + DGI_LocationIdentifier);
                zpl.iWriteText(0.166, 2.18, "D", "N", zpl.pt05, zpl.spaceStr(sEncabezado) + DGI_LocationIdentifier);
            }

            if (DGI_DiscrepancyCaseNumber != null && DGI_DiscrepancyCaseNumber.Trim().Length > 0)
            {
                //Texto de encabezado Case:
                sEncabezado = "Discrepancy Case: ";
                zpl.iFO(0.165, 2.365);
                zpl.iA("D", "N", zpl.pt05);
                zpl.FD(sEncabezado + DGI_DiscrepancyCaseNumber);
                zpl.FS();
                zpl.iFO(0.166, 2.365);
                zpl.iA("D", "N", zpl.pt05);
                zpl.FD(zpl.spaceStr(sEncabezado) + DGI_DiscrepancyCaseNumber);
                zpl.FS();
            }

            //Nuevo tamaño de caracter para escribir del lado derecho
            zpl.iCharWidth = 0.060;

            //Pkg Condition
            if (DGI_ConditionCode != null && DGI_ConditionCode.Trim().Length > 0)
            {
                //Texto de encabezado Pkg Condition:
                sEncabezado = "Pkg Condition: ";
                // iCharWidth was set to 0.060 just above and is not reset, so it holds for this
                // write and every later one in the method. The right-aligned text is anchored at x
                // 3.805, which is 0.07 inside the frame's right edge at 3.875 (0.125 + 3.75).
                zpl.iWriteText(3.805, 2.180, "D", "N", zpl.pt05, sEncabezado + DGI_ConditionCode, clsFHL_ZPL_Codificador.Align.Rigth);
                zpl.iWriteText(3.806, 2.180, "D", "N", zpl.pt05, zpl.spaceStr(sEncabezado) + DGI_ConditionCode, clsFHL_ZPL_Codificador.Align.Rigth);
            }

            //Dual Use
            if (DGI_DualUseFlag != null && DGI_DualUseFlag.Trim().Length > 0)
            {
                //Texto de encabezado Dual-Use
                sEncabezado = "Dual-Use: ";
                // Dual-use sits on the right at y 2.365, level with the discrepancy case on the
                // left, just as Pkg Condition sits level with the location at y 2.18.
                zpl.iWriteText(3.805, 2.365, "D", "N", zpl.pt05, sEncabezado + DGI_DualUseFlag, clsFHL_ZPL_Codificador.Align.Rigth);
                zpl.iWriteText(3.800, 2.365, "D", "N", zpl.pt05, zpl.spaceStr(sEncabezado) + DGI_DualUseFlag, clsFHL_ZPL_Codificador.Align.Rigth);
            }

            //X---------------   RENGLON 7  ------------------X
            zpl.iFO(0.125, 2.525);
            zpl.iGB(3.75, 0, IntLineWidthInDots);
            zpl.FS();

            // Transportation mode is right-aligned in pt08 just below the rule at 2.525.
            if (DGI_TransportationMode != null && DGI_TransportationMode.Trim().Length > 0)
            {
                //Renglón 7
                zpl.iWriteText(3.804, 2.550, "0", "N", zpl.pt08, DGI_TransportationMode, clsFHL_ZPL_Codificador.Align.Rigth);
                zpl.iWriteText(3.807, 2.550, "0", "N", zpl.pt08, DGI_TransportationMode, clsFHL_ZPL_Codificador.Align.Rigth);
            }

            //X---------------   RENGLON 8, 9 y 10  ------------------X
            if (DGI_DispositionInstruction != null && DGI_DispositionInstruction.Trim().Length > 0)
            {
                //Sin título (encabezado), justificado a la izquierda
                zpl.iWriteText(0.165, 2.660, "0", "N", zpl.pt08, DGI_DispositionInstruction);
                // The disposition, supplemental and special instructions have no heading and sit
                // 0.11 apart at y 2.66, 2.77 and 2.88 between the rules at 2.525 and 3.025. Each
                // present line keeps its fixed y even when an earlier one is absent.
                zpl.iWriteText(0.167, 2.660, "0", "N", zpl.pt08, DGI_DispositionInstruction);
            }

            if (DGI_SupplementalDispositionInstruction != null && DGI_SupplementalDispositionInstruction.Trim().Length > 0)
            {
                //Sin título (encabezado), justificado a la izquierda
                zpl.iWriteText(0.165, 2.770, "0", "N", zpl.pt08, DGI_SupplementalDispositionInstruction);
                zpl.iWriteText(0.167, 2.770, "0", "N", zpl.pt08, DGI_SupplementalDispositionInstruction);
            }

            if (DGI_SpecialDispositionInstruction != null && DGI_SpecialDispositionInstruction.Trim().Length > 0)
            {
                //Sin título (encabezado), justificado a la izquierda
                zpl.iWriteText(0.165, 2.880, "0", "N", zpl.pt08, DGI_SpecialDispositionInstruction);
                zpl.iWriteText(0.167, 2.880, "0", "N", zpl.pt08, DGI_SpecialDispositionInstruction);
            }

            //X---------------   RENGLON 11  ------------------X
            zpl.iFO(0.125, 3.025); 
            zpl.iGB(3.75, 0, IntLineWidthInDots);
            zpl.FS();

            //X---------------   RENGLON 12  ------------------X
            if (DGI_FACaseNumber != null && DGI_FACaseNumber.Trim().Length > 0)
            {
                //Renglón de encabezado 
                zpl.iFO(0.166, 3.040);
                // The FA heading appears only when there is an FA case number. The
                // customer-requested flag below has its own condition, so it can print without the
                // heading.
                zpl.iA("0", "N", zpl.pt13);
                zpl.FD("FA");
                zpl.FS();

                zpl.iFO(0.170, 3.040);
                zpl.iA("0", "N", zpl.pt13);
                zpl.FD("FA");
                zpl.FS();
            }

            if (DGI_FACustomerRequestedFlag != null && DGI_FACustomerRequestedFlag.Trim().Length > 0)
            {
                //Area divisor
                sEncabezado = "Customer Requested: ";
                // FA details start at x 0.605, right of the FA heading: customer requested at y
                // 3.08 and the case at y 3.24.
                zpl.iWriteText(0.605, 3.080, "D", "N", zpl.pt05, sEncabezado + DGI_FACustomerRequestedFlag);
                zpl.iWriteText(0.606, 3.080, "D", "N", zpl.pt05, zpl.spaceStr(sEncabezado) + DGI_FACustomerRequestedFlag);
            }

            if (DGI_FACaseNumber != null && DGI_FACaseNumber.Trim().Length > 0)
            {
                //Texto de encabezado 
                sEncabezado = "FA Case: ";
                zpl.iWriteText(0.605, 3.240, "D", "N", zpl.pt05, sEncabezado + DGI_FACaseNumber);
                zpl.iWriteText(0.606, 3.240, "D", "N", zpl.pt05, zpl.spaceStr(sEncabezado) + DGI_FACaseNumber);
            }

            // Level of service is printed in the heading size at x 2.900, on the right side of the
            // FA band.
            if (DGI_FALevelOfService != null && DGI_FALevelOfService.Trim().Length > 0)
            {
                //Renglón de encabezado 
                zpl.iFO(2.900, 3.100);
                zpl.iA("0", "N", zpl.pt13);
                zpl.FD(DGI_FALevelOfService);
                zpl.FS();

                zpl.iFO(2.900, 3.100);
                zpl.iA("0", "N", zpl.pt13);
                zpl.FD(DGI_FALevelOfService);
                zpl.FS();
            }
            //X---------------   RENGLON 13  ------------------X
            zpl.iFO(0.125, 3.375);
            // The bottom rule at 3.375 closes the FA band, and the space down to the frame edge at
            // 3.875 is left empty.
            zpl.iGB(3.75, 0, IntLineWidthInDots);
            zpl.FS();

            //X---------------   FIN  ------------------X

            zpl.XZ();

            // Nothing is cached, so each ToZPL call builds the full string again.
            return zpl.ToString();
        }

        public string ToZPL_Old()
        {
            clsFHL_ZPL_Codificador zpl = new clsFHL_ZPL_Codificador();
            zpl.ImpresoraPPP = 203;

            int IntLineWidthInDots = 3;

            zpl.XA();

            //Marco principal
            zpl.iFO(0.125, 0.125); //Posición global
            zpl.iGB(3.75, 3.75, IntLineWidthInDots);
            zpl.FS();

            //Renglón 1
            zpl.iFO(0.165, 0.165);
            zpl.iA("D", "N", 0.16, 0.075);
            zpl.FD("PID");
            zpl.FS();

            zpl.iFO(0.170, 0.165);
            zpl.iA("D", "N", 0.16, 0.075);
            zpl.FD("PID");
            zpl.FS();

            zpl.iFO(0.165, 0.365);
            zpl.iA("D", "N", 0.11, 0.05);
            zpl.FD(this.DGI_ProductIdentifier);
            zpl.FS();

            zpl.iFO(1.50, 0.205);
            zpl.BY(2);
            zpl.iBC("N", 0.25, false, false, false, "N");
            zpl.FD(this.DGI_ProductIdentifier);
            zpl.FS();

            //Renglón 2
            zpl.iFO(0.125, 0.525);
            zpl.iGB(3.15, 0, IntLineWidthInDots);
            zpl.FS();
            zpl.iFO(0.165, 0.565);
            zpl.iA("D", "N", 0.16, 0.075);
            zpl.FD("SN");
            zpl.FS();

            zpl.iFO(0.170, 0.565);
            zpl.iA("D", "N", 0.16, 0.075);
            zpl.FD("SN");
            zpl.FS();

            zpl.iFO(0.165, 0.765);
            zpl.iA("0", "N", 0.11, 0.05);
            zpl.FD(this.DGI_SerialIdentifier);
            zpl.FS();

            zpl.iFO(1.50, 0.605);
            zpl.BY(2, 2.1m);
            zpl.iBC("N", 0.25, false, false, false, "N");
            zpl.FD(this.DGI_SerialIdentifier);
            zpl.FS();

            //Renglón 3
            zpl.iFO(0.125, 0.925);
            zpl.iGB(3.15, 0, IntLineWidthInDots);
            zpl.FS();
            zpl.iFO(0.165, 0.965);
            zpl.iA("D", "N", 0.16, 0.075);
            zpl.FD("RMA");
            zpl.FS();

            zpl.iFO(0.170, 0.965);
            zpl.iA("D", "N", 0.16, 0.075);
            zpl.FD("RMA");
            zpl.FS();

            zpl.iFO(0.165, 1.165);
            zpl.iA("D", "N", 0.11, 0.05);
            zpl.FD(this.DGI_RMA_Disposition);
            zpl.FS();

            zpl.iFO(1.50, 1.005);
            zpl.BY(2, 2.2m);
            zpl.iBC("N", 0.25, false, false, false, "N");
            zpl.FD(this.DGI_ProductIdentifier);
            zpl.FS();

            //Renglón 4
            zpl.iFO(0.125, 1.325);
            zpl.iGB(3.15, 0, IntLineWidthInDots);
            zpl.FS();
            zpl.iFO(0.165, 1.365);
            zpl.iA("D", "N", 0.16, 0.075);
            zpl.FD("COUNTRY OF ORIGIN");
            zpl.FS();

            zpl.iFO(0.170, 1.365);
            zpl.iA("D", "N", 0.16, 0.075);
            zpl.FD("COUNTRY OF ORIGIN");
            zpl.FS();

            zpl.iFO(0.165, 1.565);
            zpl.iA("D", "N", 0.11, 0.05);
            zpl.FD(this.DGI_LocationIdentifier);
            zpl.FS();

            zpl.iFO(1.50, 1.405);
            zpl.BY(2, 2.3m);
            zpl.iBC("N", 0.25, false, false, false, "N");
            zpl.FD(this.DGI_ProductIdentifier);
            zpl.FS();

            //Renglón 5
            zpl.iFO(0.125, 1.725);
            zpl.iGB(3.15, 0, IntLineWidthInDots);
            zpl.FS();
            zpl.iFO(0.165, 1.765);
            zpl.iA("D", "N", 0.16, 0.075);
            zpl.FD("TAN/VER");
            zpl.FS();

            zpl.iFO(0.170, 1.765);
            zpl.iA("D", "N", 0.16, 0.075);
            zpl.FD("TAN/VER");
            zpl.FS();

            zpl.iFO(0.165, 1.965);
            zpl.iA("D", "N", 0.11, 0.05);
            zpl.FD(this.DGI_ProductIdentifier);
            zpl.FS();

            zpl.iFO(1.50, 1.805);
            zpl.BY(2, 2.4m);
            zpl.iBC("N", 0.25, false, false, false, "N");
            zpl.FD(DGI_WayBill);
            zpl.FS();

            //Renglón 6
            zpl.iFO(0.125, 2.125);
            zpl.iGB(3.15, 0, IntLineWidthInDots);
            zpl.FS();

            string sEncabezado = "";

            //Area divisor
            //Texto de encabezado Received In
            sEncabezado = "Received In: ";
            zpl.iWriteText(0.165, 2.180, "D", "N", 0.11, 0.05, sEncabezado + DGI_LocationIdentifier);
            zpl.iWriteText(0.170, 2.180, "D", "N", 0.11, 0.05, zpl.spaceStr(sEncabezado) + DGI_LocationIdentifier);

            //Texto de encabezado Case:
            sEncabezado = "Discrepancy Case: ";
            zpl.iFO(0.165, 2.365);
            zpl.iA("D", "N", 0.11, 0.05);
            zpl.FD(sEncabezado + DGI_DiscrepancyCaseNumber);
            zpl.FS();
            zpl.iFO(0.170, 2.365);
            zpl.iA("D", "N", 0.11, 0.05);
            zpl.FD(zpl.spaceStr(sEncabezado) + DGI_DiscrepancyCaseNumber);
            zpl.FS();

            //Nuevo tamaño de caracter para escribir del lado derecho
            zpl.iCharWidth = 0.065;

            //Texto de encabezado Pkg Condition:
            sEncabezado = "Pkg Condition: ";
            zpl.iWriteText(3.805, 2.180, "D", "N", 0.11, 0.05, sEncabezado + DGI_ConditionCode, clsFHL_ZPL_Codificador.Align.Rigth);
            zpl.iWriteText(3.800, 2.180, "D", "N", 0.11, 0.05, zpl.spaceStr(sEncabezado) + DGI_ConditionCode, clsFHL_ZPL_Codificador.Align.Rigth);

            //Texto de encabezado Dual-Use
            sEncabezado = "Dual-Use: ";
            zpl.iWriteText(3.805, 2.180, "D", "N", 0.11, 0.05, sEncabezado + "N", clsFHL_ZPL_Codificador.Align.Rigth);
            zpl.iWriteText(3.800, 2.180, "D", "N", 0.11, 0.05, zpl.spaceStr(sEncabezado) + "N", clsFHL_ZPL_Codificador.Align.Rigth);
            //Renglón 7
            zpl.iFO(0.125, 2.525);
            zpl.iGB(3.15, 0, IntLineWidthInDots);
            zpl.FS();

            //Renglón 11
            zpl.iFO(0.125, 3.025);
            zpl.iGB(3.15, 0, IntLineWidthInDots);
            zpl.FS();

            //Renglón 13
            zpl.iFO(0.125, 3.375);
            zpl.iGB(3.15, 0, IntLineWidthInDots);
            zpl.FS();

            //Fin
            zpl.XZ();

            return zpl.ToString();
        }

        /// <summary>
        /// Stores WS_Response three ways, in order: a file, then the inherited guardaXML using that
        /// file's path in ArchivoRuta, then almacena_XML_DGI_Label. Any failure logs a fixed text
        /// plus the current MensajeDeResultado and returns false, which makes ConsumeWS return
        /// false.
        /// </summary>
        private bool guardaRespuestaXML()
        {
            bool bRegresa = false;

            // The path is c:\TMP\Bitacora\FH_CALRANEX\ConsumoWS\ followed by year, month and day
            // folders and a name timed to the millisecond. A reply at 14:05:09.123, for example,
            // gets a name ending _140509_123.XML. DirectorySeparatorChar joins the parts.
            String xmlRuta = "c:" + System.IO.Path.DirectorySeparatorChar + "TMP" + System.IO.Path.DirectorySeparatorChar + "Bitacora" + System.IO.Path.DirectorySeparatorChar + "FH_CALRANEX" + System.IO.Path.DirectorySeparatorChar + "ConsumoWS" + System.IO.Path.DirectorySeparatorChar + System.DateTime.Now.ToString("yyyy") + System.IO.Path.DirectorySeparatorChar + System.DateTime.Now.ToString("MM") + System.IO.Path.DirectorySeparatorChar + System.DateTime.Now.ToString("dd") + System.IO.Path.DirectorySeparatorChar + "Response_" + System.DateTime.Now.ToString("yyyyMMdd_HHmmss_fff")  + ".XML";

            try
            {
                creaRuta(xmlRuta);
                // Opened in append mode, so two writes in the same millisecond share one file
                // instead of the second replacing the first.
                using (StreamWriter swXML = new StreamWriter(xmlRuta, true))
                {
                    swXML.WriteLine(WS_Response);
                    swXML.Close();
                }
            }
            catch
            {
                oLog.Escribe("No se pudo guardar el XML entrante de respuesta de comsumo del WS DGI Etiqueta.");
                oLog.Escribe(this.MensajeDeResultado);
                return bRegresa;
            }

            // Set only after the write succeeds, so guardaXML reads the file just written.
            ArchivoRuta = xmlRuta;

            if (!guardaXML()) {
                oLog.Escribe("No se pudo guardar el XML entrante de respuesta de comsumo del WS DGI Etiqueta.");
                oLog.Escribe(this.MensajeDeResultado);
                return bRegresa;
            }

            if (!almacena_XML_DGI_Label()) {
                oLog.Escribe("No se pudo guardar el XML entrante de respuesta de comsumo del WS DGI Etiqueta en la tabla correspondiente.");
                oLog.Escribe(this.MensajeDeResultado);
                return bRegresa;
            }

            // asignaValores runs once the label row is stored, as after the other statements in
            // this class.
            asignaValores();
            bRegresa = true;
            return bRegresa;
        }

        /// <summary>
        /// Creates the folder chain of a file path. Directory.CreateDirectory makes every missing
        /// level, so a new day gets its year, month and day folders in one call.
        /// </summary>
        private static void creaRuta(string ruta)
        {
            if (!Directory.Exists(Path.GetDirectoryName(ruta)))
            {
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(ruta));
            }
        }

        /// <summary>
        /// Sent to sp_FHL_B2B_DGI_Label_Almacena, where zero or less becomes NULL.
        /// </summary>
        public Int32 ID_XML_Saliente
        {
            get { return v_ID_XML_Saliente; }
            set { v_ID_XML_Saliente = value; }
        }

        /// <summary>
        /// Sent with the label row, where zero or less becomes NULL.
        /// </summary>
        public Int32 ID_B2B_DGI_Label_WS_Call
        {
            get { return v_ID_B2B_DGI_Label_WS_Call; }
            set { v_ID_B2B_DGI_Label_WS_Call = value; }
        }

        /// <summary>
        /// File name of the request file, without folders. guardaConsumoXML sets it, and it is sent
        /// with the request row.
        /// </summary>
        public String Xsa_XML_ArchivoNombre
        {
            get { return v_Xsa_XML_ArchivoNombre; }
            set { v_Xsa_XML_ArchivoNombre = value; }
        }

        /// <summary>
        /// Writes the request XML to a Request_ file under the same dated folder scheme as the
        /// response file. The file name goes into Xsa_XML_ArchivoNombre before the write, so it is
        /// set even when the write fails. A failure becomes a message result carrying the exception
        /// text, and the method returns false.
        /// </summary>
        private Boolean guardaConsumoXML(String xml)
        {
            String xmlRuta = "c:" + System.IO.Path.DirectorySeparatorChar + "TMP" + System.IO.Path.DirectorySeparatorChar + "Bitacora" + System.IO.Path.DirectorySeparatorChar + "FH_CALRANEX" + System.IO.Path.DirectorySeparatorChar + "ConsumoWS" + System.IO.Path.DirectorySeparatorChar + System.DateTime.Now.ToString("yyyy") + System.IO.Path.DirectorySeparatorChar + System.DateTime.Now.ToString("MM") + System.IO.Path.DirectorySeparatorChar + System.DateTime.Now.ToString("dd") + System.IO.Path.DirectorySeparatorChar + "Request_" + System.DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".XML";

            Xsa_XML_ArchivoNombre = Path.GetFileName(xmlRuta);

            try
            {
                creaRuta(xmlRuta);
                using (StreamWriter swXML = new StreamWriter(xmlRuta, true))
                {
                    swXML.WriteLine(xml);
                    swXML.Close();
                }
            }
            catch (Exception oEx)
            {
                generaResultado((int)TiposDeResultado.Mensaje, oEx.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Service client, created anew by each configuraConsumoWebService call; it is null until
        /// ConsumeWS first runs.
        /// </summary>
        private ConsumeCalranex_WS.ExecWebService jConsume;

        /// <summary>
        /// Stores the outgoing request through sp_FHL_B2B_DGI_Label_WS_Call_Almacena, with
        /// ARITHABORT set on in the same batch. The XML is trimmed and its single quotes doubled. A
        /// null or blank XML or file name is sent as NULL, as is a user ID of zero or less.
        /// asignaValores runs only when ExecConResultadoStd succeeds.
        /// </summary>
        private bool guarda_FHL_B2B_DGI_Label_WS_Call( string xml_request)
        {

            Sentencia =
                       "SET ARITHABORT ON;EXEC sp_FHL_B2B_DGI_Label_WS_Call_Almacena " +
                            "@ID_PersonaUsuario = " + (this.ID_PersonaUsuario <= 0 ? "NULL" : this.ID_PersonaUsuario.ToString()) + "" +
                            ",@XML = " + ((xml_request == null || xml_request.Trim().Length == 0) ? "NULL" : "'" + xml_request.Trim().Replace("'", "''") + "'") + "" +
                            ",@Xsa_XML_ArchivoNombre = " + ((Xsa_XML_ArchivoNombre == null || Xsa_XML_ArchivoNombre.Trim().Length == 0) ? "NULL" : "'" + Xsa_XML_ArchivoNombre.Trim().Replace("'", "''") + "'");

            if (ExecConResultadoStd())
            {
                asignaValores();
                return true;
            }
            else
                return false;
        }



        public Boolean almacena_XML_DGI_Label()
        {
             Sentencia = 
                       "SET ARITHABORT ON;EXEC sp_FHL_B2B_DGI_Label_Almacena " +
                            "@ID_XML_Entrante = " + (this.ID_XML_Entrante <= 0 ? "NULL" : this.ID_XML_Entrante.ToString()) + "" +
                            ",@ID_PersonaUsuario = " + (this.ID_PersonaUsuario <= 0 ? "NULL" : this.ID_PersonaUsuario.ToString()) + "" +
                            ",@ID_Incidencia = " + ((this.ID_Incidencia == null || this.ID_Incidencia.Trim().Length <= 0) ? "NULL" : "'" + this.ID_Incidencia.Replace("'", "''") + "'") + "" +
                            ",@ID_OrdenEntradaDetalle = " + (this.ID_OrdenEntradaDetalle <= 0 ? "NULL" : this.ID_OrdenEntradaDetalle.ToString()) + "" +
                            ",@ID_XML_Saliente = " + (this.ID_XML_Saliente <= 0 ? "NULL" : this.ID_XML_Saliente.ToString()) + "" +
                            ",@ID_B2B_DGI_Label_WS_Call = " + (this.ID_B2B_DGI_Label_WS_Call <= 0 ? "NULL" : this.ID_B2B_DGI_Label_WS_Call.ToString());                    

            return ExecConResultadoStd();
        }

        #region Datos de ENTRADA para GUARDAR
        private String v_Usuario;
        #endregion

        #region Propiedades
        public Int32 ID_B2B_DGI_Label
        {
            get { return v_ID_B2B_DGI_Label; }
            set { v_ID_B2B_DGI_Label = value; }
        }
        /// <summary>
        /// Setting the incident also overwrites DGI_WayBill with the same value, so the WayBill
        /// element in the request carries the incident. A direct set of DGI_WayBill lasts only
        /// until the incident is set again, which validaVariables does.
        /// </summary>
        public String ID_Incidencia
        {
            get { return v_ID_Incidencia; }
            set 
            {
                v_ID_Incidencia = value;
                this.DGI_WayBill = value;
            }
        }
        public Int32 ID_OrdenEntradaDetalle
        {
            get { return v_ID_OrdenEntradaDetalle; }
            set { v_ID_OrdenEntradaDetalle = value; }
        }
        public DateTime DGI_FechaRegistro
        {
            get { return v_DGI_FechaRegistro; }
            set { v_DGI_FechaRegistro = value; }
        }
        public String DGI_LocationIdentifier
        {
            get { return v_DGI_LocationIdentifier; }
            set { v_DGI_LocationIdentifier = value; }
        }
        public String DGI_RMA_Disposition
        {
            get { return v_DGI_RMA_Disposition; }
            set { v_DGI_RMA_Disposition = value; }
        }
        public String DGI_RMAIdentifier
        {
            get { return v_DGI_RMAIdentifier; }
            set { v_DGI_RMAIdentifier = value; }
        }
        public String DGI_ProductIdentifier
        {
            get { return v_DGI_ProductIdentifier; }
            set { v_DGI_ProductIdentifier = value; }
        }
        public String DGI_SerialIdentifier
        {
            get { return v_DGI_SerialIdentifier; }
            set { v_DGI_SerialIdentifier = value; }
        }
        public String DGI_TAN
        {
            get { return v_DGI_TAN; }
            set { v_DGI_TAN = value; }
        }
        public String DGI_TANVersion
        {
            get { return v_DGI_TANVersion; }
            set { v_DGI_TANVersion = value; }
        }
        public String DGI_CountryOfOrigin
        {
            get { return v_DGI_CountryOfOrigin; }
            set { v_DGI_CountryOfOrigin = value; }
        }
        public String DGI_WayBill
        {
            get { return v_DGI_WayBill; }
            set { v_DGI_WayBill = value; }
        }
        public String DGI_ConditionCode
        {
            get { return v_DGI_ConditionCode; }
            set { v_DGI_ConditionCode = value; }
        }
        public String DGI_DiscrepancyCaseNumber
        {
            get { return v_DGI_DiscrepancyCaseNumber; }
            set { v_DGI_DiscrepancyCaseNumber = value; }
        }
        public String DGI_DualUseFlag
        {
            get { return v_DGI_DualUseFlag; }
            set { v_DGI_DualUseFlag = value; }
        }
        public String DGI_MiscellaneousFlag
        {
            get { return v_DGI_MiscellaneousFlag; }
            set { v_DGI_MiscellaneousFlag = value; }
        }
        public String DGI_DispositionInstruction
        {
            get { return v_DGI_DispositionInstruction; }
            set { v_DGI_DispositionInstruction = value; }
        }
        public String DGI_TransportationMode
        {
            get { return v_DGI_TransportationMode; }
            set { v_DGI_TransportationMode = value; }
        }
        public String DGI_SupplementalDispositionInstruction
        {
            get { return v_DGI_SupplementalDispositionInstruction; }
            set { v_DGI_SupplementalDispositionInstruction = value; }
        }
        public String DGI_SpecialDispositionInstruction
        {
            get { return v_DGI_SpecialDispositionInstruction; }
            set { v_DGI_SpecialDispositionInstruction = value; }
        }
        public String DGI_SpecialInstructionIndicator
        {
            get { return v_DGI_SpecialInstructionIndicator; }
            set { v_DGI_SpecialInstructionIndicator = value; }
        }
        public String DGI_FACaseNumber
        {
            get { return v_DGI_FACaseNumber; }
            set { v_DGI_FACaseNumber = value; }
        }
        public String DGI_FACustomerRequestedFlag
        {
            get { return v_DGI_FACustomerRequestedFlag; }
            set { v_DGI_FACustomerRequestedFlag = value; }
        }
        public String DGI_FALevelOfService
        {
            get { return v_DGI_FALevelOfService; }
            set { v_DGI_FALevelOfService = value; }
        }
        public String DGI_DefaultCOO
        {
            get { return v_DGI_DefaultCOO; }
            set { v_DGI_DefaultCOO = value; }
        }
        #endregion

        #region Atributos de SALIDA
        String Notas;
        int iPos;
        int iPosx;
        String xmlNotas;
        String EtiquetaZLP;
        #endregion

        /// <summary>
        /// Request text built by configuraConsumoWebService and read by the save, store and call
        /// steps of ConsumeWS.
        /// </summary>
        private String xml_request;

        /// <summary>
        /// Prepares the call by creating a new client, loading the parameters and building the
        /// request. The parameter query runs before the copy because the copy reads DGI_WS_User and
        /// DGI_WS_Password as they stand afterward.
        /// </summary>
        private void configuraConsumoWebService()
        {
            jConsume = new ConsumeCalranex_WS.ExecWebService();

            obtieneDatosDeConexion();

            // The URL comes from the UrlDGICalranex application setting; a missing setting leaves
            // it null.
            jConsume.URL = System.Configuration.ConfigurationManager.AppSettings["UrlDGICalranex"];
            jConsume.Usuario = DGI_WS_User;
            jConsume.Password = DGI_WS_Password;
            
            xml_request = generaRequest();
        }

        /// <summary>
        /// Runs sp_FHL_DGI_WebService_Parametros with no arguments and passes the result to
        /// asignaValores.
        /// </summary>
        private void obtieneDatosDeConexion()
        {
            Sentencia = "EXEC sp_FHL_DGI_WebService_Parametros";
            GeneraSet();
            asignaValores();
        }

        /// <summary>
        /// Builds a SOAP 1.2 envelope with one DispositionRequest holding the location, the RMA
        /// disposition and a single LineItem of RMA, product, serial, condition and waybill.
        /// validaVariables runs first, so a null value becomes an empty element such as
        /// &lt;SerialIdentifier&gt;&lt;/SerialIdentifier&gt;. The spaces inside the literal pieces
        /// stay in the text. The full request is logged before it is returned.
        /// </summary>
        private string generaRequest()
        {
            validaVariables();

            string sxml_request = "" +
                     "<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\" " +
                     "xmlns:urn=\"urn:PegaRULES:SOAP:DRDServicePackage:Services\">" +
                     "<soap:Header/>" +
                     "<soap:Body>" +
                     "   <urn:DispositionRequest>" +
                     "      <LocationIdentifier>" + DGI_LocationIdentifier + "</LocationIdentifier>" +
                     "      <RMA-Disposition>" + DGI_RMA_Disposition + "</RMA-Disposition>" +
                     "      <LineItem>" +
                     "         <RMAIdentifier>" + DGI_RMAIdentifier + "</RMAIdentifier>" +
                     "         <ProductIdentifier>" + DGI_ProductIdentifier + "</ProductIdentifier>" +
                     "         <SerialIdentifier>" + DGI_SerialIdentifier + "</SerialIdentifier>" +
                     "         <ConditionCode>" + DGI_ConditionCode + "</ConditionCode>" +
                     "         <WayBill>" + DGI_WayBill + "</WayBill>" +
                     "      </LineItem>" +
                     "   </urn:DispositionRequest>" +
                     "</soap:Body>" +
                     "</soap:Envelope>";

            oLog.Escribe("XML Request");
            oLog.Escribe(sxml_request);

            return sxml_request;
        }

        /// <summary>
        /// Trims the six request fields and the incident in place, turning null into empty text;
        /// other DGI_ fields are left as they are. Because the properties themselves change, the
        /// label and the stored rows later see the trimmed values. Setting ID_Incidencia also
        /// resets DGI_WayBill to the trimmed incident.
        /// </summary>
        private void validaVariables()
        {
            DGI_LocationIdentifier = DGI_LocationIdentifier == null ? "" : DGI_LocationIdentifier.Trim();
            DGI_RMA_Disposition = DGI_RMA_Disposition == null ? "" : DGI_RMA_Disposition.Trim();
            DGI_RMAIdentifier = DGI_RMAIdentifier == null ? "" : DGI_RMAIdentifier.Trim();
            DGI_ProductIdentifier = DGI_ProductIdentifier == null ? "" : DGI_ProductIdentifier.Trim();
            DGI_SerialIdentifier = DGI_SerialIdentifier == null ? "" : DGI_SerialIdentifier.Trim();
            DGI_ConditionCode = DGI_ConditionCode == null ? "" : DGI_ConditionCode.Trim();
            ID_Incidencia = ID_Incidencia == null ? "" : ID_Incidencia.Trim();
        }

        /// <summary>
        /// Hands the database, incident and RMA identifier to a clsFHL_B2B_3B3_ROC and runs its
        /// genera. On failure, that object's MensajeDeResultado and Resultado are copied onto this
        /// one, so the caller of ConsumeWS reads the reason from here.
        /// </summary>
        private bool genera_3B3_ROC()
        {
            bool bRegresa = false;

            clsDGI_Lectora.clsFHL_B2B_3B3_ROC o3B3_ROC = new clsDGI_Lectora.clsFHL_B2B_3B3_ROC();
            o3B3_ROC.BaseDeDatos = this.BaseDeDatos;
            o3B3_ROC.ID_Incidencia = this.ID_Incidencia;
            o3B3_ROC.RMA = DGI_RMAIdentifier;

            if (o3B3_ROC.genera())
            {
                bRegresa = true;
            }
            else {
                bRegresa = false;
                
                this.MensajeDeResultado = o3B3_ROC.MensajeDeResultado;
                this.Resultado = o3B3_ROC.Resultado;
            }            

            return bRegresa;
        }
    }
}
