using QuaraNo.Cms.Account;

namespace QuaraNo.Cms.Session
{
    /// <summary>
    /// A session that can continue as another account.
    /// </summary>
    public interface ISessionImpersonatable
    {
        void ImpersonateAccount(iAccountModel account);
    }
}
