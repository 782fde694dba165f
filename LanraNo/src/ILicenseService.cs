/*
 * WCF duplex service contract whose server can call the client back through
 * ILicenseContractCallback. Operations take the hardware id, license key and product type as plain
 * strings. Trial checks return an int code, feature checks return a bool, and activation and
 * deactivation return a string.
 */
using System;
using System.ServiceModel;

/// <summary>
/// This wcf contract is designed for downward compatibility only
/// </summary>
[ServiceContract(CallbackContract = typeof(ILicenseContractCallback))]
public interface ILicenseService
{
    [OperationContract]
    int CheckTrialLicense(String hardwareID, String licenseKey, String productType);

    [OperationContract]
    string ActivateLicense(String hardwareID, String licenseKey, String productType);

    [OperationContract]
    string ActivateLanraNo(String hardwareID, String licenseKey, String productType, string machineName);

    [OperationContract]
    string DeactivateLicense(String hardwareID, String licenseKey, String productType);

    [OperationContract]
    bool CheckOptionalFeature(String licenseKey, String productType, String featureName);


    [OperationContract]
    int ValidateTrialLicense(String hardwareID, String licenseKey);


    [OperationContract]
    string ActivateSketchupLicense(String hardwareID, String licenseKey);

    [OperationContract]
    string DeactivateSketchupLicense(String hardwareID, String licenseKey);
}
