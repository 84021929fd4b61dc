// Part of the stand-in for the node editor: the archive of its file format (GH_IO.Serialization).
// The host writes an object into a chunk when it saves a document or copies the object, and reads
// it back from that chunk when it opens the document or pastes; the stand-in keeps chunks in memory.
using System.Collections.Generic;

namespace GH_IO.Serialization
{
    /// <summary>Writes one chunk of an archive.</summary>
    public interface GH_IWriter
    {
        /// <summary>A new child chunk with this name.</summary>
        GH_IWriter CreateChunk(string name);
        GH_IWriter CreateChunk(string name, int index);
        void SetInt32(string itemName, int itemValue);
        void SetInt32(string itemName, int itemIndex, int itemValue);
        void SetDouble(string itemName, double itemValue);
    }

    /// <summary>Reads one chunk of an archive.</summary>
    public interface GH_IReader
    {
        /// <summary>The child chunk with this name, or null when there is none.</summary>
        GH_IReader FindChunk(string name);
        GH_IReader FindChunk(string name, int index);
        int GetInt32(string itemName);
        int GetInt32(string itemName, int itemIndex);
        double GetDouble(string itemName);
    }

    /// <summary>A chunk that is not part of a whole archive: named items and named child chunks.</summary>
    public class GH_LooseChunk : GH_IWriter, GH_IReader
    {
        private readonly Dictionary<string, object> m_items = new Dictionary<string, object>();
        private readonly Dictionary<string, GH_LooseChunk> m_chunks = new Dictionary<string, GH_LooseChunk>();

        public GH_LooseChunk(string name) { Name = name; }

        public string Name { get; private set; }

        private static string Key(string name, int index) { return name + "|" + index; }

        public GH_IWriter CreateChunk(string name) { return CreateChunk(name, -1); }

        public GH_IWriter CreateChunk(string name, int index)
        {
            var chunk = new GH_LooseChunk(name);
            m_chunks[Key(name, index)] = chunk;
            return chunk;
        }

        public GH_IReader FindChunk(string name) { return FindChunk(name, -1); }

        public GH_IReader FindChunk(string name, int index)
        {
            GH_LooseChunk chunk;
            return m_chunks.TryGetValue(Key(name, index), out chunk) ? chunk : null;
        }

        public void SetInt32(string itemName, int itemValue) { m_items[Key(itemName, -1)] = itemValue; }
        public void SetInt32(string itemName, int itemIndex, int itemValue) { m_items[Key(itemName, itemIndex)] = itemValue; }
        public void SetDouble(string itemName, double itemValue) { m_items[Key(itemName, -1)] = itemValue; }

        public int GetInt32(string itemName) { return (int)m_items[Key(itemName, -1)]; }
        public int GetInt32(string itemName, int itemIndex) { return (int)m_items[Key(itemName, itemIndex)]; }
        public double GetDouble(string itemName) { return (double)m_items[Key(itemName, -1)]; }
    }
}
