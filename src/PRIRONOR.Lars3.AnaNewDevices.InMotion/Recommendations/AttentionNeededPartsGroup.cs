/*
 * Serializes as an AttentionNeededParts XML root whose Items each map to a Part element;
 * AddItem_Get appends a new blank item and returns it for filling.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Recommendations {
  [XmlRoot("AttentionNeededParts")]
  public class AttentionNeededPartsGroup {
    [XmlElement("Part")]
    public ObservableCollection<AttentionNeededPartsItem> Items { get; set; }
    public AttentionNeededPartsItem AddItem_Get() {
      var item = new AttentionNeededPartsItem();
      Items.Add(item);
      return item;
    }
    public const int MaxItems = 20;
  }
}
