// Stand-in for the Dashboard host program: the base class of a sidebar component, with the members Searcher uses.
using System;
using System.Drawing;
using System.Windows.Forms;
using STOPNetwork.Dashboard.Components.Attributes;

namespace STOPNetwork.Dashboard.Components
{
    public enum DBMode
    {
        Normal,
        Full
    }

    public class ComponentControl : UserControl
    {
        protected ContextMenu thisComponentMenu;

        public ComponentControl()
        {
            InitialHeightAttribute initialHeight = (InitialHeightAttribute)Attribute.GetCustomAttribute(this.GetType(), typeof(InitialHeightAttribute));

            this.Size = new Size(160, initialHeight == null ? 24 : initialHeight.Height);
            this.CreateComponentMenu();
            this.ContextMenu = this.thisComponentMenu;
        }

        public string BrowserLocation
        {
            get { return Environment.GetEnvironmentVariable("BROWSER") ?? "xdg-open"; }
        }

        public virtual void CreateComponentMenu()
        {
            this.thisComponentMenu = new ContextMenu();

            if (Attribute.IsDefined(this.GetType(), typeof(HasPrefsAttribute)))
            {
                this.thisComponentMenu.MenuItems.Add("Preferences...", delegate { this.ShowPreferences(); });
            }
        }

        public virtual void ShowPreferences()
        {
        }

        public virtual void SwitchMode(DBMode mode)
        {
        }

        public void ResizeComponentTo(int height)
        {
            this.Height = height;
        }

        public void ResizeComponentToNoAnim(int height)
        {
            this.Height = height;
        }

        public void HaltAutoHide()
        {
        }

        public void ResumeAutoHide()
        {
        }

        // A form's location beside the component, on its right.
        public Point CalculateFormLocation(int width, int height)
        {
            Rectangle bounds = this.RectangleToScreen(this.ClientRectangle);

            return new Point(bounds.Right, bounds.Top);
        }
    }
}
