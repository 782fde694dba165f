using static BridaNex.Helper;

namespace CLI
{
    /// <summary>
    /// GPU sun-at-point and view-sun calculation on the native VSC application (the CPU engine of
    /// these types is RaySCCalc).
    /// </summary>
    internal class VSCCalculation : CalculationBase
    {
        public unsafe VSCCalculation(int width, int height) : base(width, height)
        {
            if (NativeModelHolder.m_nativeMD == null)
                NativeModelHolder.m_nativeMD = NativeModelHolder.Construct();
            VSCApplication* appMemory = (VSCApplication*)Module1.@new(768ul);
            bool appConstructed = false;
            try
            {
                if (appMemory != null)
                    this.m_nativeInstance = Module1.RunVSCCalculation(appMemory, width, height, (SELLARIOCuda.CalcType)CalculationType.VSC, tdr_delay, typeToIgnore);
                appConstructed = true;
            }
            finally
            {
                if (!appConstructed)
                    Module1.delete(appMemory, 768ul);
            }
        }
    }
}
