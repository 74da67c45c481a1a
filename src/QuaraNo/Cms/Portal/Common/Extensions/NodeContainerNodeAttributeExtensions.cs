/*
 * Fills each public property of a model that carries NodeAttribute with the node that the
 * attribute resolves from the container. A null model throws ArgumentNullException.
 */
using System;
using System.Reflection;

using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.Portal.Nodes;

namespace QuaraNo.Cms.Portal.Common.Extensions
{
  public static class NodeContainerNodeAttributeExtensions
  {
    #region Methods

    public static void UpdateNodeReferences(this NodeContainer nodeContainer, CmsRequestContext requestContext, object model)
    {
      if (model is null)
      {
        throw new ArgumentNullException(nameof(model));
      }

      NodeAttribute attribute;
      // GetProperties() returns public instance and static properties. A marked property without a
      // setter makes SetValue throw.
      foreach (PropertyInfo propertyInfo in model.GetType().GetTypeInfo().GetProperties())
      {
        if ((attribute = propertyInfo.GetCustomAttribute<NodeAttribute>()) != null)
        {
          // Any existing value is overwritten with whatever GetNode returns.
          propertyInfo.SetValue(model, attribute.GetNode(requestContext, nodeContainer));
        }
      }
    }

    #endregion Methods
  }
}
