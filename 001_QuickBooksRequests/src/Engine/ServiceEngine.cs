using System.IO;
using System.Reflection;

namespace QuickBooksRequests {
    // The engine's library of operations, formatters and feed formatters: the public types of the provider assembly
    // and of the libraries imported by scripts (mirorel:import lib=...), looked up by type name and kind
    // (1 operation, 2 formatter, 3 item formatter, 4 feed formatter), and the provider's registered operations.
    internal sealed class ServiceEngine : IPathNavigator {
        private string rootPath;
        private MetadataIndex index;

        public ServiceEngine(string rootPath, ErrorLogger logger) {
            this.rootPath = rootPath;
            index = new MetadataIndex(logger);
            index.IndexAssembly(typeof(ServiceEngine).Assembly);
        }
        public IPathNavigator Navigate(string name) {
            Assembly library = null;
            try {
                library = Assembly.Load(name);
            } catch (System.Exception) {
                string path = Path.Combine(rootPath ?? ".", name.EndsWith(".dll", System.StringComparison.OrdinalIgnoreCase) ? name : name + ".dll");
                if (File.Exists(path)) {
                    library = Assembly.LoadFrom(path);
                }
            }
            if (library == null) {
                return null;
            }
            index.IndexAssembly(library);
            return this;
        }
        public TypeBinding Resolve(string name, int kind) {
            TypeBinding binding = index.LookupByKind(name, kind) ?? index.LookupByKind(NameMapper.D(name, kind), kind);
            return binding ?? FindRegistered(name, kind);
        }
        // the provider's own (internal) operations and formatters: registered by name as the connection's TypeResolver
        // finds them (OperationRegistry, FormatterTypes), or operations known to OperationResolver
        private static TypeBinding FindRegistered(string name, int kind) {
            System.Type type = TypeResolver.GetInstance().ResolveType(name.ToUpperInvariant());
            if (type == null && kind == 1) {
                try {
                    type = new OperationResolver().Resolve(name).GetType();
                } catch (System.Exception) {
                    return null;
                }
            }
            if (type == null) {
                return null;
            }
            TypeBinding binding = new TypeBinding();
            binding.TargetType = type;
            return binding;
        }
        public IPathNavigator Pf(string name) {
            return Navigate(name);
        }
        public TypeBinding Ps(string name, int kind) {
            return Resolve(name, kind);
        }
    }

    // What one assembly or script provider offers: its types by kind (see ServiceEngine) and its script operations.
    internal sealed class AssemblyIndex {
        internal string Name;
        internal System.Collections.Generic.List<System.Type>[] Types = new System.Collections.Generic.List<System.Type>[5];
        internal IKeyReference Scripts = new IKeyReference();

        public AssemblyIndex(ProviderDescriptor provider) {
            Name = provider.Y.I;
        }
        public AssemblyIndex(Assembly assembly) {
            Name = assembly.FullName;
        }
        public void W(System.Type type, int kind) {
            if (Types[kind] == null) {
                Types[kind] = new System.Collections.Generic.List<System.Type>();
            }
            Types[kind].Add(type);
        }
        // a script operation: its qualified name and the text of its info
        public void U(string identifier, string category, string info) {
            Scripts.l(NameMapper.W(identifier, category), info);
        }
    }

    // A provider made of scripts: its identifier (Y.I) and its compiled scripts (L).
    internal sealed class ProviderDescriptor {
        internal sealed class Identity {
            public string I;
        }
        public Identity Y = new Identity();
        public LineItemList L = new LineItemList();
    }

    // The results of an IPathWalker.
    internal interface IResultSet {
    }
}
