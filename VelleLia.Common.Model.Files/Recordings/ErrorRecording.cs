/*
 * A Recording holding a list of Alarm entries. The list is not created here and stays null until a
 * caller assigns it.
 */
using System;
using System.Collections.Generic;

namespace VelleLia.Common.Model.Files.Recordings
{
    [Serializable()]
    public class ErrorRecording : Recording
    {
        /************************************************************************/
        /* Private members                                                      */
        /************************************************************************/
        #region Private members

        private List<Alarm> _alarms;

        #endregion

        /// <summary>
        /// The property is named Alarm but holds the whole list.
        /// </summary>
        public List<Alarm> Alarm
        {
            get { return _alarms; }
            set { _alarms = value; }
        }
    }
}
