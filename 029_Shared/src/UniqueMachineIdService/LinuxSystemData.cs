namespace UniqueMachineIdService
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class LinuxSystemData 
    {
        [System.Text.Json.Serialization.JsonPropertyName("machineID")]
        public string? MachineID { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("productName")]
        public string? ProductName { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("systemUuid")]
        public string? SystemUuid { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("fileSystemUuid")]
        public string? FileSystemUuid { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("hddSerialNumber")]
        public string? HddSerialNumber { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("motherboardSerialNumber")]
        public string? MotherboardSerialNumber { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("systemDrivesInfo")]
        public string? SystemDrivesInfo { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("screenResolution")]
        public Size? ScreenResolution { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("memTotal")]
        public double? MemTotal { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("memFree")]
        public double? MemFree { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("processorInfo")]
        public string? ProcessorInfo { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("cpuMHz")]
        public long? CpuMHz { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("cores")]
        public int? Cores { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("biosInfo")]
        public string? BiosInfo { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("osName")]
        public string? OsName { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("osVersion")]
        public string? OsVersion { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("architecture")]
        public string? Architecture { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("cpuId")]
        public string? CpuId { get; set; }
    
    }
}
