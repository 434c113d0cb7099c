/*
 * Loads demo PDF templates embedded in this assembly: a per-subject main page named from the
 * subject code, and one shared check page. Both go through a lookup that finds the first manifest
 * resource name containing the requested name. That lookup throws if no such resource exists or
 * its stream cannot be opened.
 */
using Print.Domain.Shared.Services;
using System.Reflection;

namespace Print.Domain.Ege.Services;

internal class DemoKimTemplateSource : IDemoKimTemplateSource
{
    private const string ResourceRoot = "Resources.Demo";

    public byte[] GetTemplate(int subjectCode)
    {
        return GetTemplate(GetDemoKimResourceName(subjectCode));
    }

    public byte[] GetCheckTemplate()
    {
        return GetTemplate($"{ResourceRoot}.Blanks.Ege_Check.pdf");
    }

    protected string GetDemoKimResourceName(int subjectCode)
    {
        return $"{ResourceRoot}.ege_demokim_{subjectCode}.pdf";
    }

    private byte[] GetTemplate(string resourceName)
    {
        var assembly = GetType().Assembly;
        // Contains allows a namespace prefix in front of ResourceRoot. With subject 1,
        // "ege_demokim_1.pdf" is not a substring of "ege_demokim_12.pdf", so neighbouring codes do
        // not collide.
        var resName = assembly.GetManifestResourceNames().FirstOrDefault(n => n.Contains(resourceName));
        if (string.IsNullOrEmpty(resName))
            throw new InvalidOperationException($"Фaйл ресурсов DemoKim {resourceName} не найден.");

        using var stream = assembly.GetManifestResourceStream(resName);
        if (stream == null)
            throw new InvalidOperationException($"Не удалось загрузить DemoKim {resName}.");

        // The buffer is sized to the stream's full length, cast to int, and filled by a single
        // Read call.
        var bytes = new byte[stream.Length];
        stream.Read(bytes, 0, (int)stream.Length);
        return bytes;
    }
}
