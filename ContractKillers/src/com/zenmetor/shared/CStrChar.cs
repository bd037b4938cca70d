using System;

namespace com.zenmetor.shared
{
    /// <summary>
    /// Narrow-character string. Converts freely to and from string; two strings compare by value.
    /// </summary>
    public class CStrChar
    {
        private string m_str;

        public CStrChar() { m_str = ""; }

        public CStrChar(string str) { m_str = str ?? ""; }

        /// <summary>
        /// Takes the chars up to the first '\0' (C string), or all of them.
        /// </summary>
        public CStrChar(char[] str)
        {
            int n = System.Array.IndexOf(str, '\0');
            m_str = new string(str, 0, n < 0 ? str.Length : n);
        }

        public int GetLength() { return m_str.Length; }

        /// <summary>
        /// Characters from start to end, both inclusive.
        /// </summary>
        public CStrChar GetSubString(int start, int end)
        {
            return new CStrChar(m_str.Substring(start, end - start + 1));
        }

        /// <summary>
        /// Index of the first match of str at or after start, or -1. As in C, str ends at its first '\0'.
        /// </summary>
        public int Find(string str, int start)
        {
            int nul = str.IndexOf('\0');
            if (nul >= 0)
                str = str.Substring(0, nul);
            return m_str.IndexOf(str, start, StringComparison.Ordinal);
        }

        public char[] ToCharArray() { return m_str.ToCharArray(); }

        public override string ToString() { return m_str; }

        public override bool Equals(object obj)
        {
            return obj is CStrChar s ? s.m_str == m_str : obj is string t && t == m_str;
        }

        public override int GetHashCode() { return m_str.GetHashCode(); }

        public static bool operator ==(CStrChar a, CStrChar b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            return a.m_str == b.m_str;
        }

        public static bool operator !=(CStrChar a, CStrChar b) { return !(a == b); }

        public static CStrChar operator +(CStrChar a, CStrChar b)
        {
            return new CStrChar((a == null ? "" : a.m_str) + (b == null ? "" : b.m_str));
        }

        public static implicit operator CStrChar(string s) { return s == null ? null : new CStrChar(s); }

        public static implicit operator string(CStrChar s) { return s?.m_str; }

        public static explicit operator CStr(CStrChar s) { return s == null ? null : new CStr(s.m_str); }
    }
}
