/*
 * View-side model that adds nothing beyond the fields of LogDataModel.
 */
using System.ComponentModel.DataAnnotations;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Portal.Common;
using QuaraNo.Common;

namespace QuaraNo.Cms.Portal.Logging;

public class LogDataViewModel : LogDataModel
{
}
