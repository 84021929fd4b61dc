/*
 * Holds a list of rows of Grasshopper goo values plus an integer index set at construction; the
 * enumerable AddRow copies its input into a new list before storing it.
 */
using Grasshopper.Kernel.Types;
using System.Collections.Generic;

namespace PTComponentLibrary
{
    public class Grid<T> where T : IGH_Goo
    {
        public List<List<T>> m_grid;
        public int m_index;

        public Grid(int gridIndex)
        {
            m_grid = new List<List<T>>();
            m_index = gridIndex;
        }


        public void AddRow(IEnumerable<T> row)
        {
            AddRow(new List<T>(row));
        }

        public void AddRow(List<T> row)
        {
            m_grid.Add(row);
        }
    }
}
