// Replaces part of iText 7 (iText.Layout.Element): paragraphs, texts, tables, cells and page breaks with their styles.
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Layout.Borders;
using iText.Layout.Properties;

namespace iText.Layout.Element;

public interface IElement { }

public interface IBlockElement : IElement { }

// The style of an element; what it doesn't set comes from the element that holds it.
public abstract class AbstractElement : IElement
{
    internal static readonly Border Unset = new SolidBorder(0.5f);

    private PdfFont _font;
    private float? _fontSize;
    private bool? _bold;
    private Color _color;
    private TextAlignment? _align;

    internal AbstractElement Parent { get; set; }
    internal HorizontalAlignment? HAlign { get; set; }
    internal VerticalAlignment? VAlign { get; set; }
    internal float MarginTop { get; set; }
    internal float MarginBottom { get; set; }
    internal float? Width { get; set; }
    internal float? WidthPercent { get; set; }
    internal float? Height { get; set; }
    internal float CharSpacing { get; set; }
    internal float Leading { get; set; } = 1.2f;
    internal double Rotation { get; set; }
    internal Border[] Borders { get; } = { Unset, Unset, Unset, Unset };

    internal PdfFont Font { get => _font ?? Parent?.Font ?? PdfFont.Default; set => _font = value; }
    internal float FontSize { get => _fontSize ?? Parent?.FontSize ?? 12; set => _fontSize = value; }
    internal bool Bold { get => _bold ?? Parent?.Bold ?? false; set => _bold = value; }
    internal Color Color { get => _color ?? Parent?.Color ?? ColorConstants.BLACK; set => _color = value; }
    internal TextAlignment Align
    {
        // SetHorizontalAlignment on an element without its own text alignment sets how its text is
        // aligned here, unlike iText, where it places the block within its container and leaves
        // the text alignment alone.
        get => _align ?? (HAlign is { } h ? (TextAlignment)(int)h : Parent?.Align ?? TextAlignment.LEFT);
        set => _align = value;
    }

    internal T Hold<T>(T child) where T : IElement
    {
        ((AbstractElement)(object)child).Parent = this;
        return child;
    }
}

public abstract class AbstractElement<T> : AbstractElement where T : AbstractElement<T>
{
    private T Set(Action set)
    {
        set();
        return (T)this;
    }

    public T SetFont(PdfFont font) => Set(() => Font = font);
    public T SetFontSize(float fontSize) => Set(() => FontSize = fontSize);
    public T SetBold() => Set(() => Bold = true);
    public T SetFontColor(Color fontColor) => Set(() => Color = fontColor);
    public T SetTextAlignment(TextAlignment alignment) => Set(() => Align = alignment);
    public T SetHorizontalAlignment(HorizontalAlignment alignment) => Set(() => HAlign = alignment);
    public T SetVerticalAlignment(VerticalAlignment alignment) => Set(() => VAlign = alignment);
    public T SetMarginTop(float value) => Set(() => MarginTop = value);
    public T SetMarginBottom(float value) => Set(() => MarginBottom = value);
    public T SetWidth(float width) => Set(() => Width = width);
    public T SetWidth(UnitValue width) => Set(() => WidthPercent = width.Value);
    public T SetHeight(float height) => Set(() => Height = height);
    public T SetCharacterSpacing(float charSpacing) => Set(() => CharSpacing = charSpacing);
    public T SetMultipliedLeading(float leading) => Set(() => Leading = leading);
    public T SetRotationAngle(double radAngle) => Set(() => Rotation = radAngle);
    /// <summary>
    /// Ignored in this stub, so nothing keeps a block on one page; iText moves the whole block to
    /// the next page when it fits there.
    /// </summary>
    public T SetKeepTogether(bool keepTogether) => (T)this;
    public T SetBorder(Border border) => Set(() => Array.Fill(Borders, border));
    public T SetBorderTop(Border border) => Set(() => Borders[0] = border);
}

public class Text(string text) : AbstractElement<Text>
{
    internal string Content { get; } = text;
}

public class Paragraph : AbstractElement<Paragraph>, IBlockElement
{
    public Paragraph() { }

    public Paragraph(string text) : this(new Text(text)) { }

    public Paragraph(Text text) => Add(text);

    internal List<Text> Texts { get; } = new();

    public Paragraph Add(Text text)
    {
        Texts.Add(Hold(text));
        return this;
    }
}

public class Table : AbstractElement<Table>, IBlockElement
{
    public Table(UnitValue[] columnWidths) => Columns = columnWidths.Select(c => c.Value).ToArray();

    internal float[] Columns { get; }
    internal List<Cell> HeaderCells { get; } = new();
    internal List<Cell> Cells { get; } = new();

    public Table UseAllAvailableWidth() => SetWidth(UnitValue.CreatePercentValue(100));

    public Table AddHeaderCell(Cell cell)
    {
        HeaderCells.Add(Hold(cell));
        return this;
    }

    public Table AddCell(Cell cell)
    {
        Cells.Add(Hold(cell));
        return this;
    }
}

public class Cell : AbstractElement<Cell>
{
    public Cell() : this(1, 1) { }

    public Cell(int rowspan, int colspan) => (Rowspan, Colspan) = (rowspan, colspan);

    internal int Rowspan { get; }
    internal int Colspan { get; }
    internal List<AbstractElement> Children { get; } = new();

    public Cell Add(IBlockElement element)
    {
        Children.Add((AbstractElement)Hold(element));
        return this;
    }
}

public class AreaBreak : IElement { }
