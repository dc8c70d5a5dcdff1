/*
 * Three states: two kinds of blocked and one not blocked.
 */
namespace LORVAVEX.Common
{
    public enum DropBlockedInfo
    {
        BlockedExist,
        BlockedDifferentType,
        NotBlocked
    }
}
