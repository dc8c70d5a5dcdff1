using System.ComponentModel;
using System.ComponentModel.Composition;

using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Modules.Gimnazjum.Common.Properties;

namespace LORVAVEX.Modules.Gimnazjum.Common.Traits {
    /// <summary>
    /// Długość kursu w gimnazjum.
    /// </summary>
    public enum CourseDurationEnum {
        /// <summary>
        /// Trzyletni
        /// </summary>
        [Description("3 lata")]
        Normal,
        /// <summary>
        /// Czteroletni.
        /// </summary>
        [Description("4 lata")]
        Extended
    }
}
