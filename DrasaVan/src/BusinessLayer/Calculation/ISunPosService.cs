/*
 * WCF contracts for a remote calculation service and its callback; Calculate_Spa returns zenith,
 * azimuth, incidence, transit, sunrise and sunset values through ref parameters.
 */
using System.ServiceModel;

namespace DrasaVan.BusinessLayer.Calculation
{
    public interface ISunPosContractCallback
    {
        [OperationContract]
        bool onTestSuccessful();
    }

    /// <summary>
    /// ConfigurationName lets client endpoint configuration refer to this contract as
    /// ISunPosService instead of its full type name.
    /// </summary>
    [ServiceContract(ConfigurationName = "ISunPosService")]
    public interface ISunPosService
    {
        [OperationContract]
        void Calculate_Spa(int spa_year, int spa_month, int spa_day, int spa_hour, int spa_minute, int spa_second, float delta_t, float timezone, float longitude, float latitude, float elevation, float pressure, float temperature, float slope, float azm_rotation, float atmos_refract, int spa_function, ref double zenith, ref double azimuth180, ref double azimuth, ref double incidence, ref double suntransit, ref double sunrise, ref double sunset);

        [OperationContract]
        void AbortConnection();

        [OperationContract]
        int Test(string arg);
    }
}
