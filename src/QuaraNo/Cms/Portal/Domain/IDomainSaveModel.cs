namespace QuaraNo.Cms.Portal.Domain
{
    /// <summary>
    /// A domain model that DomainHelper.GetDetails can load and the domain forms save.
    /// </summary>
    public interface IDomainSaveModel
    {
        uint? Id { get; set; }
    }
}
