/*
 * Passes each IMBSService operation straight to the channel that DuplexClientBase opens to the
 * remote address, adding no logic of its own. The callback instance given to the constructor
 * receives the service's calls back over the same duplex session.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

/// <summary>
/// Duplex client of the calculation service (IMBSService, hosted by IxmeRa): each call is handed
/// to the service channel, and the service calls back through IContractCallback.
/// </summary>
public class RasterizeServiceClient : DuplexClientBase<IMBSService>, IMBSService
{
    public RasterizeServiceClient(InstanceContext callbackInstance, Binding binding, EndpointAddress remoteAddress)
        : base(callbackInstance, binding, remoteAddress)
    {
    }

    public object TestService(object param) => Channel.TestService(param);

    public object BeginModelCalc(Dictionary<GROUPS, ModelDetails> modelDetails, ProjectDetails projSettings, Settings userSettings, MaterialLibrary materialLib)
        => Channel.BeginModelCalc(modelDetails, projSettings, userSettings, materialLib);

    public void EndModelCalc() => Channel.EndModelCalc();

    /// <summary>
    /// Entity calculation follows the asynchronous Begin/End pattern. EndEntityCalc must be called
    /// with the IAsyncResult returned here to get the resulting ServiceDetails.
    /// </summary>
    public IAsyncResult BeginEntityCalc(ServiceDetails serviceDetails, AsyncCallback callback, object state)
        => Channel.BeginEntityCalc(serviceDetails, callback, state);

    public ServiceDetails EndEntityCalc(IAsyncResult result) => Channel.EndEntityCalc(result);

    public IAsyncResult BeginConvertModel(Dictionary<GROUPS, ModelDetails> modelDetails, AsyncCallback callback, object asyncState)
        => Channel.BeginConvertModel(modelDetails, callback, asyncState);

    public bool EndConvertModel(IAsyncResult result) => Channel.EndConvertModel(result);

    /// <summary>
    /// This is the blocking counterpart of the BeginConvertModel and EndConvertModel pair.
    /// </summary>
    public bool ConvertModel(Dictionary<GROUPS, ModelDetails> modelDetails) => Channel.ConvertModel(modelDetails);
}
