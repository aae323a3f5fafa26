/*
 * Mutable contact record holding only a string ID and name.
 */
namespace QBDesktop.Models
{
    public class Contact
    {
        public string ID { get; set; }
        public string Name { get; set; }
    }
}
