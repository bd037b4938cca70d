using System.Windows;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Marketplace;

using com.zenmetor.shared;

using DLCFramework;
using static DLCFramework.IsoStorageHelpers;


public class MyOffer
{
    public Offer Offer { get; set; }

    // cache for loaded icons
    ICRenderSurface[] _icons = new ICRenderSurface[(int)IconSize.NumSizes];

    // folders for the image files, one per icon size
    public static string[] OfferImageStoreFolders = new string[] { "ImageSmall", "ImageBig" };
    
    public enum IconSize { Small, Big, NumSizes };

    public MyOffer(Offer offer)
    {
        Offer = offer;
    }

    public string GetImageFileNameForStorage()
    {
        // MUST make it uniq or they will overwrite each other
        return Offer.OfferId.ToString();
    }

    public ICRenderSurface GetIcon(IconSize size)
    {   
        // if we have learned anything this run, use that
        if (_icons[(int)size] == null)
        {
            // generate the right filename
            string fileOnly = GetImageFileNameForStorage();
            string pathOnly = OfferImageStoreFolders[(int)size];
            string pathAndFile = System.IO.Path.Combine(pathOnly, fileOnly);

            // The image is read only after the download completion marker exists. Until then the
            // method returns null.
            if (IsoStore.FileExists(FileDownloadManager.GetCompletionMarkerFilename(pathAndFile)))
            {
                using (Stream stream = IsoStore.OpenFile(pathAndFile, FileMode.Open, FileAccess.Read))
                {
                    // The stream is disposed once the surface is built.
                    _icons[(int)size] = CGameApplet.GetRenderSurfaceFromPngStream(stream);
                }
            }
        }

        return _icons[(int)size];
    }

    public bool IsDurable
    {
        get
        {
            // True when the offer has no asset.
            return (this.Offer.Asset == null);
        }
    }
}
