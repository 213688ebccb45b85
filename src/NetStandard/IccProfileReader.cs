/*
 * Reads and writes a binary layout made of a fixed header, a directory of tagged tables after it,
 * and several table types: curves, text, fixed-point triples and other records. ProjectFactory's
 * constructor reads each header field from a byte array at a static offset, and BatchBuildDialog
 * seeks back to the same offsets to write the fields out, with ints written big-endian.
 * CommandSettings reads the entry count at ProjectFactory.versionLength and passes each tag,
 * offset and size to ComponentTable.OrderToolbox, keying the results by each table's nextId. Curve
 * tables feed the AssemblyContext and StoreScope families, which expand one stored exponent or a
 * list of 16-bit samples into a lookup table of a requested size. Fixed-point helpers convert
 * between doubles and 16.16, 8.8 or 0..65535 integers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Holds one header: the static readonly fields are byte offsets, and the instance fields are
    /// the values at them. Each offset is built at type initialization as the previous offset plus
    /// the width of the field before it. Inserting or widening a field therefore shifts every later
    /// offset, including versionLength, which CommandSettings uses as the start of the tag
    /// directory.
    /// </summary>
    internal class ProjectFactory
    {
        /// <summary>
        /// pathPosition is still 0 when this initializer runs, because static initializers run in
        /// textual order and pathPosition has none of its own, so the chain starts 0, 4, 8.
        /// </summary>
        private static readonly int        previousManager = pathPosition + 4;
        private static readonly int        previousFilter = previousManager + 4;
        /// <summary>
        /// The field at previousFilter is as wide as AddinProvider.currentCancel, the four bytes
        /// AddinProvider.ExitForm writes, so nextOptions is 8 + 4 = 12.
        /// </summary>
        private static readonly int        nextOptions = previousFilter + AddinProvider.currentCancel;
        private static readonly int        activeNode = nextOptions + 4;
        private static readonly int        nextId = activeNode + 4;
        private static readonly int        outputInstance = nextId + 4;
        /// <summary>
        /// The gap after outputInstance is AddinConverter.currentCancel bytes, the width reserved
        /// for the windowID record.
        /// </summary>
        private static readonly int        propStoreEnabled = outputInstance + AddinConverter.currentCancel;
        private static readonly int        messageList = propStoreEnabled + 4;
        private static readonly int        currentCancel = messageList + 4;
        private static readonly int        childHandler = currentCancel + 4;
        private static readonly int        nodeCount = childHandler + 4;
        private static readonly int        containerMap = nodeCount + 4;
        private static readonly int        keywordsToken = containerMap + 4;
        private static readonly int        variableCollection = keywordsToken + 4;
        private static readonly int        captionInitialized = variableCollection + 4;
        /// <summary>
        /// captionInitialized holds a three-int QueueSettings, so the next offset is 12 bytes
        /// further on, matching the 12 bytes QueueSettings.SplitControl writes.
        /// </summary>
        private static readonly int        namesInstance = captionInitialized + QueueSettings.currentCancel;
        private static readonly int        rootHandler = namesInstance + 4;
        /// <summary>
        /// Runs the four ASCII characters through the same reader as the header fields to get their
        /// int form, computed once at type initialization.
        /// </summary>
        internal static int                previousOutput = ResourceLoader.AttachActivity(Encoding.UTF8.GetBytes("psca"), 0);
        /// <summary>
        /// Because this field is static, the constructor's reset moves no offsets: they were summed
        /// from 0 before any instance existed.
        /// </summary>
        private static        int          pathPosition;
        internal              AddinConverter windowID;
        internal              int          captionInstance;
        internal              int          parentName;
        internal              int          childOutput;
        internal              int          activeUserData;
        internal              int          lineToken;
        internal              int          currentUserData;
        internal              int          colorToken;
        internal              int          childCategory;
        internal              int          sessionPosition;
        internal              int          captionID;
        internal              int          captionToken;
        internal              int          firstUserData;
        internal              int          dataHeader;
        internal              int          lastLog;
        internal              QueueSettings addressCollection;
        internal              AddinProvider currentSession;
        /// <summary>
        /// The last 44 header bytes are kept raw and copied back unchanged.
        /// </summary>
        internal              byte[]       optionsAvailable = new byte[44];

        /// <summary>
        /// One past the end of the header, which is rootHandler plus the 44 raw bytes; the tag
        /// count is read from and written to this offset.
        /// </summary>
        internal static int versionLength = rootHandler + 44;

        internal ProjectFactory()
        {
        }

        /// <summary>
        /// Reads every field from its offset in data. The final loop indexes up to rootHandler +
        /// 43, so data shorter than versionLength throws IndexOutOfRangeException.
        /// </summary>
        internal ProjectFactory(byte[] data)
        {
            pathPosition = 0;
            dataHeader = ResourceLoader.AttachActivity(data, pathPosition);
            parentName = ResourceLoader.AttachActivity(data, previousManager);
            captionToken = ResourceLoader.AttachActivity(data, nextOptions);
            childOutput = ResourceLoader.AttachActivity(data, activeNode);
            sessionPosition = ResourceLoader.AttachActivity(data, nextId);
            firstUserData = ResourceLoader.AttachActivity(data, propStoreEnabled);
            captionID = ResourceLoader.AttachActivity(data, messageList);
            captionInstance = ResourceLoader.AttachActivity(data, ProjectFactory.currentCancel);
            colorToken = ResourceLoader.AttachActivity(data, childHandler);
            childCategory = ResourceLoader.AttachActivity(data, nodeCount);
            lineToken = ResourceLoader.AttachActivity(data, containerMap);
            currentUserData = ResourceLoader.AttachActivity(data, keywordsToken);
            lastLog = ResourceLoader.AttachActivity(data, variableCollection);
            activeUserData = ResourceLoader.AttachActivity(data, namesInstance);
            // These three fields are read as records by their own ResourceLoader readers rather
            // than as ints, and BatchBuildDialog writes them back with the matching record
            // writers.
            currentSession = ResourceLoader.FreeDirectory(data, previousFilter);
            windowID     = ResourceLoader.DisconnectForm(data, outputInstance);
            addressCollection = ResourceLoader.GenerateResource(data, captionInitialized);
            for (int index = 0; index < optionsAvailable.Length; index++)
                optionsAvailable[index] = data[rootHandler + index];
        }

        /// <summary>
        /// Writes every field back to the offset it was read from. Each write seeks first, so the
        /// order of the writes does not decide where fields land, but the stream must support
        /// seeking.
        /// </summary>
        internal virtual void BatchBuildDialog(Stream stream)
        {
            long dataHeaderPos                = stream.Seek(pathPosition,      SeekOrigin.Begin);
            WriteBigEndian(stream, dataHeader);
            long             parentNamePos    = stream.Seek(previousManager,   SeekOrigin.Begin);
            WriteBigEndian(stream, parentName);
            long             sessionPos       = stream.Seek(previousFilter,    SeekOrigin.Begin);
            currentSession.ExitForm(stream);
            long             captionTokenPos  = stream.Seek(nextOptions, SeekOrigin.Begin);
            WriteBigEndian(stream, captionToken);
            stream.Seek(activeNode, SeekOrigin.Begin);
            WriteBigEndian(stream, childOutput);
            stream.Seek(nextId, SeekOrigin.Begin);
            WriteBigEndian(stream, sessionPosition);
            stream.Seek(outputInstance, SeekOrigin.Begin);
            windowID.HidePane(stream);
            long             firstUserDataPos = stream.Seek(propStoreEnabled, SeekOrigin.Begin);
            WriteBigEndian(stream, firstUserData);
            long             captionIdPos = stream.Seek(messageList, SeekOrigin.Begin);
            WriteBigEndian(stream, captionID);
            long             captionInstancePos = stream.Seek(ProjectFactory.currentCancel, SeekOrigin.Begin);
            WriteBigEndian(stream, captionInstance);
            long             colorTokenPos = stream.Seek(childHandler, SeekOrigin.Begin);
            WriteBigEndian(stream, colorToken);
            stream.Seek(nodeCount, SeekOrigin.Begin);
            WriteBigEndian(stream, childCategory);
            long             lineTokenPos = stream.Seek(containerMap, SeekOrigin.Begin);
            WriteBigEndian(stream, lineToken);
            long             currentUserDataPos = stream.Seek(keywordsToken, SeekOrigin.Begin);
            WriteBigEndian(stream, currentUserData);
            long             lastLogPos = stream.Seek(variableCollection, SeekOrigin.Begin);
            WriteBigEndian(stream, lastLog);
            long             addressPos = stream.Seek(captionInitialized, SeekOrigin.Begin);
            addressCollection.SplitControl(stream);
            long activeUserDataPos = stream.Seek(namesInstance, SeekOrigin.Begin);
            WriteBigEndian(stream, activeUserData);
            stream.Seek(rootHandler, SeekOrigin.Begin);
            stream.Write(optionsAvailable, 0, optionsAvailable.Length);
        }
        /// <summary>
        /// Writes the four bytes most significant first, and each byte cast keeps only the low
        /// eight bits of its shift. For example, 0x01020304 gives 01 02 03 04, and -1 gives FF FF
        /// FF FF.
        /// </summary>
        internal static void WriteBigEndian(Stream stream, int value)
        {
            stream.WriteByte((byte) (value >> 24));
            stream.WriteByte((byte) (value >> 16));
            stream.WriteByte((byte) (value >> 8));
            stream.WriteByte((byte) value);
        }
    }

    /// <summary>
    /// Four raw bytes kept in file order; currentCancel records that width for ProjectFactory's
    /// offset chain.
    /// </summary>
    internal class AddinProvider
    {
        internal static readonly int currentCancel = 4;         // Bytes
        internal byte                namesInstance;
        internal                byte outputInstance;
        private readonly        byte previousManager;
        private readonly        byte activeNode;

        internal AddinProvider(byte first, byte second, byte third, byte fourth)
        {
            namesInstance = first;
            outputInstance = second;
            previousManager = third;
            activeNode = fourth;
        }
        internal virtual void ExitForm(Stream stream)
        {
            stream.WriteByte(namesInstance);
            stream.WriteByte(outputInstance);
            stream.WriteByte(previousManager);
            stream.WriteByte(activeNode);
        }
    }

    internal class QueueSettings
    {
        internal static readonly int currentCancel = 12;        // Bytes
        internal                int previousManager;
        internal                int activeNode;
        internal                int namesInstance;

        /// <summary>
        /// Stores three ints as given; SplitControl writes them back big-endian in the same x, y, z
        /// order, 12 bytes in all.
        /// </summary>
        internal QueueSettings(int x, int y, int z)
        {
            previousManager = x;
            activeNode      = y;
            namesInstance      = z;
        }
        /// <summary>
        /// Converts to signed 16.16 fixed point, rounding half up: 1.5 × 65536 = 98304, and 0.25
        /// gives 16384.
        /// </summary>
        internal static int ExitForm(double value)
        {
            return (int) Math.Floor(value * 65536.0 + 0.5);
        }
        /// <summary>
        /// Inverse of ExitForm (98304 / 65536 = 1.5); only ExitForm's rounding is lost.
        /// </summary>
        internal static double EditEditor(int value)
        {
            return value / 65536.0;
        }
        internal virtual void SplitControl(Stream stream)
        {
            ProjectFactory.WriteBigEndian(stream, previousManager);
            ProjectFactory.WriteBigEndian(stream, activeNode);
            ProjectFactory.WriteBigEndian(stream, namesInstance);
        }
    }

    /// <summary>
    /// Parses a table made of an int at offset, an int at offset + 4, a count at offset + 8, and
    /// then count unsigned 16-bit samples from offset + 12, two bytes apart.
    /// </summary>
    internal class OptionsSet : ComponentTable
    {
        internal int[] currentCancel;
        internal int   previousManager;
        internal int   activeNode;
        internal int   namesInstance;

        protected internal OptionsSet(int tag, byte[] data, int offset) : base(tag, data, offset, offset + 8)
        {
            namesInstance      = ResourceLoader.AttachActivity(data, offset);
            this.activeNode    = ResourceLoader.AttachActivity(data, offset + 4);
            this.previousManager = ResourceLoader.AttachActivity(data, offset + 8);             // entryCount
            // The end check is done in long so that a huge count cannot overflow int and pass.
            // With offset 100 and count 3, the samples end at 118, which data.Length must reach. A
            // negative count is refused as well.
            if (this.previousManager < 0 || (long) offset + 12 + (long) this.previousManager * 2 > data.Length)
                throw new ArgumentException("Curve entry count exceeds the profile data.", nameof(data));
            this.currentCancel     = new int[this.previousManager];
            // Masking keeps the low 16 bits, so every sample lies in 0..65535 and a sample read as
            // -1 is kept as 65535.
            for (int index = 0; index < this.previousManager; index++) this.currentCancel[index] = ResourceLoader.OpenBuilder(data, offset + 12 + index * 2) & 0xFFFF;
        }
        /// <summary>
        /// Maps 0..65535 onto 0..1: 65535 gives 1.0, and 32768 gives about 0.500008.
        /// </summary>
        internal static double BuildProcess(int value)
        {
            // 16-UFRAC, значение в диапазоне [1;0]
            return value / 65535.0;
        }
        /// <summary>
        /// Rounded inverse of BuildProcess. The cast to short keeps 16 bits, so results above 32767
        /// come out negative: 1.0 gives 65535, stored as -1, and masking with 0xFFFF turns it back
        /// into 65535.
        /// </summary>
        internal static short EditEmulator(double value)
        {
            return (short) Math.Floor(value * 65535.0 + 0.5);
        }
        /// <summary>
        /// Reads an 8.8 fixed-point value, so 461 / 256 = 1.80078125; the one-sample curve case
        /// uses it as its exponent.
        /// </summary>
        internal static double OrderDialog(int value)
        {
            return value / 256.0;
        }
        internal int DeployImage(int index)
        {
            return this.currentCancel[index];
        }
    }

    /// <summary>
    /// Parses the same count-and-samples layout as OptionsSet, with the same bounds check, and
    /// forwards its converters to OptionsSet's.
    /// </summary>
    internal class DeviceToken : ComponentTable
    {
        internal int[] currentCancel;
        internal int   previousManager;
        internal int   activeNode;
        internal int   namesInstance;

        protected internal DeviceToken(int tag, byte[] data, int offset) : base(tag, data, offset, offset + 8)
        {
            namesInstance                  = ResourceLoader.AttachActivity(data, offset);
            this.activeNode                = ResourceLoader.AttachActivity(data, offset + 4);
            this.previousManager     = ResourceLoader.AttachActivity(data, offset + 8);             // entryCount
            if (this.previousManager < 0 || (long) offset + 12 + (long) this.previousManager * 2 > data.Length)
                throw new ArgumentException("Curve entry count exceeds the profile data.", nameof(data));
            this.currentCancel     = new int[this.previousManager];
            for (int index = 0; index < this.previousManager; index++) this.currentCancel[index] = ResourceLoader.OpenBuilder(data, offset + 12 + index * 2) & 0xFFFF;
        }
        internal static double BuildProcess(int value)
        {
            return OptionsSet.BuildProcess(value);
        }
        /// <summary>
        /// The int is widened to double for OptionsSet.EditEmulator, so the same rounding and the
        /// same 16-bit cast apply.
        /// </summary>
        internal static short EditEmulator(int value)
        {
            return OptionsSet.EditEmulator(value);
        }
        internal static double OrderDialog(int value)
        {
            return OptionsSet.OrderDialog(value);
        }
        internal int DeployImage(int index)
        {
            return this.currentCancel[index];
        }
    }

    /// <summary>
    /// Reads three ints at offset, offset + 4 and offset + 8.
    /// </summary>
    internal class AddinSerializer : ComponentTable
    {
        internal int outputInstance;
        internal int activeNode;
        internal int namesInstance;

        protected internal AddinSerializer(int tag, byte[] data, int offset) : base(tag, data, offset, offset + 8)
        {
            namesInstance   = ResourceLoader.AttachActivity(data, offset);
            this.activeNode = ResourceLoader.AttachActivity(data, offset + 4);
            outputInstance  = ResourceLoader.AttachActivity(data, offset + 8);
        }
    }

    /// <summary>
    /// Layout: ints at offset, + 4 and + 8, a 12-byte QueueSettings at + 12, then ints at + 24, +
    /// 28 and + 32, 36 bytes in all.
    /// </summary>
    internal class Drive : ComponentTable
    {
        internal QueueSettings containerMap;
        internal int           keywordsToken;
        internal int           childHandler;
        internal int           nodeCount;
        internal int           captionInitialized;
        internal int           activeNode;
        internal int           namesInstance;

        protected internal Drive(int tag, byte[] data, int offset) : base(tag, data, offset, offset + 8)
        {
            namesInstance   = ResourceLoader.AttachActivity(data, offset);
            this.activeNode = ResourceLoader.AttachActivity(data, offset + 4);
            captionInitialized   = ResourceLoader.AttachActivity(data, offset + 8);
            containerMap  = ResourceLoader.GenerateResource(data, offset + 12);
            childHandler = ResourceLoader.AttachActivity(data, offset + 24);
            keywordsToken = ResourceLoader.AttachActivity(data, offset + 28);
            nodeCount    = ResourceLoader.AttachActivity(data, offset + 32);
        }
    }

    internal class DockingPaneLoader : ComponentTable
    {
        internal int activeNode;
        internal int nextId;
        internal int namesInstance;

        protected internal DockingPaneLoader(int tag, byte[] data, int offset) : base(tag, data, offset, offset + 8)
        {
            namesInstance     = ResourceLoader.AttachActivity(data, offset);
            this.activeNode   = ResourceLoader.AttachActivity(data, offset + 4);
            nextId          = ResourceLoader.AttachActivity(data, offset + 8);
        }
    }

    /// <summary>
    /// Maps each table's nextId to the ComponentTable parsed for it. The namesInstance list keeps
    /// the directory entries in file order, and SplitControl walks that list to write the tables
    /// back in the order they were read.
    /// </summary>
    internal class CommandSettings : Dictionary<object, object>
    {
        private static readonly int currentCancel     = ProjectFactory.versionLength;
        private static readonly int previousManager     = currentCancel + 4;
        private readonly        int activeNode;

        private readonly List<object> namesInstance = new List<object>(10);

        /// <summary>
        /// Reads the count at versionLength, then count 12-byte entries of tag, offset and size
        /// starting four bytes later. Tables are parsed only after the whole directory has been
        /// read. Two tables with the same nextId leave only the later one in the dictionary, though
        /// both entries stay in the list.
        /// </summary>
        protected internal CommandSettings(byte[] data)
        {
            activeNode = ResourceLoader.AttachActivity(data, CommandSettings.currentCancel);
            int entryOffset = previousManager;
            int index, tag, offset, size;
            for (index = 0; index < activeNode; index++)
            {
                tag = ResourceLoader.AttachActivity(data, entryOffset);
                offset = ResourceLoader.AttachActivity(data, entryOffset + 4);
                size = ResourceLoader.AttachActivity(data, entryOffset + 8);
                namesInstance.Add(new ConfigStream(tag, offset, size));
                entryOffset += ConfigStream.currentCancel;
            }
            foreach (ConfigStream entry in namesInstance)
            {
                ComponentTable table = ComponentTable.OrderToolbox(entry.namesInstance, data, entry.activeNode, entry.previousManager);
                this[table.nextId]    = table;
            }
        }
        internal static CommandSettings ExitForm(byte[] data)
        {
            return new CommandSettings(data);
        }
        /// <summary>
        /// Rebuilds the directory and the data: the count, then count 12-byte entries, then the
        /// tables packed back to back with no padding. With count 2 the entries take 24 bytes, so
        /// the first table starts at versionLength + 28 and the second at that point plus the first
        /// table's previousUrl.
        /// </summary>
        internal virtual void SplitControl(Stream stream)
        {
            int count = namesInstance.Count;
            int countOffset = ProjectFactory.versionLength;
            int entriesOffset = countOffset + 4;                                    // entries offset
            int dataOffset = entriesOffset + 3 * count * 4;                         // data offset
            long position = stream.Seek(countOffset, SeekOrigin.Begin);
            ProjectFactory.WriteBigEndian(stream, count);
            int entryOffset = entriesOffset;
            int dataPosition = dataOffset;
            foreach (ConfigStream entry in namesInstance)
            {
                // The lookup uses the entry's tag, while the constructor keyed tables by
                // table.nextId, so the two must match or the indexer throws KeyNotFoundException.
                ComponentTable table = (ComponentTable) this[entry.namesInstance];
                stream.Seek(entryOffset, SeekOrigin.Begin);
                ProjectFactory.WriteBigEndian(stream, table.nextId);
                ProjectFactory.WriteBigEndian(stream, dataPosition);
                ProjectFactory.WriteBigEndian(stream, table.previousUrl);
                entryOffset += ConfigStream.currentCancel;
                long seekPosition = stream.Seek(dataPosition, SeekOrigin.Begin);
                // Copies previousUrl bytes of the table's dataList starting at outputCount, the
                // same length just written into the entry.
                stream.Write(table.dataList, table.outputCount, table.previousUrl);
                dataPosition += table.previousUrl;
            }
        }
        /// <summary>
        /// One directory entry: the tag in namesInstance, the offset in activeNode and the size in
        /// previousManager; currentCancel is the entry's 12-byte width.
        /// </summary>
        private class ConfigStream
        {
            internal static readonly          int currentCancel = 12;
            internal readonly          int previousManager;
            internal readonly          int activeNode;
            internal readonly          int namesInstance;

            internal ConfigStream(int tag, int offset, int size)
            {
                namesInstance      = tag;
                activeNode     = offset;
                previousManager = size;
            }
        }
    }

    /// <summary>
    /// Reads two ints, then a byte count that includes one trailing byte, and keeps the text
    /// without that byte: a count of 6 copies the 5 bytes starting at offset + 12.
    /// </summary>
    internal class ClientStack : ComponentTable
    {
        internal byte[] addressSet;
        internal int    activeNode;
        internal int    timerToken;
        internal int    namesInstance;

        protected internal ClientStack(int tag, byte[] data, int offset, int length) : base(tag, data, offset, length)
        {
            namesInstance = ResourceLoader.AttachActivity(data, offset);
            offset += 4;
            activeNode = ResourceLoader.AttachActivity(data, offset);
            offset += 4;
            timerToken = ResourceLoader.AttachActivity(data, offset);
            offset += 4;
            // A count below 1 would give a negative array size, so it is refused, as is text that
            // runs past the end of data; the end is computed in long to avoid overflow.
            if (timerToken < 1 || (long) offset + timerToken - 1 > data.Length)
                throw new ArgumentException("Text length exceeds the profile data.", nameof(data));
            addressSet = new byte[timerToken - 1];
            Array.Copy(data, offset, addressSet, 0, timerToken - 1);
        }
    }

    /// <summary>
    /// Keeps the bytes from offset + 8 up to, but not including, the first zero byte. If no zero
    /// byte comes before the end of data, the scan indexes past it and throws
    /// IndexOutOfRangeException.
    /// </summary>
    internal class MenuStack : ComponentTable
    {
        internal byte[] addressSet;
        internal int    activeNode;
        internal int    namesInstance;

        protected internal MenuStack(int tag, byte[] data, int offset, int length) : base(tag, data, offset, length)
        {
            namesInstance = ResourceLoader.AttachActivity(data, offset);
            offset += 4;
            activeNode = ResourceLoader.AttachActivity(data, offset);
            offset += 4;
            int textLength = 0;
            while (data[offset + textLength] != 0) textLength++;
            addressSet = new byte[textLength];
            Array.Copy(data, offset, addressSet, 0, textLength);
        }
    }

    /// <summary>
    /// Reads three ints at offset + 8, + 12 and + 16 and keeps them as longs, with 16.16 converters
    /// that work on long.
    /// </summary>
    internal class QueueContext : ComponentTable
    {
        internal long wrapperMap;
        internal long wrapperCount;
        internal long previousOptions;

        protected internal QueueContext(int tag, byte[] data, int offset, int length) : base(tag, data, offset, length)
        {
            wrapperMap    = ResourceLoader.AttachActivity(data, offset + 8);
            wrapperCount = ResourceLoader.AttachActivity(data, offset + 12);
            previousOptions = ResourceLoader.AttachActivity(data, offset + 16);
        }
        /// <summary>
        /// Uses the same 16.16 rounding as QueueSettings.ExitForm but into a long, so 40000.0,
        /// which gives 2,621,440,000, still fits.
        /// </summary>
        internal static long SortDisk(double value)
        {
            return (long) Math.Floor(value * 65536 + 0.5);
        }
        internal static double ProcessTextFile(long value)
        {
            return value / 65536.0;
        }
        /// <summary>
        /// Writes the first four bytes that ExtractDisk gives for each field, in map, count,
        /// options order, 12 bytes in all.
        /// </summary>
        internal virtual void AddView(Stream stream)
        {
            byte[] mapBytes = ResourceLoader.ExtractDisk(wrapperMap);
            byte[] countBytes  = ResourceLoader.ExtractDisk(wrapperCount);
            byte[] optionsBytes = ResourceLoader.ExtractDisk(previousOptions);
            stream.Write(mapBytes, 0, 4);
            stream.Write(countBytes,   0, 4);
            stream.Write(optionsBytes,   0, 4);
        }
    }

    /// <summary>
    /// Declares fields with the same names as QueueContext's, which hides them. The base
    /// constructor has already filled the base copies from + 8, + 12 and + 16, and this constructor
    /// fills the new copies in the opposite order. The inherited AddView writes the base copies.
    /// </summary>
    internal class ServerCollection : QueueContext
    {
        internal long wrapperMap;
        internal long wrapperCount;
        internal long previousOptions;

        protected internal ServerCollection(int tag, byte[] data, int offset, int length) : base(tag, data, offset, length)
        {
            previousOptions    = ResourceLoader.AttachActivity(data, offset + 8);
            wrapperCount = ResourceLoader.AttachActivity(data, offset + 12);
            wrapperMap = ResourceLoader.AttachActivity(data, offset + 16);
        }
    }

    /// <summary>
    /// Base of the lookup tables: it holds the source curve, which may be null, and the table size;
    /// currentCancel is the platform line break.
    /// </summary>
    internal abstract class EditorOptions
    {
        internal OptionsSet previousManager;
        internal int        activeNode;
        protected internal static readonly string currentCancel = Environment.NewLine;

        protected internal EditorOptions(OptionsSet curve, int size)
        {
            previousManager = curve;
            activeNode  = size;
        }
    }

    /// <summary>
    /// An int lookup table of activeNode entries whose values are scaled to namesInstance.
    /// </summary>
    internal abstract class AssemblyContext : EditorOptions
    {
        internal int       namesInstance;
        internal int[]     outputInstance;

        protected internal AssemblyContext(int size, int maxValue) : base(null, size)
        {
            outputInstance = new int[size];
            namesInstance = maxValue;
        }
        protected internal AssemblyContext(OptionsSet curve, int size, int maxValue) : base(curve, size)
        {
            namesInstance = maxValue;
            outputInstance = new int[size];
        }
        /// <summary>
        /// A one-sample curve stores an exponent, so ConditionOptions applies it as a power law.
        /// Any other sample count, zero included, goes to VectorInfo, which interpolates the
        /// samples.
        /// </summary>
        internal static AssemblyContext EditEditor(OptionsSet curve, int size, int maxValue)
        {
            if (curve.previousManager == 1) return new ConditionOptions(curve, size, maxValue);

            return new VectorInfo(curve, size, maxValue);
        }
        internal int HidePane(int index)
        {
            return outputInstance[index];
        }
    }

    internal class ConditionOptions : AssemblyContext
    {
        internal ConditionOptions(OptionsSet curve, int size, int maxValue) : base(curve, size, maxValue)
        {
            double gamma = OptionsSet.OrderDialog(curve.DeployImage(0));
            // Entry i is round(((i / (size - 1)) ^ gamma) × maxValue). With size 256, maxValue 255
            // and gamma 2.0, entry 128 is (128/255)² × 255 = 64.25, which gives 64.
            for (int index = 0; index < size; index++) outputInstance[index] = (int) Math.Floor(Math.Pow(index / (float) (size - 1), gamma) * maxValue + 0.5);
        }
    }

    /// <summary>
    /// Resamples the curve's samples to size entries by linear interpolation, then scales them by
    /// maxValue.
    /// </summary>
    internal class VectorInfo : AssemblyContext
    {
        internal VectorInfo(OptionsSet curve, int size, int maxValue) : base(curve, size, maxValue)
        {
            // step maps a table index to a sample position, so the first entry lands on sample 0
            // and the last entry on the last sample; 3 samples spread over 5 entries give step
            // 0.5.
            double step = (curve.previousManager - 1) / (float) (size - 1);
            for (int index = 0; index < size; index++)
            {
                double position  = index * step;
                double lower = Math.Floor(position);
                int    lowerIndex  = (int) lower;
                int    upperIndex = (int) Math.Ceiling(position);
                double value;
                // A whole-number position reads its sample directly; otherwise the two
                // neighbouring samples are blended by the fractional part. With samples 0, 32768
                // and 65535 and maxValue 255, entry 1 sits at position 0.5 and gives 0.250004 ×
                // 255 = 63.75, rounded to 64.
                if (lowerIndex == upperIndex) value           = OptionsSet.BuildProcess(curve.DeployImage(lowerIndex));
                else
                {
                    double lowerValue = OptionsSet.BuildProcess(curve.DeployImage(lowerIndex));
                    double upperValue = OptionsSet.BuildProcess(curve.DeployImage(upperIndex));
                    value       = lowerValue + (upperValue - lowerValue) * (position-lower);
                }
                outputInstance[index] = (int) Math.Floor(value * maxValue + 0.5);
            }
        }
    }

    /// <summary>
    /// Builds steps + 1 signed entries: a straight line up to split, then a power curve, each
    /// scaled by scale and shifted down by half so the range is centred on zero.
    /// </summary>
    internal class RegistryTree : AssemblyContext
    {
        protected internal RegistryTree(int steps, int scale, double split, double linearSlope, double powerScale, double exponent, double powerOffset) : base(steps + 1, scale)
        {
            double stepSize = 1.0 / steps;
            int    splitIndex = (int) Math.Floor(split * steps);
            linearSlope *= scale;
            // Integer division, so a scale of 255 gives a half of 128.
            int half = (scale + 1) / 2;
            int index = 0;
            // With steps 4, scale 255, split 0.5 and slope 1, splitIndex is 2, so entries 0, 1 and
            // 2 are -128, -64 and 0.
            for (; index <= splitIndex; index++) this.outputInstance[index] = (int) (Math.Floor(linearSlope * (index * stepSize) + 0.5) - half);
            powerScale *= scale;
            powerOffset *= scale;
            // The power segment continues from splitIndex + 1; with powerScale 1, exponent 1 and
            // powerOffset 0, entries 3 and 4 are 63 and 127.
            for (; index <= steps; index++) this.outputInstance[index] = (int) (Math.Floor(powerScale * Math.Pow(index * stepSize, exponent) - powerOffset + 0.5) - half);
        }
        internal static RegistryTree EditEditor(int steps, int scale, double split, double linearSlope, double powerScale, double exponent, double powerOffset)
        {
            return new RegistryTree(steps, scale, split, linearSlope, powerScale, exponent, powerOffset);
        }
    }

    /// <summary>
    /// The double counterpart of AssemblyContext, with the same choice in EditEditor: one sample
    /// gives ActionService, and any other count gives SelectionResolver.
    /// </summary>
    internal abstract class StoreScope : EditorOptions
    {
        internal double[]  outputInstance;
        protected internal StoreScope(OptionsSet curve, int size) : base(curve, size)
        {
            outputInstance = new double[size];
        }
        internal static StoreScope EditEditor(OptionsSet curve, int size)
        {
            if (curve.previousManager == 1) return new ActionService(curve, size);
            return new SelectionResolver(curve, size);
        }
        internal double HidePane(int index)
        {
            return outputInstance[index];
        }
    }

    internal class ActionService : StoreScope
    {
        internal double containerMap = -1;
        internal ActionService(OptionsSet curve, int size) : base(curve, size)
        {
            containerMap       = OptionsSet.OrderDialog(curve.DeployImage(0));
            // Entry i is (i / (size - 1)) ^ gamma, left in 0..1 and rounded through float;
            // containerMap holds the exponent and is -1 until this constructor sets it.
            for (int index = 0; index < size; index++) outputInstance[index] = (float) Math.Pow(index / (float) (size - 1), containerMap);
        }
    }

    /// <summary>
    /// Reads two leading ints, then two 12-byte QueueSettings at offset + 8 and + 20, then a
    /// trailing int at + 32.
    /// </summary>
    internal class XmlFileInfo : ComponentTable
    {
        internal QueueSettings generatorHeader;
        internal QueueSettings optionsPosition;
        internal int           nodeCount;
        internal int           activeNode;
        internal int           namesInstance;

        protected internal XmlFileInfo(int tag, byte[] data, int offset) : base(tag, data, offset, offset + 8)
        {
            namesInstance        = ResourceLoader.AttachActivity(data, offset);
            this.activeNode      = ResourceLoader.AttachActivity(data, offset + 4);
            generatorHeader   = ResourceLoader.GenerateResource(data, offset + 8);
            optionsPosition = ResourceLoader.GenerateResource(data, offset + 20);
            nodeCount    = ResourceLoader.AttachActivity(data, offset + 32);
        }
    }
}
