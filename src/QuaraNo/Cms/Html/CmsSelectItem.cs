namespace QuaraNo.Cms.Html
{
    /// <summary>
    /// An option of a select list the client fills (Id is the value, Label the text).
    /// </summary>
    public class CmsSelectItem
    {
        public uint? Id { get; set; }
        public string Label { get; set; }

        public CmsSelectItem()
        { }
    }
}
