// Stand-in for Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes; library not
// rebuilt): plain wrappers that keep the value as is and behave as the plain type through implicit
// conversions both ways. IConvertible lets Convert.ToInt32/ToBoolean(object) read a boxed value.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Keeps the int unencrypted in this stub, whereas Anti-Cheat Toolkit's ObscuredInt stores it
    /// encrypted with a random crypto key and decrypts it on each read.
    /// </summary>
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IFormattable, IConvertible
    {
        private int value;
        private ObscuredInt(int v) { value = v; }

        public static implicit operator ObscuredInt(int v) => new ObscuredInt(v);
        public static implicit operator int(ObscuredInt v) => v.value;
        public static ObscuredInt operator ++(ObscuredInt v) => new ObscuredInt(v.value + 1);
        public static ObscuredInt operator --(ObscuredInt v) => new ObscuredInt(v.value - 1);

        public bool Equals(ObscuredInt other) => value == other.value;
        public override bool Equals(object obj) => obj is ObscuredInt o ? value == o.value : obj is int i && value == i;
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
        public string ToString(string format) => value.ToString(format);
        public string ToString(string format, IFormatProvider provider) => value.ToString(format, provider);

        TypeCode IConvertible.GetTypeCode() => TypeCode.Int32;
        bool IConvertible.ToBoolean(IFormatProvider p) => Convert.ToBoolean(value);
        byte IConvertible.ToByte(IFormatProvider p) => Convert.ToByte(value);
        char IConvertible.ToChar(IFormatProvider p) => Convert.ToChar(value);
        DateTime IConvertible.ToDateTime(IFormatProvider p) => ((IConvertible)value).ToDateTime(p);
        decimal IConvertible.ToDecimal(IFormatProvider p) => value;
        double IConvertible.ToDouble(IFormatProvider p) => value;
        short IConvertible.ToInt16(IFormatProvider p) => Convert.ToInt16(value);
        int IConvertible.ToInt32(IFormatProvider p) => value;
        long IConvertible.ToInt64(IFormatProvider p) => value;
        sbyte IConvertible.ToSByte(IFormatProvider p) => Convert.ToSByte(value);
        float IConvertible.ToSingle(IFormatProvider p) => value;
        string IConvertible.ToString(IFormatProvider p) => value.ToString(p);
        object IConvertible.ToType(Type t, IFormatProvider p) => Convert.ChangeType(value, t, p);
        ushort IConvertible.ToUInt16(IFormatProvider p) => Convert.ToUInt16(value);
        uint IConvertible.ToUInt32(IFormatProvider p) => Convert.ToUInt32(value);
        ulong IConvertible.ToUInt64(IFormatProvider p) => Convert.ToUInt64(value);
    }

    /// <summary>
    /// The float is held as is here; the library keeps an encrypted form under its own crypto key
    /// instead.
    /// </summary>
    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>, IFormattable, IConvertible
    {
        private float value;
        private ObscuredFloat(float v) { value = v; }

        public static implicit operator ObscuredFloat(float v) => new ObscuredFloat(v);
        public static implicit operator float(ObscuredFloat v) => v.value;
        public static ObscuredFloat operator ++(ObscuredFloat v) => new ObscuredFloat(v.value + 1f);
        public static ObscuredFloat operator --(ObscuredFloat v) => new ObscuredFloat(v.value - 1f);

        public bool Equals(ObscuredFloat other) => value.Equals(other.value);
        public override bool Equals(object obj) => obj is ObscuredFloat o ? value.Equals(o.value) : obj is float f && value.Equals(f);
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
        public string ToString(string format) => value.ToString(format);
        public string ToString(string format, IFormatProvider provider) => value.ToString(format, provider);

        TypeCode IConvertible.GetTypeCode() => TypeCode.Single;
        bool IConvertible.ToBoolean(IFormatProvider p) => Convert.ToBoolean(value);
        byte IConvertible.ToByte(IFormatProvider p) => Convert.ToByte(value);
        char IConvertible.ToChar(IFormatProvider p) => ((IConvertible)value).ToChar(p);
        DateTime IConvertible.ToDateTime(IFormatProvider p) => ((IConvertible)value).ToDateTime(p);
        decimal IConvertible.ToDecimal(IFormatProvider p) => Convert.ToDecimal(value);
        double IConvertible.ToDouble(IFormatProvider p) => value;
        short IConvertible.ToInt16(IFormatProvider p) => Convert.ToInt16(value);
        int IConvertible.ToInt32(IFormatProvider p) => Convert.ToInt32(value);
        long IConvertible.ToInt64(IFormatProvider p) => Convert.ToInt64(value);
        sbyte IConvertible.ToSByte(IFormatProvider p) => Convert.ToSByte(value);
        float IConvertible.ToSingle(IFormatProvider p) => value;
        string IConvertible.ToString(IFormatProvider p) => value.ToString(p);
        object IConvertible.ToType(Type t, IFormatProvider p) => Convert.ChangeType(value, t, p);
        ushort IConvertible.ToUInt16(IFormatProvider p) => Convert.ToUInt16(value);
        uint IConvertible.ToUInt32(IFormatProvider p) => Convert.ToUInt32(value);
        ulong IConvertible.ToUInt64(IFormatProvider p) => Convert.ToUInt64(value);
    }

    /// <summary>
    /// Held as a plain bool here, unlike the library's encrypted form.
    /// </summary>
    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool>, IConvertible
    {
        private bool value;
        private ObscuredBool(bool v) { value = v; }

        public static implicit operator ObscuredBool(bool v) => new ObscuredBool(v);
        public static implicit operator bool(ObscuredBool v) => v.value;

        public bool Equals(ObscuredBool other) => value == other.value;
        public override bool Equals(object obj) => obj is ObscuredBool o ? value == o.value : obj is bool b && value == b;
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();

        TypeCode IConvertible.GetTypeCode() => TypeCode.Boolean;
        bool IConvertible.ToBoolean(IFormatProvider p) => value;
        byte IConvertible.ToByte(IFormatProvider p) => Convert.ToByte(value);
        char IConvertible.ToChar(IFormatProvider p) => ((IConvertible)value).ToChar(p);
        DateTime IConvertible.ToDateTime(IFormatProvider p) => ((IConvertible)value).ToDateTime(p);
        decimal IConvertible.ToDecimal(IFormatProvider p) => Convert.ToDecimal(value);
        double IConvertible.ToDouble(IFormatProvider p) => Convert.ToDouble(value);
        short IConvertible.ToInt16(IFormatProvider p) => Convert.ToInt16(value);
        int IConvertible.ToInt32(IFormatProvider p) => Convert.ToInt32(value);
        long IConvertible.ToInt64(IFormatProvider p) => Convert.ToInt64(value);
        sbyte IConvertible.ToSByte(IFormatProvider p) => Convert.ToSByte(value);
        float IConvertible.ToSingle(IFormatProvider p) => Convert.ToSingle(value);
        string IConvertible.ToString(IFormatProvider p) => value.ToString(p);
        object IConvertible.ToType(Type t, IFormatProvider p) => Convert.ChangeType(value, t, p);
        ushort IConvertible.ToUInt16(IFormatProvider p) => Convert.ToUInt16(value);
        uint IConvertible.ToUInt32(IFormatProvider p) => Convert.ToUInt32(value);
        ulong IConvertible.ToUInt64(IFormatProvider p) => Convert.ToUInt64(value);
    }

    /// <summary>
    /// The text is held as a plain string here, while the library keeps an encrypted copy of it.
    /// </summary>
    [Serializable]
    public sealed class ObscuredString : IEquatable<ObscuredString>
    {
        private readonly string value;
        private ObscuredString(string v) { value = v; }

        public static implicit operator ObscuredString(string v) => v == null ? null : new ObscuredString(v);
        public static implicit operator string(ObscuredString v) => v?.value;

        public bool Equals(ObscuredString other) => other != null && value == other.value;
        public override bool Equals(object obj) => obj is ObscuredString o ? value == o.value : obj is string s && value == s;
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value;
    }
}
