namespace UniqueMachineIdService
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class PrintRegisterArgument 
    {
        [System.Text.Json.Serialization.JsonPropertyName("numbers")]
        public System.Collections.Generic.ICollection<string>? Numbers { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("isStandardWaveType")]
        public bool IsStandardWaveType { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("options")]
        public ApplicationOptions? Options { get; set; }
    }
}
