/*
 * A Recording whose content is a list of ErrorLog entries. The list is not created here, so it
 * stays null until assigned.
 */
using System;
using System.Collections.Generic;

using VelleLia.Common.Model.Files.Parsing;

namespace VelleLia.Common.Model.Files.Recordings
{
    [Serializable()]
    public class ErrorLogRecording : Recording
    {
        /************************************************************************/
        /* Private members                                                      */
        /************************************************************************/
        #region Private members

        private List<ErrorLog> _errorLog;

        #endregion

        /// <summary>
        /// Exposes the same list instance that was assigned, without copying it.
        /// </summary>
        public List<ErrorLog> ErrorLog
        {
            get { return _errorLog; }
            set { _errorLog = value; }
        }
    }
}
