// Does the pendant shell's part: loads the control panel from beside this program, creates the
// class that its TacControlPanelInfoAttribute names, installs it, shows it in a window of the
// pendant's size, and uninstalls it when it closes.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.Tps.Resources;

static class Program
{
    [STAThread]
    static void Main()
    {
        Assembly assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TpsControlPanelSysDiag.dll"));
        TacControlPanelInfoAttribute info = assembly.GetTypes()
            .Select(type => (TacControlPanelInfoAttribute)Attribute.GetCustomAttribute(type, typeof(TacControlPanelInfoAttribute)))
            .First(attribute => attribute != null);
        Control panel = (Control)assembly.CreateInstance(info.ClassName);
        ITacSetup setup = (ITacSetup)panel;
        setup.Install(null, null);
        Form window = new Form { ClientSize = new Size(640, 480), Text = new TpsResourceManager().GetString(info.TextKey) };
        panel.Dock = DockStyle.Fill;
        window.Controls.Add(panel);
        Application.Run(window);
        setup.Uninstall();
    }
}
