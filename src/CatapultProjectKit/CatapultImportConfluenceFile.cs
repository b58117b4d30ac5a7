using System;
using System.Security.Cryptography;
using System.Text;

namespace TELTATRO.CatapultProjectKit
{
	/// <summary>
	/// A Confluence import file (.flimpconf): the server (attribute ServerAddress), the user, and the pages to
	/// import as Files, each named by its page id.
	/// </summary>
	public class CatapultImportConfluenceFile : CatapultImportHtmlFile
	{
		/// <summary>
		/// The new constant hides the base Extension, so code that reaches this object through a
		/// CatapultImportHtmlFile reference still sees the base value.
		/// </summary>
		public new const string Extension = "flimpconf";

		public CatapultImportConfluenceFile(CatapultProject project) : base(project) { }

		/// <summary>Such as http://wiki.example.com/, under which rest/api/ lies.</summary>
		public string ServerAddress { get { return LookupAttributeString("ServerAddress", ""); } }

		public string Username
		{
			get { return LookupAttributeString("Username", ""); }
			set { SetAttributeString("Username", string.IsNullOrEmpty(value) ? null : value); }
		}

		/// <summary>Kept encrypted for the current user (DPAPI); a password that an older file holds as plain text is read as it stands.</summary>
		public string Password
		{
			get
			{
				string password = LookupAttributeString("Password", "");
				// A value that is not Base64 or does not decrypt for this user, such as plain text
				// from an older file, is returned as stored.
				try { return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(password), null, DataProtectionScope.CurrentUser)); }
				catch (Exception e) when (e is FormatException || e is CryptographicException) { return password; }
			}
			// Each write encrypts the value for the current user, so a file saved by one user
			// cannot be decrypted by another.
			set { SetAttributeString("Password", string.IsNullOrEmpty(value) ? null : Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser))); }
		}

		/// <summary>
		/// Reading Password decrypts it, so every call here decrypts once.
		/// </summary>
		public bool HasCredential { get { return Username.Length > 0 && Password.Length > 0; } }

		/// <summary>Import also the pages that the imported pages link to.</summary>
		public bool ImportLinkedHtmlFiles { get { return LookupAttributeBool("ImportLinkedHtmlFiles", false); } }
	}
}
