namespace QuickBooksRequests {
    internal class BindingWrapper : DataRow2 { public BindingWrapper(IStringResolver r) {} }
    internal class ConstructorBinding { public ConstructorBinding(string a, string b) {} }
    internal abstract class im { public virtual void Emit(RequestContext c, DataRow2 r) {} public virtual void Initialize(RequestContext c) {} public virtual void WriteFooter(RequestContext c) {} public virtual void HandleError(RequestContext c, FileReadException e) {} }
    internal class Ve { public Ve(IKeyReference a, bool b, DataRow2 c) {} }
    internal class Pm { public Pm(RequestContext c) {} }
    internal class ProviderDescriptor { }
    internal class QueryService { public QueryService(RequestContext c) {} }
    internal class ServiceEngine { public ServiceEngine(string a, ErrorLogger b) {} }
    internal class Registration { }
    internal class ResponseOptions { }
    internal class ScopeItem : DataRow2 { public ScopeItem(RequestContext c) {} }
    internal class ContextItem : DataRow2 { public ContextItem(RequestContext c) {} }
    internal class SettingsItem : DataRow2 { public SettingsItem(RequestContext c) {} }
    internal class EngineInfoItem : DataRow2 { public EngineInfoItem(RequestContext c) {} }
    internal class AboutItem : DataRow2 { public AboutItem(RequestContext c) {} }
    internal static class AliasSettings { }
    internal class LogService { public LogService(RequestContext c) {} }
    internal class EventService { public EventService(RequestContext c) {} }
    internal class AssemblyIndex { }
    internal class FileResourceLoader { public FileResourceLoader(RequestContext c) {} }
    internal class FeedIterator { public FeedIterator(string a, string b) {} }
    internal interface IPathMetadata { }
    internal interface IResultSet { }
    internal class JsonElementNode { }
}
