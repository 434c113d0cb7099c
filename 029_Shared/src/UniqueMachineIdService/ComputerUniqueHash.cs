namespace UniqueMachineIdService
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ComputerUniqueHash 
    {
        [System.Text.Json.Serialization.JsonPropertyName("hash")]
        public string? Hash { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("mask")]
        public string? Mask { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("value")]
        public string? Value { get; set; }
    
    }
}
