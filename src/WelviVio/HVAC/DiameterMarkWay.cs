/*
 * Lists six annotation styles, with implicit integer values 0 to 5 in declaration order.
 */
namespace WelviVio.HVAC
{
    /// <summary>
    /// 直径标注方式
    /// </summary>
    public enum DiameterMarkWay
    {
        MuiltyDown,
        MuiltyUp,
        MultyLine,
        SingleDown,
        SingleLine,
        SingleUp
    }
}
