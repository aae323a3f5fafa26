namespace System.Data.CData.QuickBooks
{
	/// <summary>
	/// Kind of store a certificate is read from.
	/// </summary>
	public enum CertStoreTypes
	{
		/// <summary>A certificate store of the current user (Store is its name, e.g. "MY").</summary>
		cstUser = 0,
		/// <summary>A certificate store of the machine.</summary>
		cstMachine = 1,
		/// <summary>A PFX (PKCS#12) file; Store is the file name.</summary>
		cstPFXFile = 2,
		/// <summary>PFX (PKCS#12) data; Store is the data.</summary>
		cstPFXBlob = 3,
		/// <summary>A PEM file holding the certificate and its private key; Store is the file name.</summary>
		cstPEMKeyFile = 6,
		/// <summary>PEM data holding the certificate and its private key.</summary>
		cstPEMKeyBlob = 7,
		/// <summary>A certificate file (PEM or DER) without private key; Store is the file name.</summary>
		cstPublicKeyFile = 8,
		/// <summary>Certificate data (PEM or DER) without private key.</summary>
		cstPublicKeyBlob = 9,
		/// <summary>A file (or, when no such file exists, data) of any of the kinds above.</summary>
		cstAuto = 99
	}
}
