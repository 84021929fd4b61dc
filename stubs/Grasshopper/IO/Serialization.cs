// Part of the stand-in for the node editor: the archive interfaces of its file format
// (GH_IO.Serialization).
namespace GH_IO.Serialization
{
    /// <summary>Writes one chunk of an archive.</summary>
    public interface GH_IWriter
    {
    }

    /// <summary>Reads one chunk of an archive.</summary>
    public interface GH_IReader
    {
        /// <summary>The child chunk with this name, or null when there is none.</summary>
        GH_IReader FindChunk(string name);
    }
}
