using System.Threading.Tasks;

namespace QuaraNo.Cms
{
    /// <summary>
    /// Renders a view to a string, outside or inside a request (mail, feeds, service worker).
    /// </summary>
    public interface IViewRenderService
    {
        string RenderToString(string view, object model = null);

        Task<string> RenderToStringAsync(string view, object model);
    }
}
