/*
 * Wraps a developer extension dictionary, exposing its ExtensionLevel and BaseVersion entries. The
 * developer ID is kept in a separate PdfCosName field that this code never writes into the
 * dictionary. The public constructors start from a new dictionary with level 3 and version 1.7,
 * then apply any given values.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	public class PdfVersionExtension
	{
		private PdfCosDictionary dictionary;
		/// <summary>
		/// Every constructor starts this at "/ADBE"; the setter changes only this object.
		/// </summary>
		private PdfCosName developerId;
		public PdfVersionExtension() : this(new PdfCosDictionary())
		{
			Level = 3;
			PdfVersion = PdfVersion.Version17;
		}
		/// <summary>
		/// The defaults are applied first by this(), then overwritten.
		/// </summary>
		public PdfVersionExtension(string extensionDeveloperID, int level, PdfVersion version) : this()
		{
			ExtensionDeveloperID = extensionDeveloperID;
			Level = level;
			PdfVersion = version;
		}
		internal PdfVersionExtension(PdfCosDictionary dictionary)
		{
			this.dictionary = dictionary;
			// The developer ID is not read from the given dictionary.
			developerId = new PdfCosName("/ADBE");
		}
		internal PdfCosDictionary ExtensionCosDictionary
		{
			get{return dictionary;}
			set
			{
				dictionary = value;
			}
		}
		public string ExtensionDeveloperID
		{
			get{return developerId.Value;}
			set
			{
				developerId.Value = value;
			}
		}
		public int Level
		{
			// A missing ExtensionLevel reads as 0.
			get{return dictionary.GetKeyValueAsInt("/ExtensionLevel", 0);}
			set
			{
				// Negative levels are clamped, so -2 is stored as 0.
				if(value < 0)
				{
					value = 0;
				}
				dictionary[PdfNames.ExtensionLevel] = new PdfCosNumber(value);
			}
		}
		public PdfVersion PdfVersion
		{
			get
			{
				// Base versions other than 1.0 through 1.7, or a missing key, read as Unknown.
				PdfVersion version = PdfVersion.Unknown;
				string d = dictionary.GetKeyValueAsString("/BaseVersion", "");
				switch (d)
				{
					case "/1.0":
					{
						version = PdfVersion.Version10;
						break;
					}
					case "/1.1":
					{
						version = PdfVersion.Version11;
						break;
					}
					case "/1.2":
					{
						version = PdfVersion.Version12;
						break;
					}
					case "/1.3":
					{
						version = PdfVersion.Version13;
						break;
					}
					case "/1.4":
					{
						version = PdfVersion.Version14;
						break;
					}
					case "/1.5":
					{
						version = PdfVersion.Version15;
						break;
					}
					case "/1.6":
					{
						version = PdfVersion.Version16;
						break;
					}
					case "/1.7":
					{
						version = PdfVersion.Version17;
						break;
					}
				}
				return version; 
			}
			set
			{
				if(value == PdfVersion.Unknown)
				{
					throw new System.ArgumentOutOfRangeException("PdfVersion", "PdfVersion cannot be set to unknown.");
				}
				// Unknown is rejected above; any other value outside the listed cases falls back
				// to "/1.4".
				string versionName = "/1.4";
				switch(value)
				{
					case PdfVersion.Version10:
					{
						versionName = "/1.0";
						break;
					}
					case PdfVersion.Version11:
					{
						versionName = "/1.1";
						break;
					}
					case PdfVersion.Version12:
					{
						versionName = "/1.2";
						break;
					}
					case PdfVersion.Version13:
					{
						versionName = "/1.3";
						break;
					}
					case PdfVersion.Version14:
					{
						versionName = "/1.4";
						break;
					}
					case PdfVersion.Version15:
					{
						versionName = "/1.5";
						break;
					}
					case PdfVersion.Version16:
					{
						versionName = "/1.6";
						break;
					}
					case PdfVersion.Version17:
					{
						versionName = "/1.7";
						break;
					}
				}
				dictionary[PdfNames.BaseVersion] = new PdfCosName(versionName);
			}
		}
	}
}
