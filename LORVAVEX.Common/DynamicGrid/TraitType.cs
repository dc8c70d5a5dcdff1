/*
 * Four trait value kinds, each with a Description attribute giving its display text.
 */
using System.ComponentModel;

namespace LORVAVEX.Common.DynamicGrid
{
    public enum TraitType
    {
        [Description("Liczba całkowita")]
        Integer,

        [Description("Liczba rzeczywista")]
        Real,

        [Description("Tekst")]
        Text,

        [Description("Wartość logiczna")]
        YesNo,
    }
}
