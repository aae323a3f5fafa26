/*
 * Wraps a NativeCertificate behind a managed certificate object. Every constructor, property and
 * method forwards to the single wrapped instance and rethrows any SdkException as
 * InteropException. Byte arrays handed to the constructors and to the EncodedB and StoreB setters
 * are cloned first, so later changes to the caller's array do not reach the wrapped instance. The
 * Encoded and Store string properties are text views of the same data as EncodedB and StoreB,
 * converted by EncodingHelper using the charset the wrapped instance reports through
 * INativeHandle. Dispose releases the wrapped instance and clears the field, and Clone returns a
 * new wrapper around the wrapped instance's Clone result.
 */
using QuickBooksRequests;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace System.Data.CData.QuickBooks {
  /// <summary>
  /// The converter and serializer types are named by assembly-qualified strings. They are resolved
  /// by name only when design-time tooling asks for them, not referenced at compile time.
  /// </summary>
  [TypeConverter("nsoftware.InQB.ObjectInstanceConverter, nsoftware.InQB.Design, Version=6.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
  [DesignerSerializer("nsoftware.InQB.ObjectInstanceSerializer, nsoftware.InQB.Design, Version=6.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf","System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public class Certificate : IDisposable, ICloneable, IDescriptionProvider {
    /// <summary>
    /// The single wrapped instance that every member forwards to; it is null after Dispose.
    /// </summary>
    private NativeCertificate obj = null;

    public Certificate() {
      obj = new NativeCertificate();
    }
    /// <summary>
    /// A load failure surfaces as an InteropException wrapping the SdkException, the same
    /// translation every member here applies.
    /// </summary>
    public Certificate(string certificateFile)
      {try{obj = new NativeCertificate(certificateFile);}catch(SdkException __ex){throw new InteropException(__ex);}}
    /// <summary>
    /// A null array is passed through as null; otherwise a copy is handed over, so the caller may
    /// reuse its buffer.
    /// </summary>
    public Certificate(byte[] certificateData)
      {try{obj = new NativeCertificate(certificateData == null ? null : (byte[])(certificateData.Clone()));}catch(SdkException __ex){throw new InteropException(__ex);}}
    /// <summary>
    /// The store type enum is passed as its int value, which is the form the native constructor
    /// takes.
    /// </summary>
    public Certificate(CertStoreTypes certStoreType, string store, string storePassword, string subject)
      {try{obj = new NativeCertificate((int)certStoreType, store, storePassword, subject);}catch(SdkException __ex){throw new InteropException(__ex);}}
    public Certificate(CertStoreTypes certStoreType, string store, string storePassword, byte[] encoded)
      {try{obj = new NativeCertificate((int)certStoreType, store, storePassword, encoded == null ? null : (byte[])(encoded.Clone()));}catch(SdkException __ex){throw new InteropException(__ex);}}
    /// <summary>
    /// These variants pass the store as a byte array rather than a string. The blob and any encoded
    /// certificate are each copied when not null.
    /// </summary>
    public Certificate(CertStoreTypes certStoreType, byte[] storeBlob, string storePassword, string subject)
      {try{obj = new NativeCertificate((int)certStoreType, storeBlob == null ? null : (byte[])(storeBlob.Clone()), storePassword, subject);}catch(SdkException __ex){throw new InteropException(__ex);}}
    public Certificate(CertStoreTypes certStoreType, byte[] storeBlob, string storePassword, byte[] encoded)
      {try{obj = new NativeCertificate((int)certStoreType, storeBlob == null ? null : (byte[])(storeBlob.Clone()), storePassword, encoded == null ? null : (byte[])(encoded.Clone()));}catch(SdkException __ex){throw new InteropException(__ex);}}

    /// <summary>
    /// Wraps an existing native instance without copying it, so this wrapper and the caller share
    /// one object. Unwrap hands back that same instance.
    /// </summary>
    internal Certificate(NativeCertificate obj) { this.obj = obj; }
    internal NativeCertificate Unwrap() { return obj; }

    /// <summary>
    /// DefaultValue attributes only tell designers and serializers which value counts as the
    /// default; they do not set the property.
    /// </summary>
    [DefaultValue("")]
    public string EffectiveDate {
      get {
        try {
          return obj.GetEffectiveDate();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }

    /// <summary>
    /// Raw bytes of the encoded certificate. The setter copies the array, while the getter returns
    /// whatever the native side gives.
    /// </summary>
    public byte[] EncodedB {
      get {
        try {
          return obj.GetEncoded();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
      set {
        try {
          obj.SetEncoded(value == null ? null : (byte[])(value.Clone()));
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }
    /// <summary>
    /// The same data as EncodedB, read and written as text. The charset is fetched from the wrapped
    /// instance on every call, so the text follows its current setting.
    /// </summary>
    public string Encoded {
      get {
        try {
          return EncodingHelper.Decode(obj.GetEncoded(), ((INativeHandle)obj).GetCharset());
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
      set {
        try {
          obj.SetEncoded(EncodingHelper.Encode(value, ((INativeHandle)obj).GetCharset()));
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }
    /// <summary>
    /// Unlike the EncodedB setter, this passes the caller's array uncopied, together with the
    /// offset and length of the portion to use.
    /// </summary>
    public void SetEncoded(byte[] encoded, int offset, int length)
      {try{obj.SetEncodedRange(encoded, offset, length);}catch(SdkException __ex){throw new InteropException(__ex);}}

    [DefaultValue("")]
    public string ExpirationDate {
      get {
        try {
          return obj.GetExpirationDate();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }

    [DefaultValue("")]
    public string ExtendedKeyUsage {
      get {
        try {
          return obj.GetExtendedKeyUsage();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
      set {
        try {
          obj.SetExtendedKeyUsage(value);
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }

    [DefaultValue("")]
    public string Fingerprint {
      get {
        try {
          return obj.GetFingerprint();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }

    [DefaultValue("")]
    public string Issuer {
      get {
        try {
          return obj.GetIssuer();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }

    [DefaultValue("")]
    public string PrivateKey {
      get {
        try {
          return obj.GetPrivateKey();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }

    [DefaultValue(false)]
    public bool PrivateKeyAvailable {
      get {
        try {
          return obj.GetPrivateKeyAvailable();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }

    [DefaultValue("")]
    public string PrivateKeyContainer {
      get {
        try {
          return obj.GetPrivateKeyContainer();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }

    [DefaultValue("")]
    public string PublicKey {
      get {
        try {
          return obj.GetPublicKey();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }

    [DefaultValue("")]
    public string PublicKeyAlgorithm {
      get {
        try {
          return obj.GetPublicKeyAlgorithm();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
      set {
        try {
          obj.SetPublicKeyAlgorithm(value);
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }

    [DefaultValue(0)]
    public int PublicKeyLength {
      get {
        try {
          return obj.GetPublicKeyLength();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }

    [DefaultValue("")]
    public string SerialNumber {
      get {
        try {
          return obj.GetSerialNumber();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }

    [DefaultValue("")]
    public string SignatureAlgorithm {
      get {
        try {
          return obj.GetSignatureAlgorithm();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }

    /// <summary>
    /// The store as raw bytes, copied on set. Store and SetStore work on the same value.
    /// </summary>
    public byte[] StoreB {
      get {
        try {
          return obj.GetStore();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
      set {
        try {
          obj.SetStore(value == null ? null : (byte[])(value.Clone()));
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }
    /// <summary>
    /// Text view of StoreB, converted with the wrapped instance's charset on each access.
    /// </summary>
    public string Store {
      get {
        try {
          return EncodingHelper.Decode(obj.GetStore(), ((INativeHandle)obj).GetCharset());
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
      set {
        try {
          obj.SetStore(EncodingHelper.Encode(value, ((INativeHandle)obj).GetCharset()));
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }
    /// <summary>
    /// Passes the caller's array uncopied with the offset and length of the slice, unlike the
    /// StoreB setter.
    /// </summary>
    public void SetStore(byte[] store, int offset, int length)
      {try{obj.SetStoreRange(store, offset, length);}catch(SdkException __ex){throw new InteropException(__ex);}}

    [DefaultValue("")]
    public string StorePassword {
      get {
        try {
          return obj.GetStorePassword();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
      set {
        try {
          obj.SetStorePassword(value);
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }

    /// <summary>
    /// Converted through int in both directions. C# enum casts do not validate, so an int returned
    /// by the native side that matches no named value still comes back as a CertStoreTypes value.
    /// </summary>
    [DefaultValue(CertStoreTypes.cstUser)]
    public CertStoreTypes StoreType {
      get {
        try {
          return (CertStoreTypes)obj.GetStoreType();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
      set {
        try {
          obj.SetStoreType((int)value);
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }

    [DefaultValue("")]
    public string Subject {
      get {
        try {
          return obj.GetSubject();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
      set {
        try {
          obj.SetSubject(value);
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }

    [DefaultValue("")]
    public string SubjectAltNames {
      get {
        try {
          return obj.GetSubjectAltNames();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }

    [DefaultValue("")]
    public string ThumbprintMD5 {
      get {
        try {
          return obj.GetThumbprintMD5();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }

    [DefaultValue("")]
    public string ThumbprintSHA1 {
      get {
        try {
          return obj.GetThumbprintSHA1();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }

    [DefaultValue("")]
    public string Usage {
      get {
        try {
          return obj.GetUsage();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
      set {
        try {
          obj.SetUsage(value);
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }

    /// <summary>
    /// The flags go through as a plain int with no checking on this side.
    /// </summary>
    [DefaultValue(0)]
    public int UsageFlags {
      get {
        try {
          return obj.GetUsageFlags();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
      set {
        try {
          obj.SetUsageFlags(value);
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }

    [DefaultValue("")]
    public string Version {
      get {
        try {
          return obj.GetVersion();
        }catch(SdkException __ex){
          throw new InteropException(__ex);
        }
      }
    }

    /// <summary>
    /// Disposes the wrapped instance only when it implements IDisposable, but clears the field in
    /// every case. A second Dispose does nothing. Any other member used afterwards throws
    /// NullReferenceException, which the SdkException handlers do not catch.
    /// </summary>
    public void Dispose() {
      if (obj != null && obj is IDisposable) ((IDisposable) obj).Dispose();
      obj = null;
    }

    public object Clone() {
      // This call is not inside the SdkException translation, so any exception from the native
      // Clone propagates unchanged.
      object __retVal = new Certificate((NativeCertificate)obj.Clone());
      return __retVal;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      string[] __retVal;
      if (obj is IDescriptionProvider) __retVal = ((IDescriptionProvider) obj).GetDescriptiveProps();
      else __retVal = new string[0];
      return __retVal;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      bool __retVal;
      if (obj is IDescriptionProvider) __retVal = ((IDescriptionProvider) obj).GetShouldSerialize();
      else __retVal = false;
      return __retVal;
    }
  }
}
