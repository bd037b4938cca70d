// Stands in for Silverlight's System.Windows.MessageBox: there is no UI here, so no button is ever pressed.
namespace System.Windows
{
    public enum MessageBoxButton
    {
        OKCancel = 1,
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return MessageBoxResult.None;
        }
    }
}
