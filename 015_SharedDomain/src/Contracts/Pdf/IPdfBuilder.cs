/*
 * Defines a fluent contract for building PDF documents: a chain starts with Create or Load from
 * template bytes, then adding methods each return the builder so calls can continue, and
 * ToByteArray ends the chain with the finished bytes. MergePdf returns a byte array instead of the
 * builder, joining several PDF byte arrays into one.
 */
using iText.Barcodes.Qrcode;

namespace Shared.Domain.Contracts.Pdf;

public interface IPdfBuilder
{
    IPdfBuilder Create();

    IPdfBuilder Load(byte[] template);
    IPdfBuilder AddQr(string qr, float moduleSize, float x, float y, ErrorCorrectionLevel? correctionLevel = null);

    IPdfBuilder AddBarcode(string content, float x, float y, bool withoutText, bool isRotateTo90, float scaleX = 1.25f, bool isEAN13 = true);

    /// <summary>
    /// This overload takes an explicit height and width through PdfBarcodeSize instead of the
    /// scaleX factor.
    /// </summary>
    IPdfBuilder AddBarcode(string content, float x, float y, bool withoutText, bool isRotateTo90, PdfBarcodeSize barcodeSize, bool isEAN13 = true);
    IPdfBuilder AddLetter(char letter, float x, float y, float fontSize = 18);

    IPdfBuilder AddWaterMark(string content);

    IPdfBuilder AddTestSummaryPanel(float x, float y, float width, float height,params string[] line);

    byte[] ToByteArray();

    byte[] MergePdf(IEnumerable<byte[]> pdfs);

    IPdfBuilder AddText(string text, float fontSize = 32, bool isBold = false);

    /// <summary>
    /// Each IPdfText phrase carries its own bold flag, and all phrases share one font size.
    /// </summary>
    IPdfBuilder AddText(List<IPdfText> phrases, float fontSize = 32);

    IPdfBuilder AddText(string text, float x, float y, bool isRotate90, float fontSize = 32);

    IPdfBuilder AddKegeWaterMark(string content);

    IPdfBuilder AddNewPage();

    // Добавить текст в нижний колонтитул
    IPdfBuilder AddFooter(string text);

    // Добавить номера страниц
        IPdfBuilder AddPageNumbers();

}
