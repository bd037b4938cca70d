namespace com.zenmetor.shared
{
    /// <summary>
    /// Plain string, used as a step between string literals and CStrChar / CStrWChar.
    /// </summary>
    public class CStr
    {
        private string m_str;

        public CStr(string str) { m_str = str ?? ""; }

        public override string ToString() { return m_str; }

        public static explicit operator CStr(string s) { return s == null ? null : new CStr(s); }

        public static explicit operator CStrChar(CStr s) { return s == null ? null : new CStrChar(s.m_str); }

        public static explicit operator CStrWChar(CStr s) { return s == null ? null : new CStrWChar(s.m_str); }
    }
}
