/*
 * Drives the exam-module services over freshly written internet packages. The tests cover choosing
 * and removing modules, keeping the reserve, OVZ and state flags, and building a checklist that
 * reacts to a stored certificate package. They also record end-of-exam protocols and the journal,
 * and back up the database into the station folder. Each test builds its own station and saves its
 * requisites before doing anything else.
 */
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Services;

namespace Tests.ExamManagement;

public class ExamModulesTests
{
    [Fact]
    public async Task SaveAsync_CreatesAndRemovesTheChosenModulesOfThePackage()
    {
        using var station = new ExamStation();
        await station.SaveStationAsync();
        // Passing false means no confirmation to replace an earlier package is given; none is
        // needed, because this station is new.
        var packageId = (await station.Get<IInternetPackageService>().DownloadAsync(station.WritePackage(1), false)).InternetPackage.Id;
        var modules = station.Get<IExamModulesService>();

        var offered = await modules.GetByInternetPackageAsync(packageId);
        // A subject 1 package offers these two module types in this order; only the first is then
        // chosen.
        Assert.Equal([ModuleType.Positions, ModuleType.SearchFace], offered.Items.Select(i => i.ModuleType));
        offered.Items[0].Selected = true;
        await modules.SaveAsync(offered);

        var created = Assert.Single(await modules.GetExamModulesAsync(true));
        Assert.Equal((ModuleType.Positions, ExamState.NotStarted, "Рассадка", "Русский язык"),
            (created.ModuleType, created.ExamState, created.ModuleName, created.SubjectName));
        // Reading the offer again after saving shows the chosen module: still selected, but no
        // longer allowed, so it cannot be created a second time.
        var again = await modules.GetByInternetPackageAsync(packageId);
        Assert.True(again.Items[0].Selected);
        Assert.False(again.Items[0].IsAllowed);

        // Clearing the selection and saving removes the module that was created.
        again.Items[0].Selected = false;
        await modules.SaveAsync(again);
        Assert.Empty(await modules.GetExamModulesAsync(true));
    }

    [Fact]
    public async Task ModuleState_ReserveAndOvzAreKept()
    {
        using var station = new ExamStation();
        await station.SaveStationAsync();
        var id = await station.CreateModuleAsync(station.WritePackage(1));
        var modules = station.Get<IExamModulesService>();

        await modules.SetIsReserve(id, true);
        await modules.SetOvzAsync(id, true);
        // The state change returns the module, so the reserve and OVZ flags set just before are
        // checked on its result.
        var module = await modules.ChangeExamModuleStateAsync(id, ExamState.InProcess);

        Assert.Equal((true, true, ExamState.InProcess), (module.IsReserve, module.IsOvz, module.ExamState));
        // While the exam is in process, changing the module type is refused.
        await Assert.ThrowsAsync<InvalidOperationException>(() => modules.ChangeModuleTypeAsync(id));
    }

    [Fact]
    public async Task Checklist_IsBuiltForTheSubjectAndFollowsTheCertificatePackage()
    {
        using var station = new ExamStation();
        await station.SaveStationAsync();
        // This test uses subject 29, unlike the subject 1 used in the other tests.
        var id = await station.CreateModuleAsync(station.WritePackage(29));
        var checklists = station.Get<IChecklistService>();

        await checklists.CreateCheckListAsync(id);
        var items = await checklists.GetCheckListAsync(id);
        Assert.Contains(items, i => i.ItemType == ChecklistItemType.Passport && i.Name == "Паспорт станции");
        Assert.False(items.Single(i => i.ItemType == ChecklistItemType.PrepareCpForTesting).Completed);
        // Items come back ordered by the numeric value of their type.
        Assert.Equal(items.OrderBy(i => (int)i.ItemType), items);

        // Storing a certificate package marks the PrepareCpForTesting item as completed without
        // any SetStatusAsync call, so that item follows the stored package.
        await station.Get<ICertificatePackageService>().SaveAsync(CertificatePackageTests.Package(ExamStation.Region, DateTime.Now.AddYears(1)), "c.zip");
        await checklists.SetStatusAsync(id, ChecklistItemType.AuditoriumCode, true);
        items = await checklists.GetCheckListAsync(id);
        Assert.True(items.Single(i => i.ItemType == ChecklistItemType.PrepareCpForTesting).Completed);
        Assert.True(items.Single(i => i.ItemType == ChecklistItemType.AuditoriumCode).Completed);

        // The reset clears the auditorium-code item that was set by hand.
        await checklists.ResetChecklistAsync(id);
        Assert.False((await checklists.GetCheckListAsync(id)).Single(i => i.ItemType == ChecklistItemType.AuditoriumCode).Completed);
        // Setting the TestScan item on this module is refused.
        await Assert.ThrowsAsync<InvalidOperationException>(() => checklists.SetStatusAsync(id, ChecklistItemType.TestScan, true));
    }

    [Fact]
    public async Task FinishExam_KeepsTheProtocolsReasonAndModuleTypeAndTheJournal()
    {
        using var station = new ExamStation();
        await station.SaveStationAsync();
        var id = await station.CreateModuleAsync(station.WritePackage(1));
        var finish = station.Get<IFinishExamService>();

        // The protocol is registered for the Scanning module type.
        await finish.RegisterExamProtocolAsync(id, global::Shared.Application.Contracts.Enums.EndExamReason.Reserve, ModuleType.Scanning);
        await finish.RegisterJournalAsync(id);

        var protocol = await finish.GetExamProtocolAsync(id, ModuleType.Scanning);
        Assert.Equal(global::Shared.Application.Contracts.Enums.EndExamReason.Reserve, protocol.EndExamReason);
        // Looking up the protocol with Printing finds nothing, while the lookup without a type
        // still finds the Scanning protocol.
        Assert.Null(await finish.GetExamProtocolAsync(id, ModuleType.Printing));
        Assert.NotNull(await finish.GetExamProtocolAsync(id));
        Assert.NotNull(await finish.GetJournalAsync(id));
        // id + 1 is a module that does not exist, so registering its journal throws.
        await Assert.ThrowsAsync<InvalidOperationException>(() => finish.RegisterJournalAsync(id + 1));
    }

    [Fact]
    public async Task BackupDatabase_ZipsACopyIntoTheBackupFolder()
    {
        using var station = new ExamStation();
        await station.SaveStationAsync();

        await station.Get<IAppService>().BackupDatabaseAsync(ExamStation.Region, ExamStation.Station);

        // Exactly one file is expected in the Backup folder. Its name starts with region 77 and
        // station 1234 and ends with an 8-digit date and a 6-digit time.
        var zip = Assert.Single(Directory.GetFiles(Path.Combine(station.Dir, "Backup")));
        Assert.Matches(@"77_1234_GIA11_PPE_backupdb_\d{8}_\d{6}\.zip$", zip);
    }
}
