/*
 * Looks up license keys for component types in a table loaded once and kept in SavedLicenses. On
 * the first call, GetSavedLicenseKey picks one source. With no assembly given, it uses the app
 * domain's license file. Otherwise it uses a ".licenses" resource of the given assembly, the entry
 * assembly, or the first loaded assembly that has one. LoadLicenses deserializes that stream and
 * keeps the table only if its stored name matches the expected uppercase name. Later calls just
 * index the table by assembly-qualified type name.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.IO;
using System.Reflection;

namespace QuickBooksRequests {
/// <summary>
/// Supplies license keys saved in the resources of an assembly or in the
/// application's license file.
/// </summary>
internal sealed class ResourceLicenseContext : LicenseContext {
    /// <summary>
    /// Stays null until the first lookup, then holds either the loaded table or an empty one.
    /// </summary>
    internal System.Collections.Hashtable SavedLicenses;

    /// <summary>
    /// Gets a saved license key.
    /// </summary>
    public override string GetSavedLicenseKey(Type type, Assembly resourceAssembly) {
      // The source search runs only while no table exists; after that every call is a single
      // hashtable read.
      if (this.SavedLicenses == null) {
        Uri codeBase = null;
        if (resourceAssembly == null) {
          string licPath = AppDomain.CurrentDomain.SetupInformation.LicenseFile;
          System.Security.Permissions.FileIOPermission f = new System.Security.Permissions.FileIOPermission(System.Security.Permissions.PermissionState.Unrestricted);
          // Reading ApplicationBase runs under an unrestricted file permission assertion that the
          // finally block reverts even if the read throws.
          f.Assert();
          string baseDir;
          try {
            baseDir = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
          } finally {
            System.Security.CodeAccessPermission.RevertAssert();
          }
          // The license file path is resolved against the application base, so a relative name
          // like "app.exe.licenses" becomes a full URI.
          if (licPath != null && baseDir != null)
            codeBase = new Uri(new Uri(baseDir), licPath);
        }
        if (codeBase == null && resourceAssembly == null) {
          resourceAssembly = Assembly.GetEntryAssembly();
          if (resourceAssembly == null) {
            Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
            for (int i = 0; i < asms.Length; i++) {
              Assembly asm = asms[i];
              // Dynamic assemblies have no file code base to derive a resource name from.
              if (asm is System.Reflection.Emit.AssemblyBuilder) continue;
              // The resource name is the code base file name plus ".licenses", for example
              // "App.exe" gives "App.exe.licenses", with expected key "APP.EXE".
              var name = new Uri(asm.EscapedCodeBase, true).LocalPath;
              name = new FileInfo(name).Name;
              Stream s = asm.GetManifestResourceStream(name + ".licenses");
              if (s == null) {
               s = this.FindResourceStream(asm, name + ".licenses");
              }
              if (s != null) {
                this.LoadLicenses(s, name.ToUpper(System.Globalization.CultureInfo.InvariantCulture), this);
                // The scan stops at the first assembly that has the resource, even when its stored
                // name does not match.
                break;
              }
            }
          } else {
              var name = new Uri(resourceAssembly.EscapedCodeBase, true).LocalPath;
              name = new FileInfo(name).Name;
              string resName = name + ".licenses";
              Stream s = resourceAssembly.GetManifestResourceStream(resName);
              if (s == null) {
                // Try to do a case insensitive search.
                string realName = null;
                var comparer = System.Globalization.CultureInfo.InvariantCulture.CompareInfo;
                foreach (string other in resourceAssembly.GetManifestResourceNames()) {
                  if (comparer.Compare(other, resName, System.Globalization.CompareOptions.IgnoreCase) == 0) {
                    realName = other;
                    break;
                  }
                }
                if (realName != null)
                  s = resourceAssembly.GetManifestResourceStream(realName);
              }
              if (s != null)
                this.LoadLicenses(s, name.ToUpper(System.Globalization.CultureInfo.InvariantCulture), this);
          }
        }
        // Used only when no resource supplied a table.
        if (codeBase != null && SavedLicenses == null) {
          Stream s = ResourceLicenseContext.OpenLicenseStream(codeBase);
          if (s != null) {
            string[] segments = codeBase.Segments;
            string fileName = segments[segments.Length - 1];
            // The key is the last URI segment without its final extension: "App.exe.licenses"
            // becomes "App.exe", then "APP.EXE".
            string resourceName = fileName.Substring(0, fileName.LastIndexOf('.'));
            this.LoadLicenses(s, resourceName.ToUpper(System.Globalization.CultureInfo.InvariantCulture), this);
          }
        }
        // An empty table marks the search as done, so unknown types keep returning null without
        // new searches.
        if (SavedLicenses == null) {
          SavedLicenses = new System.Collections.Hashtable();
        }
      }
      return (string)SavedLicenses[type.AssemblyQualifiedName];
    }

    /// <summary>
    /// Swaps in the first case-insensitive match for the name; with no match, the original name is
    /// tried as is.
    /// </summary>
    private Stream FindResourceStream(Assembly assembly, string resourceName) {
     System.Globalization.CompareInfo compareInfo = System.Globalization.CultureInfo.InvariantCulture.CompareInfo;
     foreach (string candidate in assembly.GetManifestResourceNames()) {
      if (compareInfo.Compare(candidate, resourceName, System.Globalization.CompareOptions.IgnoreCase) == 0) {
        resourceName = candidate;
        break;
      }
     }
     Stream s = assembly.GetManifestResourceStream(resourceName);
     return s;
    }

    /// <summary>
    /// The stream must hold an object array whose first item equals key and whose second item is
    /// the table; otherwise SavedLicenses is left unchanged.
    /// </summary>
    internal void LoadLicenses(Stream stream, string key, ResourceLicenseContext context) {
      System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
      new System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter).PermitOnly();
      // Both permission changes are undone in the finally block, whether or not deserialization
      // throws.
      new System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter).Assert();
      object o;
      try {
        o = formatter.Deserialize(stream);
      } finally {
        System.Security.CodeAccessPermission.RevertAssert();
        System.Security.CodeAccessPermission.RevertPermitOnly();
      }
      if (o is object[]) {
        object[] entries = (object[])o;
        // This comparison is case-sensitive, which is why callers uppercase the name with the
        // invariant culture.
        if (entries[0] is String && ((string)entries[0]) == key) {
          context.SavedLicenses = (Hashtable)entries[1];
        }
      }
    }

    private static Stream OpenLicenseStream(System.Uri location) {
     Stream stream = null;
     System.Security.PermissionSet permissions = new System.Security.PermissionSet(System.Security.Permissions.PermissionState.Unrestricted);
     permissions.Assert();
     try {
       // Any failure to open the location is swallowed, and null is returned.
       stream = new System.Net.WebClient().OpenRead(location.ToString());
     } catch (Exception) {
     } finally {
       System.Security.CodeAccessPermission.RevertAssert();
     }
     return stream;
    }
}
}
