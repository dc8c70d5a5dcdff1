/*
 * Names a trait group; the localization attributes mark the name as translatable and the ID prefix
 * as not.
 */
using System.ComponentModel;

namespace LORVAVEX.Core.Models.Traits
{
    public class TraitCategory
    {
        [Localizable(true)]
        public string Name { get; set; }

        [Localizable(false)]
        public string IDPrefix { get; set; }
    }
}
