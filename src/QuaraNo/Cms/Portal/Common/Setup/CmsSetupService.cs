/*
 * Creates a new site inside one database transaction from a setup form. It makes a Dutch culture,
 * a staging domain with its DNS names, an Admin authorization with two roles, the first account
 * with a password, and a starter layout, view, container node and hello-world article.
 * CmsSetupModel carries the validated form values, and CmsSetupService.Setup writes them through a
 * single EntityHelper. Each record is saved before its Id becomes a foreign key of the next. On
 * success it commits, refreshes the domain cache and returns true; a rejected password returns
 * false before the commit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using QuaraNo.Cms.Account;
using QuaraNo.Cms.Activities;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.Portal.Nodes;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal.Common.Setup
{
    public class CmsSetupModel
    {
        [Required, DomainField(DomainFieldIndex.Name)]
        public string SiteName { get; set; }

        /// <summary>
        /// Domainname is stored as the domain's first DNS row and is compared with the loopback
        /// address in Setup.
        /// </summary>
        [Required, DomainDnsField(DomainDnsFieldIndex.Dns)]
        public string Domainname { get; set; }

        [Required, AccountField(AccountFieldIndex.Name)]
        public string AccountName { get; set; }

        [Required, EmailAddress, AccountField(AccountFieldIndex.Email)]
        public string Email { get; set; }

        [Required, ValidatePasswordLength]
        public string Password { get; set; }
    }

    

    public class CmsSetupService
    {
        /// <summary>
        /// Empty activity type labelled CmsSetup; Setup saves one instance with Progress 100 near
        /// the end of a run.
        /// </summary>
        [ActivityLabelAttribute("CmsSetup")]
        public class CmsSetupActivity : ActivityBase<CmsSetupActivity>
        {

        }

        public bool Setup(CmsRequestContext requestContext, CmsSetupModel model)
        {

            // The helper is disposed when the using block ends, including on the early false
            // return.
            using (EntityHelper helper = EntityHelper.Create())
            {
                // Every following Save goes through this helper, and Commit is only reached at the
                // end of a run whose password is accepted.
                helper.Transaction();

                // Captured once, so all created rows share the same creation and modification
                // time; only the final domain update takes a fresh time.
                DateTime now = DateTime.Now;

                // The culture is fixed to nl-NL whatever the form contains, and the domain
                // references it through FkCulture.
                CultureEntity cultureEntity = new CultureEntity
                {
                    Culture = "nl-NL",
                    Language = "NL",
                    LanguageCode = AvailableCultures.Nl_nl,
                    ModifiedOn = now
                };

                cultureEntity.Save(helper);

                // The site name fills both Name and Description, and the account name becomes the
                // Author.
                DomainEntity domainEntity = new DomainEntity
                {
                    FkCulture = cultureEntity.Id,
                    Description = model.SiteName,
                    Name = model.SiteName,
                    Author = model.AccountName,
                    Role = DomainRole.Staging,
                    DateCreated = now,
                    DateModified = now
                };

                domainEntity.Save(helper);



                DomainDnsEntity domainDnsEntity = new DomainDnsEntity
                {
                    FkDomain = domainEntity.Id,
                    Dns = model.Domainname,
                    DateCreated = now,
                    DateModified = now
                };

                domainDnsEntity.Save(helper);

                if (model.Domainname != "127.0.0.1")
                {
                    new DomainDnsEntity {
                        FkDomain = domainEntity.Id,
                        Dns = "127.0.0.1",
                        DateCreated = now,
                        DateModified = now
                    }.Save(helper);
                }

                // This is the single role-type authorization that the role rows below and the new
                // account both point to.
                AuthorizationEntity authorizationEntity = new AuthorizationEntity
                {
                    Description="Admin",
                    Label = "Admin",
                    FkDomain = domainEntity.Id,
                    AuthorizationType = AuthorizationType.ROLE,
                    DateCreated=now,
                    DateModified=now
                };

                authorizationEntity.Save(helper);



                // The same Admin authorization gets two role rows, LIMITED_ADJUST here and
                // DOMAIN_ADMINISTRATOR below; the variable is reused for the second one.
                DomainAuthorizationRolesEntity domainAuthorizationRole = new DomainAuthorizationRolesEntity
                {
                    FkAuthorization = authorizationEntity.Id,
                    FkDomain = domainEntity.Id,
                    FkRole=(uint)AccountRole.LIMITED_ADJUST,
                    DateCreated = now,
                    DateModified = now
                };
                domainAuthorizationRole.Save(helper);

                domainAuthorizationRole = new DomainAuthorizationRolesEntity
                {
                    FkAuthorization = authorizationEntity.Id,
                    FkDomain = domainEntity.Id,
                    FkRole = (uint)AccountRole.DOMAIN_ADMINISTRATOR,
                    DateCreated = now,
                    DateModified = now
                };
                domainAuthorizationRole.Save(helper);

                CmsAccountHelper accountHelper = requestContext.GetService<CmsAccountHelper>();

                // Gives the new active internal account one domain entry holding the Admin
                // authorization, and returns its key as fkAccount.
                uint fkAccount = accountHelper.SaveAccountDetails(helper, requestContext, new SimpleAccountModel
                {
                    Name = model.AccountName,
                    Email = model.Email,
                    IsActive = true,
                    Origin = eAccountOrigin.INTERNAL,
                    Domains = new List<CmsAccountDomain> {
                        new CmsAccountDomain {
                            FkDomain = domainEntity.Id,
                            Authorizations = new List<CmsAccountDomainAuthentication> {
                                new CmsAccountDomainAuthentication
                                {
                                     Id=authorizationEntity.Id
                                }
                            }
                        }
                    }
                });

                // The account is reloaded as a CmsAccountModel because SetPassword and
                // AttachAccount take that type.
                CmsAccountModel account = accountHelper.GetAccount(helper, fkAccount);

                // A false result leaves the method before the activity, the nodes and Commit, so
                // the caller only sees false.
                if (accountHelper.SetPassword(helper, account, model.Password) == false)
                    return false;

                // The account is attached to the session before the activity and node saves, which
                // receive this requestContext.
                requestContext.Session.AttachAccount(account);

                CmsSetupActivity activity=new CmsSetupActivity();
                activity.Progress = 100;
                activity.Save(helper, requestContext);

                NodeHelper nodeHelper = requestContext.GetService<NodeHelper>();

                // view + layout
                NodeDefinedViewModel viewLayout = nodeHelper.ViewSave(helper, requestContext, new NodeDefinedViewModel
                {
                    FkDomain = domainEntity.Id,
                    Description = "CMS Layout",
                    ViewPath = "~/Portal/Views/Cms/Layout/CmsLayout.cshtml",
                    ViewType = eNodeViewType.Layout
                });

                // The layout and view both belong to the new domain, and their Ids feed the
                // default profile of the container node.
                NodeDefinedViewModel viewDefault = nodeHelper.ViewSave(helper, requestContext, new NodeDefinedViewModel
                {
                    FkDomain = domainEntity.Id,
                    Description = "Node view",
                    ViewPath = "~/Portal/Views/CmsViewNodes/Node.cshtml",
                    ViewType = eNodeViewType.View
                });

                // empty container node
                uint fkDefaultProfile = nodeHelper.SaveNode(helper, requestContext, new NodeModel
                {
                    Description = "Default profile",
                    ContentType = eNodeContentType.NONE,
                    State = eNodeState.CHECKED_IN,
                    Profiles = new List<NodeProfileModel> {
                            new NodeProfileModel
                            {
                                // This profile binds the container node to the new domain, the
                                // layout and the view.
                                Description="Default",
                                FkDomain=domainEntity.Id,
                                FkLayout=viewLayout.Id,
                                FkView=viewDefault.Id
                            }
                        }
                }, CmsAuthorizationRoles.Administrator);

                // content node
                uint fkDefaultArticle = nodeHelper.SaveNode(helper, requestContext, new NodeModel
                {
                    Description = "Default profile",
                    ContentType = eNodeContentType.ARTICLES_HTML,
                    State = eNodeState.CHECKED_IN,
                    Title = "Hello",
                    Article = "Hello world!",
                    Prio = 1,
                    PkId = fkDefaultProfile,
                    Url= "hello-world"
                }, CmsAuthorizationRoles.Administrator);

                // The article node is saved under the container node, and its key becomes the
                // domain's default node.
                domainEntity.FkNodeDefault = fkDefaultArticle;

                // The domain is written a second time only if the changed FkNodeDefault leaves it
                // dirty.
                if (domainEntity.IsDirty)
                {
                    domainEntity.DateModified = DateTime.Now;
                    domainEntity.Save(helper);
                }

                helper.Commit();

                // After the commit, the cached DomainEntity collection is forced to update so
                // later lookups include the new domain.
                requestContext.GetService<EntityCollectionCache<DomainEntity>>().ForceUpdate();

                return true;
            }
        }
    }
}
