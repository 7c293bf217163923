// Stand-in for Revit's API (built-in categories and parameters), not Revit itself. Values are the
// stand-in's own; the names are Revit's.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Only a few of Revit's built-in categories appear in this stub; Revit's enum has many more,
    /// so other names compile against Revit but not here.
    /// </summary>
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Walls = -2000011,
        OST_Floors = -2000032,
        OST_Levels = -2000240,
        OST_Grids = -2000220,
        OST_Lines = -2000051,
        OST_Views = -2000279,
        OST_SketchPlanes = -2000350,
        OST_Dimensions = -2000260,
        OST_GenericModel = -2000151,
        OST_Columns = -2000100,
        OST_StructuralColumns = -2001330,
        OST_StructuralFraming = -2001320,
        OST_RvtLinks = -2001352,
        OST_PipeCurves = -2008044,
        OST_DuctCurves = -2008000,
        OST_CableTray = -2008130,
        OST_PipeTags = -2008047,
        OST_DuctTags = -2008017,
        OST_CableTrayTags = -2008131,
        OST_PipingSystem = -2008043,
        OST_DuctSystem = -2008015,
    }

    /// <summary>
    /// Only a small subset of Revit's built-in parameters is defined in this stub; Revit's enum
    /// holds many more names.
    /// </summary>
    public enum BuiltInParameter
    {
        INVALID = -1,
        SYMBOL_FAMILY_NAME_PARAM = -1002002,
        LEVEL_ELEV = -1007000,
        VIEW_SCALE = -1005509,
        VIEWER_BOUND_OFFSET_FAR = -1004008,
        WALL_ATTR_WIDTH_PARAM = -1001005,
        WALL_BASE_CONSTRAINT = -1001107,
        WALL_BASE_OFFSET = -1001108,
        WALL_USER_HEIGHT_PARAM = -1001300,
        FLOOR_HEIGHTABOVELEVEL_PARAM = -1001403,
        STRUCTURAL_ELEVATION_AT_BOTTOM = -1013605,
        STRUCTURAL_BEND_DIR_ANGLE = -1012108,
        TEXT_FONT = -1005402,
        TEXT_SIZE = -1005403,
        TEXT_BOX_VISIBILITY = -1005500,
        TEXT_BACKGROUND = -1005403 - 100,
        TEXT_STYLE_ITALIC = -1005405,
        LEADER_OFFSET_SHEET = -1005524,
        RBS_START_OFFSET_PARAM = -1140223,
        RBS_INSULATION_THICKNESS = -1140211,
        RBS_PIPE_DIAMETER_PARAM = -1140204,
        RBS_CURVE_WIDTH_PARAM = -1140218,
        RBS_CURVE_HEIGHT_PARAM = -1140219,
        RBS_CURVE_DIAMETER_PARAM = -1140220,
        RBS_CABLETRAY_WIDTH_PARAM = -1140231,
        RBS_CABLETRAY_HEIGHT_PARAM = -1140232,
        RBS_PIPING_SYSTEM_TYPE_PARAM = -1140317,
        RBS_DUCT_SYSTEM_TYPE_PARAM = -1140326,
    }
}
