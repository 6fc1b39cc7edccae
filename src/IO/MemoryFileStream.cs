/*
 * Wraps a MemoryStream for a memory files source and can stack one GZip or Deflate layer on top of
 * it. On closing, the stream passes itself to its parent's UpdateFileBuffer before the base
 * closing step runs. GetBuffer strips the one compression layer recorded in _compression to reach
 * the MemoryStream's buffer.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Sollano.Framework.IO
{
  public class MemoryFileStream : StreamDecorator<Stream>
  {
    private MemorySource _parent;
    private CompressionAlgorithm _compression;

    public MemoryFileStream(MemoryStream stream, MemorySource parent)
      : base(stream)
    {
      _parent = parent;
    }

    protected override void OnClosing(ClosingEventArgs e)
    {
      _parent.UpdateFileBuffer(this);
      base.OnClosing(e);
    }

    internal void SetCompression(CompressionAlgorithm compression, CompressionMode mode)
    {
      _compression =  compression;
      // GetBuffer unwraps exactly one layer chosen by _compression, so the wrapping done here must
      // match the value stored just above.
      switch (_compression)
      {
        case CompressionAlgorithm.None:
          break;
        case CompressionAlgorithm.GZip:
          BaseStream = new GZipStream(BaseStream, mode);
          break;
        case CompressionAlgorithm.Deflate:
          BaseStream = new DeflateStream(BaseStream, mode);
          break;
        default:
          throw new NotSupportedException("Not supported compression algorithm used");
      }
    }

    internal byte[] GetBuffer()
    {
      switch (_compression)
      {
        case CompressionAlgorithm.None:
          // MemoryStream.GetBuffer returns the whole internal array, which can be longer than the
          // data actually written.
          return ((MemoryStream)BaseStream).GetBuffer();
        case CompressionAlgorithm.GZip:
          return ((MemoryStream)((GZipStream)BaseStream).BaseStream).GetBuffer();
        case CompressionAlgorithm.Deflate:
          return ((MemoryStream)((DeflateStream)BaseStream).BaseStream).GetBuffer();
        default:
          // An unknown algorithm gives null here instead of throwing.
          return null;
      }
    }
  }
}
