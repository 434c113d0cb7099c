/*
 * Declares the recognition service: module setup, recognition and re-recognition of a scan input,
 * binarization to bytes, and template lookup.
 */
using System.Threading.Tasks;
using Recognition.Application.Contracts.Models;

namespace Recognition.Application.Contracts.Services;

public interface IRecognitionService
{
     void InitModule();
     Task<RecognitionResult> RecognizeAsync(RecognitionInput input);
     Task<RecognitionResult> ReRecognizeAsync(RecognitionInput input);
     byte[] Binarize(RecognitionInput input);

     /// <summary>
     /// Takes blank arguments rather than a scan input.
     /// </summary>
     Task<RecognitionTemplate> GetTemplateNameAsync(RecognitionArgs args);

}
