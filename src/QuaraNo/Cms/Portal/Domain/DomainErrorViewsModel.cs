/*
 * Holds one error-view row of a domain: the status code it handles and the layout and view shown
 * for it. Each property is mapped to a DomainErrorViewsFieldIndex column by its attribute.
 * StatusCode carries the Required annotation, so validation fails when it is null; the layout and
 * view may stay null.
 */
using QuaraNo.Cms.Entities;
using QuaraNo.Common;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal.Domain
{
    /// <summary>
    /// The view (and layout) a domain shows for a status code.
    /// </summary>
    public class DomainErrorViewsModel
    {
        [EntityProjector(true)]
        [DomainErrorViewsField(DomainErrorViewsFieldIndex.Id)]
        public uint? Id { get; set; }

        [DomainErrorViewsField(DomainErrorViewsFieldIndex.FkDomain)]
        public uint? FkDomain { get; set; }

        [System.ComponentModel.DataAnnotations.Required]
        [DomainErrorViewsField(DomainErrorViewsFieldIndex.StatusCode)]
        public HttpStatusCodes? StatusCode { get; set; }

        [DomainErrorViewsField(DomainErrorViewsFieldIndex.FkNodeLayout)]
        public uint? FkNodeLayout { get; set; }

        [DomainErrorViewsField(DomainErrorViewsFieldIndex.FkNodeView)]
        public uint? FkNodeView { get; set; }
    }
}
