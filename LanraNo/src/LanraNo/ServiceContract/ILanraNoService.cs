/*
 * Code-first gRPC service contract. The client sends trial checks, activations and deactivations
 * through ValidateLanraNo, picking the action by the request's RequestType.
 */
using LanraNo.Data;
using ProtoBuf.Grpc;
using System.ServiceModel;

namespace LanraNo.ServiceContract
{
    [ServiceContract]
    public interface ILanraNoService
    {
        [OperationContract]
        LicenseReply ValidateLanraNo(LanraNo.Data.LicenseRequest licenseRequest, CallContext callContext);

        [OperationContract]
        LicenseReply CheckOptionalFeature(LanraNo.Data.LicenseRequest licenseRequest, CallContext callContext);
    }
}
