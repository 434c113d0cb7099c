namespace UniqueMachineIdService
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ApplicationOptions 
    {
        [System.Text.Json.Serialization.JsonPropertyName("hiddenFolder")]
        public string? HiddenFolder { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("dbo2RegistryFileName")]
        public string? Dbo2RegistryFileName { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("kimNumbersRegistryFileName")]
        public string? KimNumbersRegistryFileName { get; set; }
    
    }
}
