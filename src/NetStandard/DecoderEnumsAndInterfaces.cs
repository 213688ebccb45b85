/*
 * Hashes strings with 32-bit FNV-1a and declares named constants, a callback type and two
 * interfaces. Nothing here holds state: the one method is static and depends only on its argument,
 * and the interfaces and delegate only fix signatures. Most enums number their members from 0
 * upward, but member names repeat across types with different values, so a name only has meaning
 * together with its type. Several types hold equal values under different names, which compare
 * equal and cannot be told apart once stored as numbers.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.NetStandard
{
internal sealed class ReferenceToken
{
/// <summary>
/// Gets the 32-bit FNV-1a hash of the string, one UTF-16 char at a time: XOR the char into the
/// hash, then multiply by the FNV prime. A null string gives 0 and an empty string gives the offset
/// basis 2166136261, so the two can be told apart. For example "a" hashes to 0xE40C292C.
/// </summary>
internal static uint ToggleControl(string value)
{
  // Stays 0 for a null string, because the loop below is skipped.
  uint hash = default(uint);
  if (value != null)
  {
  // The FNV offset basis, the start value for any non-null string, including an empty one.
  hash = 2166136261;
  for (int index = 0; index < value.Length; ++index)
  {
  // Each whole 16-bit char is XORed in, not its UTF-8 bytes, so for chars above 0xFF the result
  // differs from FNV-1a run over the encoded bytes. In the default unchecked context the product
  // wraps modulo 2^32, which the algorithm relies on.
  hash = (value[index] ^ hash) * 16777619;
  }
  }
  return hash;
}
}
internal enum ActionConverter
  {
    currentCancel = 0,
    previousManager = 1,
    activeNode = 2,
    namesInstance = 3,
    outputInstance = 4,
    containerMap = 5,
  }
/// <summary>
/// Values are not consecutive, so members cannot be used as array indexes or looped over by
/// counting.
/// </summary>
internal enum AddinOptions
  {
    currentCancel = 9,
    previousManager = 12,
    activeNode = 0x1000,
    namesInstance = 0x100,
    outputInstance = 0x101,
    containerMap = 0x102,
    keywordsToken = 0x1001,
  }
/// <summary>
/// Receives the source stream, the save context and an object number as a long; the shown code
/// attaches no meaning to them.
/// </summary>
internal delegate void AssemblyConverter(System.IO.Stream sourceStream, SolutionConverter saveContext, long objectNumber);
internal enum AssistantDictionary
  {
    currentCancel = 0,
    previousManager = 1,
  }
internal enum BookmarkHelper
  {
    currentCancel = 0,
    previousManager = 1,
    activeNode = 2,
    namesInstance = 3,
    outputInstance = 4,
  }
internal enum BookmarkLayout
  {
    currentCancel = 2,
    previousManager = 3,
    activeNode = 4,
    namesInstance = 5,
  }
internal enum BuilderCollection
  {
    currentCancel = 0,
    previousManager = 1,
    activeNode = 2,
    namesInstance = 3,
    outputInstance = 4,
  }
internal enum ConditionLayout
  {
    currentCancel = 0,
    previousManager = 1,
    activeNode = 2,
    namesInstance = 3,
    outputInstance = 4,
    containerMap = 5,
    keywordsToken = 6,
    childHandler = 7,
    nodeCount = 8,
    captionInitialized = 9,
    nextId = 10,
    messageList = 11,
    nextOptions = 12,
    propStoreEnabled = 13,
    previousFilter = 14,
    variableCollection = 15,
    rootHandler = 16,
    previousOutput = 17,
    versionLength = 18,
    pathPosition = 19,
    windowID = 20,
    captionInstance = 21,
    parentName = 22,
    childOutput = 23,
  }
internal enum ControlContext
  {
    currentCancel = 0,
    previousManager = 1,
  }
/// <summary>
/// Marked as flags but has a single member, so the only values it can hold are 0 and 1.
/// </summary>
[System.Flags]
  internal enum DeploymentQueue
  {
    currentCancel = 1,
  }
internal enum DirectoryToken
  {
    currentCancel = 0,
    previousManager = 1,
    activeNode = 2,
  }
/// <summary>
/// A struct used only as a holder for constants: it declares no instance fields, so every member is
/// a compile-time constant and no instance carries data.
/// </summary>
internal struct DomainCollection
  {
  /// <summary>
  /// keywordsToken (a short) and childHandler (an int) both equal 2, and nextId, messageList and
  /// previousOutput all equal 65535.
  /// </summary>
  internal const short currentCancel = - 173, previousManager = - 174, activeNode = - 156, namesInstance = - 157, outputInstance = - 39, containerMap = - 110, keywordsToken = 2;
  internal const int childHandler = 2, nodeCount = 1, captionInitialized = 38, nextId = 65535, messageList = 65535;
  internal const short nextOptions = - 169, propStoreEnabled = - 168, previousFilter = - 161, variableCollection = - 160, rootHandler = - 159;
  internal const int previousOutput = 65535;
  internal const short versionLength = - 163, pathPosition = - 164, windowID = 1, captionInstance = - 162;
  internal const int parentName = 0, childOutput = 1, activeUserData = 2;
  internal const int lineToken = 8;
  internal const int currentUserData = 1;
  internal const int colorToken = 4;
  internal const int childCategory = 2;
  internal const int sessionPosition = 16;
  internal const short captionID = -175, captionToken = -177, firstUserData = - 109, dataHeader = - 111, lastLog = 6, addressCollection = - 112;
  internal const int currentSession = 31, optionsAvailable = 3, colorMap = 7, namesHeader = 5, namesPosition = 0, uriCollection = 1, wrapper = 2, versionCollection = 0, pathLength = 7;
  internal const short queryInitialized = -171;
  }
/// <summary>
/// Only fixes member signatures; the shown code gives no behaviour for them.
/// </summary>
internal interface EmulatorContext
{
int Uncheck{get; }
int DisableSolution{get; }
byte OrderImage();
byte ExitAspect();
short RebuildIcon();
int SplitWindow();
int EditMenuItem();
long ReduceXmlFile();
long CloneView();
double SortBuilder();
double ResolvePane();
int AllocateMenuItem(int value);
void DisconnectForm(int value);
void TogglePartition(int value);
void OpenBuilder(int value);
void BuildImage(long value);
void ExtractDisk(double value);
void AttachActivity(double value);
void GenerateResource();
void GenerateTextFile();
int BatchBuildDialog();
void RemoveIcon(int value);
byte ViewBuilder();
void ListPartition(byte[] buffer, int offset, int count);
void FreeDirectory(byte value);
}
internal enum EmulatorStack
  {
    currentCancel = 0,
    previousManager = 1,
    activeNode = 2,
  }
internal enum FormEventArgs
  {
    currentCancel = 0,
    previousManager = 1,
  }
internal enum MemoryLoader
  {
    currentCancel = 0,
    previousManager = 1,
    activeNode = 2,
    namesInstance = 3,
    outputInstance = 4,
    containerMap = 5,
  }
internal interface MemoryManager
{
int ConnectXmlFile{get; }
int ExtractReference{get; }
int DeleteReference{get; }
int FindDrive{get; }
int DeleteDirectory{get; }
int AttachDeployment{get; }
int ResolveProject{get; }
int Replace{get; }
int DeleteDomain{get; }
int ListView{get; }
int DeleteContext{get; }
int NavigatePage{get; }
int OpenToolbox(int value);
int SplitFunction(int value);
int QuoteLine(int value, int count);
int ReduceImage(int value, int count);
int EditGroup(int value);
int PrintStore(int value);
int ExtractFile(int value);
void ShowActivity(int value, int count);
void ToggleCondition();
TreeNodeEventArgs NavigatePciture(TreeNodeEventArgs node);
int DetachMethod(int value);
int LoadOutline(int value);
TreeNodeEventArgs AttachGroup(TreeNodeEventArgs node);
/// <summary>
/// AttachGroup is overloaded: one form maps a TreeNodeEventArgs to another, this one takes no
/// argument and returns an int.
/// </summary>
int AttachGroup();
int NavigateMenu(int value);
NetworkHelper ResolveSolution(NetworkHelper helper, int value);
NetworkHelper InsertGroup(NetworkHelper helper, int value);
}
/// <summary>
/// Values run mostly in sequence from 254 but skip some numbers and jump to 512 and then to 33432,
/// so a value cannot be turned into an index by subtracting the first member.
/// </summary>
internal enum MenuItemOptions
  {
    currentCancel = 254,
    previousManager = 255,
    activeNode = 256,
    namesInstance = 257,
    outputInstance = 258,
    containerMap = 259,
    keywordsToken = 262,
    childHandler = 263,
    nodeCount = 264,
    captionInitialized = 265,
    nextId = 266,
    messageList = 269,
    nextOptions = 270,
    propStoreEnabled = 271,
    previousFilter = 272,
    variableCollection = 273,
    rootHandler = 274,
    previousOutput = 277,
    versionLength = 278,
    pathPosition = 279,
    windowID = 280,
    captionInstance = 281,
    parentName = 282,
    childOutput = 283,
  activeUserData = 284,
  lineToken = 285,
  currentUserData = 286,
  colorToken = 287,
  childCategory = 288,
  sessionPosition = 289,
  captionID = 290,
  captionToken = 291,
  firstUserData = 292,
  dataHeader = 293,
  lastLog = 296,
  addressCollection = 297,
  currentSession = 301,
  optionsAvailable = 305,
  colorMap = 306,
  namesHeader = 315,
  namesPosition = 316,
  uriCollection = 317,
  wrapper = 318,
  versionCollection = 319,
  pathLength = 320,
  queryInitialized = 321,
  lockHandle = 322,
  syncObjectHeader = 323,
  rootWrapper = 324,
  dataHandle = 325,
  valuesHeader = 332,
  activeOptions = 333,
  managerLength = 334,
  parentId = 336,
  keywordsID = 337,
  parentAddress = 338,
  pathInstance = 339,
  nextCaption = 340,
  previousUrl = 341,
  dataList = 342,
  outputCount = 512,
  addressSet = 513,
  timerToken = 514,
  generatorHeader = 515,
  optionsPosition = 517,
  wrapperMap = 518,
  wrapperCount = 519,
  previousOptions = 520,
  nextNames = 521,
  nodeHandle = 529,
  keywordsList = 530,
  colorCollection = 531,
  syncObjectSet = 532,
  containerAvailable = 33432,
  }
/// <summary>
/// Marked as flags, but the values are 0 to 6 rather than separate bits, so OR-ing members
/// overlaps: previousManager | activeNode gives 3, the same as namesInstance.
/// HasFlag(currentCancel) is always true, since its value is 0.
/// </summary>
[System.Flags]
internal enum MethodContext
  {
    currentCancel = 0,
    previousManager = 1,
    activeNode = 2,
    namesInstance = 3,
    outputInstance = 4,
    containerMap = 5,
    keywordsToken = 6,
  }
internal enum OutlineEventArgs
  {
    currentCancel = 0,
    previousManager = 1,
    activeNode = 2,
    namesInstance = 3,
    outputInstance = 4,
    containerMap = 5,
    keywordsToken = 6,
  childHandler = 7,
  nodeCount = 8,
  captionInitialized = 9,
  nextId = 10,
  messageList = 11,
  nextOptions = 12,
  propStoreEnabled = 13,
  previousFilter = 14,
  variableCollection = 15,
  rootHandler = 16,
  previousOutput = 17,
  versionLength = 18,
  pathPosition = 19,
  windowID = 20,
  captionInstance = 21,
  parentName = 22,
  childOutput = 23,
  activeUserData = 24,
  lineToken = 25,
  currentUserData = 26,
  colorToken = 27,
  childCategory = 28,
  sessionPosition = 29,
  captionID = 30,
  /// <summary>
  /// captionToken is 21, the same value as captionInstance, so the two compare equal and a stored
  /// 21 cannot show which was meant.
  /// </summary>
  captionToken = 21,
  }
internal enum PageToken
  {
    currentCancel = 0,
    previousManager = 1,
    activeNode = 2,
    namesInstance = 3,
  }
/// <summary>
/// currentCancel and previousManager are both 15, and containerMap, keywordsToken and childHandler
/// are negative.
/// </summary>
internal static class PaneHelper
  {
    internal const int currentCancel = 15;
    internal const int previousManager = 15;
    internal const int activeNode = 0;
    internal const int namesInstance = 1;
    internal const int outputInstance = 2;
    internal const int containerMap = -2;
    internal const int keywordsToken = - 3;
    internal const int childHandler = - 5;
    internal const int nodeCount = 0x4000;
    internal const int captionInitialized = 1024;
  }
/// <summary>
/// Each member is a single bit, but the values are not in ascending order, and keywordsToken and
/// propStoreEnabled share 0x2000000, so setting one also sets the other.
/// </summary>
[System.Flags]
internal enum PartitionDesigner
  {
    currentCancel = 1,
    previousManager = 2,
    activeNode = 4,
    namesInstance = 0x4000,
    outputInstance = 0x8000,
    containerMap = 0x10000,
    keywordsToken = 0x2000000,
    childHandler = 4096,
    nodeCount = 8192,
    captionInitialized = 0x100000,
    nextId = 0x400000,
    messageList = 0x800000,
    nextOptions = 0x1000000,
    propStoreEnabled = 0x2000000,
    previousFilter = 131072,
    variableCollection = 262144,
    rootHandler = 524288,
    previousOutput = 2097152,
    versionLength = 67108864,
  }
internal enum PartitionEventArgs
  {
    currentCancel = 0,
    previousManager = 1,
    activeNode = 2,
    namesInstance = 3,
    outputInstance = 4,
  }
internal enum PartitionService
  {
    currentCancel = 0,
    previousManager = 1,
    activeNode = 2,
    namesInstance = 3,
    outputInstance = 4,
    containerMap = 5,
  }
}
