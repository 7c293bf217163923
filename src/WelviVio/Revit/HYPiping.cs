/*
 * Reads a pipe, duct or cable tray's cross-section size from the connector nearest the start of
 * its location curve.
 */
using Autodesk.Revit.DB;

namespace WelviVio.Revit
{
    /// <summary>
    /// 管线（水管、风管、桥架）
    /// </summary>
    public class HYPiping<T> where T : MEPCurve
    {
        private readonly T m_piping;

        public HYPiping(T piping)
        {
            m_piping = piping;
        }

        /// <summary>
        /// 定位线起点处的连接件
        /// </summary>
        public HYConnector StartConnector
        {
            get
            {
                XYZ start = (m_piping.Location as LocationCurve).Curve.GetEndPoint(0);
                Connector nearest = null;
                foreach (Connector connector in m_piping.ConnectorManager.Connectors)
                {
                    // Picks the connector closest to end point 0; with no connectors nearest stays
                    // null, and GetWeightOrDiameter then throws on it.
                    if (nearest == null || connector.Origin.DistanceTo(start) < nearest.Origin.DistanceTo(start))
                    {
                        nearest = connector;
                    }
                }
                return new HYConnector(nearest);
            }
        }

        /// <summary>
        /// 截面宽度，圆形截面为直径（英尺）
        /// </summary>
        public double GetWeightOrDiameter()
        {
            Connector connector = StartConnector.Connector;
            // Round connectors give 2 × Radius, e.g. 0.25 ft becomes 0.5 ft; rectangular and oval
            // ones give Width.
            return connector.Shape == ConnectorProfileType.Round ? connector.Radius * 2 : connector.Width;
        }
    }

    public class HYConnector
    {
        public HYConnector(Connector connector)
        {
            Connector = connector;
        }

        public Connector Connector { get; private set; }
    }
}
