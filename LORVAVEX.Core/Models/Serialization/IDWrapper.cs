using System.Runtime.Serialization;

namespace LORVAVEX.Core.Models.Serialization
{
    /// <summary>
    /// Stands for a trait in the saved project: only its ID is written, and on load the ID is looked up in
    /// the trait registry again.
    /// </summary>
    [DataContract]
    public class IDWrapper
    {
        public IDWrapper(string id)
        {
            ID = id;
        }

        [DataMember]
        public string ID { get; set; }
    }
}
