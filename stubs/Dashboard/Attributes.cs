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
        private string icon;

        public ComponentIconAttribute(string icon) { this.icon = icon; }

        public string Icon { get { return this.icon; } }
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
