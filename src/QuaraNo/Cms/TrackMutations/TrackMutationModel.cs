using System;
using QuaraNo.Cms.Entities;

namespace QuaraNo.Cms.TrackMutations
{
    /// <summary>
    /// One recorded change as the handlers receive it: Id is the mutation row, FkMutation the id of
    /// the changed entity, FkSource the entity type.
    /// </summary>
    public class TrackMutationModel
    {
        public uint? Id { get; set; }
        public uint? FkSource { get; set; }
        public uint FkMutation { get; set; }
        public TypeOfMutation TypeOfMutation { get; set; }
        public uint? FkAccount { get; set; }
        public DateTime? DateCreated { get; set; }
    }
}
