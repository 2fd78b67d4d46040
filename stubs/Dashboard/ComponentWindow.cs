// Stand-in for the Dashboard host program: the window that holds one component, titled from its ComponentTitle,
// with a menu item that switches the mode. Closing the window disposes the component.
using System;
using System.Windows.Forms;
using STOPNetwork.Dashboard.Components;
using STOPNetwork.Dashboard.Components.Attributes;

namespace STOPNetwork.Dashboard
{
    public class ComponentWindow : Form
    {
        public ComponentWindow(ComponentControl component)
        {
            ComponentTitleAttribute title = (ComponentTitleAttribute)Attribute.GetCustomAttribute(component.GetType(), typeof(ComponentTitleAttribute));
            MenuItem fullMode = new MenuItem("&Full Mode");

            fullMode.Click += delegate
            {
                fullMode.Checked = !fullMode.Checked;
                component.SwitchMode(fullMode.Checked ? DBMode.Full : DBMode.Normal);
            };

            this.Text = title == null ? component.GetType().Name : title.Title;
            this.Menu = new MainMenu(new MenuItem[] { new MenuItem("&View", new MenuItem[] { fullMode }) });
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.ClientSize = component.Size;
            this.Controls.Add(component);
            component.SizeChanged += delegate { this.ClientSize = component.Size; };
        }
    }
}
