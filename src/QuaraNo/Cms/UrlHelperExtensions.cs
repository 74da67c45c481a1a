using System;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using QuaraNo.Cms.Common;

namespace QuaraNo.Cms
{
    /// <summary>
    /// URLs of controller actions named by an expression (c => c.Action(null)), and canonical
    /// (absolute) URLs on the request's domain.
    /// </summary>
    public static class UrlHelperExtensions
    {
        /// <summary>
        /// The URL of the action the expression calls; the call's arguments are not used, route
        /// values come from <paramref name="routeValues"/>.
        /// </summary>
        public static string Action<TController>(this IUrlHelper urlHelper, Expression<Func<TController, object>> action, object routeValues = null)
            where TController : ControllerBase
        {
            return urlHelper.Action(ActionName(action.Body), ControllerName(typeof(TController)), routeValues);
        }

        public static string Action<TController>(this IUrlHelper urlHelper, Expression<Action<TController>> action, object routeValues = null)
            where TController : ControllerBase
        {
            return urlHelper.Action(ActionName(action.Body), ControllerName(typeof(TController)), routeValues);
        }

        /// <summary>
        /// The absolute URL of the action on the request's domain.
        /// </summary>
        public static string Canonical<TController>(this IUrlHelper urlHelper, Expression<Func<TController, object>> action, CmsRequestContext requestContext, object routeValues = null)
            where TController : ControllerBase
        {
            return urlHelper.Canonical(requestContext, urlHelper.Action(action, routeValues));
        }

        /// <summary>
        /// The absolute URL of an app path ("~/x", "/x") on the request's domain; an absolute URL
        /// is returned as it is.
        /// </summary>
        public static string Canonical(this IUrlHelper urlHelper, CmsRequestContext requestContext, string path)
        {
            return urlHelper.Canonical(requestContext, requestContext?.DomainDns, path);
        }

        /// <summary>
        /// The absolute URL of an app path on the given host name of the domain.
        /// </summary>
        public static string Canonical(this IUrlHelper urlHelper, CmsRequestContext requestContext, IDomainDnsEntity domainDns, string path)
        {
            if (path != null && Uri.TryCreate(path, UriKind.Absolute, out var absolute) && (absolute.Scheme == Uri.UriSchemeHttp || absolute.Scheme == Uri.UriSchemeHttps))
            {
                return path;
            }

            var request = urlHelper.ActionContext?.HttpContext?.Request;
            var online = (requestContext as CmsOnlineRequestContext)?.Request != null;
            var scheme = online ? request?.Scheme ?? "https" : "https";
            var host = domainDns?.Dns;
            if (string.IsNullOrEmpty(host))
            {
                host = request?.Host.Value ?? "localhost";
            }
            else if (online && request != null && request.Host.Port.HasValue && string.Equals(request.Host.Host, host, StringComparison.OrdinalIgnoreCase))
            {
                host = request.Host.Value;
            }

            var content = urlHelper.Content(string.IsNullOrEmpty(path) ? "~/" : path);
            if (!content.StartsWith("/"))
            {
                content = "/" + content;
            }

            return scheme + "://" + host + content;
        }

        /// <summary>
        /// The absolute URL of a file under the web root.
        /// </summary>
        public static string Canonical(this IUrlHelper urlHelper, CmsRequestContext requestContext, FileInfo file)
        {
            if (file == null)
            {
                return null;
            }

            var webRoot = requestContext.ApplicationInfo()?.WebRootPath ?? string.Empty;
            var relative = Path.GetRelativePath(webRoot, file.FullName).Replace(Path.DirectorySeparatorChar, '/');

            return urlHelper.Canonical(requestContext, "~/" + relative);
        }

        public static string ControllerName(Type controllerType)
        {
            var name = controllerType.Name;

            return name.EndsWith("Controller", StringComparison.Ordinal) ? name.Substring(0, name.Length - "Controller".Length) : name;
        }

        private static string ActionName(Expression body)
        {
            while (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }

            if (body is not MethodCallExpression call)
            {
                throw new ArgumentException("The expression must call an action method");
            }

            var method = call.Method;
            var actionName = method.GetCustomAttribute<ActionNameAttribute>(true);
            if (actionName != null)
            {
                return actionName.Name;
            }

            // MVC drops the Async suffix of asynchronous actions.
            var name = method.Name;
            if (name.EndsWith("Async", StringComparison.Ordinal) && typeof(Task).IsAssignableFrom(method.ReturnType))
            {
                name = name.Substring(0, name.Length - "Async".Length);
            }

            return name;
        }
    }
}
