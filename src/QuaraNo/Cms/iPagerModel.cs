namespace QuaraNo.Cms
{
    /// <summary>
    /// A page of a list: Page counts from 0, PageSize rows a page (0 or less means no limit).
    /// </summary>
    public interface iPagerModel
    {
        int Page { get; set; }
        int PageSize { get; set; }
    }
}
