using System.Globalization;

namespace QuickBooksRequests
{
	// The language of the provider's messages and their localization through a catalog (INameResolver).
	internal static class LocaleSettings
	{
		// The language the catalogs translate into (their tables hold Japanese texts); other languages keep the
		// English text.
		public static readonly string s = "ja";
		private static string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

		public static void SetLanguage(string value)
		{
			language = value;
		}

		// The message in the current language, with {0}, {1}... replaced by args (left as is without args).
		public static string n(INameResolver catalog, string message, object[] args)
		{
			string text = catalog.Localize(language, message);
			return args == null || args.Length == 0 ? text : string.Format(text, args);
		}

		public static FileReadException Q(INameResolver catalog, string code, string message, object[] args)
		{
			return new FileReadException(code, n(catalog, message, args));
		}
	}
}
