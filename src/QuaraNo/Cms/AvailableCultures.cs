namespace QuaraNo.Cms
{
    /// <summary>
    /// The cultures the CMS offers; the name is the culture name with '_' for '-' (Nl_nl is nl-NL).
    /// In QuaraNo.Cms because LoginController names it with no using of QuaraNo.Cms.Entities.
    /// </summary>
    public enum AvailableCultures
    {
        Nl_nl = 1,
        En_us = 2,
    }
}
