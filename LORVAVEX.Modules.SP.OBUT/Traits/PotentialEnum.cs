/*
 * Three levels, serialized by member name through data contracts, each carrying Polish display
 * text in a Description attribute.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

namespace LORVAVEX.Modules.SP.OBUT.Traits
{
    [DataContract]
    public enum PotentialEnum
    {         
        [EnumMember]
        [Description("Niskie")]
        Low,
        [EnumMember]
        [Description("Średnie")]
        Medium,
        [Description("Wysokie")]
        [EnumMember]
        High
    }
}
