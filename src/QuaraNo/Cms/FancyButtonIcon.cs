namespace QuaraNo.Cms
{
    /// <summary>
    /// Icon code of a button or menu entry. The numbers are stored as SiteNode.Icon, and the
    /// portal layout writes 25 (Home) and 137 (Dashboard) as numbers.
    /// </summary>
    public enum FancyButtonIcon
    {
        Add = 1,
        Cancel = 2,
        Check = 3,
        Save = 4,
        SaveChanges = 5,
        Erase = 6,
        CleanSolid = 7,
        Login = 8,
        Logout = 9,
        Users = 10,
        Bundle = 11,
        Boardgame = 12,
        ErrorBroken = 13,
        INFO = 14,
        Home = 25,
        Dashboard = 137,
    }
}
