/*
 * Pairs a download-work-item callback with a work item and exception matching its parameters.
 */
using System;

namespace DLCFramework
{
    public struct QueuedAction
    {
        public Action<FileDownloadWorkItem, Exception> Action;
        public FileDownloadWorkItem FDWIContext;
        public Exception ExceptionContext;
    }
}
