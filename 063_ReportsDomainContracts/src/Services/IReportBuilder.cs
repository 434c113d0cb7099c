/*
 * One contract renders an object model against a template resource into bytes, and the other
 * produces a ReportModel.
 */
using Shared.Domain.Contracts;
using System.Threading.Tasks;

namespace Reports.Domain.Contracts.Services;
public interface IReportBuilder
{
    Task<byte[]> BuildAsync(object model, IStringResource templateSource);
}

public interface IReportModelBuilder
{
    public Models.ReportModel Build();
}
