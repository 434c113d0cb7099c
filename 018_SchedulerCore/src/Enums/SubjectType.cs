using System.ComponentModel;

namespace Scheduler.Core.Enums
{
    /// <summary>
    /// Numbers follow declaration order from 0 and feed Subject hashing and serialization. Append
    /// new members rather than inserting them.
    /// </summary>
    public enum SubjectType
    {
        /// <summary>
        /// Печать ЭМ
        /// </summary>
        [Description("Печать ЭМ")]
        Print,

        /// <summary>
        /// КИМ Говорение
        /// </summary>
        [Description("КИМ Говорение")]
        Voice,

        /// <summary>
        /// Китайский письменный
        /// </summary>
        [Description("Китайский письменный")]
        Chinawrite,

        /// <summary>
        /// КИМ КЕГЭ
        /// </summary>
        [Description("КИМ КЕГЭ")]
        KEGE,

        /// <summary>
        /// Аудирование
        /// </summary>
        [Description("Аудирование")]
        Listening,

        /// <summary>
        /// Сочинение или диктант
        /// </summary>
        [Description("Сочинение или диктант")]
        SochinenieOrDictant,

        // Subject kinds that the exam, print and scan code of each exam version tells apart.
        Audio, Commercial, Computer, Exotic, History, Main, Math, Profile, Specialized, THLanguage
    }
}
