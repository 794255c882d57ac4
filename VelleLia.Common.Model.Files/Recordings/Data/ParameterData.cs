/*
 * Holds one parameter's time-keyed samples together with summary max, min and mean values, which
 * are assigned from outside and stay 0 until set. The name, unit and friendly name come from the
 * Parameter value through ParameterHelper, and their setters discard anything assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VelleLia.Common.Model.Files.Parsing;

namespace VelleLia.Common.Model.Files.Recordings.Data
{
    /// <summary>
    /// Marked serializable, which covers the private fields, including the sample dictionary.
    /// </summary>
    [Serializable()]
    public class ParameterData
    {
        /************************************************************************/
        /* Private members                                                      */
        /************************************************************************/
        #region Private members
        private Parameter _parameter;
        /// <summary>
        /// These summary values are never computed here, and only setters change them.
        /// </summary>
        private double _max, _min, _mean;
        private Dictionary<DateTime, Sample> _samples;

        #endregion

        /************************************************************************/
        /* Public methods                                                       */
        /************************************************************************/
        public ParameterData(Parameter parameter)
        {
            // Keyed by sample time, so adding a second sample at the same DateTime throws.
            this.Samples = new Dictionary<DateTime, Sample>();

            _parameter = parameter;
        }

        /************************************************************************/
        /* Public properties                                                    */
        /************************************************************************/
        public string Name
        {
            get { return this._parameter.ToString(); }
            // Assignments are ignored, and the name always follows the parameter.
            set { }
        }

        public string FriendlyName
        {
            get { return ParameterHelper.GetParameterName(_parameter); }
            set { }
        }

        public double Max
        {
            get { return _max; }
            set { _max = value; }
        }

        public double Min
        {
            get { return _min; }
            set { _min = value; }
        }

        public double Mean
        {
            get { return _mean; }
            set { _mean = value; }
        }

        public DateTime StartTime
        {
            // First and Last throw InvalidOperationException when there are no samples. The result
            // depends on the dictionary's enumeration order.
            get { return this.Samples.First().Key; }
        }

        public DateTime StopTime
        {
            get { return this.Samples.Last().Key; }
        }

        public Dictionary<DateTime, Sample> Samples
        {
            get { return _samples; }
            set { _samples = value; }
        }

        public bool DisplayInAnalysisView
        {
            // Only LightUnitCurrent is hidden from the analysis view.
            get { return _parameter != Parameter.LightUnitCurrent; }
        }

        public string Unit
        {
            get { return ParameterHelper.GetParameterUnit(_parameter); }
            set { }
        }

        public Parameter ParameterType
        {
            get { return _parameter; }
        }
    }
}
