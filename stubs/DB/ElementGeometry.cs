// Stand-in for Revit's API (element geometry: solids, faces, references), not Revit itself.
// Revit computes element geometry; this stand-in computes it in its plainest form: boxes for
// rectangular ducts, cable trays, walls, floors (an extruded outline) and family symbols,
// cylinders for round pipes and ducts, the curve for grids and lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace Autodesk.Revit.DB
{
    public class Options
    {
        public bool ComputeReferences { get; set; }
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
        public bool IncludeNonVisibleObjects { get; set; }
    }

    public enum ElementReferenceType { REFERENCE_TYPE_NONE, REFERENCE_TYPE_LINEAR, REFERENCE_TYPE_SURFACE }

    public class Reference
    {
        private readonly Element element;
        private readonly int index;
        private readonly RevitLinkInstance link;

        public Reference(Element element) : this(element, -1, ElementReferenceType.REFERENCE_TYPE_NONE, null) { }

        internal Reference(Element element, int index, ElementReferenceType type, RevitLinkInstance link)
        {
            this.element = element ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException("element");
            this.index = index;
            this.link = link;
            ElementReferenceType = type;
        }

        public ElementId ElementId => link?.Id ?? element.Id;

        // A reference of a linked document's element, as the host's dimensions take it.
        public Reference CreateLinkReference(RevitLinkInstance revitLinkInstance) =>
            new Reference(element, index, ElementReferenceType, revitLinkInstance ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException("revitLinkInstance"));

        public ElementReferenceType ElementReferenceType { get; }

        public string ConvertToStableRepresentation(Document document)
        {
            string own = element.UniqueId + (index < 0 ? "" : ":" + index + ":" + (ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_LINEAR ? "LINEAR" : "SURFACE"));
            return link == null ? own : link.UniqueId + ":0:RVTLINK/" + own;
        }

        public static Reference ParseFromStableRepresentation(Document document, string representation)
        {
            RevitLinkInstance link = null;
            string own = representation;
            int slash = representation.IndexOf('/');
            if (slash >= 0)
            {
                link = document.GetElement(representation.Substring(0, slash).Split(':')[0]) as RevitLinkInstance;
                own = representation.Substring(slash + 1);
                document = link?.GetLinkDocument();
            }
            string[] parts = own.Split(':');
            Element element = document?.GetElement(parts[0]);
            if (element == null)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The representation does not name an element of the document.");
            if (parts.Length < 3)
                return new Reference(element, -1, ElementReferenceType.REFERENCE_TYPE_NONE, link);
            var type = parts[2] == "LINEAR" ? ElementReferenceType.REFERENCE_TYPE_LINEAR : ElementReferenceType.REFERENCE_TYPE_SURFACE;
            return new Reference(element, int.Parse(parts[1]), type, link);
        }

        // stand-in: a point of the referenced geometry, in the host's coordinates
        internal XYZ Position(Document host)
        {
            XYZ p;
            if (index >= 0)
            {
                var geometry = ElementGeometry.Build(element, new Options { ComputeReferences = true });
                var obj = ElementGeometry.Flatten(geometry).ElementAt(index);
                p = obj is PlanarFace f ? f.Origin : obj is Face face ? face.Point : ((Curve)obj).GetEndPoint(0);
            }
            else if (element is Grid grid)
                p = grid.Curve.GetEndPoint(0);
            else if (element is Level level)
                p = new XYZ(0, 0, level.Elevation);
            else if (element.Location is LocationCurve lc)
                p = lc.Curve.GetEndPoint(0);
            else if (element.Location is LocationPoint lp)
                p = lp.Point;
            else
                p = XYZ.Zero;
            return link == null ? p : link.GetTotalTransform().OfPoint(p);
        }
    }

    public class ReferenceArray : IEnumerable
    {
        private readonly List<Reference> items = new List<Reference>();
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public void Append(Reference reference) => items.Add(reference);
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public partial class Curve
    {
        public Reference Reference { get; internal set; }
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> objects;
        internal GeometryElement(IEnumerable<GeometryObject> objects) { this.objects = objects.ToList(); }
        public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => objects.GetEnumerator();
        public GeometryElement GetTransformed(Transform transform) => new GeometryElement(objects.Select(o => ElementGeometry.Transformed(o, transform)));
    }

    public class GeometryInstance : GeometryObject
    {
        internal GeometryInstance(Transform transform, GeometryElement symbolGeometry)
        {
            Transform = transform;
            SymbolGeometry = symbolGeometry;
        }

        public Transform Transform { get; }
        public GeometryElement SymbolGeometry { get; }
        public GeometryElement GetSymbolGeometry() => SymbolGeometry;
        public GeometryElement GetInstanceGeometry() => SymbolGeometry.GetTransformed(Transform);
    }

    public class FaceArray : List<Face>
    {
        public int Size => Count;
    }

    public class Solid : GeometryObject
    {
        internal Solid(IEnumerable<Face> faces)
        {
            Faces = new FaceArray();
            Faces.AddRange(faces);
        }

        public FaceArray Faces { get; }
        public double Volume { get; internal set; }
    }

    public static class SolidUtils
    {
        /// <summary>
        /// The new Solid is built without a Volume, so a transformed solid reports 0 in this stub.
        /// Revit computes the volume of the transformed solid. GeometryElement.GetTransformed goes
        /// through the same path.
        /// </summary>
        public static Solid CreateTransformed(Solid solid, Transform transform) => (Solid)ElementGeometry.Transformed(solid, transform);
    }

    public abstract class Face : GeometryObject
    {
        protected Face(IList<CurveLoop> loops) { Loops = loops; }
        internal IList<CurveLoop> Loops { get; }
        public Reference Reference { get; internal set; }
        public IList<CurveLoop> GetEdgesAsCurveLoops() => Loops.Select(l => CurveLoop.CreateViaCopy(l)).ToList();
        internal abstract XYZ Point { get; }
        internal abstract Face Transformed(Transform t);
    }

    public class PlanarFace : Face
    {
        internal PlanarFace(XYZ origin, XYZ normal, IList<CurveLoop> loops) : base(loops)
        {
            Origin = origin;
            FaceNormal = normal;
        }

        public XYZ Origin { get; }
        public XYZ FaceNormal { get; }
        internal override XYZ Point => Origin;
        internal override Face Transformed(Transform t) =>
            new PlanarFace(t.OfPoint(Origin), t.OfVector(FaceNormal), Loops.Select(l => CurveLoop.CreateViaTransform(l, t)).ToList()) { Reference = Reference };
    }

    public class CylindricalFace : Face
    {
        internal CylindricalFace(XYZ origin, XYZ axis, double radius, IList<CurveLoop> loops) : base(loops)
        {
            Origin = origin;
            Axis = axis;
            Radius = radius;
        }

        public XYZ Origin { get; }
        public XYZ Axis { get; }
        public double Radius { get; }
        internal override XYZ Point => Origin;
        internal override Face Transformed(Transform t) =>
            new CylindricalFace(t.OfPoint(Origin), t.OfVector(Axis), Radius, Loops.Select(l => CurveLoop.CreateViaTransform(l, t)).ToList()) { Reference = Reference };
    }

    internal static class ElementGeometry
    {
        /// <summary>
        /// Options only decide here whether references are made. DetailLevel and
        /// IncludeNonVisibleObjects are never read, while Revit's geometry changes with the detail
        /// level and can include objects that are not visible.
        /// </summary>
        internal static List<GeometryObject> Build(Element element, Options options)
        {
            var objects = new List<GeometryObject>();
            switch (element)
            {
                case MEPCurve mep when ((LocationCurve)mep.Location).Curve is Line axis:
                    double width = mep.Shape == ConnectorProfileType.Round ? mep.Diameter : mep.Width;
                    double height = mep.Shape == ConnectorProfileType.Round ? mep.Diameter : mep.Height;
                    XYZ side = Side(axis.Direction);
                    XYZ up = axis.Direction.CrossProduct(side).Normalize();
                    XYZ start = axis.GetEndPoint(0);
                    if (mep.Shape == ConnectorProfileType.Round)
                        objects.Add(Cylinder(start, axis.Direction, axis.Length, width / 2, side, up));
                    else
                        objects.Add(Box(start - side * (width / 2) - up * (height / 2), axis.Direction, side, up, axis.Length, width, height));
                    break;
                case Wall wall when ((LocationCurve)wall.Location).Curve is Line wallLine:
                    var level = (Level)wall.Document.GetElement(wall.LevelId);
                    // The base comes from the level and base offset, and the height always comes
                    // from the unconnected-height parameter. A Revit wall with a top constraint
                    // takes its height from that constraint instead.
                    double bottom = (level?.Elevation ?? 0) + wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble();
                    XYZ wallSide = XYZ.BasisZ.CrossProduct(wallLine.Direction).Normalize();
                    XYZ wallStart = wallLine.GetEndPoint(0) - wallSide * (wall.Width / 2);
                    objects.Add(Box(new XYZ(wallStart.X, wallStart.Y, bottom), wallLine.Direction, wallSide, XYZ.BasisZ,
                        wallLine.Length, wall.Width, wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble()));
                    break;
                case Floor floor:
                    objects.Add(Extrusion(floor.Profile, floor.Top - floor.FloorType.Thickness, floor.FloorType.Thickness));
                    break;
                case FamilyInstance instance:
                    var symbol = instance.Symbol;
                    // Every family symbol's geometry in this stub is the same plain box: the
                    // symbol's width and depth, centred on the origin in X and Y, and a fixed 3000
                    // mm tall (3000 / 304.8 feet). Revit gives the family's own modelled geometry.
                    // Its faces get references by their place in Flatten order.
                    var symbolGeometry = new GeometryElement(new[] { Box(new XYZ(-symbol.Width / 2, -symbol.Depth / 2, 0), XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ, symbol.Width, symbol.Depth, 3000 / 304.8) });
                    objects.Add(new GeometryInstance(InstanceTransform(instance), symbolGeometry));
                    break;
                case Grid grid:
                    objects.Add(grid.Curve.Clone());
                    break;
                case CurveElement curveElement:
                    objects.Add(curveElement.GeometryCurve.Clone());
                    break;
            }
            int index = 0;
            foreach (var obj in Flatten(objects))
            {
                var reference = options != null && options.ComputeReferences
                    ? new Reference(element, index, obj is Curve ? ElementReferenceType.REFERENCE_TYPE_LINEAR : ElementReferenceType.REFERENCE_TYPE_SURFACE, null)
                    : null;
                if (obj is Face face) face.Reference = reference;
                if (obj is Curve curve) curve.Reference = reference;
                index++;
            }
            return objects;
        }

        // The faces and curves of the geometry, in a fixed order: the index of a reference.
        internal static IEnumerable<GeometryObject> Flatten(IEnumerable<GeometryObject> objects)
        {
            foreach (var obj in objects)
            {
                if (obj is Solid solid)
                    foreach (var face in solid.Faces) yield return face;
                else if (obj is GeometryInstance instance)
                    foreach (var inner in Flatten(instance.SymbolGeometry)) yield return inner;
                else
                    yield return obj;
            }
        }

        // Levels show only in sections, elevations and detail views: elsewhere they have no box.
        internal static BoundingBoxXYZ BoundingBox(Element element, View view)
        {
            var points = new List<XYZ>();
            foreach (var obj in Build(element, null))
            {
                var target = obj is GeometryInstance gi ? gi.GetInstanceGeometry().AsEnumerable() : new[] { obj };
                foreach (var o in Flatten(target))
                {
                    if (o is Face f) points.AddRange(f.Loops.SelectMany(l => l.SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1) })));
                    if (o is Curve c2) points.AddRange(new[] { c2.GetEndPoint(0), c2.GetEndPoint(1) });
                }
            }
            if (element is Level level && view != null && view.ViewType != ViewType.Section && view.ViewType != ViewType.Elevation && view.ViewType != ViewType.Detail)
                return null;
            if (element is Level)
                points.AddRange(new[] { new XYZ(-100, -100, ((Level)element).Elevation), new XYZ(100, 100, ((Level)element).Elevation) });
            if (points.Count == 0)
                return null;
            return new BoundingBoxXYZ
            {
                Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z))
            };
        }

        internal static GeometryObject Transformed(GeometryObject obj, Transform t)
        {
            switch (obj)
            {
                case Solid s: return new Solid(s.Faces.Select(f => f.Transformed(t)));
                case Curve c: var copy = c.CreateTransformed(t); copy.Reference = c.Reference; return copy;
                case GeometryInstance gi: return new GeometryInstance(t.Multiply(gi.Transform), gi.SymbolGeometry);
                default: return obj;
            }
        }

        private static XYZ Side(XYZ direction) =>
            Math.Abs(direction.Z) > 0.999 ? XYZ.BasisX : XYZ.BasisZ.CrossProduct(direction).Normalize();

        private static Transform InstanceTransform(FamilyInstance instance)
        {
            var t = Transform.Identity;
            if (instance.Location is LocationPoint lp)
                return Transform.CreateTranslation(lp.Point);
            var line = (Line)((LocationCurve)instance.Location).Curve;
            t.Origin = line.GetEndPoint(0);
            t.BasisZ = line.Direction;
            t.BasisX = Side(line.Direction);
            t.BasisY = t.BasisZ.CrossProduct(t.BasisX);
            return t;
        }

        // A box from a corner along three unit axes: six planar faces with outward normals.
        private static Solid Box(XYZ corner, XYZ a, XYZ b, XYZ c, double la, double lb, double lc)
        {
            XYZ A = a * la, B = b * lb, C = c * lc;
            var faces = new List<Face>
            {
                Quad(corner, B, A, -c),
                Quad(corner + C, A, B, c),
                Quad(corner, A, C, -b),
                Quad(corner + B, C, A, b),
                Quad(corner, C, B, -a),
                Quad(corner + A, B, C, a)
            };
            return new Solid(faces) { Volume = la * lb * lc };
        }

        private static PlanarFace Quad(XYZ p, XYZ u, XYZ v, XYZ normal)
        {
            var pts = new[] { p, p + u, p + u + v, p + v };
            var loop = new CurveLoop();
            for (int i = 0; i < 4; i++)
                loop.Append(Line.CreateBound(pts[i], pts[(i + 1) % 4]));
            return new PlanarFace(p, normal, new List<CurveLoop> { loop });
        }

        // A cylinder: two end faces bounded by two arcs each, and the side face.
        private static Solid Cylinder(XYZ start, XYZ axis, double length, double radius, XYZ x, XYZ y)
        {
            XYZ end = start + axis * length;
            CurveLoop Circle(XYZ center) => CurveLoop.Create(new List<Curve>
            {
                Arc.Create(center, radius, 0, Math.PI, x, y),
                Arc.Create(center, radius, Math.PI, 2 * Math.PI, x, y)
            });
            var faces = new List<Face>
            {
                new PlanarFace(start, axis.Negate(), new List<CurveLoop> { Circle(start) }),
                new PlanarFace(end, axis, new List<CurveLoop> { Circle(end) }),
                new CylindricalFace(start, axis, radius, new List<CurveLoop> { Circle(start), Circle(end) })
            };
            return new Solid(faces) { Volume = Math.PI * radius * radius * length };
        }

        // An outline extruded up by a thickness: bottom, top and one side face per edge.
        private static Solid Extrusion(IList<Curve> outline, double bottom, double thickness)
        {
            XYZ Flat(XYZ p, double z) => new XYZ(p.X, p.Y, z);
            var pts = outline.Select(c => c.GetEndPoint(0)).ToList();
            var faces = new List<Face>();
            CurveLoop Ring(double z)
            {
                var loop = new CurveLoop();
                for (int i = 0; i < pts.Count; i++)
                    loop.Append(Line.CreateBound(Flat(pts[i], z), Flat(pts[(i + 1) % pts.Count], z)));
                return loop;
            }
            faces.Add(new PlanarFace(Flat(pts[0], bottom), XYZ.BasisZ.Negate(), new List<CurveLoop> { Ring(bottom) }));
            faces.Add(new PlanarFace(Flat(pts[0], bottom + thickness), XYZ.BasisZ, new List<CurveLoop> { Ring(bottom + thickness) }));
            double area = 0;
            for (int i = 0; i < pts.Count; i++)
            {
                XYZ p = pts[i], q = pts[(i + 1) % pts.Count];
                area += p.X * q.Y - q.X * p.Y;
            }
            double sense = area >= 0 ? 1 : -1;
            for (int i = 0; i < pts.Count; i++)
            {
                XYZ p = Flat(pts[i], bottom), q = Flat(pts[(i + 1) % pts.Count], bottom);
                XYZ normal = (q - p).CrossProduct(XYZ.BasisZ).Normalize() * sense;
                faces.Add(Quad(p, q - p, XYZ.BasisZ * thickness, normal));
            }
            return new Solid(faces) { Volume = Math.Abs(area) / 2 * thickness };
        }
    }
}
