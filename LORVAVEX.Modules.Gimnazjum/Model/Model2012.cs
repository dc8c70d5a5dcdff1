/*
 * Exported through MEF as an IModelProvider that supplies string-keyed models and the one school
 * type and year it covers.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Services;

namespace LORVAVEX.Modules.Gimnazjum.Model
{
    [Export(typeof(IModelProvider))]
    [Localizable(false)]
    public partial class Model2012 : IModelProvider
    {
        private IDictionary<string, object> _models;

        public IDictionary<string, object> Models
        {
            // Falls back to RegisterModels whenever _models is null; this getter never assigns the
            // field itself.
            get { return _models ?? (RegisterModels()); }
        }

        public IEnumerable<System.Tuple<SchoolType, int, bool>> SchoolTypeYears
        {
            // Builds a new one-element array on each read.
            get { return new[] { new System.Tuple<SchoolType, int, bool>(SchoolType.Gimnazjum, 2012, true) }; }
        }
    }
}
