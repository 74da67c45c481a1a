/*
 * Registers the CMS session, sign-in, account, authorization and cookie-consent services with
 * TryAdd, so any registration made before this call stays in place. All are singletons except the
 * session request validation context, which is scoped per request.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using QuaraNo.Cms.Account;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Cookies.AcceptCookie;

namespace QuaraNo.Cms.Session
{
    public static class SessionServiceCollectionExtensions
    {
        /// <summary>
        /// The services of sessions, sign-in, accounts, authorization and cookie consent (each
        /// only when not registered yet).
        /// </summary>
        public static IServiceCollection AddCmsSession(this IServiceCollection services)
        {
            services.TryAddSingleton<AccountPasswordHelper>();
            services.TryAddSingleton<CmsAccountHelper>();
            services.TryAddSingleton<IAccountMutationHandler, AccountLuceneMutationTracker>();
            services.TryAddSingleton<ICmsLoginService, CmsLoginService>();
            services.TryAddSingleton<CmsAuthorizationCacheService>();
            // ICmsAuthorizationService resolves to the same CmsAuthorizationCacheService
            // singleton, so both service types share one instance and its state.
            services.TryAddSingleton<ICmsAuthorizationService>(s => s.GetRequiredService<CmsAuthorizationCacheService>());
            services.TryAddSingleton<ICmsAcceptCookieService, CmsAcceptCookieService>();
            services.TryAddScoped<ISessionRequestValidationContextService, SessionRequestValidationContextService>();
            return services;
        }
    }
}
