/*
 * Runs a plan-view command that checks, in order, that the view is a plan, that the project has
 * the named material, and that the view contains filled regions, then opens a modal window with
 * the command data. Each failed check shows a prompt dialog and returns, and any exception's
 * message is shown the same way.
 */
using System;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using BGYCommon;
using Mep_Tools.Data;

namespace CreateSpecialShapedPostPouringBelt
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class CreateSpecialShapedPostPouringBeltCmd: BGYIExternalCommand
    {
        public override void MyExcute()
        {
            try
            {
                var dnView = cmdRvt.View;
                // The view is made active before the type check, so it becomes active even when
                // the check then rejects it.
                cmdRvt.UiDoc.ActiveView = dnView;
                if (!(dnView is ViewPlan))
                {
                    new Dialog("请切换至平面视图操作。", "提示").ShowDialog();
                    return;
                }

                // 识别项目中是否存在名为"通用_微膨胀混凝土"的材质
                var concrete = SysErgodic.ErgodicElement(cmdRvt.Doc, BuiltInCategory.OST_Materials, null).FirstOrDefault(p=>p.Name=="通用_微膨胀混凝土");
                if(concrete==null)
                {
                    new Dialog("当前项目中未识别到名为“通用_微膨胀混凝土”的材质","提示").ShowDialog();
                    return;
                }

                var filledRegionList = SysErgodic.ErgodicElement<FilledRegion>(cmdRvt.Doc, cmdRvt.View);
                // A null result and an empty list are both treated as having no filled regions.
                if (filledRegionList == null|| filledRegionList.Count == 0)
                {
                    new Dialog("当前视图未识别到填充区域。", "提示").ShowDialog();
                    return;
                }

                // 创建与修改处理
                var view = new Views.CreateCostSlabWin(cmdRvt.M_CmdData);
                view.ShowDialog();
            }
            catch (Exception ex)
            {
                new Dialog(ex.Message, "提示").ShowDialog();
            }
            
        }
    }
}
