/*
 * Wraps one output intent dictionary and exposes its keys as typed properties. The destination
 * profile is kept as a PdfIccColorSpace built around the DestOutputProfile stream, and the setter
 * writes that stream back. The public constructor starts a new dictionary with Type set to
 * OutputIntent and the identifier set to "Custom".
 */
using Mivoza.Pdf.Core;
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf
{
	public class PdfOutputIntent
	{
		private PdfCosDictionary dictionary;
		private PdfIccColorSpace profile;
		/// <summary>
		/// The chained constructor finds no DestOutputProfile in the new dictionary, so profile
		/// stays null.
		/// </summary>
		public PdfOutputIntent() : this(new PdfCosDictionaryContainer())
		{
			dictionary[PdfNames.Type] = PdfNames.OutputIntent;
			OutputConditionIdentifier = "Custom";
		}
		internal PdfOutputIntent(PdfCosDictionary dictionary)
		{
			this.dictionary = dictionary;
			// The stream is wrapped as [/ICCBased stream], the array form PdfIccColorSpace is
			// constructed from.
			PdfCosDictionary profileStream = dictionary[PdfNames.DestOutputProfile] as PdfCosDictionary;
			if(profileStream != null)
			{
				PdfCosArray colorSpaceArray = new PdfCosArray();
				colorSpaceArray.Add(PdfNames.ICCBased);
				colorSpaceArray.Add(profileStream);
				profile = new PdfIccColorSpace(colorSpaceArray);
			}
		}
		internal PdfCosDictionary OutputIntentDictionary
		{
			get{return dictionary;}
			set
			{
				dictionary = value;
			}
		}
		public PdfOutputIntentType Type
		{
			get
			{
				// Any /S value other than the two listed, including a missing key, reads as
				// Unknown.
				PdfOutputIntentType type = PdfOutputIntentType.Unknown;
				string subtype = dictionary.GetKeyValueAsString("/S", "");
				switch(subtype)
				{
					case "/GTS_PDFX":
					{
						type = PdfOutputIntentType.PdfX;
						break;
					}
					case "/GTS_PDFA1":
					{
						type = PdfOutputIntentType.PdfA1;
						break;
					}
				}
				return type;
			}
			set
			{
				// Unknown is rejected, and any other value outside the two cases leaves /S
				// unchanged.
				if(value == PdfOutputIntentType.Unknown)
				{
					throw new ArgumentOutOfRangeException("Type", "Output intent type cannot be unknown.");
				}
				switch(value)
				{
					case PdfOutputIntentType.PdfX:
					{
						dictionary[PdfNames.S] = PdfNames.GTS_PDFX;
						break;
					}
					case PdfOutputIntentType.PdfA1:
					{
						dictionary[PdfNames.S] = PdfNames.GTS_PDFA1;
						break;
					}
				}
			}
		}
		public string OutputCondition
		{
			get{return dictionary.GetKeyValueAsString("/OutputCondition", null);}
			set
			{
				// A null value assigns null to the key; any other string is stored as a
				// PdfCosString.
				if(value == null)
				{
					dictionary[PdfNames.OutputCondition] = null;
				}
				else
				{
					dictionary[PdfNames.OutputCondition] = new PdfCosString(value);
				}
			}
		}
		public string OutputConditionIdentifier
		{
			get{return dictionary.GetKeyValueAsString("/OutputConditionIdentifier", null);}
			set
			{
				// Both null and empty strings are rejected.
				if(string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("OutputConditionIdentified");
				}
				dictionary[PdfNames.OutputConditionIdentifier] = new PdfCosString(value);
			}
		}
		public string RegistryName
		{
			get{return dictionary.GetKeyValueAsString("/RegistryName", null);}
			set
			{
				if(value == null)
				{
					dictionary[PdfNames.RegistryName] = null;
				}
				else
				{
					dictionary[PdfNames.RegistryName] = new PdfCosString(value);
				}
			}
		}
		public string Info
		{
			get{return dictionary.GetKeyValueAsString("/Info", null);}
			set
			{
				if(value == null)
				{
					dictionary[PdfNames.Info] = null;
				}
				else
				{
					dictionary[PdfNames.Info] = new PdfCosString(value);
				}
			}
		}
		public PdfIccColorSpace DestinationOutputProfile
		{
			// Returns the cached profile rather than rereading the dictionary.
			get{return profile;}
			set
			{
				profile = value;
				if(profile == null)
				{
					dictionary[PdfNames.DestOutputProfile] = null;
				}
				else
				{
					// Element 1 is the profile stream, matching the array layout built in the
					// constructor.
					dictionary[PdfNames.DestOutputProfile] = profile.Array[1];
				}
			}
		}
	}
}
