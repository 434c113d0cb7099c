/*
 * Loads help text from resources embedded in an assembly. A derived class supplies the resource
 * folder and picks a resource name from the blank set type, module and staff flag, and the
 * resource is read whole as text.
 */
using System.Reflection;
using Scan.Domain.Shared.Contracts.Helps;
using Scheduler.Core.Enums;
using ExamManagement.Domain.Shared.Enums;

namespace Scan.Domain.Services.Helps;

public abstract class HelpResourceService : IHelpResourceService
{
    public abstract string ResourceFolderPath { get; }

    protected abstract string GetResourceName(BlankSetType blankSetType, ModuleType module, bool isStaff);

    public async Task<string> GetHelpResourceAsync(BlankSetType blankSetType, ModuleType module, bool isStaff = false)
    {
        var resourceName = GetResourceName(blankSetType, module, isStaff);
        // An empty name, or no resource under the built name, both give an empty string rather
        // than an error.
        if (string.IsNullOrEmpty(resourceName))
            return string.Empty;

        // For example, folder A.Help and name b.html give the manifest name A.Help.b.html.
        var resFile = $"{ResourceFolderPath}.{resourceName}";
        // The help files are embedded in the assembly of the exam version's derived class.
        var assembly = GetType().Assembly;
        await using var stream = assembly.GetManifestResourceStream(resFile);
        if (stream == null)
            return string.Empty;

        using var sr = new StreamReader(stream);
        return await sr.ReadToEndAsync();
    }
}
