namespace UniqueMachineIdService
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class Size 
    {
        [System.Text.Json.Serialization.JsonPropertyName("isEmpty")]
        public bool IsEmpty { get; set; }
        [System.Text.Json.Serialization.JsonPropertyName("width")]
        public int Width { get; set; }
        [System.Text.Json.Serialization.JsonPropertyName("height")]
        public int Height { get; set; }
    }
}
