// The HTML renderer in this file is a stand-in: Debian's chromium, headless, prints the filled page to PDF.
using System.Diagnostics;
using HandlebarsDotNet;
using Reports.Domain.Contracts.Services;
using Shared.Domain.Contracts;

namespace Reports.Domain.Services;

/// <summary>
/// Fills an HTML template from the model and prints it to PDF. Templates are Handlebars:
/// {{Field}} and {{Item.Field}} insert the value as it is (values may carry markup, such as
/// &lt;b&gt;), {{#each List}}...{{/each}} repeats for each item (fields of the item by name,
/// {{@index}} from 0), {{#if Flag}}...{{else}}...{{/if}} shows a part for a true, non-empty value.
/// </summary>
internal class ReportBuilder : IReportBuilder
{
    private static readonly IHandlebars Handlebars = HandlebarsDotNet.Handlebars.Create(new HandlebarsConfiguration { NoEscape = true });

    public async Task<byte[]> BuildAsync(object model, IStringResource templateSource)
    {
        var template = Handlebars.Compile(await templateSource.GetResourceAsync());
        return await PrintToPdfAsync(template(model));
    }

    // Stand-in for the HTML renderer: Debian's chromium, headless, prints the page to PDF.
    private static async Task<byte[]> PrintToPdfAsync(string html)
    {
        var folder = Directory.CreateTempSubdirectory("report-");
        try
        {
            var page = Path.Combine(folder.FullName, "report.html");
            var pdf = Path.Combine(folder.FullName, "report.pdf");
            await File.WriteAllTextAsync(page, html);
            var start = new ProcessStartInfo("chromium")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            foreach (var argument in new[]
                     {
                         "--headless", "--no-sandbox", "--disable-gpu", "--no-first-run", "--disable-background-networking",
                         "--disable-component-update", "--disable-sync", "--no-pdf-header-footer",
                         $"--user-data-dir={Path.Combine(folder.FullName, "profile")}", $"--print-to-pdf={pdf}", new Uri(page).AbsoluteUri
                     })
            {
                start.ArgumentList.Add(argument);
            }

            using var process = Process.Start(start)!;
            var output = process.StandardOutput.ReadToEndAsync();
            var error = process.StandardError.ReadToEndAsync();
            await process.WaitForExitAsync();
            if (!File.Exists(pdf))
            {
                throw new InvalidOperationException($"Не удалось сформировать отчет: {await output} {await error}");
            }

            return await File.ReadAllBytesAsync(pdf);
        }
        finally
        {
            folder.Delete(true);
        }
    }
}
