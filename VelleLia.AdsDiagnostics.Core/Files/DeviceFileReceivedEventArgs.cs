using System;
using System.Linq;
using System.IO;
using VelleLia.Common.Model.Files;

namespace VelleLia.AdsDiagnostics.Core.Files
{
    /// <summary>
    /// Holds information about the file received from the device.
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public class DeviceFileReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceFileReceivedEventArgs"/> class.
        /// </summary>
        /// <param name="fileType">Type of the file.</param>
        /// <param name="file">The file.</param>
        public DeviceFileReceivedEventArgs(FileType fileType, FileInfo file)
        {
            FileType = fileType;
            // Neither argument is checked, so File may be null. FileInfo caches attributes such as
            // Length and Exists, so a handler should call Refresh if the file may have changed
            // since.
            File = file;
        }

        /// <summary>
        /// Gets the file.
        /// </summary>
        /// <value>
        /// The file.
        /// </value>
        public FileInfo File
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the type of the file.
        /// </summary>
        /// <value>
        /// The type of the file.
        /// </value>
        public FileType FileType
        {
            get;
            // FileType is set apart from the file's name or extension, and nothing here checks
            // that the two agree.
            private set;
        }
    }

}
