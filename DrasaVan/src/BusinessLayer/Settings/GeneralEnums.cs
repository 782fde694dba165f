namespace DrasaVan.BusinessLayer.Settings
{
    /// <summary>
    /// Mode numbers the settings store as ints: ColorSection.ColorBandingMode (default 2, the
    /// colour range) and the FacadeSection legend modes.
    /// </summary>
    public static class GeneralEnums
    {
        public enum ColorBandingMode { Two, Three, Range }
    }

    public enum SunExposureMode { CumulativeDaysNumber }

    /// <summary>UDI modes; 1 is the first specialised mode (FacadeSection.UDIMode default).</summary>
    public enum UDIMeasureType { UdiAutonomy500_2000 = 1 }

    /// <summary>New facades are limited to these two view modes; CrispView is the highest.</summary>
    public enum ViewModeType { RunningViewDistance, CrispView }
}
