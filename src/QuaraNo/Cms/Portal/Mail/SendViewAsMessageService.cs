/*
 * Renders a view to HTML and sends it as an email. CSS is moved inline before sending, and the
 * SMTP settings come from the request context.
 */
using QuaraNo.Cms.Html;
using QuaraNo.Cms.Smtp;
using QuaraNo.Common.Mail;

namespace QuaraNo.Cms.Portal.Mail;

public class SendViewAsMessageService {
  
  public readonly CssInlineHelper cssHelper = new CssInlineHelper();
  
  /// <summary>
  /// Throws when the render yields null or an empty string, so callers never get empty markup.
  /// </summary>
  public string RenderView(CmsRequestContext requestContext, string viewPath, object model) {
    var viewRenderService = requestContext.GetService<IViewRenderService>();
    string html = viewRenderService.RenderToString(viewPath, model);
    if (String.IsNullOrEmpty(html)) {
      throw new Exception("Rendering the view failed");
    }
    return html;
  }

  /// <summary>
  /// Virtual so a subclass can change or skip the CSS inlining step.
  /// </summary>
  public virtual string MoveCssInline(string html) {
    return cssHelper.MoveCssInline(html);
  }
  /// <summary>
  /// Renders, inlines CSS, then sends. It returns the string from SendMessage and throws when the
  /// render is empty or no SMTP settings are found.
  /// </summary>
  public string SendViewAsSmtp<T>(CmsRequestContext requestContext, string email, string subject, string viewPath, T model) {
    var viewRenderService = requestContext.GetService<IViewRenderService>();

    // Blocks on the async render; an empty render is a failure, as in RenderView.
    string html = viewRenderService.RenderToStringAsync(viewPath, model).Result;
    if (String.IsNullOrEmpty(html)) {
      throw new Exception("Rendering the view failed");
    }

    html = MoveCssInline(html);

    var smtpService = requestContext.GetService<ISmtpService>();
    SmtpSettings smtp = requestContext.Smtp() ?? throw new Exception("SMTP settings not found");
    return smtpService.SendMessage(smtp, email, subject, html, null);
  }

}
