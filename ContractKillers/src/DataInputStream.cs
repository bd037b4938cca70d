using System;
using com.zenmetor.shared;

public class DataInputStream : CArrayInputStream
{
    private string m_resourceId;
    /// <summary>
    /// Tries the resource manager first and falls back to the current content manager when no
    /// resource exists.
    /// </summary>
    public DataInputStream(string resourceId)
    {
        m_resourceId = resourceId;

        CResource resource = null;
        CApp.GetResourceManager().CreateResource(resourceId, out resource);

        if (resource == null)
        {
            try
            {
                String filename = (String)App.RM().getFilename(resourceId);
                // Content manager asset names carry no extension; "x.bin" becomes "x".
                StripExtension(ref filename);
                binary data = CApplet.GetInstance().GetCurContentMgr().Load<binary>(filename);
                this.Open(data.m_data, (uint)data.m_data.Length);
            }
            catch (Exception exc)
            {
                // Failure is recorded, not thrown; callers check GetFail.
                m_fail = true; // Treat all open/read errors as general failures
            }
        }
        else
        {
            CBinary resourceData = (CBinary)resource.GetData();
            this.Open(resourceData.GetData(), resourceData.GetSize());
        }
    }

    private void StripExtension(ref string path)
    {
        if (path.EndsWith(".bin") || path.EndsWith(".dat"))
        {
            path = path.Substring(0, path.Length - 4);
        }
    }

    public void ReadUtfIntoCString(byte[] array)
    {
        // Save the original endian value. We need to set it to
        // little while reading the utf string, then reset
        // back to what it was to the endian value.
        Boolean oldEndian = GetEndian();

        SetEndian(true);
        uint length = ReadUInt16();
        // One extra byte holds a zero terminator; a length of 3 gives 4 bytes.
        Read(array, length);
        array[length] = 0;

        SetEndian(oldEndian);
    }

}
