using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
    internal class ControlProvider
    {

        private string spanCount;

        private string fullName;

        private string selectID;

        private string findTimer;

        private double areItems;

        private bool windowsPathGroup;

        private string addToolbox;

        private double[] fontBoundingBox;

        private double underlinePosition;

        private double underlineThickness;

        private double capHeight;

        private double xHeight;

        private double ascender;

        private double pathUrl;

        private double centerHandles;

        private double stemV;

        private Dictionary<int, double> charWidths;

        private double spaceWidth;

        private double maxWidth;

        private int firstChar;

        private int openEditor;

        private string optionsList = "FontSpecific";

        internal ControlProvider()
        {
            spanCount = "";
            fullName = "";
            selectID = "";
            findTimer = "";
            areItems = 0.0;
            windowsPathGroup = false;
            addToolbox = "";
            fontBoundingBox = new double[4]
            {
                -50.0,
                -200.0,
                1000.0,
                900.0
            };
            underlinePosition = -100.0;
            underlineThickness = 50.0;
            optionsList = "FontSpecific";
            capHeight = 700.0;
            xHeight = 480.0;
            ascender = 800.0;
            pathUrl = -200.0;
            centerHandles = 0.0;
            stemV = 80.0;
            charWidths = new Dictionary<int, double>();
        }

        internal string SplitLine { get => spanCount; set => spanCount = value; }

        internal string FormatNode { get => fullName; set => fullName = value; }

        internal string ClearVector { get => selectID; set => selectID = value; }

        internal string DisableQueue { get => findTimer; set => findTimer = value; }

        internal double ShowAddin { get => areItems; set => areItems = value; }

        internal bool HideGroup { get => windowsPathGroup; set => windowsPathGroup = value; }

        internal string DisconnectContext { get => addToolbox; set => addToolbox = value; }

        internal double[] EnableIcon { get => fontBoundingBox; set => fontBoundingBox = value; }

        internal double ExtractContext { get => underlinePosition; set => underlinePosition = value; }

        internal double RemoveDisk { get => underlineThickness; set => underlineThickness = value; }

        internal string FindProject { get => optionsList; set => optionsList = value; }

        internal double ChangeReference { get => capHeight; set => capHeight = value; }

        internal double EnableResource { get => xHeight; set => xHeight = value; }

        internal double EnableQueue { get => ascender; set => ascender = value; }

        internal double DisposeEditor { get => pathUrl; set => pathUrl = value; }

        internal double BuildProject { get => centerHandles; set => centerHandles = value; }

        internal double PrintXmlFile { get => stemV; set => stemV = value; }

        internal Dictionary<int, double> SelectMenuItem => charWidths;

        internal int ShowContext
        {
            get
            {
                int num = 0;
                if (HideGroup)
                {
                    num |= 1;
                }

                if (FindProject == "AdobeStandardEncoding" || FindProject == "StandardEncoding")
                {
                    num |= 0x20;
                }
                else
                {
                    num |= 0x4;
                }

                if (ShowAddin < 0.0)
                {
                    num |= 0x40;
                }

                if (SplitLine.IndexOf("Caps") >= 0 || SplitLine.EndsWith("SC"))
                {
                    num |= 0x20000;
                }

                if (DisableQueue == "Bold")
                {
                    num |= 0x40000;
                }

                return num;
            }
        }

        internal double BuildAssistant { get => spaceWidth; set => spaceWidth = value; }

        internal double ChangeEmulator { get => maxWidth; set => maxWidth = value; }

        internal int CloseProject { get => firstChar; set => firstChar = value; }

        internal int ReducePciture { get => openEditor; set => openEditor = value; }
    }

    internal class EditorTable
    {
        public EditorTable()
        {
        }

        internal static ControlProvider BatchBuildGroup(System.IO.Stream currentUrl)
        {
            System.IO.StreamReader streamReader = new System.IO.StreamReader(currentUrl, System.Text.Encoding.UTF8);
            string text = streamReader.ReadLine();
            if (text == null)
            {
                throw new System.Exception("The AFM stream is empty.");
            }

            if (!text.StartsWith("StartFontMetrics"))
            {
                throw new System.Exception("The AFM Stream is not valid because it does not starts with StartFontMetrics tag.");
            }

            ControlProvider controlProvider = new ControlProvider();
            bool flag = false;
            string[] array;
            do
            {
                text = streamReader.ReadLine();
                if (text == null)
                {
                    break;
                }

                array = text.Split(new char[1]
                {
                    ' '
                }, StringSplitOptions.RemoveEmptyEntries);
                string text2;
                if (array.Length > 1)
                {
                    text2 = array[0];
                    switch (text2)
                    {
                        case "XHeight":
                            controlProvider.EnableResource = double.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "CapHeight":
                            controlProvider.ChangeReference = double.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "Ascender":
                            controlProvider.EnableQueue = double.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "Descender":
                            controlProvider.DisposeEditor = double.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "UnderlinePosition":
                            controlProvider.ExtractContext = double.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "UnderlineThickness":
                            controlProvider.RemoveDisk = double.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "ItalicAngle":
                            controlProvider.ShowAddin = double.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "FontName":
                            controlProvider.SplitLine = array[1];
                            break;
                        case "FullName":
                            controlProvider.FormatNode = array[1];
                            break;
                        case "FamilyName":
                            controlProvider.ClearVector = array[1];
                            break;
                        case "Weight":
                            controlProvider.DisableQueue = array[1];
                            break;
                        case "FontBBox":
                            controlProvider.EnableIcon = new double[4]
                            {
                            double.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture),
                            double.Parse(array[2], System.Globalization.CultureInfo.InvariantCulture),
                            double.Parse(array[3], System.Globalization.CultureInfo.InvariantCulture),
                            double.Parse(array[4], System.Globalization.CultureInfo.InvariantCulture)
                            };
                            break;
                        case "EncodingScheme":
                            controlProvider.FindProject = array[1];
                            break;
                        case "CharacterSet":
                            controlProvider.DisconnectContext = array[1];
                            break;
                        case "IsFixedPitch":
                            controlProvider.HideGroup = (array[1] == "true");
                            break;
                        case "StartCharMetrics":
                            flag = true;
                            break;
                        case "StdHW":
                            controlProvider.BuildProject = double.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "StdVW":
                            controlProvider.PrintXmlFile = double.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                    }
                }
            }
            while (!flag);
            if (!flag)
            {
                throw new System.Exception("The StartCharMetrics section is missing in AFM stream.");
            }

            bool flag2 = false;
            double buildAssistant = 0.0;
            double changeEmulator = 0.0;
            int num = 999;
            int reducePciture = 0;
            while (true)
            {
                text = streamReader.ReadLine();
                if (text == null)
                {
                    break;
                }

                if (text.StartsWith("EndCharMetrics"))
                {
                    flag2 = true;
                    break;
                }

                array = text.Split(new char[2]
                {
                    ' ',
                    ';'
                }, StringSplitOptions.RemoveEmptyEntries);
                int num2 = 0;
                for (int i = 0; i < array.Length; i++)
                {
                    bool flag3 = false;
                    string text3 = array[i];
                    if (text3 == "C")
                    {
                        num2 = int.Parse(array[i + 1]);
                    }
                    else if (text3 == "WX")
                    {
                        controlProvider.SelectMenuItem[num2] = double.Parse(array[i + 1], System.Globalization.CultureInfo.InvariantCulture);
                        flag3 = true;
                    }

                    if (flag3)
                    {
                        break;
                    }
                }

                if (num2 != -1)
                {
                    if (num2 == 32)
                    {
                        buildAssistant = controlProvider.SelectMenuItem[num2];
                    }

                    if (num2 < num)
                    {
                        num = num2;
                    }

                    if (num2 > reducePciture)
                    {
                        reducePciture = num2;
                    }

                    if (controlProvider.SelectMenuItem[num2] > changeEmulator)
                    {
                        changeEmulator = controlProvider.SelectMenuItem[num2];
                    }
                }

                num2 = -1;
            }

            controlProvider.BuildAssistant = buildAssistant;
            controlProvider.CloseProject = num;
            controlProvider.ReducePciture = reducePciture;
            controlProvider.ChangeEmulator = changeEmulator;
            if (!flag2)
            {
                throw new System.Exception("The EndCharMetrics section is missing in AFM stream.");
            }

            bool flag4 = false;
            while (true)
            {
                text = streamReader.ReadLine();
                if (text != null)
                {
                    if (!text.StartsWith("EndFontMetrics"))
                    {
                        continue;
                    }

                    flag4 = true;
                }

                break;
            }

            if (!flag4)
            {
                throw new System.Exception("The EndFontMetrics section is missing in AFM stream.");
            }

            return controlProvider;
        }
    }
}
