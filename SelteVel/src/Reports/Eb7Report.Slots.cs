namespace SelteVel.Reports
{
    internal partial class Eb7Report
    {
        /// <summary>Window.SkyComponents slots of the proposed sky component below and above the working plane.</summary>
        private enum ResultType { BelowCrit = 5, AboveCrit = 7 }
    }
}
