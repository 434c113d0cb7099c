/*
 * Returns the bytes of a demo blank template embedded in this assembly. It prefers a
 * subject-specific resource for BlankR and Blank1 and otherwise falls back to a shared default per
 * blank type. Resource names are matched by substring, and a missing resource or an unsupported
 * blank type throws InvalidOperationException.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Kim.Common.Infrastructure.Enums;
using Kim.Extension;
using Print.Domain.Shared.Services;

namespace Print.Domain.Oge.Services;

internal class DemoBlankTemplateSource : IDemoBlankTemplateSource
{
    private const string ResourceRoot = "Resources.Demo";

    public byte[] GetTemplate(int subjectCode, BlankBarcodeType blankType)
    {
        // Only BlankR and Blank1 get a subject-specific name. For example, subject 5 with Blank1
        // gives "Resources.Demo.oge_demokim_5_Blank1.pdf", with "Resources.Demo.Blanks.Blank1.pdf"
        // as the fallback. The other supported types get an empty name and go straight to the
        // default.
        var (blankResourceName, defaultBlankResourceName) = blankType switch
        {
            BlankBarcodeType.BlankR => ($"{ResourceRoot}.oge_demokim_{subjectCode}_BlankR.pdf", $"Resources.Demo.Blanks.BlankR.pdf"),
            BlankBarcodeType.Blank1 => ($"{ResourceRoot}.oge_demokim_{subjectCode}_Blank1.pdf", $"Resources.Demo.Blanks.Blank1.pdf"),
            BlankBarcodeType.Blank2Sh1 => (string.Empty, $"Resources.Demo.Blanks.Blank2Sh1.pdf"),
            BlankBarcodeType.Blank2Sh2 => (string.Empty, $"Resources.Demo.Blanks.Blank2Sh2.pdf"),
            BlankBarcodeType.BlankDopR => (string.Empty, $"Resources.Demo.Blanks.BlankDop.pdf"),
            _ => throw new InvalidOperationException($"Тип бланка {blankType.GetDescription()} не поддерживается в ОГЭ.")
        };
        
        var assembly = GetType().Assembly;
        var resourceNames = assembly.GetManifestResourceNames();
        // Contains matches anywhere in the full manifest name. The dotted fragment keeps subject 1
        // from matching a subject-11 name, and the first match in manifest order wins.
        var resourceName = resourceNames.FirstOrDefault(n => !string.IsNullOrEmpty(blankResourceName) && n.Contains(blankResourceName))
                           ?? resourceNames.FirstOrDefault(n => n.Contains(defaultBlankResourceName));
        if (string.IsNullOrEmpty(resourceName))
        {
            // The message names both resources that were tried, or only the default when no
            // subject-specific name applied.
            throw new InvalidOperationException($"Не удалось найти файл ресурсов {(string.IsNullOrEmpty(blankResourceName) ? defaultBlankResourceName : $"{blankResourceName}, {defaultBlankResourceName}")}.");
        }

        using Stream stream = assembly.GetManifestResourceStream(resourceName);
        // The buffer is sized to the whole stream and filled by one Read call.
        var data = new byte[stream!.Length];

        stream.Read(data, 0, (int)stream.Length);
        return data;
    }
}
