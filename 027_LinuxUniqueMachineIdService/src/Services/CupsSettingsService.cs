namespace LinuxUniqueMachineIdService.Services
{
    /// <summary>
    /// Printed exam materials must not stay in the CUPS spool: cupsd.conf (CupsConfigFile) must keep
    /// neither job files nor job history. The answer is "OK" or what is missing or unreadable.
    /// </summary>
    public class CupsSettingsService : ICupsSettingsService
    {
        private static readonly string[] Required = ["PreserveJobFiles No", "PreserveJobHistory No"];
        private readonly IConfiguration _config;

        public CupsSettingsService(IConfiguration config)
        {
            _config = config;
        }

        public async Task<string> CheckCupsSettings()
        {
            string[] lines;
            try
            {
                lines = await File.ReadAllLinesAsync(_config["CupsConfigFile"]);
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
                return e.Message;
            }

            var missing = Required.Where(r => !lines.Any(l => string.Join(' ', l.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                .Equals(r, StringComparison.OrdinalIgnoreCase))).ToList();
            return missing.Count == 0 ? "OK" : "Missing in cupsd.conf: " + string.Join(", ", missing);
        }
    }
}
