/*
 * Wraps audio bytes with a XoRStream and converts WebM audio to Ogg with a bundled ffmpeg binary.
 * The constructor finds that binary under FFmpegBIN in the application base directory and, on
 * non-Windows systems, marks it executable, so every new instance runs chmod once. Encode and
 * Decrypt both write the input through a XoRStream into a memory stream and return what reached
 * it. ConvertWebmToOgg saves the input to a temporary file through IFileSaver, runs ffmpeg on it,
 * reads back the output file and always removes both temporary files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Shared.Application.Contracts.Services;
using Voice.Domain.Shared.Services;
using Voice.Domain.Services;

namespace Voice.Domain.Services;

internal class AudioEncoder : IAudioEncoder
{
    private readonly IFileSaver _fileSaver;
    private readonly string _ffmpegPath;

    public AudioEncoder(IFileSaver fileSaver)
    {
        _fileSaver = fileSaver;
        // Only Windows uses the .exe suffix; the folder layout is the same on every platform.
        var executableName = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "ffmpeg.exe" : "ffmpeg";
        _ffmpegPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FFmpegBIN", executableName);
        EnsureExecutablePermission();
    }

    public byte[] Encode(byte[] data)
    {
        using var ms = new MemoryStream();
        using var xorStream = new XoRStream(ms);
        xorStream.Write(data, 0, data.Length);

        return ms.ToArray();
    }

    public byte[] Decrypt(byte[] data)
    {
        using var ms = new MemoryStream();
        using var xorStream = new XoRStream(ms);
        xorStream.Write(data, 0, data.Length);

        return ms.ToArray();
    }

    public byte[] ConvertWebmToOgg(byte[] inputData)
    {
        // Each call gets its own GUID-named input and output files, so concurrent conversions do
        // not overwrite each other.
        var tempInput = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".webm");
        var tempOutput = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ogg");

        try
        {
            _fileSaver.Save(tempInput, inputData);

            // ffmpeg is asked for mono (-ac 1), 48000 Hz, Vorbis at 192 kbit/s, and -y overwrites
            // the output file without prompting; both output streams are redirected so they can be
            // drained below.
            var startInfo = new ProcessStartInfo
            {
                FileName = _ffmpegPath,
                Arguments = $"-i \"{tempInput}\" -ac 1 -ar 48000 -c:a libvorbis -b:a 192k \"{tempOutput}\" -y",
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
            };

            using var process = Process.Start(startInfo);
            // Both pipes are read asynchronously before waiting, so ffmpeg cannot stall on a full
            // pipe buffer; stdout is discarded and stderr is kept for the error message.
            var errorsTask = process!.StandardError.ReadToEndAsync();
            _ = process.StandardOutput.ReadToEndAsync();
            // The process gets 30000 ms (30 seconds); after that it is killed and the conversion
            // fails.
            if (process != null && !process.WaitForExit(30000))
            {
                process.Kill();
                throw new Exception("FFmpeg timeout");   
            }
            var errors = errorsTask.Result;
            // A non-zero exit code fails the call, and ffmpeg's stderr text is put into the
            // exception.
            if (process.ExitCode != 0)
                throw new Exception($"FFmpeg exited with code {process.ExitCode}. Errors: {errors}");

            return File.ReadAllBytes(tempOutput);
        }
        finally
        {
            // The exists checks matter because the output file is missing when ffmpeg failed
            // before writing it.
            if (File.Exists(tempInput)) File.Delete(tempInput);
            if (File.Exists(tempOutput)) File.Delete(tempOutput);
        }
    }

    private void EnsureExecutablePermission()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return;
        
        // Any failure to start chmod becomes an InvalidOperationException, which aborts
        // construction; chmod's own exit code is not checked.
        try
        {
            var p = new ProcessStartInfo
            {
                FileName = "chmod",
                Arguments = $"+x \"{_ffmpegPath}\"",
                UseShellExecute = false,
                CreateNoWindow = true
            };
            Process.Start(p)?.WaitForExit();
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException($"Произошла ошибке при выдаче прав доступа для FFMpegBIN: {ex}");
        }
    }
}
