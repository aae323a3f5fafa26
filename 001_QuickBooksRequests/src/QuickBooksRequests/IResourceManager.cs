/*
 * Certificate store manager: opening with host, port, timeout, certificate, record handle,
 * connection list and credentials, choosing a store, opening records from bytes or text, finding
 * certificates by subject, importing and exporting, and managing a native handle.
 */
using nsoftware.Sys.Internal.Public;
using System;

namespace QuickBooksRequests
{
  internal interface IResourceManager
  {
    /// <summary>
    /// Open and Reopen take identical nine-argument lists, so a call can switch between them
    /// without reordering arguments.
    /// </summary>
    void Open(string host, int port, int timeout, NativeCertificate certificate, IRecordHandle handle, ConnectionList connections, string user, int flags, string password);
    void Initialize(GPS settings);
    void SetStore(string storeName);
    IRecordHandle OpenRecord(string name, byte[] data);
    IRecordHandle OpenRecord(string name, string data);
    void Import(string name, string data);
    NativeCertificate[] FindCertificates(string subject);
    /// <summary>
    /// GetHandle and SetHandle exchange the raw IntPtr, with Release declared alongside.
    /// </summary>
    IntPtr GetHandle();
    int GetErrorCode();
    string Lookup(string name, string key);
    bool Exists(string name);
    string Normalize(string value);
    ISecretKeyProvider GetSecretKey(string name, string password);
    string Encode(string name, byte[] data);
    IKeyHandleProvider GetKeyHandle(string name, byte[] data);
    void Export(string name, string path, string password, int format);
    void ExportBytes(byte[] data, string path, string password, int format);
    void Reopen(string host, int port, int timeout, NativeCertificate certificate, IRecordHandle handle, ConnectionList connections, string user, int flags, string password);
    void Store(int index, byte[] data, string name);
    void Release();
    void SetHandle(IntPtr handle);

    string Format(byte[] data, long offset, int length, string encoding);
  }
}
