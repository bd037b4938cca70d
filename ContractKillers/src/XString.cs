/*
 * Wraps a .NET string in a mutable object with a C-style API: sizes in bytes at two per character,
 * UTF-16 byte conversion, find, split, trim, printf-style formatting and number parsing. Implicit
 * conversions to and from string let the two types mix freely. Most operations delegate to
 * System.String and return new XString values, while Append, Assign, CopyFrom, Insert, SetChar,
 * SetSize and Clear change m_str in place. Format turns %s, %d, %i and %u markers into numbered
 * placeholders for string.Format, and the float constructor builds fixed-precision text through
 * it.
 */
using System;
using System.Text;

using com.zenmetor.shared;

public partial class XString
{
    /// <summary>
    /// Value that Clear and SetSize store when they empty the text.
    /// </summary>
    protected static XString pEmpty;

    public static void XSTR_DEBUG_INFO()
    {
    }

    protected static XString PEmptyString()
    {
        return pEmpty;
    }

    /// <summary>
    /// A null XString converts to a null string instead of throwing.
    /// </summary>
    public static implicit operator string(XString s)
    {
        if ((object)s != null)
        {
            return s.m_str;
        }
        return null;
    }

    /// <summary>
    /// Every string converts into a new XString; null gives an XString whose text is null.
    /// </summary>
    public static implicit operator XString(string s)
    {
        XString str = new XString(s);
        return str;
    }

    public static explicit operator byte[](XString s)
    {
        // The bytes are UTF-16 little-endian, two per character, so "ab" gives 4 bytes.
        return Encoding.Unicode.GetBytes((string)s);
    }

    public string ToChar()
    {
        return m_str;
    }

    // Callers read the text with ToString() too (e.g. a resource's file name).
    public override string ToString()
    {
        return m_str;
    }

    public byte[] ToMemory()
    {
        return Encoding.Unicode.GetBytes(m_str);
    }

    public int NumRefs()
    {
        return 1;
    }

    public int Size()
    {
        // Counts bytes at two per UTF-16 unit, which matches the length of ToMemory's output;
        // "abc" gives 6.
        return m_str.Length * 2;
    }

    public int Len()
    {
        return m_str.Length;
    }

    private string m_str = "";

    /// <summary>
    /// Leaves m_str null, which overrides the field initializer: IsEmpty returns true, but Len and
    /// Size throw.
    /// </summary>
    public XString()
    {
        m_str = null;
    }

    public XString(XString s)
    {
        m_str = s;
    }

    public XString(ref XString a, ref XString b)
    {
        m_str = a + b;
    }

    /// <summary>
    /// size is a byte count, so 6 bytes decode to 3 characters.
    /// </summary>
    public XString(byte[] p, int size)
    {
        m_str = Encoding.Unicode.GetString(p, 0, size);
    }

    public XString(byte[] p1, int size1, byte[] p2, int size2)
    {
        m_str = new XString(p1, size1) + new XString(p2, size2);
    }

    public XString(byte[] p1, int size1, byte[] p2, int size2, byte[] p3, int size3)
    {
        m_str = new XString(p1, size1) + new XString(p2, size2) + new XString(p3, size3);
    }

    public XString(string s)
    {
        m_str = s;
    }

    public XString(ref string s)
        : this(s)
    {
    }

    public XString(string s, int len)
    {
        // len must not exceed s.Length, or Substring throws.
        m_str = s.Substring(0, len);
    }

    public XString(ref string s, int len)
        : this(s, len)
    {
    }

    public XString(sbyte a)
    {
        m_str = a.ToString();
    }

    public XString(int a)
    {
        m_str = a.ToString();
    }

    /// <summary>
    /// Builds a custom format such as {0:0.00} for precision 2. Format passes it through unchanged
    /// because it has no % markers, and 3.14159 becomes "3.14" with the current culture's decimal
    /// separator. Precision 0 gives {0:0.}.
    /// </summary>
    public XString(float a, int precision = 2)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("{0:0.");
        for (int i = 0; i < precision; i++)
        {
            builder.Append("0");
        }
        builder.Append("}");
        m_str = Format(builder.ToString(), a);
    }

    public bool IsEmpty()
    {
        // Null counts as empty as well as zero length.
        return m_str == null || Size() == 0;
    }

    /// <summary>
    /// Stores pEmpty and returns a new XString converted from it, not this instance.
    /// </summary>
    public XString Clear()
    {
        m_str = pEmpty;
        return m_str;
    }

    /// <summary>
    /// size and pad are byte counts. With keepData the text is cut to size/2 characters, so size 6
    /// keeps 3. Otherwise the text becomes pad spaces, with pad used directly as the count, so
    /// SetLen(5, 3) calls SetSize(10, 6) and gives six spaces.
    /// </summary>
    public XString SetSize(int size, int pad = 0, bool keepData = false)
    {
        // The text is emptied only when both values are non-positive; size 0 with pad 2 still
        // gives two spaces.
        if (size <= 0 && pad <= 0)
        {
            m_str = PEmptyString();
            return this;
        }
        if (keepData)
        {
            m_str = m_str.Substring(0, size / 2);
        }
        else
        {
            m_str = new string(' ', pad);
        }
        return this;
    }

    public XString SetLen(int len, int pad = 0, bool keepData = false)
    {
        return SetSize(len * 2, pad * 2, keepData);
    }

    private static bool IsAtLineBreak(string s, int idx)
    {
        if (s[idx] == '\r')
        {
            if (s[idx + 1] == '\n')
            {
                return true;
            }
        }
        else if (s[idx] == '\n')
        {
            return true;
        }
        return false;
    }

    public CVector<XString> SplitLines(ref CVector<XString> @out)
    {
        // Split('\r') also breaks on '\n' and on a literal backslash-n, so "a\r\nb" gives "a", an
        // empty entry, then "b".
        @out = Split('\r');
        return @out;
    }

    /// <summary>
    /// Every character at or below a space (tabs, newlines, control characters) separates words, a
    /// NUL character stops the scan, and runs of separators produce no empty words.
    /// </summary>
    public CVector<XString> SplitWords(ref CVector<XString> @out)
    {
        @out.SetSize(0);
        @out.TrimToSize();
        int length = Len();
        int pos = 0;
        int start = 0;
        for (string text = ToChar(); pos < length && text[pos] != 0; pos++)
        {
            if (text[pos] <= ' ')
            {
                XString word = new XString(text.Substring(start), pos - start);
                if (!word.IsEmpty())
                {
                    @out.AddElement(word);
                }
                // Skips the whole run of separators, and start then marks the first character of
                // the next word. The loop's own increment steps past that character, which needs
                // no check because it is above a space.
                do
                {
                    pos++;
                }
                while (pos < length && text[pos] <= ' ');
                start = pos;
            }
        }
        // The last word has no separator after it, so it is added here after trimming; "go  now"
        // gives "go" and "now".
        if (start < length && pos > start)
        {
            XString lastWord = SubString(start, pos - start).Trim(true, true);
            if (!lastWord.IsEmpty())
            {
                @out.AddElement(lastWord);
            }
        }
        return @out;
    }

    /// <summary>
    /// Breaks the text at "|", at a literal backslash-n and at newlines. With no font each piece is
    /// kept whole; with a font each piece is word-wrapped to width using font.MeasureTextWidth.
    /// </summary>
    public CVector<XString> Split(ref CVector<XString> @out, int width, CFont font)
    {
        if (m_str == null)
        {
            return @out = new CVector<XString>();
        }
        @out = new CVector<XString>();
        string text = ToChar();
        string[] lines = text.Split(new string[] { "|", "\\n", "\n" }, StringSplitOptions.None);
        foreach (string line in lines)
        {
            if (font == null)
            {
                @out.Add(new XString(line));
            }
            else
            {
                int lineWidth = font.MeasureTextWidth(line);
                // A line fits only when it is strictly narrower than width; a single word is never
                // wrapped, however wide.
                if (lineWidth < width || line.IndexOf(' ') < 0)
                {
                    @out.Add(new XString(line));
                }
                else
                {
                    string[] words = line.Split(new char[] { ' ' });
                    string current = "";
                    int index = 0;
                    // Words before the last are added greedily: a word joins the current line if
                    // the result is narrower than width or the line is empty, or else the line is
                    // emitted with its trailing space and restarted. When index reaches the last
                    // word, that word joins the line if it fits, or else the line and the word go
                    // out separately. If "a b" measures 80 and "a b c" measures 120 with width
                    // 100, the output is "a b " and then "c".
                    while (index < words.Length - 1)
                    {
                        if (font.MeasureTextWidth(current + words[index]) < width || current.Length == 0)
                        {
                            current = current + words[index++] + " ";
                        }
                        else
                        {
                            @out.Add(new XString(current));
                            current = "";
                        }
                        if (index == words.Length - 1)
                        {
                            if (font.MeasureTextWidth(current + words[index]) < width)
                            {
                                @out.Add(new XString(current + words[index]));
                            }
                            else
                            {
                                @out.Add(new XString(current));
                                @out.Add(new XString(words[index]));
                            }
                        }
                    }
                }
            }
        }
        return @out;
    }

    /// <summary>
    /// A missing marker maps to int.MaxValue, so Math.Min picks the earliest marker present. The
    /// search ignores case, so "%S" is found as "%s".
    /// </summary>
    private static int GetIndex(string source, string search)
    {
        int index = source.IndexOf(search, StringComparison.CurrentCultureIgnoreCase);
        if (index <= -1)
        {
            return int.MaxValue;
        }
        return index;
    }

    /// <summary>
    /// Each pass replaces the earliest marker with {n}, counting n from 0, so "Hit %d for %s"
    /// becomes "Hit {0} for {1}" before string.Format fills it from va. Only two-character markers
    /// are converted, and any literal braces in fmt are read by string.Format.
    /// </summary>
    public static XString Format(string fmt, params object[] va)
    {
        int argIndex = 0;
        while (fmt.Contains("%s") || fmt.Contains("%S") || fmt.Contains("%d") || fmt.Contains("%D") || fmt.Contains("%i") || fmt.Contains("%I") || fmt.Contains("%u") || fmt.Contains("%U"))
        {
            int stringPos = GetIndex(fmt, "%s");
            int decimalPos = GetIndex(fmt, "%d");
            int integerPos = GetIndex(fmt, "%i");
            int unsignedPos = GetIndex(fmt, "%u");
            int numberPos = Math.Min(Math.Min(decimalPos, integerPos), unsignedPos);
            if (stringPos < numberPos)
            {
                fmt = fmt.Substring(0, stringPos) + "{" + argIndex + "}" + fmt.Substring(stringPos + 2);
            }
            else
            {
                fmt = fmt.Substring(0, numberPos) + "{" + argIndex + "}" + fmt.Substring(numberPos + 2);
            }
            argIndex++;
        }
        // With fewer arguments than placeholders, string.Format throws FormatException.
        fmt = string.Format(fmt, va);
        return fmt;
    }

    public static XString Format(ref string fmt, params object[] va)
    {
        return Format(fmt, va);
    }

    public int FindData(byte[] p, int p_size, int p_start = 0)
    {
        // p_start and p_size are byte offsets into p; the search always starts at character 0 of
        // this text.
        string findStr = Encoding.Unicode.GetString(p, p_start, p_size);
        return Find(findStr, 0);
    }

    public int Find(ref string findStr, int start = 0)
    {
        return Find(findStr, start);
    }

    public int Find(string findStr, int start = 0)
    {
        // Returns -1 when the text is not found and throws when m_str is null.
        return m_str.IndexOf(findStr, start);
    }

    public int Find(char findStr, int start = 0)
    {
        return m_str.IndexOf(findStr, start);
    }

    public int Find(ref XString a, int start = 0)
    {
        return Find((string)a, start);
    }

    /// <summary>
    /// With all false, only the first occurrence is replaced. The receiver is never modified; both
    /// paths return a new XString.
    /// </summary>
    public XString Replace(string p_find, string p_replace, bool all = true)
    {
        if (!all)
        {
            int index = m_str.IndexOf(p_find);
            if (index < 0)
            {
                return m_str;
            }
            return m_str.Substring(0, index) + p_replace + m_str.Substring(index + p_find.Length);
        }
        return m_str.Replace(p_find, p_replace);
    }

    public XString Separate()
    {
        return this;
    }

    public XString Clone()
    {
        return new XString(m_str);
    }

    public XString Assign(ref XString a)
    {
        m_str = a.m_str;
        return this;
    }

    public XString CopyFrom(ref XString a)
    {
        m_str = a.m_str;
        return this;
    }

    public XString CopyFrom(ref string a)
    {
        m_str = a;
        return this;
    }

    public XString CopyFrom(string a)
    {
        m_str = a;
        return this;
    }

    public char Char(int i)
    {
        // An out-of-range index gives '\0' instead of throwing.
        if (i < 0 || i >= Len())
        {
            return '\0';
        }
        return m_str[i];
    }

    /// <summary>
    /// c may hold more than one character, so SetChar(1, "xy") on "abc" gives "axyc"; an
    /// out-of-range index leaves the text unchanged.
    /// </summary>
    public XString SetChar(int i, string c)
    {
        if (i >= 0 && i < Len())
        {
            Separate();
            m_str = m_str.Substring(0, i) + c + m_str.Substring(i + 1);
        }
        return this;
    }

    public XString Insert(int i, XString a)
    {
        m_str = m_str.Insert(i, a);
        return this;
    }

    public XString SubString(int start, int len)
    {
        return m_str.Substring(start, len);
    }

    /// <summary>
    /// Also splits on newlines and on a literal backslash-n, and keeps empty parts, so "a,,b" split
    /// on ',' gives three entries.
    /// </summary>
    public CVector<XString> Split(char separator)
    {
        if (m_str == null)
        {
            return new CVector<XString>();
        }
        CVector<XString> result = new CVector<XString>();
        string text = ToChar();
        string[] parts = text.Split(new string[] { separator.ToString(), '\n'.ToString(), "\n", "\\n" }, StringSplitOptions.None);
        foreach (string part in parts)
        {
            result.Add(new XString(part));
        }
        return result;
    }

    /// <summary>
    /// This overload appends to the caller's vector without clearing it and splits only on the
    /// separator and real newlines; a null m_str throws.
    /// </summary>
    public void Split(ref CVector<XString> @out, char separator)
    {
        string text = ToChar();
        string[] parts = text.Split(new char[] { separator, '\n' });
        foreach (string part in parts)
        {
            @out.Add(new XString(part));
        }
    }

    public XString Lower()
    {
        return m_str.ToLower();
    }

    public XString Upper()
    {
        return m_str.ToUpper();
    }

    /// <summary>
    /// When both flags are false, the last branch still runs TrimEnd, so the right side is trimmed.
    /// </summary>
    public XString Trim(bool leftTrim = true, bool rightTrim = true)
    {
        if (leftTrim && rightTrim)
        {
            return m_str.Trim();
        }
        if (leftTrim)
        {
            return m_str.TrimStart();
        }
        return m_str.TrimEnd();
    }

    public static XString ToString(int a)
    {
        return new XString(a);
    }

    public static XString ToString(sbyte a)
    {
        return new XString(a);
    }

    public static string ToString(string dst, float a, int precision)
    {
        XString str = new XString(a, precision);
        return str.ToChar();
    }

    /// <summary>
    /// Joins the values with no separator, so {1.5, 2} at precision 1 gives "1.52.0". A Count of
    /// zero or less returns an XString whose text is null, and a Count above a.Length throws.
    /// </summary>
    public static XString FloatArrayToString(float[] a, int Count, int precision)
    {
        if (Count <= 0)
        {
            return new XString();
        }
        string result = "";
        for (int i = 0; i < Count; i++)
        {
            result = result + new XString(a[i], precision);
        }
        return new XString(result);
    }

    public static XString ToString(float a, int precision)
    {
        return new XString(a, precision);
    }

    /// <summary>
    /// Only FormatException is caught, and it sets val to -1. An overflowing value such as
    /// "99999999999" throws OverflowException, and a null string throws ArgumentNullException.
    /// </summary>
    public static bool ParseDecSimple(ref string str, ref int val)
    {
        try
        {
            val = int.Parse(str);
        }
        catch (FormatException)
        {
            val = -1;
            return false;
        }
        return true;
    }

    /// <summary>
    /// A '.' selects float parsing, so "2.5" gives NUM_FLOAT and "7" gives NUM_INT; on a format
    /// error val is left unchanged.
    /// </summary>
    public static XString.ENumType ParseNum(ref string str, ref double val)
    {
        try
        {
            if (str.Contains("."))
            {
                val = float.Parse(str);
                return XString.ENumType.NUM_FLOAT;
            }
            val = int.Parse(str);
            return XString.ENumType.NUM_INT;
        }
        catch (FormatException)
        {
            return XString.ENumType.NUM_ERROR;
        }
    }

    public float ToFloat()
    {
        double val = 0d;
        // Unparseable text gives 0.
        if (ParseNum(ref m_str, ref val) != XString.ENumType.NUM_ERROR)
        {
            return (float)val;
        }
        return 0f;
    }

    /// <summary>
    /// Unparseable text gives -1, not 0, because ParseDecSimple stores -1 on failure.
    /// </summary>
    public int ToInt()
    {
        int val = 0;
        ParseDecSimple(ref m_str, ref val);
        return val;
    }

    /// <summary>
    /// Checks "true" and "false" first, ignoring case, then treats any nonzero integer as true.
    /// Text such as "yes" parses as -1 and so gives true.
    /// </summary>
    public bool ToBool()
    {
        if (m_str.ToLower().Equals("true"))
        {
            return true;
        }
        if (m_str.ToLower().Equals("false"))
        {
            return false;
        }
        int val = ToInt();
        if (val != 0)
        {
            return true;
        }
        return false;
    }

    public XString Append(ref XString a)
    {
        return Append((string)a);
    }

    public XString Append(byte[] p, int size)
    {
        if (size > 0)
        {
            m_str += Encoding.Unicode.GetString(p, 0, size);
        }
        return this;
    }

    public XString Append(byte[] p1, int size1, byte[] p2, int size2)
    {
        // A non-positive size skips that buffer.
        if (size1 <= 0)
        {
            return Append(p2, size2);
        }
        if (size2 <= 0)
        {
            return Append(p1, size1);
        }
        Append(p1, size1);
        Append(p2, size2);
        return this;
    }

    public XString Append(ref string s)
    {
        return Append(s);
    }

    public XString Append(ref string s, int len)
    {
        return Append(s, len);
    }

    public XString Append(string s, int len)
    {
        m_str += s.Substring(0, len);
        return this;
    }

    public XString Append(string c)
    {
        m_str += c;
        return this;
    }

    public XString Append(char c)
    {
        m_str = m_str + c;
        return this;
    }

    /// <summary>
    /// Both operands are read through ToChar, so a null XString operand throws.
    /// </summary>
    public static XString operator +(XString a, XString b)
    {
        return new XString(a.ToChar() + b.ToChar());
    }

    public static XString operator +(string a, XString b)
    {
        return new XString(a + b.ToChar());
    }

    public static XString operator +(XString a, string b)
    {
        return new XString(a.ToChar() + b);
    }

    public static XString operator +(sbyte c, XString b)
    {
        // The sbyte is concatenated as its decimal digits, so 5 with "x" gives "5x".
        return new XString(c + b.ToChar());
    }

    public static XString operator +(XString a, sbyte c)
    {
        return new XString(a.ToChar() + c);
    }

    public int Hash()
    {
        return (int)CStringToKey.Call(ToChar());
    }

    public static bool operator ==(XString a, XString b)
    {
        // Two null references are equal; otherwise the texts are compared ordinally, and a left
        // operand holding null text throws.
        if ((object)a == null && (object)b == null)
        {
            return true;
        }
        if ((object)a == null || (object)b == null)
        {
            return false;
        }
        return a.m_str.Equals(b.m_str);
    }

    public static bool operator ==(string a, XString b)
    {
        // A null string never matches, even an XString that holds null.
        if (a == null)
        {
            return false;
        }
        return a.Equals(b.m_str);
    }

    public static bool operator ==(XString a, string b)
    {
        if (b == null)
        {
            return false;
        }
        return b.Equals(a.m_str);
    }

    public static bool operator !=(XString a, XString b)
    {
        return !(a == b);
    }

    public static bool operator !=(string a, XString b)
    {
        return !(a == b);
    }

    public static bool operator !=(XString a, string b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        // A string argument is not an XString, so it goes to base.Equals rather than to a text
        // comparison.
        if (obj is XString)
        {
            return m_str.Equals((obj as XString).m_str);
        }
        return base.Equals(obj);
    }

    /// <summary>
    /// Result of ParseNum; NUM_ERROR is zero and so is the enum's default value.
    /// </summary>
    public enum ENumType : int
    {
        NUM_ERROR = 0,
        NUM_FLOAT = 1,
        NUM_INT = 2,
    }
}
