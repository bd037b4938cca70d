// Stands in for Silverlight's System.Windows.Deployment (the application's deployment and its UI dispatcher).
using System.Windows.Threading;

namespace System.Windows
{
    public sealed class Deployment
    {
        public static Deployment Current { get; } = new Deployment();

        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }
}
