/*
 * Read-only switches for SIFT-based alignment and for saving images.
 */
namespace Recognition.Domain.Shared.Services
{
    public interface IRecognitionSettings
    {
        bool UseSiftAlignment { get; }
        bool SaveImages { get; }
    }
}
