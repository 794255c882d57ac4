using System;
using VelleLia.Common.Communication.Interfaces;
using VelleLia.Common.Model.SignalValues;
using Quavono.MvvmLibrary.ViewModels;

namespace VelleLia.Common.VisualComponents.ViewModels.SignalValues
{
    /// <summary>
    /// Generisk viewmodel för att visa signalers värden
    /// </summary>
    public class SignalValueViewModel<T> : ViewModelBase
    {

        protected SignalValue<T> _signalValue;

        /// <summary>
        /// Konstruktor som utgår från befintlig signal
        /// </summary>
        public SignalValueViewModel(SignalValue<T> signalValue)
        {
            _signalValue = signalValue;
            // Only this constructor subscribes to ValueChanged. View models built from a value or
            // a unit never raise PropertyChanged for Value.
            _signalValue.ValueChanged += new EventHandler(OnSignalValueChanged);
        }

        /// <summary>
        /// Konstruktor som utgår från givet värde
        /// </summary>
        public SignalValueViewModel(T value)
        {
            // The new signal is private to this view model, so Value keeps the given value unless
            // a derived class changes it.
            _signalValue = new SignalValue<T>();
            _signalValue.Value = value;
        }

        /// <summary>
        /// Konstruktor som utgår från given enhet
        /// </summary>
        public SignalValueViewModel(string unit)
        {
            _signalValue = new SignalValue<T>();
            _signalValue.Unit = unit;
        }

        /// <summary>
        /// Reagerar på att värdet på signalen har ändrats
        /// </summary>        
        private void OnSignalValueChanged(object sender, EventArgs e)
        {
            HandleValueChanged();
        }

        /// <summary>
        /// Reagerar på att värdet på signalen har ändrats
        /// </summary>
        protected virtual void HandleValueChanged()
        {
            // Derived classes can override this to notify further properties. The base notifies
            // only Value.
            RaisePropertyChanged("Value");
        }

        //
        // Publika egenskaper
        //

        public T Value { get { return _signalValue.Value; } }
        public string SignalName { get { return _signalValue.SignalName; } }
        public string MibName { get { return _signalValue.MibName; } }
        public bool IsDefined { get { return _signalValue.IsDefined; } }
        public string Unit { get { return _signalValue.Unit; } }
        /// <summary>
        /// Exposes the wrapped SignalValue itself rather than a copy.
        /// </summary>
        public ISignal Signal { get { return _signalValue; } }   


        //
        // Andra publika metoder
        //

        public override string ToString()
        {
            return string.Format("ViewModel: {0} [{1}]", this.MibName, this.Value);
        }
    }
}
