namespace Licensing
{
    using System;
    using System.ComponentModel;
    using System.Numerics;

    internal partial class CipherLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// A big integer for the modular inverse, held as a BigInteger.
        /// </summary>
        private partial class ModularArithmetic
        {
            private readonly BigInteger value;

            private ModularArithmetic(BigInteger value)
            {
                this.value = value;
            }

            /// <summary>
            /// The magnitude's 32-bit words, lowest first, at least one.
            /// </summary>
            public uint[] Data
            {
                get
                {
                    byte[] bytes = BigInteger.Abs(value).ToByteArray();
                    uint[] words = new uint[Math.Max(1, (bytes.Length + 3) / 4)];
                    for (int index = 0; index < bytes.Length; index++)
                    {
                        words[index / 4] |= (uint)bytes[index] << (8 * (index % 4));
                    }
                    int length = words.Length;
                    while (length > 1 && words[length - 1] == 0)
                    {
                        length--;
                    }
                    Array.Resize(ref words, length);
                    return words;
                }
            }

            public uint DataLength => (uint)Data.Length;

            public static explicit operator ModularArithmetic(int value) => new ModularArithmetic(value);

            public static explicit operator ModularArithmetic(uint value) => new ModularArithmetic(value);

            public static uint operator %(ModularArithmetic a, uint b) => (uint)(a.value % b);

            public static ModularArithmetic operator *(ModularArithmetic a, ModularArithmetic b) => new ModularArithmetic(a.value * b.value);

            public static ModularArithmetic operator -(ModularArithmetic a, ModularArithmetic b) => new ModularArithmetic(a.value - b.value);

            public static bool operator ==(ModularArithmetic a, uint b) => a.value == b;

            public static bool operator !=(ModularArithmetic a, uint b) => a.value != b;

            public override bool Equals(object other) => other is ModularArithmetic && ((ModularArithmetic)other).value == value;

            public override int GetHashCode() => value.GetHashCode();

            public static ModularArithmetic[] DivideAndRemainder(ModularArithmetic a, ModularArithmetic b)
            {
                BigInteger remainder;
                BigInteger quotient = BigInteger.DivRem(a.value, b.value, out remainder);
                return new[] { new ModularArithmetic(quotient), new ModularArithmetic(remainder) };
            }

            public sealed class ModularReducer
            {
                private readonly BigInteger modulus;

                public ModularReducer(ModularArithmetic modulus)
                {
                    this.modulus = modulus.value;
                }

                /// <summary>
                /// (a - b) mod the modulus, never negative.
                /// </summary>
                public ModularArithmetic ReduceDifference(ModularArithmetic a, ModularArithmetic b)
                {
                    BigInteger difference = (a.value - b.value) % modulus;
                    return new ModularArithmetic(difference.Sign < 0 ? difference + modulus : difference);
                }
            }
        }
    }
}
