/*
 * Deep-copies an object by writing it with a DataContractSerializer into an in-memory stream and
 * reading it back as a new instance.
 */
using System.IO;
using System.Runtime.Serialization;

namespace LORVAVEX.Core.Utils
{
    public static class CloneHelper
    {
        public static object SerializationClone(object obj)
        {
            var type = obj.GetType();

            var serializer = new DataContractSerializer(type);
            var stream = new MemoryStream();
            serializer.WriteObject(stream, obj);
            // Rewinds the stream so ReadObject starts at the written data rather than at its end.
            stream.Seek(0, SeekOrigin.Begin);

            return serializer.ReadObject(stream);
        }
    }
}
