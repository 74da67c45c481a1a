using System;
using System.ComponentModel.DataAnnotations;

namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// A node url: a relative path without reserved characters. Whether it is free on the
    /// domain is checked on save (SiteStructureHelper.ValidateUniquePathForDomain).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UniqueDomainPathAttribute : ValidationAttribute
    {
        public UniqueDomainPathAttribute() : base("Invalid path")
        {
        }

        public override bool IsValid(object value)
        {
            if (value is not string path || path.Length == 0) return true;

            if (path.Contains("//") || path.Contains("..") || path.IndexOfAny(new[] { '?', '#', '\\', ' ' }) >= 0)
                return false;

            return Uri.IsWellFormedUriString(path.Trim('/'), UriKind.Relative);
        }
    }
}
