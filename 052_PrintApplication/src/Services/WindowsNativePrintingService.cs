/*
 * IPrintingService implementation that performs no printing. Enumeration and file-path printing do
 * nothing. The printer list always holds one printer named "fake_printer". Printing from a byte
 * array only writes the printer and options to the log.
 */
using Microsoft.Extensions.Logging;
using Print.Application.Contracts.Models;
using Print.Application.Contracts.Services;
using Print.Domain.Shared.Extensions;
using System.Collections.Generic;

namespace Print.Application.Services
{
    public class WindowsNativePrintingService : IPrintingService
    {
        private readonly ILogger<WindowsNativePrintingService> _logger;

        public WindowsNativePrintingService(ILogger<WindowsNativePrintingService> logger)
        {
            _logger = logger;
        }

        public void PerformEnumeration(string hostUrlParam, string hostEnumerationPathParam, string hostErrorPathParam, bool localOnly)
        {
            
        }

        public List<PrinterDto> GetPrinters()
        {
            
            // The returned printer has only a Name; InstanceName and other members keep their
            // defaults.
            return new() 
            { 
                new PrinterDto
                {
                    Name = "fake_printer"
                }
            };
        }

        public void Print(PrinterDto printer, PrintingOptionsDto options, string fileName, string filePath, string hostUrlParam, string hostErrorPathParam)
        {
             
        }

        /// <summary>
        /// Only logs the printer, options and host parameters as JSON; the file name and byte
        /// content are not used.
        /// </summary>
        public async void Print(PrinterDto printer, PrintingOptionsDto options, string fileName, byte[] fileContent, string hostUrlParam, string hostErrorPathParam = null)
        {
            _logger.LogInformation($"Send to print \nPrinter: {printer.ToJson()},\noptions: {options.ToJson()} \nhostUrlParam: {hostUrlParam},\nhostErrorPathParam{hostErrorPathParam}");
        }

    }
}
