/*
 * Indexes provider types by name so they can later be found by kind. IndexAssembly scans an
 * assembly's public concrete types and files each into every bucket whose interface it implements
 * (1 session contexts, 2 text builders, 3 query writers, 4 query readers); GetIndexFor files each
 * CompiledScript of a ProviderDescriptor into the session-context bucket. Both register an
 * AssemblyIndex once per lowercased key under syncRoot. LookupByKind picks a bucket by kind number
 * and returns the first binding under a key. Each bucket has its own lock, separate from the one
 * on the assembly table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QuickBooksRequests;
using System.Reflection;
using System.Threading;

namespace QuickBooksRequests {
  internal sealed class MetadataIndex {
    private Hashtable assemblies = new Hashtable();

    private Object syncRoot = new Object();

    private MetadataIndex.IndexBucket sessionContexts = new MetadataIndex.IndexBucket(1);

    private MetadataIndex.IndexBucket textBuilders = new MetadataIndex.IndexBucket(2);

    private MetadataIndex.IndexBucket queryWriters = new MetadataIndex.IndexBucket(3);

    private MetadataIndex.IndexBucket queryReaders = new MetadataIndex.IndexBucket(4);

    private ErrorLogger logger = null;

    public MetadataIndex(ErrorLogger a)
    {
      logger = a;
    }

    public AssemblyIndex GetIndexFor(ProviderDescriptor a)
    {
      Object j = null;
      AssemblyIndex b = null;
      CompiledScript d;
      TypeBinding f;
      Boolean g = false;
      try
      {
        // Only the check-and-insert is locked; bucket filling below runs outside syncRoot, and a
        // repeat call with the same key returns the cached index without refilling.
        System.Threading.Monitor.Enter(j = this.syncRoot, ref g);
        b = (AssemblyIndex)assemblies[a.Y.I.ToLower()];
        if (b != null)
          return b;
        b = new AssemblyIndex(a);
        assemblies[a.Y.I.ToLower()] = b;
      }
      finally
      {
        if (g)
          System.Threading.Monitor.Exit(j);
      }
      // Each entry of a.L is cast to CompiledScript and bound by a.Y.I and its aka, going only
      // into the session-context bucket.
      for (int c = 0; c < a.L.U(); c++)
      {
        d = (CompiledScript)a.L.J(c);
        f = new TypeBinding();
        f.Identifier = a.Y.I;
        f.Category = d.aka;
        AddToBucket(f, sessionContexts);
        b.U(a.Y.I, d.aka, d.I().t());
      }
      return b;
    }

    public AssemblyIndex IndexAssembly(System.Reflection.Assembly a)
    {
      Object ab = null;
      AssemblyIndex b;
      System.Type c, d, f, g;
      System.Type[] i;
      TypeBinding r;
      Boolean u = false;
      try
      {
        System.Threading.Monitor.Enter(ab = this.syncRoot, ref u);
        b = (AssemblyIndex)assemblies[a.FullName.ToLower()];
        if (b != null)
          return b;
        b = new AssemblyIndex(a);
        assemblies[a.FullName.ToLower()] = b;
      }
      finally
      {
        if (u)
          System.Threading.Monitor.Exit(ab);
      }
      c = typeof(ISessionContext);
      d = typeof(ITextBuilder);
      f = typeof(IQueryWriter);
      g = typeof(IQueryReader);
      i = new System.Type[0];
      try
      {
        i = a.GetTypes();
      }
      catch (System.Reflection.ReflectionTypeLoadException j)
      {
        // Types from a partial load hold null for each type that failed, hence the null check
        // below.
        i = j.Types;
      }
      foreach (System.Type k in i)
      {
        if (k == null)
          continue;
        // Nested types are skipped as well, because IsPublic is false for them even when declared
        // public.
        if (!k.IsPublic || k.IsAbstract || k.IsInterface)
          continue;
        r = new TypeBinding();
        r.TargetType = k;
        // The checks are independent, so one type implementing two interfaces places the same
        // TypeBinding in two buckets.
        if (c.IsAssignableFrom(r.TargetType)) {
          AddToBucket(r, sessionContexts);
          b.W(r.TargetType, 1);
        }
        if (d.IsAssignableFrom(r.TargetType)) {
          AddToBucket(r, textBuilders);
          b.W(r.TargetType, 2);
        }
        if (f.IsAssignableFrom(r.TargetType)) {
          AddToBucket(r, queryWriters);
          b.W(r.TargetType, 3);
        }
        if (g.IsAssignableFrom(r.TargetType)) {
          AddToBucket(r, queryReaders);
          b.W(r.TargetType, 4);
        }
      }
      return b;
    }

    public AssemblyIndex FindByAssemblyName(String a)
    {
      System.Reflection.AssemblyName b;
      Boolean c = false;
      AssemblyIndex d;
      Object f = null;
      // Parsing through AssemblyName normalizes the string so it matches keys built from
      // Assembly.FullName in IndexAssembly; unindexed names give null.
      b = new System.Reflection.AssemblyName(a);
      try
      {
        System.Threading.Monitor.Enter(f = this.syncRoot, ref c);
        {
          d = (AssemblyIndex)assemblies[b.FullName.ToLower()];
        }
      }
      finally
      {
        if (c)
          System.Threading.Monitor.Exit(f);
      }
      return d;
    }

    public TypeBinding LookupByKind(String a, int b)
    {
      // Any kind other than 1 to 4 yields null.
      switch (b)
      {
        case 1:
          return FindFirst(a, sessionContexts);
        case 2:
          return FindFirst(a, textBuilders);
        case 3:
          return FindFirst(a, queryWriters);
        case 4:
          return FindFirst(a, queryReaders);
      }
      return null;
    }

    private TypeBinding FindFirst(String a, IndexBucket b)
    {
      Object g = null;
      IList<TypeBinding> c;
      Boolean d = false;
      try
      {
        System.Threading.Monitor.Enter(g = b.GetSyncRoot(), ref d);
        {
          c = b.Find(a);
          // Missing or empty keys give null; when several bindings share a key, the earliest added
          // wins.
          if (c == null || c.Count == 0) {
          {
            return null;
          }
          }
          return c[0];
        }
      }
      finally
      {
        if (d)
          System.Threading.Monitor.Exit(g);
      }
    }

    private void AddToBucket(TypeBinding a, IndexBucket b)
    {
      Boolean c = false;
      Object d = null;
      try
      {
        System.Threading.Monitor.Enter(d = b.GetSyncRoot(), ref c);
        {
          try
          {
            // Exceptions from AddEntry are discarded, so a binding whose keys fail to build is
            // dropped, keeping any keys added before the failure.
            b.AddEntry(a);
          }
          catch
          {
          }
        }
      }
      finally
      {
        if (c)
          System.Threading.Monitor.Exit(d);
      }
    }

    /// <summary>
    /// Maps string keys to lists of bindings; its kind number is passed to NameMapper.D when
    /// deriving extra keys.
    /// </summary>
    private sealed class IndexBucket
    {
      public IndexBucket(int a)
      {
        kind = a;
      }
      public Object GetSyncRoot()
      {
        Object a = syncRoot;
        return a;
      }
      public void AddEntry(TypeBinding a)
      {
        String c, d, g, i;
        // A type Bar in namespace Foo is keyed by "Foo.Bar" and by NameMapper.D("Foo.Bar", kind);
        // with no namespace the second input becomes ".Bar".
        if (a.TargetType != null) {
        {
          c = a.TargetType.FullName;
          d = a.TargetType.Namespace;
          AddKey(c, a);
          g = NameMapper.D(d + "." + a.TargetType.Name, kind);
          AddKey(g, a);
        }
        }
        // Script bindings are keyed by NameMapper.W of identifier and category plus the
        // NameMapper.D form of that key.
        if (a.Category != null && a.Identifier != null) {
        {
          i = NameMapper.W(a.Identifier, a.Category);
          AddKey(i, a);
          g = NameMapper.D(i, kind);
          AddKey(g, a);
        }
        }
      }
      public IList<TypeBinding> Find(String a)
      {
        IList<TypeBinding> b;
        b = GetList(a);
        return b;
      }
      private void AddKey(String a, TypeBinding b)
      {
        IList<TypeBinding> c;
        c = GetList(a);
        if (c == null) {
        {
          c = new List<TypeBinding>();
          // The Hashtable compares keys case-sensitively, and a binding added twice under one key
          // appears twice in the list.
          entries[a] = c;
        }
        }
        c.Add(b);
      }
      private IList<TypeBinding> GetList(String a)
      {
        IList<TypeBinding> b;
        b = (IList<TypeBinding>)entries[a];
        return b;
      }
      private int kind;
      private Hashtable entries = new Hashtable();
      private Object syncRoot = new Object();
    }
  }
}
