using System;
using NPack;

namespace URandom {

    /// <summary>
    /// Functions for dealing with deviates taken from the Gamma probability distribution. 
    /// </summary>
    public static class GammaDistribution {

        /// <summary>
        /// Converts a series of uniform 0-1 deviate into a series of Gamma distributed deviates.
        /// </summary>
        /// <param name="_rand">An instance of a Mersenne Twister deviate generator.</param>
        /// <param name="ia">The order of the <paramref name="ia"/> th Gamma distribution.</param>
        public static float Normalize(ref MersenneTwister _rand, int ia) {
            // Order 1 is accepted. Zero or negative orders throw.
            if (ia < 1) {
                throw new ArgumentException(
                    "Error in Gamma Distribution. Argument ia should be an integer > 1");
            }

            int j;
            float am, s, g, x, e, f;
            // For small orders, a sum of ia exponential deviates is used, computed as -ln of the
            // product of ia uniforms.
            if (ia < 6) {
                x = 1.0f;
                for (j = 1; j <= ia; j++) {
                    x *= _rand.NextSingle(true);
                }
                x = (float)(-Math.Log(x));
            } else {
                // For larger orders, a rejection method is used. The point (e, f) is kept inside
                // the unit half-disc, so s = f/e is the tangent of a uniform angle.
                do {
                    do {
                        do {
                            e = _rand.NextSingle(true);
                            f = 2 * _rand.NextSingle(true) - 1.0f;
                        } while (((e * e) + (f * f)) > 1);
                        s = f / e;
                        am = ia - 1;
                        g = (float)(Math.Sqrt(2.0 * am + 1.0));
                        x = g * s + am;
                    } while (x <= 0.0f);
                    // The acceptance ratio of the gamma density to the comparison function. A
                    // candidate is rejected when a fresh uniform exceeds it.
                    s = (float)((1.0f + s * s) * Math.Exp(am * Math.Log(x / am) - g * s));
                } while (_rand.NextSingle(true) > s);
            }
            return x;
        }
    }
}
