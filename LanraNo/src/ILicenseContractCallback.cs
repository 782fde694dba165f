/*
 * Callbacks the license server can invoke on a connected client; each is request-reply and waits
 * for a string answer.
 */
using System.ServiceModel;

public interface ILicenseContractCallback
{
    [OperationContract(IsOneWay = false)]
    string onValidationFailed();

    [OperationContract(IsOneWay = false)]
    string onActivationSucceeded();
}
