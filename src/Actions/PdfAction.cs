/*
 * Wraps a PDF action dictionary and exposes its /Next chain of follow-up actions as a collection
 * that shares the dictionary's own array. The constructor turns a single /Next dictionary into a
 * one-element array and writes it back, so the collection and the dictionary refer to the same
 * array object. CreateAction reads the /S name and picks a subclass for it. Subclasses either call
 * the parameterless constructor and set /S themselves, or pass an existing dictionary through the
 * protected constructor.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
    /// Represents a pdf action.
    /// </summary>
    public abstract class PdfAction
    {
        /// <summary>
        /// The underlying dictionary; subclass properties read and write it directly rather than
        /// caching values.
        /// </summary>
        private PdfCosDictionary cosDictionary;
        /// <summary>
        /// Stays null when the dictionary has no /Next array or dictionary, and is not created on
        /// first read.
        /// </summary>
        private PdfActionCollection nextActions;

        protected PdfAction()
            : this(new PdfCosDictionary())
        {
        }

        /// <summary>
        /// Creates new instance of the <see cref="PdfAction" /> class from the specified Pdf cos action object.
        /// </summary>
        /// <param name="cosAction">The cos action object.</param>
        protected PdfAction(PdfCosDictionary cosAction)
        {
            cosDictionary = cosAction;

            // /Next may hold an array of actions or a single action dictionary, so the array form
            // is tried first.
            var nextArray = cosAction[PdfNames.Next] as PdfCosArray;

            if (nextArray == null)
            {
                var next = cosAction[PdfNames.Next] as PdfCosDictionary;
                if (next != null)
                {
                    // The single dictionary is wrapped in a new array that is stored back under
                    // /Next, so later edits through the collection change the dictionary's own
                    // entry rather than a detached array.
                    nextArray = new PdfCosArray();
                    nextArray.Add(next);
                    cosAction[PdfNames.Next] = nextArray;
                }
            }

            if (nextArray != null)
            {
                // The collection keeps nextArray itself and builds one action per dictionary entry
                // through CreateAction.
                nextActions = new PdfActionCollection(nextArray);
            }
        }

        public PdfCosDictionary CosAction
        {
            get { return cosDictionary; }
        }

        public PdfActionCollection Actions
        {
            get
            {
                return nextActions;
            }
            set
            {
                nextActions = value;
                if (value != null)
                {
                    // The collection's own array is stored under /Next, so later edits through the
                    // collection reach the dictionary.
                    cosDictionary[PdfNames.Next] = value.ActionsCosArray;
                }
                else
                {
                    cosDictionary[PdfNames.Next] = null;
                }
            }
        }

        public static PdfAction CreateAction(PdfCosDictionary cosAction)
        {
            PdfAction action = null;
            if (cosAction != null)
            {
                // A missing /S yields "", which matches no branch below, so null is returned.
                var actionType = cosAction.GetKeyValueAsString("/S", "");

                if (actionType == "/GoTo")
                {
                    action = new PdfGoToAction(cosAction);
                }
                else if (actionType == "/GoToR")
                {
                    action = new PdfRemoteGoToAction(cosAction);
                }
                else if (actionType == "/Launch")
                {
                    action = new PdfLaunchAction(cosAction);
                }
                else if (actionType == "/URI")
                {
                    action = new PdfUriAction(cosAction);
                }
                else if (actionType == "/JavaScript")
                {
                    action = new PdfJavaScriptAction(cosAction);
                }
                else if (actionType == "/SubmitForm")
                {
                    action = new PdfSubmitFormAction(cosAction);
                }
                else if (actionType == "/ResetForm")
                {
                    action = new PdfResetFormAction(cosAction);
                }
                else if (actionType == "/Hide")
                {
                    action = new PdfHideAction(cosAction);
                }
                else if (actionType == "/Named")
                {
                    action = new PdfNamedAction(cosAction);
                }
                else if (actionType == "/GoTo3DView")
                {
                    action = new PdfGoTo3DViewAction(cosAction);
                }
            }
            // Null for null input or an unrecognised /S name such as "/Movie"; PdfActionCollection
            // keeps such nulls as list entries.
            return action;
        }
    }
}
