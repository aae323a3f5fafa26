/*
 * Reads an XML profile file into a table of settings keyed by lowercased element name. ReadProfile
 * parses the file's bytes with XPathSegments, walks each child of the MelmeTroGlobalProfile root
 * and stores its text, while GetValue rereads the whole file on every call and looks up one key.
 * Every exception is swallowed, so a missing or malformed file yields an empty or partly filled
 * table.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using QuickBooksRequests;

namespace QuickBooksRequests {
  internal class GlobalProfileReader {
    private String fileName = null;

    public GlobalProfileReader(String a) {
      fileName = a;
    }

    /// <summary>Returns the value associated with the key in the global
    /// profile settings</summary>
    public String GetValue(String a) {
      Hashtable h = ReadProfile();

      // Keys were lowercased when stored, so lookup lowercases too; an absent key yields null.
      return (String)h[a.ToLower()];
    }

    /// <summary>Returns the global profile settings</summary>
    public Hashtable ReadProfile() {
      Hashtable settings = new Hashtable();
      System.IO.FileStream fs = null;

      try {
        if (System.IO.File.Exists( fileName )) {
          XPathSegments xN = new XPathSegments( this, this );
          xN.SetBuildDom( true );

          // read the file
          fs = new System.IO.FileStream( fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read );
          var b = new Byte[fs.Length];
          fs.Read( b, 0, b.Length );
          xN.Parse( ByteConverter.F( b ) );

          xN.SetXPath( "/MelmeTroGlobalProfile/" );
          for (Int32 i = 1; i <= xN.GetChildCount(); i++) {
            // Child positions are 1-based; the path goes back to the root after each child so
            // GetChildCount in the loop test counts root children again.
            xN.SetXPath( "/MelmeTroGlobalProfile/[" + i + "]" );
            String k = xN.GetElementName();
            String v = xN.GetText();

            // A repeated element name, in any letter case, overwrites the earlier value.
            settings[k.ToLower()] = v;

            xN.SetXPath( "/MelmeTroGlobalProfile/" );
          }
        }
      }
      catch (Exception) {
      }
      finally {
        if (fs != null)
          fs.Close();
      }

      return settings;
    }

    internal static String ProfileNamespaceUri = "http://www.melmetro.com/ns?Profile/v2/";
  }
}
