// Stand-in for the Dashboard host program: makes the component prefs folder and shows each component
// of the assemblies named on the command line in a window of its own.
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using STOPNetwork.Dashboard.Components;

namespace STOPNetwork.Dashboard
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            ApplicationContext context = new ApplicationContext();
            int open = 0;

            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.Combine("Dashboard", "ComponentPrefs")));

            foreach (string path in args)
            {
                foreach (Type type in Assembly.LoadFrom(path).GetTypes())
                {
                    if (type.IsSubclassOf(typeof(ComponentControl)) && !type.IsAbstract)
                    {
                        ComponentWindow window = new ComponentWindow((ComponentControl)Activator.CreateInstance(type));
                        window.FormClosed += delegate { if (--open == 0) { context.ExitThread(); } };
                        open++;
                        window.Show();
                    }
                }
            }

            if (open != 0)
            {
                Application.Run(context);
            }
        }
    }
}
