namespace QuaraNo.Cms.Account
{
    /// <summary>
    /// An account as the request and the services see it.
    /// </summary>
    public interface iAccountModel
    {
        uint? Id { get; set; }
        string Name { get; set; }
        string Email { get; set; }
        bool? IsActive { get; set; }
    }
}
