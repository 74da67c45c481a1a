/*
 * Binds an entity Name, required by validation, and a Code that serializers honoring
 * IgnoreDataMember leave out.
 */
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;
using QuaraNo.Cms.Common;

namespace QuaraNo.Cms.Portal.Controllers;

public class EntityCodeModel
{
   [ Required ]
   public string Name { get; set; }

   [ IgnoreDataMember ]
   public string Code { get; set; }
}
