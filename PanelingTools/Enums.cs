namespace PanelingTools
{
    /// <summary>
    /// How a linear edge is laid onto a surface. The integer value is what the native edge
    /// builder (PTC_CalcEdges) receives, so the values are fixed: 0 is the straight edge (no
    /// member, nothing is pulled), 1 to 3 are the members below, and 4 is the projection along a
    /// direction that Utility.CalculateProjectedEdges passes directly. The order follows the panel
    /// shape input "0=Straight, 1=Pull, 2=Iso, 3=Short".
    /// </summary>
    public enum PullMode
    {
        /// <summary>
        /// Pull the edge onto the surface by closest points.
        /// </summary>
        Pull = 1,

        /// <summary>
        /// Follow the surface iso-curve between the edge's end points.
        /// </summary>
        Iso = 2,

        /// <summary>
        /// Follow the shortest path on the surface between the edge's end points.
        /// </summary>
        Bridge = 3
    }

    /// <summary>
    /// Which grid points a trim keeps. The integer value is what the native trim (PTC_TrimGrid)
    /// receives; the values match the trim component's input "0=inside, 1=outside, 2=edge".
    /// </summary>
    public enum TrimMode
    {
        /// <summary>
        /// Keep the points inside the boundary.
        /// </summary>
        Inside = 0,

        /// <summary>
        /// Keep the points outside the boundary.
        /// </summary>
        Outside = 1,

        /// <summary>
        /// Move the points of cells that cross the boundary onto its edge.
        /// </summary>
        Edge = 2
    }

    /// <summary>
    /// How one direction of a surface is divided. Utility reduces it to a flag: Distance is true,
    /// anything else divides by number.
    /// </summary>
    public enum DivideMethod
    {
        /// <summary>
        /// Divide into a given number of spans.
        /// </summary>
        Number = 0,

        /// <summary>
        /// Divide by a given distance.
        /// </summary>
        Distance = 1
    }

    /// <summary>
    /// Which whole number of spans a rounded distance division takes. Utility reduces it to a
    /// flag: Down is true, anything else is false.
    /// </summary>
    public enum RoundMethod
    {
        /// <summary>
        /// Round the span count up.
        /// </summary>
        Up = 0,

        /// <summary>
        /// Round the span count down.
        /// </summary>
        Down = 1
    }
}
