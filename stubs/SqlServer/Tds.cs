// Stand-in for SQL Server: TDS 7.4 packets, reply tokens and RPC parameter values.
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Text;

namespace SqlServer
{
    // Reads whole client messages and writes replies split into packets.
    class TdsStream
    {
        readonly Stream s;
        public int PacketSize = 4096;
        public TdsStream(Stream s) { this.s = s; }

        // Returns the payload of one message (null at end of stream), its type and the status of its first packet.
        public byte[] Read(out byte type, out byte status)
        {
            var ms = new MemoryStream(); var h = new byte[8];
            type = 0; status = 0; bool first = true;
            while (true)
            {
                if (!Fill(h)) return null;
                if (first) { type = h[0]; status = h[1]; first = false; }
                var b = new byte[((h[2] << 8) | h[3]) - 8];
                if (!Fill(b)) return null;
                ms.Write(b);
                if ((h[1] & 1) != 0) return ms.ToArray();
            }
        }

        bool Fill(byte[] b)
        {
            for (int o = 0, r; o < b.Length; o += r)
                if ((r = s.Read(b, o, b.Length - o)) <= 0) return false;
            return true;
        }

        public void Write(byte[] data)
        {
            int max = PacketSize - 8, o = 0; byte id = 1;
            do
            {
                int n = Math.Min(max, data.Length - o);
                // Every reply packet goes out as type 4 with SPID 51 in its header and a packet id
                // counting from 1 per message, whatever session it answers, where SQL Server puts
                // the session's own SPID there.
                s.Write(new byte[] { 4, (byte)(o + n >= data.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 51, id++, 0 });
                s.Write(data, o, n);
                o += n;
            } while (o < data.Length);
            s.Flush();
        }
    }

    // A result column: its name and the TDS type it goes back as.
    class Col
    {
        public string Name;
        public char Kind;   // I int, L bigint, D decimal, F float, T datetime, B bit, S nvarchar, M nvarchar(max)
        public byte Prec, Scale;
    }

    // Builds the token stream of one reply.
    class Reply
    {
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // SQL_Latin1_General_CP1_CI_AS
        static readonly DateTime Base = new DateTime(1900, 1, 1);
        readonly MemoryStream ms = new MemoryStream();
        readonly BinaryWriter w;
        long lastDone = -1;

        public Reply() { w = new BinaryWriter(ms); }

        void Ucs(string s) => w.Write(Encoding.Unicode.GetBytes(s));
        void BVarChar(string s) { w.Write((byte)s.Length); Ucs(s); }

        public void Done(byte token, int status, int cmd, long count)
        {
            w.Write(token);
            lastDone = ms.Position;
            w.Write((ushort)(status | 1)); w.Write((ushort)cmd); w.Write(count);
        }

        public bool EndsWithDone => lastDone == ms.Position - 12 && ms.GetBuffer()[lastDone - 1] == 0xFD;

        // The reply as bytes, with DONE_MORE cleared on its last DONE token.
        public byte[] ToArray()
        {
            var b = ms.ToArray();
            if (lastDone >= 0) b[lastDone] &= 0xFE;
            return b;
        }

        public void EnvChange(byte type, byte[] nv, byte[] ov)
        {
            w.Write((byte)0xE3); w.Write((ushort)(3 + nv.Length + ov.Length)); w.Write(type);
            w.Write((byte)nv.Length); w.Write(nv); w.Write((byte)ov.Length); w.Write(ov);
        }

        public void EnvDatabase(string nv, string ov)
        {
            w.Write((byte)0xE3); w.Write((ushort)(3 + 2 * (nv.Length + ov.Length))); w.Write((byte)1);
            BVarChar(nv); BVarChar(ov);
        }

        public void LoginAck()
        {
            const string name = "Microsoft SQL Server";
            w.Write((byte)0xAD); w.Write((ushort)(10 + 2 * name.Length)); w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0, 0, 4 }); BVarChar(name); w.Write(new byte[] { 16, 0, 0x10, 0 });
        }

        public void Error(int number, string msg)
        {
            if (msg.Length > 4000) msg = msg.Substring(0, 4000);
            const string server = "SQLSERVER";
            w.Write((byte)0xAA); w.Write((ushort)(14 + 2 * (msg.Length + server.Length)));
            w.Write(number); w.Write((byte)1); w.Write((byte)16);
            w.Write((ushort)msg.Length); Ucs(msg); BVarChar(server); w.Write((byte)0); w.Write(1);
        }

        public void ReturnStatus(int value) { w.Write((byte)0x79); w.Write(value); }

        static byte DecLen(byte prec) => (byte)(prec <= 9 ? 5 : prec <= 19 ? 9 : prec <= 28 ? 13 : 17);

        public void ColMetadata(List<Col> cols)
        {
            w.Write((byte)0x81); w.Write((ushort)cols.Count);
            foreach (var c in cols)
            {
                w.Write(0u); w.Write((ushort)1);
                switch (c.Kind)
                {
                    case 'I': w.Write((byte)0x26); w.Write((byte)4); break;
                    case 'L': w.Write((byte)0x26); w.Write((byte)8); break;
                    case 'B': w.Write((byte)0x68); w.Write((byte)1); break;
                    case 'F': w.Write((byte)0x6D); w.Write((byte)8); break;
                    case 'T': w.Write((byte)0x6F); w.Write((byte)8); break;
                    case 'D': w.Write((byte)0x6A); w.Write(DecLen(c.Prec)); w.Write(c.Prec); w.Write(c.Scale); break;
                    default: w.Write((byte)0xE7); w.Write((ushort)(c.Kind == 'M' ? 0xFFFF : 8000)); w.Write(Collation); break;
                }
                BVarChar(c.Name.Length > 128 ? c.Name.Substring(0, 128) : c.Name);
            }
        }

        public void Row(List<Col> cols, object[] row)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < cols.Count; i++)
            {
                var c = cols[i]; var v = row[i];
                // Datetimes before 1753 go out as NULL here; a real datetime column cannot hold
                // them at all.
                if (v is DateTime d && d.Year < 1753) v = null;
                if (v == null)
                {
                    if (c.Kind == 'S') w.Write((ushort)0xFFFF);
                    else if (c.Kind == 'M') w.Write(ulong.MaxValue);
                    else w.Write((byte)0);
                    continue;
                }
                switch (c.Kind)
                {
                    case 'I': w.Write((byte)4); w.Write(Convert.ToInt32(v)); break;
                    case 'L': w.Write((byte)8); w.Write(Convert.ToInt64(v)); break;
                    case 'B': w.Write((byte)1); w.Write((byte)((v is bool b ? b : Convert.ToInt64(v) != 0) ? 1 : 0)); break;
                    case 'F': w.Write((byte)8); w.Write(Convert.ToDouble(v)); break;
                    case 'T':
                        var t = (DateTime)v;
                        long ticks = (long)Math.Round(t.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0));
                        int days = (t.Date - Base).Days;
                        if (ticks >= 300L * 86400) { ticks = 0; days++; }
                        w.Write((byte)8); w.Write(days); w.Write((uint)ticks);
                        break;
                    case 'D':
                        var sd = SqlDecimal.ConvertToPrecScale(new SqlDecimal(Convert.ToDecimal(v)), c.Prec, c.Scale);
                        byte len = DecLen(c.Prec);
                        w.Write(len); w.Write((byte)(sd.IsPositive ? 1 : 0));
                        var data = sd.Data;
                        for (int k = 0; k < (len - 1) / 4; k++) w.Write(data[k]);
                        break;
                    case 'S':
                        var s = (string)v;
                        w.Write((ushort)(s.Length * 2)); Ucs(s);
                        break;
                    default:
                        var bytes = Encoding.Unicode.GetBytes((string)v);
                        w.Write((ulong)bytes.Length);
                        if (bytes.Length > 0) { w.Write(bytes.Length); w.Write(bytes); }
                        w.Write(0);
                        break;
                }
            }
        }
    }

    // Reads an RPC parameter's TYPE_INFO and value.
    static class TdsValue
    {
        static readonly Encoding Ansi;
        static TdsValue() { Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); Ansi = Encoding.GetEncoding(1252); }

        public static object Read(byte[] b, ref int p)
        {
            byte t = b[p++];
            int n;
            switch (t)
            {
                case 0x1F: return null;
                case 0x30: case 0x32: case 0x34: case 0x38: case 0x7F: case 0x3B: case 0x3E: case 0x3D:
                    return Fixed(t, b, ref p, t switch { 0x30 or 0x32 => 1, 0x34 => 2, 0x7F or 0x3E or 0x3D => 8, _ => 4 });
                case 0x26: case 0x68: case 0x6D: case 0x6F:
                    p++; n = b[p++];
                    return n == 0 ? null : Fixed(t, b, ref p, n);
                case 0x6A: case 0x6C:
                    p += 2; byte scale = b[p++]; n = b[p++];
                    if (n == 0) return null;
                    var m = new byte[16]; Array.Copy(b, p + 1, m, 0, n - 1);
                    var dec = new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), b[p] == 0, scale);
                    p += n;
                    return dec;
                case 0x28: case 0x29: case 0x2A: case 0x2B:
                    byte sc = t == 0x28 ? (byte)0 : b[p++]; n = b[p++];
                    if (n == 0) return null;
                    int tl = t == 0x28 ? 0 : t == 0x2B ? n - 5 : t == 0x2A ? n - 3 : n;
                    long units = 0;
                    for (int k = tl - 1; k >= 0; k--) units = units * 256 + b[p + k];
                    var time = TimeSpan.FromTicks(units * (long)Math.Pow(10, 7 - sc));
                    int days = t == 0x29 ? 0 : b[p + tl] | b[p + tl + 1] << 8 | b[p + tl + 2] << 16;
                    p += n;
                    return t == 0x29 ? time : new DateTime(1, 1, 1).AddDays(days) + time;
                case 0xA5: case 0xA7: case 0xAD: case 0xAF: case 0xE7: case 0xEF:
                    int max = BitConverter.ToUInt16(b, p); p += 2;
                    if (t != 0xA5 && t != 0xAD) p += 5;
                    byte[] raw;
                    if (max == 0xFFFF) raw = Plp(b, ref p);
                    else { n = BitConverter.ToUInt16(b, p); p += 2; raw = n == 0xFFFF ? null : b[p..(p + n)]; if (raw != null) p += n; }
                    return Text(t, raw);
                case 0x23: case 0x63:
                    p += 9;
                    n = BitConverter.ToInt32(b, p); p += 4;
                    if (n < 0) return null;
                    p += n;
                    return Text(t, b[(p - n)..p]);
                // Parameter types not listed, such as uniqueidentifier, throw
                // NotSupportedException here, where SQL Server accepts them.
                default: throw new NotSupportedException("Parameter type 0x" + t.ToString("X2") + " is not supported.");
            }
        }

        static object Text(byte t, byte[] raw) =>
            raw == null ? null : t is 0xE7 or 0xEF or 0x63 ? Encoding.Unicode.GetString(raw) : t is 0xA7 or 0xAF or 0x23 ? Ansi.GetString(raw) : raw;

        static byte[] Plp(byte[] b, ref int p)
        {
            ulong total = BitConverter.ToUInt64(b, p); p += 8;
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            for (int n; (n = BitConverter.ToInt32(b, p)) != 0; p += n) { p += 4; ms.Write(b, p, n); }
            p += 4;
            return ms.ToArray();
        }

        static object Fixed(byte t, byte[] b, ref int p, int n)
        {
            int at = p; p += n;
            switch (t)
            {
                case 0x32: case 0x68: return b[at] != 0;
                case 0x3B: case 0x3E: case 0x6D:
                    return n == 4 ? (double)BitConverter.ToSingle(b, at) : BitConverter.ToDouble(b, at);
                case 0x3D: case 0x6F:
                    if (n == 4) return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, at)).AddMinutes(BitConverter.ToUInt16(b, at + 2));
                    return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, at)).AddTicks((long)Math.Round(BitConverter.ToUInt32(b, at + 4) * (TimeSpan.TicksPerSecond / 300.0) / 10000) * 10000);
                default:
                    return n switch { 1 => (int)b[at], 2 => (int)BitConverter.ToInt16(b, at), 4 => BitConverter.ToInt32(b, at), _ => BitConverter.ToInt64(b, at) };
            }
        }
    }
}
