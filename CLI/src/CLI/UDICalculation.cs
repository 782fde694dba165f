using static BridaNex.Helper;

namespace CLI
{
    /// <summary>
    /// GPU useful daylight illuminance calculation: the native SDA application computes it for the
    /// UDI calculation type (as ClimateDaylightCalc does both on the CPU).
    /// </summary>
    class UDICalculation : SDACalculation
    {
        public UDICalculation(int width, int height, Regulations regulation, CalculationType calctype) : base(width, height, regulation, calctype)
        {
        }
    }
}
