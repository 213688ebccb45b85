/*
 * Wraps a rich media settings dictionary and its /Activation and /Deactivation subdictionaries.
 * Loading reuses each key when it holds a dictionary. Otherwise a default object is created
 * through the internal setter, which also writes its dictionary into the settings. After either
 * constructor, both keys hold dictionaries that match the cached wrappers.
 */
using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    public class PdfRichMediaSettings
    {
        private PdfCosDictionary cosDictionary;
        private PdfRichMediaActivation activation;
        private PdfRichMediaDeactivation deactivation;

        public PdfRichMediaSettings()
        {
            this.cosDictionary = new PdfCosDictionaryContainer();
            this.cosDictionary[PdfNames.Type] = PdfNames.RichMediaSettings;
            this.MediaActivation = new PdfRichMediaActivation();
            this.MediaDeactivation = new PdfRichMediaDeactivation();
        }

        internal PdfRichMediaSettings(PdfCosDictionary cosDictionary)
        {
            this.cosDictionary = cosDictionary;

            var activationObj = cosDictionary[PdfNames.Activation] as PdfCosDictionary;
            if (activationObj != null)
            {
                // The dictionary is already under /Activation, so only the field is set.
                this.activation = new PdfRichMediaActivation(activationObj);
            }
            else
            {
                // The setter also stores the new default dictionary under /Activation.
                MediaActivation = new PdfRichMediaActivation();
            }

            var deactivationObj = cosDictionary[PdfNames.Deactivation] as PdfCosDictionary;
            if (deactivationObj != null)
            {
                this.deactivation = new PdfRichMediaDeactivation(deactivationObj);
            }
            else
            {
                MediaDeactivation = new PdfRichMediaDeactivation();
            }
        }

        internal PdfCosDictionary SettingsCosDictionary
        {
            get { return cosDictionary; }
            set { cosDictionary = value; }
        }

        public PdfRichMediaActivation MediaActivation
        {
            get { return activation; }
            internal set
            {
                activation = value;
                // A null wrapper assigns null to /Activation.
                this.cosDictionary[PdfNames.Activation] = activation != null ? activation.ActivationCosDictionary : null;
            }
        }

        public PdfRichMediaDeactivation MediaDeactivation
        {
            get { return deactivation; }
            internal set
            {
                deactivation = value;
                // A null wrapper assigns null to /Deactivation.
                this.cosDictionary[PdfNames.Deactivation] = deactivation != null ? deactivation.DeactivationCosDictionary : null;
            }
        }
    }
}
