using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.TrackMutations
{
    /// <summary>
    /// Records changes of TEntity in the mutation table; a subclass that is registered with the
    /// MutationHandlerContainer also handles them.
    /// </summary>
    public class DefaultMutationHandler<TEntity> : IMutationHandler
        where TEntity : EntityBase
    {
        public readonly MutationLoggerHelper MutationLoggerHelper;
        public readonly IServiceScopeFactory ServiceScopeFactory;

        public DefaultMutationHandler(MutationLoggerHelper loggerHelper, IServiceScopeFactory serviceScopeFactory)
        {
            MutationLoggerHelper = loggerHelper;
            ServiceScopeFactory = serviceScopeFactory;
        }

        public virtual uint FkSource => MutationLoggerHelper.GetSource(typeof(TEntity));

        /// <summary>
        /// Writes the mutation through the caller's helper, so it commits with the change itself.
        /// </summary>
        public virtual void AddMutation(CmsRequestContext requestContext, EntityHelper entityHelper, uint id, TypeOfMutation typeOfMutation)
        {
            MutationLoggerHelper.AddMutation(requestContext, entityHelper, FkSource, id, typeOfMutation);
        }

        public virtual bool HandleMutation(CmsRequestContext requestContext, TrackMutationModel mutation)
        {
            return false;
        }

        public virtual bool RecreateFull(CmsRequestContext requestContext)
        {
            return false;
        }
    }
}
