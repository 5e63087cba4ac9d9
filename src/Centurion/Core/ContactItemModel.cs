/*
 * Holds one contact's name, job title, phone and email as strings and converts between that shape
 * and dictionaries or dynamic objects. Callers build it from typed values, from a string
 * dictionary keyed by the property names, or from any object with matching members. They turn it
 * back into an object dictionary with the same four keys.
 */
using System.Collections.Generic;

namespace Centurion_v1._0.Centurion.Core
{
    public class ContactItemModel
    {
        public string Name { get; set; }
        public string JobTitle { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }

        public ContactItemModel()
        {
            Name = string.Empty;
            JobTitle = string.Empty;
            Phone = string.Empty;
            Email = string.Empty;
        }

        public ContactItemModel(string name, string jobTitle, string phone, string email)
        {
            Name = name;
            JobTitle = jobTitle;
            Phone = phone;
            Email = email;
        }

        /// <summary>
        /// Keys must match the property names exactly, including case, and a missing key throws
        /// KeyNotFoundException.
        /// </summary>
        public ContactItemModel(Dictionary<string, string> contact)
        {
            Name = contact["Name"];
            JobTitle = contact["JobTitle"];
            Phone = contact["Phone"];
            Email = contact["Email"];
        }

        public ContactItemModel(dynamic values)
        {
            Name = values.Name;
            JobTitle = values.JobTitle;
            Phone = values.Phone;
            Email = values.Email;
        }

        /// <summary>
        /// Reads from the argument, not from this instance.
        /// </summary>
        public Dictionary<string, object> ToObjectDictionary(ContactItemModel contact)
        {
            var dictionary = new Dictionary<string, object>
            {
                ["Name"] = contact.Name,
                ["JobTitle"] = contact.JobTitle,
                ["Phone"] = contact.Phone,
                ["Email"] = contact.Email
            };

            return dictionary;
        }
    }
}
