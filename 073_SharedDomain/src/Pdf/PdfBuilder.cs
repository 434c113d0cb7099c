/*
 * Builds new PDFs or stamps existing ones in memory with iText, through a fluent API where every
 * content method returns the builder. Create (blank document) or Load (template bytes) must run
 * first, because they set the shared _outputStream, _pdfDoc and _document that the other methods
 * use. Content methods either flow paragraphs through _document or loop over the pages that exist
 * at call time and draw at fixed coordinates on each one. ToByteArray ends the session and returns
 * the written bytes, while MergePdf works alone and touches none of the shared state.
 */
using iText.IO.Font;
using iText.Kernel.Colors;
using iText.Kernel.Events;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using iText.Barcodes;
using iText.Barcodes.Qrcode;

using Kim.Extension;

using Shared.Domain.Contracts.Pdf;
using System.Reflection;
using System.Text;

namespace Shared.Domain.Pdf
{
    public class PdfBuilder : IPdfBuilder
    {
        /// <summary>
        /// Layout wrapper over _pdfDoc used by the flowing AddText overloads. It stays null until
        /// Create or Load runs, which those overloads and AddNewPage check before doing anything.
        /// </summary>
        protected Document? _document;
        /// <summary>
        /// Receives every byte the PdfWriter produces. It holds a complete PDF only after
        /// ToByteArray closes the document.
        /// </summary>
        protected MemoryStream _outputStream;
        protected PdfDocument _pdfDoc;

        /// <summary>
        /// Starts an empty document that writes into a fresh memory stream, replacing any state
        /// this instance held before.
        /// </summary>
        public IPdfBuilder Create()
        {
            _outputStream = new MemoryStream();
            var pdfWriter = new PdfWriter(_outputStream);
            _pdfDoc = new PdfDocument(pdfWriter);
            _document = new Document(_pdfDoc);

            return this;
        }


        /// <summary>
        /// Reads the template from its bytes and writes the modified copy to a separate stream. The
        /// template's pages become the pages that the per-page methods stamp.
        /// </summary>
        public IPdfBuilder Load(byte[] template)
        {
            _outputStream = new MemoryStream();
            var pdfReader = new PdfReader(new MemoryStream(template));
            var pdfWriter = new PdfWriter(_outputStream);
            _pdfDoc = new PdfDocument(pdfReader, pdfWriter);
            _document = new Document(_pdfDoc);

            return this;
        }


        /// <summary>
        /// Registers a footer paragraph (Arial, 8 pt, left aligned) with a handler raised on
        /// END_PAGE events. Null or empty text registers nothing.
        /// </summary>
        public IPdfBuilder AddFooter(string text)
        {
            if (string.IsNullOrEmpty(text) == false)
            {
                var footerParagraph = new Paragraph(text)
                                            .SetFont(GetPdfFont())
                                            .SetFontSize(8)
                                            .SetTextAlignment(TextAlignment.LEFT);

                _pdfDoc.AddEventHandler(PdfDocumentEvent.END_PAGE, new PdfFooterEventHandler(footerParagraph));
            }

            return this;
        }


        /// <summary>
        /// Appends a blank page directly to the PDF document. It does nothing when neither Create
        /// nor Load has run, since _document is then null.
        /// </summary>
        public IPdfBuilder AddNewPage()
        {
            if (_document != null)
            {
                _pdfDoc.AddNewPage();
            }

            return this;
        }


        /// <summary>
        /// Turns the QR code into one form XObject and places it at (x, y) on every current page,
        /// so all pages reference the same drawing. Scale sets the size of each module.
        /// </summary>
        public IPdfBuilder AddQr(string qr, float scale, float x, float y, ErrorCorrectionLevel? correctionLevel = null)
        {
            var encodeHints = new Dictionary<EncodeHintType, object>();
            if (correctionLevel != null)
            {
                // The error correction level is the only hint passed to the encoder. When it is
                // null the dictionary stays empty and the library's default level applies.
                encodeHints.Add(EncodeHintType.ERROR_CORRECTION, correctionLevel);
            }

            var barCode = new BarcodeQRCode(qr, encodeHints);
            var xObject = barCode.CreateFormXObject(ColorConstants.BLACK, scale, _pdfDoc);
            
            for (int i = 1; i <= _pdfDoc.GetNumberOfPages(); i++)
            {
                var pageCanvas = new PdfCanvas(_pdfDoc.GetPage(i));
                pageCanvas.AddXObjectAt(xObject, x, y);
                pageCanvas.SaveState();
            }

            return this;
        }


        /// <summary>
        /// Rebuilds the bar code for each page, and FitWidth scales the bars so the whole code
        /// spans barcodeSize.Width.
        /// </summary>
        public IPdfBuilder AddBarcode(string content,
                                        float x,
                                        float y,
                                        bool withoutText,
                                        bool isRotateTo90,
                                        PdfBarcodeSize barcodeSize,
                                        bool isEAN13 = true)
        {
            for (int i = 1; i <= _pdfDoc.GetNumberOfPages(); i++)
            {
                var page = _pdfDoc.GetPage(i);
                page.SetIgnorePageRotationForContent(true);
                var pageCanvas = new PdfCanvas(page, false);
                Barcode1D barcode;
                if (isEAN13)
                {
                    barcode = new BarcodeEAN(_pdfDoc);
                }
                else
                {
                    barcode = new BarcodeInter25(_pdfDoc);
                    // Interleaved 2 of 5 encodes digits in pairs, so an odd-length code gets a
                    // leading zero: "12345" becomes "012345". Because content is reassigned and
                    // its padded length is even, the padding happens at most once across pages.
                    if (content.Length % 2 != 0)
                    {
                        content = "0" + content;
                    }
                }

                barcode.SetCodeType(BarcodeEAN.EAN13);
                barcode.SetCode(content);
                barcode.SetBarHeight(barcodeSize.Height);
                barcode.FitWidth(barcodeSize.Width);

                if (withoutText)
                {
                    // A null font suppresses the human-readable digits under the bars.
                    barcode.SetFont(null);
                }
                else
                {
                    barcode.SetSize(14f);
                    barcode.SetBaseline(14.5f);
                }

                var xObject = barcode.CreateFormXObject(ColorConstants.BLACK, ColorConstants.BLACK, _pdfDoc);

                if (isRotateTo90)
                {
                    // The matrix (0, -1, 1, 0, x, y) maps a barcode point (u, v) to (x + v, y -
                    // u), turning the code 90 degrees clockwise about (x, y). For example, a
                    // 100-point-wide code runs from y down to y - 100.
                    pageCanvas.AddXObjectWithTransformationMatrix(xObject,
                                                                        0f, -1f,
                                                                            1f, 0f,
                                                                                x,
                                                                                    y);
                }
                else
                {
                    pageCanvas.AddXObjectAt(xObject, x, y);
                }

                pageCanvas.SaveState();
            }
             
            return this;
        }  




        /// <summary>
        /// Unlike the sized overload, this builds one XObject and reuses it on every page. It sets
        /// the narrow bar width directly through SetX (default 1.25) instead of fitting the code to
        /// a width.
        /// </summary>
        public IPdfBuilder AddBarcode(string content,
                                        float x,
                                        float y,
                                        bool withoutText,
                                        bool isRotateTo90,
                                        float scaleX = 1.25F,
                                        bool isEAN13 = true)
        {
            var font = PdfFontFactory.CreateFont(FontProgramFactory.CreateFont(LoadFont("arial")), "Identity-H");

            Barcode1D barcode;
            if (isEAN13)
            {
                barcode = new BarcodeEAN(_pdfDoc);
            }
            else
            {
                // Uses the same even-length padding as the sized overload, applied once before the
                // single XObject is built.
                if (content.Length % 2 != 0)
                {
                    content = "0" + content;
                }
                barcode = new BarcodeInter25(_pdfDoc);
            }

            barcode.SetCode(content);
            barcode.SetX(scaleX);

            if (withoutText)
            {
                barcode.SetFont(null);
            }
            else
            {
                barcode.SetFont(font);
                barcode.SetSize(9.5f);
            }

            var xObject = barcode.CreateFormXObject(ColorConstants.BLACK, ColorConstants.BLACK, _pdfDoc);
            
            
            for (int i = 1; i <= _pdfDoc.GetNumberOfPages(); i++)
            {
                var page = _pdfDoc.GetPage(i);
                page.SetIgnorePageRotationForContent(true);
                var pageCanvas = new PdfCanvas(page);
                if (isRotateTo90)
                {
                    // Uses the same 90-degree clockwise placement about (x, y) as the sized
                    // overload.
                    pageCanvas.AddXObjectWithTransformationMatrix(xObject,
                                                                    0f, -1f,
                                                                        1f, 0f,
                                                                            x,
                                                                                y);
                }
                else
                {
                    pageCanvas.AddXObjectAt(xObject, x, y);
                }
            }

            return this;
        }


        /// <summary>
        /// Writes one character at (x, y) on every page in Arial at fontSize. The font is created
        /// anew for each page.
        /// </summary>
        public IPdfBuilder AddLetter(char letter, float x, float y, float fontSize = 18F)
        {
            for (int i = 1; i <= _pdfDoc.GetNumberOfPages(); i++)
            {
                var page = _pdfDoc.GetPage(i);
                var font = PdfFontFactory.CreateFont(FontProgramFactory.CreateFont(LoadFont("arial")), "Identity-H");
                var pageCanvas = new PdfCanvas(page);
                pageCanvas.BeginText()
                            .SetFontAndSize(font, fontSize)
                            .MoveText(x, y)
                            .ShowText(letter.ToString())
                            .EndText();

                pageCanvas.SaveState();
            }

            return this;
        }


        public IPdfBuilder AddText(string text, float x, float y, bool isRotate90, float fontSize = 32f)
        {
            for (int i = 1; i <= _pdfDoc.GetNumberOfPages(); i++)
            {
                var page = _pdfDoc.GetPage(i);
                page.SetIgnorePageRotationForContent(true);
                // The bounding rectangle takes the page's rotated width and height. For example,
                // an A4 page rotated 90 degrees gives 842 by 595.
                var rectangle = new Rectangle(page.GetPageSizeWithRotation().GetWidth(), page.GetPageSizeWithRotation().GetHeight());
                var pageCanvas = new PdfCanvas(page, false);
                var red = new DeviceRgb(0, 0, 0);
                var font = GetPdfFont();

                var paragraph = new Paragraph(text)
                                    .SetWidth(page.GetPageSize().GetWidth())
                                    .SetFont(font)
                                    .SetFontColor(red)
                                    .SetFontSize(fontSize);

                if (isRotate90)
                {
                    // -1.5708 radians is about -90 degrees, which turns the paragraph clockwise so
                    // it reads from top to bottom.
                    paragraph.SetRotationAngle(-1.5708);
                }

                // LEFT and TOP alignment anchor the paragraph's top-left corner at (x, y).
                new Canvas(pageCanvas, rectangle)
                                    .ShowTextAligned(paragraph,
                                                        x,
                                                        y,
                                                        1,
                                                        TextAlignment.LEFT,
                                                        VerticalAlignment.TOP,
                                                        0f);

                pageCanvas.SaveState();
            }

            return this;
        }

        /// <summary>
        /// Builds an Identity-H encoded Arial font from the embedded .ttf, so Cyrillic and other
        /// non-Latin text can be shown. Each call creates a new font object.
        /// </summary>
        private PdfFont GetPdfFont()
        {
            return PdfFontFactory.CreateFont(FontProgramFactory.CreateFont(LoadFont("arial")), "Identity-H");
        }


        /// <summary>
        /// Adds the paragraph at the document's current flow position rather than at fixed
        /// coordinates. isBold applies to the whole text.
        /// </summary>
        public IPdfBuilder AddText(string text, float fontSize = 32f, bool isBold = false)
        {
            if (_document != null)
            {
                var red = new DeviceRgb(0, 0, 0);

                var font = PdfFontFactory.CreateFont(FontProgramFactory.CreateFont(LoadFont("arial")), "Identity-H");

                var t = new Text(text);
                if (isBold)
                {
                    t.SetBold();
                }

                var paragraph = new Paragraph(t)
                                    .SetFont(font)
                                    .SetFontColor(red)
                                    .SetFontSize(fontSize);

                _document.Add(paragraph);
            }

            return this;
        }


        public IPdfBuilder AddWaterMark(string content)
        {
            for (int i = 1; i <= _pdfDoc.GetNumberOfPages(); i++)
            {

                var page = _pdfDoc.GetPage(i);
                page.SetIgnorePageRotationForContent(true);
                var rectangle = new Rectangle(page.GetPageSizeWithRotation().GetWidth(), page.GetPageSizeWithRotation().GetHeight());
                var originalRectangle = page.GetPageSize();
                // NewContentStreamBefore places the watermark in a stream that renders before the
                // page's own content, so the original text and images are painted over it.
                var pageCanvas = new PdfCanvas(page.NewContentStreamBefore(), page.GetResources(), _pdfDoc);
                var rotate = page.GetRotation();

                float charSpace = 5;
                var lightGray = new DeviceRgb(242, 242, 242);
                var fontSize = 38F;
                float leading = 1.25F;
                // 408 characters of the repeated pattern, at 38 pt with 5-point character spacing,
                // are laid over the page area.
                int charCount = 408;
                var font = PdfFontFactory.CreateFont(FontProgramFactory.CreateFont(LoadFont("FArk_Layers")), "Identity-H");
                var paragraph = new Paragraph(GenerateText(charCount, content + "+"))
                                    .SetWidth(rectangle.GetWidth())
                                    .SetHeight(rectangle.GetHeight())
                                    .SetCharacterSpacing(charSpace)
                                    .SetMultipliedLeading(leading)
                                    .SetFont(font)
                                    .SetFontColor(lightGray)
                                    .SetFontSize(fontSize);

                // When the rotated height equals the unrotated width, the page is treated as
                // turned sideways. The text is then rotated +90 degrees for a rotation of 90 and
                // -90 degrees otherwise.
                if (rectangle.GetHeight() == originalRectangle.GetWidth())
                {
                    if (rotate == 90)
                    {
                        paragraph.SetRotationAngle(1.5708);
                    }
                    else
                    {
                        paragraph.SetRotationAngle(-1.5708);
                    }
                }

                // Anchors the paragraph's top-left corner at x 0 and at the unrotated page height.
                new Canvas(pageCanvas, rectangle)
                            .ShowTextAligned(paragraph,
                                                0, //x position
                                                page.GetPageSize().GetHeight(), //y position
                                                1,
                                                TextAlignment.LEFT,
                                                VerticalAlignment.TOP,
                                                0f);

                pageCanvas.SaveState();
            }

            return this;
        }

        /// <summary>
        /// Produces the same underlay watermark as AddWaterMark, but with 1000 characters, a font
        /// created once outside the page loop, and a 10-point inset from the left and top edges.
        /// </summary>
        public IPdfBuilder AddKegeWaterMark(string content)
        {
            var lightGray = new DeviceRgb(242, 242, 242);
            var font = PdfFontFactory.CreateFont(FontProgramFactory.CreateFont(LoadFont("FArk_Layers")), "Identity-H");
            for (int i = 1; i <= _pdfDoc.GetNumberOfPages(); i++)
            {
                var page = _pdfDoc.GetPage(i);
                page.SetIgnorePageRotationForContent(true);
                var pageRectandle = page.GetPageSizeWithRotation();
                var originalRectangle = page.GetPageSize();
                var rotate = page.GetRotation();
                var rectangle = new Rectangle(pageRectandle.GetWidth(), pageRectandle.GetHeight());
                var pageCanvas = new PdfCanvas(page.NewContentStreamBefore(), page.GetResources(), _pdfDoc);
                var charCount = 1000;
                var paragraph = new Paragraph(GenerateText(charCount, content + "+"))
                                    .SetWidth(rectangle.GetWidth())
                                    .SetHeight(rectangle.GetHeight())
                                    .SetCharacterSpacing(5)
                                    .SetMultipliedLeading(1.25F)
                                    .SetFont(font)
                                    .SetFontColor(lightGray)
                                    .SetFontSize(38F);
                if (rectangle.GetHeight() == originalRectangle.GetWidth())
                {
                    paragraph.SetRotationAngle(rotate == 90 ? Math.PI / 2 : -(Math.PI / 2));
                }

                new Canvas(pageCanvas, rectangle)
                            .ShowTextAligned(paragraph,
                                                10, //x position
                                                originalRectangle.GetHeight() - 10, //y position
                                                1,
                                                TextAlignment.LEFT,
                                                VerticalAlignment.TOP,
                                                0f);

                pageCanvas.SaveState();
            }

            return this;
        }
        public IPdfBuilder AddTestSummaryPanel(float x, float y, float width, float height, params string[] lines)
        {
            for (int i = 1; i <= _pdfDoc.GetNumberOfPages(); i++)
            {
                var page = _pdfDoc.GetPage(i);
                var backgroundCanvas = new PdfCanvas(page);
                // The white fill is drawn first, so the border drawn by the next canvas stays
                // visible on top of it.
                backgroundCanvas.SetFillColor(ColorConstants.WHITE).Rectangle(x, y, width, height).Fill().SaveState();
                var borderCanvas = new PdfCanvas(page);
                borderCanvas.SetStrokeColor(ColorConstants.BLACK).Rectangle(x, y, width, height).Stroke().SaveState();

                var font = PdfFontFactory.CreateFont(FontProgramFactory.CreateFont(LoadFont("arial")), "Identity-H");
                var pageCanvas = new PdfCanvas(page);
                pageCanvas.SetColor(ColorConstants.BLACK, true).SetFontAndSize(font, 8);

                // Baselines step down 10 points from the top edge: with y = 100 and height = 50
                // they fall at 140, 130, 120 and so on. The panel height does not limit how many
                // lines are written.
                float currentY = y + height;
                foreach (var line in lines)
                {
                    currentY -= 10;
                    pageCanvas.BeginText().MoveText(x + 10, currentY).ShowText(line).EndText();
                }
                pageCanvas.SaveState();
            }
            return this;
        }


        /// <summary>
        /// Closing writes the PDF's remaining structure, so the bytes are complete only after this
        /// call. Afterwards the builder needs another Create or Load before further use.
        /// </summary>
        public byte[] ToByteArray()
        {
            _document?.Close();
            _pdfDoc.Close();
            var result = _outputStream.ToArray();
            _outputStream.Close();

            return result;
        }


        /// <summary>
        /// Concatenates the given PDFs page by page, in input order, into a new document.
        /// Zero-length arrays are skipped.
        /// </summary>
        public byte[] MergePdf(IEnumerable<byte[]> pdfs)
        {
            using var memoryStream = new MemoryStream();
            using var pdfWriter = new PdfWriter(memoryStream);
            using var pdfDocument = new PdfDocument(pdfWriter);
            foreach (var pdf in pdfs)
            {
                if (pdf.Length == 0)
                {
                    continue;
                }

                using var pdfStream = new MemoryStream(pdf);
                using var document = new PdfDocument(new PdfReader(pdfStream));
                var numberPage = document.GetNumberOfPages();
                for (var i = 1; i <= numberPage; i++)
                {
                    document.CopyPagesTo(i, i, pdfDocument);
                }
            }

            // Closes the document explicitly before ToArray so the merged file is fully written.
            // The using declarations dispose only afterwards.
            pdfDocument.Close();

            return memoryStream.ToArray();
        }


        /// <summary>
        /// Combines the phrases into one paragraph of Text runs, each bold or not on its own, so
        /// mixed styles flow together. An empty list adds an empty paragraph.
        /// </summary>
        public IPdfBuilder AddText(List<IPdfText> phrases, float fontSize = 32f)
        {
            if (_document != null)
            {
                var red = new DeviceRgb(0, 0, 0);
                var font = PdfFontFactory.CreateFont(FontProgramFactory.CreateFont(LoadFont("arial")), "Identity-H");
                var paragraph = new Paragraph().SetFont(font)
                                                .SetFontColor(red)
                                                .SetFontSize(fontSize);
                foreach (var phrase in phrases)
                {
                    var t = new Text(phrase.Text);
                    if (phrase.IsBold)
                    {
                        t.SetBold();
                    }

                    paragraph.Add(t);
                }

                _document.Add(paragraph);
            }

            return this;
        }

        /// <summary>
        /// Labels each page with its number in 8 pt Arial, 40 points left of the right edge and 20
        /// above the bottom. On an A4 page (595 by 842) the label starts at (555, 20). Pages added
        /// after this call get no label.
        /// </summary>
        public IPdfBuilder AddPageNumbers()
        {
            int pageCount = _pdfDoc.GetNumberOfPages();
            var font = PdfFontFactory.CreateFont(FontProgramFactory.CreateFont(LoadFont("arial")), "Identity-H");

            for (int i = 1; i <= pageCount; i++)
            {
                var page = _pdfDoc.GetPage(i);
                var pageSize = page.GetPageSize();

                var canvas = new PdfCanvas(page);
                canvas.BeginText();
                canvas.SetFontAndSize(font, 8);

                float x = pageSize.GetRight() - 40;
                float y = pageSize.GetBottom() + 20;

                canvas.MoveText(x, y);
                canvas.ShowText($"стр. {i}");
                canvas.EndText();
            }

            return this;
        }



        /// <summary>
        /// Repeats code until the text is exactly length characters long. For length 408 and
        /// "AB12+" that is 81 copies (405 characters) plus "AB1". Callers always append "+", so
        /// code is never empty and the divisor is non-zero.
        /// </summary>
        private string GenerateText(int length, string code)
        {
            var result = new StringBuilder(length);

            var repeats = length / code.Length;
            var ost = length % code.Length;

            for (int i = 0; i < repeats; i++)
            {
                result.Append(code);
            }

            for (int i = 0; i < ost; i++)
            {
                result.Append(code[i]);
            }

            return result.ToString();
        }

        #region Private

        /// <summary>
        /// Looks up the embedded resource named fontName plus ".ttf" in the executing assembly
        /// through EmbadedResuorces.Get.
        /// </summary>
        protected byte[] LoadFont(string fontName)
        {
            return EmbadedResuorces.Get(fontName + ".ttf", Assembly.GetExecutingAssembly());
        }
        #endregion
    }
}
