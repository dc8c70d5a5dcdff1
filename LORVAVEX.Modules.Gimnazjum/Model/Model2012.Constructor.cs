/*
 * Gives the partial IModelProvider class Model2012 an empty public parameterless constructor.
 */
using System.ComponentModel;
using LORVAVEX.Core.Services;
using System.ComponentModel.Composition;

namespace LORVAVEX.Modules.Gimnazjum.Model
{
    public partial class Model2012 : IModelProvider
    {
        public Model2012() { }
    }
}
