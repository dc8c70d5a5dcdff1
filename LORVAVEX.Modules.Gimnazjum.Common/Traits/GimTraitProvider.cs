/*
 * Supplies the Gimnazjum profile's student traits, and the groupings built on them, through a MEF
 * export. Init creates both lists together on the first read of either property, so the dyslexia
 * and course duration objects in Traits are the same instances the distinct-trait groupings wrap.
 * No trait categories are offered.
 */
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.Composition;

using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Modules.Gimnazjum.Common.Properties;

namespace LORVAVEX.Modules.Gimnazjum.Common.Traits {
    /// <summary>
    /// Dostarcza cechy profilu Gimnazjum.
    /// </summary>
    [Export(typeof(ITraitProvider))]
    public class GimTraitProvider : ITraitProvider {
        private IList<IStudentGrouping> _groupings;
        private IList<ITrait> _traits;

        #region ITraitProvider Members

        /// <summary>
        /// Pobiera listę obsługiwanych przez profil cech ucznia.
        /// </summary>
        public IList<ITrait> Traits {
            get {
                // Init fills both lists at once, so whichever property is read first also prepares
                // the other.
                if (_traits == null) {
                    Init();
                }
                return _traits;
            }
        }

        /// <summary>
        /// Pobiera listę dostępnych definicji cech grupujących uczniów.
        /// </summary>
        public IList<IStudentGrouping> Groupings {
            get {
                if (_groupings == null) {
                    Init();
                }
                return _groupings;
            }
        }

        /// <summary>
        /// Lista kategorii cech dla uczniów.
        /// </summary>
        public IEnumerable<TraitCategory> Categories {
            get {
                return Enumerable.Empty<TraitCategory>();
            }
        }

        #endregion

        private void Init() {
            // A yes/no trait under the key "gim.dyslexia", labelled from three resource strings.
            var dyslexia = StaticTrait.CreateYesNoTrait("gim.dyslexia",
                Resources.GimTraitProvider_Init_Dysleksja__Gimnazjum_,
                Resources.GimTraitProvider_Init_Dysleksja__Gim_,
                Resources.GimTraitProvider_Init_Brak_dysleksji__Gim_);

            var duration = new CourseDuration();

            _traits = new List<ITrait> {
                dyslexia,
                duration,
                new EntryPotentialTrait(),
            };

            // The groupings reuse the dyslexia and duration instances created above rather than
            // new ones, so each grouping stays tied to the trait listed in Traits.
            _groupings = new List<IStudentGrouping> {
                new DistinctTraitGrouping(dyslexia),
                new DistinctTraitGrouping(duration),
                new EntryPotentialGrouping(),
            };
        }
    }
}
