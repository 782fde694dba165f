using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ServiceModel;
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.Settings;


#region Interface IMBSService
[GeneratedCode("System.ServiceModel", "4.0.0.0")]
[ServiceContract(ConfigurationName = "IMBSService", CallbackContract = typeof(IContractCallback))]
public interface IMBSService
{
    [OperationContract(Action = "http://tempuri.org/IMBSService/TestService", ReplyAction = "http://tempuri.org/IMBSService/TestServiceResponse")]
    Object TestService(Object param);

    [OperationContract]
    Object BeginModelCalc(Dictionary<GROUPS, ModelDetails> modelDetails, ProjectDetails projSettings, Settings userSettings, MaterialLibrary materialLib);

    [OperationContract(IsOneWay = true, Action = "http://tempuri.org/IMBSService/EndModelCalc")]
    void EndModelCalc();

    [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IMBSService/EntityCalc", ReplyAction = "http://tempuri.org/IMBSService/EntityCalcResponse")]
    IAsyncResult BeginEntityCalc(ServiceDetails serviceDetails, AsyncCallback callback, object state);
    ServiceDetails EndEntityCalc(IAsyncResult result);

    [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IMBSService/ConvertModel", ReplyAction = "http://tempuri.org/IMBSService/ConvertModelResponse")]
    IAsyncResult BeginConvertModel(Dictionary<GROUPS, ModelDetails> modelDetails, AsyncCallback callback, object asyncState);
    bool EndConvertModel(IAsyncResult result);

    [OperationContract(Action = "http://tempuri.org/IMBSService/ConvertModel", ReplyAction = "http://tempuri.org/IMBSService/ConvertModelResponse")]
    bool ConvertModel(Dictionary<GROUPS, ModelDetails> modelDetails);
}
#endregion
