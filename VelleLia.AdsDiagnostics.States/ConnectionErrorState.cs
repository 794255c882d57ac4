/*
 * Keeps one shared, observable list of connection error descriptions and collapses every change to
 * it into a single parameterless Changed event. Changed also fires when ApplicationState reports a
 * connection status flip, because the online and offline answers of HasConnectionErrors and
 * FirstRelevantError depend on ApplicationState.IsConnected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VelleLia.Common.ErrorHandling;

namespace VelleLia.AdsDiagnostics.States
{
    public static class ConnectionErrorState
    {

        #region Members

        private static ObservableCollection<ConnectionErrorDescription> _connectionErrors = new ObservableCollection<ConnectionErrorDescription>();

        private static EventHandler _changed = (e, a) => { };

        public static event EventHandler Changed
        {
            add { _changed += value; }
            remove { _changed -= value; }
        }

        #endregion Members

        #region Constructor

        /// <summary>
        /// Removes every entry whose ConnectionError matches. The index only advances when nothing
        /// was removed, since a removal shifts the next item into the same slot. Each removal
        /// raises CollectionChanged, so Changed fires once per removed entry.
        /// </summary>
        public static void ClearError(ConnectionError connectionError)
        {
            int i = 0;
            while (i < _connectionErrors.Count)
            {
                if (_connectionErrors[i].ConnectionError == connectionError)
                    _connectionErrors.Remove(_connectionErrors[i]);
                else
                    i++;
            }
        }

        /// <summary>
        /// Runs on first use of this class and wires both sources of Changed. If
        /// ConnectionStatusChanged is not hooked, listeners would keep showing stale relevance
        /// results after going on- or offline.
        /// </summary>
        static ConnectionErrorState()
        {
            _connectionErrors.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnConnectionErrorsChanged);
            ApplicationState.ConnectionStatusChanged += new EventHandler<Quavono.General.Events.ValueChangedEventArgs<bool>>(OnConnectionStatusChanged);
        }

        private static void OnConnectionStatusChanged(object sender, Quavono.General.Events.ValueChangedEventArgs<bool> e)
        {
            _changed(null, EventArgs.Empty);
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Any exception during the query is reported as true, so a failure counts as the error
        /// being present.
        /// </summary>
        public static bool HasError(ConnectionError connectionError)
        {
            try
            {
                return (from ConnectionErrorDescription ced in _connectionErrors
                        where ced.ConnectionError == connectionError
                        select ced).Count() > 0;
            }
            catch { return true; }
        }


        public static ObservableCollection<ConnectionErrorDescription> ConnectionErrors
        {
            get { return _connectionErrors; }
        }


        /// <summary>
        /// Example: a single error with OnlyRelevantOnline set gives true while connected and false
        /// while disconnected.
        /// </summary>
        public static bool HasConnectionErrors
        {
            get
            {
                if (ApplicationState.IsConnected)
                    return _connectionErrors.Count > 0;
                else
                {
                    // Ignore errors only relevant when online...
                    return (from ConnectionErrorDescription ce in _connectionErrors
                            where ce.OnlyRelevantOnline == false
                            select ce).Count() > 0;
                }
            }
        }

        public static ConnectionErrorDescription FirstError
        {
            get { return _connectionErrors.FirstOrDefault(); }
        }

        /// <summary>
        /// Returns null when the list is empty. When disconnected, it also returns null if every
        /// entry is online-only.
        /// </summary>
        public static ConnectionErrorDescription FirstRelevantError
        {
            get
            {
                if (ApplicationState.IsConnected)
                {
                    return FirstError;
                }
                else
                {
                    // Ignore errors only relevant when online...
                    return (from ConnectionErrorDescription ce in _connectionErrors
                            where ce.OnlyRelevantOnline == false
                            select ce).FirstOrDefault();
                }
            }
        }

        #endregion Properties

        #region Event Handlers

        private static void OnConnectionErrorsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            _changed(null, EventArgs.Empty);
        }

        #endregion Event Handlers
    }
}
