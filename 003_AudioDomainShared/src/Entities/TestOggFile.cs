/*
 * Holds file bytes together with a download name and an integer subject code.
 */
namespace Audio.Domain.Shared.Entities
{
    public class TestOggFile
    {
        public int SubjectCode { get; set; }

        public string FileDownloadName { get; set; } = null!;

        public byte[] File { get; set; } = null!;
    }
}
