/*
 * Reads and writes settings and per-component enable flags under one fixed key in the
 * local-machine registry, and declares shared constants, enums and COM interfaces for querying
 * system information. Each RegistryUtil method opens its own base key and disposes it before
 * returning, so no registry handle is shared between calls. All writes funnel into one private
 * Save, which creates the target key when it is absent. Component flags are stored under
 * Components\<id> beneath the root key, one key per id.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


namespace PeltaLix.Engine
{
    public class RegistryUtil
    {
        /// <summary>
        /// Picking the view from the OS bitness makes a 32-bit process on 64-bit Windows read and
        /// write the same keys as a 64-bit one, instead of the redirected WOW6432Node copy.
        /// </summary>
        private static readonly Microsoft.Win32.RegistryView View = Environment.Is64BitOperatingSystem ? Microsoft.Win32.RegistryView.Registry64 : Microsoft.Win32.RegistryView.Registry32;
        private const string Enabled = "Enabled";
        private const Microsoft.Win32.RegistryHive Hive = Microsoft.Win32.RegistryHive.LocalMachine;
        /// <summary>
        /// The trailing backslash means Path.Combine adds no separator of its own, so id 5 gives
        /// the root followed by Components\5.
        /// </summary>
        private const string SystemInfoRoot = @"SOFTWARE\Minotec\Minotec SystemInfo\";

        public static void Clean()
        {
            using (var hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Hive, View))
            {
                // Removes the root and every subkey, component flags included. This overload
                // throws ArgumentException when the root does not exist, and it needs write access
                // to the local-machine hive.
                hklm.DeleteSubKeyTree(SystemInfoRoot);
            }
        }

        /// <summary>
        /// Returns false when the root key or the named value is missing.
        /// </summary>
        public static bool Load(string name)
        {
            using (var hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Hive, View))
            {
                using (var key = hklm.OpenSubKey(SystemInfoRoot))
                {
                    if (key != null)
                    {
                        var obj = key.GetValue(name);
                        if (obj != null)
                        {
                            // A flag written by Save(string, bool) is stored as a DWORD and comes
                            // back as an int, so 1 gives true and 0 gives false; a string value
                            // must read "True" or "False", otherwise Convert throws
                            // FormatException.
                            return Convert.ToBoolean(obj);
                        }
                    }
                }
            }
            return false;
        }

        public static bool LoadComponentFlag(int id)
        {
            using (var hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Hive, View))
            {
                var path = Path.Combine(SystemInfoRoot, "Components", id.ToString());
                using (var key = hklm.OpenSubKey(path))
                {
                    if (key != null)
                    {
                        // A missing Enabled value defaults to 1, which counts as enabled. Any
                        // positive DWORD means enabled, so 0 gives false and 5 gives true; a value
                        // of another registry type makes the int cast throw.
                        return ((int)key.GetValue(Enabled, 1)) > 0;
                    }
                }
            }
            return true; //enabled by default
        }

        public static void Save(string name, string value)
        {
            Save(name, value, Microsoft.Win32.RegistryValueKind.String, SystemInfoRoot);
        }

        public static void Save(string name, int value)
        {
            Save(name, value, Microsoft.Win32.RegistryValueKind.DWord, SystemInfoRoot);
        }

        public static void Save(string name, bool value)
        {
            // With the DWord kind, SetValue converts the bool to an integer, storing true as 1 and
            // false as 0, the form Load and LoadComponentFlag read back.
            Save(name, value, Microsoft.Win32.RegistryValueKind.DWord, SystemInfoRoot);
        }

        public static void SaveComponentFlag(int id, bool enabled)
        {
            var path = Path.Combine(SystemInfoRoot, "Components", id.ToString());

            // The flag goes into the component's own key rather than the root, where
            // LoadComponentFlag looks for it.
            Save(Enabled, enabled, Microsoft.Win32.RegistryValueKind.DWord, path);
        }

        private static void Save(string name, object value, Microsoft.Win32.RegistryValueKind kind, string path = SystemInfoRoot)
        {
            using (var hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Hive, View))
            {
                // The key is opened writable because SetValue on a read-only handle would throw.
                using (var key = hklm.OpenSubKey(path, true))
                {
                    if (key == null)
                    {
                        // CreateSubKey creates every missing level of the path, so a first write
                        // for a component builds Components and its id key in one call.
                        using (var rk = hklm.CreateSubKey(path))
                        {
                            rk.SetValue(name, value, kind);
                        }
                    }
                    else
                    {
                        key.SetValue(name, value, kind);
                    }
                }
            }
        }
    }

}

namespace PeltaLix.Constants
{
    internal static class RegistryKeys
    {
        public const string DebuggingFlag = "Debugging";
        public const string RedirectFlag = "RedirectOutput";
    }

    public enum LogLevel
    {
        /// <summary>
        /// Later members count up from 0, so Warning is 1 and Error is 2.
        /// </summary>
        Info = 0,
        Warning,
        Error,
    }

    public enum SiState
    {
        Disconnected,
        Connecting,
        Connected,
        Collecting,
        Collected,
        Monitoring,
    }

    public enum TabIndex
    {
        Main,
        Advanced,
        View,
        Log,
    }
}


namespace dalvatro
{
    /// <summary>
    /// Each Guid is the interface's COM IID; casting a COM object to one of these interfaces makes
    /// the runtime query that object for the IID, and the DispId attributes fix each member's
    /// dispatch number.
    /// </summary>
    [Guid("5722DB8F-81CD-4B90-88F3-C21B90654226")]
    [ComImport]
    public interface IMinotecSystemInfoQuery
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        void getCPUName([MarshalAs(UnmanagedType.BStr)] out string name);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void getCPUVendor([MarshalAs(UnmanagedType.BStr)] out string vendor);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        void getGPUName([MarshalAs(UnmanagedType.BStr)] out string card);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        void getOS([MarshalAs(UnmanagedType.BStr)] out string os);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
        void getMemory(out ulong memory);
    }

    [Guid("9A0ED57E-D4F6-4EE7-9B82-35140CD4B2A4")]
    [ComImport]
    public interface IMinotecSystemInfoVersion
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        void getXMLVersion([MarshalAs(UnmanagedType.BStr)] out string versionstr);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void getBinVersion([MarshalAs(UnmanagedType.BStr)] out string versionstr);
    }

    [Guid("529EEE5B-86C5-4DB1-A27E-BC2633BEC7D2")]
    [ComImport]
    public interface IMinotecSystemInfoMultiGPU
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        void getMultiGPUCount(out uint count);
    }

    [Guid("CA02ED4B-BCCA-4800-9167-E209D65B0DD4")]
    [ComImport]
    public interface IMinotecSystemInfoLegacyQuery
    {
        /// <summary>
        /// The update and core arguments are passed by value as single bytes, and the clock comes
        /// back through the out parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        void getCPUMaxClock([In] byte update, [In] byte core, out ulong clock);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void getCPUIdleClock([In] byte update, [In] byte core, out ulong clock);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        void getGPUEngineClock([In] byte core, out ulong clock);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        void getGPUMemoryClock([In] byte core, out ulong clock);
    }

    [Guid("07B410BC-07FC-48BB-9E96-CBB51E22A64F")]
    [ComImport]
    public interface IMinotecSystemInfoMonitoring2
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        void getMonitoringData(out byte[] data);
    }

    [Guid("CD1ED9E7-56FB-4C95-996C-CC86DF51165B")]
    [ComImport]
    public interface IMinotecSystemInfo3
    {
        /// <summary>
        /// The interface exposes collect alongside the XML and guid getters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        void collect();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void getUTF8XML(out byte[] xml);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        void getGuid([MarshalAs(UnmanagedType.BStr)] out string guid);
    }
}
