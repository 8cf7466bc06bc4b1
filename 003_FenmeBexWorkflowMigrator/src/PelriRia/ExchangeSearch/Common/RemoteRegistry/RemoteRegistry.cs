/*
 * Reads registry keys on a remote machine through one abstract RegKey, backed by either the .NET
 * remote registry API (RegKeyRR) or the WMI StdRegProv class (RegKeyWmi). RegKey.OpenKey tries
 * RegKeyRR first and falls back to RegKeyWmi on any exception. Both keep the hive and path, and
 * OpenSubkey builds the child path from them. RegKeyRR holds an open RegistryKey handle, while
 * RegKeyWmi holds a ManagementClass and sends every query as a WMI method call in the chosen
 * 32-bit, 64-bit or default view. RegKeyWmi lists a key's value names and types once, when it is
 * constructed, and GetValue relies on that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Management;

namespace PelriRia.ExchangeSearch.Common.RemoteRegistry
{
    /// <summary>
    /// Common surface for both backends; callers open a key with OpenKey, then list subkeys or
    /// values, read values or descend with OpenSubkey.
    /// </summary>
    public abstract class RegKey
    {
        protected RegKey(Microsoft.Win32.RegistryHive hive, string path)
        {
            this.Hive = hive;
            this.Path = path;
        }

        public abstract string[] GetSubkeyNames();
        public abstract string[] GetValueNames();
        public abstract object GetValue(string valueName);
        public abstract RegKey OpenSubkey(string subkeyName);
        /// <summary>
        /// Kept on the base so subclasses can rebuild child keys and, in the WMI case, pass the
        /// hive to every provider call.
        /// </summary>
        protected Microsoft.Win32.RegistryHive Hive { get; private set; }
        public string Path { get; private set; }

        /// <summary>
        /// Uses the default registry view, so neither backend forces a 32-bit or 64-bit view.
        /// </summary>
        public static RegKey OpenKey(string machineName, Microsoft.Win32.RegistryHive hive, string path)
        {
            return OpenKey(machineName, hive, path, RegistryView.Default);
        }

        public static RegKey OpenKey(string machineName, Microsoft.Win32.RegistryHive hive, string path, RegistryView view)
        {
            // Any exception from RegKeyRR, including a missing key or a refused connection, is
            // swallowed so that WMI gets a try.
            try
            {
                // A key missing from the remote registry is looked up through WMI as well.
                return RegKeyRR.OpenKey(machineName, hive, path, view);
            }
            catch
            {
            }
            // Only an error from the WMI attempt reaches the caller; the RegKeyRR error is lost.
            try
            {
                return RegKeyWmi.OpenKey(machineName, hive, path, view);
            }
            catch
            {
                throw;
            }
        }

    }

    /// <summary>
    /// Wraps a Microsoft.Win32.RegistryKey opened through OpenRemoteBaseKey; each member forwards
    /// to that handle.
    /// </summary>
    public sealed class RegKeyRR : RegKey
    {
        Microsoft.Win32.RegistryKey _key;

        public static new RegKey OpenKey(string machineName, Microsoft.Win32.RegistryHive hive, string path)
        {
            return OpenKey(machineName, hive, path, RegistryView.Default);
        }

        /// <summary>
        /// Throws when the key does not exist, as opening a missing subkey does.
        /// </summary>
        public static new RegKey OpenKey(string machineName, Microsoft.Win32.RegistryHive hive, string path, RegistryView view)
        {
            // The view argument maps v32 to Registry32 and v64 to Registry64, and any other value
            // to Default.
            Microsoft.Win32.RegistryKey baseRegistryKey = null;

            // Connect to the remote registry, in the view asked for
            baseRegistryKey = Microsoft.Win32.RegistryKey.OpenRemoteBaseKey(hive, machineName,
                view == RegistryView.v32 ? Microsoft.Win32.RegistryView.Registry32 : view == RegistryView.v64 ? Microsoft.Win32.RegistryView.Registry64 : Microsoft.Win32.RegistryView.Default);

            Microsoft.Win32.RegistryKey registryKey = baseRegistryKey.OpenSubKey(path);
            // Only the subkey handle is kept; the base key is closed once the subkey has been
            // opened.
            baseRegistryKey.Close();
            return new RegKeyRR(hive, path, registryKey);
        }

        /// <summary>
        /// The private constructor is also the existence check: OpenSubKey returns null for a
        /// missing key, and that null becomes an IOException here.
        /// </summary>
        RegKeyRR(Microsoft.Win32.RegistryHive hive, string path, Microsoft.Win32.RegistryKey key)
            : base(hive, path)
        {
            if (key == null)
                throw new IOException(string.Format("Registry key '{0}' ({1}) does not exist.", path, hive));
            _key = key;
        }

        public override string[] GetSubkeyNames()
        {
            return _key.GetSubKeyNames();
        }

        public override string[] GetValueNames()
        {
            return _key.GetValueNames();
        }

        public override object GetValue(string valueName)
        {
            return _key.GetValue(valueName);
        }

        /// <summary>
        /// Path.Combine joins with a backslash, e.g. Path "SOFTWARE\A" and subkey "B" give
        /// "SOFTWARE\A\B"; a missing subkey throws IOException through the constructor.
        /// </summary>
        public override RegKey OpenSubkey(string subkeyName)
        {
            return new RegKeyRR(Hive, System.IO.Path.Combine(Path, subkeyName), _key.OpenSubKey(subkeyName));
        }

    }

    /// <summary>
    /// Reads the registry through WMI StdRegProv; every call passes the hive code from
    /// GetHiveNumeric and the key path, and checks ReturnValue, where 0 means success.
    /// </summary>
    public sealed class RegKeyWmi : RegKey 
    {
        /// <summary>
        /// Connection to StdRegProv on the remote machine, shared by every key opened from this one
        /// through OpenSubkey.
        /// </summary>
        ManagementClass _managementClass;

        /// <summary>
        /// Registry value types as returned in the Types array of EnumValues; GetValue uses them to
        /// choose the matching Get method.
        /// </summary>
        private const int REG_SZ = 1;
        private const int REG_EXPAND_SZ = 2;
        private const int REG_BINARY = 3;
        private const int REG_DWORD = 4;
        private const int REG_MULTI_SZ = 7;
       
        public RegistryView View { get; private set; }

        /// <summary>
        /// Value name to value type, filled once by the constructor; values added to the key later
        /// are not seen by GetValueNames or GetValue.
        /// </summary>
        Dictionary<string, int> _valueNames;

        RegKeyWmi(ManagementClass mgmtClass, RegistryView view, Microsoft.Win32.RegistryHive hive, string path)
            : base(hive, path)
        {
            _managementClass = mgmtClass;
            this.View = view;

            // Case-insensitive, like registry value names, so GetValue("path") finds a value
            // stored as "Path".
            _valueNames = new Dictionary<string, int>(StringComparer.CurrentCultureIgnoreCase);

            var methodOpts = new InvokeMethodOptions();

            // __ProviderArchitecture picks the 32-bit or 64-bit registry view and
            // __RequiredArchitecture makes WMI insist on it; the default view adds no context.
            switch (view)
            {
                case RegistryView.v32:
                    methodOpts.Context.Add("__ProviderArchitecture", 32);
                    methodOpts.Context.Add("__RequiredArchitecture", true);
                    break;
                case RegistryView.v64:
                    methodOpts.Context.Add("__ProviderArchitecture", 64);
                    methodOpts.Context.Add("__RequiredArchitecture", true);
                    break;
            }   
                 

            // CheckAccess
            ManagementBaseObject inParams = _managementClass.GetMethodParameters("CheckAccess");
            inParams["hDefKey"] = GetHiveNumeric(hive);
            inParams["sSubKeyName"] = path;
            inParams["uRequired"] = 1u; // KEY_QUERY_VALUE
            // CheckAccess runs first, so a key that is missing or unreadable fails construction
            // before any values are listed.
            var outParams = _managementClass.InvokeMethod("CheckAccess", inParams, methodOpts);

            var result = outParams["ReturnValue"];
            var triesCode = Convert.ToUInt32(result);
            // A nonzero ReturnValue, for example for a key that does not exist, throws a plain
            // Exception that carries the code.
            if (triesCode != 0)
            {
                throw new Exception(string.Format("Error checking access to the {0}\\{1}, error {2}", hive, path, triesCode));
            }

            // The call can succeed while access is still denied; bGranted tells the two cases
            // apart.
            bool granted = Convert.ToBoolean(outParams["bGranted"]);
            if (!granted)
            {
                throw new UnauthorizedAccessException(string.Format("Error reading key '{0}' ({1}). Not authorized to read/enumerate registry keys.", path, hive));
            }

            // EnumValue
            string methodName = "EnumValues";
            ManagementBaseObject inParams2 = _managementClass.GetMethodParameters(methodName);
            inParams2["hDefKey"] = GetHiveNumeric(hive);
            inParams2["sSubKeyName"] = path;

            // A second options object with the same architecture context as the first; EnumValues
            // must read the same view that CheckAccess checked.
            var methodOpts2 = new InvokeMethodOptions();
            switch (view)
            {
                case RegistryView.v32:
                    methodOpts2.Context.Add("__ProviderArchitecture", 32);
                    methodOpts2.Context.Add("__RequiredArchitecture", true);
                    break;
                case RegistryView.v64:
                    methodOpts2.Context.Add("__ProviderArchitecture", 64);
                    methodOpts2.Context.Add("__RequiredArchitecture", true);
                    break;
            }   

            var outParams2 = _managementClass.InvokeMethod(methodName, inParams2, methodOpts2);
            result = outParams2["ReturnValue"];
            var code = Convert.ToUInt32(result);

            if (code == 0)
            {
                var valueNames = (string[])outParams2["sNames"];
                var valueTypes = (int[])outParams2["Types"];

                // A key with no values can give a null sNames, which leaves the cache empty
                // instead of failing.
                if (valueNames != null)
                {
                    for (int i = 0; i < valueNames.Length; i++)
                    {
                        // sNames and Types are parallel arrays; Add throws if two names differ
                        // only by case, because of the case-insensitive comparer.
                        _valueNames.Add(valueNames[i], valueTypes[i]);
                    }
                }
            }
            else
            {
                throw new Exception(string.Format("Error enumerating values of the key '{0}' (code {1})", path, code));
            }

        }


        public static new RegKey OpenKey(string machineName, Microsoft.Win32.RegistryHive hive, string path)
        {
            return OpenKey(machineName, hive, path, RegistryView.Default);
        }

        /// <summary>
        /// Connects with packet-level authentication, impersonation and a 12-second timeout, then
        /// fetches StdRegProv with a 4-second timeout; the constructor then checks access and
        /// caches values.
        /// </summary>
        public static new RegKey OpenKey(string machineName, Microsoft.Win32.RegistryHive hive, string path, RegistryView view)
        {
           

            ConnectionOptions connOpts = new ConnectionOptions();
            connOpts.Authentication = AuthenticationLevel.Packet;
            connOpts.Impersonation = ImpersonationLevel.Impersonate;
            connOpts.Timeout = new TimeSpan(0, 0, 0, 12);

            // Setup WMI connection options
            // Connect to root\default namespace on it.
            string scopeStr = String.Format(@"\\{0}\root\default", machineName);
            ManagementScope scope = null;
            // Create a new WMI scope
            scope = new ManagementScope(scopeStr, connOpts);
            // Connect throws if the machine cannot be reached or refuses the connection, so no
            // RegKeyWmi is created in that case.
            scope.Connect();

            // Get a reference to the StdRegProv WMI object
            ManagementClass managementClass = new ManagementClass(scope, new ManagementPath("StdRegProv"), new ObjectGetOptions(null, new TimeSpan(0, 0, 4), false));


            // For example, machine "srv01" gives the scope \\srv01\root\default, where StdRegProv
            // is looked up.
            return new RegKeyWmi(managementClass, view, hive, path);
        }

        /// <summary>
        /// Queried live on each call, unlike the value names, so subkeys created after opening do
        /// appear.
        /// </summary>
        public override string[] GetSubkeyNames()
        {
            InvokeMethodOptions methodOpts = new InvokeMethodOptions();

            switch (View)
            {
                case RegistryView.v32:
                    methodOpts.Context.Add("__ProviderArchitecture", 32);
                    methodOpts.Context.Add("__RequiredArchitecture", true);
                    break;
                case RegistryView.v64:
                    methodOpts.Context.Add("__ProviderArchitecture", 64);
                    methodOpts.Context.Add("__RequiredArchitecture", true);
                    break;
            }   


            // Obtain in-parameters for the method
            ManagementBaseObject inParams = _managementClass.GetMethodParameters("EnumKey");
            inParams["hDefKey"] = GetHiveNumeric(this.Hive);
            inParams["sSubKeyName"] = Path;

            // Execute the method and obtain the return values.
            var outParams = _managementClass.InvokeMethod("EnumKey", inParams, methodOpts);
            var result = outParams["ReturnValue"];
            var code = Convert.ToUInt32(result);
            // Any nonzero code returns null instead of throwing; a null sNames after success also
            // returns null.
            if (code == 0)
            {
                return (string[])outParams["sNames"];
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Served from the cache built in the constructor, with no WMI call.
        /// </summary>
        public override string[] GetValueNames()
        {
            return _valueNames.Keys.ToArray<string>();
        }

        public override object GetValue(string valueName)
        {
            // Null and "" both mean the key's default value, stored under the name ""; if the key
            // has none, the result is null.
            if (valueName == "" || valueName == null)
            {
                valueName = "";
                if (!_valueNames.ContainsKey(""))
                {
                    return null;
                }
            }

            int valueType = 0;
            // Names not in the cache return null without a WMI call, so a value added after
            // opening reads as missing.
            if (!_valueNames.TryGetValue(valueName, out valueType))
            {
                return null;
            }

            string methodName = "";
            string resultValueName = "";
            // The cached type picks both the WMI method and the output property: uValue for binary
            // and DWORD, sValue for the string types.
            switch (valueType)
            {
                case REG_BINARY:
                    methodName = "GetBinaryValue";
                    resultValueName = "uValue";
                    break;

                case REG_DWORD:
                    methodName = "GetDWORDValue";
                    resultValueName = "uValue";
                    break;

                case REG_SZ:
                    methodName = "GetStringValue";
                    resultValueName = "sValue";
                    break;

                case REG_MULTI_SZ:
                    methodName = "GetMultiStringValue";
                    resultValueName = "sValue";
                    break;

                case REG_EXPAND_SZ:
                    methodName = "GetExpandedStringValue";
                    resultValueName = "sValue";
                    break;
                // Any type without a case here, such as one not in the constants above, throws
                // instead of returning null.
                default:
                    throw new Exception(string.Format("Unknown value type, type = {0}, {1}\\{2}", valueType, this.Hive, this.Path));
            }


            // Same view context as the constructor, so the value is read from the same 32-bit or
            // 64-bit view that was listed.
            InvokeMethodOptions methodOpts = new InvokeMethodOptions();

            switch (View)
            {
                case RegistryView.v32:
                    methodOpts.Context.Add("__ProviderArchitecture", 32);
                    methodOpts.Context.Add("__RequiredArchitecture", true);
                    break;
                case RegistryView.v64:
                    methodOpts.Context.Add("__ProviderArchitecture", 64);
                    methodOpts.Context.Add("__RequiredArchitecture", true);
                    break;
            }   

            //Now lets try to find needed value
            ManagementBaseObject inParams = _managementClass.GetMethodParameters(methodName);
            inParams["hDefKey"] = GetHiveNumeric(this.Hive);
            inParams["sSubKeyName"] = Path;
            inParams["sValueName"] = valueName;

            ManagementBaseObject outParams = _managementClass.InvokeMethod(methodName, inParams, methodOpts);
            object result = outParams["ReturnValue"];

            // A failed read, for example for a value deleted since opening, returns null just like
            // a missing name.
            uint code = Convert.ToUInt32(result);
            if (code != 0)
            {
                return null;
            }

            return outParams[resultValueName];
        }

        /// <summary>
        /// Reuses the open WMI connection and view; the new constructor checks access and lists
        /// values again, so a missing subkey throws there.
        /// </summary>
        public override RegKey OpenSubkey(string subkeyName)
        {
            string newPath = System.IO.Path.Combine(Path, subkeyName);
            return new RegKeyWmi(_managementClass, View, Hive, newPath);
        }


        // Translate the hive codes, since WMI accepts different values 
        public static uint GetHiveNumeric(Microsoft.Win32.RegistryHive hive)
        {
            // StdRegProv takes its own hDefKey codes rather than the RegistryHive enum values,
            // e.g. LocalMachine becomes 0x80000002.
            switch (hive)
            {
                case Microsoft.Win32.RegistryHive.ClassesRoot:
                    return 0x80000000;
                case Microsoft.Win32.RegistryHive.CurrentUser:
                    return 0x80000001;
                case Microsoft.Win32.RegistryHive.LocalMachine:
                    return 0x80000002;
                case Microsoft.Win32.RegistryHive.Users:
                    return 0x80000003;
                case Microsoft.Win32.RegistryHive.CurrentConfig:
                    return 0x80000005;
                case Microsoft.Win32.RegistryHive.DynData:
                    return 0x80000006;
                // Hives without a case here, such as PerformanceData, throw ArgumentException,
                // which stops any WMI call on them.
                default:
                    throw new ArgumentException();
            }

        }


    }
}//namespace
