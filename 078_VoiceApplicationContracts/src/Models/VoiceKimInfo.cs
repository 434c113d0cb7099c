/*
 * KIM identity with its registration number and variant, returned by FindKimAsync and
 * AddOrGetTechKimAsync.
 */
namespace Voice.Application.Contracts.Models
{
    public class VoiceKimInfo
    {
        public string RegNumber { get; set; }
        public string KimNumber { get; set; }
        public int Variant { get; set; }
    }
}
