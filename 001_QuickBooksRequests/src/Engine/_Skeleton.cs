namespace QuickBooksRequests {
    internal class ConstructorBinding { public ConstructorBinding(string a, string b) {} }
    internal abstract class im { public virtual void Emit(RequestContext c, DataRow2 r) {} public virtual void Initialize(RequestContext c) {} public virtual void WriteFooter(RequestContext c) {} public virtual void HandleError(RequestContext c, FileReadException e) {} }
    internal class Ve { public Ve(IKeyReference a, bool b, DataRow2 c) {} }
    internal class Pm { public Pm(RequestContext c) {} }
    internal class FeedIterator { public FeedIterator(string a, string b) {} }
    internal class JsonElementNode { }
}
