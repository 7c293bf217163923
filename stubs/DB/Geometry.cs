// Stand-in for the Autodesk Revit API (geometry part), written so the add-in can build and run without Revit. This is not Revit itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using static Autodesk.Revit.DB.StandInGeometryMath;

namespace Autodesk.Revit.DB
{
    // Tolerances and small helpers shared by the geometry types below.
    internal static class StandInGeometryMath
    {
        // Revit's default tolerance for IsAlmostEqualTo and similar checks.
        internal const double Tolerance = 1.0e-9;

        // Application.ShortCurveTolerance and Application.VertexTolerance, in feet.
        internal const double ShortCurveTolerance = 0.00256026455729167;
        internal const double VertexTolerance = 0.0005233832795;

        internal const double TwoPi = 2 * Math.PI;

        /// <summary>
        /// A null argument gives System.ArgumentNullException in this stub. Revit reports it as
        /// Autodesk.Revit.Exceptions.ArgumentNullException.
        /// </summary>
        internal static T Need<T>(T value, string name) where T : class
        {
            if (value == null)
                throw new ArgumentNullException(name);
            return value;
        }

        // Maps an angle into [0, 2π).
        internal static double Mod2Pi(double angle)
        {
            double a = angle % TwoPi;
            return a < 0 ? a + TwoPi : a;
        }

        internal static Exception Inconsistent(string message) => new Autodesk.Revit.Exceptions.ArgumentsInconsistentException(message);

        internal static Exception TooShort() =>
            Inconsistent("Curve length is too small for Revit's tolerance (as identified by Application.ShortCurveTolerance).");
    }

    public enum SetComparisonResult
    {
        Disjoint = 4,
        Overlap = 8,
        Subset = 16,
        Superset = 32,
        Equal = 64
    }

    public partial class XYZ
    {
        /// <summary>
        /// Revit's XYZ also offers TripleProduct, an indexer (get_Item) and IsWithinLengthLimits,
        /// which this stub does not define.
        /// </summary>
        public XYZ()
        {
        }

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public XYZ Add(XYZ source) => new XYZ(X + Need(source, nameof(source)).X, Y + source.Y, Z + source.Z);

        public XYZ Subtract(XYZ source) => new XYZ(X - Need(source, nameof(source)).X, Y - source.Y, Z - source.Z);

        public XYZ Multiply(double value) => new XYZ(X * value, Y * value, Z * value);

        public XYZ Divide(double value)
        {
            if (value == 0)
                throw new DivideByZeroException("The divisor is zero.");
            return new XYZ(X / value, Y / value, Z / value);
        }

        public XYZ Negate() => new XYZ(-X, -Y, -Z);

        // A vector that is almost zero normalizes to zero, as in Revit.
        public XYZ Normalize()
        {
            double length = GetLength();
            return length < Tolerance ? Zero : new XYZ(X / length, Y / length, Z / length);
        }

        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);

        public bool IsZeroLength() => GetLength() < Tolerance;

        public bool IsUnitLength() => Math.Abs(GetLength() - 1) < Tolerance;

        public double DotProduct(XYZ source) => X * Need(source, nameof(source)).X + Y * source.Y + Z * source.Z;

        public XYZ CrossProduct(XYZ source)
        {
            Need(source, nameof(source));
            return new XYZ(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);
        }

        public double DistanceTo(XYZ source) => Subtract(source).GetLength();

        // Angle between the two vectors, in [0, π].
        public double AngleTo(XYZ source) => Math.Atan2(CrossProduct(source).GetLength(), DotProduct(source));

        public bool IsAlmostEqualTo(XYZ source) => IsAlmostEqualTo(source, Tolerance);

        public bool IsAlmostEqualTo(XYZ source, double tolerance)
        {
            if (tolerance < 0)
                throw new ArgumentException("The tolerance must not be negative.", nameof(tolerance));
            return DistanceTo(source) <= tolerance;
        }

        public static XYZ operator +(XYZ left, XYZ right) => Need(left, nameof(left)).Add(right);
        public static XYZ operator -(XYZ left, XYZ right) => Need(left, nameof(left)).Subtract(right);
        public static XYZ operator -(XYZ source) => Need(source, nameof(source)).Negate();
        public static XYZ operator *(XYZ left, double value) => Need(left, nameof(left)).Multiply(value);
        public static XYZ operator *(double value, XYZ right) => Need(right, nameof(right)).Multiply(value);
        public static XYZ operator /(XYZ left, double value) => Need(left, nameof(left)).Divide(value);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F9}, {1:F9}, {2:F9})", X, Y, Z);
    }

    // Origin plus an orthonormal frame; Normal = XVec × YVec.
    public partial class Plane
    {
        private Plane(XYZ origin, XYZ xVec, XYZ yVec)
        {
            Origin = origin;
            XVec = xVec;
            YVec = yVec;
            Normal = xVec.CrossProduct(yVec);
        }

        public XYZ Origin { get; }
        public XYZ XVec { get; }
        public XYZ YVec { get; }
        public XYZ Normal { get; }

        // The in-plane axes follow the "arbitrary axis" rule: XVec is (Y or Z) × normal, YVec is normal × XVec.
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            Need(origin, nameof(origin));
            if (Need(normal, nameof(normal)).IsZeroLength())
                throw new ArgumentException("The normal has zero length.", nameof(normal));
            XYZ n = normal.Normalize();
            XYZ helper = Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64 ? XYZ.BasisY : XYZ.BasisZ;
            XYZ x = helper.CrossProduct(n).Normalize();
            return new Plane(origin, x, n.CrossProduct(x));
        }

        public static Plane CreateByOriginAndBasis(XYZ origin, XYZ basisX, XYZ basisY)
        {
            Need(origin, nameof(origin));
            if (!Need(basisX, nameof(basisX)).IsUnitLength() || !Need(basisY, nameof(basisY)).IsUnitLength())
                throw new ArgumentException("The basis vectors must be normalized.");
            if (Math.Abs(basisX.DotProduct(basisY)) > Tolerance)
                throw new ArgumentException("The basis vectors must be orthogonal.");
            return new Plane(origin, basisX, basisY);
        }
    }

    // An affine transform: a point p maps to Origin + p.X * BasisX + p.Y * BasisY + p.Z * BasisZ.
    public partial class Transform
    {
        /// <summary>
        /// Revit's Transform also has Inverse, Scale and IsIdentity, which this stub does not
        /// define.
        /// </summary>
        private XYZ origin = XYZ.Zero;
        private XYZ basisX = XYZ.BasisX;
        private XYZ basisY = XYZ.BasisY;
        private XYZ basisZ = XYZ.BasisZ;

        internal Transform()
        {
        }

        public Transform(Transform source)
            : this(Need(source, nameof(source)).origin, source.basisX, source.basisY, source.basisZ)
        {
        }

        private Transform(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            this.origin = origin;
            this.basisX = basisX;
            this.basisY = basisY;
            this.basisZ = basisZ;
        }

        public static Transform Identity => new Transform();

        public XYZ Origin { get => origin; set => origin = Need(value, nameof(value)); }
        public XYZ BasisX { get => basisX; set => basisX = Need(value, nameof(value)); }
        public XYZ BasisY { get => basisY; set => basisY = Need(value, nameof(value)); }
        public XYZ BasisZ { get => basisZ; set => basisZ = Need(value, nameof(value)); }

        // Conformal: the basis vectors are mutually perpendicular and of equal length.
        public bool IsConformal
        {
            get
            {
                double s = basisX.GetLength();
                double tol = Tolerance * Math.Max(1, s * s);
                return s > Tolerance
                    && Math.Abs(basisY.GetLength() - s) <= tol && Math.Abs(basisZ.GetLength() - s) <= tol
                    && Math.Abs(basisX.DotProduct(basisY)) <= tol && Math.Abs(basisY.DotProduct(basisZ)) <= tol
                    && Math.Abs(basisZ.DotProduct(basisX)) <= tol;
            }
        }

        public static Transform CreateTranslation(XYZ vector) => new Transform { origin = Need(vector, nameof(vector)) };

        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);

        // Rotation by angle (right-hand rule) about the axis through origin, by Rodrigues' formula.
        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            Need(origin, nameof(origin));
            if (Need(axis, nameof(axis)).IsZeroLength())
                throw new ArgumentException("The rotation axis has zero length.", nameof(axis));
            XYZ k = axis.Normalize();
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            Func<XYZ, XYZ> rotate = v => v * cos + k.CrossProduct(v) * sin + k * (k.DotProduct(v) * (1 - cos));
            var result = new Transform(XYZ.Zero, rotate(XYZ.BasisX), rotate(XYZ.BasisY), rotate(XYZ.BasisZ));
            result.origin = origin - result.OfVector(origin);
            return result;
        }

        // Mirror across the plane: p maps to p - 2((p - o)·n)n.
        public static Transform CreateReflection(Plane plane)
        {
            XYZ n = Need(plane, nameof(plane)).Normal.Normalize();
            Func<XYZ, XYZ> reflect = v => v - n * (2 * n.DotProduct(v));
            return new Transform(n * (2 * n.DotProduct(plane.Origin)), reflect(XYZ.BasisX), reflect(XYZ.BasisY), reflect(XYZ.BasisZ));
        }

        public XYZ OfPoint(XYZ point) => origin + OfVector(Need(point, nameof(point)));

        public XYZ OfVector(XYZ vec) => basisX * Need(vec, nameof(vec)).X + basisY * vec.Y + basisZ * vec.Z;

        // this * right: right is applied first.
        public Transform Multiply(Transform right)
        {
            Need(right, nameof(right));
            return new Transform(OfPoint(right.origin), OfVector(right.basisX), OfVector(right.basisY), OfVector(right.basisZ));
        }
    }

    /// <summary>
    /// Revit's BoundingBoxXYZ also has Enabled and per-side bound flags (get_Bounds, get_MinEnabled
    /// and related members), which this stub lacks.
    /// </summary>
    public class BoundingBoxXYZ
    {
        private XYZ min = XYZ.Zero;
        private XYZ max = XYZ.Zero;
        private Transform transform = Transform.Identity;

        public BoundingBoxXYZ()
        {
        }

        public XYZ Min { get => min; set => min = Need(value, nameof(value)); }
        public XYZ Max { get => max; set => max = Need(value, nameof(value)); }

        // Maps the box's own coordinates (Min, Max) to model coordinates; copied in and out, as in Revit.
        public Transform Transform
        {
            get
            {
                return new Transform(transform);
            }
            set
            {
                if (!Need(value, nameof(value)).IsConformal)
                    throw new ArgumentException("The transform is not conformal.", nameof(value));
                transform = new Transform(value);
            }
        }
    }

    public partial class IntersectionResult
    {
        internal IntersectionResult(XYZ point, double parameter, double distance)
        {
            XYZPoint = point;
            Parameter = parameter;
            Distance = distance;
        }

        public XYZ XYZPoint { get; internal set; }

        // Raw parameter on the curve (for Curve.Intersect: on the curve Intersect was called on).
        public double Parameter { get; internal set; }

        public double Distance { get; internal set; }

        // For Curve.Intersect: the raw parameter on the argument curve (Revit reports it as UVPoint.V).
        internal double OtherParameter { get; set; }
    }

    /// <summary>
    /// Revit's IntersectionResultArray also exposes Size and IsEmpty; this stub offers only
    /// get_Item, Append and enumeration.
    /// </summary>
    public class IntersectionResultArray : IEnumerable
    {
        private readonly List<IntersectionResult> items = new List<IntersectionResult>();

        public IntersectionResultArray()
        {
        }

        public IntersectionResult get_Item(int index) => items[index];

        public void Append(IntersectionResult item) => items.Add(item);

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public abstract partial class GeometryObject
    {
    }

    // Curves are parameterized by a raw parameter t over [startParam, endParam]: arc length for lines, angle for arcs.
    public abstract partial class Curve : GeometryObject
    {
        internal double startParam;
        internal double endParam;
        internal bool isBound;

        /// <summary>
        /// Revit's public Curve.Evaluate and GetEndParameter have no counterpart in this stub; raw
        /// parameters show up only through Project and Intersect results.
        /// </summary>
        internal abstract XYZ EvaluateRaw(double parameter);

        // Raw parameter of the point of this curve (within its bounds) nearest to point.
        internal abstract double ClosestParameter(XYZ point);

        internal abstract double LengthPerParameter { get; }

        internal virtual bool IsCyclicCurve => false;

        internal abstract Curve TransformedCopy(Transform transform);

        public bool IsBound => isBound;

        // Curves handed out by elements are read-only; Clone gives a modifiable copy.
        public bool IsReadOnly { get; internal set; }

        public bool IsCyclic => IsCyclicCurve;

        public double Length => isBound || IsCyclic ? (endParam - startParam) * LengthPerParameter : double.PositiveInfinity;

        public XYZ GetEndPoint(int index)
        {
            CheckEndIndex(index);
            if (!isBound)
                throw new InvalidOperationException("The curve is unbound.");
            return EvaluateRaw(index == 0 ? startParam : endParam);
        }

        // Nearest point of the curve (end points included for bound curves), its raw parameter and distance.
        public IntersectionResult Project(XYZ point)
        {
            double t = ClosestParameter(Need(point, nameof(point)));
            XYZ nearest = EvaluateRaw(t);
            return new IntersectionResult(nearest, t, nearest.DistanceTo(point));
        }

        public Curve Clone()
        {
            var copy = (Curve)MemberwiseClone();
            copy.IsReadOnly = false;
            return copy;
        }

        public Curve CreateTransformed(Transform transform) => TransformedCopy(Need(transform, nameof(transform)));

        // An unbound line is infinite; an unbound arc is its whole circle.
        public void MakeUnbound()
        {
            CheckWritable();
            isBound = false;
            if (IsCyclic)
            {
                endParam = startParam + TwoPi;
            }
            else
            {
                startParam = double.NegativeInfinity;
                endParam = double.PositiveInfinity;
            }
        }

        // Overlap with the crossing points (sorted along this curve), or Disjoint. Collinear lines and arcs on one
        // circle give Equal when they share a stretch; a bound line inside an unbound one is Subset (Superset the other
        // way round); collinear bound lines that only touch give Subset with the touching point.
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            Need(curve, nameof(curve));
            resultArray = null;
            if (!(this is Line || this is Arc) || !(curve is Line || curve is Arc))
                throw new InvalidOperationException("Failed to calculate the intersection.");
            if (this is Line thisLine && curve is Line otherLine && thisLine.Direction.CrossProduct(otherLine.Direction).GetLength() <= Tolerance)
                return IntersectParallelLines(thisLine, otherLine, out resultArray);
            if (this is Arc thisArc && curve is Arc otherArc && thisArc.IsOnSameCircle(otherArc))
                return IntersectSameCircle(thisArc, otherArc, out resultArray);

            // Points on both underlying (unbounded) curves; those within both curves' bounds are kept.
            var results = new List<IntersectionResult>();
            foreach (XYZ candidate in CandidatePoints(this, curve))
            {
                AddIfOnBoth(results, this, curve, candidate);
            }
            results.Sort((a, b) => a.Parameter.CompareTo(b.Parameter));
            return Report(results, SetComparisonResult.Overlap, out resultArray);
        }

        private static SetComparisonResult Report(List<IntersectionResult> results, SetComparisonResult found, out IntersectionResultArray resultArray)
        {
            resultArray = null;
            if (results.Count == 0)
                return SetComparisonResult.Disjoint;
            resultArray = new IntersectionResultArray();
            foreach (IntersectionResult result in results)
            {
                resultArray.Append(result);
            }
            return found;
        }

        private static void AddIfOnBoth(List<IntersectionResult> results, Curve first, Curve second, XYZ point)
        {
            IntersectionResult onFirst = first.Project(point);
            IntersectionResult onSecond = second.Project(point);
            if (onFirst.Distance > Tolerance || onSecond.Distance > Tolerance)
                return;
            if (results.Exists(r => r.XYZPoint.IsAlmostEqualTo(onFirst.XYZPoint)))
                return;
            results.Add(new IntersectionResult(onFirst.XYZPoint, onFirst.Parameter, 0) { OtherParameter = onSecond.Parameter });
        }

        private static IEnumerable<XYZ> CandidatePoints(Curve first, Curve second)
        {
            if (first is Line a && second is Line b)
            {
                // Point of line a closest to line b (the lines are not parallel here).
                XYZ w = a.Origin - b.Origin;
                double dot = a.Direction.DotProduct(b.Direction);
                double s = (dot * b.Direction.DotProduct(w) - a.Direction.DotProduct(w)) / (1 - dot * dot);
                return new[] { a.EvaluateRaw(s) };
            }
            if (first is Arc && second is Line)
                return CandidatePoints(second, first);
            if (first is Line line && second is Arc arc)
                return LineCirclePoints(line.Origin, line.Direction, arc);
            var p = (Arc)first;
            var q = (Arc)second;
            XYZ axis = p.Normal.CrossProduct(q.Normal);
            if (axis.GetLength() <= Tolerance)
                return CoplanarCirclePoints(p, q);
            // The line where the two arc planes meet: ((d1 n2 - d2 n1) × L) / |L|², with L = n1 × n2.
            XYZ through = (q.Normal * p.Normal.DotProduct(p.Center) - p.Normal * q.Normal.DotProduct(q.Center)).CrossProduct(axis)
                / axis.DotProduct(axis);
            return LineCirclePoints(through, axis.Normalize(), p);
        }

        // Where the infinite line origin + s * direction (unit) meets the arc's circle, or its plane if it crosses it.
        private static IEnumerable<XYZ> LineCirclePoints(XYZ origin, XYZ direction, Arc arc)
        {
            XYZ w = origin - arc.Center;
            double across = direction.DotProduct(arc.Normal);
            if (Math.Abs(across) > Tolerance)
                return new[] { origin - direction * (w.DotProduct(arc.Normal) / across) };
            if (Math.Abs(w.DotProduct(arc.Normal)) > Tolerance)
                return new XYZ[0];
            double half = direction.DotProduct(w);
            double disc = half * half - (w.DotProduct(w) - arc.Radius * arc.Radius);
            if (disc < -1e-6 * arc.Radius * arc.Radius)
                return new XYZ[0];
            double root = Math.Sqrt(Math.Max(0, disc));
            return new[] { origin + direction * (-half - root), origin + direction * (-half + root) };
        }

        private static IEnumerable<XYZ> CoplanarCirclePoints(Arc p, Arc q)
        {
            double d = p.Center.DistanceTo(q.Center);
            if (Math.Abs((q.Center - p.Center).DotProduct(p.Normal)) > Tolerance || d <= Tolerance)
                return new XYZ[0];
            XYZ u = (q.Center - p.Center) / d;
            double along = (p.Radius * p.Radius - q.Radius * q.Radius + d * d) / (2 * d);
            double h2 = p.Radius * p.Radius - along * along;
            if (h2 < -1e-6 * p.Radius * p.Radius)
                return new XYZ[0];
            XYZ foot = p.Center + u * along;
            XYZ side = p.Normal.CrossProduct(u) * Math.Sqrt(Math.Max(0, h2));
            return new[] { foot + side, foot - side };
        }

        private static SetComparisonResult IntersectParallelLines(Line a, Line b, out IntersectionResultArray resultArray)
        {
            resultArray = null;
            if ((b.Origin - a.Origin).CrossProduct(a.Direction).GetLength() > Tolerance)
                return SetComparisonResult.Disjoint;
            if (!a.IsBound || !b.IsBound)
                return a.IsBound ? SetComparisonResult.Subset : b.IsBound ? SetComparisonResult.Superset : SetComparisonResult.Equal;
            double b0 = (b.GetEndPoint(0) - a.Origin).DotProduct(a.Direction);
            double b1 = (b.GetEndPoint(1) - a.Origin).DotProduct(a.Direction);
            double low = Math.Max(a.startParam, Math.Min(b0, b1));
            double high = Math.Min(a.endParam, Math.Max(b0, b1));
            if (high - low > Tolerance)
                return SetComparisonResult.Equal;
            var results = new List<IntersectionResult>();
            AddIfOnBoth(results, a, b, a.EvaluateRaw((low + high) / 2));
            return Report(results, SetComparisonResult.Subset, out resultArray);
        }

        private static SetComparisonResult IntersectSameCircle(Arc a, Arc b, out IntersectionResultArray resultArray)
        {
            resultArray = null;
            if (!a.IsBound || !b.IsBound)
                return a.IsBound ? SetComparisonResult.Subset : b.IsBound ? SetComparisonResult.Superset : SetComparisonResult.Equal;
            // Angular length shared by the two ranges, measured in a's frame (b runs backwards if its normal is flipped).
            double sweepA = a.endParam - a.startParam;
            double sweepB = b.endParam - b.startParam;
            XYZ bStart = b.Normal.DotProduct(a.Normal) > 0 ? b.GetEndPoint(0) : b.GetEndPoint(1);
            double offset = Mod2Pi(a.AngleOf(bStart) - a.startParam);
            double shared = Math.Max(0, Math.Min(sweepA, offset + sweepB) - offset) + Math.Max(0, Math.Min(sweepA, offset + sweepB - TwoPi));
            if (shared * a.Radius > Tolerance)
                return SetComparisonResult.Equal;
            var results = new List<IntersectionResult>();
            foreach (XYZ end in new[] { a.GetEndPoint(0), a.GetEndPoint(1), b.GetEndPoint(0), b.GetEndPoint(1) })
            {
                AddIfOnBoth(results, a, b, end);
            }
            return Report(results, SetComparisonResult.Overlap, out resultArray);
        }

        /// <summary>
        /// Revit throws its own Autodesk.Revit.Exceptions types here and for the unbound and
        /// read-only checks; this stub throws the System exceptions of the same names.
        /// </summary>
        private static void CheckEndIndex(int index)
        {
            if (index != 0 && index != 1)
                throw new ArgumentOutOfRangeException(nameof(index), "The index must be 0 or 1.");
        }

        private void CheckWritable()
        {
            if (IsReadOnly)
                throw new InvalidOperationException("This curve is marked as read-only.");
        }
    }

    // The raw parameter is the signed distance from Origin along the unit Direction; CreateBound puts Origin at the first end.
    public partial class Line : Curve
    {
        private readonly XYZ origin;
        private readonly XYZ direction;

        internal Line(XYZ origin, XYZ direction, double startParameter, double endParameter, bool bound)
        {
            this.origin = origin;
            this.direction = direction;
            startParam = startParameter;
            endParam = endParameter;
            isBound = bound;
        }

        public XYZ Origin => origin;

        public XYZ Direction => direction;

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            double length = Need(endpoint1, nameof(endpoint1)).DistanceTo(Need(endpoint2, nameof(endpoint2)));
            if (length < ShortCurveTolerance)
                throw TooShort();
            return new Line(endpoint1, (endpoint2 - endpoint1) / length, 0, length, true);
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction)
        {
            Need(origin, nameof(origin));
            if (Need(direction, nameof(direction)).IsZeroLength())
                throw new ArgumentOutOfRangeException(nameof(direction), "direction has zero length.");
            return new Line(origin, direction.Normalize(), double.NegativeInfinity, double.PositiveInfinity, false);
        }

        internal override XYZ EvaluateRaw(double parameter) => origin + direction * parameter;

        internal override double ClosestParameter(XYZ point)
        {
            double t = (point - origin).DotProduct(direction);
            return isBound ? Math.Min(Math.Max(t, startParam), endParam) : t;
        }

        internal override double LengthPerParameter => 1;

        internal override Curve TransformedCopy(Transform transform)
        {
            XYZ newDirection = transform.OfVector(direction);
            double scale = newDirection.GetLength();
            return new Line(transform.OfPoint(origin), newDirection / scale, startParam * scale, endParam * scale, isBound);
        }
    }

    // Evaluates to Center + Radius * (cos t * XDirection + sin t * YDirection); t is the angle in radians.
    public partial class Arc : Curve
    {
        /// <summary>
        /// Revit's Arc exposes XDirection and YDirection publicly; in this stub they are private
        /// fields, and only Normal is public.
        /// </summary>
        private readonly XYZ center;
        private readonly double radius;
        private readonly XYZ xDirection;
        private readonly XYZ yDirection;

        // A parameter range of a full turn or more gives an unbound arc (the whole circle), as in Revit.
        internal Arc(XYZ center, double radius, XYZ xDirection, XYZ yDirection, double startAngle, double endAngle)
        {
            this.center = center;
            this.radius = radius;
            this.xDirection = xDirection;
            this.yDirection = yDirection;
            startParam = startAngle;
            isBound = endAngle - startAngle < TwoPi - Tolerance;
            endParam = isBound ? endAngle : startAngle + TwoPi;
        }

        public XYZ Center => center;

        public double Radius => radius;

        public XYZ Normal => xDirection.CrossProduct(yDirection);

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            Need(center, nameof(center));
            if (!(radius > 0))
                throw new ArgumentOutOfRangeException(nameof(radius), "The radius must be greater than 0.");
            if (!Need(xAxis, nameof(xAxis)).IsUnitLength() || !Need(yAxis, nameof(yAxis)).IsUnitLength())
                throw new ArgumentException("xAxis and yAxis must be normalized.");
            if (Math.Abs(xAxis.DotProduct(yAxis)) > Tolerance)
                throw new ArgumentException("xAxis and yAxis must be orthogonal.");
            if (!(endAngle > startAngle))
                throw Inconsistent("The end angle must be greater than the start angle.");
            if (radius * (endAngle - startAngle) < ShortCurveTolerance)
                throw TooShort();
            return new Arc(center, radius, xAxis, yAxis, startAngle, endAngle);
        }

        // Angle of the point around the center in the arc's frame, in (-π, π].
        internal double AngleOf(XYZ point)
        {
            XYZ v = point - center;
            return Math.Atan2(v.DotProduct(yDirection), v.DotProduct(xDirection));
        }

        internal bool IsOnSameCircle(Arc other) =>
            center.IsAlmostEqualTo(other.center) && Math.Abs(radius - other.radius) <= Tolerance
            && Normal.CrossProduct(other.Normal).GetLength() <= Tolerance;

        internal override XYZ EvaluateRaw(double parameter) =>
            center + xDirection * (radius * Math.Cos(parameter)) + yDirection * (radius * Math.Sin(parameter));

        // Outside a bound arc's range the nearer end point wins.
        internal override double ClosestParameter(XYZ point)
        {
            double t = startParam + Mod2Pi(AngleOf(point) - startParam);
            if (!isBound || t <= endParam)
                return t;
            return EvaluateRaw(startParam).DistanceTo(point) <= EvaluateRaw(endParam).DistanceTo(point) ? startParam : endParam;
        }

        internal override double LengthPerParameter => radius;

        internal override bool IsCyclicCurve => true;

        internal override Curve TransformedCopy(Transform transform)
        {
            XYZ x = transform.OfVector(xDirection);
            double scale = x.GetLength();
            return new Arc(transform.OfPoint(center), radius * scale, x / scale, transform.OfVector(yDirection).Normalize(), startParam, endParam);
        }
    }

    // A chain of bound curves, each starting where the previous one ends (within Revit's vertex tolerance).
    public class CurveLoop : IEnumerable<Curve>
    {
        /// <summary>
        /// Revit's CurveLoop also has members such as IsOpen, HasPlane, GetPlane,
        /// IsCounterclockwise and NumberOfCurves, which this stub lacks.
        /// </summary>
        private readonly List<Curve> curves = new List<Curve>();

        public CurveLoop()
        {
        }

        public static CurveLoop Create(IList<Curve> curves)
        {
            var loop = new CurveLoop();
            foreach (Curve curve in Need(curves, nameof(curves)))
            {
                loop.Append(curve);
            }
            return loop;
        }

        public static CurveLoop CreateViaCopy(CurveLoop original) => Create(Need(original, nameof(original)).curves);

        public static CurveLoop CreateViaTransform(CurveLoop loop, Transform transform) =>
            Create(Need(loop, nameof(loop)).curves.ConvertAll(c => c.CreateTransformed(transform)));

        // Stores a copy of the curve.
        public void Append(Curve curve)
        {
            if (!Need(curve, nameof(curve)).IsBound)
                throw new ArgumentException("The curve is unbound.", nameof(curve));
            if (curves.Count > 0 && !curves[curves.Count - 1].GetEndPoint(1).IsAlmostEqualTo(curve.GetEndPoint(0), VertexTolerance))
                throw new ArgumentException("The curve is not contiguous with the end of the curve loop.", nameof(curve));
            curves.Add(curve.Clone());
        }

        public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
