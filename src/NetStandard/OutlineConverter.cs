/*
 * Writes PDF stream objects whose body comes from a callback at save time, and collects the
 * objects reachable from a dictionary container. PartitionQueue writes its header, its dictionary,
 * then the callback's output between the stream and endstream keywords. It then stores the
 * measured body size in the number behind its Length entry. OutlineConverter walks the object
 * graph with an explicit stack and records each StoreEditor and PdfCosDictionaryContainer it meets
 * in a dictionary used as a set. ViewBookmark does the same walk from a page but does not enter
 * /Page or /Pages dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
  internal class PartitionQueue : PdfCosStream {
		
		/// <summary>
		/// Length starts as a StoreEditor around an empty number; Save later overwrites that number
		/// with the measured body length.
		/// </summary>
		internal PartitionQueue (Stream stream, bool disposeStream) {
			containerMap = stream;
			keywordsToken = disposeStream;
			StoreEditor lengthReference = new StoreEditor (new PdfCosNumber ());
			this [PdfNames.Length] = lengthReference;
		}
		
		protected System.IO.Stream containerMap;
		
		/// <summary>
		/// When true, Save disposes containerMap once the body has been written.
		/// </summary>
		private bool keywordsToken;
		
		internal bool RemoveIcon {
			get {
				return keywordsToken;
			}
			set {
				keywordsToken = value;
			}
		}
		
		/// <summary>
		/// Writes the stream body, given the source stream, save context and object number; when
		/// null the body is empty and Length becomes 0.
		/// </summary>
		internal DeploymentEventArgs childHandler;
		
		public override string ToString ()
		{
			return string.Format (CultureInfo.InvariantCulture, "{0} {1} obj\r\n{2}\r\nstream\r\n...\r\nendstream\r\nendobj", (object)AssignedNumber, (object)Generation, (object)base.ToString ());
		}
		
		internal override void Save (XmlFileResolver saveContext, long objectNumber)
		{
			// Writes only when the object is modified or the save is not incremental, and at most
			// once per save context id, so repeated calls during one save emit the object once.
			if (this.IsModified || !saveContext.IsIncrementalSave) {
				if (saveContext.SaveContextId != this.saveContextID) {
					this.saveContextID = saveContext.SaveContextId;
					// The offset is taken before the object number is written, so the recorded
					// position is the start of the object.
					saveContext.ObjectOffsets [this.AssignedNumber] = saveContext.SaveOutput.Position;
					FileHelper.WriteIntegers (saveContext.SaveOutput, new long [] {
						this.AssignedNumber
					});
					FileHelper.BatchBuildStream (saveContext.SaveOutput, "0 obj\n");
					this.WriteDictionary (saveContext, this.AssignedNumber);
					FileHelper.BatchBuildStream (saveContext.SaveOutput, "\nstream\n");
					// Length counts only the handler's bytes: start is taken after the stream
					// keyword and end before endstream, so positions 1000 and 1250 give 250.
					long contentStart = saveContext.SaveOutput.Position;
					if (this.childHandler != null) {
						this.childHandler (this.containerMap, saveContext, this.AssignedNumber);
					}
					long contentEnd = saveContext.SaveOutput.Position;
					FileHelper.BatchBuildStream (saveContext.SaveOutput, "\nendstream");
					FileHelper.BatchBuildStream (saveContext.SaveOutput, "\nendobj\n");
					((this [PdfNames.Length] as StoreEditor).CosObject as PdfCosNumber).Value = contentEnd - contentStart;
					if (this.keywordsToken) {
						this.containerMap.Dispose ();
					}
				}
			}
		}
	}
	
	internal class OutlineConverter : PdfCosDictionaryContainer {
		
		internal OutlineConverter () : base ()
		{
		}
		
		internal OutlineConverter (PdfCosDictionary dictionary) : base (dictionary)
		{
		}
		
		/// <summary>
		/// Every reachable StoreEditor and container is stored with the value true. StoreEditors
		/// are recorded but not followed, while arrays and plain dictionaries are walked but not
		/// recorded. Containers are checked before they are pushed and again when popped, so a
		/// cycle through containers ends.
		/// </summary>
		internal Dictionary<PartitionSite,bool> JoinDockingPane ()
		{
			Stack<PdfCosObject> stack = new Stack<PdfCosObject> ();
			stack.Push (this);
			Dictionary<PartitionSite,bool> dictionary = new Dictionary<PartitionSite,bool> ();
			while (stack.Count > 0) {
				PdfCosObject obj = stack.Pop ();
				switch (obj.Type) {
				case PdfCosObjectType.CosContainer:
					StoreEditor reference = (object)obj as StoreEditor;
					if (!dictionary.ContainsKey (reference)) {
						dictionary [reference] = true;
					}
					break;
				case PdfCosObjectType.Cos:
					PdfCosDictionaryContainer container = (object)obj as PdfCosDictionaryContainer;
					if (!dictionary.ContainsKey (container)) {
						dictionary [container] = true;
						string[] keys = container.Keys;
						for (int i = 0; i < keys.Length; i++) {
							// Only arrays, StoreEditors, dictionaries and containers are pushed;
							// numbers, names, strings and other leaf values are skipped.
							obj = container [keys [i]];
							switch (obj.Type) {
							case PdfCosObjectType.Array:
							case PdfCosObjectType.CosContainer:
							case PdfCosObjectType.Dictionary:
								stack.Push (obj);
								break;
							case PdfCosObjectType.Cos:
								if (!dictionary.ContainsKey ((object)obj as PdfCosDictionaryContainer)) {
									stack.Push (obj);
								}
								break;
							}
						}
					}
					break;
				case PdfCosObjectType.Dictionary:
					PdfCosDictionary cosDictionary = (object)obj as PdfCosDictionary;
					string[] dictionaryKeys = cosDictionary.Keys;
					for (int j = 0; j < dictionaryKeys.Length; j++) {
						obj = cosDictionary [dictionaryKeys [j]];
						switch (obj.Type) {
						case PdfCosObjectType.Array:
						case PdfCosObjectType.CosContainer:
						case PdfCosObjectType.Dictionary:
							stack.Push (obj);
							break;
						case PdfCosObjectType.Cos:
							if (!dictionary.ContainsKey ((object)obj as PdfCosDictionaryContainer)) {
								stack.Push (obj);
							}
							break;
						}
					}
					break;
				case PdfCosObjectType.Array:
					PdfCosArray array = (object)obj as PdfCosArray;
					for (int k = 0; k < array.Length; k++) {
						obj = array [k];
						switch (obj.Type) {
						case PdfCosObjectType.Array:
						case PdfCosObjectType.CosContainer:
						case PdfCosObjectType.Dictionary:
							stack.Push (obj);
							break;
						case PdfCosObjectType.Cos:
							if (!dictionary.ContainsKey ((object)obj as PdfCosDictionaryContainer)) {
								stack.Push (obj);
							}
							break;
						}
					}
					break;
				}
			}
			return dictionary;
		}
		
		/// <summary>
		/// Walks the same way as JoinDockingPane, starting from a page, but does not enter any
		/// container whose /Type is /Page or /Pages, so the walk does not spread through the page
		/// tree to other pages. The start page's /Type is cleared first so it is not itself
		/// skipped.
		/// </summary>
		internal Dictionary<PartitionSite,bool> ViewBookmark (PdfCosDictionary page)
		{
			Stack<PdfCosObject> stack = new Stack<PdfCosObject> ();
			stack.Push (page);
			page [PdfNames.Type] = null;
			Dictionary<PartitionSite,bool> dictionary = new Dictionary<PartitionSite,bool> ();
			while (stack.Count > 0) {
				PdfCosObject obj = stack.Pop ();
				switch (obj.Type) {
				case PdfCosObjectType.CosContainer:
					StoreEditor reference = (object)obj as StoreEditor;
					if (!dictionary.ContainsKey (reference)) {
						dictionary [reference] = true;
					}
					break;
				case PdfCosObjectType.Cos:
					PdfCosDictionaryContainer dict = (object)obj as PdfCosDictionaryContainer;
					// A missing /Type yields the empty default, which matches neither name, so
					// such containers are walked normally.
					string type = dict.GetKeyValueAsString ("/Type", "");
					if (type != "/Page") {
						if (type != "/Pages") {
							if (!dictionary.ContainsKey (dict)) {
								dictionary [dict] = true;
								string[] keys = dict.Keys;
								for (int i = 0; i < keys.Length; i++) {
									obj = dict [keys [i]];
									PdfCosObjectType objectType = obj.Type;
									switch (objectType) {
									case PdfCosObjectType.Array:
									case PdfCosObjectType.CosContainer:
									case PdfCosObjectType.Dictionary:
										stack.Push (obj);
										break;
									case PdfCosObjectType.Cos:
										if (!dictionary.ContainsKey ((object)obj as PdfCosDictionaryContainer)) {
											stack.Push (obj);
										}
										break;
									}
								}
							}
						}
					}
					break;
				case PdfCosObjectType.Dictionary:
					PdfCosDictionary cosDictionary = (object)obj as PdfCosDictionary;
					string[] dictionaryKeys = cosDictionary.Keys;
					for (int j = 0; j < dictionaryKeys.Length; j++) {
						obj = cosDictionary [dictionaryKeys [j]];
						switch (obj.Type) {
						case PdfCosObjectType.Array:
						case PdfCosObjectType.CosContainer:
						case PdfCosObjectType.Dictionary:
							stack.Push (obj);
							break;
						case PdfCosObjectType.Cos:
							if (!dictionary.ContainsKey ((object)obj as PdfCosDictionaryContainer)) {
								stack.Push (obj);
							}
							break;
						}
					}
					break;
				case PdfCosObjectType.Array:
					PdfCosArray array = (object)obj as PdfCosArray;
					for (int k = 0; k < array.Length; k++) {
						obj = array [k];
						switch (obj.Type) {
						case PdfCosObjectType.Array:
						case PdfCosObjectType.CosContainer:
						case PdfCosObjectType.Dictionary:
							stack.Push (obj);
							break;
						case PdfCosObjectType.Cos:
							if (!dictionary.ContainsKey ((object)obj as PdfCosDictionaryContainer)) {
								stack.Push (obj);
							}
							break;
						}
					}
					break;
				}
			}
			// Sets /Type back to /Page, whatever value it held before the walk.
			page [PdfNames.Type] = PdfNames.Page;
			return dictionary;
		}
	}
}
