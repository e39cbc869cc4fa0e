// Stand-in for iTextSharp.text.pdf.qrcode (QRCodeWriter, ByteMatrix, EncodeHintType), handing the encoding on to ZXing.Net.
using System.Collections.Generic;

namespace iTextSharp.text.pdf.qrcode
{
    public sealed class EncodeHintType
    {
        private EncodeHintType() { }
    }

    // Cells are 0 for black and -1 (255) for white, as iTextSharp renders them.
    public sealed class ByteMatrix
    {
        private readonly sbyte[][] celdas;

        internal ByteMatrix(sbyte[][] celdas) { this.celdas = celdas; }

        public int GetHeight() { return celdas.Length; }
        public int GetWidth() { return celdas.Length == 0 ? 0 : celdas[0].Length; }
        public sbyte[][] GetArray() { return celdas; }
    }

    public sealed class QRCodeWriter
    {
        // EncodeHintType has no values here, so hints are necessarily empty.
        public ByteMatrix Encode(string contents, int width, int height, IDictionary<EncodeHintType, object> hints)
        {
            ZXing.Common.BitMatrix bits = new ZXing.QrCode.QRCodeWriter().encode(contents, ZXing.BarcodeFormat.QR_CODE, width, height);
            sbyte[][] celdas = new sbyte[bits.Height][];
            for (int y = 0; y < bits.Height; y++)
            {
                celdas[y] = new sbyte[bits.Width];
                for (int x = 0; x < bits.Width; x++) celdas[y][x] = bits[x, y] ? (sbyte)0 : (sbyte)-1;
            }
            return new ByteMatrix(celdas);
        }
    }
}
