using System.Runtime.Serialization;
using System.ComponentModel;
using System.ComponentModel.Composition;

using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Modules.Gimnazjum.Common.Properties;

namespace LORVAVEX.Modules.Gimnazjum.Common.Traits {
    /// <summary>
    /// Potencjał ucznia na starcie.
    /// </summary>
    [DataContract]
    public enum PotentialEnum {
        /// <summary>
        /// Niski.
        /// </summary>
        [EnumMember]
        [Description("Niskie")]
        Low,
        /// <summary>
        /// Średni.
        /// </summary>
        [EnumMember]
        [Description("Średnie")]
        Medium,
        /// <summary>
        /// Wysoki.
        /// </summary>
        [EnumMember]
        [Description("Wysokie")]
        High
    }
}
