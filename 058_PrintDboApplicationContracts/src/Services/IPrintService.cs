/*
 * Print workflow: list requests, render a PDF for a PrintRequest, print it into a
 * Dbo2PrintRequest, and confirm a request by id with a PrintStatus.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PrintDbo.Application.Contracts.Enums;
using PrintDbo.Application.Contracts.Models;

namespace PrintDbo.Application.Contracts.Services;

public interface IPrintService
{
    Task<List<Dbo2PrintRequest>> GetPrintRequestsAsync();

    Task<byte[]> GeneratePdfAsync(PrintRequest printRequest);

    Task<Dbo2PrintRequest> PrintAsync(PrintRequest printRequest);

    Task<Dbo2PrintRequest> ConfirmPrintRequestAsync(int id, PrintStatus status);
}
