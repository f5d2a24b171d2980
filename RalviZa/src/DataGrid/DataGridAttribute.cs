/*
 * Attributes that mark grid-row properties: a column header with an optional position, a checkbox
 * whose enabled state binds to another property, a button label and header, and the event name a
 * button raises.
 */
namespace RalviZa.DataGrid
{
    using System;

    public class DataGridAttribute : Attribute
    {
        public DataGridAttribute(string name, int displayIndex)
        {
            Name = name;
            DisplayIndex = displayIndex;
        }

        /// <summary>
        /// DisplayIndex stays null, so no position is given; AoCustNo uses this form.
        /// </summary>
        public DataGridAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public int? DisplayIndex { get; set; }
    }

    public class CheckBoxAttribute : Attribute
    {
        /// <summary>
        /// Holds a property name, passed as nameof(AllowToUpload) in BaseListViewItem.
        /// </summary>
        public CheckBoxAttribute(string enabledBinding)
        {
            EnabledBinding = enabledBinding;
        }

        public string EnabledBinding { get; set; }
    }

    public class DataGridButtonAttribute : Attribute
    {
        public DataGridButtonAttribute(string label, string header)
        {
            Label = label;
            Header = header;
        }

        public string Label { get; }
        public string Header { get; }
    }
    public class DataGridButtonEventAttribute : Attribute
    {
        public DataGridButtonEventAttribute(string eventName)
        {
            EventName = eventName;
        }

        public string EventName { get; }
    }
}
