/*
 * Arguments for IVoiceKimService.GetSoundAccompanimentAsync, which pick the sound by KIM, subject
 * and StepType; Number is nullable and can be left unset.
 */
using Voice.Application.Contracts.Enums;

namespace Voice.Application.Contracts.Models
{
    public class SoundAccompanimentArgs
    {
        public string KimNumber { get; set; }
        public int SubjectCode { get; set; }
        public StepType StepType { get; set; }
        public int? Number { get; set; }
    }
}
