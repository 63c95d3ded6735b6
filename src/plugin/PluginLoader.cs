/*
 * Creates plugin objects inside a separate AppDomain whose grant set holds only execution
 * permission. Init must run first: it builds the domain, the AssemblyInfos table and a PluginUtil
 * created in that domain. The two LoadPlugin overloads load a module file once per module name.
 * They then pick public, concrete classes that implement the requested interface and IPlugin and
 * derive from MarshalByRefObject, create them in the plugin domain and record them as TypeInfo
 * entries. GetAssembly and GetTypes search only those recorded entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Permissions;
using System.Security;
using System.Security.Policy;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common;
using com.garvilin.Common.Plugin;

namespace com.garvilin.WeatherTyping.plugin {
    public class PluginLoader {
        /// <summary>
        /// The plugin domain is created once in Init, and every plugin instance is created inside
        /// it.
        /// </summary>
        private static AppDomain _domain;

        /// <summary>
        /// Keyed by the module path given to LoadPlugin; it stays null until Init runs.
        /// </summary>
        public static Dictionary<string, PluginLoader.AssemblyInfo> AssemblyInfos { get; set; }

        public static PluginUtil Util { get; set; }

        public class AssemblyInfo {
            public string ModuleName { get; set; }
            public Assembly Assembly { get; set; }
            public List<PluginLoader.TypeInfo> Types { get; set; }
        }

        public class TypeInfo {
            public string Module { get; set; }
            public object Instance { get; set; }
            public string TypeName { get; set; }
            public string InterfaceName { get; set; }
            public string Name { get; set; }
            public string Author { get; set; }
            public int Version { get; set; }
        }

        public static void Init(string domainName, string path) {
            // A second call returns early, so the domain and Util are built once and later
            // arguments are ignored.
            if (AssemblyInfos != null) {
                return;
            }

            AssemblyInfos = new Dictionary<string, PluginLoader.AssemblyInfo>();

            // ドメインを作成する
            PermissionSet permissions = new PermissionSet(PermissionState.None);
            // The grant set starts empty and receives only the right to execute code.
            permissions.AddPermission(new SecurityPermission(SecurityPermissionFlag.Execution));

            // セットアップ情報を作成する。
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationName = domainName;
            setup.ApplicationBase = path;

            // 新しく作るドメインを信頼しても良いアセンブリとして、
            // PluginUtilを含むアセンブリを指定
            Assembly assembly = typeof(PluginUtil).Assembly;
            StrongName strongName = assembly.Evidence.GetHostEvidence<StrongName>();

            // The strong name of PluginUtil's assembly is passed as a full-trust assembly, so that
            // assembly runs with full trust inside the restricted domain.
            _domain = AppDomain.CreateDomain(domainName, null, setup, permissions, strongName);

            // Creates PluginUtil inside the new domain; the as cast leaves Util null if the
            // unwrapped object is not a PluginUtil.
            Util = _domain.CreateInstanceAndUnwrap(
                assembly.FullName, typeName: typeof(PluginUtil).FullName) as PluginUtil;

            Util.Initialize();
        }

        /// <summary>
        /// モジュールから指定インターフェースを実装する指定タイプのインスタンスを生成して返す
        /// </summary>
        /// <param name="moduleName"></param>
        /// <param name="interfaceName"></param>
        /// <param name="typeName"></param>
        /// <param name="regist"></param>
        public static object LoadPlugin(string moduleName, string interfaceName, string typeName, bool regist) {
            // Any failure, including no matching type, is logged and turned into a null return.
            try {
                if (!AssemblyInfos.ContainsKey(moduleName)) {
                    // The assembly is loaded here only so its types can be inspected; instances
                    // are created in _domain from its full name. Later calls for the same module
                    // reuse this cached entry.
                    Assembly assem = Assembly.LoadFrom(moduleName);
                    AssemblyInfos.Add(moduleName, new PluginLoader.AssemblyInfo() {
                        ModuleName = moduleName,
                        Assembly = assem,
                        Types = new List<PluginLoader.TypeInfo>()
                    });
                }

                PluginLoader.AssemblyInfo assemInfo = AssemblyInfos[moduleName];

                object instance = null;

                foreach (Type x in assemInfo.Assembly.GetTypes()) {
                    if (!x.IsClass) {
                        continue;
                    }
                    if (!x.IsPublic) {
                        continue;
                    }
                    if (x.IsAbstract) {
                        continue;
                    }
                    if(x.GetInterface(interfaceName) == null) {
                        continue;
                    }
                    if(x.GetInterface("com.garvilin.Common.Plugin.IPlugin") == null) {
                        continue;
                    }

                    // Only MarshalByRefObject types are accepted, so objects created in the other
                    // domain can be used from here.
                    if (!x.IsSubclassOf(typeof(MarshalByRefObject))) {
                        continue;
                    }

                    // Only the class whose full name matches exactly is instantiated, and the
                    // first match ends the search.
                    if(x.FullName != typeName) {
                        continue;
                    }

                    instance = _domain.CreateInstanceAndUnwrap(assemInfo.Assembly.FullName, x.FullName);

                    // When regist is false, the instance is returned but not recorded, so GetTypes
                    // and GetAssembly won't find it.
                    if(!regist) {
                        break;
                    }

                    assemInfo.Types.Add(new PluginLoader.TypeInfo() {
                        Module = moduleName,
                        Instance = instance,
                        TypeName = typeName,
                        InterfaceName = interfaceName,
                        Name = (instance as IPlugin).Name,
                        Author = (instance as IPlugin).Author,
                        Version = (instance as IPlugin).Version
                    });
                    break;
                }

                if (instance == null) {
                    LogWriter.Instance.Out("Not found:" + typeName, LogWriter.LogLevel.ERROR);
                    // This exception is caught by the handler below, so the caller receives null
                    // rather than an exception.
                    throw new Exception(ResourceManager.Instance.GetString("PluginLoader_LoadError"));
                }

                return instance;
            } catch (Exception e) {
                LogWriter.Instance.Out("PluginLoader:LoadPlugin:" + moduleName + ":" + interfaceName + ":" + e, LogWriter.LogLevel.ERROR);
                return null;
            }
        }

        /// <summary>
        /// モジュールから指定インターフェースを実装するタイプをすべて読み込む
        /// </summary>
        /// <param name="moduleName"></param>
        /// <param name="interfaceName"></param>
        public static void LoadPlugin(string moduleName, string interfaceName) {
            try {
                if (!AssemblyInfos.ContainsKey(moduleName)) {
                    Assembly assem = Assembly.LoadFrom(moduleName);
                    AssemblyInfos.Add(moduleName, new PluginLoader.AssemblyInfo() {
                        ModuleName = moduleName,
                        Assembly = assem,
                        Types = new List<PluginLoader.TypeInfo>()
                    });
                }

                PluginLoader.AssemblyInfo assemInfo = AssemblyInfos[moduleName];

                object instance = null;

                // Unlike the other overload, every matching class is instantiated and recorded.
                // Entries are appended on each call without checking for existing ones.
                foreach (Type x in assemInfo.Assembly.GetTypes()) {
                    if (!x.IsClass) {
                        continue;
                    }
                    if (!x.IsPublic) {
                        continue;
                    }
                    if (x.IsAbstract) {
                        continue;
                    }
                    if (x.GetInterface(interfaceName) == null) {
                        continue;
                    }
                    if (x.GetInterface("com.garvilin.Common.Plugin.IPlugin") == null) {
                        continue;
                    }

                    if (!x.IsSubclassOf(typeof(MarshalByRefObject))) {
                        continue;
                    }

                    instance = _domain.CreateInstanceAndUnwrap(assemInfo.Assembly.FullName, x.FullName);
                    assemInfo.Types.Add(new PluginLoader.TypeInfo() {
                        Module = moduleName,
                        Instance = instance,
                        TypeName = x.FullName,
                        InterfaceName = interfaceName,
                        Name = (instance as IPlugin).Name,
                        Author = (instance as IPlugin).Author,
                        Version = (instance as IPlugin).Version
                    });
                }
            } catch (Exception e) {
                // Errors are logged and swallowed; types recorded before the failure stay
                // registered.
                LogWriter.Instance.Out("PluginLoader:LoadPlugin:" + moduleName + ":" + interfaceName + ":" + e, LogWriter.LogLevel.ERROR);
            }
        }

        public static PluginLoader.AssemblyInfo GetAssembly(string typeName) {
            foreach (var entry in AssemblyInfos) {
                // Returns the first module whose recorded types include this full type name; types
                // loaded with regist false are not found.
                int count = entry.Value.Types.Count(x => { return x.TypeName == typeName; });
                if (count > 0) {
                    return entry.Value;
                }
            }
            return null;
        }

        public static List<PluginLoader.TypeInfo> GetTypes(string interfaceName) {
            List<PluginLoader.TypeInfo> types = new List<PluginLoader.TypeInfo>();
            foreach (var entry in AssemblyInfos) {
                // Gathers recorded entries for the interface across all modules. The result is
                // empty when none match.
                types.AddRange(entry.Value.Types.Where(x => { return x.InterfaceName == interfaceName; }).Select(y => { return y; }));
            }
            return types;
        }
    }
}
