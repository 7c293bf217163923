/*
 * Command helpers: a view-type check that can warn the user, a duct width lookup through HYPiping,
 * and a Chinese name for a connector's section shape.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using WelviVio.Controls;

namespace WelviVio.Revit
{
    public static class HYRevitTools
    {
        /// <summary>
        /// 当前视图是否为给定类型之一，不是时提示用户（quiet为true时不提示）
        /// </summary>
        public static bool ViewCheck(UIDocument uiDoc, List<ViewType> viewTypes, bool quiet)
        {
            if (viewTypes.Contains(uiDoc.ActiveView.ViewType))
            {
                return true;
            }
            // The message box is shown only when quiet is false; the result is false either way.
            if (!quiet)
            {
                HYMessageBox.Show("当前视图类型不支持此命令，请切换视图后再试。");
            }
            return false;
        }

        /// <summary>
        /// 风管宽度（英尺），圆形风管为直径
        /// </summary>
        public static double getDuctWidth(Duct duct)
        {
            // Same result as GetDuctWidthorDiameter, read from the duct's start connector.
            return GetDuctWidthorDiameter(duct);
        }

        /// <summary>
        /// 矩形、椭圆形风管的宽度，圆形风管的直径（英尺）
        /// </summary>
        public static double GetDuctWidthorDiameter(Duct duct)
        {
            return new HYPiping<Duct>(duct).GetWeightOrDiameter();
        }

        /// <summary>
        /// 连接件截面形状的名称
        /// </summary>
        public static string GetConnectorSharpName(Connector connector)
        {
            switch (connector.Shape)
            {
                case ConnectorProfileType.Rectangular:
                    return "矩形";
                case ConnectorProfileType.Round:
                    return "圆形";
                case ConnectorProfileType.Oval:
                    return "椭圆形";
                // Shapes other than rectangular, round and oval give an empty name.
                default:
                    return "";
            }
        }
    }
}
