/*
 * Plain row for a backup list; Size is kept as text.
 */
namespace SyreBex.Model
{
    public class BackUpModel
    {
        public string ModelName { get; set; }
        public string Size { get; set; }
        public string DeviceId { get; set; }
    }
}
