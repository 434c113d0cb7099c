/*
 * Declares two read-only boolean settings for implementations to supply.
 */
namespace Recognition.Domain.Shared.Services
{
    public interface IRecognitionSettings
    {
        bool UseSiftAlignment { get; }
        bool SaveImages { get; }
    }
}
