/*
 * Declares internal contracts and enumerations with no executable code of their own, so
 * implementers supply all behavior. PathStack extends WindowDesigner, so a PathStack
 * implementation must also provide every WindowDesigner member. Both interfaces declare EditAddin
 * with the same signature, which a single method satisfies. XmlFileLoader stands apart from the
 * other types here.
 */
using System;
using System.Security.Cryptography;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Adds two read-only integers and three methods to WindowDesigner. ExitOptions and TestClient
	/// share one parameter list, taking a NetworkHelper as their last argument and returning one.
	/// </summary>
	internal interface PathStack : WindowDesigner
	{
		int CheckMethod { get; }
		int UncheckDockingPane { get; }
		VectorSet EditAddin(int currentCancel, int previousManager);
		NetworkHelper ExitOptions(int currentCancel, int previousManager, int activeNode, VectorSet namesInstance, NetworkHelper outputInstance);
		NetworkHelper TestClient(int currentCancel, int previousManager, int activeNode, VectorSet namesInstance, NetworkHelper outputInstance);
	}

	/// <summary>
	/// Each nonzero member is a single bit, so members combine with bitwise OR. childHandler is 63,
	/// the OR of all six bits (1+2+4+8+16+32), and currentCancel is 0, meaning no bit is set.
	/// </summary>
	[Flags]
	internal enum RegistryEventArgs
	{
		currentCancel = 0,
		previousManager = 1,
		activeNode = 2,
		namesInstance = 4,
		outputInstance = 8,
		containerMap = 16,
		keywordsToken = 32,
		childHandler = 63,
	}

	internal enum RegistrySerializer
	{
		/// <summary>
		/// Numbering starts at -1, so previousManager is 0, the default value of an uninitialized
		/// field of this enum.
		/// </summary>
		currentCancel = -1,
		previousManager = 0,
		activeNode = 1,
		namesInstance = 2,
		outputInstance = 3,
		containerMap = 4,
		keywordsToken = 5,
		childHandler = 6,
	}

	internal enum ResourceConverter
	{
		currentCancel = 0,
		previousManager = 1,
		activeNode = 2,
		namesInstance = 3,
		outputInstance = 4,
		containerMap = 5,
		keywordsToken = 6,
		/// <summary>
		/// The value 7 is skipped, so childHandler is 8.
		/// </summary>
		childHandler = 8,
	}

	internal enum SelectionDesigner
	{
		currentCancel = 0,
		previousManager = 1,
		activeNode = 2,
		namesInstance = 3,
		outputInstance = 4,
	}

	internal enum TemplateDesigner
	{
		/// <summary>
		/// The values 0, 1, 6 and 9 each belong to two members, which makes those names aliases.
		/// Comparisons and switches cannot tell them apart, and converting such a value to a string
		/// yields only one of its names.
		/// </summary>
		currentCancel = 0,
		previousManager = 0,
		activeNode = 1,
		namesInstance = 1,
		outputInstance = 2,
		containerMap = 3,
		keywordsToken = 4,
		childHandler = 5,
		nodeCount = 6,
		captionInitialized = 6,
		nextId = 7,
		messageList = 8,
		nextOptions = 9,
		propStoreEnabled = 9,
	}

	internal enum TextFileSite
	{
		currentCancel = 0,
		previousManager = 1,
		activeNode = 2,
		namesInstance = 3,
	}

	internal interface WindowDesigner
	{
		int AllocateMenu { get; }
		int HideServer { get; }
		int FindStore { get; }
		int UpdatePlugin { get; }
		int FormatRegistry { get; }
		int ViewResource { get; }
		int GeneratePartition(int currentCancel);
		int ReduceVector(int currentCancel);
		int EnableResource(int currentCancel);
		int SaveTemplate(int currentCancel);
		int LoadView(int currentCancel);
		int Reduce(int currentCancel);
		int OrderWindow(int currentCancel, int previousManager, int activeNode);
		int ExtractTemplate(int currentCancel, int previousManager, int activeNode);
		int ChangeMenuItem(int currentCancel, int previousManager);
		int ReplaceAssembly(int currentCancel, int previousManager);
		void AddOutline(int currentCancel, int previousManager);
		void LoadFile();
		TreeNodeEventArgs Exit(TreeNodeEventArgs currentCancel);
		int ConnectMemory(int currentCancel, int previousManager);
		int QuoteDeployment(int currentCancel, int previousManager);
		int IncreaseMemory(int currentCancel);
		int InsertMemory(int currentCancel);
		TreeNodeEventArgs RebuildVector(TreeNodeEventArgs currentCancel);
		int RebuildVector();
		VectorSet EditAddin(int currentCancel, int previousManager);
	}

	internal interface XmlFileLoader
	{
		long Number { get; set; }
		/// <summary>
		/// Both methods take the context as a plain object, so callers and implementers must agree
		/// on its runtime type.
		/// </summary>
		long AssignObjectNumber(object saveContext, long objectNumber);
		void Write(object saveContext, long objectNumber);
	}
}
