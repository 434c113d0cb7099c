/*
 * Overrides the shared blank-type detector so that GetLinkedBarcode returns null for every input;
 * all other behaviour is inherited.
 */
namespace Scan.Domain.Oge.Services.BlankTypeDetector
{
    internal class BlankTypeDetector : Domain.Services.BlankTypeDetector.BlankTypeDetector
    {
        /// <summary>
        /// Получить штрихкод из данных
        /// </summary>
        public override string GetLinkedBarcode(string data)
        {
            return null;
        }
    }
}
