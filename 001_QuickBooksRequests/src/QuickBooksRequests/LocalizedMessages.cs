/*
 * Pairs a fixed set of English error templates with Japanese text and serves as the INameResolver
 * handed to LocaleSettings.Q when building a FileReadException. Localize only swaps in the stored
 * text for the locale equal to LocaleSettings.s, falling back to the English input. One shared
 * Instance is created when the type loads.
 */
using System;

namespace QuickBooksRequests {
  internal sealed class LocalizedMessages : INameResolver {

    /// <summary>
    /// Keyed by the exact English template, including its {n} placeholders.
    /// </summary>
    private KeyedCollection<String, String> translations = null;

    internal LocalizedMessages() : base() {
      translations = new KeyedCollection<String, String>();
      translations.e( "The inputs could not be processed. An invalid attribute name '{0}' was used.", "入力値は処理できませんでした。無効な属性名'{0}'が使用されました。" );
      translations.e( "The operation {0} expects one of the following as a value for the attribute {1}'. The eligible values are: {2}.", "操作{0}は、属性{1}のために以下のいずれかを必要とします。有効値:{2}" );
      translations.e( "The operation {0} expects a single value for the attribute {1}. More than one value was provided.", "操作{0}は、属性{1}のために1つのみの値を必要とします。1つ以上の値が指定されました。" );
      translations.e( "The attribute {0} is required by {1}.", "{1}は、属性{0}を必要とします。" );
      translations.e( "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", "操作{0}は、属性{1}のために以下のいずれかを必要とします。有効値:{2}" );
      translations.e( "At least one attribute matching {0} is required to call the operation {1}.", "操作{1}を呼び出すには、{0}に一致する最低1つの属性が必要です。" );
      translations.e( "Trying to access an array as a value. Please use name# to get the count, or name#1 to reference a value.", "値として配列にアクセスしようとしています。カウントを取得するにはname#を使用し、または値を参照するにはname#1を使用してください。" );
      translations.e( "Trying to access the value of an attribute that does not exist.", "存在していない属性の値にアクセスしようとしています。" );
    }

    public String Localize(String a, String b) {
      String c = b;
      String d;
      // Only an exact match with LocaleSettings.s triggers a lookup; a null a throws here.
      if (a.Equals( LocaleSettings.s )) {
      {
        d = translations.c( b );
        // A null result from translations.c leaves the English text b as the answer.
        if (d != null) {
        {
          c = d;
        }
        }
      }
      }
      return c;
    }

    /// <summary>
    /// Returns, rather than throws, whatever LocaleSettings.Q builds from Instance, the two strings
    /// and the format arguments c.
    /// </summary>
    public static FileReadException CreateError(String a, String b, params Object[] c) {
      FileReadException d;
      d = LocaleSettings.Q( Instance, a, b, c );
      return d;
    }

    public static LocalizedMessages Instance = new LocalizedMessages();
  }
}
