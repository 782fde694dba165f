/*
 * Declares a duplex callback contract whose task-completed, task-running and task-error notices
 * each follow the WCF Begin/End async pattern. It also declares a struct that pairs forward and
 * backward image films with their depth buffers.
 */
using System;
using System.Windows.Forms;
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer.Framework;

/// <summary>
/// IMBSService names this interface as its CallbackContract. Each Begin method is marked
/// AsyncPattern, so WCF joins it with its matching End method into one operation.
/// </summary>
public interface IContractCallback
{
    #region async

    [System.ServiceModel.OperationContract(AsyncPattern = true)]
    IAsyncResult BeginOnTaskCompleted(ServiceDetails serviceDetails, AsyncCallback callback, object asyncState);
    void EndOnTaskCompleted(IAsyncResult result);

    [System.ServiceModel.OperationContract(AsyncPattern = true)]
    IAsyncResult BeginOnTaskRunning(object input, AsyncCallback callback, object asyncState);
    void EndOnTaskRunning(IAsyncResult result);

    [System.ServiceModel.OperationContract(AsyncPattern = true)]
    IAsyncResult BeginOnTaskError(object input, AsyncCallback callback, object asyncState);
    void EndOnTaskError(IAsyncResult result);
    #endregion


}

namespace ZENVELOR.CommonForms
{
    /// <summary>
    /// Holds one view's output: an image and a z-buffer, each with a backward counterpart.
    /// </summary>
    internal struct ViewResultBundle
    {
        public ImageFilm image;
        public ImageFilm imageBackward;
        public double[] zbuffer;
        public double[] zbufferBackward;
    }

}
