/*
 * School kinds, serialized via DataContract under the EnumMember values and shown to users through
 * the Description texts.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace LORVAVEX.Core.Models
{
    [DataContract]
    public enum SchoolType
    {
        [EnumMember(Value = "Unknown")]
        [Description("Nieznana")]
        Unknown,

        /// <summary>
        /// The serialized value differs from the member name, so renaming members leaves stored
        /// data readable.
        /// </summary>
        [EnumMember(Value = "Primary")]
        [Description("Podstawowa")]
        Podstawowa,

        [EnumMember(Value="JuniorHigh")]
        [Description("Gimnazjum")]
        Gimnazjum,
        
        [EnumMember(Value="HighSchool")]
        [Description("Liceum")]
        Liceum,

        [EnumMember(Value="Technical")]
        [Description("Technikum")]
        Technikum
    }
}
