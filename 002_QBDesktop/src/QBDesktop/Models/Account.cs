/*
 * Mutable account record of string ID, name and type, none checked.
 */
namespace QBDesktop.Models
{
    public class Account
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
