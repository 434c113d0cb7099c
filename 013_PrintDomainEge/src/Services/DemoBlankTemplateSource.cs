/*
 * Returns the bytes of an embedded demo blank PDF, chosen by subject code and blank type. A
 * subject-specific resource is preferred; if it is missing, a generic blank of the same type is
 * used. If neither resource exists, an exception is thrown.
 */
using System;
using System.Linq;
using Kim.Common.Infrastructure.Enums;
using Print.Domain.Shared.Services;

namespace Print.Domain.Ege.Services;

/// <summary>
/// Класс для получения демо-бланка ЕГЭ по ID типу бланка.
/// </summary>
internal class DemoBlankTemplateSource : IDemoBlankTemplateSource
{
    private const string ResourceRoot = "Resources.Demo";

    public byte[] GetTemplate(int subjectCode, BlankBarcodeType blankType)
    {
        var blankResourceName = string.Empty;
        var defaultBlankResourceName = string.Empty;

        // Each handled type maps to a subject-specific name and a generic fallback. For example,
        // subject 2 with Qr looks for "Resources.Demo.ege_demokim_2_Blank2.pdf" before falling
        // back to "Resources.Demo.Blanks.Ege_Blank2.pdf".
        switch (blankType)
        {
            case BlankBarcodeType.Code128:
                blankResourceName = $"{ResourceRoot}.ege_demokim_{subjectCode}_BlankR.pdf";
                defaultBlankResourceName = "Resources.Demo.Blanks.Ege_BlankR.pdf";
                break;

            case BlankBarcodeType.Code128A:
                blankResourceName = $"{ResourceRoot}.ege_demokim_{subjectCode}_Blank1.pdf";
                defaultBlankResourceName = "Resources.Demo.Blanks.Ege_Blank1.pdf";
                break;

            case BlankBarcodeType.Qr:
                blankResourceName = $"{ResourceRoot}.ege_demokim_{subjectCode}_Blank2.pdf";
                defaultBlankResourceName = "Resources.Demo.Blanks.Ege_Blank2.pdf";
                break;

            case BlankBarcodeType.Qr2:
                blankResourceName = $"{ResourceRoot}.ege_demokim_{subjectCode}_Dop.pdf";
                defaultBlankResourceName = "Resources.Demo.Blanks.Ege_Dop.pdf";
                break;
        }

        var resourceAssembly = this.GetType().Assembly;

        var manifestResourceNames = resourceAssembly.GetManifestResourceNames();
        // Resources are matched with Contains rather than equality, so a manifest name that
        // carries the assembly's namespace prefix still matches. The subject-specific name is
        // tried only when it is non-empty.
        var manifestResourceName = manifestResourceNames.FirstOrDefault(n => !string.IsNullOrEmpty(blankResourceName) && n.Contains(blankResourceName))
                            ?? manifestResourceNames.FirstOrDefault(n => n.Contains(defaultBlankResourceName));

        // The exception message lists both names that were searched.
        if (string.IsNullOrEmpty(manifestResourceName))
        {
            throw new InvalidOperationException($"Не удалось найти файл ресурсов {blankResourceName} / {defaultBlankResourceName}.");
        }

        // The whole resource is copied into an array whose size matches the stream length.
        using (var stream = resourceAssembly.GetManifestResourceStream(manifestResourceName))
        {
            var bytes = new byte[stream!.Length];
            stream.Read(bytes, 0, (int)stream.Length);
            return bytes;
        }
    }
}
