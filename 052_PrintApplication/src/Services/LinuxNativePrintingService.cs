/*
 * Sends PDF bytes to printers and lists the available printers on Linux through a native CUPS
 * wrapper library called by P/Invoke. The byte-array Print copies the document into unmanaged
 * memory, calls printFromMemory with the printer name, instance and numeric option codes, and
 * frees the memory afterwards; the file-path overload reads the file and delegates to it.
 * GetPrinters walks the native array of destination structs and their option structs and copies
 * them into managed PrinterInfo objects before releasing the native array. It then optionally
 * drops printers whose device URI starts with ipps and maps the rest to PrinterDto.
 */
using System.Runtime.InteropServices;

using AutoMapper;

using Microsoft.Extensions.Logging;

using Print.Application.Contracts.Models;
using Print.Application.Contracts.Services;
using Print.Application.Models;

using Shared.Application.Contracts.Services;
using Shared.Domain.Extensions;

namespace Print.Application.Services;

public class LinuxNativePrintingService : IPrintingService
{
    /// <summary>
    /// Unlike the three imports below, this one declares no calling convention and relies on the
    /// DllImport default.
    /// </summary>
    [DllImport("External/libCups_API.so")]
    private static extern bool printFromMemory(IntPtr p, int length, string printerNameParam, string printerInstanceParam, string fileNameParam,
        int copiesParam, int orientationModeParam, int sidesModeParam, int colorModeParam,  int printQualityModeParam, string errorHostUrlParam, string errorHostPathParam);

    [DllImport("External/libCups_API.so", CallingConvention = CallingConvention.Cdecl)]
    private static extern void performPrintersEnumeration(bool localOnly, string hostUrlParam, string hostEnumerationPathParam, string hostErrorPathParam);

    /// <summary>
    /// Returns a pointer to a native array of CupsDestT and writes its element count into
    /// numPrinters; the array is later handed to cupsFreeDestsMemory with that same count.
    /// </summary>
    [DllImport("External/libCups_API.so", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr performPrintersEnumerationSync(ref int numPrinters);

    [DllImport("External/libCups_API.so", CallingConvention = CallingConvention.Cdecl)]
    private static extern void cupsFreeDestsMemory(int numDests, IntPtr dests);

    private readonly IConfigurationService _configurationService;
    private readonly IMapper _mapper;
    private readonly ILogger<LinuxNativePrintingService> _logger;

    public LinuxNativePrintingService(IConfigurationService configurationService, IMapper mapper, ILogger<LinuxNativePrintingService> logger)
    {
        _configurationService = configurationService;
        _mapper = mapper;
        _logger = logger;
    }

    /// <summary>
    /// Marked unsafe because the unmanaged buffer is wrapped in an UnmanagedMemoryStream through a
    /// raw byte pointer.
    /// </summary>
    public unsafe void Print(PrinterDto printer, PrintingOptionsDto options, string fileName, byte[] fileContent, string hostUrlParam, string? hostErrorPathParam = null)
    {
        _logger.LogInformation($"Send to print \nPrinter: {printer.ToJson()},\noptions: {options.ToJson()} \nhostUrlParam: {hostUrlParam},\nhostErrorPathParam{hostErrorPathParam}");

        IntPtr p = IntPtr.Zero;
        // The buffer is sized exactly to the document, so the stream's length and capacity both
        // equal fileContent.Length; an empty array gives a zero-length buffer, and nothing is
        // written.
        p = Marshal.AllocHGlobal(fileContent.Length);
        var pbd = (byte*) p.ToPointer();
        UnmanagedMemoryStream os = new UnmanagedMemoryStream(pbd, fileContent.Length, fileContent.Length, FileAccess.Write);
        WriteToStream(os, fileContent);
        // Closing the stream does not release the buffer, which stays valid until FreeHGlobal in
        // the finally block.
        os.Close();

        _logger.LogInformation("StartPrint");

        try
        {
            // Enum options are passed as their integer values, so their numbering must match what
            // the native library expects; a fresh random .pdf path under the temp directory is
            // generated on each call.
            var result = printFromMemory(p, fileContent.Length, printer.Name, printer.InstanceName, Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdf"),
                options.NumberOfCopies, (int) options.Orientation, (int) options.Sides, (int) options.Color, (int) options.Quality,
                hostUrlParam, hostErrorPathParam);

            _logger.LogInformation($"send to print result: {result}.");
            // A false result becomes an exception naming the printer; the catch below logs and
            // rethrows it, and finally frees the buffer in every case.
            if (!result)
            {
                throw new InvalidOperationException(
                    "Не удалось выполнить печать на принтере " + printer.Name + ". Перейдите в настройки печати и проверьте доступный принтер.");
            }

            _logger.LogInformation("EndPrint");
        }
        catch (Exception ex)
        {
            _logger.LogError("Printing error: {0}", ex);
            throw;
        }
        finally
        {
            Marshal.FreeHGlobal(p);
        }
    }

    /// <summary>
    /// Because the method is async void, errors from reading the file or printing are caught and
    /// logged here, never reach the caller, and the caller cannot await completion.
    /// </summary>
    public async void Print(PrinterDto printer, PrintingOptionsDto options, string fileName, string filePath, string hostUrlParam, string hostErrorPathParam)
    {
        try
        {
            var fileContent = await File.ReadAllBytesAsync(filePath);
            Print(printer, options, fileName, fileContent, hostUrlParam, hostErrorPathParam);
        }
        catch (Exception ex)
        {
            _logger.LogError("Printing error: {0}", ex);
        }
    }

    public void PerformEnumeration(string hostUrlParam, string hostEnumerationPathParam, string hostErrorPathParam, bool localOnly)
    {
        _logger.LogInformation($"try to get printers with localOnly = {localOnly}.");
        _logger.LogInformation($"hostUrlParam: {hostUrlParam}, hostEnumerationPathParam: {hostEnumerationPathParam}, hostErrorPathParam: {hostErrorPathParam}.");
        // Only logs and forwards the arguments; no result comes back to managed code from this
        // call.
        performPrintersEnumeration(localOnly, hostUrlParam, hostEnumerationPathParam, hostErrorPathParam);
    }

    public List<PrinterDto> GetPrinters()
    {
        var printers = new List<PrinterInfo>();

        var numPrinters = 0;
        // numPrinters starts at 0 and is set by the native side; a null pointer skips both the
        // loop and the free, leaving an empty list.
        var ptrPrinters = performPrintersEnumerationSync(ref numPrinters);

        if (ptrPrinters != IntPtr.Zero)
        {
            var structSize = Marshal.SizeOf(typeof(CupsDestT));

            for (var i = 0; i < numPrinters; i++)
            {
                // Each struct is read at the base address plus i times the marshalled size; with a
                // 32-byte struct, for example, the third printer (i = 2) is read at base + 64.
                var dest = (CupsDestT) Marshal.PtrToStructure(new IntPtr(ptrPrinters.ToInt64() + (i * structSize)), typeof(CupsDestT))!;

                var name = Marshal.PtrToStringAnsi(dest.name);
                var instance = Marshal.PtrToStringAnsi(dest.instance);
                // Only an exact value of 1 counts as default; any other value gives false.
                var isDefault = dest.is_default == 1;

                var printerModel = new PrinterInfo { Name = name, Instance = instance, IsDefault = isDefault };

                // Options are read the same way, by offsetting by j times the option struct size,
                // and only when the count is positive and the pointer is non-null.
                if (dest.num_options > 0 && dest.options != IntPtr.Zero)
                {
                    var optionSize = Marshal.SizeOf(typeof(CupsOptionT));

                    for (var j = 0; j < dest.num_options; j++)
                    {
                        var option = (CupsOptionT) Marshal.PtrToStructure(new IntPtr(dest.options.ToInt64() + (j * optionSize)), typeof(CupsOptionT))!;
                        var optionName = Marshal.PtrToStringAnsi(option.name);
                        var optionValue = Marshal.PtrToStringAnsi(option.value);
                        printerModel.PrinterOptions.Add(new PrinterOption { Name = optionName, Value = optionValue });
                    }
                }

                printers.Add(printerModel);
            }

            // The native array is freed only after every string has been copied into managed
            // objects by PtrToStringAnsi, so nothing later reads freed memory.
            cupsFreeDestsMemory(numPrinters, ptrPrinters);
        }

        _logger.LogDebug("Find printers: " + printers.ToJson());

        if (_configurationService.LocalOnlyPrinter)
        {
            // With LocalOnlyPrinter set, a printer is removed if any device-uri option has a
            // non-null value starting with ipps; a value starting with ipp but not ipps is kept.
            printers.RemoveAll(p => p.PrinterOptions.Any(o => o is { Name: "device-uri", Value: not null } && o.Value.StartsWith("ipps")));
        }

        return _mapper.Map<List<PrinterDto>>(printers);
    }

    #region [Private]

    //ниже - "грязный" код для печати из памяти
    private void WriteToStream(UnmanagedMemoryStream writeStream, byte[] text)
    {
        if (writeStream.CanWrite)
        {
            // Copies byte by byte up to the stream's length, which Print sets equal to the array
            // length; CanWrite holds because the stream was opened with FileAccess.Write.
            for (var i = 0; i < writeStream.Length; i++)
            {
                writeStream.WriteByte(text[i]);
            }
        }
    }

    #endregion
}
