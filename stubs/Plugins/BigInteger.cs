// Stand-in for the ScottGarland BigInteger library: a whole number of any size, handing the
// arithmetic on to System.Numerics.BigInteger, with the game's float helpers and money text.
using System;
using System.Globalization;
using System.Text;
using Numerics = System.Numerics;

namespace ScottGarland
{
    public class BigInteger : IEquatable<BigInteger>, IComparable<BigInteger>
    {
        private static readonly string[] units =
            { "", "K", "M", "B", "T", "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m",
              "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z" };

        private readonly Numerics.BigInteger value;

        private BigInteger(Numerics.BigInteger value)
        {
            this.value = value;
        }

        public BigInteger(int value) : this(new Numerics.BigInteger(value)) { }
        public BigInteger(long value) : this(new Numerics.BigInteger(value)) { }
        public BigInteger(ulong value) : this(new Numerics.BigInteger(value)) { }

        // Decimal digits, with an optional leading sign.
        public BigInteger(string digits)
            : this(Numerics.BigInteger.Parse(digits.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture)) { }

        public static implicit operator BigInteger(int value) { return new BigInteger(value); }

        public static BigInteger operator +(BigInteger a, BigInteger b) { return new BigInteger(a.value + b.value); }
        public static BigInteger operator -(BigInteger a, BigInteger b) { return new BigInteger(a.value - b.value); }
        public static BigInteger operator *(BigInteger a, BigInteger b) { return new BigInteger(a.value * b.value); }
        public static BigInteger operator -(BigInteger a) { return new BigInteger(-a.value); }
        public static BigInteger operator +(BigInteger a) { return a; }

        public static bool operator <(BigInteger a, BigInteger b) { return a.value < b.value; }
        public static bool operator >(BigInteger a, BigInteger b) { return a.value > b.value; }
        public static bool operator <=(BigInteger a, BigInteger b) { return a.value <= b.value; }
        public static bool operator >=(BigInteger a, BigInteger b) { return a.value >= b.value; }

        public static bool operator ==(BigInteger a, BigInteger b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            return a.value == b.value;
        }

        public static bool operator !=(BigInteger a, BigInteger b) { return !(a == b); }

        public bool Equals(BigInteger other) { return this == other; }
        public override bool Equals(object obj) { return Equals(obj as BigInteger); }
        public override int GetHashCode() { return value.GetHashCode(); }

        public int CompareTo(BigInteger other)
        {
            if (ReferenceEquals(other, null)) return 1;
            return value.CompareTo(other.value);
        }

        public override string ToString()
        {
            return value.ToString("D", CultureInfo.InvariantCulture);
        }

        public static BigInteger Multiply(BigInteger a, BigInteger b)
        {
            return a * b;
        }

        // a times the float as its shortest decimal shows it (1.01f is 1.01), truncated toward zero.
        public static BigInteger Multiply(BigInteger a, float f)
        {
            decimal d = (decimal)f;
            int scale = 0;
            while (d != decimal.Truncate(d)) { d *= 10; scale++; }
            return new BigInteger(a.value * new Numerics.BigInteger(d) / Numerics.BigInteger.Pow(10, scale));
        }

        // The power truncated to a whole number.
        public static BigInteger Pow(BigInteger b, float exponent)
        {
            if (float.IsNaN(exponent) || float.IsInfinity(exponent))
                throw new ArgumentOutOfRangeException("exponent", "The exponent must be a finite number.");
            if (exponent < 0)
                return new BigInteger(Truncate(Math.Pow((double)b.value, exponent)));

            double whole = Math.Floor(exponent);
            double fraction = exponent - whole;
            Numerics.BigInteger result = Numerics.BigInteger.Pow(b.value, checked((int)whole));
            if (fraction == 0) return new BigInteger(result);

            if (b.value.Sign == 0) return new BigInteger(Numerics.BigInteger.Zero);
            if (b.value.Sign < 0)
                throw new ArithmeticException("A negative number has no real power " + exponent + ".");

            // b^fraction lies in [1, b); past double's range, Log keeps it finite.
            double factor = b.value.GetBitLength() < 1000
                ? Math.Pow((double)b.value, fraction)
                : Math.Exp(fraction * Numerics.BigInteger.Log(b.value));
            return new BigInteger(MultiplyExact(result, factor));
        }

        // Whole-number division, truncated toward zero.
        public static BigInteger Divide(BigInteger a, BigInteger b)
        {
            return new BigInteger(Numerics.BigInteger.Divide(a.value, b.value));
        }

        // The ratio a / b as a float.
        public static float FloatDivde(BigInteger a, BigInteger b)
        {
            Numerics.BigInteger x = a.value;
            Numerics.BigInteger y = b.value;
            // Keep both within double's range, dropping the same low bits from each.
            long bits = Math.Max(Numerics.BigInteger.Abs(x).GetBitLength(), Numerics.BigInteger.Abs(y).GetBitLength());
            if (bits > 1000)
            {
                int shift = (int)(bits - 1000);
                x >>= shift;
                y >>= shift;
            }
            return (float)((double)x / (double)y);
        }

        // A short money text: 999, 1.23K, 10B, 4.5a ...
        public static string ChangeMoney(BigInteger money)
        {
            if (ReferenceEquals(money, null)) throw new ArgumentNullException("money");

            Numerics.BigInteger n = Numerics.BigInteger.Abs(money.value);
            Numerics.BigInteger thousand = new Numerics.BigInteger(1000);
            int power = 0;
            Numerics.BigInteger unit = Numerics.BigInteger.One;
            while (power < units.Length - 1 && n >= unit * thousand)
            {
                unit *= thousand;
                power++;
            }

            Numerics.BigInteger whole = Numerics.BigInteger.Divide(n, unit);
            int hundredths = (int)Numerics.BigInteger.Divide(Numerics.BigInteger.Remainder(n, unit) * 100, unit);

            StringBuilder text = new StringBuilder();
            if (money.value.Sign < 0) text.Append('-');
            text.Append(whole.ToString("D", CultureInfo.InvariantCulture));
            if (hundredths > 0)
            {
                text.Append('.');
                text.Append(hundredths.ToString("00", CultureInfo.InvariantCulture).TrimEnd('0'));
            }
            text.Append(units[power]);
            return text.ToString();
        }

        // n times the exact binary value of f, truncated toward zero.
        private static Numerics.BigInteger MultiplyExact(Numerics.BigInteger n, double f)
        {
            if (double.IsNaN(f)) return Numerics.BigInteger.Zero;
            if (double.IsInfinity(f)) throw new OverflowException("Cannot multiply by an infinite number.");

            long bits = BitConverter.DoubleToInt64Bits(f);
            bool negative = bits < 0;
            int exponent = (int)((bits >> 52) & 0x7FF);
            long mantissa = bits & 0xFFFFFFFFFFFFFL;
            if (exponent == 0) exponent = 1;          // subnormal
            else mantissa |= 1L << 52;
            exponent -= 1075;                         // f = mantissa * 2^exponent

            Numerics.BigInteger product = n * mantissa;
            if (negative) product = -product;
            if (exponent >= 0) return product << exponent;
            // Divide truncates toward zero, whatever the sign.
            return Numerics.BigInteger.Divide(product, Numerics.BigInteger.Pow(2, -exponent));
        }

        private static Numerics.BigInteger Truncate(double d)
        {
            if (double.IsNaN(d) || double.IsInfinity(d)) throw new OverflowException("The power is not a finite number.");
            return new Numerics.BigInteger(Math.Truncate(d));
        }
    }
}
