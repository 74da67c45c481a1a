namespace QuaraNo.Cms.Download
{
    /// <summary>
    /// Stands for "no session" where a download request takes its session: any client with the
    /// key may fetch it.
    /// </summary>
    public class NoSessionContainer
    {
    }
}
