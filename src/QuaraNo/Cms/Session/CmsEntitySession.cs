using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Http;
using QuaraNo.Cms.Account;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Session
{
    /// <summary>
    /// The visitor's session: a row of the session table, found through the key in the session
    /// cookie. It expires Settings().SessionTimeout seconds after its last update (DateModified).
    /// Constructing it reads the cookie and sets RequestContext.Account from the live session.
    /// </summary>
    public class CmsEntitySession : ISessionImpersonatable
    {
        public readonly CmsRequestContext RequestContext;
        public readonly HttpContext HttpContext;

        protected SessionEntity Entity;
        protected iAccountModel SessionAccount;

        public CmsEntitySession(CmsRequestContext requestContext, HttpContext httpContext)
        {
            RequestContext = requestContext;
            HttpContext = httpContext;
            Load();
        }

        #region properties

        /// <summary>
        /// Id of the session row, also of an expired one; null without a row.
        /// </summary>
        public uint? SessionId => Entity?.Id;

        public uint? FkSessionCulture => Entity?.FkSessionCulture;

        /// <summary>
        /// The account of the live session, or null.
        /// </summary>
        public iAccountModel Account => HasSession() ? SessionAccount : null;

        /// <summary>
        /// The account bound to the row, also when the row has expired.
        /// </summary>
        public uint? FkAccount => Entity?.FkAccount;

        /// <summary>
        /// The "rv" token requests of this session must send (header RequestTokenHeader).
        /// </summary>
        public string RequestToken => HasSession() ? Entity.RequestToken : null;

        /// <summary>
        /// The "rt" token LoginRefresh takes to hand out new tokens.
        /// </summary>
        public string RefreshToken => HasSession() ? Entity.RefreshToken : null;

        /// <summary>
        /// The visitor's cookie preferences (JSON), kept with the session.
        /// </summary>
        public string CookieSettings => HasSession() ? Entity.CookieSettings : null;

        /// <summary>
        /// A row was found for the cookie, but it is past its timeout.
        /// </summary>
        public bool IsExpired => Entity != null && IsExpiredEntity(Entity);

        public const string RequestTokenHeader = "X-Request-Validator";

        public string CookieName => RequestContext.Settings().SessionCookiePrefix + RequestContext.Settings().SessionCookieID;
        #endregion

        public bool HasSession()
        {
            return Entity != null && !IsExpired;
        }

        public bool HasAccount()
        {
            return Account != null;
        }

        /// <summary>
        /// Creates a session (row and cookie) when there is no live one.
        /// </summary>
        public void SetSession()
        {
            if (HasSession())
                return;

            var now = DateTime.Now;
            Entity = new SessionEntity
            {
                SessionKey = NewKey(),
                RequestToken = NewKey(),
                RefreshToken = NewKey(),
                FkDomain = RequestContext.Domain?.Id,
                UserAgent = Limit(HttpContext?.Request.Headers.UserAgent.ToString(), SessionFields.UserAgent.Length),
                IpV4Int = IpV4Int(),
                DateCreated = now,
                DateModified = now
            };
            SessionAccount = null;
            RequestContext.Account = null;
            Save();
            WriteCookie();
        }

        /// <summary>
        /// Signs the account in on this session. The session gets a new key and new tokens, so a
        /// key known before the sign-in is of no use after it.
        /// </summary>
        public void AttachAccount(iAccountModel account)
        {
            SetSession();
            Entity.SessionKey = NewKey();
            RenewTokens();
            SetAccount(account);
            WriteCookie();
        }

        /// <summary>
        /// Continues this session as the given account (tokens stay the same).
        /// </summary>
        public void ImpersonateAccount(iAccountModel account)
        {
            SetSession();
            SetAccount(account);
        }

        /// <summary>
        /// Sign-out: deletes the row and the cookie.
        /// </summary>
        public void Destroy()
        {
            if (Entity != null)
            {
                using (var entityHelper = EntityHelper.Create())
                {
                    entityHelper.DeleteEntities<SessionEntity>(SessionFields.Id == Entity.Id);
                }
            }
            Entity = null;
            SessionAccount = null;
            RequestContext.Account = null;
            HttpContext?.Response.Cookies.Delete(CookieName, new CookieOptions { Path = "/" });
        }

        /// <summary>
        /// Moves the expiry on: the session counts from now again.
        /// </summary>
        public void Update()
        {
            if (!HasSession())
                return;

            Entity.DateModified = DateTime.Now;
            using (var entityHelper = EntityHelper.Create())
            {
                entityHelper.UpdateDirect(new SessionEntity { DateModified = Entity.DateModified }, SessionFields.Id == Entity.Id);
            }
        }

        /// <summary>
        /// Throws SessionExpiredException when the row of a signed-in account has expired, after
        /// putting a SessionExpiredRestoreActivity in the request storage for the answer to save.
        /// </summary>
        public void ValidateNotExpired()
        {
            if (!IsExpired || Entity.FkAccount == null)
                return;

            RequestContext.Storage(new SessionExpiredRestoreActivity
            {
                FkSession = Entity.Id,
                FkAccount = Entity.FkAccount,
                Random = RandomNumberGenerator.GetInt32(1, int.MaxValue)
            });
            throw new SessionExpiredException();
        }

        /// <summary>
        /// Signs the account in again on the expired row it had (keeping culture and cookie
        /// preferences), or on a new session when this request has another one.
        /// </summary>
        public void Restore(uint? fkSession, iAccountModel account)
        {
            if (Entity != null && Entity.Id == fkSession && IsExpired)
                Entity.DateModified = DateTime.Now;
            AttachAccount(account);
        }

        /// <summary>
        /// New "rv" and "rt" tokens; the previous ones are refused from now on.
        /// </summary>
        public void RenewTokens()
        {
            SetSession();
            Entity.RequestToken = NewKey();
            Entity.RefreshToken = NewKey();
            Entity.DateModified = DateTime.Now;
            Save();
        }

        public void SetCookieSettings(string cookieSettings)
        {
            SetSession();
            Entity.CookieSettings = cookieSettings;
            Save();
        }

        /// <summary>
        /// Uses the culture for this request and stores it (the CultureEntity with that language
        /// code) with the session.
        /// </summary>
        public void SetCulture(AvailableCultures culture)
        {
            var cultureEntity = RequestContext.CultureCache()?.FirstOrDefault(c => c.LanguageCode == culture);
            if (cultureEntity == null)
            {
                // Not a culture of the site: used for this request only.
                RequestContext.SetCulture(culture);
                return;
            }

            SetCulture(new CultureInfo(cultureEntity.Culture), true);
        }

        /// <summary>
        /// Uses the culture for this request; with persist, it is kept with the session too.
        /// </summary>
        public void SetCulture(CultureInfo culture, bool persist)
        {
            if (culture == null)
                return;

            RequestContext.SetCulture(culture);
            if (!persist)
                return;

            var cultureEntity = RequestContext.CultureCache()?.FirstOrDefault(c => string.Equals(c.Culture, culture.Name, StringComparison.OrdinalIgnoreCase));
            SetSession();
            Entity.FkSessionCulture = cultureEntity?.Id;
            Save();
        }

        #region storage

        protected virtual void Load()
        {
            string key = null;
            if (HttpContext?.Request.Cookies.TryGetValue(CookieName, out key) != true || string.IsNullOrEmpty(key) || key.Length > 64)
                return;

            using (var entityHelper = EntityHelper.Create())
            {
                Entity = entityHelper.FetchEntity<SessionEntity>(SessionFields.SessionKey == key);
                if (Entity?.FkAccount != null && !IsExpired)
                {
                    SessionAccount = RequestContext.GetService<CmsAccountHelper>()?.GetAccount(entityHelper, Entity.FkAccount.Value);
                    // An inactive account is signed out.
                    if (SessionAccount?.IsActive != true)
                        SessionAccount = null;
                }
            }
            RequestContext.Account = Account;
        }

        protected virtual void SetAccount(iAccountModel account)
        {
            Entity.FkAccount = account?.Id;
            Entity.DateModified = DateTime.Now;
            Save();
            SessionAccount = account;
            RequestContext.Account = account;
        }

        protected virtual void Save()
        {
            using (var entityHelper = EntityHelper.Create())
            {
                Entity.Save(entityHelper);
            }
        }

        protected virtual void WriteCookie()
        {
            if (HttpContext == null || HttpContext.Response.HasStarted)
                return;

            HttpContext.Response.Cookies.Append(CookieName, Entity.SessionKey, new CookieOptions
            {
                HttpOnly = true,
                Secure = HttpContext.Request.IsHttps,
                SameSite = SameSiteMode.Lax,
                Path = "/",
                IsEssential = true
            });
        }

        protected virtual bool IsExpiredEntity(SessionEntity entity)
        {
            var timeout = RequestContext.Settings().SessionTimeout ?? 28800;
            return (entity.DateModified ?? entity.DateCreated ?? DateTime.MinValue).AddSeconds(timeout) <= DateTime.Now;
        }

        protected virtual int? IpV4Int()
        {
            var ip = HttpContext?.Connection.RemoteIpAddress;
            if (ip == null)
                return null;
            if (ip.IsIPv4MappedToIPv6)
                ip = ip.MapToIPv4();
            if (ip.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
                return null;
            return BitConverter.ToInt32(ip.GetAddressBytes(), 0);
        }

        protected static string NewKey()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
        }

        protected static string Limit(string value, int length)
        {
            return value != null && value.Length > length ? value.Substring(0, length) : value;
        }
        #endregion
    }
}
