using System;

namespace com.zenmetor.shared
{
    /// <summary>
    /// Wide-character string. Converts freely to and from string; two strings compare by value.
    /// </summary>
    public class CStrWChar
    {
        private string m_str;

        public CStrWChar() { m_str = ""; }

        public CStrWChar(string str) { m_str = str ?? ""; }

        /// <summary>
        /// Takes the chars up to the first '\0' (C string), or all of them.
        /// </summary>
        public CStrWChar(char[] str)
        {
            int n = System.Array.IndexOf(str, '\0');
            m_str = new string(str, 0, n < 0 ? str.Length : n);
        }

        public int GetLength() { return m_str.Length; }

        /// <summary>
        /// Characters from start to end, both inclusive: "abcd".GetSubString(1, 2) is "bc".
        /// </summary>
        public CStrWChar GetSubString(int start, int end)
        {
            return new CStrWChar(m_str.Substring(start, end - start + 1));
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

        /// <summary>
        /// Index of the first ch at or after start, or -1.
        /// </summary>
        public int GetCharIndex(int start, char ch) { return m_str.IndexOf(ch, start); }

        public char[] ToWCharPtr() { return m_str.ToCharArray(); }

        public char[] ToCharArray() { return m_str.ToCharArray(); }

        public char this[int i] { get { return m_str[i]; } }

        public override string ToString() { return m_str; }

        public override bool Equals(object obj)
        {
            return obj is CStrWChar s ? s.m_str == m_str : obj is string t && t == m_str;
        }

        public override int GetHashCode() { return m_str.GetHashCode(); }

        public static bool operator ==(CStrWChar a, CStrWChar b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            return a.m_str == b.m_str;
        }

        public static bool operator !=(CStrWChar a, CStrWChar b) { return !(a == b); }

        public static CStrWChar operator +(CStrWChar a, CStrWChar b)
        {
            return new CStrWChar((a == null ? "" : a.m_str) + (b == null ? "" : b.m_str));
        }

        public static implicit operator CStrWChar(string s) { return s == null ? null : new CStrWChar(s); }

        public static implicit operator CStrWChar(char[] s) { return s == null ? null : new CStrWChar(s); }

        public static implicit operator string(CStrWChar s) { return s?.m_str; }

        public static implicit operator CStrChar(CStrWChar s) { return s == null ? null : new CStrChar(s.m_str); }
    }
}
