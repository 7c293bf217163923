// In Revit this installs a Windows keyboard hook around PickObjects so a key can finish the pick.
// No Windows hooks exist under Mono: nothing is hooked, and PickObjects ends as Revit's own does.
namespace WelviVio.HVAC.DuctSideAirVent
{
    /// <summary>
    /// 框选时的键盘钩子
    /// </summary>
    public class EntQuickSel
    {
        /// <summary>
        /// 卸载钩子
        /// </summary>
        public void HookStop()
        {
        }
    }
}
