// Stands in for Microsoft.Phone.Tasks.MarketplaceDetailTask: there is no store here, so showing its page does nothing.
namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType
    {
        Applications,
    }

    public class MarketplaceDetailTask
    {
        public MarketplaceContentType ContentType { get; set; }

        public void Show()
        {
        }
    }
}
