using System;
using System.IO;

namespace Voice.Domain.Services;

/// <summary>
/// A stream over another stream that XORs each byte with a repeating key, alike both ways: what is
/// written through it is stored masked, what is read through it comes back plain.
/// </summary>
internal class XoRStream(Stream stream) : Stream
{
    private static readonly byte[] Key = "VoiceRecordMask"u8.ToArray();
    private long _position;

    public override bool CanRead => stream.CanRead;
    public override bool CanSeek => false;
    public override bool CanWrite => stream.CanWrite;
    public override long Length => stream.Length;
    public override long Position { get => _position; set => throw new NotSupportedException(); }

    public override int Read(byte[] buffer, int offset, int count)
    {
        var read = stream.Read(buffer, offset, count);
        Mask(buffer, offset, read);
        return read;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        var masked = buffer[offset..(offset + count)];
        Mask(masked, 0, count);
        stream.Write(masked, 0, count);
    }

    public override void Flush() => stream.Flush();
    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
    public override void SetLength(long value) => throw new NotSupportedException();

    protected override void Dispose(bool disposing)
    {
        if (disposing) stream.Dispose();
        base.Dispose(disposing);
    }

    private void Mask(byte[] buffer, int offset, int count)
    {
        for (var i = offset; i < offset + count; i++)
            buffer[i] ^= Key[_position++ % Key.Length];
    }
}
