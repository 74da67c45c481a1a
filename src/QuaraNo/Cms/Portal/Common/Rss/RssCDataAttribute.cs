/*
 * An empty marker attribute: it carries no data, only its presence.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace QuaraNo.Cms.Portal.Common.Rss
{
    public class RssCDataAttribute : Attribute
    {
        public RssCDataAttribute() : base()
        {
        }
    }
}
