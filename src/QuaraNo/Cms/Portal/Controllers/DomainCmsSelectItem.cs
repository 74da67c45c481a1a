using QuaraNo.Cms.Html;

namespace QuaraNo.Cms.Portal.Controllers;

/// <summary>
/// CMS select item for domain selection results.
/// Extends CmsSelectItem with an optional foreign key to the selected domain.
/// </summary>
public class DomainCmsSelectItem : CmsSelectItem
{

    #region Properties

    /// <summary>
    /// Gets or sets the foreign key to the selected domain.
    /// </summary>
    public uint? FkDomain { get; set; }

    #endregion Properties

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the DomainCmsSelectItem class.
    /// </summary>
    public DomainCmsSelectItem()
        : base()
    { }

    #endregion Constructors

}
