/*
 * Copies embedded test form resources into a folder. Resources are taken from the assembly of the
 * concrete subclass, keeping those whose name contains TestFormsPath, and each is written as a
 * file named by the part after that prefix. The target folder is emptied or created first.
 * Subclasses decide whether a module has test forms and may change the resource prefix.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ExamManagement.Domain.Shared.Enums;
using Microsoft.Extensions.Logging;
using Scan.Domain.Shared.Contracts.TestForms;
using Shared.Application.Contracts.Services;
using Shared.Domain.Extensions;

namespace Scan.Domain.Services;

public abstract class TestFormsRepository : ITestFormsRepository
{
    private readonly IFileSaver _fileSaver;
    private readonly ILogger<TestFormsRepository> _logger;

    protected virtual string TestFormsPath => "Resources.TestForms";
    public abstract bool HasTestForms(ModuleType moduleType);

    protected TestFormsRepository(IFileSaver fileSaver, ILogger<TestFormsRepository> logger)
    {
        _fileSaver = fileSaver;
        _logger = logger;
    }

    public virtual async Task CopyToAsync(string path)
    {
        var assembly = GetType().Assembly;

        var resourceNames = assembly
            .GetManifestResourceNames()
            .Where(r => r.Contains(TestFormsPath))
            .ToList();

        // With no matching resources the folder is left untouched.
        if (!resourceNames.Any())
        {
            return;
        }
            
        try
        {
            if (Directory.Exists(path))
            {
                ClearDirectory(path);
            }
            else
            {
                Directory.CreateDirectory(path);
            }
        }
        catch (Exception e)
        {
            // A failed clear or create is only logged, and copying still goes ahead.
            _logger.LogError(e, "Can't remove test form directory.");
        }

        foreach (var fileName in resourceNames)
        {
            await using var stream = assembly.GetManifestResourceStream(fileName);

            if (stream == null) break;
            // Create a byte array and copy the contents of the stream into it
            var fileData = new byte[stream.Length];
            await stream.ReadAsync(fileData, 0, (int)stream.Length);
                
            var filePath = Path.Combine(path, GetFileName(fileName));
            _fileSaver.Save(filePath, fileData);
        }
    }

    /// <summary>
    /// Deletes files first, then empties and deletes each subfolder recursively; the folder given
    /// itself is kept.
    /// </summary>
    private void ClearDirectory(string path)
    {
            
        foreach (string file in Directory.GetFiles(path))
        {
            File.Delete(file);
        }

        foreach (var subDirectory in Directory.GetDirectories(path))
        {
            ClearDirectory(subDirectory);
            Directory.Delete(subDirectory);
        }
    }

    /// <summary>
    /// The lookbehind keeps everything after the prefix and a dot, so
    /// "X.Resources.TestForms.form.pdf" becomes "form.pdf". A name without the prefix is used
    /// whole.
    /// </summary>
    private string GetFileName(string fullFileName)
    {
        var regex = $@"(?<={TestFormsPath}\.)(.*)";
        var match = Regex.Match(fullFileName, regex);
        if (match.Success)
        {
            return match.Groups[1].Value;
        }
            
        return fullFileName;
    }
}
