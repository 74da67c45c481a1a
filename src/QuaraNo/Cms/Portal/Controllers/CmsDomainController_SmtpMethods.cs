/*
 * Edits a domain's list of SMTP profiles. FormDomainSmtp renders the form, either from a posted
 * model or from the domain's stored profiles. DomainSmtpSave treats each posted entry as a
 * removal, an update or an addition, and inserts a DomainFact for each change before storing the
 * domain definition. It then calls DomainSmtpModelGet, which loads the domain again and returns
 * the profiles as one packed string. Facts hold profiles serialized by SerializeForFact, which
 * leaves out the password.
 */
using System.Linq;
using System.Text;
using QuaraNo.Cms.Portal.Domain;
using QuaraNo.Cms.Portal.Facts;
using QuaraNo.Common.Extensions;
using QuaraNo.Common.Mail;
using QuaraNo.Orm;

namespace QuaraNo.Cms.Portal.Controllers;

public partial class CmsDomainController {
    /// <summary>
    /// A posted model is shown again exactly as given, and the domain is not loaded.
    /// </summary>
    public ActionResult FormDomainSmtp(int id, DomainSmtpModel? form) {
        if (form is not null) {
            return PartialView("Forms/DomainSmtp", form);
        }

        var dm = RequestContext.LoadDomain(id);
        var model = new DomainSmtpModel {
            Domain = id,

            Smtp = [.. dm.SmtpProfiles]
        };

        return PartialView("Forms/DomainSmtp", model);
    }

    /// <summary>
    /// Change the Smtp settings of the domain.
    /// </summary>
    /// <returns>a jsonResult with the model data</returns>
    public ActionResult DomainSmtpSave(DomainSmtpModel model) {
        var dm = RequestContext.LoadDomain(model.Domain);

        // Manage the E-Mail servers
        foreach (var cmod in model.Smtp) {
            // An entry that has a blank hostname and is not flagged deleted is skipped, so an
            // empty form row neither adds nor changes a profile.
            if (cmod.Deleted == true || !string.IsNullOrWhiteSpace(cmod.Hostname)) {
                var current = dm.SmtpProfiles.FirstOrDefault(m => m.ID == cmod.ID);

                // Remove
                if (cmod.Deleted == true) {
                    // Deleting an ID that the domain doesn't hold is ignored, and no fact is
                    // written.
                    if (current is null) { continue; }

                    RequestContext.ExEnvironment()
                                    .Insert(new DomainFact(dm.ID) {
                                        Text = "Smtp Server '" + (current.Hostname) + "' removed",
                                        OldValue = SerializeForFact(current)
                                    });

                    dm.SmtpProfiles.Remove(current);

                    // When the removed profile was the default, any other profile already marked
                    // default is kept as is. Otherwise the first remaining profile becomes
                    // default, and with none left the domain has no default.
                    if (current.Default) {
                        var replacement = dm.SmtpProfiles.FirstOrDefault(m => m.Default);

                        if (replacement is null) {
                            replacement = dm.SmtpProfiles.FirstOrDefault();

                            if (replacement is not null) {
                                replacement.Default = true;
                            }
                        }
                    }

                    continue;
                }

                // Update
                if (current is not null) {
                    RequestContext.ExEnvironment()
                                    .Insert(new DomainFact(dm.ID) {
                                        Text = "Smtp Server '" + (cmod.Hostname) + "' changed",
                                        OldValue = SerializeForFact(current),
                                        NewValue = SerializeForFact(cmod)
                                    });

                    // Update
                    current.Hostname = cmod.Hostname;
                    // Every field, Pass included, is overwritten with the posted value, even when
                    // that value is empty.
                    current.Port = cmod.Port;
                    current.Ssl = cmod.Ssl;
                    current.User = cmod.User;
                    current.Pass = cmod.Pass;
                    // Default is taken as posted without changing the other profiles, so several
                    // profiles, or none, can end up marked default.
                    current.Default = cmod.Default;

                    continue;
                }

                // Add
                var profile = new SmtpProfile(cmod.ID > 0 ? cmod.ID : -1) {
                    Hostname = cmod.Hostname,
                    Port = cmod.Port,
                    User = cmod.User,
                    Pass = cmod.Pass,
                    Ssl = cmod.Ssl,
                    Default = cmod.Default
                };

                RequestContext.ExEnvironment()
                                .Insert(new DomainFact(dm.ID) {
                                    Text = "SmtpServer '" + (cmod.Hostname) + "' added",
                                    NewValue = SerializeForFact(profile)
                                });

                dm.SmtpProfiles.Add(profile);
            }
        }

        // Profile changes are stored only here, after all the facts for this request have been
        // inserted.
        dm.StoreDefinition();

        return DomainSmtpModelGet(model);
    }

    public ActionResult DomainSmtpModelGet(DomainSmtpModel model) {
        var dm = RequestContext.LoadDomain(model.Domain);

        StringBuilder sb = new();

        foreach (var profile in dm.SmtpProfiles) {
            // Profiles are joined by ';' and fields by ':'. For example, ID 3, host h, port 25,
            // user u and default give "3:h:25:u::1".
            if (sb.Length > 0) { sb.Append(';'); }

            sb.Append(profile.ID);
            sb.Append(':');
            sb.Append(profile.Hostname);
            sb.Append(':');
            sb.Append(profile.Port);
            sb.Append(':');
            sb.Append(profile.User);
            // The password is never sent back; its field stays empty.
            sb.Append(':');
            sb.Append(':');
            // The last field is '1' for the default profile and '0' for any other.
            sb.Append(profile.Default ? '1' : '0');
        }

        return GetJsonObjectResult(new {
            Smtp = sb.ToString()
        });
    }

    /// <summary>
    /// The profile as kept in a domain fact, without its password.
    /// </summary>
    private static string SerializeForFact(SmtpProfile profile) {
        // Only these six fields are written, so Pass never appears in a fact.
        return JsonModelHelper.Serialize(new { profile.ID, profile.Hostname, profile.Port, profile.Ssl, profile.User, profile.Default });
    }
}
