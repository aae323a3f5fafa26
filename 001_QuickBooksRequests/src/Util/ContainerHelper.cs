namespace QuickBooksRequests
{
	// Record-boundary helpers of the XML/JSON-to-rows readers. In "active" (raw name) mode the names of the
	// pending values are not normalized when they are written, so they are normalized here as a whole.
	internal static class ContainerHelper
	{
		// The values with their names normalized as StringUtil.wy does for single names.
		public static KeyedCollection<string, V> D<V>(KeyedCollection<string, V> values)
		{
			KeyedCollection<string, V> result = new KeyedCollection<string, V>();
			KeyIterator keys = values.W();
			while (keys.Pr())
			{
				string key = (string)keys.Ph();
				result.e(StringUtil.wy(key), values.c(key));
			}
			return result;
		}

		// A fresh row sink for the next record.
		public static IPropertyMap J(IDocumentModel model, IPropertyMap current, bool active)
		{
			return model.CreateItem();
		}
	}
}
