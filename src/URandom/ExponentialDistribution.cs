using System;
using NPack;

namespace URandom {


    public static class ExponentialDistribution {

        /// <summary>
        /// Transforms a single uniform 0-1 deviate into an exponentially distributed deviate.
        /// </summary>
        /// <param name="randx">The uniformly distributed deviate.</param>
        /// <param name="lambda">
        /// The inverse mean of the deviates to be taken from the exponential distribution.
        /// </param>
        /// <returns>A deviate from the exponential distribution.</returns>
        public static float Normalize(float randx, float lambda) {

            //Transform the uniformly distributed deviate randx into a deviate tx from the exponential dist
            return Convert.ToSingle((Math.Log(1.0f - randx)) / (-lambda));
        }
    }
}
