/*
 * Stores three settable values with no logic of their own: the last shown filter kind, the last
 * selected calculation type and an image-texture flag.
 */
using BridaNex;

namespace SelreVel.Controls
{
    public class ResultFilter
    {
        public enum ResultFilterType
        {
            None,
            Analysis,
            Facade,
            Solid
        }

        public ResultFilterType LastShownFilter { get; set; }

        /// <summary>
        /// Starts as Radiation_Final, while LastShownFilter starts as None and HasImageTexture as
        /// false.
        /// </summary>
        public Helper.CalculationType LastSelectedCalc { get; set; } = Helper.CalculationType.Radiation_Final;

        public bool HasImageTexture { get; set; }
    }
}
