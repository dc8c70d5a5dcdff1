/*
 * Two-value enum marked for data-contract serialization, whose Description texts match the member
 * names.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

namespace LORVAVEX.Common
{
    [DataContract]
    public enum StudentSex
    {
        [EnumMember]
        [Description("K")]
        K,

        [Description("M")]
        [EnumMember]
        M,
    }
}
