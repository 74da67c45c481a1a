/*
 * Carries the HTML string shown in a node preview.
 */
namespace QuaraNo.Cms.Portal.Nodes;

public class NodeHtmlPreviewModel {

  public string? Html { get; set; }

}
