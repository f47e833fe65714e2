// Small working replacement of the Rationals package, for what DoubleToFractionConverter calls:
// Approximate, ToString("W") ("1 + 1/2"), TryParse of that text and the conversion to double.
using System;
using System.Globalization;
using System.Numerics;

namespace Rationals
{
    public struct Rational
    {
        public BigInteger Numerator { get; }
        public BigInteger Denominator { get; }

        public Rational(BigInteger numerator, BigInteger denominator)
        {
            if (denominator.IsZero) throw new DivideByZeroException();
            if (denominator.Sign < 0)
            {
                numerator = -numerator;
                denominator = -denominator;
            }
            var gcd = BigInteger.GreatestCommonDivisor(numerator, denominator);
            if (gcd > 1)
            {
                numerator /= gcd;
                denominator /= gcd;
            }
            Numerator = numerator;
            Denominator = denominator.IsZero ? 1 : denominator;
        }

        /// <summary>
        /// The fraction with the smallest denominator within tolerance of value, found through
        /// its continued fraction.
        /// </summary>
        public static Rational Approximate(double value, double tolerance)
        {
            BigInteger h0 = 0, h1 = 1, k0 = 1, k1 = 0;
            double x = value;
            for (int i = 0; i < 64; i++)
            {
                var a = new BigInteger(Math.Floor(x));
                BigInteger h2 = a * h1 + h0, k2 = a * k1 + k0;
                h0 = h1; h1 = h2; k0 = k1; k1 = k2;
                var frac = x - Math.Floor(x);
                if (Math.Abs(value - (double)h1 / (double)k1) <= tolerance || frac == 0) break;
                x = 1 / frac;
            }
            return new Rational(h1, k1);
        }

        /// <summary>
        /// "W" gives the whole part and the fraction, as "1 + 1/2"; any other format "3/2".
        /// </summary>
        public string ToString(string format)
        {
            if (format != "W" || Denominator.IsOne || BigInteger.Abs(Numerator) < Denominator)
                return Denominator.IsOne ? Numerator.ToString() : $"{Numerator}/{Denominator}";
            var whole = BigInteger.DivRem(BigInteger.Abs(Numerator), Denominator, out var rest);
            return $"{(Numerator.Sign < 0 ? "-" : "")}{whole} + {rest}/{Denominator}";
        }

        public override string ToString() => ToString(null);

        /// <summary>
        /// Reads a sum of whole numbers and fractions such as "1 + 1/2"; a leading minus negates
        /// the whole sum.
        /// </summary>
        public static bool TryParse(string text, out Rational result)
        {
            result = new Rational(0, 1);
            if (string.IsNullOrWhiteSpace(text)) return false;
            text = text.Trim();
            bool negative = text.StartsWith("-");
            if (negative) text = text.Substring(1);
            var sum = new Rational(0, 1);
            foreach (var term in text.Split('+'))
            {
                var parts = term.Trim().Split('/');
                if (parts.Length > 2 || !BigInteger.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out var n)) return false;
                BigInteger d = 1;
                if (parts.Length == 2 && (!BigInteger.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out d) || d.IsZero)) return false;
                sum = new Rational(sum.Numerator * d + n * sum.Denominator, sum.Denominator * d);
            }
            result = negative ? new Rational(-sum.Numerator, sum.Denominator) : sum;
            return true;
        }

        public static explicit operator double(Rational r) => (double)r.Numerator / (double)r.Denominator;
    }
}
