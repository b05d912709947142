// Stand-in for the pendant shell's plug-in contract (DRAVEVIO.Robotics.Taf.Base): the attributes
// that the shell reads off a control panel, and the setup that it calls.
using System;

namespace DRAVEVIO.Robotics.Taf.Base
{
    public enum TacContainerType
    {
        Tool
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TacAttribute : Attribute
    {
        public TacAttribute(TacContainerType containerType)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TacControlPanelInfoAttribute : Attribute
    {
        public TacControlPanelInfoAttribute(string textKey, string commentKey, string assemblyFile, string className)
        {
            TextKey = textKey;
            ClassName = className;
        }

        public string TextKey { get; }
        public string ClassName { get; }
        public string ImagePath { get; set; }
        public bool EnabledInSysFail { get; set; }
    }

    public interface ITacSetup
    {
        bool Install(object tafSite, object initData);
        void Uninstall();
    }
}
