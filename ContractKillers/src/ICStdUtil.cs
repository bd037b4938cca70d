/*
 * Provides static helpers with C-library names over .NET string and clock APIs. SPrintF rewrites a
 * printf-style format into a numbered composite format and passes it to XString.Format.
 */
using System;
using System.Text;

public class ICStdUtil
{
    public  static  uint    GetTimeSeconds()
    {
        // Unix time in whole seconds from UTC, cast to uint.
        return (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    public  static  uint    GetUpTimeMS()
    {
        // Milliseconds since 0001-01-01 on the local clock, narrowed to uint; the value can jump
        // when the clock or time zone changes.
        return (uint)(DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond);
    }

    // compare to strings
    public  static  int     StrCmp(string a, string b)
    {
        // Returns any negative, zero or positive value from the culture-aware CompareTo, not only
        // -1, 0 or 1.
        return a.CompareTo(b);
    }

    public static int WcsLen(string s)
    {
        return s.Length;
    }

    public  static int StrLen(string s)
    {
        return s.Length;
    }

    public static string StrStr(string a, string b, int startIndex = 0)
    {
        // Returns the suffix of a from the first match at or after startIndex, so StrStr("abcdef",
        // "cd") gives "cdef"; returns null when there is no match.
        int p = a.IndexOf(b, startIndex);

        if (p != -1)
            return a.Substring(p);

        return null;
    }

    public static int SPrintF(out string dest, string format, params object[] args)
    {
        StringBuilder newFormat = new StringBuilder();
        
        int index = -1;
        int fmtArg = 0;

        while (++index < format.Length)
        {
          if (format[index] != '%')
          {
            newFormat.Append(format[index]);
          }
          else if (format[index+1]=='s' || format[index+1]=='i' || format[index+1]=='d') //%s or %i
          {
            // Each %s, %i or %d becomes the next numbered placeholder, so "%s has %d" becomes "{0}
            // has {1}".
            newFormat.Append("{"+fmtArg+"}");
            fmtArg++;
            index++;
          }
          else
          {
            // Other specifiers are read up to the next i, s or d and take the next argument.
            index++;
            // For example, "%5d" becomes one placeholder. If no i, s or d follows, the rest of the
            // format is dropped.
            while (index<format.Length && format[index]!='i' && format[index]!='s' &&format[index]!='d')
            {
              index++;
            }
            if (index<format.Length)
            {
              newFormat.Append("{"+fmtArg+"}");
              fmtArg++;
            }

            System.Console.WriteLine("Warning: Unsupported format specifier: {0}.", format);
          }
        }

        // Format the new format string with the given arguments.

        dest = (string)(XString.Format(newFormat.ToString(), args));

        // Returns the length of the formatted string.
        return dest.Length;
    }
}
