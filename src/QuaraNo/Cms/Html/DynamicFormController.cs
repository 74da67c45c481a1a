using System.IO;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewEngines;
using Microsoft.AspNetCore.Mvc.ViewFeatures;

namespace QuaraNo.Cms.Html
{
    /// <summary>
    /// Renders a form view by its id (DynamicFormHelper.ViewPathID), without layout and model; the
    /// client fills it. The scripts and styles the form requires come first, so a page that loads
    /// the form gets them too.
    /// </summary>
    public class DynamicFormController : Controller
    {
        private readonly ICompositeViewEngine viewEngine;

        public DynamicFormController(ICompositeViewEngine viewEngine)
        {
            this.viewEngine = viewEngine;
        }

        [HttpGet("DynamicForm/Form/{id}")]
        [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
        public async Task<IActionResult> Form(string id)
        {
            var path = DynamicFormHelper.ViewPath(id);
            var result = path == null ? null : viewEngine.GetView(null, path, false);
            if (result?.Success != true) return NotFound();

            await using var body = new StringWriter();
            var viewContext = new ViewContext(ControllerContext, result.View, ViewData, TempData, body, new HtmlHelperOptions());
            await result.View.RenderAsync(viewContext);

            await using var page = new StringWriter();
            (HttpContext.Items[typeof(ScriptContainer)] as ScriptContainer)?.Render(Url).WriteTo(page, HtmlEncoder.Default);
            page.Write(body.ToString());

            return Content(page.ToString(), "text/html");
        }
    }
}
