/*
 * Carries a node's Id, an optional PkId and a Label, and the parameterless constructor lets
 * binders and serializers create it empty.
 */
using System.ComponentModel.DataAnnotations;

namespace QuaraNo.Cms.Portal.Controllers;

public class AutoloadTreeModel
{
   public AutoloadTreeModel()
   {
   }
   public AutoloadTreeModel(uint id, uint? pkId, string label)
   {
      Id = id;
      PkId = pkId;
      Label = label;
   }

   public uint? Id { get; set; }
   public uint? PkId { get; set; }
   public string Label { get; set; }
}
