/*
 * Declares the recognition service: module setup, recognition and re-recognition of a
 * RecognitionInput into an extended result, binarizing the input's file to bytes, and template
 * lookup from RecognitionArgs.
 */
using System.Threading.Tasks;
using Recognition.Application.Contracts.Models;

namespace Recognition.Application.Contracts.Services
{
    public interface IRecognitionService
    {
        void InitModule();

        Task<RecognitionResult> RecognizeAsync(RecognitionInput input);

        Task<RecognitionResult> ReRecognizeAsync(RecognitionInput input);

        byte[] Binarize(RecognitionInput input);

        Task<RecognitionTemplate> GetTemplateNameAsync(RecognitionArgs args);
    }
}
