// Stand-in for Revit's API (pipes, ducts, cable trays and their connectors), not Revit itself.
using System.Collections.Generic;
using Autodesk.Revit.DB.Electrical;

namespace Autodesk.Revit.DB
{
    public enum ConnectorProfileType { Invalid, Round, Rectangular, Oval }

    public abstract class MEPCurve : Element
    {
        protected MEPCurve(Document document, BuiltInCategory category, ElementId typeId, ElementId levelId, XYZ start, XYZ end)
            : base(document, category)
        {
            TypeId = typeId;
            LevelId = levelId;
            Location = new LocationCurve(Line.CreateBound(start, end));
            Name = Document.GetElement(typeId)?.Name;
            AddComputedParameter(BuiltInParameter.RBS_START_OFFSET_PARAM, "起点偏移", StorageType.Double,
                () => ((LocationCurve)Location).Curve.GetEndPoint(0).Z - ReferenceLevel.Elevation);
            // Insulation thickness is fixed at 0 in this stub, whatever insulation Revit would
            // report.
            AddParameter(BuiltInParameter.RBS_INSULATION_THICKNESS, "隔热层厚度", StorageType.Double, 0.0).IsReadOnly = true;
            ConnectorManager = new ConnectorManager(this);
        }

        public Level ReferenceLevel => (Level)Document.GetElement(LevelId);
        public ConnectorManager ConnectorManager { get; }

        // stand-in: the shape of the section, from the type
        internal virtual ConnectorProfileType Shape => ConnectorProfileType.Rectangular;

        public double Diameter
        {
            get => get_Parameter(DiameterParameter)?.AsDouble() ?? 0;
            set => get_Parameter(DiameterParameter).Set(value);
        }

        public double Width
        {
            get => get_Parameter(WidthParameter)?.AsDouble() ?? 0;
            set => get_Parameter(WidthParameter).Set(value);
        }

        public double Height
        {
            get => get_Parameter(HeightParameter)?.AsDouble() ?? 0;
            set => get_Parameter(HeightParameter).Set(value);
        }

        internal virtual BuiltInParameter DiameterParameter => BuiltInParameter.RBS_CURVE_DIAMETER_PARAM;
        internal virtual BuiltInParameter WidthParameter => BuiltInParameter.RBS_CURVE_WIDTH_PARAM;
        internal virtual BuiltInParameter HeightParameter => BuiltInParameter.RBS_CURVE_HEIGHT_PARAM;
    }

    public class Connector
    {
        internal Connector(MEPCurve owner, int end)
        {
            Owner = owner;
            End = end;
        }

        private int End { get; }
        public Element Owner { get; }
        public XYZ Origin => ((LocationCurve)Owner.Location).Curve.GetEndPoint(End);
        public ConnectorProfileType Shape => ((MEPCurve)Owner).Shape;
        /// <summary>
        /// Revit throws for a connector that is not round. Here it gives half the owner's Diameter,
        /// which is 0 where the owner has no diameter parameter, as on a rectangular duct or a
        /// cable tray.
        /// </summary>
        public double Radius => ((MEPCurve)Owner).Diameter / 2;
        public double Width => ((MEPCurve)Owner).Width;
    }

    public class ConnectorSet : List<Connector>
    {
    }

    public class ConnectorManager
    {
        internal ConnectorManager(MEPCurve owner)
        {
            Owner = owner;
            // Each curve gets only its two end connectors: 0 at the curve's start point and 1 at
            // its end. Unlike in Revit, none can be connected to another element's connector.
            Connectors = new ConnectorSet { new Connector(owner, 0), new Connector(owner, 1) };
        }

        public Element Owner { get; }
        public ConnectorSet Connectors { get; }
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeType : ElementType
    {
        public PipeType(Document document, string name) : base(document, BuiltInCategory.OST_PipeCurves, name) { }
    }

    public class PipingSystemType : ElementType
    {
        public PipingSystemType(Document document, string name) : base(document, BuiltInCategory.OST_PipingSystem, name) { }
    }

    public class Pipe : MEPCurve
    {
        private Pipe(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, XYZ start, XYZ end)
            : base(document, BuiltInCategory.OST_PipeCurves, pipeTypeId, levelId, start, end)
        {
            AddParameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, "直径", StorageType.Double, 100 / 304.8);
            AddParameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM, "系统类型", StorageType.ElementId, systemTypeId);
        }

        public PipeType PipeType
        {
            get => (PipeType)Document.GetElement(TypeId);
            set => TypeId = value.Id;
        }

        internal override ConnectorProfileType Shape => ConnectorProfileType.Round;
        internal override BuiltInParameter DiameterParameter => BuiltInParameter.RBS_PIPE_DIAMETER_PARAM;

        public static Pipe Create(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint) =>
            new Pipe(document, systemTypeId, pipeTypeId, levelId, startPoint, endPoint);
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class DuctType : ElementType
    {
        public DuctType(Document document, string name) : base(document, BuiltInCategory.OST_DuctCurves, name) { }

        // The shape follows the type's name, as Revit's own round and rectangular duct families do.
        public ConnectorProfileType Shape => Name.Contains("圆") || Name.ToLower().Contains("round") ? ConnectorProfileType.Round : ConnectorProfileType.Rectangular;
    }

    public class MechanicalSystemType : ElementType
    {
        public MechanicalSystemType(Document document, string name) : base(document, BuiltInCategory.OST_DuctSystem, name) { }
    }

    public class Duct : MEPCurve
    {
        private Duct(Document document, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, XYZ start, XYZ end)
            : base(document, BuiltInCategory.OST_DuctCurves, ductTypeId, levelId, start, end)
        {
            if (Shape == ConnectorProfileType.Round)
            {
                AddParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, "直径", StorageType.Double, 300 / 304.8);
            }
            else
            {
                AddParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM, "宽度", StorageType.Double, 400 / 304.8);
                AddParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, "高度", StorageType.Double, 300 / 304.8);
            }
            AddParameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM, "系统类型", StorageType.ElementId, systemTypeId);
        }

        public DuctType DuctType => (DuctType)Document.GetElement(TypeId);
        internal override ConnectorProfileType Shape => DuctType.Shape;

        public static Duct Create(Document document, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint) =>
            new Duct(document, systemTypeId, ductTypeId, levelId, startPoint, endPoint);
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public class CableTrayType : ElementType
    {
        public CableTrayType(Document document, string name) : base(document, BuiltInCategory.OST_CableTray, name) { }
    }

    public class CableTray : MEPCurve
    {
        private CableTray(Document document, ElementId typeId, XYZ start, XYZ end, ElementId levelId)
            : base(document, BuiltInCategory.OST_CableTray, typeId, levelId, start, end)
        {
            AddParameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM, "宽度", StorageType.Double, 300 / 304.8);
            AddParameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM, "高度", StorageType.Double, 100 / 304.8);
        }

        internal override BuiltInParameter WidthParameter => BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM;
        internal override BuiltInParameter HeightParameter => BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM;

        public static CableTray Create(Document document, ElementId cableTrayType, XYZ startPoint, XYZ endPoint, ElementId levelId) =>
            new CableTray(document, cableTrayType, startPoint, endPoint, levelId);
    }
}
