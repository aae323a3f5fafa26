/*
 * Serves profile requests for a document by combining a static per-user cache, a "profile"
 * provider event and the global profile file. Attach reads the file named by the request options,
 * then for a "get" action reuses a cached IPropertyMap keyed by user or "_global"; otherwise it
 * takes the write lock, raises the event through ProviderHost when enabled, writes the returned
 * profile:* values into attrs and caches the result. File settings are then written as profile:key
 * entries before a.Ps() runs. GetCurrentUser always returns null, so only the "_global" slot is
 * reached.
 */
using System;
using System.Collections;
using QuickBooksRequests;

namespace QuickBooksRequests {
  /// <summary>Action module for the profile operation</summary>
  internal class ProfileOperation : ISessionContext {
    private String GetCurrentUser() {
      String r = null;
      return r;
    }

    public String GetSessionId() {
      return "<mirorel:info desc='Manages MelmeTro profile settings.'>" +
             ProfileSchema.NamespaceDeclaration +
             ProfileSchema.ActionInputDeclaration +
             ProfileSchema.ProfileInputDeclaration + 
             ProfileSchema.ProfileOutputDeclaration + 
             "</mirorel:info>";
    }

    /// <summary>Lookup and return the named property</summary>
    public String GetProfileValue(String a) {
      String v;

      String user = GetCurrentUser();

      cacheLock.EnterReadLock();

      try {
        // The name is prefixed, so a = "theme" is read as "profile:theme"; with nothing cached the
        // result is null.
        if (user != null && user.Length > 0 && profileCache.Contains( user ))
          v = ((IPropertyMap)profileCache[user]).PX( "profile:" + a );
        else if ((user == null || user.Length == 0) && profileCache.Contains( "_global" ))
          v = ((IPropertyMap)profileCache["_global"]).PX( "profile:" + a );
        else
          v = null;
      }
      finally {
        cacheLock.ExitReadLock();
      }

      return v;
    }

    public void Attach(IDocumentModel a) {
      RequestContext ic = ((ProviderBridge)a).B();
      GlobalProfileReader gps = new GlobalProfileReader( ic.responseOptions.O );
      Hashtable profile = gps.ReadProfile();

      IPropertyMap attrs = a.Po();

      IPropertyMap txn = a.Pi();
      txn.Pu( attrs );

      String user = GetCurrentUser();
      String action = a.Yh( "action" );

      Boolean alreadyGot = false;

      cacheLock.EnterReadLock();

      try {
        // Only a "get" action can be served from cache; any other action always goes through the
        // event.
        if (action.ToLower().Equals( "get" ) && user != null && user.Length > 0 && profileCache.Contains( user )) {
          IPropertyMap stored = (IPropertyMap)profileCache[user];
          attrs.Pu( stored );
          alreadyGot = true;
        }
        else if (action.ToLower().Equals( "get" ) && (user == null || user.Length == 0) && profileCache.Contains( "_global" )) {
          IPropertyMap stored = (IPropertyMap)profileCache["_global"];
          attrs.Pu( stored );
          alreadyGot = true;
        }
      }
      finally {
        cacheLock.ExitReadLock();
      }

      // The read lock is released before the write lock is taken, since ReaderWriterLockSlim by
      // default does not allow upgrading a held read lock.
      if (!alreadyGot) {
        cacheLock.EnterWriteLock();

        try {
          ProviderHost ctl = new ProviderHost( ic.responseOptions.O, ic.responseOptions.m );

          if (ctl.IsEnabled( "profile" )) {
            IPropertyMap args = ctl.GetDataService();
            args.Pu( a.Pg() );
            args.Po( "user", user );
            args.Po( "action", action );

            ctl.Attach( "profile", args );

            IPropertyMap[] res = ctl.GetParameterValues();
            // A null result is an error, while an empty array leaves attrs as they were and is
            // still cached.
            if (res == null)
              throw new FileReadException( "mirorelProfile", "An unexpected exception happened in profile event." );
            else if (res != null && res.Length > 0) {
              IPropertyMap data = res[0];
              foreach (var k in data.PA()) {
                // Only keys starting "profile:" are copied; those ending in "_global" also go into
                // txn.
                if (k.StartsWith( "profile:" )) {
                  attrs.Po( k, data.PX( k ) );

                  if (k.EndsWith( "_global" ))
                    txn.Po( k, data.PX( k ) );
                }
              }
            }
          }

          IPropertyMap here = a.Pi();
          here.Pu( attrs );

          if (user == null || user.Length == 0) {
            // The cache slot is overwritten after every miss, whatever the action.
            profileCache["_global"] = here;
          }
          else if (user != null && user.Length > 0) {
            profileCache[user] = here;

            here = (IPropertyMap)profileCache["_global"];
            here.Pu( txn );
          }
        }
        finally {
          cacheLock.ExitWriteLock();
        }
      }

      // File values are applied last, after any cached or event values have been written.
      foreach (String key in profile.Keys) {
        attrs.Po( "profile:" + key, (String)profile[key] );
      }

      a.Ps();
    }

    /// <summary>
    /// Shared by all instances and guarded by cacheLock.
    /// </summary>
    private static Hashtable profileCache = new Hashtable();
    private static System.Threading.ReaderWriterLockSlim cacheLock = new System.Threading.ReaderWriterLockSlim();
  }
}
