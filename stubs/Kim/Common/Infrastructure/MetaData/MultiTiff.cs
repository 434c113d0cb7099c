// Replaces part of the outside Kim library: one exported scan image with its metadata.
namespace Kim.Common.Infrastructure.MetaData;

public class MultiTiff
{
    public int BlankType { get; set; }
    public byte[] BytesTiff { get; set; }
    public MetaDataTiff MetaData { get; set; }
}

public class MetaDataTiff
{
    public Guid ImageId { get; set; }
    public bool IsDeleted { get; set; }
    public bool HasOtherVersions { get; set; }
    public string CodeStation { get; set; }
    public int WaveCode { get; set; }
    public string QrCode { get; set; }
    public string Barcode { get; set; }
    public int AudiotryNumber { get; set; }
    public bool AllowSituation { get; set; }
    public int FormStationCode { get; set; }
    public int BlankType { get; set; }
    public int BadFormatType { get; set; }
    public string Comment { get; set; }
    public int SubjectCode { get; set; }
    public string Name { get; set; }
    public string Date { get; set; }
    public DateTime ScanTime { get; set; }
    public DateTime CompletedTime { get; set; }
    public string LinkedBarcode { get; set; }
    public RectangleProto NextSheetBarcodeRectangle { get; set; }
    public int SpecifiedReplacementCount { get; set; }
    public int ReplacementNumbersCount { get; set; }
    public int ReplacementValuesCount { get; set; }
    public bool? ParticipantDeleted { get; set; }
    public bool? ParticipantNotFinished { get; set; }
    public double FieldsBConfidence { get; set; }
    public double? WritingSquarePercent { get; set; }
    public bool LowFieldsBConfidence { get; set; }
    public int FilledFieldsBCount { get; set; }
    public bool HasFio { get; set; }
    public bool HasSignatureParticipant { get; set; }
    public bool HasSignatureOrganizer { get; set; }
    public int AbbyBlankType { get; set; }
}

public class RectangleProto
{
    public int X { get; set; }
    public int Y { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
}
