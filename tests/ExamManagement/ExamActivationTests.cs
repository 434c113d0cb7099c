/*
 * Follows an exam module's activation code through three stages. Without an auditorium there is no
 * code. Once the auditorium is set, the service issues a four-digit code, validates it and prints
 * it to a PDF file. When the module moves to a reserve auditorium with no code, it gets no
 * activation code.
 */
using ExamManagement.Application.Contracts.Services;
using Print.Application.Ege;

namespace Tests.ExamManagement;

public class ExamActivationTests
{
    [Fact]
    public async Task ActivationCode_IsGivenForTheAuditoriumAndChecked()
    {
        // the activation code file can also be printed: the print area gives the printing service
        using var station = new ExamStation((services, _) => services.ConfigurePrintEge());
        await station.SaveStationAsync();
        var id = await station.CreateModuleAsync(station.WritePackage(1));
        var activation = station.Get<IExamActivationService>();
        var auditoriums = station.Get<IAuditoriumService>();
        // With no auditorium set, the module has no activation code at all.
        Assert.Null(await activation.GetActivationCodeAsync(id));

        await auditoriums.UpdateSingleAuditoriumAsync(new() { ExamModuleId = id, Code = ExamStation.Auditorium });
        var code = (await activation.GetActivationCodeAsync(id)).Code;
        Assert.Matches("^[0-9]{4}$", code);
        await activation.ValidateActivationCodeAsync(id, code);
        // Any string other than the issued code is refused.
        await Assert.ThrowsAsync<InvalidOperationException>(() => activation.ValidateActivationCodeAsync(id, "x" + code));
        var file = await activation.CreateActivationCodeFileAsync(id);
        // The file name ends with the region, the station, the auditorium with a literal 0 before
        // it, and the exam date; for example "_77_1234_0101_" followed by the date as yyyyMMdd and
        // ".pdf".
        Assert.EndsWith($"_{ExamStation.Region}_{ExamStation.Station}_0{ExamStation.Auditorium}_{ExamStation.ExamDate:yyyyMMdd}.pdf", file.Name);

        // Once the module is in a reserve auditorium with no code, it no longer has an activation
        // code.
        await auditoriums.UpdateSingleAuditoriumAsync(new() { ExamModuleId = id, Code = null, IsReserve = true });
        var reserve = await activation.GetActivationCodeAsync(id);
        Assert.True(reserve.IsReserveAuditorium);
        Assert.Null(reserve.Code);
    }
}
