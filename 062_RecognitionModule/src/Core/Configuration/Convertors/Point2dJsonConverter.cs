/*
 * Converts an OpenCvSharp Point2d to and from a JSON object with X and Y members, loading the
 * whole object before reading either value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OpenCvSharp;

namespace RecognitionModule.Core.Configuration.Convertors
{
    /// <summary>Точка конфигурации в виде {"X": .., "Y": ..}</summary>
    public class Point2dJsonConverter : JsonConverter<Point2d>
    {
        public override Point2d ReadJson(JsonReader reader, Type objectType, Point2d existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var point = JObject.Load(reader);
            // Keys are matched case-sensitively, and a missing X or Y gives a null token that the
            // double cast rejects by throwing.
            return new Point2d((double)point["X"], (double)point["Y"]);
        }

        public override void WriteJson(JsonWriter writer, Point2d value, JsonSerializer serializer)
        {
            new JObject { ["X"] = value.X, ["Y"] = value.Y }.WriteTo(writer);
        }
    }
}
