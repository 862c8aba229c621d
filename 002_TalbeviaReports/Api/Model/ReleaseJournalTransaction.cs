using System.Runtime.Serialization;

namespace Talbevia.Reports.Api.Model
{
    /// <summary>
    /// The release action's body: the batch to release.
    /// </summary>
    [DataContract]
    public class ReleaseJournalTransaction
    {
        public ReleaseJournalTransaction(JournalTransaction entity = default(JournalTransaction))
        {
            Entity = entity;
        }

        [DataMember(Name = "entity", EmitDefaultValue = false)]
        public JournalTransaction Entity { get; set; }
    }
}
