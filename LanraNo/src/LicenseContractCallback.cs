/// <summary>
/// Answers the license service's callback contract with fixed strings, whatever the call.
/// </summary>
public class LicenseContractCallback : ILicenseContractCallback
{
	public string onValidationFailed()
	{
		return "Error Message";
	}
	public string onActivationSucceeded()
	{
		return "License File Binary";
	}
}
