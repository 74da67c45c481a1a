using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using QuaraNo.Cms.Entities;

namespace QuaraNo.Cms.Authentication
{
    /// <summary>
    /// An authorization (group): its roles, the authorizations it includes (Children) and the
    /// domain it is for (null: every domain).
    /// </summary>
    public class CmsAuthorizationModel
    {
        public uint? Id { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
        public AuthorizationType? AuthorizationType { get; set; }
        public uint? FkDomain { get; set; }
        public List<uint> Roles { get; set; }
        public List<CmsAuthorizationModel> Children { get; set; }
        public List<uint> FkAuthChildren { get; set; }
    }

    /// <summary>
    /// What the authorization editor posts.
    /// </summary>
    public class CmsAuthorizationViewModel
    {
        public uint? Id { get; set; }

        [Required]
        public string Label { get; set; }
        public string Description { get; set; }
        public AuthorizationType? AuthorizationType { get; set; }
        public uint? FkDomain { get; set; }
        public List<uint> Roles { get; set; }
        public List<uint> FkAuthChildren { get; set; }
    }
}
