/*
 * Static helpers that reshape PDF form-field dictionaries and turn them into typed field objects.
 * SplitControl walks a /Kids tree recursively and hands each terminal node to EditEditor, which
 * picks a field class from /FT and the /Ff bits via HidePane. ViewForm builds a flattened copy of
 * a field with keys inherited from its named ancestors and a dotted full name, while ExitForm goes
 * the other way and builds a parent chain from a dotted /T. BatchBuildAddin moves widget keys off
 * a field into a new kid, BatchBuildTextFile and DeletePage resolve inherited /DA text and font
 * resources, and SortOutline picks a substitute font, caching it in a dictionary the caller passes
 * in.
 */
using System.Collections.Generic;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
	internal class SymbolSettings
	{
		/// <summary>
		/// Bit masks tested against the /Ff value in HidePane: 65536 is 1&lt;&lt;16, 32768 is
		/// 1&lt;&lt;15 and 131072 is 1&lt;&lt;17.
		/// </summary>
		private const int PushButtonFlag = 65536;
		private const int RadioFlag = 32768;
		private const int ComboFlag = 131072;

		/// <summary>
		/// Compared with the value from DatabaseSite.GetScriptType in SortOutline to choose a font
		/// branch.
		/// </summary>
		private const int ArialIdentityFont = 1;
		private const int KoreanFont = 2;
		private const int ChineseFont = 3;
		private const int JapaneseFont = 4;

#region - Public Methods -

		/// <summary>
		/// Returns the dictionary that should carry widget keys. A widget with no /Kids and no /FT
		/// is returned itself (null if it is not a container). Otherwise a new widget annotation is
		/// appended to /Kids, which is created if absent, and the listed keys are moved onto it.
		/// </summary>
		internal static Core.Cos.PdfCosDictionary BatchBuildAddin(Core.Cos.PdfCosDictionary currentCancel)
		{
			string Subtype = currentCancel.GetKeyValueAsString("/Subtype", "");
			string FT = currentCancel.GetKeyValueAsString("/FT", "");

			Core.Cos.PdfCosDictionaryContainer newKid = null;
			Core.Cos.PdfCosArray Kids = currentCancel[Core.PdfNames.Kids] as Core.Cos.PdfCosArray;
			// A widget that has an /FT but no /Kids does not return here; it falls through and
			// gets a new kid.
			if (Kids == null && Subtype == "/Widget")
			{
				if (FT == "")
				{
					newKid = currentCancel as Core.Cos.PdfCosDictionaryContainer;
					return newKid;
				}
			}

			// Any existing /Kids array is kept and the new kid is appended to it.
			if (Kids == null)
			{
				Kids = new Core.Cos.PdfCosArray();
				currentCancel[Core.PdfNames.Kids] = Kids;
			}

			newKid = new Core.Cos.PdfCosDictionaryContainer();
			newKid[Core.PdfNames.Type] = Core.PdfNames.Annot;
			newKid[Core.PdfNames.Subtype] = Core.PdfNames.Widget;
			newKid[Core.PdfNames.Parent] = currentCancel;

			// The kid is linked both ways, with /Parent set above and the /Kids entry here, before
			// any keys are moved.
			Kids.Add(newKid);

			// If the field has its own /Type or /Subtype, those values replace the ones just set
			// on the kid, and the field loses them.
			FreeReference("/Type", currentCancel, newKid);
			FreeReference("/Subtype", currentCancel, newKid);
			FreeReference("/Rect", currentCancel, newKid);
			FreeReference("/AP", currentCancel, newKid);
			FreeReference("/AA", currentCancel, newKid);
			FreeReference("/AS", currentCancel, newKid);
			FreeReference("/F", currentCancel, newKid);
			FreeReference("/MK", currentCancel, newKid);
			FreeReference("/BS", currentCancel, newKid);
			FreeReference("/P", currentCancel, newKid);
			return newKid;
		}

		/// <summary>
		/// Moves one key from previousManager to activeNode and sets the source entry to null. A
		/// key that reads as null is left alone on both sides.
		/// </summary>
		private static void FreeReference(string currentCancel, Core.Cos.PdfCosDictionary previousManager, Core.Cos.PdfCosDictionary activeNode)
		{
			Core.Cos.PdfCosObject reference = previousManager[currentCancel];
			if (reference != null)
			{
				previousManager[currentCancel] = null;
				activeNode[currentCancel] = reference;
			}
		}

		/// <summary>
		/// Returns the first non-empty /DA, checking the field first and then each /Parent in turn.
		/// Example: if the field and its parent have none and the grandparent has one, the
		/// grandparent's value is used. Returns an empty string if no dictionary in the chain has
		/// one.
		/// </summary>
		internal static string BatchBuildTextFile(Core.Cos.PdfCosDictionary currentCancel)
		{
			Core.Cos.PdfCosDictionary par = currentCancel[Core.PdfNames.Parent] as Core.Cos.PdfCosDictionary;
			string value = currentCancel.GetKeyValueAsString("/DA", "");

			while (value == "" && par != null)
			{
				value = par.GetKeyValueAsString("/DA", "");
				par = par[Core.PdfNames.Parent] as Core.Cos.PdfCosDictionary;
			}

			return value;
		}

		/// <summary>
		/// Resolves a font dictionary by name. It looks first in the /Font resources of the normal
		/// appearance stream, then in /DR up the parent chain, and finally builds a standard Type1
		/// font for a few known names. Returns null when nothing matches.
		/// </summary>
		internal static Core.Cos.PdfCosDictionary DeletePage(Core.Cos.PdfCosDictionary currentCancel, string previousManager)
		{
			Core.Cos.PdfCosDictionary resFont = null;

			Core.Cos.PdfCosDictionary AP = currentCancel[Core.PdfNames.AP] as Core.Cos.PdfCosDictionary;
			if (AP != null)
			{
				Core.Cos.PdfCosDictionary N = AP[Core.PdfNames.N] as Core.Cos.PdfCosDictionary;
				if (N != null)
				{
					Core.Cos.PdfCosDictionary resources = N[Core.PdfNames.Resources] as Core.Cos.PdfCosDictionary;
					if (resources != null)
					{
						Core.Cos.PdfCosDictionary Font = resources[Core.PdfNames.Font] as Core.Cos.PdfCosDictionary;
						if (Font != null)
						{
							resFont = Font[previousManager] as Core.Cos.PdfCosDictionary;
						}
					}
				}
			}

			// For each candidate name the whole parent chain is searched before the next name is
			// tried. So the requested name in an ancestor's /DR wins over /Helv on the field
			// itself.
			string[] resNames = { previousManager, "/Helv", "/Helvetica" };

			for (int i = 0; i < resNames.Length; ++i)
			{
				Core.Cos.PdfCosDictionary parent = currentCancel;
				while (null == resFont && null != parent)
				{
					Core.Cos.PdfCosDictionary DR = parent[Core.PdfNames.DR] as Core.Cos.PdfCosDictionary;
					if (DR != null)
					{
						Core.Cos.PdfCosDictionary Font = DR[Core.PdfNames.Font] as Core.Cos.PdfCosDictionary;
						if (Font != null)
						{
							resFont = Font.GetKeyValueAsDictionary(resNames[i], null);
						}
					}

					if (resFont != null)
					{
						break;
					}

					parent = parent[Core.PdfNames.Parent] as Core.Cos.PdfCosDictionary;
				}

				if (resFont != null)
				{
					break;
				}
			}
			// Last fallback, reached only when no resource matched. For example "/Cour" yields a
			// new WinAnsi Type1 Courier dictionary, and an unlisted name leaves the result null.
			if (resFont == null && previousManager != null)
			{
				switch (previousManager)
				{
					case "/Arial":
					case "/ArialMT":
					case "/Helv":
					case "/Helvetica":
						resFont = new Core.Cos.PdfCosDictionaryContainer();
						resFont[Core.PdfNames.Type] = Core.PdfNames.Font;
						resFont[Core.PdfNames.Subtype] = Core.PdfNames.Type1;
						resFont[Core.PdfNames.Encoding] = Core.PdfNames.WinAnsiEncoding;
						resFont[Core.PdfNames.BaseFont] = Core.PdfNames.Helvetica;
						break;

					case "/Cour":
					case "/Courier":
						resFont = new Core.Cos.PdfCosDictionaryContainer();
						resFont[Core.PdfNames.Type] = Core.PdfNames.Font;
						resFont[Core.PdfNames.Subtype] = Core.PdfNames.Type1;
						resFont[Core.PdfNames.Encoding] = Core.PdfNames.WinAnsiEncoding;
						resFont[Core.PdfNames.BaseFont] = Core.PdfNames.Courier;
						break;
				}
			}
			return resFont;
		}

		/// <summary>
		/// Returns a merged copy of the field with inherited keys and a dotted /T, or null for null
		/// input or when no /FT is found.
		/// </summary>
		internal static Core.Cos.PdfCosDictionary ViewForm(Core.Cos.PdfCosDictionary currentCancel)
		{
			if (currentCancel == null)
			{
				return null;
			}

			Core.Cos.PdfCosDictionaryContainer dict = new Core.Cos.PdfCosDictionaryContainer(currentCancel);
			dict[Core.PdfNames.Parent] = null; // to root parent should be null!

			string ind = currentCancel.GetKeyValueAsString("/T", "");
			string find = currentCancel.GetKeyValueAsString("/FT", "");

			// inheritance up to root.
			Core.Cos.PdfCosDictionary parent = currentCancel[Core.PdfNames.Parent] as Core.Cos.PdfCosDictionary;
			// The walk ends at the first ancestor without a /T, so none of that ancestor's keys
			// are inherited. Its /FT can still be picked up just before the break.
			while (parent != null)
			{
				if (find == "")
				{
					find = parent.GetKeyValueAsString("/FT", "");
				}

				string par = parent.GetKeyValueAsString("/T", "");
				if (par == "")
				{
					break;
				}

				if (find == "")
				{
					find = parent.GetKeyValueAsString("/FT", "");
				}

				// Example: child "b" under parent "a" gives "a.b". A child without its own /T
				// takes the parent's name alone.
				ind = ind != "" ? par + "." + ind : par;

				foreach (string key in parent.Keys)
				{
					if (key != "/Kids" && key != "/Parent")
					{
						// inherit from parent.
						if (dict[key] == null)
						{
							// The parent's value is deep-cloned so the copy does not share objects
							// with the parent.
							dict[key] = parent[key].DeepClone();
						}
						else
						{
							// Once the field already holds a key, only the /AA entry is merged;
							// the child's actions and other keys keep the child's value.
							if (key == "/AA" || parent[Core.PdfNames.AA] != null)
							{
								// extend action on this level by actions from parent
								Core.Cos.PdfCosDictionary actions = dict[Core.PdfNames.AA] as Core.Cos.PdfCosDictionary;
								// The child's own actions are copied into a fresh dictionary, then
								// each parent action the child lacks is added as a deep clone. The
								// child's actions are never replaced, so repeating this merge for
								// further keys changes nothing.
								Core.Cos.PdfCosDictionary own = actions;
								actions = new Core.Cos.PdfCosDictionary();
								if (own != null)
									foreach (string action in own.Keys)
										actions[action] = own[action];

								Core.Cos.PdfCosDictionary parentActions = parent[Core.PdfNames.AA] as Core.Cos.PdfCosDictionary;
								foreach (string action in parentActions.Keys)
								{
									if (actions[action] == null)
										actions[action] = parentActions[action].DeepClone();
								}

								// /AA is written only when at least one action exists.
								if (actions.Count > 0)
								{
									dict[Core.PdfNames.AA] = actions;
								}
							}
						}
					}
				}

				parent = parent[Core.PdfNames.Parent] as Core.Cos.PdfCosDictionary;
			}

			// A node with no field type up the chain gets null instead of a named copy.
			if (find != "")
			{
				dict[Core.PdfNames.T] = new Core.Cos.PdfCosString(ind);
			}
			else
			{
				dict = null;
			}

			return dict;
		}

		/// <summary>
		/// Recurses into /Kids and attaches one field per terminal node. Entries that are not
		/// dictionaries are skipped. A node whose first kid is an unnamed widget counts as
		/// terminal, because its kids are its widgets. Only the first kid is checked.
		/// </summary>
		internal static void SplitControl(Core.Cos.PdfCosArray currentCancel, Mivoza.Pdf.Forms.PdfFieldCollection previousManager)
		{
			for (int i = 0; i < currentCancel.Length; i++)
			{
				Core.Cos.PdfCosDictionary field = currentCancel[i] as Core.Cos.PdfCosDictionary;
				if (field == null)
				{
					continue;
				}

				Core.Cos.PdfCosArray kids = field[Core.PdfNames.Kids] as Core.Cos.PdfCosArray;
				bool hasKids = kids != null && kids.Length > 0;
				if (hasKids)
				{
					Core.Cos.PdfCosDictionary firstKid = kids[0] as Core.Cos.PdfCosDictionary;
					string subtype = firstKid.GetKeyValueAsString("/Subtype", "");
					string name = firstKid.GetKeyValueAsString("/T", "");
					if (subtype == "/Widget" && name.Length == 0)
					{
						hasKids = false;
					}
				}

				if (hasKids)
				{
					SplitControl(kids, previousManager);
				}
				else
				{
					// Fields are always created here with false for the flag that EditEditor
					// passes on.
					Mivoza.Pdf.Forms.PdfField editor = EditEditor(field, false);
					previousManager.AttachField(editor);
				}
			}
		}

		/// <summary>
		/// Splits a dotted /T into a parent chain and returns its top. Example: "a.b.c" leaves /T
		/// "c" on the field under new containers "b" and then "a", and "a" is returned. With no dot
		/// the field itself is returned, and any existing /Parent is overwritten.
		/// </summary>
		internal static Core.Cos.PdfCosDictionary ExitForm(Core.Cos.PdfCosDictionary currentCancel)
		{
			char[] delim = new char[] { '.' };
			string[] parts = currentCancel.GetKeyValueAsString("/T", "").Split(delim);

			Core.Cos.PdfCosDictionary child = currentCancel;
			currentCancel[Core.PdfNames.T] = new Core.Cos.PdfCosString(parts[parts.Length - 1]);
			for (int i = parts.Length - 2; i >= 0; i--)
			{
				Core.Cos.PdfCosDictionaryContainer parent = new Core.Cos.PdfCosDictionaryContainer();
				parent[Core.PdfNames.T] = new Core.Cos.PdfCosString(parts[i]);
				child[Core.PdfNames.Parent] = parent;

				Core.Cos.PdfCosArray container = new Core.Cos.PdfCosArray();
				container.Add(child);
				parent[Core.PdfNames.Kids] = container;
				child = parent;
			}

			return child;
		}

		/// <summary>
		/// Creates the field class chosen by HidePane and passes previousManager to its constructor
		/// unchanged. An Unknown type gets a plain PdfField that takes only the name.
		/// </summary>
		internal static Mivoza.Pdf.Forms.PdfField EditEditor(Core.Cos.PdfCosDictionary currentCancel, bool previousManager)
		{
			var ft = currentCancel.GetKeyValueAsString("/FT", "");
			var ff = currentCancel.GetKeyValueAsInt("/Ff", 0);

			Mivoza.Pdf.Forms.PdfFieldType type = HidePane(ft, ff);
			var name = currentCancel.GetKeyValueAsString("/T", "");
			Mivoza.Pdf.Forms.PdfField field = null;
			switch (type)
			{
				case Mivoza.Pdf.Forms.PdfFieldType.TextBox:
					field = new Mivoza.Pdf.Forms.PdfTextBoxField(name, currentCancel, previousManager);
					break;
				case Mivoza.Pdf.Forms.PdfFieldType.PushButton:
					field = new Mivoza.Pdf.Forms.PdfPushButtonField(name, currentCancel, previousManager);
					break;
				case Mivoza.Pdf.Forms.PdfFieldType.CheckBox:
					field = new Mivoza.Pdf.Forms.PdfCheckBoxField(name, currentCancel, previousManager);
					break;
				case Mivoza.Pdf.Forms.PdfFieldType.RadioButton:
					field = new Mivoza.Pdf.Forms.PdfRadioButtonField(name, currentCancel, previousManager);
					break;
				case Mivoza.Pdf.Forms.PdfFieldType.ComboBox:
					field = new Mivoza.Pdf.Forms.PdfComboBoxField(name, currentCancel, previousManager);
					break;
				case Mivoza.Pdf.Forms.PdfFieldType.ListBox:
					field = new Mivoza.Pdf.Forms.PdfListBoxField(name, currentCancel, previousManager);
					break;
				case Mivoza.Pdf.Forms.PdfFieldType.Signature:
					field = new Mivoza.Pdf.Forms.PdfSignatureField(name, currentCancel, previousManager);
					break;
				case Mivoza.Pdf.Forms.PdfFieldType.Unknown:
					field = new Mivoza.Pdf.Forms.PdfField(name);
					break;
			}

			return field;
		}

#endregion - Public Methods -

#region - Private Methods -

		/// <summary>
		/// Maps /FT and the /Ff bits to a field type; any unrecognized /FT gives Unknown. For /Btn
		/// the push flag outranks the radio flag: an /Ff of 98304 (65536+32768) gives PushButton,
		/// 32768 alone gives RadioButton, and 0 gives CheckBox.
		/// </summary>
		private static Mivoza.Pdf.Forms.PdfFieldType HidePane(string currentCancel, int previousManager)
		{
			Mivoza.Pdf.Forms.PdfFieldType result = Mivoza.Pdf.Forms.PdfFieldType.Unknown;
			if (currentCancel == "/Tx")
			{
				result = Mivoza.Pdf.Forms.PdfFieldType.TextBox;
			}

			if (currentCancel == "/Btn" && (previousManager & PushButtonFlag) == PushButtonFlag)
			{
				result = Mivoza.Pdf.Forms.PdfFieldType.PushButton;
			}

			if (currentCancel == "/Btn" && (previousManager & PushButtonFlag) != PushButtonFlag && (previousManager & RadioFlag) != RadioFlag)
			{
				result = Mivoza.Pdf.Forms.PdfFieldType.CheckBox;
			}

			if (currentCancel == "/Btn" && (previousManager & PushButtonFlag) != PushButtonFlag && (previousManager & RadioFlag) == RadioFlag)
			{
				result = Mivoza.Pdf.Forms.PdfFieldType.RadioButton;
			}

			if (currentCancel == "/Ch" && (previousManager & ComboFlag) == ComboFlag)
			{
				result = Mivoza.Pdf.Forms.PdfFieldType.ComboBox;
			}

			if (currentCancel == "/Ch" && (previousManager & ComboFlag) != ComboFlag)
			{
				result = Mivoza.Pdf.Forms.PdfFieldType.ListBox;
			}

			if (currentCancel == "/Sig")
			{
				result = Mivoza.Pdf.Forms.PdfFieldType.Signature;
			}

			return result;
		}

		/// <summary>
		/// Picks a substitute font by the script type of the text. Null or empty text, or an
		/// unmatched kind, returns the input font. activeNode is a cache owned by the caller and
		/// shared across calls.
		/// </summary>
		internal static Graphics.PdfFont SortOutline(Graphics.PdfFont currentCancel, string previousManager, Dictionary<string, object> activeNode)
		{
			Graphics.PdfFont resultFont = currentCancel;
			if (!string.IsNullOrEmpty(previousManager))
			{
				int fontKind = DatabaseSite.GetScriptType(previousManager);
				switch (fontKind)
				{
					case ArialIdentityFont:
						{
							Graphics.PdfStandardFont stdFont = currentCancel as Graphics.PdfStandardFont;
							if (stdFont != null)
							{
								// Standard faces map to system family names, and any other face
								// stays "Arial".
								string fontFile = "Arial";
								switch (stdFont.FontFace)
								{
									case Graphics.PdfStandardFontFace.Helvetica:
										fontFile = "Arial";
										break;
									case Graphics.PdfStandardFontFace.Courier:
										fontFile = "Courier New";
										break;
									case Graphics.PdfStandardFontFace.TimesRoman:
										fontFile = "Times New Roman";
										break;
								}

								// The size is part of the key, so the same family at two sizes is
								// loaded and cached twice.
								string fileKey = "Font:" + fontFile + ":" + currentCancel.Size;
								if (activeNode.ContainsKey(fileKey))
								{
									resultFont = activeNode[fileKey] as Graphics.PdfTrueTypeFont;
								}
								else
								{
									// If the system font cannot be opened, the original font is
									// kept and nothing is cached, so a later call tries again.
									Stream fontStream = OpenTypeFontParser.OpenSystemFont(fontFile, 0);
									if (fontStream != null)
									{
										// The font is built with 10, then given the size of the
										// original font.
										resultFont = new Graphics.PdfTrueTypeFont(fontStream, 10, true, true);
										resultFont.Size = currentCancel.Size;
										activeNode[fileKey] = resultFont;
									}
								}
							}
							else
							{
								// A simple TrueType font is replaced by its parsed form, cached
								// under its base name without subset. That key has no size, so
								// every size shares one instance.
								Graphics.PdfTrueTypeFont actual = currentCancel as Graphics.PdfTrueTypeFont;
								if (actual != null && actual.IsSimpleFont)
								{
									if (activeNode.ContainsKey("Font:" + actual.BaseFontNameWithoutSubset))
									{
										resultFont = activeNode["Font:" + actual.BaseFontNameWithoutSubset] as Graphics.PdfTrueTypeFont;
									}
									else
									{
										resultFont = actual.CreateParsedFont();
										activeNode["Font:" + actual.BaseFontNameWithoutSubset] = resultFont;
									}
								}
							}
						}
						break;
					case KoreanFont:
						{
							// Asian text keeps its font when that font already has a ToolbarList;
							// otherwise a shared CJK font of the same size is used.
							if (currentCancel.FontEncoding == null
								|| !(currentCancel.FontEncoding is ToolbarList))
							{
								// The cache key holds the size, and a miss creates the font and
								// stores it for later calls.
								string fontKey = "Font:HanyangSystemsGothicMedium:" + currentCancel.Size;
								if (activeNode.ContainsKey(fontKey))
								{
									resultFont = activeNode[fontKey] as DialogService;
								}
								else
								{
									resultFont = new DialogService(PathOptions.syncObjectID, currentCancel.Size);
									activeNode[fontKey] = resultFont;
								}
							}
						}
						break;
					case ChineseFont:
						{
							if (currentCancel.FontEncoding == null
								|| !(currentCancel.FontEncoding is ToolbarList))
							{
								// Same pattern as the Korean branch, with its own cache key and
								// PathOptions value.
								string fontKey = "Font:SinoTypeSongLight:" + currentCancel.Size;
								if (activeNode.ContainsKey(fontKey))
								{
									resultFont = activeNode[fontKey] as DialogService;
								}
								else
								{
									resultFont = new DialogService(PathOptions.versionLength, currentCancel.Size);
									activeNode[fontKey] = resultFont;
								}
							}
						}
						break;
					case JapaneseFont:
						{
							if (currentCancel.FontEncoding == null
								|| !(currentCancel.FontEncoding is ToolbarList))
							{
								// Same pattern again for this script kind.
								string fontKey = "Font:KozMinProVIRegular:" + currentCancel.Size;
								if (activeNode.ContainsKey(fontKey))
								{
									resultFont = activeNode[fontKey] as DialogService;
								}
								else
								{
									resultFont = new DialogService(PathOptions.currentColor, currentCancel.Size);
									activeNode[fontKey] = resultFont;
								}
							}
						}
						break;
				}
			}

			return resultFont;
		}

#endregion - Private Methods -
	}
}
