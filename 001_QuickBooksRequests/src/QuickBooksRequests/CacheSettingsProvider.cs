/*
 * Answers settings lookups for one MetadataCacheConnection through IStringResolver. GetValue maps
 * a few special keys onto connection fields: the session id, the connection string, a default
 * location, and the read, update and insert modes for empty and null values. Every other key goes
 * to the connection's properties. SetValue writes back only keys that start with an underscore.
 */
using System;
using System.Data.Common;

namespace QuickBooksRequests
{
	internal class CacheSettingsProvider : IStringResolver {
		internal MetadataCacheConnection settings = null;
		public CacheSettingsProvider(MetadataCacheConnection connection) {
			settings = connection;
		}
		public String GetValue(String key)
		{
			String result = null;
			if (key.Equals("_hashcode"))
			{
				result = settings.sessionId;
			}
			else if (TextHelper.W(key, MetadataCacheConnection.ConnectionObjectKey))
			{
				result = settings.GetConnectionString(false);
			}
			else if (key.Equals("_defaultlocation"))
			{
				result = settings.GetProperty("Location");
				// A missing or empty Location property falls back to the location built from
				// ResolveCacheLocation; if that throws, result keeps the null or empty value it
				// had.
				if(result == null || result.Length == 0) 
				{
					try
					{
						result = new IChannelToken(settings.ResolveCacheLocation()).v();
					}
					catch(System.Exception)
					{
					}
				}
			}
			else if( TextHelper.W(key, "emptyvaluereadmode" ) )
			{
				return settings.emptyValueMode.GetReadName();
			}
			else if( TextHelper.W(key, "emptyvalueupdatemode" ) )
			{
				return settings.emptyValueMode.GetUpdateName();
			}
			else if( TextHelper.W(key, "emptyvalueinsertmode" ) )
			{
				return settings.emptyValueMode.GetInsertName();
			}
			else if( TextHelper.W(key, "nullvaluereadmode" ) )
			{
				return settings.nullValueMode.GetReadName();
			}
			else if( TextHelper.W(key, "nullvalueupdatemode" ) )
			{
				return settings.nullValueMode.GetUpdateName();
			}
			else if( TextHelper.W(key, "nullvalueinsertmode" ) )
			{
				return settings.nullValueMode.GetInsertName();
			}
			else 
			{
				result = settings.GetProperty(key);
			}
			return result;
		}
		public String SetValue(String key, String value) 
		{
			// _hashcode is excluded because GetValue answers it with the session id; keys without
			// an underscore are refused and null is returned.
			if( key.StartsWith("_") && "_hashcode" != key )
			{
				settings.SetProperty(key, value);
				return value;
			}
			return null;
		}
		
		public String[] GetKeys()
		{	
			ItemList<String> keys = settings.GetPropertyNames();
			// The connection object key is appended so that enumerating keys lists it along with
			// the stored property names.
			keys.Add(MetadataCacheConnection.ConnectionObjectKey);
			String[] result = keys.e(typeof(String)) as String[];
			return result;
		}
		public String GetKeyName()
		{
			String result = "_connection";
			return result;
		}
	}
}
