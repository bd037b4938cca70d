/*
 * Small static helpers: CHECK returns its condition, ASSERT does nothing, ARR_SIZE returns the
 * array length and GetString decodes bytes as UTF-16 little-endian.
 */
using System;
using System.Text;

namespace com.zenmetor.shared
{
    class GlobalFunctions
    {
        static public bool CHECK(bool check, string msg)
        {
            return check;
        }




        static public void ASSERT(bool check, string msg)
        {
        }

        static public bool RESID_IS_EQUAL(string res1, string res2)
        {
            // A null first string never counts as equal, even to null.
            if (res1 == null) return false;
            return res1.Equals(res2);
        }

        static public int ARR_SIZE(object[] arr)
        {
            return arr.Length;
        }


        static public string GetString(byte[] bytes)
        {
            return Encoding.Unicode.GetString(bytes, 0, bytes.Length);
        }
    }
}
