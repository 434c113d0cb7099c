/*
 * Fixed settings: SIFT alignment is always on and image saving always off.
 */
using Recognition.Domain.Shared.Services;

namespace Recognition.Domain.Ege.Services
{
    internal class RecognitionSettings : IRecognitionSettings
    {
        public bool UseSiftAlignment => true;
        public bool SaveImages => false;
    }
}
