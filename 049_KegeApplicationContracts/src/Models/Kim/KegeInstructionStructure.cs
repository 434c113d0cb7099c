namespace Kege.Application.Contracts.Models.Kim;

/// <inheritdoc />
public class KegeInstructionStructure
{
    /// <summary>
    /// Номер страницы в PDF-файле КИМ, соответствующий началу инструкции
    /// </summary>
    public int PDFPageNumber { get; set; }
}
