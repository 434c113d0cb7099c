namespace Scan.Domain.Services;

using AutoMapper;

using Kim.ProtocolEntities.Items;
using Kim.ProtocolEntities.Protocols;
using Kim.Serializer.Serializer;
using Shared.Contracts;

using Microsoft.Extensions.Logging;

internal class PrintJournalReader : IPrintJournalReader
{
    private readonly IMapper _mapper;
    private readonly ILogger<PrintJournalReader> _logger;
    private readonly IBSerializer _serializer;

    public PrintJournalReader(IBSerializer serializer, IMapper mapper, ILogger<PrintJournalReader> logger)
    {
        _serializer = serializer;
        _mapper = mapper;
        _logger = logger;
    }

    /// <summary>
    /// The caller supplies both the file name and its contents. The name is only copied into the
    /// result and is never used to read a file.
    /// </summary>
    public async Task<PrintJournal> ReadAsync(string fileName, byte[] fileData)
    {
        try
        {
            // Deserialization through the injected serializer turns the bytes into a print
            // protocol, and a null result is treated as an unreadable journal.
            var journal = await _serializer.DeserializeAsync<PrintProtocol>(fileData);

            if (journal == null)
            {
                throw new InvalidOperationException("Не удалось прочитать журнал.");
            }

            // The printed count includes only entries whose status is Success, and it is 0 when
            // the printed list is missing.
            var result = new PrintJournal
            {
                RegionCode = journal.RegionCode,
                StationCode = journal.StationCode,
                AuditoriumCode = journal.AuditoryCode,
                IsReserve = journal.IsReserve,
                SubjectCode = journal.SubjectCode,
                ExamDate = journal.ExamDate,
                PrintedSetCount = journal.Printed?.Count(i => i.PrintStatus == Kim.Common.Infrastructure.Enums.PrintDocumentStatus.Success) ?? 0,
                ComputerUniqueHash = journal.ComputerUniqueHash,
                ComputerUniqueValue = journal.ComputerUniqueValue,
                FileName = fileName
            };

            return result;
        }
        catch (InvalidOperationException invalidEx)
        {
            // Rethrowing here keeps the specific message for a null journal, so the general
            // handler below does not replace it.
            throw;
        }
        catch (Exception e)
        {
            // Any other failure is logged in full, then reported to the caller as an invalid file
            // format.
            _logger.LogError(e.ToString());
            throw new InvalidOperationException("Неправильный формат файла");
        }
    }
}
