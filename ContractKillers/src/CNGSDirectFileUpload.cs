using DorreVan;

// This is a stub
public class CNGSDirectFileUpload
{
    public CNGSDirectFileUpload()
    {
    }
}
