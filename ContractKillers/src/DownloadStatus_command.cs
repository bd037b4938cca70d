/// <summary>
/// Commands about a downloadable content file of the store.
/// </summary>
public enum DownloadStatus_command : uint
{
    IDC_FOOTER_DOWNLOAD_ERROR = 3378123255u,
    IDC_FOOTER_VIEW_OFFERS = 4147246299u
}
