using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.DigitalSignatures
{
    /// <summary>
    /// Represents the base class for all Pdf digital signature types.
    /// </summary>
    public abstract class PdfBaseDigitalSignature
    {
		#region Private fields

		private CosDictionary _dictionary;
		protected X509Certificate2 certificate;
		protected PdfDigitalSignatureDigestAlgorithm digestAlgorithm;
		/// <summary>
		/// contentsLength is the space kept for the signature contents, read and written as
		/// SigSpace.
		/// </summary>
		protected int contentsLength = 4;

		#endregion Private fields

		#region Constructors and destructor

		protected PdfBaseDigitalSignature()
        {
        }

        #endregion Constructors and destructor

        #region Properties

		internal CosDictionary CosDictionary
		{
			get { return _dictionary; }
			set { _dictionary = value; }
		}

        /// <summary>
        /// Gets or sets location where digital signature was created.
        /// </summary>
        public String Location
        {
			// Each property reads and writes the signature dictionary directly, so Dictionary must
			// be set before any of them is used.
			get { return _dictionary.GetKeyValueAsString(PdfNames.Location, ""); }
			// Setting null stores null under the key instead of an empty string.
			set { _dictionary[PdfNames.Location] = value == null ? null : new PdfCosString(value); }
        }

        /// <summary>
        /// Gets or sets reason the signature was created.
        /// </summary>
        public String Reason
        {
			get { return _dictionary.GetKeyValueAsString(PdfNames.Reason, ""); }
			set { _dictionary[PdfNames.Reason] = value == null ? null : new PdfCosString(value); }
        }

        /// <summary>
        /// Gets or sets the name of the person or authority signing the document. 
        /// </summary>
        public String Name
        {
			get { return _dictionary.GetKeyValueAsString(PdfNames.Name, ""); }
			set { _dictionary[PdfNames.Name] = value == null ? null : new PdfCosString(value); }
        }

        /// <summary>
        /// Gets or sets information provided by the signer to enable a recipient to contact the signer to verify the signature.
        /// </summary>
        public String ContactInfo
        {
			get { return _dictionary.GetKeyValueAsString(PdfNames.ContactInfo, ""); }
			set { _dictionary[PdfNames.ContactInfo] = value == null ? null : new PdfCosString(value); }
        }

        /// <summary>
        /// Gets or sets date when signature was created if any.
        /// </summary>
        public DateTime SignatureDate
        {
            get
            {
				String date = _dictionary.GetKeyValueAsString(PdfNames.M, null);
				// A missing date gives DateTime.MinValue, the same value the setter turns into the
				// current time.
				return date != null ? QueueOptions.ParsePdfDate(date) : DateTime.MinValue;
            }
            set
            {
				// DateTime.MinValue stands for the current time.
				String date = QueueOptions.FormatPdfDate(value == DateTime.MinValue ? DateTime.Now : value);
				_dictionary[PdfNames.M] = new PdfCosString(date);
            }
        }

		/// <summary>
		/// Gets or sets certificate.
		/// </summary>
		public virtual X509Certificate2 Certificate
		{
			get { return certificate; }
			set
			{
				certificate = value;
				if (certificate != null)
				{
					// Setting a certificate replaces Name with the certificate's email name; if
					// Name should be different, set it afterwards.
					this.Name = certificate.GetNameInfo(X509NameType.EmailName, false);
				}
			}
		}

		/// <summary>
		/// Gets or sets digest algorithm used to generate hash and sign document.
		/// </summary>
		public virtual PdfDigitalSignatureDigestAlgorithm SignatureDigestAlgorithm
		{
			get { return digestAlgorithm; }
			set
			{
				if (PdfDigitalSignatureDigestAlgorithm.Unknown == value)
				{
					throw new ArgumentOutOfRangeException("SignatureDigestAlgorithm cannot be Unknown.");
				}
				digestAlgorithm = value;
			}
		}

		internal int SigSpace
		{
			get { return contentsLength; }
			set { contentsLength = value; }
		}

		internal long ByteRange0
		{
			get { return _dictionary.ByteRangePosition; }
		}

		internal long ByteRange1
		{
			get { return _dictionary.ByteRange1Position; }
		}

		internal long ByteRange2
		{
			get { return _dictionary.ByteRange2Position; }
		}

		#endregion Properties

		#region Methods

		internal virtual byte[] GetSignatureBytes(PdfSignerInfo signerInfo)
		{
			return null;
		}

		internal virtual int GetSignatureReserveSize()
		{
			// Default reserve is 4096; signature types that need more override this.
			return 4096;
		}

		#endregion Methods
	}
}
