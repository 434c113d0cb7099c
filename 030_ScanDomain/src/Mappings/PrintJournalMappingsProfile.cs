/*
 * Maps PrintJournal both ways between the contract type and the entity type of the same name.
 */
using AutoMapper;
using Scan.Domain.Shared.Contracts;

namespace Scan.Domain.Mappings;

internal class PrintJournalMappingsProfile : Profile
{
    public PrintJournalMappingsProfile()
    {
        CreateMap<PrintJournal, Shared.Entities.PrintJournal>();
        CreateMap<Shared.Entities.PrintJournal, PrintJournal>();
    }
}
