namespace QuickBooksRequests {
    // The operation of a script-based provider's script (TypeBinding without a type): Identifier names the
    // provider, Category the script; the script runs in the document's request.
    internal sealed class ConstructorBinding : ISessionContext {
        private string identifier;
        private string category;

        public ConstructorBinding(string identifier, string category) {
            this.identifier = identifier;
            this.category = category;
        }
        public string GetSessionId() {
            return null;
        }
        public void Attach(IDocumentModel model) {
            ((ProviderBridge)model).c(NameMapper.W(identifier, category));
        }
    }
}
