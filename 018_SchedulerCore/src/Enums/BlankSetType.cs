using System.ComponentModel;

namespace Scheduler.Core.Enums
{

    /// <summary>
    /// Values are implicit from 0 in declaration order. Csv parses by name, but Subject hashing and
    /// serialization use the number, so keep the order.
    /// </summary>
    public enum BlankSetType
    {
        /// <summary>
        /// Комплект бланков для Базовой математики
        /// </summary>
        [Description("Комплект бланков для Базовой математики")]
        BasicMathematics,

        /// <summary>
        /// Комплект бланков для Говорения
        /// </summary>
        [Description("Комплект бланков для Говорения")]
        Voice,

        /// <summary>
        /// Полный комплект бланков
        /// </summary>
        [Description("Полный комплект бланков")]
        Other,

        /// <summary>
        /// Комплект бланков для КЕГЭ
        /// </summary>
        [Description("Комплект бланков для КЕГЭ")]
        Kege,

        /// <summary>
        /// Только бланк BO1
        /// </summary>
        [Description("Только бланк BO1")]
        BO1Only,

        /// <summary>
        /// Без бланка BO1
        /// </summary>
        [Description("Без бланка BO1")]
        WithoutBO1,

        // Set types that the scan, print and report code of each exam version tells apart.
        Additional, AdditionalStation, Attach, AttachCi, AttachDupl, BarcodeAdditional, BarcodeMath, BarcodeVoice,
        BasicMath, BlankSetAOrB, Brief, Broken, Chemistry, ChemistryExperimental, Computer, Conflict, DanPsk, Default,
        EgeOnly, GosPsk, MainDisk, Navigator, OgeOnly, One, Ordinary, PodAuditory, Poly, Primary, Rb1, Rb2a3, RbA,
        RcoExperts, Set4BlankRegAndCheck, SetRegular, Spare, SpareRecover, Standard, Standart, Three,
        ThreeAnswersBlankSetAOrB, Training, Unknown, Written
    }
}
