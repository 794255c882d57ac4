/*
 * Event data that carries the name of a newly available file to the handlers of an event.
 */
using System;

namespace VelleLia.AdsDiagnostics.Core
{
    public class FileAvailableEventArgs : EventArgs
    {
        public FileAvailableEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }
}
