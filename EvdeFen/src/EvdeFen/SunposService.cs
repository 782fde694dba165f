/*
 * Exposes a native solar position calculation as a WCF service operation. Calculate_Spa passes its
 * date, time, location and atmospheric inputs unchanged to the unmanaged calculate_spa export,
 * which writes the seven ref outputs in place. A nonzero native status becomes a FaultException.
 * The class holds no fields, so AbortConnection's write to Program.Abort is the only state it
 * touches. Test echoes its argument to the console.
 */
using DrasaVan.BusinessLayer.Calculation;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace EvdeFen
{
    /// <summary>
    /// Single instance mode means one object handles every call. IncludeExceptionDetailInFaults
    /// sends exception details, such as the error code message below, back to clients.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]    
    public class SunposService : ISunPosService
    {
        /// <summary>
        /// Binds to the calculate_spa export of SunPos.dll with default marshalling: ints and
        /// floats go by value, and the seven doubles go by reference so the native code writes into
        /// the caller's variables. The short return is a status code, and Calculate_Spa treats zero
        /// as success.
        /// </summary>
        [DllImport("SunPos.dll", EntryPoint = "calculate_spa")]
        static protected extern short calculate_spa(int spa_year, 
                                                    int spa_month, 
                                                    int spa_day, 
                                                    int spa_hour, 
                                                    int spa_minute, 
                                                    int spa_second, 
                                                    float delta_t, 
                                                    float timezone, 
                                                    float longitude, 
                                                    float latitude, 
                                                    float elevation, 
                                                    float pressure, 
                                                    float temperature, 
                                                    float slope, 
                                                    float azm_rotation, 
                                                    float atmos_refract, 
                                                    int spa_function,
                                                    ref double zenith,
                                                    ref double azimuth180,
                                                    ref double azimuth,
                                                    ref double incidence,
                                                    ref double suntransit,
                                                    ref double sunrise,
                                                    ref double sunset);
        
        /// <summary>
        /// Arguments are passed to the native function by position, so their order must match its
        /// signature exactly. Swapping two floats such as longitude and latitude would still
        /// compile but give wrong results.
        /// </summary>
        public void Calculate_Spa(int spa_year,
                                  int spa_month,
                                  int spa_day,
                                  int spa_hour,
                                  int spa_minute,
                                  int spa_second,
                                  float delta_t,
                                  float timezone,
                                  float longitude,
                                  float latitude,
                                  float elevation,
                                  float pressure,
                                  float temperature,
                                  float slope,
                                  float azm_rotation,
                                  float atmos_refract,
                                  int spa_function,
                                  ref double zenith,
                                  ref double azimuth180,
                                  ref double azimuth,
                                  ref double incidence,
                                  ref double suntransit,
                                  ref double sunrise,
                                  ref double sunset)
        {
            // The ref arguments hand the caller's own variables to the native call, so no copying
            // back is needed after it returns.
            short result = calculate_spa(spa_year,
                         spa_month,
                          spa_day,
                          spa_hour,
                          spa_minute,
                          spa_second,
                          delta_t,
                          timezone,
                          longitude,
                          latitude,
                          elevation,
                          pressure,
                          temperature,
                          slope,
                          azm_rotation,
                          atmos_refract,
                          spa_function,
                          ref zenith,
                          ref azimuth180,
                          ref azimuth,
                          ref incidence,
                          ref suntransit,
                          ref sunrise,
                          ref sunset);
            // Any nonzero status, for example 5, becomes a fault with the message "calculate_spa
            // returned error code 5".
            if (result != 0)
                throw new FaultException("calculate_spa returned error code " + result);
        }

        public void AbortConnection()
        {
            // Only sets a shared flag; whatever reacts to it is in code that reads Program.Abort.
            Program.Abort = true;
        }

        /// <summary>
        /// Explicit interface implementation, so Test is reachable only through ISunPosService. It
        /// writes arg without a newline and always returns 1.
        /// </summary>
        int ISunPosService.Test(string arg)
        {
            Console.Write(arg);
            return 1;
        }
    }
}
