/*
 * Defines two attributes: one carrying a display name string set at construction, and one marker
 * with no data.
 */
using System;

namespace Admin.Models
{
    public class DataGridNameAttribute : Attribute
    {
        public string Name { get; }
        public DataGridNameAttribute(string name)
        {
            Name = name;
        }
    }

    public class DataGridEditable : Attribute
    {
    }
}
