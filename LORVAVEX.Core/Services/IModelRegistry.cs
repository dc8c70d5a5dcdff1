using System;
using System.Collections.Generic;
using System.ComponentModel;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Core.Services {
    /// <summary>
    /// Provides access for the current set of user-defined Models.
    /// </summary>
    public interface IModelRegistry {
        /// <summary>
        /// modelName is a fixed key that is not translated.
        /// </summary>
        T Get<T>([Localizable(false)]string modelName);
        bool Exists(string modelName);
        /// <summary>
        /// Years available for the school type, each with the provider's flag.
        /// </summary>
        IEnumerable<Tuple<int, bool>> GetAvailableYearsFor(SchoolType schoolType);
    }
}
