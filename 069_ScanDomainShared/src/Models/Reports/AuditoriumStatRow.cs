using System;

namespace Scan.Domain.Shared.Models.Reports;

public class AuditoriumStatRow
{
    /// <summary>
    /// Код аудитории
    /// </summary>
    public string AuditoriumCode { get; set; }
    /// <summary>
    /// Кол-во бланков регистрации
    /// </summary>
    public int Reg { get; set; }
    /// <summary>
    /// Кол-во бланков ответов №1 для заданий типа A
    /// </summary>
    public int A1 { get; set; }
    /// <summary>
    /// Кол-во бланков ответов №2 листа1 для заданий типа А
    /// </summary>
    public int A2Sh1 { get; set; }
    /// <summary>
    /// Кол-во бланков ответов №2 листа2 для заданий типа А
    /// </summary>
    public int A2Sh2 { get; set; }
    /// <summary>
    /// Кол-во дополнительных бланков ответов №2
    /// </summary>
    public int Dop { get; set; }
    /// <summary>
    /// Мат18
    /// </summary>
    public int Mash18 { get; set; }
    /// <summary>
    /// Мат1202
    /// </summary>
    public int Mash1202 { get; set; }
    /// <summary>
    /// Мат1204
    /// </summary>
    public int Mash1204 { get; set; }
    /// <summary>
    /// Мат1302
    /// </summary>
    public int Mash1302 { get; set; }
    /// <summary>
    /// Мат13031
    /// </summary>
    public int Mash13031 { get; set; }
    /// <summary>
    /// Мат13033
    /// </summary>
    public int Mash13033 { get; set; }
    /// <summary>
    /// ШСЗ0502
    /// </summary>
    public int ShapePpe0502 { get; set; }
    /// <summary>
    /// ШСЗ05021
    /// </summary>
    public int ShapePpe05021 { get; set; }
    /// <summary>
    /// ШСЗ05023
    /// </summary>
    public int ShapePpe05023 { get; set; }
    /// <summary>
    /// ШСЗ1203
    /// </summary>
    public int ShapePpe1203 { get; set; }
    /// <summary>
    /// ШСЗ1202
    /// </summary>
    public int ShapePpe1202 { get; set; }
    /// <summary>
    /// Штампы (обложка ППЭ-12-02)
    /// </summary>
    public int ShapePpe { get; set; }
    /// <summary>
    /// Штампы (прочие бланки)
    /// </summary>
    public int ShapePpeOther { get; set; }
    /// <summary>
    /// ШСЗ0502 без работ
    /// </summary>
    public int ExportForbidden { get; set; }
    /// <summary>
    /// Неверный формат бланка
    /// </summary>
    public int BadFormat { get; set; }
    /// <summary>
    /// Дата последней добавленной работы
    /// </summary>
    public DateTime? ExportDate { get; set; }
    /// <summary>
    /// Несоответствие бланков
    /// </summary>
    public bool MismatchBlanks { get; set; }
}
