/*
 * Declares enums, constant-only types, a delegate and an interface that hold no instance state and
 * contain no executable code. Apart from ActivatorInfo, which is marked internal, none carries an
 * access modifier, so each defaults to internal and is reachable only from its own assembly. The
 * const fields are substituted as literals wherever they are used. Names such as currentUrl and
 * dataMap recur in many types, but each is scoped to its own type, must be qualified, and carries
 * an unrelated value.
 */
using System;


namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// With [Flags], ToString lists every set member, so 3 prints as "currentUrl, dataMap"; each
    /// member here is a single bit, meant to be combined with | and tested with &amp;.
    /// </summary>
    [Flags()]
    internal enum ActivatorInfo
    {
        currentUrl = 1,
        dataMap = 2,
        addressPosition = 4,
        windowDisposed = 0x4000,
        namesInstance = 0x8000,
        lastCaption = 0x10000,
        firstTimer = 0x2000000,
        /// <summary>
        /// Declaration order does not follow bit order: reasonCollection is 0x1000 while the
        /// preceding firstTimer is 0x2000000, and no member uses bits 0x8 through 0x800.
        /// </summary>
        reasonCollection = 0x1000,
        currentColor = 0x2000,
        previousMessage = 0x100000,
        optionsList = 0x400000,
        pathID = 0x800000,
        syncObjectID = 0x1000000,
        nextUserData = 0x2000000,
        addressToken = 0x20000,
        timer = 0x40000,
        currentAddress = 0x80000,
        previousValues = 0x200000,
        firstSession = 0x4000000
    }

    /// <summary>
    /// A static class of int constants cannot be instantiated. Some constants share a value, such
    /// as currentUrl and dataMap both being 15, so a comparison against one also matches the other.
    /// </summary>
    static class ActivatorLoader
    {
        internal const int currentUrl = 15;

        internal const int dataMap = 15;

        internal const int addressPosition = 0;

        internal const int windowDisposed = 1;

        internal const int namesInstance = 2;

        internal const int lastCaption = -2;

        internal const int firstTimer = -3;

        internal const int reasonCollection = -5;

        internal const int currentColor = 16384;

        internal const int previousMessage = 1024;
    }

    /// <summary>
    /// Every value is explicit and ascending: 254 to 342 with gaps, then 512 to 532, then 33432. A
    /// member inserted without a value takes the previous value plus one and can collide, e.g.
    /// after firstTimer (262) it would get 263, reasonCollection's value.
    /// </summary>
    enum BitmapScope
    {
        currentUrl = 254,
        dataMap = 255,
        addressPosition = 256,
        windowDisposed = 257,
        namesInstance = 258,
        lastCaption = 259,
        firstTimer = 262,
        reasonCollection = 263,
        currentColor = 264,
        previousMessage = 265,
        optionsList = 266,
        pathID = 269,
        syncObjectID = 270,
        nextUserData = 271,
        addressToken = 272,
        timer = 273,
        currentAddress = 274,
        previousValues = 277,
        firstSession = 278,
        nextGenerator = 279,
        optionsHandle = 280,
        syncObjectCount = 281,
        dataSet = 282,
        rootGenerator = 283,
        rootWindow = 284,
        userDataCollection = 285,
        versionInitialized = 286,
        filterEnabled = 287,
        versionLength = 288,
        cancelCollection = 289,
        generatorCount = 290,
        optionsCache = 291,
        rootUserData = 292,
        currentFilter = 293,
        manager = 296,
        nameToken = 297,
        dataDisposed = 301,
        fontSet = 305,
        outputToken = 306,
        propStoreHeader = 315,
        filterMap = 316,
        handlerEnabled = 317,
        cancelDisposed = 318,
        currentVersion = 319,
        managerToken = 320,
        childContainer = 321,
        dataHandle = 322,
        childPath = 323,
        parentValues = 324,
        currentKeywords = 325,
        previousCaption = 332,
        currentCategory = 333,
        nextOutput = 334,
        activeCaption = 336,
        currentManager = 337,
        syncObjectHandle = 338,
        categoryDisposed = 339,
        previousContainer = 340,
        captionHeader = 341,
        currentFont = 342,
        userDataHandle = 512,
        sessionMap = 513,
        activeData = 514,
        handlerID = 515,
        queryLength = 517,
        messageMap = 518,
        currentWindow = 519,
        containerPosition = 520,
        previousPath = 521,
        containerCount = 529,
        rootUrl = 530,
        activeReason = 531,
        userDataEnabled = 532,
        variableEnabled = 33432
    }

    /// <summary>
    /// Members take 0 through 3 in declaration order, so reordering them changes their numeric
    /// values.
    /// </summary>
    enum BookmarkQueue
    {
        currentUrl,
        dataMap,
        addressPosition,
        windowDisposed
    }
    /// <summary>
    /// A struct with only const members has no instance fields, so default(BuilderContext) carries
    /// no data and the type only names these values; firstTimer, optionsList and currentAddress all
    /// equal 0.
    /// </summary>
    struct BuilderContext
    {

        internal const int currentUrl = 1651532643;

        internal const int dataMap = 1919251299;

        internal const int addressPosition = 1667523942;

        internal const int windowDisposed = 1668246642;

        internal const int namesInstance = 1668112752;

        internal const int lastCaption = 1785737827;

        internal const int firstTimer = 0;

        internal const int reasonCollection = 17;

        internal const int currentColor = 16;

        internal const int previousMessage = 1;

        internal const int optionsList = 0;

        internal const int pathID = 1919251300;

        internal const int syncObjectID = 1718909296;

        internal const int nextUserData = 1785737760;

        internal const int addressToken = 1768449138;

        internal const int timer = 7;

        internal const int currentAddress = 0;

        internal const int previousValues = 1;

        internal const int firstSession = 256;

        internal const int nextGenerator = 1685074537;

        internal const int optionsHandle = 1785737832;

        internal const int syncObjectCount = 1783636000;

        internal const int dataSet = 1885564018;

        internal const int rootGenerator = 1920099697;

        internal const int rootWindow = 1919251232;

        internal const int userDataCollection = 1970433056;

        internal const int versionInitialized = 1970628964;

        internal const int filterEnabled = 1969843814;

        internal const int versionLength = 1969451892;

        internal const int cancelCollection = 2020437024;
    }
    /// <summary>
    /// Numbering starts at 2, so default(ComponentAttribute), which is 0, matches no named member.
    /// </summary>
    enum ComponentAttribute
    {

        currentUrl = 2,

        dataMap = 3,

        addressPosition = 4,

        windowDisposed = 5
    }

    /// <summary>
    /// Mixes short and int constants; the short ones lie between -177 and 6.
    /// </summary>
    struct ConfigInfo
    {

        internal const short currentUrl = -173;

        internal const short dataMap = -174;

        internal const short addressPosition = -156;

        internal const short windowDisposed = -157;

        internal const short namesInstance = -39;

        internal const short lastCaption = -110;

        internal const short firstTimer = 2;

        internal const int reasonCollection = 2;

        internal const int currentColor = 1;

        internal const int previousMessage = 38;

        /// <summary>
        /// 65535 exceeds short's maximum of 32767, so optionsList, pathID and previousValues are
        /// int; in an unchecked context a cast of one to short yields -1.
        /// </summary>
        internal const int optionsList = 65535;

        internal const int pathID = 65535;

        internal const short syncObjectID = -169;

        internal const short nextUserData = -168;

        internal const short addressToken = -161;

        internal const short timer = -160;

        internal const short currentAddress = -159;

        internal const int previousValues = 65535;

        internal const short firstSession = -163;

        internal const short nextGenerator = -164;

        internal const short optionsHandle = 1;

        internal const short syncObjectCount = -162;

        internal const int dataSet = 0;

        internal const int rootGenerator = 1;

        internal const int rootWindow = 2;

        internal const int userDataCollection = 8;

        internal const int versionInitialized = 1;

        internal const int filterEnabled = 4;

        internal const int versionLength = 2;

        internal const int cancelCollection = 16;

        internal const short generatorCount = -175;

        internal const short optionsCache = -177;

        internal const short rootUserData = -109;

        internal const short currentFilter = -111;

        internal const short manager = 6;

        internal const short nameToken = -112;

        internal const int dataDisposed = 31;

        internal const int fontSet = 3;

        internal const int outputToken = 7;

        internal const int propStoreHeader = 5;

        internal const int filterMap = 0;

        internal const int handlerEnabled = 1;

        internal const int cancelDisposed = 2;

        internal const int currentVersion = 0;

        internal const int managerToken = 7;

        internal const short childContainer = -171;
    }
    enum ConfigScope
    {
        currentUrl,
        dataMap,
        addressPosition,
        windowDisposed
    }
    /// <summary>
    /// Any method taking a Stream, an XmlFileResolver and a long and returning void can be
    /// assigned, and invoking a combined delegate calls each target in order.
    /// </summary>
    delegate void DeploymentEventArgs(System.IO.Stream sourceStream, XmlFileResolver saveContext, long objectNumber);

    enum DialogOptions
    {
        currentUrl,
        dataMap
    }
    /// <summary>
    /// firstTimer (31) equals 1 | 2 | 4 | 8 | 16, every other non-zero member at once. currentUrl
    /// is 0, so HasFlag(currentUrl) is true for any value.
    /// </summary>
    [Flags()]
    enum DirectoryDesigner
    {
        currentUrl,
        dataMap,
        addressPosition = 2,
        windowDisposed = 4,
        namesInstance = 8,
        lastCaption = 16,
        firstTimer = 31
    }
    /// <summary>
    /// Values run 0 to 6, then reasonCollection is set to 8, so 7 has no name and ToString prints
    /// it as the number.
    /// </summary>
    enum DriveOptions
    {
        currentUrl,
        dataMap,
        addressPosition,
        windowDisposed,
        namesInstance,
        lastCaption,
        firstTimer,
        reasonCollection = 8
    }
    enum EditorDesigner
    {
        currentUrl = 1,
        dataMap,
        addressPosition,
        windowDisposed,
        namesInstance,
        lastCaption,
        firstTimer,
        reasonCollection = 8,
        currentColor = 32946,
        previousMessage = 32773
    }
    enum EditorToken
    {
        currentUrl,
        dataMap,
        addressPosition,
    }
    enum FunctionConverter
    {
        currentUrl,
        dataMap,
        addressPosition,
        windowDisposed,
        namesInstance,
        lastCaption
    }

    enum IconProvider
    {
        currentUrl,
        dataMap,
        addressPosition,
        windowDisposed,
        namesInstance,
        lastCaption
    }

    /// <summary>
    /// currentUrl is -1, so the implicit members count on from it: dataMap is 0 and becomes the
    /// default value, and reasonCollection is 6.
    /// </summary>
    enum IconScope
    {
        currentUrl = -1,
        dataMap,
        addressPosition,
        windowDisposed,
        namesInstance,
        lastCaption,
        firstTimer,
        reasonCollection
    }

    /// <summary>
    /// Values are explicit and not in declaration order, with windowDisposed (256) following
    /// addressPosition (4096); none is 0, so default(LineScope) has no name.
    /// </summary>
    enum LineScope
    {
        currentUrl = 9,
        dataMap = 12,
        addressPosition = 4096,
        windowDisposed = 256,
        namesInstance = 257,
        lastCaption = 258,
        firstTimer = 4097
    }

    enum MemoryEventArgs
    {
        currentUrl,
        dataMap
    }

    enum MenuItemCollection
    {
        currentUrl,
        dataMap
    }

    enum MenuTree
    {
        currentUrl,
        dataMap,
        addressPosition,
        windowDisposed,
        namesInstance
    }
    enum MethodAttribute
    {
        currentUrl,
        dataMap,
        addressPosition,
        windowDisposed,
        namesInstance
    }
    enum OutlineEditor
    {
        currentUrl,
        dataMap,
        addressPosition,
        windowDisposed,
        namesInstance
    }

    [Flags()]
    enum OutlineManager
    {
        currentUrl,
        dataMap,
        addressPosition,
        windowDisposed,
        namesInstance,
        lastCaption,
        firstTimer
    }

    /// <summary>
    /// Implicit numbering gives optionsHandle 20 and syncObjectCount 21, so optionsCache = 21
    /// shares syncObjectCount's value and Enum.ToString for 21 may return either name.
    /// </summary>
    enum PathOptions
    {
        currentUrl,
        dataMap,
        addressPosition,
        windowDisposed,
        namesInstance,
        lastCaption,
        firstTimer,
        reasonCollection,
        currentColor,
        previousMessage,
        optionsList,
        pathID,
        syncObjectID,
        nextUserData,
        addressToken,
        timer,
        currentAddress,
        previousValues,
        firstSession,
        nextGenerator,
        optionsHandle,
        syncObjectCount,
        dataSet,
        rootGenerator,
        rootWindow,
        userDataCollection,
        versionInitialized,
        filterEnabled,
        versionLength,
        cancelCollection,
        generatorCount,
        optionsCache = 21
    }

    [Flags()]
    enum PcitureType
    {
        currentUrl = 1
    }

    /// <summary>
    /// reasonCollection (63) equals 1 | 2 | 4 | 8 | 16 | 32, all named bits together; implicit
    /// numbering makes currentUrl 0 and dataMap 1 before windowDisposed sets 4.
    /// </summary>
    [Flags()]
    enum PluginType
    {
        currentUrl,
        dataMap,
        addressPosition,
        windowDisposed = 4,
        namesInstance = 8,
        lastCaption = 16,
        firstTimer = 32,
        reasonCollection = 63
    }

    enum ResourceService
    {
        currentUrl,
        dataMap,
        addressPosition
    }

    /// <summary>
    /// Explicit assignments restart the count and pair names on one value: currentUrl and dataMap
    /// are 0, addressPosition and windowDisposed 1, namesInstance through reasonCollection 2 to 5,
    /// currentColor and previousMessage 6, optionsList 7, pathID 8, and syncObjectID and
    /// nextUserData 9.
    /// </summary>
    enum SelectionSettings
    {
        currentUrl,
        dataMap = 0,
        addressPosition,
        windowDisposed = 1,
        namesInstance,
        lastCaption,
        firstTimer,
        reasonCollection,
        currentColor,
        previousMessage = 6,
        optionsList = 7,
        pathID = 8,
        syncObjectID,
        nextUserData = 9
    }

    enum StoreSettings
    {
        currentUrl,
        dataMap,
        addressPosition,
        windowDisposed,
        namesInstance
    }

    enum StoreTree
    {
        currentUrl,
        dataMap,
        addressPosition,
        windowDisposed,
        namesInstance,
        lastCaption
    }

    /// <summary>
    /// Members take 0 to 23 in declaration order, so inserting one shifts every later value.
    /// </summary>
    enum ToolboxEventArgs
    {
        currentUrl,
        dataMap,
        addressPosition,
        windowDisposed,
        namesInstance,
        lastCaption,
        firstTimer,
        reasonCollection,
        currentColor,
        previousMessage,
        optionsList,
        pathID,
        syncObjectID,
        nextUserData,
        addressToken,
        timer,
        currentAddress,
        previousValues,
        firstSession,
        nextGenerator,
        optionsHandle,
        syncObjectCount,
        dataSet,
        rootGenerator
    }
    /// <summary>
    /// Implementers must supply every member. Apart from the two int properties, most methods
    /// either take no argument and return one primitive value or take one primitive value and
    /// return void, while BuildAssistant takes a byte array and two ints.
    /// </summary>
    interface TreeNodeFactory
    {
        int EnableQueue { get; }
        int EnableResource { get; }
        byte SelectMenuItem();
        byte ChangeEmulator();
        short CloseProject();
        int ReducePciture();
        int Publish();
        long OrderToolbox();
        long JoinCommand();
        double RemoveReference();
        double ResolveComponent();
        int BuildStore(int currentUrl);
        void HideTemplate(int currentUrl);
        void CopyMenu(int currentUrl);
        void ClearTextFile(int currentUrl);
        void OrderDatabase(long currentUrl);
        void AllocateGroup(double currentUrl);
        void ResolveToolbar(double currentUrl);
        void UnregisterDomain();
        void DisposeEditor();
        int PrintXmlFile();
        void BuildProject(int currentUrl);
        byte ShowContext();
        void BuildAssistant(byte[] currentUrl, int dataMap, int addressPosition);
        void AddAssembly(byte currentUrl);
    }
}
