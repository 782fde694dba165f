/*
 * Routes the view test form's two model steps through RevitUI.RevitContextHandler.Raise instead of
 * running them inside the button click.
 */
namespace SelreVel.Controls
{
    using SelreVel.Events;
    using SelreVel.UIBase;
    using ZENVELOR.CommonForms;
    using ZENVELOR.UIBase;
    using DrasaVan.DataAccessLayer.Framework;
    using System.Collections.Generic;

    internal class RevitViewFrm : ViewFrm
    {

        public RevitViewFrm(ZENVELORBase _uiBase)
            :base(_uiBase)
        {
            
        }

        #region Override

        protected override void GetSetTranslationPoint()
        {
            RevitUI.RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(base.GetSetTranslationPoint), true);
        }

        protected override void VisualizeHrAngles(object args)
        {
            // args is forwarded unchanged, with the viewpoint at index 0 and the list of ray pairs
            // at index 1.
            RevitUI.RevitContextHandler.Raise(args, new RevitEventWrapper<object>.OperationDelegate(VisualizeHrAngles1), true);
        }

        private void VisualizeHrAngles1(object args)
        {
            var lv = (LightVector)((object[])args)[0];
            var frameRays = (List<LightVector[]>)((object[])args)[1];
            var name = "viewHrSightAng";

            // Deletes the old lines held in this group, then stores the new ids from the base
            // drawing overload, so each draw replaces the previous one.
            this.uiBase.EntityBll.DeleteEntity(this.uiBase.GroupBll.GetEntities(name), null);
            this.uiBase.GroupBll.Update(name, base.VisualizeHrAngles(lv,frameRays), true);
        }
        #endregion
    }
}
