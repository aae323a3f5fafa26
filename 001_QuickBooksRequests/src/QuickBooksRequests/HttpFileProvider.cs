/*
 * Implements IStorageProvider over HTTP URLs, where only opening streams and extracting file names
 * work; rename, delete, directory creation and last-modified throw NotSupportedException. OpenRead
 * chooses by the mode string: a mode with 'w' wraps the request in PostRequestStream, so bytes
 * written become a POST body, and any other allowed mode sends the default GET and returns the
 * response stream. OpenWrite appends 'w' to the mode and delegates to OpenRead. Each request
 * carries the process's default credentials.
 */
using System;
using System.IO;
using System.Net;
using QuickBooksRequests;
using System.Linq;

namespace QuickBooksRequests {
  /// <summary>
  ///   Performs file I/O on files accessed via an HTTP URL.
  /// </summary>
  internal sealed class HttpFileProvider : IStorageProvider {
    // Open a file via HTTP
    public Stream OpenRead(String a, String b, Boolean c) {
      // trap unsupported file operations
      if (b.IndexOf( 'w' ) >= 0 && b.IndexOf( 'r' ) >= 0)
        throw new NotSupportedException( "Can't read and write to HTTP files at the same time" );
      else if (b.IndexOf( '+' ) >= 0)
        throw new NotSupportedException( "Appending to HTTP files not supported at this time" );

      // create an HTTP request object
      var req = (HttpWebRequest) HttpWebRequest.Create( a );
      req.UseDefaultCredentials = true;

      Stream str;
      // Examples: "w" posts, "r" or "rb" reads, while "rw" and any mode with '+' were already
      // rejected above.
      if (b.IndexOf( 'w' ) >= 0) {
        str = new PostRequestStream( req );
      }
      else {
        // GetResponse sends the request and blocks; HTTP error statuses surface as WebException
        // rather than a stream.
        var res = (HttpWebResponse)req.GetResponse();

        str = res.GetResponseStream();
      }

      return str;
    }

    // Move a file (not supported)
    public void Rename(String a, String b) {
      throw new NotSupportedException( "Move() not supported for HTTP access" );
    }

    // Delete a file (not supported)
    public void Delete2(String a) {
      throw new NotSupportedException( "Delete() not supported for HTTP access" );
    }

    // Create a directory (not supported)
    public void CreateDirectory(String a) {
      throw new NotSupportedException( "CreateDir() not supported for HTTP access" );
    }

    // Get the file name (just the name part) from a URL
    public String GetFileName(String a) {
      Uri u = new Uri( a );
      var name = Path.GetFileName( u.AbsolutePath );

      return name;
    }

    // Not supported for HTTP access
    public Int64 GetLastModified(String a) {
      throw new NotSupportedException( "GetLastModified() not supported for HTTP access" );
    }

    // Open a file for writing via HTTP
    public Stream OpenWrite(String a, String b, Boolean c) {
      // open file
      return OpenRead( a, b + "w", c );
    }

    /// <summary>
    /// Forwards every Stream member to the request body stream; the upload is only completed when
    /// this stream is disposed.
    /// </summary>
    private sealed class PostRequestStream : Stream {
      public PostRequestStream(HttpWebRequest _hwr) {
        _hws = _hwr;
        // The method must be set before GetRequestStream, which starts the request with the POST
        // verb.
        _hws.Method = "POST";
        _httpStream = _hwr.GetRequestStream();
      }

      protected override void Dispose(Boolean disposing) {
        if (disposing && _httpStream != null) {
          // The body stream is closed first, then GetResponse completes the POST and its response
          // is closed unread.
          _httpStream.Dispose();
          // close the request
          _hws.GetResponse().Close();
          // Clearing the field makes a second Dispose do nothing.
          _httpStream = null;
        }

      }

      public override int EndRead(IAsyncResult asyncResult) {
        return _httpStream.EndRead( asyncResult );
      }

      public override void EndWrite(IAsyncResult asyncResult) {
        _httpStream.EndWrite( asyncResult );
      }

      public override void Flush() {
        _httpStream.Flush();
      }

      public override int Read(Byte[] buffer, int offset, int count) {
        return _httpStream.Read( buffer, offset, count );
      }

      public override int ReadByte() {
        return _httpStream.ReadByte();
      }

      public override Int64 Seek(Int64 offset, SeekOrigin origin) {
        return _httpStream.Seek( offset, origin );
      }

      public override void SetLength(Int64 value) {
        _httpStream.SetLength( value );
      }

      public override void Write(Byte[] buffer, int offset, int count) {
        _httpStream.Write( buffer, offset, count );
      }

      public override void WriteByte(Byte value) {
        _httpStream.WriteByte( value );
      }

      public override Boolean CanRead {
        get {
          return _httpStream.CanRead;
        }
      }

      public override Boolean CanSeek {
        get {
          return _httpStream.CanSeek;
        }
      }

      public override Boolean CanWrite {
        get {
          return _httpStream.CanWrite;
        }
      }

      public override Int64 Length {
        get {
          return _httpStream.Length;
        }
      }

      public override Int64 Position {
        get {
          return _httpStream.Position;
        }
        set {
          _httpStream.Position = value;
        }
      }

      /// <summary>
      /// The request is kept so Dispose can fetch its response.
      /// </summary>
      private HttpWebRequest _hws;
      private Stream _httpStream;
    }
  }
}
