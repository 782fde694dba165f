/*
 * Runs the render form's actions through RevitUI.RevitContextHandler.Raise. RevitRenderFrm wraps
 * three RenderFrm methods as delegates instead of calling them directly. RevitGPURenderFrm only
 * forwards its constructor.
 */
namespace SelreVel.Controls
{
    using ZENVELOR.CommonForms;
    using SelreVel.Events;
    using ZENVELOR.UIBase;
    using DrasaVan.DataAccessLayer.Framework;
    using SelreVel.UIBase;

    internal class RevitRenderFrm : RenderFrm
    {
        internal RevitRenderFrm(ZENVELORBase _uiBase) : base(_uiBase)
        {
        }

        #region Override
        protected override void PickCameraFromModel()
        {
            RevitUI.RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(base.PickCameraFromModel));
        }

        protected override void StartStopRender(object _renderingGroup)
        {
            // The rendering group goes to Raise as the operation's argument, and
            // base.StartStopRender receives it through the OperationDelegate.
            RevitUI.RevitContextHandler.Raise(_renderingGroup, new RevitEventWrapper<object>.OperationDelegate(base.StartStopRender));
        }

        protected override void LoadAllCameras()
        {
            RevitUI.RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(base.LoadAllCameras), true);
        }


        #endregion
    }
    internal class RevitGPURenderFrm : GPURenderForm
    {
        internal RevitGPURenderFrm(ZENVELORBase _uiBase) : base(_uiBase)
        {
        }
    }
}
