namespace LORVAVEX.Core.Models.Traits
{
    /// <summary>
    /// A trait that describes other traits rather than a student's data; the serializer registers every
    /// exported one before it reads a project's traits.
    /// </summary>
    public interface IMetaTrait : ITrait
    {
    }
}
