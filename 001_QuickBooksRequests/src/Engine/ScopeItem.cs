namespace QuickBooksRequests {
    // The built-in items of a request. Their values are read when asked for (LiveItem.Lookup); attributes set on
    // them by a script are kept and win.
    internal abstract class LiveItem : DataRow2 {
        protected RequestContext context;

        protected LiveItem(RequestContext context, string name) : base(name) {
            this.context = context;
        }
        protected abstract string Lookup(string name);
        public override string GetText(string name, bool recursive) {
            return base.GetText(name, recursive) ?? Lookup(name);
        }
    }

    // "_scope": the values the scripts of the request share.
    internal sealed class ScopeItem : DataRow2 {
        public static string ItemName = "_scope";

        public ScopeItem(RequestContext context) : base(ItemName) {
        }
    }

    // "_about": the provider: name, version, platform.
    internal sealed class AboutItem : LiveItem {
        public AboutItem(RequestContext context) : base(context, "_about") {
        }
        protected override string Lookup(string name) {
            switch (name.ToLowerInvariant()) {
            case "name": return ProviderHost.ProviderName;
            case "version": return typeof(AboutItem).Assembly.GetName().Version.ToString();
            case "platform": return EngineHost.platformName;
            default: return null;
            }
        }
    }

    // "_context": the request: format, mode, operation, request key, root path.
    internal sealed class ContextItem : LiveItem {
        public ContextItem(RequestContext context) : base(context, "_context") {
        }
        protected override string Lookup(string name) {
            ResponseOptions options = context.responseOptions;
            switch (name.ToLowerInvariant()) {
            case "format": return options.Format;
            case "mode": return options.Mode;
            case "operation": return options.OperationName;
            case "requestkey": return options.RequestKey;
            case "rootpath": return options.RootPath;
            default: return null;
            }
        }
    }

    // "_settings": the values of the engine's configuration profile.
    internal sealed class SettingsItem : LiveItem {
        public static string ItemName = "_settings";

        public SettingsItem(RequestContext context) : base(context, ItemName) {
        }
        protected override string Lookup(string name) {
            return NameMapper.p(context.responseOptions.Configuration) ? null : new GlobalProfileReader(context.responseOptions.Configuration).GetValue(name);
        }
    }

    // "_mirorel": the engine: platform, debug mode, serial number.
    internal sealed class EngineInfoItem : LiveItem {
        public EngineInfoItem(RequestContext context) : base(context, "_mirorel") {
        }
        protected override string Lookup(string name) {
            switch (name.ToLowerInvariant()) {
            case "platform": return EngineHost.platformName;
            case "debug": return EngineHost.isDebugMode ? "true" : "false";
            case "serialnumber": return context.responseOptions.SerialNumber;
            default: return null;
            }
        }
    }
}
