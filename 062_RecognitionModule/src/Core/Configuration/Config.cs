/*
 * Describes a form layout for recognition in template coordinates. Fields and fragments are
 * rectangles given by start and end positions. Repers and Fields start as empty lists, while
 * Fragments, ReplacementSettings and PreviewImage stay null until set.
 */
using OpenCvSharp;
using RecognitionModule.Core.Enums;

namespace RecognitionModule.Core.Configuration
{
    /// <summary>Конфигурация бланка: размеры шаблона, реперные точки и поля (координаты шаблона)</summary>
    public class Config
    {
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// A value separate from Repers.Count; this class does not keep the two equal.
        /// </summary>
        public int RepersCount { get; set; }
        public List<Point2d> Repers { get; set; } = new();
        public List<ConfigField> Fields { get; set; } = new();
        public ReplacementSettings ReplacementSettings { get; set; }
        public List<ConfigFragment> Fragments { get; set; }
        public PreviewImageSettings PreviewImage { get; set; }
    }

    public class ConfigField
    {
        public string Name { get; set; }
        public FieldTypesEnum Type { get; set; }
        public CropResultModeEnum CropResultMode { get; set; }
        public string ExpectedValues { get; set; }
        public int StartPositionX { get; set; }
        public int StartPositionY { get; set; }
        public int EndPositionX { get; set; }
        public int EndPositionY { get; set; }
        public int CellsCount { get; set; }
        public int CellsGap { get; set; }
        /// <summary>
        /// Groups fields by Name and Number, and ReplacementSettings refers to groups by such
        /// names.
        /// </summary>
        public ConfigFieldGroup Group { get; set; }
    }

    public class ConfigFieldGroup
    {
        public string Name { get; set; }
        public int Number { get; set; }
    }

    public class ReplacementSettings
    {
        /// <summary>
        /// Each property holds a group name of the kind ConfigFieldGroup.Name carries.
        /// </summary>
        public string OriginalGroupName { get; set; }
        public string ReplaceAnswerGroupName { get; set; }
        public string ReplaceNumberGroupName { get; set; }
    }

    public class ConfigFragment
    {
        public string Name { get; set; }
        public int StartPositionX { get; set; }
        public int StartPositionY { get; set; }
        public int EndPositionX { get; set; }
        public int EndPositionY { get; set; }
    }

    public class PreviewImageSettings
    {
        /// <summary>
        /// Size of the preview image, kept apart from the template Width and Height of Config.
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
