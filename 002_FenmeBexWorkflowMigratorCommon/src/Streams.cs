/*
 * Three stream helpers that do not call one another. The first copies a stream's remaining bytes
 * and counts them. The second is a binary reader that leaves its stream open for the caller. The
 * third wraps an HTTP response body as a read-only, forward-only stream that the caller owns.
 * Disposing it closes the body and, if asked, the response as well.
 */
namespace FenmeBex.WorkflowMigrator.Common
{
    using System;
    using System.IO;
    using System.Net;
    using System.Text;

    public static class StreamExtension
    {
        /// <summary>
        /// Copies from the source's current position to its end and returns the bytes copied.
        /// </summary>
        public static long CopyTo(Stream source, Stream destination)
        {
            // Each pass moves at most 81920 bytes; a 200000-byte source is copied as 81920, 81920
            // and 36160, then a read returning 0 ends the loop and 200000 is returned.
            byte[] buffer = new byte[81920];
            long total = 0;
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                destination.Write(buffer, 0, read);
                total += read;
            }
            return total;
        }
    }

    /// <summary>
    /// A BinaryReader that leaves its stream open when disposed.
    /// </summary>
    public class NoCloseBinaryReader : BinaryReader
    {
        /// <summary>
        /// Passing true as leaveOpen means disposing this reader leaves the stream open, so the
        /// caller still owns and must close it.
        /// </summary>
        public NoCloseBinaryReader(Stream stream, Encoding encoding)
            : base(stream, encoding, true)
        {
        }
    }

    /// <summary>
    /// The rest of a response body. Disposing it closes the body and, if asked, the response.
    /// </summary>
    public class ResponseReadStream : Stream
    {
        private readonly Stream _stream;
        private readonly HttpWebResponse _response;
        private readonly bool _closeResponse;

        /// <summary>
        /// With closeResponse false the response stays open after this stream is disposed, and
        /// closing it is up to whoever passed it in.
        /// </summary>
        public ResponseReadStream(Stream responseStream, HttpWebResponse response, bool closeResponse)
        {
            _stream = responseStream;
            _response = response;
            _closeResponse = closeResponse;
        }

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return false; } }
        /// <summary>
        /// There is no known length and no seeking, so a consumer must keep reading until Read
        /// returns 0.
        /// </summary>
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _stream.Read(buffer, offset, count);
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The body is disposed before the response is closed, and only when Dispose was
                // called explicitly, not from a finalizer.
                _stream.Dispose();
                if (_closeResponse)
                {
                    _response.Close();
                }
            }
            base.Dispose(disposing);
        }
    }
}
