using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;

namespace PTComponentLibrary
{
    public class GridFinder
    {
        public List<Grid<T>> Find<T>(GH_Structure<T> data) where T : IGH_Goo
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            var result = new List<Grid<T>>();

            if (data.PathCount == 0)
            {
                return result;
            }

            var pathLength = data.Paths[0].Length;

            // Depth must be uniform because one gridKeyPosition is used for every path.
            for (var i = 1; i < data.PathCount; i++)
            {
                if (data.Paths[i].Length != pathLength)
                {
                    throw new InvalidOperationException("All paths must have the same length");
                }
            }

            // Second-to-last index: for path {0;3;1}, length 3 gives gridKeyPosition 1, so the
            // branch is grouped under 3.
            var gridKeyPosition = pathLength - 2;

            // Length-one paths have no second-to-last index, so one grid keyed by the first index
            // is returned with every branch as a row.
            if (gridKeyPosition < 0)
            {
                var g = new Grid<T>(data.Paths[0].Indices[0]);
                for (var pathIndex = 0; pathIndex < data.PathCount; pathIndex++) g.AddRow(data.Branches[pathIndex]);
                result.Add(g);
                return result;
            }

            var currentGrid = new Grid<T>(data.Paths[0].Indices[gridKeyPosition]);
            result.Add(currentGrid);

            for (var pathIndex = 0; pathIndex < data.PathCount; pathIndex++)
            {
                var currentPath = data.Paths[pathIndex];
                var gridIndex = currentPath.Indices[gridKeyPosition];

                // A new grid starts only when the index differs from the previous path's, so equal
                // indices on non-adjacent paths produce separate grids; path order decides
                // grouping.
                if (gridIndex != currentGrid.m_index)
                {
                    currentGrid = new Grid<T>(gridIndex);
                    result.Add(currentGrid);
                }

                var currentBranch = data.Branches[pathIndex];

                currentGrid.AddRow(currentBranch);
            }

            return result;
        }
    }
}
