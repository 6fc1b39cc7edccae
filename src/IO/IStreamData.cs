using System.IO;

namespace Sollano.Framework.IO
{
    /// <summary>
    /// Indicates two properties - Source, which is the Origin Source JSource object,
    /// and Path, which is the Virtual Virtual Path to the object
    /// 
    /// Example - Stream = JsourceFilesystemObject/Path/File.ext
    /// </summary>
    public interface IStreamData
    {
        /// <summary>
        /// Source of the data stream
        /// </summary>
        string Source { get; }

        /// <summary>
        /// The path of the file
        /// </summary>
        string Path { get; }
    }
}
