/*
 * Duplex WCF client for the license service. Each operation forwards its arguments unchanged to
 * the channel and returns the service's reply, while callbacks are delivered to the object held in
 * the InstanceContext given to the constructor.
 */
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;

public class LicenseServiceClient : System.ServiceModel.DuplexClientBase<ILicenseService>, ILicenseService {
    
    /// <summary>
    /// Binding and address come from the application's configuration for this contract.
    /// </summary>
    public LicenseServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
            base(callbackInstance) {
    }
    
    public LicenseServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(callbackInstance, binding, remoteAddress) {
    }
    
    /// <summary>
    /// Forwards the call and returns the service's integer result as is.
    /// </summary>
    public int CheckTrialLicense(string hardwareID, string licenseKey, string productType) {
        return base.Channel.CheckTrialLicense(hardwareID, licenseKey, productType);
    }
    
    public string ActivateLicense(string hardwareID, string licenseKey, string productType) {
        return base.Channel.ActivateLicense(hardwareID, licenseKey, productType);
    }
    
    /// <summary>
    /// Unlike ActivateLicense, this call also sends the machine name.
    /// </summary>
    public string ActivateLanraNo(string hardwareID, string licenseKey, string productType, string machineName) {
        return base.Channel.ActivateLanraNo(hardwareID, licenseKey, productType, machineName);
    }
    
    public string DeactivateLicense(string hardwareID, string licenseKey, string productType) {
        return base.Channel.DeactivateLicense(hardwareID, licenseKey, productType);
    }
    
    public bool CheckOptionalFeature(string licenseKey, string productType, string featureName) {
        return base.Channel.CheckOptionalFeature(licenseKey, productType, featureName);
    }
    
    public int ValidateTrialLicense(string hardwareID, string licenseKey) {
        return base.Channel.ValidateTrialLicense(hardwareID, licenseKey);
    }
    
    public string ActivateSketchupLicense(string hardwareID, string licenseKey) {
        return base.Channel.ActivateSketchupLicense(hardwareID, licenseKey);
    }
    
    public string DeactivateSketchupLicense(string hardwareID, string licenseKey) {
        return base.Channel.DeactivateSketchupLicense(hardwareID, licenseKey);
    }
}
