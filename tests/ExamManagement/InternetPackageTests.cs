/*
 * Checks how internet packages are loaded and used. The tests cover the check before download,
 * copying the file into FullPackagePath, and asking for confirmation before replacing a package of
 * the same subject. They also cover refusing another region or an unreadable file, and the
 * module's integrity check. The last test reads the encrypted KIM material back and decrypts it
 * with the handle the activated key leaves in the memory cache.
 */
using Crypto.Application.Contracts.Services;
using ExamManagement.Application.Contracts.Services;
using FullPackage.Domain.Shared.Services;
using Kim.Entities.Packages;
using Microsoft.Extensions.Caching.Memory;
using Shared.Application.Contracts.Services;

namespace Tests.ExamManagement;

public class InternetPackageTests
{
    [Fact]
    public async Task CheckAndDownload_StoreThePackageAndAskBeforeReplacingIt()
    {
        using var station = new ExamStation();
        await station.SaveStationAsync();
        var packages = station.Get<IInternetPackageService>();
        var first = station.WritePackage(1);

        var check = await packages.CheckAsync(first);
        // The check's Reason is used as the assert message, so a failing check shows why it
        // failed.
        Assert.True(check.CanDownload && !check.ConfirmationRequired, check.Reason);
        var loaded = (await packages.DownloadAsync(first, false)).InternetPackage;
        Assert.Equal("Русский язык", loaded.SubjectName);
        Assert.Equal(ExamStation.ExamDate, loaded.ExamDate);
        var folder = station.Get<IConfigurationService>().FullPackagePath;
        // The loaded package is copied into the package folder under its own file name.
        Assert.True(File.Exists(Path.Combine(folder, Path.GetFileName(first))));

        var second = station.WritePackage(1);
        // A second package of the same subject needs confirmation: downloading with false is
        // refused, and with true it replaces the first package.
        Assert.True((await packages.CheckAsync(second)).ConfirmationRequired);
        var refused = await packages.DownloadAsync(second, false);
        Assert.False(refused.Success);
        Assert.Contains("уже загружен", refused.Reason);
        Assert.True((await packages.DownloadAsync(second, true)).Success);
        // After the replacement, only the second package is listed and only its file is left in
        // the folder.
        Assert.Equal(Path.GetFileName(second), Assert.Single(await packages.GetAsync()).FileName);
        Assert.Equal([Path.GetFileName(second)], Directory.GetFiles(folder).Select(Path.GetFileName));
    }

    [Fact]
    public async Task Check_RefusesAnotherRegionAndAnUnreadableFile()
    {
        using var station = new ExamStation();
        await station.SaveStationAsync();
        var packages = station.Get<IInternetPackageService>();

        var other = await packages.CheckAsync(station.WritePackage(1, region: 50));
        Assert.False(other.CanDownload);
        Assert.Contains("Регион интернет-пакета", other.Reason);

        var broken = Path.Combine(station.Dir, "broken.zip");
        // Three bytes are not a readable package, so the check refuses to download it.
        await File.WriteAllBytesAsync(broken, [1, 2, 3]);
        Assert.False((await packages.CheckAsync(broken)).CanDownload);
    }

    [Fact]
    public async Task CheckInternetPackageIntegrity_FailsOnceThePackageFileIsGone()
    {
        using var station = new ExamStation();
        await station.SaveStationAsync();
        var moduleId = await station.CreateModuleAsync(station.WritePackage(1));
        var packages = station.Get<IInternetPackageService>();

        await packages.CheckInternetPackageIntegrityAsync(moduleId);
        // While the module's package is in place, the integrity check passes and
        // DeleteOldFullPackageAsync returns an empty result.
        Assert.Empty(await packages.DeleteOldFullPackageAsync());

        // Removing the stored package files makes the integrity check fail with error code 200.
        foreach (var file in Directory.GetFiles(station.Get<IConfigurationService>().FullPackagePath)) File.Delete(file);
        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => packages.CheckInternetPackageIntegrityAsync(moduleId));
        Assert.StartsWith("Код ошибки 200", error.Message);
    }

    [Fact]
    public async Task ReadFullPackage_GivesTheMaterialThatTheActivatedKeyDecrypts()
    {
        using var station = new ExamStation();
        var kim = "KIM 0000001"u8.ToArray();
        // Subject 9 with one Listening item whose KIM is encrypted under the session key's id, so
        // only the key activated for this module can decrypt it.
        var id = await station.ActivatedModuleAsync(9, (writer, keyId) =>
            [(PackageType.Listening, Guid.NewGuid(), 1, [new PackageKim { FileName = "task.wav", Kim = writer.Encrypt(kim, true, keyId) }])]);
        var hash = (await station.Get<IInternetPackageService>().GetByExamModuleAsync(id)).PackageHash;
        var fullPackages = station.Get<IFullPackageService>();

        var package = Assert.Single(await fullPackages.ReadFullPackageAsync(hash, PackageType.Listening));
        var data = Assert.Single(package.Kims);
        Assert.Equal("task.wav", data.FileName);
        // The systemIdentity_{id} entry that key activation set in the cache holds the handle used
        // to decrypt the KIM.
        var handle = station.Get<IMemoryCache>().Get<int>($"systemIdentity_{id}");
        Assert.Equal(kim, station.Get<ICryptoService>().DecryptWithSalt(data.Data, handle));
        // The package has no items of type Package, only the Listening item.
        Assert.Empty(await fullPackages.ReadFullPackageAsync(hash, PackageType.Package));
        Assert.Equal(9, (await fullPackages.ReadMetadataAsync(hash)).SubjectCode);
        // No full package exists for the hash "0", so reading its metadata throws
        // FileNotFoundException.
        await Assert.ThrowsAsync<FileNotFoundException>(() => fullPackages.ReadMetadataAsync("0"));
    }
}
