using System;
using System.Globalization;
using System.Numerics;

namespace QuickBooksRequests {
    /// <summary>Arbitrary-precision integer (a java.math.BigInteger port) for the key exchange, over System.Numerics.BigInteger.</summary>
    internal class BigNumber {
        private readonly BigInteger value;

        private BigNumber(BigInteger value) {
            this.value = value;
        }

        /// <summary>From a sign (-1, 0, 1) and a big-endian magnitude.</summary>
        public BigNumber(int sign, byte[] magnitude) {
            byte[] little = new byte[magnitude.Length + 1];
            for (int i = 0; i < magnitude.Length; i++) {
                little[i] = magnitude[magnitude.Length - 1 - i];
            }
            this.value = sign < 0 ? -new BigInteger(little) : sign == 0 ? BigInteger.Zero : new BigInteger(little);
        }

        /// <summary>From digits in radix 10 or 16.</summary>
        public BigNumber(string digits, int radix) {
            this.value = radix == 16 ? BigInteger.Parse("0" + digits, NumberStyles.AllowHexSpecifier) : BigInteger.Parse(digits, CultureInfo.InvariantCulture);
        }

        /// <summary>Big-endian two's-complement bytes (toByteArray).</summary>
        public byte[] K() {
            byte[] bytes = this.value.ToByteArray();
            Array.Reverse(bytes);
            return bytes;
        }

        /// <summary>this ^ exponent mod modulus (modPow).</summary>
        public BigNumber p(BigNumber exponent, BigNumber modulus) {
            return new BigNumber(BigInteger.ModPow(this.value, exponent.value, modulus.value));
        }
    }
}
