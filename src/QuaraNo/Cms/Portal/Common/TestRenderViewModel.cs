namespace QuaraNo.Cms.Portal.Common
{
    /// <summary>
    /// The value TestRenderViewSchedular stores in the request for the offline test view to echo.
    /// </summary>
    public class TestRenderViewModel
    {
        public string Value { get; set; }
    }
}
