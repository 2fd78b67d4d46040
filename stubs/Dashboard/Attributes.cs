// Stand-in for the Dashboard host program: the attributes a component class carries.
using System;

namespace STOPNetwork.Dashboard.Components.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ComponentTitleAttribute : Attribute
    {
        private string title;

        public ComponentTitleAttribute(string title) { this.title = title; }

        public string Title { get { return this.title; } }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ComponentIconAttribute : Attribute
    {
        // The icon's resource name; this stand-in shows no icon.
        public ComponentIconAttribute(string icon) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class InitialHeightAttribute : Attribute
    {
        private int height;

        public InitialHeightAttribute(int height) { this.height = height; }

        public int Height { get { return this.height; } }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class HasPrefsAttribute : Attribute
    {
    }
}
