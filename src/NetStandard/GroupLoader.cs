/*
 * Declares three interfaces that have only members and no implementations. ActivitySet extends
 * GroupLoader, and ReferenceEventArgs stands alone. Every member takes or returns int values or
 * the types EditorSet, BookmarkList and DockingPaneToken, so all behaviour comes from the types
 * that implement them.
 */
namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Adds two int properties and three methods to GroupLoader. PrintTemplate and EditGroup share
    /// one parameter list. Its BuildPane repeats GroupLoader's signature exactly, so an
    /// implementing class can satisfy both with one public method.
    /// </summary>
    interface ActivitySet : GroupLoader
    {

        int CopyPackage { get; }

        int QuoteXmlFile { get; }

        DockingPaneToken BuildPane(int currentUrl, int dataMap);

        BookmarkList PrintTemplate(int currentUrl, int dataMap, int addressPosition, DockingPaneToken windowDisposed, BookmarkList namesInstance);

        BookmarkList EditGroup(int currentUrl, int dataMap, int addressPosition, DockingPaneToken windowDisposed, BookmarkList namesInstance);
    }

    /// <summary>
    /// Holds six read-only int properties followed by methods. Any type implementing ActivitySet
    /// must also implement every member declared here.
    /// </summary>
    interface GroupLoader
    {
        int FreeProcess { get; }
        int ReplaceOutline { get; }
        int ListFile { get; }
        int OpenAssembly { get; }
        int CloneMenuItem { get; }
        int SearchPciture { get; }
        int SelectReference(int currentUrl);
        int ReplaceQueue(int currentUrl);
        int FreeActivator(int currentUrl);
        int RegisterControl(int currentUrl);
        int FindPane(int currentUrl);
        int RemovePath(int currentUrl);
        int RegisterBitmap(int currentUrl, int dataMap, int addressPosition);
        int CheckBitmap(int currentUrl, int dataMap, int addressPosition);
        int AllocateControl(int currentUrl, int dataMap);
        int CheckNetwork(int currentUrl, int dataMap);
        void SelectProject(int currentUrl, int dataMap);
        void ReduceAssembly();
        EditorSet ViewProcess(EditorSet currentUrl);
        int UncheckComponent(int currentUrl, int dataMap);
        int ReduceTextFile(int currentUrl, int dataMap);
        int AllocateTemplate(int currentUrl);
        int AllocateTextFile(int currentUrl);
        /// <summary>
        /// UnregisterBookmark is overloaded. One form maps an EditorSet to an EditorSet, and the
        /// other takes nothing and returns an int, so implementers must provide both.
        /// </summary>
        EditorSet UnregisterBookmark(EditorSet currentUrl);
        int UnregisterBookmark();
        DockingPaneToken BuildPane(int currentUrl, int dataMap);
    }

    /// <summary>
    /// Stands apart from the other two interfaces. It has twelve read-only int properties and
    /// methods in the same int and EditorSet style, plus two that take a BookmarkList with an int
    /// and return a BookmarkList.
    /// </summary>
    interface ReferenceEventArgs
    {
        int ToggleDialog { get; }
        int DisableStream { get; }
        int ConnectPane { get; }
        int UpdateTextFile { get; }
        int NavigateDialog { get; }
        int AllocateQueue { get; }
        int UnregisterCommand { get; }
        int FormatStore { get; }
        int RemoveActivity { get; }
        int SearchComponent { get; }
        int ExitStub { get; }
        int DetachBuilder { get; }
        int PrintSymbol(int currentUrl);
        int TestPage(int currentUrl);
        int ResolveEditor(int currentUrl, int dataMap);
        int HidePage(int currentUrl, int dataMap);
        int RebuildNetwork(int currentUrl);
        int ReduceDevice(int currentUrl);
        int CopyFile(int currentUrl);
        void ShowActivator(int currentUrl, int dataMap);
        void CopyView();
        EditorSet UncheckProject(EditorSet currentUrl);
        int ViewMenu(int currentUrl);
        int JoinDirectory(int currentUrl);
        /// <summary>
        /// FindDevice is overloaded the same way as UnregisterBookmark in GroupLoader: one form
        /// takes an EditorSet, and the other takes no parameters and returns an int.
        /// </summary>
        EditorSet FindDevice(EditorSet currentUrl);
        int FindDevice();
        int ExitQueue(int currentUrl);
        BookmarkList ChangeMenu(BookmarkList currentUrl, int dataMap);
        BookmarkList DisposeActivator(BookmarkList currentUrl, int dataMap);
    }
}
