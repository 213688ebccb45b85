/*
 * Plain data holders whose fields are filled by constructors and, for NetworkType, by one update
 * method. PluginContext owns an EditorSet. NetworkType keeps per-index arrays and a running total
 * over one of them. ToolboxInfo and TemplateStack copy constructor arguments into fields, and
 * TemplateStack sizes its top-level arrays from its first argument.
 */
namespace Mivoza.Pdf.NetStandard
{
        internal class PluginContext
        {
                internal int currentUrl;
                internal int dataMap;
                internal int addressPosition;
                internal int windowDisposed;
                internal EditorSet namesInstance;
                /// <summary>
                /// The int fields stay zero. Only the EditorSet is created.
                /// </summary>
                internal PluginContext()
                {
                        namesInstance = new EditorSet();
                }
                /// <summary>
                /// The two arguments go to EditorSet in swapped order (dataMap first). This
                /// object's own currentUrl and dataMap fields are not set and stay zero.
                /// </summary>
                internal PluginContext(int currentUrl, int dataMap)
                {
                        namesInstance = new EditorSet(dataMap, currentUrl);
                }
        }
        internal class NetworkType
        {
                internal int currentUrl;
                internal int dataMap;
                internal int addressPosition;
                internal int[] windowDisposed;
                internal int namesInstance;
                internal int[] lastCaption;
                internal int[] firstTimer;
                internal int[] reasonCollection;
                internal int[][] currentColor;
                internal int previousMessage;
                internal int optionsList;
                /// <summary>
                /// Arguments land in fields with different names: currentUrl goes to
                /// previousMessage, dataMap to optionsList, and windowDisposed to the dataMap
                /// field. The last argument sets the length of all five arrays. A count of zero
                /// gives empty arrays, and a negative count throws when the arrays are created.
                /// </summary>
                internal NetworkType(int currentUrl, int dataMap, int addressPosition, int windowDisposed, int namesInstance)
                {
                        previousMessage = currentUrl;
                        optionsList = dataMap;
                        this.addressPosition = addressPosition;
                        this.dataMap = windowDisposed;
                        firstTimer = new int[namesInstance];
                        this.windowDisposed = new int[namesInstance];
                        lastCaption = new int[namesInstance];
                        // Only the outer array is made here. Each inner slot stays null until
                        // something assigns it.
                        currentColor = new int[namesInstance][];
                        reasonCollection = new int[namesInstance];
                        // reasonCollection starts at -1 in every slot, while the other int arrays
                        // start at zero.
                        for (int i = namesInstance - 1;i >= 0;i--)
                        {
                                reasonCollection[i] = -1;
                        }
                }
                /// <summary>
                /// Stores the value at the given index, then sets currentUrl to the sum of
                /// lastCaption from 0 through that index, so later entries are left out. For
                /// example, with lastCaption {2,3,0}, the call ReduceContext(2,4) gives {2,3,4} and
                /// currentUrl 9. An index outside the array throws.
                /// </summary>
                internal virtual void ReduceContext(int currentUrl, int dataMap)
                {
                        lastCaption[currentUrl] = dataMap;
                        this.currentUrl = 0;
                        for (int i = 0;i <= currentUrl;i++)
                        {
                                this.currentUrl += lastCaption[i];
                        }
                }
        }
        internal class ToolboxInfo
        {
                internal int currentUrl;
                internal int dataMap;
                internal int addressPosition;
                internal int windowDisposed;
                internal int namesInstance;
                internal int[] lastCaption;
                /// <summary>
                /// The arguments go into addressPosition and namesInstance. lastCaption stays null.
                /// </summary>
                internal ToolboxInfo(int currentUrl, int dataMap)
                {
                        addressPosition = currentUrl;
                        namesInstance = dataMap;
                }
        }
        internal class TemplateStack
        {
                internal PluginContext[][][] currentUrl;
                internal int dataMap;
                internal int addressPosition;
                internal int[] windowDisposed;
                internal int namesInstance;
                internal int lastCaption;
                internal int firstTimer;
                internal int reasonCollection;
                internal int currentColor;
                internal int previousMessage;
                internal int optionsList;
                internal TemplateStack(int currentUrl, int dataMap, int addressPosition, int windowDisposed, int namesInstance, int lastCaption, int firstTimer, int reasonCollection, int currentColor)
                {
                        this.namesInstance = currentUrl;
                        previousMessage = dataMap;
                        optionsList = addressPosition;
                        this.addressPosition = windowDisposed;
                        this.dataMap = namesInstance;
                        this.firstTimer = lastCaption;
                        this.reasonCollection = firstTimer;
                        this.currentColor = reasonCollection;
                        this.lastCaption = currentColor;
                        // A first argument of zero gives one top-level slot, and any other value
                        // gives four. windowDisposed gets the same length, and the inner
                        // PluginContext arrays stay null.
                        if (currentUrl == 0)
                        {
                                this.currentUrl = new PluginContext[1][][];
                                this.windowDisposed = new int[1];
                        }
                        else
                        {
                                this.currentUrl = new PluginContext[4][][];
                                this.windowDisposed = new int[4];
                        }
                }
        }
}
