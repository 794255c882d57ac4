/*
 * Holds the maximum, mean and minimum Sample of an aggregate as one value that is read-only from
 * outside, with equality over all three samples and a hash built from them.
 */
using System;
using System.Linq;
using VelleLia.Common.Model.Files.Parsing;


namespace VelleLia.Common.VisualComponents.ViewModels.Accessories
{
    class AggregatedSample
    {
        public AggregatedSample(Sample max, Sample mean, Sample min)
        {
            this.Max = max;
            this.Mean = mean;
            this.Min = min;
        }

        public Sample Max
        {
            get;
            private set;
        }

        public Sample Mean
        {
            get;
            private set;
        }

        public Sample Min
        {
            get;
            private set;
        }

        public override string ToString()
        {
            return string.Format("Min: ({0}), Max: ({1}), Mean: ({2})", this.Min, this.Max, this.Mean);
        }

        /// <summary>
        /// Equal only when all three samples compare equal through Sample.Equals; any other type
        /// falls back to Object.Equals, which compares references.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(!(obj is AggregatedSample))
                return base.Equals(obj);

            AggregatedSample other = obj as AggregatedSample;

            if (this.Max.Equals(other.Max)
                && this.Mean.Equals(other.Mean)
                && this.Min.Equals(other.Min))
                return true;

            return false;
        }

        public override int GetHashCode()
        {
            // XOR of the three hashes keeps equal instances hashing alike; it ignores order, so
            // swapping Max and Min gives the same hash.
            return this.Max.GetHashCode() ^ this.Mean.GetHashCode() ^ this.Min.GetHashCode();
        }

        
    }
}
