using System;
using System.IO;
using com.zenmetor.shared;
/// <summary>
/// CNGSUtil
/// </summary>
public class CNGSUtil
{
    // Methods
    //



    static public char[] Base64Encode(byte[] src, uint size)
    {
        // Output length is the Base64 length: 4/3 of the input, rounded up to a multiple of 4. For
        // 10 bytes, 13 becomes 16, which holds 14 data characters and two '=' pads.
        long outCount = (long) (1.3333333333333333 * src.Length);
        if (outCount % 4 != 0)
        {
            outCount += (4 - outCount % 4);
        }//End if
        char[] dest = new char[outCount];
        Convert.ToBase64CharArray(src, 0, src.Length, dest, 0);
        return dest;
    }

    static public int Base64Decode(ref byte[] dest, char[] src, int srclen)
    {
        // The whole src array is decoded, so it must hold complete Base64 text. dest must be at
        // least as long as the decoded data, or CopyTo throws.
        byte[] buf = Convert.FromBase64CharArray(src, 0, src.Length);
        buf.CopyTo(dest, 0);
        // The return value is dest's full length, not the count of decoded bytes.
        return dest.Length;
    }

    static public CStrChar WStrToCStr(CStrWChar msg)
    {
        CStrChar ret = new CStrChar((CStrChar)msg);

        return ret;
    }

    static public void IntegerToString(int value, ref CStrWChar str)
    {
        str = value.ToString();
    }
    /// <summary>
    /// Return a message's data component as a String.
    /// </summary>
    /// <param name="pMessage">Map to find the string value in</param> 
    /// <param name="accessString">String value to access in the map</param> 
    /// <returns>Empty String if value not found, else String</returns>
    static public CStrWChar GetMessageDataString(CObjectMap pMessage, CStrWChar accessString, CStrWChar separator)
    {
        // Variables
        CStrWChar ret = new CStrWChar();


        // Logic
        CObjectMapValue theData = pMessage.getDataAt(accessString, separator);
        // A missing key, or a value of any non-string type, leaves the empty string created above
        // as the result.
        if ((theData != null) &&
            (theData.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_STRING))
        {
            ret = ((CObjectMapString)theData).get();
        }
        return ret;
    }//End CNGSUtil::GetMessageDataString(accessString,...)

    static public CStrWChar GetMessageDataString(CObjectMap pMessage, CStrWChar accessString)
    {
        // Comma is the default separator.
        return CNGSUtil.GetMessageDataString(pMessage, accessString, ",");
    }//End CNGSUtil::GetMessageDataString(accessString)

    /**
    * Takes a string and mangles it via a pair of keys. Intended for file names with sensitive info.
    *
    * @param    out   The mangled data.
    * @param    wszA  The first key to be used.
    * @param    wszB  The second key to be used.
    *
    * @return   A SwpError describing any error that occurred.
    */
    static public SwpError ObfuscateString(out tDataBlock outData, char[] wszA, char[] wszB)
    {
        // Variables
        SwpError ret = SwpError.SWP_ERROR_NONE;
        byte[] buf = null;
        uint len = (uint)0;


        // Logic
        if ((wszA != null) && (wszB != null))
        {
            // Precalculate tide data buffer
            uint lenA = (uint)wszA.Length;
            uint lenB = (uint)wszB.Length;

            // First... Magic mark and TIDE Data
            int magicNum = 8;
            // Layout is 8 header bytes (lenA then lenB, 4 bytes each as uint), then 2 bytes per
            // key character. Keys of 3 and 5 chars need 8 + 16 = 24 bytes.
            len = (uint)magicNum + (uint)(2 * (lenA + lenB));

            // An empty key is rejected here. It would also make the % lenB and % lenA below divide
            // by zero.
            if ((lenA > 0) && (lenB > 0))
            {
                buf = new Byte[len];
                if (buf != null)
                {
                    // The writer fills buf in place, and the stream over buf cannot grow past len.
                    MemoryStream o = new MemoryStream(buf);
                    BinaryWriter oWriter = new BinaryWriter(o);

                    oWriter.Write(lenA);
                    oWriter.Write(lenB);

                    // Mangle the data.
                    char[] bufA = new char[lenA];
                    char[] bufB = new char[lenB];

                    for (uint i = 0; i < lenA; ++i)
                    {
                        bufA[i] = (char)((wszA[i]) ^ (wszB[((i + 1) % lenB)]));
                    }

                    for (uint i = 0; i < lenB; ++i)
                    {
                        bufB[i] = (char)((wszB[i]) ^ (bufA[((i) % lenA)]));
                    }

                    oWriter.Write(bufB); //Flipped
                    oWriter.Write(bufA); //Flipped
                }
                else
                {
                    ret = SwpError.SWP_ERROR_OUTOF_MEMORY;
                    len = (uint)0;
                }
            }
            else
            {
                ret = SwpError.SWP_ERROR_BAD_PARAMS;
                len = (uint)0;
            }
        }

        // With a null key, ret stays SWP_ERROR_NONE and outData carries null data and zero length.
        outData = new tDataBlock();
        outData.pData = buf;
        outData.length = len;
        return ret;
    }

    /**
     * Takes a string and de-mangles it. Intended for file names with sensitive info.
     *
     * @param    out   The de-mangled data.
     * @param    wszA  The first key to be used.
     * @param    wszB  The second key to be used.
     * @param    lenA  Length of the first key.
     * @param    lenB  Length of the second key.
     *
     * @return   A SwpError describing any error that occurred.
     */
    static public SwpError DeObfuscateString(out tDataBlock outData, char[] wszA, char[] wszB, uint lenA, uint lenB)
    {
        // Variables
        SwpError ret = SwpError.SWP_ERROR_NONE;
        byte[] buf = null;
        uint len = (uint)0;


        // Logic
        if ((wszA != null) && (wszB != null))
        {
            // Precalculate tide data buffer
            len = (uint)(2 * (lenA + lenB));

            if ((lenA > 0) && (lenB > 0))
            {
                buf = new Byte[len];
                if (buf != null)
                {
                    MemoryStream o = new MemoryStream(buf);
                    BinaryWriter oWriter = new BinaryWriter(o);

                    // De-mangle the data.
                    char[] bufA = new char[lenA];
                    char[] bufB = new char[lenB];

                    // wszA holds the mangled text: first lenB chars of B's part, then lenA chars
                    // of A's part, so it needs at least lenA + lenB chars. wszB is only
                    // null-checked.
                    System.Array.Copy(wszA, 0, bufB, 0, (int)lenB);
                    System.Array.Copy(wszA, (int)lenB, bufA, 0, (int)lenA);

                    // Undoing runs in reverse of mangling: B first, using the still mangled A,
                    // then A, using the restored B.
                    for (uint i = 0; i < lenB; ++i)
                    {
                        bufB[i] = (char)((bufB[i]) ^ (bufA[i % lenA]));
                    }

                    for (uint i = 0; i < lenA; ++i)
                    {
                        bufA[i] = (char)((bufA[i]) ^ (bufB[((i + 1) % lenB)]));
                    }

                    oWriter.Write(bufB); //Flipped
                    oWriter.Write(bufA); //Flipped
                }
                else
                {
                    ret = SwpError.SWP_ERROR_OUTOF_MEMORY;
                    len = (uint)0;
                }
            }
            else
            {
                ret = SwpError.SWP_ERROR_BAD_PARAMS;
                len = (uint)0;
            }
        }
        outData = new tDataBlock();
        outData.pData = buf;
        outData.length = len;
        return ret;
    }
}
