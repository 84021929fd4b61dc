// Part of the stand-in for the node editor: the archive interfaces of its file format
// (GH_IO.Serialization), and a plain in-memory chunk the host can hand to Write/Read.
using System.Collections.Generic;

namespace GH_IO.Serialization
{
    /// <summary>Writes one chunk of an archive.</summary>
    public interface GH_IWriter
    {
        /// <summary>Makes a named child chunk to write into.</summary>
        GH_IWriter CreateChunk(string name);
    }

    /// <summary>Reads one chunk of an archive.</summary>
    public interface GH_IReader
    {
        /// <summary>The child chunk with this name, or null when there is none.</summary>
        GH_IReader FindChunk(string name);
    }

    /// <summary>A named chunk holding named child chunks, in memory.</summary>
    public sealed class GH_Chunk : GH_IWriter, GH_IReader
    {
        private readonly List<GH_Chunk> m_children = new List<GH_Chunk>();

        public GH_Chunk(string name) { Name = name; }

        public string Name { get; private set; }

        public GH_IWriter CreateChunk(string name)
        {
            var chunk = new GH_Chunk(name);
            m_children.Add(chunk);
            return chunk;
        }

        public GH_IReader FindChunk(string name)
        {
            return m_children.Find(c => c.Name == name);
        }
    }
}
