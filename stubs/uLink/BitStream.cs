// Stands in for uLink's BitStream (a byte serializer with typed Write/Read, optional type checks) and BitStreamCodec
// (user codecs for own classes). Values are kept little-endian in a byte list; in type-safe mode each value is preceded
// by a one-byte type code that Read checks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace uLink
{
    /// <summary>
    /// Write&lt;T&gt; and WriteObject lead into WriteValue, which tries a codec registered in
    /// BitStreamCodec first, then an enum as its underlying integer, then the fixed-size primitive,
    /// Unity and network types. After those come strings and arrays (an int length, -1 for null),
    /// nested BitStreams (their type-safe flag, a length, then their bytes) and other classes or
    /// structs as their public non-readonly instance fields, with classes led by a 0/1 null byte.
    /// ReadValue checks the same cases, so a value reads back only with the type it was written as.
    /// Reads move one cursor forward through the byte list, and Take throws EndOfStreamException on
    /// a negative count or one past the end. In type-safe mode a code byte goes before each
    /// top-level value, array element and field, but not before the floats and ints inside vectors,
    /// colours and network ids.
    /// </summary>
    public class BitStream
    {
        readonly List<byte> data;
        int readPos;

        public bool isTypeSafe { get; private set; }

        public BitStream(bool isTypeSafe) : this(0, isTypeSafe) { }
        public BitStream(int capacity, bool isTypeSafe) { data = new List<byte>(Math.Max(capacity, 0)); this.isTypeSafe = isTypeSafe; }
        public BitStream(byte[] bytes, bool isTypeSafe) { data = new List<byte>(bytes ?? new byte[0]); this.isTypeSafe = isTypeSafe; }

        public int bytesRemaining { get { return data.Count - readPos; } }
        public byte[] GetDataByteArray() { return data.ToArray(); }
        public byte[] GetRemainingBytes() { return data.GetRange(readPos, data.Count - readPos).ToArray(); }
        public BitStream GetRemainingBitStream() { return new BitStream(GetRemainingBytes(), isTypeSafe); }
        public override string ToString() { return "BitStream (" + data.Count + " bytes, " + bytesRemaining + " unread)"; }

        public void Write<T>(T value, params object[] codecOptions) { WriteObject(typeof(T), value, codecOptions); }
        public T Read<T>(params object[] codecOptions) { return (T)ReadObject(typeof(T), codecOptions); }

        public string ReadString() { return Read<string>(); }
        public uint ReadUInt32() { return Read<uint>(); }

        // Writes a value of the given declared type (the runtime type is used when the declared one is object).
        public void WriteObject(Type type, object value, params object[] codecOptions)
        {
            if (type == typeof(object)) type = value?.GetType() ?? typeof(string);
            if (isTypeSafe) Put(TypeCode(type));
            WriteValue(type, value, codecOptions);
        }

        public object ReadObject(Type type, params object[] codecOptions)
        {
            if (isTypeSafe)
            {
                byte code = Take(1)[0];
                if (code != TypeCode(type))
                    throw new InvalidDataException("BitStream: expected " + type.Name + " but the stream holds another type (code " + code + ").");
            }
            return ReadValue(type, codecOptions);
        }

        void WriteValue(Type type, object value, object[] codecOptions)
        {
            if (BitStreamCodec.Find(type, out BitStreamCodec.Entry codec)) { codec.serializer(this, value, codecOptions); return; }
            if (type.IsEnum) { WriteValue(Enum.GetUnderlyingType(type), Convert.ChangeType(value, Enum.GetUnderlyingType(type)), codecOptions); return; }
            switch (value)
            {
                case bool b: Put((byte)(b ? 1 : 0)); return;
                case byte b: Put(b); return;
                case sbyte b: Put((byte)b); return;
                case char c: Put(BitConverter.GetBytes((ushort)c)); return;
                case short s: Put(BitConverter.GetBytes(s)); return;
                case ushort s: Put(BitConverter.GetBytes(s)); return;
                case int i: Put(BitConverter.GetBytes(i)); return;
                case uint i: Put(BitConverter.GetBytes(i)); return;
                case long l: Put(BitConverter.GetBytes(l)); return;
                case ulong l: Put(BitConverter.GetBytes(l)); return;
                case float f: Put(BitConverter.GetBytes(f)); return;
                case double d: Put(BitConverter.GetBytes(d)); return;
                case decimal m: foreach (int part in decimal.GetBits(m)) Put(BitConverter.GetBytes(part)); return;
                case Vector2 v: WriteValue(typeof(float), v.x, null); WriteValue(typeof(float), v.y, null); return;
                case Vector3 v: WriteValue(typeof(float), v.x, null); WriteValue(typeof(float), v.y, null); WriteValue(typeof(float), v.z, null); return;
                case Vector4 v: foreach (float f in new[] { v.x, v.y, v.z, v.w }) WriteValue(typeof(float), f, null); return;
                case Quaternion q: foreach (float f in new[] { q.x, q.y, q.z, q.w }) WriteValue(typeof(float), f, null); return;
                case Color c: foreach (float f in new[] { c.r, c.g, c.b, c.a }) WriteValue(typeof(float), f, null); return;
                case NetworkViewID v: WriteValue(typeof(int), v.value, null); WriteValue(typeof(int), v.ownerPlayer.id, null); return;
                case NetworkPlayer p: WriteValue(typeof(int), p.id, null); return;
                case NetworkGroup g: WriteValue(typeof(int), g.id, null); return;
            }
            if (type == typeof(string))
            {
                if (value == null) { WriteValue(typeof(int), -1, null); return; }
                byte[] bytes = Encoding.UTF8.GetBytes((string)value);
                WriteValue(typeof(int), bytes.Length, null);
                Put(bytes);
                return;
            }
            if (type == typeof(BitStream))
            {
                byte[] bytes = ((BitStream)value)?.GetDataByteArray() ?? new byte[0];
                WriteValue(typeof(bool), ((BitStream)value)?.isTypeSafe ?? false, null);
                WriteValue(typeof(int), bytes.Length, null);
                Put(bytes);
                return;
            }
            if (type.IsArray)
            {
                var array = (Array)value;
                WriteValue(typeof(int), array == null ? -1 : array.Length, null);
                if (array != null) foreach (object item in array) WriteObject(type.GetElementType(), item, codecOptions);
                return;
            }
            if (type.IsPrimitive || type == typeof(object)) throw new NotSupportedException("BitStream cannot write " + type.Name);
            // A plain class or struct without a codec: its public fields in declaration order, as uLink's reflection codec does.
            if (!type.IsValueType) { Put((byte)(value == null ? 0 : 1)); if (value == null) return; }
            foreach (FieldInfo f in PublicFields(type)) WriteObject(f.FieldType, f.GetValue(value), codecOptions);
        }

        object ReadValue(Type type, object[] codecOptions)
        {
            if (BitStreamCodec.Find(type, out BitStreamCodec.Entry codec)) return codec.deserializer(this, codecOptions);
            if (type.IsEnum) return Enum.ToObject(type, ReadValue(Enum.GetUnderlyingType(type), codecOptions));
            if (type == typeof(bool)) return Take(1)[0] != 0;
            if (type == typeof(byte)) return Take(1)[0];
            if (type == typeof(sbyte)) return (sbyte)Take(1)[0];
            if (type == typeof(char)) return (char)BitConverter.ToUInt16(Take(2), 0);
            if (type == typeof(short)) return BitConverter.ToInt16(Take(2), 0);
            if (type == typeof(ushort)) return BitConverter.ToUInt16(Take(2), 0);
            if (type == typeof(int)) return BitConverter.ToInt32(Take(4), 0);
            if (type == typeof(uint)) return BitConverter.ToUInt32(Take(4), 0);
            if (type == typeof(long)) return BitConverter.ToInt64(Take(8), 0);
            if (type == typeof(ulong)) return BitConverter.ToUInt64(Take(8), 0);
            if (type == typeof(float)) return BitConverter.ToSingle(Take(4), 0);
            if (type == typeof(double)) return BitConverter.ToDouble(Take(8), 0);
            if (type == typeof(decimal)) return new decimal(new[] { ReadInt(), ReadInt(), ReadInt(), ReadInt() });
            if (type == typeof(Vector2)) return new Vector2(ReadFloat(), ReadFloat());
            if (type == typeof(Vector3)) return new Vector3(ReadFloat(), ReadFloat(), ReadFloat());
            if (type == typeof(Vector4)) return new Vector4(ReadFloat(), ReadFloat(), ReadFloat(), ReadFloat());
            if (type == typeof(Quaternion)) return new Quaternion(ReadFloat(), ReadFloat(), ReadFloat(), ReadFloat());
            if (type == typeof(Color)) return new Color(ReadFloat(), ReadFloat(), ReadFloat(), ReadFloat());
            if (type == typeof(NetworkViewID)) { int id = ReadInt(); return new NetworkViewID(id, new NetworkPlayer(ReadInt())); }
            if (type == typeof(NetworkPlayer)) return new NetworkPlayer(ReadInt());
            if (type == typeof(NetworkGroup)) return new NetworkGroup(ReadInt());
            if (type == typeof(string))
            {
                int length = ReadInt();
                return length < 0 ? null : Encoding.UTF8.GetString(Take(length));
            }
            if (type == typeof(BitStream))
            {
                bool typeSafe = (bool)ReadValue(typeof(bool), null);
                return new BitStream(Take(ReadInt()), typeSafe);
            }
            if (type.IsArray)
            {
                int length = ReadInt();
                if (length < 0) return null;
                Array array = Array.CreateInstance(type.GetElementType(), length);
                for (int i = 0; i < length; i++) array.SetValue(ReadObject(type.GetElementType(), codecOptions), i);
                return array;
            }
            if (type.IsPrimitive || type == typeof(object)) throw new NotSupportedException("BitStream cannot read " + type.Name);
            if (!type.IsValueType && Take(1)[0] == 0) return null;
            object result = Activator.CreateInstance(type, true);
            foreach (FieldInfo f in PublicFields(type)) f.SetValue(result, ReadObject(f.FieldType, codecOptions));
            return result;
        }

        int ReadInt() { return BitConverter.ToInt32(Take(4), 0); }
        float ReadFloat() { return BitConverter.ToSingle(Take(4), 0); }

        static IEnumerable<FieldInfo> PublicFields(Type type)
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (!f.IsInitOnly) yield return f;
        }

        // One byte naming the type, for the type-safe check.
        static byte TypeCode(Type type)
        {
            int h = 17;
            foreach (char c in type.FullName ?? type.Name) h = h * 31 + c;
            return (byte)(h & 0xFF);
        }

        void Put(byte b) { data.Add(b); }
        void Put(byte[] bytes) { data.AddRange(bytes); }

        byte[] Take(int count)
        {
            if (count < 0 || readPos + count > data.Count)
                throw new EndOfStreamException("BitStream: tried to read past the end (" + bytesRemaining + " bytes left, " + count + " wanted).");
            byte[] bytes = data.GetRange(readPos, count).ToArray();
            readPos += count;
            return bytes;
        }
    }

    public static class BitStreamCodec
    {
        public delegate object Deserializer(BitStream stream, params object[] codecOptions);
        public delegate void Serializer(BitStream stream, object value, params object[] codecOptions);

        internal struct Entry
        {
            public Deserializer deserializer;
            public Serializer serializer;
        }

        static readonly Dictionary<Type, Entry> codecs = new Dictionary<Type, Entry>();

        public static void Add<T>(Deserializer deserializer, Serializer serializer) { Add(typeof(T), deserializer, serializer); }

        public static void Add(Type type, Deserializer deserializer, Serializer serializer)
        {
            codecs[type] = new Entry { deserializer = deserializer, serializer = serializer };
        }

        // Registers the codec for T and one for T[] (a count, then the items).
        public static void AddAndMakeArray<T>(Deserializer deserializer, Serializer serializer)
        {
            Add<T>(deserializer, serializer);
            Add<T[]>((stream, options) =>
            {
                int count = stream.Read<int>();
                if (count < 0) return null;
                var items = new T[count];
                for (int i = 0; i < count; i++) items[i] = (T)deserializer(stream, options);
                return items;
            }, (stream, value, options) =>
            {
                var items = (T[])value;
                stream.Write(items == null ? -1 : items.Length);
                if (items != null) foreach (T item in items) serializer(stream, item, options);
            });
        }

        internal static bool Find(Type type, out Entry entry) { return codecs.TryGetValue(type, out entry); }
    }
}
