/*
 * Loads one X.509 certificate, with its private key when one is available, from a certificate
 * store of the user or machine, a PKCS#12 or PEM file or blob, or encoded bytes, and reports its
 * fields. Store type, store, password and either a subject or an encoded certificate are kept as
 * settings; the setters that change them clear the loaded flag, and the next getter calls Cert,
 * which runs Find once and caches the result, null included. Find gets candidates from OpenStore,
 * which hands PKCS#12 data to Pfx and PEM or DER data to Pem. Pem reads private keys with the
 * small DER reader made of RsaKey, ReadTag and ReadInteger, while GetPrivateKey writes a key back
 * out with WriteTlv.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace QuickBooksRequests
{
	// A certificate, with its private key when the store holds it, read from a certificate store of the user or the
	// machine, a PFX or PEM file or data (CertStoreTypes), or given encoded. Store, password and subject (or the encoded
	// certificate) select it; it is read when first needed. Behind the public Certificate and the servers' SSL certificate.
	internal class NativeCertificate : INativeHandle, IDisposable
	{
		/// <summary>
		/// Store types that OpenStore accepts; any other value makes it throw an SdkException.
		/// </summary>
		private const int User = 0, Machine = 1, PfxFile = 2, PfxBlob = 3, PemKeyFile = 6, PemKeyBlob = 7, PublicKeyFile = 8, PublicKeyBlob = 9, Auto = 99;
		/// <summary>
		/// Error code of each SdkException raised here for a certificate that cannot be read or
		/// found.
		/// </summary>
		private const int LoadError = 280;

		private int storeType;
		/// <summary>
		/// The store name or file path as UTF-8 for the system store and file types, or the store
		/// data itself for the blob types.
		/// </summary>
		private byte[] store = new byte[0];
		private string storePassword = "";
		private string subject = "";
		/// <summary>
		/// When non-empty, selects the certificate by its encoding and takes priority over subject
		/// in Find.
		/// </summary>
		private byte[] encoded = new byte[0];
		/// <summary>
		/// Overrides set by their setters; null means the value is read from the certificate.
		/// </summary>
		private string usage, extendedKeyUsage, publicKeyAlgorithm;
		/// <summary>
		/// -1 means no override was set.
		/// </summary>
		private int usageFlags = -1;
		private X509Certificate2 certificate;
		/// <summary>
		/// True once Find has run and its result, null included, is cached in certificate.
		/// </summary>
		private bool loaded;

		public NativeCertificate()
		{
		}

		// A certificate file (PEM or DER).
		public NativeCertificate(string certificateFile) : this(PublicKeyFile, certificateFile, "", "*")
		{
		}

		// An encoded certificate (PEM, base64 or DER).
		public NativeCertificate(byte[] certificateData)
		{
			// Reading at once surfaces a bad encoding as an SdkException from the constructor;
			// with no store, Find builds the certificate from these bytes alone.
			this.encoded = certificateData ?? new byte[0];
			this.Cert();
		}

		/// <summary>
		/// The store given as text becomes UTF-8 bytes, which OpenStore turns back into the same
		/// name or path.
		/// </summary>
		public NativeCertificate(int storeType, string store, string storePassword, string subject) : this(storeType, Bytes(store), storePassword, subject)
		{
		}

		public NativeCertificate(int storeType, string store, string storePassword, byte[] encoded) : this(storeType, Bytes(store), storePassword, encoded)
		{
		}

		public NativeCertificate(int storeType, byte[] store, string storePassword, string subject)
		{
			this.storeType = storeType;
			this.store = store ?? new byte[0];
			this.storePassword = storePassword ?? "";
			this.subject = subject ?? "";
			// Loads at once, so a missing file, wrong password or unknown store type throws from
			// the constructor.
			this.Cert();
		}

		public NativeCertificate(int storeType, byte[] store, string storePassword, byte[] encoded)
		{
			this.storeType = storeType;
			this.store = store ?? new byte[0];
			this.storePassword = storePassword ?? "";
			this.encoded = encoded ?? new byte[0];
			this.Cert();
		}

		public string GetCharset()
		{
			return "UTF-8";
		}

		public object Clone()
		{
			// MemberwiseClone shares the store and encoded arrays, which the setters replace
			// rather than change; the certificate gets its own X509Certificate2 object, so Reset
			// in Dispose of one leaves the other's object alone.
			NativeCertificate copy = (NativeCertificate)this.MemberwiseClone();
			copy.certificate = this.certificate == null ? null : new X509Certificate2(this.certificate);
			return copy;
		}

		public void Dispose()
		{
			if (this.certificate != null)
			{
				this.certificate.Reset();
			}
			this.certificate = null;
			// Clearing loaded makes the next getter read the certificate again from the settings.
			this.loaded = false;
		}

		// The selected certificate for SSL; an error when none matches.
		internal X509Certificate2 ToX509()
		{
			X509Certificate2 cert = this.Cert();
			if (cert == null)
			{
				throw new SdkException(LoadError, "No certificate matches the subject \"" + this.subject + "\" in the certificate store.");
			}
			return cert;
		}

		// Base64 text of a DER certificate, as Encoded and the SSL authentication events carry it.
		internal static byte[] Encode(byte[] der)
		{
			return Encoding.ASCII.GetBytes(Convert.ToBase64String(der));
		}

		// DER bytes of a certificate given as DER, base64 text or PEM.
		internal static byte[] Der(byte[] data)
		{
			// A first byte of 0x30, a DER SEQUENCE tag, is taken as DER and returned as is.
			if (data.Length > 0 && data[0] == 0x30)
			{
				return data;
			}
			string text = Encoding.ASCII.GetString(data);
			int begin = text.IndexOf("-----BEGIN CERTIFICATE-----", StringComparison.Ordinal);
			if (begin >= 0)
			{
				// Skips the 27 characters of the BEGIN marker, so the substring is the base64 body
				// up to the END marker.
				begin += 27;
				text = text.Substring(begin, text.IndexOf("-----END", begin, StringComparison.Ordinal) - begin);
			}
			// Without a PEM marker the whole text is read as base64.
			return Convert.FromBase64String(text.Trim());
		}

		public byte[] GetEncoded()
		{
			X509Certificate2 cert = this.Cert();
			// Before a certificate is found, the bytes last set are returned as given; once one is
			// loaded, its encoding comes back as base64 text whatever form was set.
			return cert == null ? this.encoded : Encode(cert.RawData);
		}

		public void SetEncoded(byte[] value)
		{
			this.encoded = value ?? new byte[0];
			this.loaded = false;
		}

		public void SetEncodedRange(byte[] data, int offset, int length)
		{
			byte[] value = new byte[length];
			Array.Copy(data, offset, value, 0, length);
			this.SetEncoded(value);
		}

		public byte[] GetStore()
		{
			return this.store;
		}

		public void SetStore(byte[] value)
		{
			this.store = value ?? new byte[0];
			this.loaded = false;
		}

		public void SetStoreRange(byte[] data, int offset, int length)
		{
			byte[] value = new byte[length];
			Array.Copy(data, offset, value, 0, length);
			this.SetStore(value);
		}

		public string GetStorePassword()
		{
			return this.storePassword;
		}

		public void SetStorePassword(string value)
		{
			this.storePassword = value ?? "";
			this.loaded = false;
		}

		public int GetStoreType()
		{
			return this.storeType;
		}

		public void SetStoreType(int value)
		{
			this.storeType = value;
			this.loaded = false;
		}

		public string GetSubject()
		{
			X509Certificate2 cert = this.Cert();
			return cert == null ? this.subject : cert.Subject;
		}

		// Selects the certificate of the store whose subject is or contains the value ("*": the first one).
		public void SetSubject(string value)
		{
			this.subject = value ?? "";
			// Clearing encoded lets the subject decide, since Find prefers encoded data whenever
			// there is any.
			this.encoded = new byte[0];
			this.loaded = false;
		}

		public string GetIssuer()
		{
			X509Certificate2 cert = this.Cert();
			return cert == null ? "" : cert.Issuer;
		}

		public string GetEffectiveDate()
		{
			X509Certificate2 cert = this.Cert();
			return cert == null ? "" : FormatDate(cert.NotBefore);
		}

		public string GetExpirationDate()
		{
			X509Certificate2 cert = this.Cert();
			return cert == null ? "" : FormatDate(cert.NotAfter);
		}

		public string GetSerialNumber()
		{
			X509Certificate2 cert = this.Cert();
			return cert == null ? "" : cert.SerialNumber;
		}

		public string GetVersion()
		{
			X509Certificate2 cert = this.Cert();
			return cert == null ? "" : cert.Version.ToString(CultureInfo.InvariantCulture);
		}

		public string GetSignatureAlgorithm()
		{
			X509Certificate2 cert = this.Cert();
			return cert == null ? "" : (cert.SignatureAlgorithm.FriendlyName ?? cert.SignatureAlgorithm.Value);
		}

		// MD5 thumbprint as colon separated hex.
		public string GetFingerprint()
		{
			X509Certificate2 cert = this.Cert();
			return cert == null ? "" : Hex(Hash(MD5.Create(), cert.RawData), ":");
		}

		public string GetThumbprintMD5()
		{
			X509Certificate2 cert = this.Cert();
			return cert == null ? "" : Hex(Hash(MD5.Create(), cert.RawData), "");
		}

		public string GetThumbprintSHA1()
		{
			X509Certificate2 cert = this.Cert();
			return cert == null ? "" : Hex(Hash(SHA1.Create(), cert.RawData), "");
		}

		public string GetSubjectAltNames()
		{
			X509Certificate2 cert = this.Cert();
			// Formatted on one line by the platform; "" when there is no certificate or it lacks
			// the extension.
			X509Extension names = cert == null ? null : cert.Extensions["2.5.29.17"];
			return names == null ? "" : names.Format(false);
		}

		// Base64 of the public key (for RSA the PKCS#1 RSAPublicKey).
		public string GetPublicKey()
		{
			X509Certificate2 cert = this.Cert();
			return cert == null ? "" : Convert.ToBase64String(cert.GetPublicKey());
		}

		public string GetPublicKeyAlgorithm()
		{
			X509Certificate2 cert = this.Cert();
			// An override set by SetPublicKeyAlgorithm wins; without one, the OID's friendly name,
			// or its dotted value when the platform has no name for it.
			if (this.publicKeyAlgorithm != null || cert == null)
			{
				return this.publicKeyAlgorithm ?? "";
			}
			return cert.PublicKey.Oid.FriendlyName ?? cert.PublicKey.Oid.Value;
		}

		public void SetPublicKeyAlgorithm(string value)
		{
			this.publicKeyAlgorithm = value;
		}

		public int GetPublicKeyLength()
		{
			X509Certificate2 cert = this.Cert();
			try
			{
				// PublicKey.Key throws NotSupportedException for key algorithms the platform
				// cannot expose that way; those report 0.
				return cert == null ? 0 : cert.PublicKey.Key.KeySize;
			}
			catch (NotSupportedException)
			{
				return 0;
			}
		}

		public bool GetPrivateKeyAvailable()
		{
			X509Certificate2 cert = this.Cert();
			return cert != null && cert.HasPrivateKey;
		}

		public string GetPrivateKeyContainer()
		{
			X509Certificate2 cert = this.Cert();
			try
			{
				// Only keys held by a CSP have a container name; other keys, and keys whose access
				// fails, give "".
				ICspAsymmetricAlgorithm key = cert != null && cert.HasPrivateKey ? cert.PrivateKey as ICspAsymmetricAlgorithm : null;
				return key == null ? "" : key.CspKeyContainerInfo.KeyContainerName;
			}
			catch (Exception ex) when (ex is CryptographicException || ex is NotSupportedException)
			{
				return "";
			}
		}

		// Base64 of the RSA private key (PKCS#1 RSAPrivateKey); "" when there is none or it cannot be exported.
		public string GetPrivateKey()
		{
			X509Certificate2 cert = this.Cert();
			try
			{
				RSA key = cert != null && cert.HasPrivateKey ? cert.PrivateKey as RSA : null;
				if (key == null)
				{
					return "";
				}
				RSAParameters p = key.ExportParameters(true);
				MemoryStream body = new MemoryStream();
				// The leading one-byte zero array is the PKCS#1 version 0; the other values follow
				// in RSAPrivateKey order.
				foreach (byte[] value in new byte[][] { new byte[1], p.Modulus, p.Exponent, p.D, p.P, p.Q, p.DP, p.DQ, p.InverseQ })
				{
					// A DER INTEGER is signed, so a value whose top bit is set gets 0x00 in front:
					// a modulus starting C3 is written 00 C3.
					byte[] integer = value.Length > 0 && value[0] >= 0x80 ? Concat(new byte[1], value) : value;
					WriteTlv(body, 0x02, integer);
				}
				MemoryStream der = new MemoryStream();
				// The nine INTEGERs go into one SEQUENCE. ExportParameters works only on an
				// exportable key, which Pfx asks for; when it fails, CryptographicException gives
				// "".
				WriteTlv(der, 0x30, body.ToArray());
				return Convert.ToBase64String(der.ToArray());
			}
			catch (Exception ex) when (ex is CryptographicException || ex is NotSupportedException)
			{
				return "";
			}
		}

		public string GetUsage()
		{
			if (this.usage != null)
			{
				return this.usage;
			}
			// With no override, the names of the key usage flags set, as the enum's ToString lists
			// them, or "" when the extension is absent.
			X509KeyUsageExtension keyUsage = this.KeyUsage();
			return keyUsage == null ? "" : keyUsage.KeyUsages.ToString();
		}

		public void SetUsage(string value)
		{
			this.usage = value;
		}

		public int GetUsageFlags()
		{
			// Without an override the flags come from the certificate as their integer value, 0
			// when the extension is absent.
			if (this.usageFlags >= 0)
			{
				return this.usageFlags;
			}
			X509KeyUsageExtension keyUsage = this.KeyUsage();
			return keyUsage == null ? 0 : (int)keyUsage.KeyUsages;
		}

		public void SetUsageFlags(int value)
		{
			this.usageFlags = value;
		}

		// Object identifiers of the extended key usages, comma separated.
		public string GetExtendedKeyUsage()
		{
			X509Certificate2 cert = this.Cert();
			// An override wins even when no certificate is loaded.
			if (this.extendedKeyUsage != null || cert == null)
			{
				return this.extendedKeyUsage ?? "";
			}
			X509EnhancedKeyUsageExtension usages = cert.Extensions["2.5.29.37"] as X509EnhancedKeyUsageExtension;
			StringBuilder text = new StringBuilder();
			if (usages != null)
			{
				foreach (Oid oid in usages.EnhancedKeyUsages)
				{
					text.Append(text.Length > 0 ? "," : "").Append(oid.Value);
				}
			}
			return text.ToString();
		}

		public void SetExtendedKeyUsage(string value)
		{
			this.extendedKeyUsage = value;
		}

		private X509KeyUsageExtension KeyUsage()
		{
			X509Certificate2 cert = this.Cert();
			return cert == null ? null : cert.Extensions["2.5.29.15"] as X509KeyUsageExtension;
		}

		// The selected certificate, read on first use: null when the store has none that matches.
		private X509Certificate2 Cert()
		{
			if (!this.loaded)
			{
				// An exception leaves loaded false, so the next call tries again; SdkException
				// passes through unchanged while any other is wrapped with LoadError and its
				// message.
				try
				{
					this.certificate = this.Find();
				}
				catch (SdkException)
				{
					throw;
				}
				catch (Exception ex)
				{
					throw new SdkException(ex, LoadError, "Cannot load the certificate: " + ex.Message);
				}
				// Set only after Find returns, so a null result is cached as well and Find does
				// not run again until a setter clears loaded.
				this.loaded = true;
			}
			return this.certificate;
		}

		private X509Certificate2 Find()
		{
			// Encoded data, when given, is turned into DER here and decides the match instead of
			// the subject.
			byte[] der = this.encoded.Length > 0 ? Der(this.encoded) : null;
			X509Certificate2 found = null;
			if (this.store.Length > 0)
			{
				foreach (X509Certificate2 cert in this.OpenStore())
				{
					// With DER, each store certificate's raw data and the DER go to TextCodec.z;
					// otherwise an empty subject matches nothing, "*" matches any, and other text
					// matches a subject containing it, ignoring case.
					bool match = der != null ? TextCodec.z(cert.RawData, der) : this.subject.Length > 0 && (this.subject == "*" || cert.Subject.IndexOf(this.subject, StringComparison.OrdinalIgnoreCase) >= 0);
					// The first match is kept unless a later one has a private key and it has
					// none: with two certificates whose subjects contain "Test", the first is used
					// unless only the second carries a key.
					if (match && (found == null || !found.HasPrivateKey && cert.HasPrivateKey))
					{
						found = cert;
					}
				}
			}
			// With no store, or no match in it, encoded data still yields a certificate, without
			// private key; otherwise null, which ToX509 turns into an error.
			return found == null && der != null ? new X509Certificate2(der) : found;
		}

		private X509Certificate2Collection OpenStore()
		{
			string name = Encoding.UTF8.GetString(this.store);
			switch (this.storeType)
			{
				case User:
				case Machine:
					StoreName known;
					StoreLocation location = this.storeType == User ? StoreLocation.CurrentUser : StoreLocation.LocalMachine;
					// Names of the StoreName enum match ignoring case, so "my" opens StoreName.My;
					// any other text opens a store of that name.
					X509Store certificates = Enum.TryParse(name, true, out known) ? new X509Store(known, location) : new X509Store(name, location);
					certificates.Open(OpenFlags.ReadOnly);
					try
					{
						// The certificates are copied into a new collection before the store is
						// closed in finally.
						return new X509Certificate2Collection(certificates.Certificates);
					}
					finally
					{
						certificates.Close();
					}
				case PfxFile:
					return this.Pfx(File.ReadAllBytes(name));
				case PfxBlob:
					return this.Pfx(this.store);
				case PemKeyFile:
				case PublicKeyFile:
					return Pem(File.ReadAllBytes(name));
				case PemKeyBlob:
				case PublicKeyBlob:
					return Pem(this.store);
				case Auto:
					// An existing file path is read; otherwise the store bytes themselves are the
					// data. A leading 0x30 sends them to Pfx, anything else to Pem.
					byte[] data = File.Exists(name) ? File.ReadAllBytes(name) : this.store;
					return data.Length > 0 && data[0] == 0x30 ? this.Pfx(data) : Pem(data);
				default:
					throw new SdkException(LoadError, "Unsupported certificate store type: " + this.storeType + ".");
			}
		}

		// PKCS#12 data (or one DER certificate).
		private X509Certificate2Collection Pfx(byte[] data)
		{
			X509Certificate2Collection certificates = new X509Certificate2Collection();
			// The store password decrypts the data; Exportable keeps the private key exportable so
			// GetPrivateKey can write it out.
			certificates.Import(data, this.storePassword, X509KeyStorageFlags.Exportable);
			return certificates;
		}

		// Certificates of PEM text (or one DER certificate), with the unencrypted RSA private key of the text
		// (PKCS#1 "RSA PRIVATE KEY" or PKCS#8 "PRIVATE KEY") attached to the certificate it belongs to.
		private static X509Certificate2Collection Pem(byte[] data)
		{
			X509Certificate2Collection certificates = new X509Certificate2Collection();
			string text = Encoding.ASCII.GetString(data);
			// Without any PEM marker the data are a single DER or base64 certificate.
			if (text.IndexOf("-----BEGIN ", StringComparison.Ordinal) < 0)
			{
				certificates.Add(new X509Certificate2(Der(data)));
				return certificates;
			}
			RSACryptoServiceProvider key = null;
			// pos is moved past each END marker inside the loop, and the next search starts from
			// there.
			for (int pos = text.IndexOf("-----BEGIN ", StringComparison.Ordinal); pos >= 0; pos = text.IndexOf("-----BEGIN ", pos, StringComparison.Ordinal))
			{
				// 11 is the length of "-----BEGIN "; the label runs up to the next five dashes, as
				// in "CERTIFICATE" or "RSA PRIVATE KEY".
				int labelEnd = text.IndexOf("-----", pos + 11, StringComparison.Ordinal);
				string label = text.Substring(pos + 11, labelEnd - pos - 11);
				string endMarker = "-----END " + label + "-----";
				int end = text.IndexOf(endMarker, labelEnd, StringComparison.Ordinal);
				string body = text.Substring(labelEnd + 5, end - labelEnd - 5);
				pos = end + endMarker.Length;
				// Refused when either the label or a header line in the body names ENCRYPTED.
				if (label.IndexOf("ENCRYPTED", StringComparison.Ordinal) >= 0 || body.IndexOf("ENCRYPTED", StringComparison.Ordinal) >= 0)
				{
					throw new SdkException(LoadError, "Encrypted PEM private keys are not supported; use a PFX file.");
				}
				if (label == "CERTIFICATE")
				{
					certificates.Add(new X509Certificate2(Convert.FromBase64String(body.Trim())));
				}
				else if (label == "RSA PRIVATE KEY" || label == "PRIVATE KEY")
				{
					// When several keys appear, the last one is kept.
					key = RsaKey(Convert.FromBase64String(body.Trim()), label == "PRIVATE KEY");
				}
			}
			if (key != null)
			{
				// Each certificate whose RSA modulus and the key's modulus pass TextCodec.z is
				// replaced by a copy carrying the private key; certificates of other key types get
				// none.
				byte[] modulus = key.ExportParameters(false).Modulus;
				for (int i = 0; i < certificates.Count; i++)
				{
					RSA publicKey = certificates[i].PublicKey.Key as RSA;
					if (publicKey != null && TextCodec.z(publicKey.ExportParameters(false).Modulus, modulus))
					{
						certificates[i] = certificates[i].CopyWithPrivateKey(key);
					}
				}
			}
			return certificates;
		}

		private static RSACryptoServiceProvider RsaKey(byte[] der, bool pkcs8)
		{
			int pos = 0;
			ReadTag(der, ref pos, 0x30);
			// PKCS#8 wraps PKCS#1: after the outer SEQUENCE come a version INTEGER, the
			// AlgorithmIdentifier SEQUENCE, skipped whole by its length, and an OCTET STRING
			// holding the RSAPrivateKey SEQUENCE.
			if (pkcs8)
			{
				ReadInteger(der, ref pos);
				int algorithm = ReadTag(der, ref pos, 0x30);
				pos += algorithm;
				ReadTag(der, ref pos, 0x04);
				ReadTag(der, ref pos, 0x30);
			}
			// The RSAPrivateKey version, read past and not checked.
			ReadInteger(der, ref pos);
			RSAParameters p = new RSAParameters();
			p.Modulus = ReadInteger(der, ref pos);
			p.Exponent = ReadInteger(der, ref pos);
			// ImportParameters needs D as long as the modulus and the other five values half as
			// long, so zeros stripped by ReadInteger are put back: with a 256-byte modulus half is
			// 128, and a DP of 127 bytes gets one zero in front.
			int size = p.Modulus.Length, half = (size + 1) / 2;
			p.D = Pad(ReadInteger(der, ref pos), size);
			p.P = Pad(ReadInteger(der, ref pos), half);
			p.Q = Pad(ReadInteger(der, ref pos), half);
			p.DP = Pad(ReadInteger(der, ref pos), half);
			p.DQ = Pad(ReadInteger(der, ref pos), half);
			p.InverseQ = Pad(ReadInteger(der, ref pos), half);
			RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
			rsa.ImportParameters(p);
			return rsa;
		}

		// Reads a DER tag and length; returns the length, pos is left at the content.
		private static int ReadTag(byte[] der, ref int pos, int tag)
		{
			if (der[pos++] != tag)
			{
				throw new CryptographicException("The private key is not a valid RSA key.");
			}
			// A first byte up to 0x7F is the length itself; a larger one gives in its low bits the
			// count of length bytes that follow, so 82 04 A6 reads as 0x04A6, which is 1190.
			int length = der[pos++];
			if (length > 0x80)
			{
				int count = length & 0x7F;
				for (length = 0; count > 0; count--)
				{
					length = (length << 8) | der[pos++];
				}
			}
			return length;
		}

		private static byte[] ReadInteger(byte[] der, ref int pos)
		{
			int length = ReadTag(der, ref pos, 0x02);
			int start = pos;
			pos += length;
			// pos is already past the content; leading zero bytes are stripped but one byte is
			// always kept, so 00 C3 gives C3 and a lone 00 stays 00.
			for (; length > 1 && der[start] == 0; start++, length--)
			{
			}
			byte[] value = new byte[length];
			Array.Copy(der, start, value, 0, length);
			return value;
		}

		private static void WriteTlv(MemoryStream output, int tag, byte[] content)
		{
			int n = content.Length;
			output.WriteByte((byte)tag);
			// The length form matches ReadTag: one byte below 0x80, 0x81 plus one byte up to 0xFF,
			// 0x82 plus two bytes above, so 1190 bytes give 82 04 A6.
			if (n >= 0x100)
			{
				output.WriteByte(0x82);
				output.WriteByte((byte)(n >> 8));
			}
			else if (n >= 0x80)
			{
				output.WriteByte(0x81);
			}
			output.WriteByte((byte)n);
			output.Write(content, 0, n);
		}

		private static byte[] Pad(byte[] value, int size)
		{
			return value.Length >= size ? value : Concat(new byte[size - value.Length], value);
		}

		private static byte[] Concat(byte[] a, byte[] b)
		{
			byte[] result = new byte[a.Length + b.Length];
			Array.Copy(a, result, a.Length);
			Array.Copy(b, 0, result, a.Length, b.Length);
			return result;
		}

		private static byte[] Hash(HashAlgorithm algorithm, byte[] data)
		{
			// The using disposes the hash object passed in, so each caller hands over a new one.
			using (algorithm)
			{
				return algorithm.ComputeHash(data);
			}
		}

		private static string Hex(byte[] data, string separator)
		{
			StringBuilder text = new StringBuilder();
			foreach (byte b in data)
			{
				// Lower-case hex pairs: bytes AB 01 give "ab:01" with ":" and "ab01" with "".
				text.Append(text.Length > 0 ? separator : "").Append(b.ToString("x2"));
			}
			return text.ToString();
		}

		private static string FormatDate(DateTime date)
		{
			// The invariant culture keeps English month abbreviations whatever the thread's
			// culture.
			return date.ToString("dd-MMM-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
		}

		private static byte[] Bytes(string text)
		{
			return text == null ? new byte[0] : Encoding.UTF8.GetBytes(text);
		}
	}
}
