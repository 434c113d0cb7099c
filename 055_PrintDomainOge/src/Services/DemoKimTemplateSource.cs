/*
 * Loads demo booklet PDFs and the shared check page PDF as byte arrays from this assembly's
 * embedded resources. Names are built under Resources.Demo and resolved by substring match against
 * the manifest resource names.
 */
using System.Reflection;
using Print.Domain.Shared.Services;

namespace Print.Domain.Oge.Services;

internal class DemoKimTemplateSource : IDemoKimTemplateSource
{
    private const string ResourceRoot = "Resources.Demo";

    public byte[] GetTemplate(int subjectCode)
    {
        return GetTemplate(GetDemoKimResourceName(subjectCode));
    }

    public byte[] GetCheckTemplate()
    {
        return GetTemplate($"{ResourceRoot}.Blanks.Oge_Check.pdf");
    }

    protected string GetDemoKimResourceName(int subjectCode)
    {
        return $"{ResourceRoot}.oge_demokim_{subjectCode}.pdf";
    }

    private byte[] GetTemplate(string resourceName)
    {
        var assmbly = GetType().Assembly;
        // A substring match lets the built name ignore the namespace prefix on manifest resource
        // names; when several names contain it, the first one returned wins.
        var resName = assmbly.GetManifestResourceNames().FirstOrDefault(n => n.Contains(resourceName));
        // A missing resource throws instead of returning null, so callers always get bytes or an
        // exception.
        if (string.IsNullOrEmpty(resName))
            throw new InvalidOperationException($"Файл ресурсов DemoKim {resourceName} не найден.");

        using (var res = assmbly.GetManifestResourceStream(resName))
        {
            if (res == null)
                throw new InvalidOperationException($"Не удалось загрузить DemoKim {resName}.");

            var pdf = new byte[res.Length];
            res.Read(pdf, 0, (int)res.Length);

            return pdf;
        }
    }
}
