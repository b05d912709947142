// Stand-in for the pendant SDK's controller access (DRAVEVIO.Robotics.Dcl). This machine is the
// controller: its paths are this machine's paths, and "ctrl:" in front of one names the
// controller's file system and is stripped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace DRAVEVIO.Robotics.Dcl
{
    public enum StorageDeviceType
    {
        Memory
    }

    public class StorageDeviceInfo
    {
        public StorageDeviceInfo(StorageDeviceType type, string name)
        {
            Type = type;
            Name = name;
        }

        public StorageDeviceType Type { get; }
        public string Name { get; }
    }

    public class Controller : IDisposable
    {
        private const int Successful = 294912;
        private const int InProgress = 294914;
        private const int NotReady = -1073414146;
        private const int InvalidPath = -1073478139;

        public delegate void SystemDiagnosticsEventHandler(object sender, SystemDiagnosticsEventArgs e);

        public class SystemDiagnosticsEventArgs : EventArgs
        {
            public SystemDiagnosticsEventArgs(int status)
            {
                Status = status;
            }

            public int Status { get; }
        }

        public event SystemDiagnosticsEventHandler SystemDiagnosticsFinished;

        /// <summary>
        /// How long a save takes, in milliseconds; at 0 it is done within SaveDiagnosticsInfo.
        /// </summary>
        public static int SaveTime { get; set; } = 500;

        /// <summary>
        /// The controller's one storage device: its memory, this machine's temp folder.
        /// </summary>
        public List<StorageDeviceInfo> GetStorageDevices()
        {
            return new List<StorageDeviceInfo> { new StorageDeviceInfo(StorageDeviceType.Memory, Path.GetTempPath().TrimEnd('/')) };
        }

        /// <summary>
        /// Checks the path's device (its first folder) and folder, then writes the diagnostics
        /// file, on a background thread unless SaveTime is 0, and reports the status through
        /// SystemDiagnosticsFinished.
        /// </summary>
        public void SaveDiagnosticsInfo(string path)
        {
            string file = FileSystem.LocalPath(path);
            if (!Directory.Exists("/" + file.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)[0]))
            {
                throw new GeneralException("Storage device not ready: " + path, NotReady);
            }
            if (!Directory.Exists(Path.GetDirectoryName(file)))
            {
                throw new GeneralException("Invalid path: " + path, InvalidPath);
            }
            ThreadStart save = () =>
            {
                Thread.Sleep(SaveTime);
                Report(InProgress);
                int status = Successful;
                try
                {
                    File.WriteAllText(file, DiagnosticsText());
                }
                catch (Exception)
                {
                    status = NotReady;
                }
                Report(status);
            };
            if (SaveTime == 0)
            {
                save();
            }
            else
            {
                new Thread(save) { IsBackground = true }.Start();
            }
        }

        private void Report(int status)
        {
            SystemDiagnosticsFinished?.Invoke(this, new SystemDiagnosticsEventArgs(status));
        }

        private string DiagnosticsText()
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("Time: " + DateTime.Now.ToString("o"));
            text.AppendLine("Machine: " + Environment.MachineName);
            text.AppendLine("User: " + Environment.UserName);
            text.AppendLine("OS: " + Environment.OSVersion);
            text.AppendLine("Runtime: " + Environment.Version);
            foreach (StorageDeviceInfo device in GetStorageDevices())
            {
                text.AppendLine("Storage device: " + device.Type + " " + device.Name);
            }
            foreach (DictionaryEntry variable in Environment.GetEnvironmentVariables())
            {
                text.AppendLine(variable.Key + "=" + variable.Value);
            }
            return text.ToString();
        }

        /// <summary>
        /// A disposed controller reports nothing more.
        /// </summary>
        public void Dispose()
        {
            SystemDiagnosticsFinished = null;
        }
    }

    public class FileSystem : IDisposable
    {
        public string CurrentDirectory { get; set; } = Directory.GetCurrentDirectory();

        /// <summary>
        /// This machine's variable; TEMP, where it is unset, is this machine's temp folder.
        /// </summary>
        public string GetEnvironmentVariable(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return value == null && name == "TEMP" ? Path.GetTempPath() : value;
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(LocalPath(path));
        }

        public bool FileExists(string path)
        {
            return File.Exists(LocalPath(path));
        }

        public void RemoveFile(string path)
        {
            File.Delete(LocalPath(path));
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(LocalPath(path));
        }

        /// <summary>
        /// Removes the folder with what is in it.
        /// </summary>
        public void RemoveDirectory(string path)
        {
            Directory.Delete(LocalPath(path), true);
        }

        /// <summary>
        /// Copies the file; fails where the destination exists.
        /// </summary>
        public void CopyFile(string source, string destination)
        {
            File.Copy(LocalPath(source), LocalPath(destination));
        }

        public void Dispose()
        {
        }

        internal static string LocalPath(string path)
        {
            return path.StartsWith("ctrl:") ? path.Substring("ctrl:".Length) : path;
        }
    }
}
