/*
 * Holds the max, mean and min of one parameter at one point in time, and compares by those three
 * values.
 */
namespace VelleLia.Common.Model.Files.Parsing
{
    /// <summary>
    /// Helper Class
    /// </summary>
    public class Sample
    {
        /************************************************************************/
        /* Private members                                                      */
        /************************************************************************/
        #region Private members

        double _max, _mean, _min;

        #endregion

        /************************************************************************/
        /* Public methods                                                       */
        /************************************************************************/
        #region Public methods

        /// <summary>
        /// Contains the Min, Mean and Max value for a parameter.
        /// </summary>
        public Sample(double max, double mean, double min)
        {
            // The arguments come in max, mean, min order, and callers must keep that order even
            // when the file stores the values differently.
            this.Max = max;
            this.Mean = mean;
            this.Min = min;
        }

        #endregion

        /************************************************************************/
        /* Public properties                                                    */
        /************************************************************************/
        #region Public properties

        #region Max
        public double Max
        {
            get { return _max; }
            set { _max = value; }
        }
        #endregion

        #region Mean
        public double Mean
        {
            get { return _mean; }
            set { _mean = value; }
        }
        #endregion

        #region Min
        public double Min
        {
            get { return _min; }
            set { _min = value; }
        }
        #endregion

        #endregion

        public override string ToString()
        {
            // The output order is Min, Max, Mean, which differs from the constructor order.
            return string.Format("Min: {0}, Max: {1}, Mean: {2}", Min, Max, Mean);
        }

        public override bool Equals(object obj)
        {
            // For anything that is not a Sample, including null, this falls back to the base
            // reference comparison, which returns false here.
            if (!(obj is Sample))
                return base.Equals(obj);

            Sample other = obj as Sample;

            // double.Equals treats NaN as equal to NaN, unlike ==, so two samples marked invalid
            // with NaN compare equal.
            return Max.Equals(other.Max) && Mean.Equals(other.Mean) && Min.Equals(other.Min);
        }

        public override int GetHashCode()
        {
            // Uses the same three fields as Equals, so equal samples always hash alike.
            return Max.GetHashCode() ^ Mean.GetHashCode() ^ Min.GetHashCode();
        }
    }
}
