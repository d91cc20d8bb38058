/*
 * Holds one space entry as auto-properties: a type string, a description string and a long
 * capacity.
 */
namespace SyreBex.Model
{
    public class SpaceItemInfo
    {
        private string itemType;
        private string itemDesc;
        private long capacity;

        public string ItemType { get; set; }
        public string ItemDesc { get; set; }
        public long Capacity { get; set; }
    }
}
