// Stand-in for the pendant SDK's resource manager (DRAVEVIO.Robotics.Tps.Resources): texts from
// the *.texts files beside the program, KEY=text a line, and images from the files there.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace DRAVEVIO.Robotics.Tps.Resources
{
    public class TpsResourceManager
    {
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        public TpsResourceManager()
        {
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.texts"))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    int equals = line.IndexOf('=');
                    if (equals > 0)
                    {
                        _texts[line.Substring(0, equals)] = line.Substring(equals + 1);
                    }
                }
            }
        }

        public string GetString(string key)
        {
            return _texts[key];
        }

        public Image GetImage(string fileName)
        {
            return Image.FromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName));
        }
    }
}
