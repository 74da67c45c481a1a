/*
 * Error raised when a requested node is missing; it reports Bad Request with a fixed message.
 */
using QuaraNo.Cms.Common;
using QuaraNo.Common;

namespace QuaraNo.Cms.Portal.Nodes;

public class NodeDoesNotExistException : CmsExceptionBase {

  public NodeDoesNotExistException() : base(HttpStatusCodes.BadRequest, "Node does not exist") { }

}
