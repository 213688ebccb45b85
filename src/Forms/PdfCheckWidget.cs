/*
 * Wraps a PDF check-box widget annotation, reading and writing its on/off state, export value,
 * check style and appearance streams in the annotation dictionary. When a widget is built from an
 * existing dictionary, the constructor takes its export value from the first non-"/Off" key under
 * /AP /N. If an /Opt array exists on the widget or its parent and that key parses to an in-range
 * integer, the key is treated as an /Opt index and kept in m_currentOption. That index, or -1,
 * then decides whether state names are built from the escaped export value or from the index.
 * Setting Checked walks the field's widgets and writes /V on the named field dictionary, while
 * CreateAppearanceStream draws new normal streams and stores them in /AP through the appearance
 * property setters and SetAppearanceState.
 */
using System;
using System.Globalization;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents a check widget annotation. <br/> 
	/// </summary>
	public class PdfCheckWidget : PdfFieldWidget
	{
		/// <summary>
		/// Initializes a new instance of the PdfCheckWidget class.
		/// </summary>
		public PdfCheckWidget()
		{
			// Default export value; with no option index in use, the on-state name becomes "/Yes".
			exportValue = "Yes";

            // -1 marks that no /Opt index is in use; SelectionValue, Checked and ExportValue
            // branch on it.
            m_currentOption = -1;
		}

		#region FormParsing
		
		internal PdfCheckWidget(PdfCosDictionary cosDictionary)
			: base(cosDictionary)
		{
			exportValue = "Yes";

            m_currentOption = -1;

			// The export value is recovered from the state names under /AP /N; a missing /AP or /N
			// leaves the default "Yes".
			PdfCosDictionary appearanceDictionary = AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;

			if (appearanceDictionary != null)
			{
				PdfCosDictionary normalAppearanceDictionary = appearanceDictionary[PdfNames.N] as PdfCosDictionary;

				if (normalAppearanceDictionary != null)
				{
					// Keys keep their leading slash, and the breaks below stop the loop at the
					// first key other than "/Off". Example: keys "/Off" and "/Agree" give
					// exportValue "Agree".
					foreach (string name in normalAppearanceDictionary.Keys)
					{
						if (name != "/Off")
						{
						    exportValue = AssemblySerializer.UnescapeName(name.Substring(1));

							// /Opt is looked up on the widget first, then on its /Parent
							// dictionary, one level up.
							m_exportValueArray = AnnotationDictionary[PdfNames.Opt] as PdfCosArray;

							if (m_exportValueArray == null)
							{
							    var parent = AnnotationDictionary[PdfNames.Parent] as PdfCosDictionary;

							    if (parent != null)
							    {
							        m_exportValueArray = parent[PdfNames.Opt] as PdfCosArray;
							    }
							}

							if (m_exportValueArray == null) break;

							int index = -1;
							// With /Opt present, a state name such as "/1" parses to index 1 and
							// the export value becomes /Opt element 1. A non-numeric name keeps
							// the unescaped name as the export value and leaves m_currentOption at
							// -1.
							if (!int.TryParse(exportValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out index)) break;

							// An index at or past the array end keeps the name as the export
							// value, and m_currentOption stays -1.
							if (index >= m_exportValueArray.Length) break;

							exportValue = m_exportValueArray.GetElementAsString(index);

							// Recording the index switches this widget to index-based state names
							// such as "/1".
							m_currentOption = index;

							break;
						}
					}
				}
			}
		}

		#endregion

        /// <summary>
        /// Builds the on-state name: "/" plus the escaped export value, or "/" plus the /Opt index,
        /// e.g. "/2" when m_currentOption is 2.
        /// </summary>
        internal string SelectionValue
        {
            get
            {
                string en = "";

                if (m_currentOption == -1)
                {
                    en = "/" + AssemblySerializer.EscapeName(ExportValue);
                }
                else
                {
                    en = "/" + m_currentOption;
                }

                return en;
            }
        }

        /// <summary>
        /// Reads the /AS appearance state of this widget and yields "/Off" when /AS is absent.
        /// </summary>
        internal string SelectionAP
        {
            get
            {
                return AnnotationDictionary.GetKeyValueAsString("/AS", "/Off");
            }
            set
            {
                // Writes happen only on a change. /V on the widget dictionary is updated just when
                // it already holds a non-empty value, so this setter does not add /V.
                if (value != SelectionAP)
                {
                    AnnotationDictionary[PdfNames.AS] = new PdfCosName(value);

                    if (AnnotationDictionary.GetKeyValueAsString("/V", "") != "")
                    {
                        AnnotationDictionary[PdfNames.V] = new PdfCosName(value);
                    }
                }
            }
        }

		/// <summary>
		/// Gets or sets the style specifying the appearance of the check.
		/// </summary>
		public PdfCheckStyle CheckStyle
		{
			get
			{
				PdfCheckStyle checkStyle = PdfCheckStyle.Unknown;

				// Maps the /MK /CA string to a style; a missing /MK, a missing /CA or an unmatched
				// string gives Unknown.
				PdfCosDictionary nameDictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;

				if (nameDictionary != null)
				{
				    string checkStyleValue = nameDictionary.GetKeyValueAsString("/CA", "");

				    switch (checkStyleValue)
				    {
                        case "4":
				            checkStyle = PdfCheckStyle.Check;
				            break;
                        case "l":
				            checkStyle = PdfCheckStyle.Circle;
				            break;
                        // Three different /CA strings read back as Cross, while the setter writes
                        // just "8", so reading a style and setting it back can change the stored
                        // string.
                        case "8":
				        case "6":
				        case "7":
				            checkStyle = PdfCheckStyle.Cross;
				            break;
                        case "u":
				            checkStyle = PdfCheckStyle.Diamond;
				            break;
                        case "n":
				            checkStyle = PdfCheckStyle.Square;
				            break;
                        case "H":
				            checkStyle = PdfCheckStyle.Star;
				            break;
				    }
				}

				return checkStyle;
			}
			set
			{
				// A known style is written into /MK /CA, and /MK is created when absent.
				if (value != PdfCheckStyle.Unknown)
				{
					PdfCosDictionary characteristicsDictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;

					if (characteristicsDictionary == null)
					{
						characteristicsDictionary = new PdfCosDictionary();

						AnnotationDictionary[PdfNames.MK] = characteristicsDictionary;
					}

					// Starts from the Check string, so any value not matched below is written as
					// Check.
					string checkStyle = "4";

					if (value == PdfCheckStyle.Check)
					{
						checkStyle = "4";
					}
					else if (value == PdfCheckStyle.Circle)
					{
						checkStyle = "l";
					}
					else if (value == PdfCheckStyle.Cross)
					{
						checkStyle = "8";
					}
					else if (value == PdfCheckStyle.Diamond)
					{
						checkStyle = "u";
					}
					else if (value == PdfCheckStyle.Square)
					{
						checkStyle = "n";
					}
					else if (value == PdfCheckStyle.Star)
					{
						checkStyle = "H";
					}

					characteristicsDictionary[PdfNames.CA] = new PdfCosString(checkStyle);
				}
				else //value == PdfCheckStyle.Unknown
				{
					// Unknown removes /CA and drops /MK too when nothing else is left in it.
					PdfCosDictionary characteristicsDictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;

					if (characteristicsDictionary != null)
					{
						characteristicsDictionary[PdfNames.CA] = null;

						if (characteristicsDictionary.Count == 0)
						{
							AnnotationDictionary[PdfNames.MK] = null;
						}
					}
				}

				// Both branches redraw the appearance streams, so the drawn symbol follows the new
				// style.
				CreateAppearanceStream();
			}
		}

        /// <summary>
        /// Backing store for ExportValue; when m_currentOption is set, it holds the /Opt entry at
        /// that index.
        /// </summary>
        protected string exportValue;

		/// <summary>
		/// Gets or sets the export value for the check field.
		/// Default export value is 'Yes'.
		/// </summary>
		/// <remarks>Value length should be more than zero.</remarks>
		public string ExportValue
		{
			get
			{
				return exportValue;
			}
			set
			{
				// The incoming value is checked, so an empty export value is refused.
				if (value == null || value.Length == 0) throw new ArgumentException("ExportValue cannot be null or an empty string for a check widget.");

                // Without an option index, the /AP /N entry is moved from the old escaped name to
                // the new one, and the same stream object is kept. Example: changing "Yes" to
                // "Agree" moves the entry from "/Yes" to "/Agree".
                if (m_currentOption == -1)
                {
                    var oldName = "/" + AssemblySerializer.EscapeName(exportValue);

                    exportValue = value;

                    var appearanceDictionary = AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;

                    if (appearanceDictionary != null)
                    {
                        var normalAppearanceDictionary = appearanceDictionary[PdfNames.N] as PdfCosDictionary;

                        if (normalAppearanceDictionary != null)
                        {
                            var value1 = normalAppearanceDictionary[oldName];
                            normalAppearanceDictionary.RemoveKey(oldName);
                            normalAppearanceDictionary["/" + AssemblySerializer.EscapeName(exportValue)] = value1;
                        }
                    }
                }
                else
                {
                    // With an option index, the state name stays "/" plus the index, and the /Opt
                    // element at that index is replaced instead.
                    exportValue = value;
                    m_exportValueArray[m_currentOption] = new PdfCosString(value);
                }
			}
		}

		/// <summary>
		/// Gets or sets value determining whether widget is checked or not.
		/// </summary>
		public bool Checked
		{
			get
			{
				// The widget counts as checked when /AS equals its on-state name, built from the
				// export value or, with an option index, from that index.
				if (m_currentOption == -1)
				{
					return SelectionAP == "/" + ExportValue;
				}
				else
				{
					return SelectionAP == "/" + m_currentOption;
				}
			}
			set
			{
				// When the field dictionary has no /T, its /Parent is taken as the named field
				// that carries /V.
				PdfCosDictionary buttonField = Field.FieldDictionary;

				if (buttonField.GetKeyValueAsString("/T", "") == "")
				{
				    buttonField = buttonField[PdfNames.Parent] as PdfCosDictionary;
				}

				if (value)
				{
					// /V starts at /Off and is overwritten by each matching widget. Widgets
					// sharing this export value are turned on together, and every other widget in
					// the field is set to "/Off".
					buttonField[PdfNames.V] = PdfNames.Off;

					for (int i = 0; i < Field.Widgets.Count; i++)
					{
						PdfCheckWidget checkWidget = Field.Widgets[i] as PdfCheckWidget;

						if (checkWidget.ExportValue == ExportValue)
						{
							// The on-state name is unescaped and stored as /AS, and /V then takes
							// that same name.
							checkWidget.SelectionAP = AssemblySerializer.UnescapeName(checkWidget.SelectionValue);

							buttonField[PdfNames.V] = new PdfCosName(checkWidget.SelectionAP);
						}
						else
						{
							checkWidget.SelectionAP = "/Off";
						}
					}
				}
				else
				{
					// Unchecking touches the widgets with this export value and no others. /V is
					// reset to /Off just when it names one of their states, so a different value
					// checked elsewhere in the field keeps /V.
					for (int i = 0; i < Field.Widgets.Count; i++)
					{
						PdfCheckWidget checkWidget = Field.Widgets[i] as PdfCheckWidget;

						if (checkWidget.ExportValue == ExportValue)
						{
						    if (buttonField.GetKeyValueAsString("/V", "") == checkWidget.SelectionAP)
						    {
						        buttonField[PdfNames.V] = PdfNames.Off;
						    }

						    checkWidget.SelectionAP = "/Off";
						}
					}
				}
			}
		}

		/// <summary>
		/// Cached unchecked normal appearance, filled by LoadAppearance or by the property setter.
		/// </summary>
		PdfAnnotationAppearance m_normalOffAppearance;

		/// <summary>
		/// Gets or sets PdfAnnotationAppearance used to display check widget in off state.
		/// </summary>
		public PdfAnnotationAppearance UncheckedStateNormalAppearance
		{
			get
			{
				return m_normalOffAppearance;
			}
			set
			{
				// Reference inequality guards the write, so assigning the same object again leaves
				// /AP alone; assigning null removes the "/Off" entry under /N.
				if (m_normalOffAppearance != value)
				{
					m_normalOffAppearance = value;

					SetAppearanceState("/N", "/Off", m_normalOffAppearance);
				}
			}
		}

		/// <summary>
		/// Gets or sets PdfAnnotationAppearance used to display this check widget in on state.
		/// </summary>
		public PdfAnnotationAppearance CheckedStateNormalAppearance
		{
			get
			{
				// The checked normal appearance is kept in the inherited appearance field.
				return appearance;
			}
			set
			{
				if (appearance != value)
				{
                    appearance = value;

                    // The key is computed from SelectionValue when the setter runs; a later export
                    // value change re-keys /N through the ExportValue setter.
                    SetAppearanceState("/N", SelectionValue, appearance);
				}
			}
		}

		PdfAnnotationAppearance m_rolloverOffAppearance;

		/// <summary>
		/// Gets or sets PdfAnnotationAppearance used to display check widget in off state.
		/// </summary>
		public PdfAnnotationAppearance UncheckedStateRolloverAppearance
		{
			get
			{
				return m_rolloverOffAppearance;
			}
			set
			{
				if (m_rolloverOffAppearance != value)
				{
					m_rolloverOffAppearance = value;

					// Stored under /AP /R "/Off"; null removes that entry.
					SetAppearanceState("/R", "/Off", m_rolloverOffAppearance);
				}
			}
		}

		PdfAnnotationAppearance m_rolloverOnAppearance;

		/// <summary>
		/// Gets or sets PdfAnnotationAppearance used to display check widget in on rollover state.
		/// </summary>
		public PdfAnnotationAppearance CheckedStateRolloverAppearance
		{
			get
			{
				return m_rolloverOnAppearance;
			}
			set
			{
				if (m_rolloverOnAppearance != value)
				{
					m_rolloverOnAppearance = value;

                    // Keyed by the current on-state name under /AP /R.
                    SetAppearanceState("/R", SelectionValue, m_rolloverOnAppearance);
				}
			}
		}

		PdfAnnotationAppearance m_downOffAppearance;

		/// <summary>
		/// Gets or sets PdfAnnotationAppearance used to display check widget in off state.
		/// </summary>
		public PdfAnnotationAppearance UncheckedStateDownAppearance
		{
			get
			{
				return m_downOffAppearance;
			}
			set
			{
				if (m_downOffAppearance != value)
				{
					m_downOffAppearance = value;

					// Stored under /AP /D "/Off"; null removes that entry.
					SetAppearanceState("/D", "/Off", m_downOffAppearance);
				}
			}
		}

		PdfAnnotationAppearance m_downOnAppearance;

		/// <summary>
		/// Gets or sets PdfAnnotationAppearance used to display this check widget in on state.
		/// </summary>
		public PdfAnnotationAppearance CheckedStateDownAppearance
		{
			get
			{
				return m_downOnAppearance;
			}
			set
			{
				if (m_downOnAppearance != value)
				{
					m_downOnAppearance = value;

                    // Keyed by the current on-state name under /AP /D.
                    SetAppearanceState("/D", SelectionValue, m_downOnAppearance);
				}
			}
		}

        /// <summary>
        /// The /Opt array found while parsing; null when none was found or the widget was created
        /// with the default constructor.
        /// </summary>
        private PdfCosArray m_exportValueArray;

        /// <summary>
        /// Index into /Opt that names the on state, or -1 when export-value names are used.
        /// </summary>
        int m_currentOption;

		void SetAppearanceState(string appearanceType, string streamName, PdfAnnotationAppearance appearanceStreamContainer)
		{
		    // streamName must be non-empty and start with a slash. The slash is stripped, the rest
		    // escaped and the slash re-added before the name is used as a key.
		    streamName = streamName.Substring(1);

			streamName = AssemblySerializer.EscapeName(streamName);

			streamName = "/" + streamName;

			// A non-null container is stored under /AP, then the type, then the name, creating /AP
			// and the state subdictionary as needed. Null removes that entry and drops the
			// subdictionary once it is empty.
			if (appearanceStreamContainer != null)
			{
				PdfCosDictionary appearanceDictionary = AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;

				if (appearanceDictionary == null)
				{
					appearanceDictionary = new PdfCosDictionary();

					AnnotationDictionary[PdfNames.AP] = appearanceDictionary;
				}

				PdfCosDictionary appearanceStateDictionary = appearanceDictionary[appearanceType] as PdfCosDictionary;

				if (appearanceStateDictionary == null)
				{
					appearanceStateDictionary = new PdfCosDictionary();

					appearanceDictionary[appearanceType] = appearanceStateDictionary;
				}

				appearanceStateDictionary[streamName] = appearanceStreamContainer.ContentStreamContainer;
			}
			else
			{
				var appearanceDictionary = AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;

				if (appearanceDictionary != null)
				{
					var appearanceStateDictionary = appearanceDictionary[appearanceType] as PdfCosDictionary;

					if (appearanceStateDictionary != null)
					{
					    appearanceStateDictionary.RemoveKey(streamName);

						if (appearanceStateDictionary.Count == 0)
						{
						    appearanceDictionary.RemoveKey(appearanceType);
						}
					}
				}
			}
		}

		#region RenderingHelpers

		internal override void LoadAppearance()
		{
			// Rebuilds the cached appearance objects from /AP /N, /R and /D. In each, the "/Off"
			// stream fills the unchecked field and any other stream the checked field, so a later
			// on-state key overwrites an earlier one. Entries that are not streams are skipped.
			var appearanceDictionary = AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;

			if (appearanceDictionary != null)
			{
				var normalAppearanceDictionary = appearanceDictionary[PdfNames.N] as PdfCosDictionary;

				if (normalAppearanceDictionary != null)
				{
					foreach (string name in normalAppearanceDictionary.Keys)
					{
						if (name == "/Off")
						{
                            var iconStream = normalAppearanceDictionary[name] as PdfCosStream;

							if (iconStream != null)
							{
								m_normalOffAppearance = new PdfAnnotationAppearance(iconStream);
								// Clearing IsModified keeps loading from marking the streams as
								// changed.
								m_normalOffAppearance.ContentStreamContainer.IsModified = false;
							}
						}
						else
						{
                            var iconStream = normalAppearanceDictionary[name] as PdfCosStream;

							if (iconStream != null)
							{
								appearance = new PdfAnnotationAppearance(iconStream);
								appearance.ContentStreamContainer.IsModified = false;
							}
						}
					}
				}

				var rolloverAppearanceDictionary = appearanceDictionary[PdfNames.R] as PdfCosDictionary;

				if (rolloverAppearanceDictionary != null)
				{
					foreach (string name in rolloverAppearanceDictionary.Keys)
					{
						if (name == "/Off")
						{
                            var iconStream = rolloverAppearanceDictionary[name] as PdfCosStream;

							if (iconStream != null)
							{
								m_rolloverOffAppearance = new PdfAnnotationAppearance(iconStream);
								m_rolloverOffAppearance.ContentStreamContainer.IsModified = false;
							}
						}
						else
						{
                            var iconStream = rolloverAppearanceDictionary[name] as PdfCosStream;

							if (iconStream != null)
							{
								m_rolloverOnAppearance = new PdfAnnotationAppearance(iconStream);
								m_rolloverOnAppearance.ContentStreamContainer.IsModified = false;
							}
						}
					}
				}

				var downAppearanceDictionary = appearanceDictionary[PdfNames.D] as PdfCosDictionary;

				if (downAppearanceDictionary != null)
				{
					foreach (string name in downAppearanceDictionary.Keys)
					{
						if (name == "/Off")
						{
                            var iconStream = downAppearanceDictionary[name] as PdfCosStream;

							if (iconStream != null)
							{
								m_downOffAppearance = new PdfAnnotationAppearance(iconStream);
								m_downOffAppearance.ContentStreamContainer.IsModified = false;
							}
						}
						else
						{
                            var iconStream = downAppearanceDictionary[name] as PdfCosStream;

							if (iconStream != null)
							{
								m_downOnAppearance = new PdfAnnotationAppearance(iconStream);
								m_downOnAppearance.ContentStreamContainer.IsModified = false;
							}
						}
					}
				}
			}
		}

		internal override void CreateAppearanceStream()
		{
			// No appearance is built when the widget rectangle reports IsEmpty.
			if (RawRectangle.IsEmpty) return;

			PdfStandardRectangle widgetRectangle = RawRectangle;

			double width = widgetRectangle.Width;

			double height = widgetRectangle.Height;

			// Quarter-turn rotations swap the box: a 20 by 10 rectangle at Rotation 90 gets a 10
			// by 20 appearance.
			if (Rotation == 90 || Rotation == 270 || Rotation == -90 || Rotation == -270)
			{
				var tmp = width;

				width = height;

				height = tmp;
			}

			// Assigning through the property stores the new stream in /AP /N under the on-state
			// name; its content is reset before drawing.
			CheckedStateNormalAppearance = new PdfAnnotationAppearance(width, height);

			CheckedStateNormalAppearance.Graphics.ResetContent();

			var matrixArray = CreateRotationMatrix();

			// Both states share this one matrix array object.
			appearance.ContentStreamContainer[PdfNames.Matrix] = matrixArray;

			DrawAppearance(appearance, "/N", true);

			UncheckedStateNormalAppearance = new PdfAnnotationAppearance(width, height);

			UncheckedStateNormalAppearance.Graphics.ResetContent();

			m_normalOffAppearance.ContentStreamContainer[PdfNames.Matrix] = matrixArray;

			// The off state gets background and border but no symbol.
			DrawAppearance(m_normalOffAppearance, "/N", false);
		}

        /// <summary>
        /// Steps run in paint order, so later operators draw over earlier ones. The border call
        /// returns per-side insets used to fit the symbol, and a pressed border is asked for with
        /// "/D", which CreateAppearanceStream does not pass.
        /// </summary>
        void DrawAppearance(PdfAnnotationAppearance appearanceStreamContainer, string appearanceStateString, bool drawSymbol)
        {
            DrawWidgetBackground(appearanceStreamContainer);

            double[] borderPresence = DrawWidgetBorder(appearanceStreamContainer, appearanceStateString == "/D");

            if (drawSymbol) DrawCheckSymbol(appearanceStreamContainer, borderPresence);

            appearanceStreamContainer.Graphics.CompressAndClose();
        }

        void DrawCheckSymbol(PdfAnnotationAppearance appearanceStreamContainer, double[] borderPresence)
		{
			// The symbol box is inset from each edge by the matching borderPresence entry plus 2.
			// Example: a 14 by 14 stream with all entries 1 gives a box running from 3 to 11 on
			// each axis.
			PdfStandardRectangle streamRectangle = new PdfStandardRectangle(borderPresence[0] + 2d, borderPresence[1] + 2d, appearanceStreamContainer.Width - borderPresence[2] - 2d, appearanceStreamContainer.Height - borderPresence[3] - 2d);

            PdfColor textColor = TextColor;

			// Without a text color no symbol is drawn, so the on state shows background and border
			// alone.
			if (textColor != null)
			{
                // Components go into the shared doubleBuffer, and the returned count tells the
                // writers how many to emit. Fill and stroke both get the color because some styles
                // fill and one strokes.
                int dictIndex = textColor.WriteComponents(doubleBuffer, 0);

                WindowScope.WriteFillColorSpace(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, textColor.ColorSpace.ColorSpaceName);
                WindowScope.WriteFillColor(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, textColor.ColorSpace, doubleBuffer, 0, dictIndex);

                WindowScope.WriteStrokeColorSpace(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, textColor.ColorSpace.ColorSpaceName);
                WindowScope.WriteStrokeColor(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, textColor.ColorSpace, doubleBuffer, 0, dictIndex);

			    var checkStyle = CheckStyle;

			    switch (checkStyle)
			    {
			        case PdfCheckStyle.Check:
                        // Applied in order: origin at the box's top-left corner, scale by the box
                        // size over fixed constants, a fixed shift, then a y flip, all before the
                        // fixed path below.
                        WindowScope.WriteTransform(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, 1d, 0, 0, 1d, streamRectangle.LLX, streamRectangle.URY);
                        WindowScope.WriteTransform(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, streamRectangle.Width / 11.830D, 0, 0, streamRectangle.Height / 11.426D, 0D, 0);
                        WindowScope.WriteTransform(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, 1d, 0d, 0d, 1d, -1.3007813D, 1.4000387D);
                        WindowScope.WriteTransform(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, 1, 0, 0, -1, 0, 0);

			            string checkPath = "12.867188 1.4000387 m 13.130859 1.85707 l 11.414063 3.0699606 9.8232422 4.6051168 8.3583984 6.4625387 c 6.8935547 8.3199606 5.8359375 10.139297 5.1855469 11.920547 c 4.7988281 12.175429 l 4.4648438 12.392226 4.1777344 12.609023 3.9375 12.82582 c 3.8964844 12.614882 3.7822266 12.275039 3.5947266 11.806289 c 3.3925781 11.305312 l 2.953125 10.221328 2.5825195 9.4640036 2.2807617 9.0333395 c 1.9790039 8.6026754 1.6523438 8.3697653 1.3007813 8.334609 c 1.7753906 7.9010153 2.1884766 7.6842184 2.5400391 7.6842184 c 3.0263672 7.6842184 3.5595703 8.3375387 4.1396484 9.6441793 c 4.4560547 10.347304 l 5.4931641 8.4898825 6.7456055 6.778945 8.2133789 5.2144918 c 9.6811523 3.6500387 11.232422 2.3785543 12.867188 1.4000387 c f ";

			            // The path operator string is written as-is, and its trailing f fills it.
			            FileHelper.BatchBuildStream(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, checkPath);
                        break;
			        case PdfCheckStyle.Circle:
			            // An ellipse fitted to the box is filled.
			            WindowScope.WriteEllipse(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, streamRectangle.LLX, streamRectangle.LLY, streamRectangle.Width, streamRectangle.Height, 0);
                        WindowScope.WriteFill(appearanceStreamContainer.Graphics.CurrentStream.InternalStream);
			            break;
			        case PdfCheckStyle.Cross:
                        // Both diagonals of the box are stroked at line width 1.
                        WindowScope.WriteLineWidth(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, 1d);

                        WindowScope.WriteLineSegment(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, streamRectangle.LLX, streamRectangle.LLY, streamRectangle.URX, streamRectangle.URY);
                        WindowScope.WriteLineSegment(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, streamRectangle.LLX, streamRectangle.URY, streamRectangle.URX, streamRectangle.LLY);

                        WindowScope.WriteStroke(appearanceStreamContainer.Graphics.CurrentStream.InternalStream);
                        break;
			        case PdfCheckStyle.Diamond:
                        // The path passes through the midpoints of the box's four sides and is
                        // filled.
                        WindowScope.WriteMoveTo(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, streamRectangle.LLX, streamRectangle.LLY + streamRectangle.Height / 2);
                        WindowScope.WriteLineTo(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, streamRectangle.LLX + streamRectangle.Width / 2, streamRectangle.URY);
                        WindowScope.WriteLineTo(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, streamRectangle.URX, streamRectangle.LLY + streamRectangle.Height / 2);
                        WindowScope.WriteLineTo(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, streamRectangle.LLX + streamRectangle.Width / 2, streamRectangle.LLY);
                        WindowScope.WriteFill(appearanceStreamContainer.Graphics.CurrentStream.InternalStream);
			            break;
			        case PdfCheckStyle.Square:
                        // The whole symbol box is filled as an unrotated rectangle.
                        WindowScope.WriteRotatedRectangle(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, streamRectangle.LLX, streamRectangle.LLY, streamRectangle.Width, streamRectangle.Height, 0);
                        WindowScope.WriteFill(appearanceStreamContainer.Graphics.CurrentStream.InternalStream);
			            break;
			        case PdfCheckStyle.Star:
                        // Same transform scheme as Check, with its own constants and path.
                        WindowScope.WriteTransform(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, 1d, 0, 0, 1d, streamRectangle.LLX, streamRectangle.URY);
                        WindowScope.WriteTransform(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, streamRectangle.Width / 11.9D, 0, 0, streamRectangle.Height / 11.324D, 0D, 0);
                        WindowScope.WriteTransform(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, 1d, 0d, 0d, 1d, -1.7688802D, 3.052578D);
                        WindowScope.WriteTransform(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, 1, 0, 0, -1, 0, 0);

			            string starPath = "7.71875 3.052578 m 9.1236982 7.3774481 l 13.66862 7.3774481 l 9.9954424 10.051928 l 11.400391 14.376797 l 7.71875 11.702318 l 4.0371094 14.376797 l 5.4420571 10.051928 l 1.7688802 7.3774481 l 6.3138022 7.3774481 l f";

			            FileHelper.BatchBuildStream(appearanceStreamContainer.Graphics.CurrentStream.InternalStream, starPath);
			            break;
			    }
			}
		}
		#endregion RenderingHelpers

		internal override string BuildDefaultAppearance(PdfFont font, PdfColor color)
		{
			string t = base.BuildDefaultAppearance(font, color);

			// When no font is given, ZapfDingbats at size 0 is prepended to the base appearance
			// string.
			if (font == null)
			{
				t = "/ZapfDingbats 0 Tf " + t;
			}

			return t;
		}
	}
}
