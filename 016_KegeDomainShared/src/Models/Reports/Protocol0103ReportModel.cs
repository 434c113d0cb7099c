/*
 * Report data holding internet package details, system data, the working directory and a set of
 * text results, exposed through the four contract interfaces it implements.
 */
using Reports.Domain.Contracts.Models;

namespace Kege.Domain.Shared.Models.Reports;

public class Protocol0103ReportModel : ReportModel,
    IInternetPackageReportModel,
    ISystemDataReportModel,
    IWorkingDirectoryReportModel,
    IPassportReportModel
{
    /// <summary>
    /// The name and load date of the full package, with the load date already formatted as text.
    /// </summary>
    public string FullPackageFileName { get; set; }
    public string FullPackageLoadDate { get; set; }
    /// <summary>
    /// Memory figures are held as doubles, and no unit is fixed here.
    /// </summary>
    public double MemFree { get; set; }
    public double MemTotal { get; set; }
    public int Cores { get; set; }
    public string OsName { get; set; }
    public string CpuGHz { get; set; }
    public string ProcessorInfo { get; set; }

    public string WorkingDirectory { get; set; }         
    
    /// <summary>
    /// The results are kept as strings; QualityDisplay, SaveAnswers and SaveAttachments share their
    /// names with KegeTechKim fields.
    /// </summary>
    public string QualityDisplay { get; set; }        
    public string Result { get; set; }                 
    public string Software { get; set; }               
    public string TechSpecks { get; set; }            
    public string QualityMelody { get; set; }          
    public string QualitySpeak { get; set; }      
    public string Noise { get; set; }                 
    public string Interop { get; set; }               
    public string Volume { get; set; }                 
    public string BackGroundMelody { get; set; }       
    public string SaveAnswers { get; set; }            
    public string SaveAttachments { get; set; }        
}
