// Replaces part of iText 7 (iText.Layout.Properties): alignments and percent widths.
namespace iText.Layout.Properties;

public enum TextAlignment { LEFT, CENTER, RIGHT, JUSTIFIED }

public enum VerticalAlignment { TOP, MIDDLE, BOTTOM }

public enum HorizontalAlignment { LEFT, CENTER, RIGHT }

public class UnitValue
{
    private UnitValue(float value) => Value = value;

    internal float Value { get; }

    public static UnitValue CreatePercentValue(float value) => new(value);

    /// <summary>
    /// Kept as given here; iText rescales the values to total 100.
    /// </summary>
    public static UnitValue[] CreatePercentArray(float[] values) => values.Select(CreatePercentValue).ToArray();
}
