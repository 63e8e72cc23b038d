// Stand-in for the framework's System.IO.DriveInfo, compiled into OBMEVAN.Access and
// OBMEVAN.MachinesManager when not building on Windows (it shadows the real type there, warning
// CS0436). Mono on Linux never reports a removable drive, so this reports every existing folder
// named in the environment variable REMOVABLE_DRIVES (':'-separated) as a removable drive whose
// Name ends in '/', followed by the machine's own drives as the real DriveInfo reports them. A
// folder's sizes are those of the real drive that holds it. Only the members the project calls
// are here.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace System.IO
{
    public sealed class DriveInfo
    {
        // The framework's DriveInfo; inside this assembly the name System.IO.DriveInfo means this class.
        private static readonly Type RealType = typeof(object).Assembly.GetType("System.IO.DriveInfo", true);

        private readonly object real;    // the real drive, or for a folder the real drive holding it
        private readonly string folder;  // the folder's full path ending in '/', null for a real drive

        private DriveInfo(object real, string folder)
        {
            this.real = real;
            this.folder = folder;
        }

        public static DriveInfo[] GetDrives()
        {
            Array realDrives = (Array)Invoke(RealType.GetMethod("GetDrives"), null);
            List<DriveInfo> drives = new List<DriveInfo>();
            string setting = Environment.GetEnvironmentVariable("REMOVABLE_DRIVES");
            if (!string.IsNullOrEmpty(setting))
            {
                foreach (string entry in setting.Split(':'))
                {
                    if (entry.Length == 0 || !Directory.Exists(entry))
                    {
                        continue;
                    }
                    string path = Path.GetFullPath(entry);
                    if (path[path.Length - 1] != Path.DirectorySeparatorChar)
                    {
                        path += Path.DirectorySeparatorChar;
                    }
                    drives.Add(new DriveInfo(Holder(realDrives, path), path));
                }
            }
            foreach (object drive in realDrives)
            {
                drives.Add(new DriveInfo(drive, null));
            }
            return drives.ToArray();
        }

        public string Name
        {
            get { return folder ?? (string)Get("Name"); }
        }

        public DriveType DriveType
        {
            get { return folder != null ? DriveType.Removable : (DriveType)Get("DriveType"); }
        }

        public DirectoryInfo RootDirectory
        {
            get { return folder != null ? new DirectoryInfo(folder) : (DirectoryInfo)Get("RootDirectory"); }
        }

        public long TotalSize
        {
            get { return (long)Get("TotalSize"); }
        }

        public long TotalFreeSpace
        {
            get { return (long)Get("TotalFreeSpace"); }
        }

        // The real drive with the longest mount path that contains the folder.
        private static object Holder(Array realDrives, string path)
        {
            object best = null;
            int bestLength = -1;
            foreach (object drive in realDrives)
            {
                string root = (string)RealType.GetProperty("Name").GetValue(drive, null);
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    root += Path.DirectorySeparatorChar;
                }
                if (root.Length > bestLength && path.StartsWith(root, StringComparison.Ordinal))
                {
                    best = drive;
                    bestLength = root.Length;
                }
            }
            return best ?? Activator.CreateInstance(RealType, Path.GetPathRoot(path));
        }

        private object Get(string property)
        {
            return Invoke(RealType.GetProperty(property).GetGetMethod(), real);
        }

        // Calls through reflection and rethrows what the real DriveInfo threw.
        private static object Invoke(MethodInfo method, object target)
        {
            try
            {
                return method.Invoke(target, null);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
