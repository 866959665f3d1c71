// Stand-in for the commercial Xceed.Compression library, which no registry serves. It holds only the
// members GZipSoapExtension calls: CompressedStream hands on to System.IO.Compression's GZipStream
// (writing compresses into the wrapped stream, reading decompresses from it), and Licenser only
// holds the key the code assigns.
using System;
using System.IO;
using System.IO.Compression;

namespace Xceed.Compression
{
	public sealed class Licenser
	{
		public static string LicenseKey;
	}

	public class CompressedStream : Stream
	{
		private Stream _Inner;
		private GZipStream _GZip;

		/// <summary>
		/// True leaves the wrapped stream open when this stream is disposed.
		/// </summary>
		public bool Transient;

		public CompressedStream(Stream inner)
		{
			_Inner = inner;
		}

		private GZipStream GZip(CompressionMode mode)
		{
			if (_GZip == null)
				_GZip = new GZipStream(_Inner, mode, true);
			return _GZip;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return GZip(CompressionMode.Decompress).Read(buffer, offset, count);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			GZip(CompressionMode.Compress).Write(buffer, offset, count);
		}

		public override void Flush()
		{
			if (_GZip != null)
				_GZip.Flush();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_GZip != null)
					_GZip.Dispose();
				if (!Transient)
					_Inner.Dispose();
			}
			base.Dispose(disposing);
		}

		public override bool CanRead { get { return _Inner.CanRead; } }
		public override bool CanWrite { get { return _Inner.CanWrite; } }
		public override bool CanSeek { get { return false; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
	}
}
