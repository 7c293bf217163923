/*
 * Lists twelve element kinds, numbered 0 to 11 in declaration order.
 */
namespace WelviVio.HVAC
{
    public enum OperatorType
    {
        Wall,
        Grid,
        CableTray,
        Pipe, 
        Duct,
        Floor,
        Level,
        StructuralFraming, 
        /// <summary>
        /// Undefined is 8, so a default OperatorType is Wall (0), not Undefined.
        /// </summary>
        Undefined,
        Column,
        Hole,
        Line,
    }
}
