// Stand-in for UnityEngine.Hash128: a 128-bit hash parsed from and printed as 32 hex digits.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Hash128 : IEquatable<Hash128>
    {
        ulong m_Hi;
        ulong m_Lo;

        public bool isValid { get { return m_Hi != 0 || m_Lo != 0; } }

        // Reads up to 32 hex digits; a shorter string is zero-padded on the right, as the digits stand for bytes in order.
        public static Hash128 Parse(string hashString)
        {
            Hash128 h = new Hash128();
            string s = (hashString ?? "").Trim();
            if (s.Length > 32) s = s.Substring(0, 32);
            s = s.PadRight(32, '0');
            ulong hi, lo;
            if (ulong.TryParse(s.Substring(0, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out hi)
                && ulong.TryParse(s.Substring(16), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out lo))
            {
                h.m_Hi = hi;
                h.m_Lo = lo;
            }
            return h;
        }

        public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
        public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }

        public bool Equals(Hash128 other) { return m_Hi == other.m_Hi && m_Lo == other.m_Lo; }
        public override bool Equals(object other) { return other is Hash128 && Equals((Hash128)other); }
        public override int GetHashCode() { return m_Hi.GetHashCode() ^ m_Lo.GetHashCode(); }
        public override string ToString() { return m_Hi.ToString("x16") + m_Lo.ToString("x16"); }
    }
}
