// Stand-in for the ScottGarland BigInteger library: a whole number of any size, handing the
// arithmetic on to System.Numerics.BigInteger, with the game's float helpers and money text.
using System;
using System.Globalization;
using Numerics = System.Numerics;

namespace ScottGarland
{
    public class BigInteger
    {
        private static readonly string[] units =
            { "", "K", "M", "B", "T", "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m",
              "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z" };

        private readonly Numerics.BigInteger value;

        private BigInteger(Numerics.BigInteger value) { this.value = value; }
        public BigInteger(int value) : this(new Numerics.BigInteger(value)) { }
        public BigInteger(long value) : this(new Numerics.BigInteger(value)) { }
        public BigInteger(ulong value) : this(new Numerics.BigInteger(value)) { }
        public BigInteger(string digits) : this(Numerics.BigInteger.Parse(digits, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture)) { }

        public static implicit operator BigInteger(int value) { return new BigInteger(value); }

        public static BigInteger operator +(BigInteger a, BigInteger b) { return new BigInteger(a.value + b.value); }
        public static BigInteger operator -(BigInteger a, BigInteger b) { return new BigInteger(a.value - b.value); }
        public static BigInteger operator *(BigInteger a, BigInteger b) { return new BigInteger(a.value * b.value); }
        public static BigInteger operator -(BigInteger a) { return new BigInteger(-a.value); }
        public static bool operator <(BigInteger a, BigInteger b) { return a.value < b.value; }
        public static bool operator >(BigInteger a, BigInteger b) { return a.value > b.value; }
        public static bool operator <=(BigInteger a, BigInteger b) { return a.value <= b.value; }
        public static bool operator >=(BigInteger a, BigInteger b) { return a.value >= b.value; }

        // The scripts compare with null (CurrentHP == null), so a null reference is a value here.
        public static bool operator ==(BigInteger a, BigInteger b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return ReferenceEquals(a, b);
            return a.value == b.value;
        }
        public static bool operator !=(BigInteger a, BigInteger b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is BigInteger b && this == b; }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(CultureInfo.InvariantCulture); }

        public static BigInteger Multiply(BigInteger a, BigInteger b) { return a * b; }

        // a times the float as its shortest decimal shows it (1.01f is 1.01), truncated toward zero.
        public static BigInteger Multiply(BigInteger a, float f)
        {
            decimal d = (decimal)f;
            int scale = 0;
            while (d != decimal.Truncate(d)) { d *= 10; scale++; }
            return new BigInteger(a.value * new Numerics.BigInteger(d) / Numerics.BigInteger.Pow(10, scale));
        }

        // The power truncated to a whole number: b^whole exactly, times b^fraction.
        public static BigInteger Pow(BigInteger b, float exponent)
        {
            int whole = (int)Math.Floor(exponent);
            BigInteger power = new BigInteger(Numerics.BigInteger.Pow(b.value, whole));
            return Multiply(power, (float)Math.Pow((double)b.value, exponent - whole));
        }

        // Whole-number division, truncated toward zero.
        public static BigInteger Divide(BigInteger a, BigInteger b) { return new BigInteger(a.value / b.value); }

        // The ratio a / b as a float.
        public static float FloatDivde(BigInteger a, BigInteger b) { return (float)((double)a.value / (double)b.value); }

        // A short money text: 999, 1.23K, 10B, 4.5a ...
        public static string ChangeMoney(BigInteger money)
        {
            Numerics.BigInteger n = Numerics.BigInteger.Abs(money.value), unit = 1;
            int power = 0;
            while (power < units.Length - 1 && n >= unit * 1000)
            {
                unit *= 1000;
                power++;
            }
            int hundredths = (int)(n % unit * 100 / unit);
            string text = (money.value.Sign < 0 ? "-" : "") + (n / unit).ToString(CultureInfo.InvariantCulture);
            if (hundredths > 0) text += "." + hundredths.ToString("00", CultureInfo.InvariantCulture).TrimEnd('0');
            return text + units[power];
        }
    }
}
