/*
 * One contact entry with two text children, ContactName and ContactValue, that serializes itself
 * inside an <AdditionalContactRef> element. OnInitialized builds both children and registers them
 * as Children. IsFlagged chooses between the cached raw text and XML built from the children.
 */
namespace QuickBooksRequests {
    using System;
    internal sealed class AdditionalContactRef : AddModField, ICloneable {
        private TextField contactName;
        private TextField contactValue;
        public AdditionalContactRef() {
            Initialize("AdditionalContactRef", 1, 1, 2);
        }
        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares the same contactName and contactValue
        /// TextField objects with the original, and edits through either copy show in both.
        /// </summary>
        public object Clone() {
            return MemberwiseClone();
        }
        public override string GetElementPrefix() {
            return "AdditionalContactRef";
        }
        protected internal override void OnInitialized() {
            contactName = new TextField(null, "", "ContactName", "ContactName", 0, 0, 2);
            contactValue = new TextField(null, "", "ContactValue", "ContactValue", 0, 0, 2);
            // ChildCount is reset and then used as the running index while filling Children,
            // ending at 2 so it matches the array length.
            ChildCount = 0;
            Children = new FieldBase[2];
            Children[ChildCount++] = contactName;
            Children[ChildCount++] = contactValue;
        }
        public string GetRequirement() {
            return contactName.GetValue();
        }
        public void SetContactName(string value) {
            contactName.AssignValue(value);
        }
        public string GetContactValue() {
            return contactValue.GetValue();
        }
        public void SetContactValue(string value) {
            contactValue.AssignValue(value);
        }
        /// <summary>
        /// Returns element XML despite its name. Cached text that is non-empty and not skipped is
        /// returned as is; otherwise the cache is cleared, so a later call also rebuilds from the
        /// children, and base.BuildXml() is wrapped in &lt;AdditionalContactRef&gt; tags.
        /// </summary>
        internal string IsFlagged() {
            if (cachedValue.Length > 0 && !IsSkipped()) {
                return cachedValue;
            }
            cachedValue = "";
            return "<" + GetElementPrefix() + ">" + base.BuildXml() + "</" + GetElementPrefix() + ">";
        }
    }
}
