// Stand-in for the Sfs2X data serializer: the binary wire form of SFSObject/SFSArray (types kept exactly) and their JSON dump.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
    internal static class SFSCodec
    {
        /// <summary>
        /// Unlike the SmartFox serializer, which writes big-endian values with 16-bit counts and
        /// string lengths and knows SHORT and LONG types, this writes BinaryWriter's little-endian
        /// values, 32-bit counts and length-prefixed strings with this stub's own type codes, so
        /// its bytes can only be read back by Decode, not by a real SmartFox peer.
        /// </summary>
        public static byte[] Encode(SFSObject obj)
        {
            using (var ms = new MemoryStream())
            using (var w = new BinaryWriter(ms, Encoding.UTF8))
            {
                WriteObject(w, obj);
                w.Flush();
                return ms.ToArray();
            }
        }

        public static SFSObject Decode(byte[] bytes)
        {
            using (var r = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8))
            {
                return ReadObject(r);
            }
        }

        private static void WriteObject(BinaryWriter w, ISFSObject value)
        {
            var obj = (SFSObject)value;
            int n = 0;
            foreach (var _ in obj.Entries) n++;
            w.Write(n);
            foreach (var e in obj.Entries)
            {
                w.Write(e.Key);
                Write(w, e.Value);
            }
        }

        private static void WriteArray(BinaryWriter w, ISFSArray value)
        {
            var arr = (SFSArray)value;
            w.Write(arr.Size());
            foreach (var e in arr.Elements) Write(w, e);
        }

        private static void Write(BinaryWriter w, SFSDataWrapper v)
        {
            w.Write((byte)v.Type);
            switch (v.Type)
            {
                case SFSDataType.NULL: break;
                case SFSDataType.BOOL: w.Write((bool)v.Data); break;
                case SFSDataType.BYTE: w.Write((byte)v.Data); break;
                case SFSDataType.INT: w.Write((int)v.Data); break;
                case SFSDataType.FLOAT: w.Write((float)v.Data); break;
                case SFSDataType.DOUBLE: w.Write((double)v.Data); break;
                case SFSDataType.UTF_STRING: w.Write((string)v.Data); break;
                case SFSDataType.BOOL_ARRAY:
                    var bools = (bool[])v.Data;
                    w.Write(bools.Length);
                    foreach (bool b in bools) w.Write(b);
                    break;
                case SFSDataType.BYTE_ARRAY:
                    var bytes = ((ByteArray)v.Data).Bytes;
                    w.Write(bytes.Length);
                    w.Write(bytes);
                    break;
                case SFSDataType.INT_ARRAY:
                    var ints = (int[])v.Data;
                    w.Write(ints.Length);
                    foreach (int i in ints) w.Write(i);
                    break;
                case SFSDataType.FLOAT_ARRAY:
                    var floats = (float[])v.Data;
                    w.Write(floats.Length);
                    foreach (float f in floats) w.Write(f);
                    break;
                case SFSDataType.SFS_ARRAY: WriteArray(w, (ISFSArray)v.Data); break;
                case SFSDataType.SFS_OBJECT: WriteObject(w, (ISFSObject)v.Data); break;
                default: throw new InvalidOperationException("Unknown data type " + v.Type);
            }
        }

        private static SFSObject ReadObject(BinaryReader r)
        {
            var obj = new SFSObject();
            int n = r.ReadInt32();
            for (int i = 0; i < n; i++)
            {
                string key = r.ReadString();
                obj.Put(key, Read(r));
            }
            return obj;
        }

        private static SFSArray ReadArray(BinaryReader r)
        {
            var arr = new SFSArray();
            int n = r.ReadInt32();
            for (int i = 0; i < n; i++) arr.Add(Read(r));
            return arr;
        }

        private static SFSDataWrapper Read(BinaryReader r)
        {
            var type = (SFSDataType)r.ReadByte();
            object data;
            switch (type)
            {
                case SFSDataType.NULL: data = null; break;
                case SFSDataType.BOOL: data = r.ReadBoolean(); break;
                case SFSDataType.BYTE: data = r.ReadByte(); break;
                case SFSDataType.INT: data = r.ReadInt32(); break;
                case SFSDataType.FLOAT: data = r.ReadSingle(); break;
                case SFSDataType.DOUBLE: data = r.ReadDouble(); break;
                case SFSDataType.UTF_STRING: data = r.ReadString(); break;
                case SFSDataType.BOOL_ARRAY:
                    var bools = new bool[r.ReadInt32()];
                    for (int i = 0; i < bools.Length; i++) bools[i] = r.ReadBoolean();
                    data = bools;
                    break;
                case SFSDataType.BYTE_ARRAY: data = new ByteArray(r.ReadBytes(r.ReadInt32())); break;
                case SFSDataType.INT_ARRAY:
                    var ints = new int[r.ReadInt32()];
                    for (int i = 0; i < ints.Length; i++) ints[i] = r.ReadInt32();
                    data = ints;
                    break;
                case SFSDataType.FLOAT_ARRAY:
                    var floats = new float[r.ReadInt32()];
                    for (int i = 0; i < floats.Length; i++) floats[i] = r.ReadSingle();
                    data = floats;
                    break;
                case SFSDataType.SFS_ARRAY: data = ReadArray(r); break;
                case SFSDataType.SFS_OBJECT: data = ReadObject(r); break;
                default: throw new InvalidDataException("Unknown data type " + type);
            }
            return new SFSDataWrapper(type, data);
        }

        public static string ToJson(SFSObject obj)
        {
            var sb = new StringBuilder();
            AppendObject(sb, obj);
            return sb.ToString();
        }

        public static string ToJson(SFSArray arr)
        {
            var sb = new StringBuilder();
            AppendArray(sb, arr);
            return sb.ToString();
        }

        private static void AppendObject(StringBuilder sb, ISFSObject value)
        {
            sb.Append('{');
            bool first = true;
            foreach (var e in ((SFSObject)value).Entries)
            {
                if (!first) sb.Append(',');
                first = false;
                AppendString(sb, e.Key);
                sb.Append(':');
                AppendValue(sb, e.Value);
            }
            sb.Append('}');
        }

        private static void AppendArray(StringBuilder sb, ISFSArray value)
        {
            sb.Append('[');
            bool first = true;
            foreach (var e in ((SFSArray)value).Elements)
            {
                if (!first) sb.Append(',');
                first = false;
                AppendValue(sb, e);
            }
            sb.Append(']');
        }

        private static void AppendValue(StringBuilder sb, SFSDataWrapper v)
        {
            switch (v.Type)
            {
                case SFSDataType.NULL: sb.Append("null"); break;
                case SFSDataType.BOOL: sb.Append((bool)v.Data ? "true" : "false"); break;
                case SFSDataType.BYTE: sb.Append((byte)v.Data); break;
                case SFSDataType.INT: sb.Append(((int)v.Data).ToString(CultureInfo.InvariantCulture)); break;
                case SFSDataType.FLOAT: AppendNumber(sb, (float)v.Data, ((float)v.Data).ToString("R", CultureInfo.InvariantCulture)); break;
                case SFSDataType.DOUBLE: AppendNumber(sb, (double)v.Data, ((double)v.Data).ToString("R", CultureInfo.InvariantCulture)); break;
                case SFSDataType.UTF_STRING: AppendString(sb, (string)v.Data); break;
                case SFSDataType.BOOL_ARRAY: AppendList(sb, (bool[])v.Data, b => b ? "true" : "false"); break;
                case SFSDataType.BYTE_ARRAY: AppendList(sb, ((ByteArray)v.Data).Bytes, b => b.ToString(CultureInfo.InvariantCulture)); break;
                case SFSDataType.INT_ARRAY: AppendList(sb, (int[])v.Data, i => i.ToString(CultureInfo.InvariantCulture)); break;
                case SFSDataType.FLOAT_ARRAY: AppendList(sb, (float[])v.Data, f => float.IsFinite(f) ? f.ToString("R", CultureInfo.InvariantCulture) : "null"); break;
                case SFSDataType.SFS_ARRAY: AppendArray(sb, (ISFSArray)v.Data); break;
                case SFSDataType.SFS_OBJECT: AppendObject(sb, (ISFSObject)v.Data); break;
            }
        }

        private static void AppendNumber(StringBuilder sb, double value, string text)
        {
            sb.Append(double.IsFinite(value) ? text : "null");
        }

        private static void AppendList<T>(StringBuilder sb, T[] items, Func<T, string> format)
        {
            sb.Append('[');
            for (int i = 0; i < items.Length; i++)
            {
                if (i > 0) sb.Append(',');
                sb.Append(format(items[i]));
            }
            sb.Append(']');
        }

        private static void AppendString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
