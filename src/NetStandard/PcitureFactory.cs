/*
 * Turns the token stream produced by ProcessSettings into PdfCos objects: numbers, names,
 * booleans, null, strings, indirect references, arrays, dictionaries and stream objects.
 * ParseArray and ParseDictionaryContent call each other for nested values, and ResolveProcess
 * wraps them to read a whole numbered object, including any stream content that follows its
 * dictionary. All methods share one tokenizer and the caller's tokenBuffer. Each token read
 * overwrites that buffer, so a token's bytes must be used before the next read. Strings are
 * decrypted through securityHandler with the numbers of the enclosing object, and a parse failure
 * is reported by returning null up through every caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Holds a stream, the tokenizer built on it and the current security handler; the parse
    /// methods consume tokens from the shared stream position, so they must be called in the order
    /// the data appears.
    /// </summary>
    internal class PcitureFactory 
    {
        /// <summary>
        /// Source bytes; ResolveProcess and CopyStreamContent also read from it directly, outside
        /// the tokenizer, to fetch stream content.
        /// </summary>
        private PdfStream inputStream;
        /// <summary>
        /// Every parse method pulls its tokens from this reader, which writes each token's bytes
        /// into the caller's buffer and returns their count, or a negative value on failure.
        /// </summary>
        private ProcessSettings tokenizer;
        /// <summary>
        /// Used only for decrypting strings and stream content, with object and generation numbers
        /// passed down from ResolveProcess or from the callers of the parse methods.
        /// </summary>
        private PdfSecurityHandler securityHandler;

        /// <summary>
        /// The tokenizer is built on the same stream that is stored here.
        /// </summary>
        internal PcitureFactory(PdfStream stream)
        {
            this.inputStream = stream;
            tokenizer = new ProcessSettings(stream);
            // The handler starts as a ContextProvider instance and is replaced through
            // SecurityHandler once the document's encryption settings are known. Every later
            // string and stream read uses whichever handler is set at that moment.
            securityHandler = new ContextProvider();
        }

        internal PdfStream Stream
        {
            get { return inputStream; }
        }

        internal ProcessSettings TokenizerInternal
        {
            get { return tokenizer; }
        }

        /// <summary>
        /// Only strings and streams read after a new handler is set use it; values parsed earlier
        /// stay as they were decoded.
        /// </summary>
        internal PdfSecurityHandler SecurityHandler
        {
            get { return securityHandler; }
            set { securityHandler = value; }
        }

        /// <summary>
        /// Returns false instead of letting deep nesting exhaust the stack.
        /// EnsureSufficientExecutionStack throws InsufficientExecutionStackException when too
        /// little stack remains, and the recursive parsers turn a false result into null.
        /// </summary>
        private static bool HasSufficientStack()
        {
            try
            {
                RuntimeHelpers.EnsureSufficientExecutionStack();
                return true;
            }
            catch (InsufficientExecutionStackException)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads array elements after the opening firstSession token, which the caller has already
        /// consumed, up to the closing nextGenerator token. Integers are held back because two
        /// integers followed by addressPosition form an indirect reference. Returns null on a read
        /// error, an unexpected token, a failed nested parse or low stack. Example: tokens 5 7 9
        /// addressPosition nextGenerator yield [5, reference 7 9].
        /// </summary>
        internal PdfCosArray ParseArray(byte[] tokenBuffer, long parentObjectNumber, int parentGenerationNumber)
        {
            if (!HasSufficientStack())
                return null;

            // Pending integers that may still turn out to be the object and generation of a
            // reference.
            int objNumber = 0;
            int genNumber = 0;

            // How many integers are pending, from 0 to 2.
            int stage = 0;

            PdfCosArray array = new PdfCosArray();
            while (true)
            {

                ToolboxEventArgs token;

                int tokenLength = tokenizer.ReadNextToken(tokenBuffer, out token);
                if (tokenLength < 0)
                    return null;

                // Any token other than an integer or addressPosition ends a run of pending
                // integers, so those held at stage 1 or 2 are flushed as plain numbers before the
                // token itself is handled. For example, 3 4 nextGenerator adds 3 and 4, then
                // returns.
                switch (token)
                {
                    case ToolboxEventArgs.currentUrl:
                    case ToolboxEventArgs.addressPosition:
                        break;
                    default:
                        if (stage > 0)
                        {
                            array.Add(new PdfCosNumber((double)objNumber));
                        }
                        if (stage > 1)
                        {
                            array.Add(new PdfCosNumber((double)genNumber));
                        }
                        stage = 0;
                        break;
                }

                // A third integer while two are pending means the first cannot be part of a
                // reference. It is emitted, the second moves into objNumber, and stage drops to 1
                // so the new integer becomes genNumber below. Trace 5 7 9: after 9, objNumber is
                // 7, genNumber is 9 and stage is 2.
                if (token == ToolboxEventArgs.currentUrl && stage == 2)
                {
                    array.Add(new PdfCosNumber((double)objNumber));
                    objNumber = genNumber;
                    stage--;
                }

                switch (token)
                {
                    case ToolboxEventArgs.currentUrl:
                        if (stage == 0)
                        {
                            objNumber = (int)QueueOptions.ParseAsciiNumber(tokenBuffer, 0, tokenLength);
                        }
                        if (stage == 1)
                        {
                            genNumber = (int)QueueOptions.ParseAsciiNumber(tokenBuffer, 0, tokenLength);
                        }
                        stage++;
                        break;
                    case ToolboxEventArgs.addressPosition:
                        // addressPosition is accepted only right after exactly two integers;
                        // otherwise the whole array is rejected.
                        if (stage != 2)
                            return null;
                        array.Add(new PdfCosIndirectReference(objNumber, genNumber));
                        stage = 0;
                        break;
                    case ToolboxEventArgs.firstSession:
                        // Nested values reuse tokenBuffer and keep the parent object's numbers, so
                        // their strings decrypt with the same object and generation numbers.
                        PdfCosArray nestedArray = this.ParseArray(tokenBuffer, parentObjectNumber, parentGenerationNumber);
                        if (nestedArray == null)
                        {
                            return null;
                        }
                        array.Add(nestedArray);
                        break;
                    case ToolboxEventArgs.currentAddress:
                        PdfCosDictionary dictionary = this.ParseDictionary(tokenBuffer, parentObjectNumber, parentGenerationNumber);
                        if (dictionary == null)
                        {
                            return null;
                        }
                        array.Add(dictionary);
                        break;
                    case ToolboxEventArgs.dataSet:
                        // Names are stored with a leading slash and looked up through
                        // PdfNames.GetMatchingName, the same way dictionary keys are built.
                        array.Add(PdfNames.GetMatchingName("/" + PcitureSettings.ReduceAction.DecodeBytes(tokenBuffer, 0, tokenLength)));
                        break;
                    case ToolboxEventArgs.dataMap:
                        array.Add(new PdfCosNumber(QueueOptions.ParseAsciiNumber(tokenBuffer, 0, tokenLength)));
                        break;
                    case ToolboxEventArgs.rootGenerator:
                        // The bytes are copied out because the next token read overwrites
                        // tokenBuffer.
                        byte[] literalBuffer = new byte[tokenLength];
                        System.Array.Copy(tokenBuffer, literalBuffer, tokenLength);
                        // The long object number is cast to int for the handler.
                        literalBuffer = securityHandler.DecryptData(literalBuffer, (int)parentObjectNumber, parentGenerationNumber);
                        // A null from the handler gives an empty string here, whereas
                        // ResolveProcess turns the same case into null.
                        if (literalBuffer == null)
                        {
                            literalBuffer = new byte[0];
                        }
                        // Both the decoded text and the raw decrypted bytes are kept on the
                        // PdfCosString.
                        PdfCosString literalEscapedValue = new PdfCosString(QueueOptions.DecodeTextString(literalBuffer, 0, literalBuffer.Length));
                        literalEscapedValue.BinaryValue = literalBuffer;
                        array.Add(literalEscapedValue);
                        break;
                    case ToolboxEventArgs.windowDisposed:
                        array.Add(new PdfCosBoolean(true));
                        break;
                    case ToolboxEventArgs.namesInstance:
                        array.Add(new PdfCosBoolean(false));
                        break;
                    case ToolboxEventArgs.currentColor:
                        array.Add(PdfCosNull.SharedInstance);
                        break;
                    case ToolboxEventArgs.nextGenerator:
                        // The freshly parsed array is marked unmodified before it is returned.
                        array.IsModified = false;
                        return array;
                    default:
                        return null;
                }

            }

        }

        /// <summary>
        /// Wraps ParseDictionaryContent; a null from it, for any failure, passes through unchanged.
        /// </summary>
        internal PdfCosDictionary ParseDictionary(byte[] tokenBuffer, long parentObjectNumber, int parentGenerationNumber)
        {
            Dictionary<PdfCosName, PdfCosObject> content = ParseDictionaryContent(tokenBuffer, parentObjectNumber, parentGenerationNumber);
            if (content == null)
                return null;
            return new PdfCosDictionary(content);
        }

        /// <summary>
        /// Reads key/value pairs after the opening currentAddress token up to previousValues or an
        /// ID token, and neither end token is stored. Keys must be dataSet tokens, and anything
        /// else in key position fails with null. A later duplicate key overwrites the earlier
        /// value. Non-number values under a key that decodes to an empty string are skipped.
        /// Integers need lookahead to tell a number from an indirect reference, and
        /// repeatDictionary serves that.
        /// </summary>
        internal Dictionary<PdfCosName, PdfCosObject> ParseDictionaryContent
            (byte[] tokenBuffer, long parentObjectNumber, int parentGenerationNumber)
        {
            if (!HasSufficientStack())
                return null;

            string keyname = null;
            // When true, the current token was already read as lookahead and is handled as the
            // next key without another read.
            bool repeatDictionary = true;

            Dictionary<PdfCosName, PdfCosObject> dictionaryContent = new Dictionary<PdfCosName, PdfCosObject>();

            while (true)
            {

                ToolboxEventArgs token;

                int tokenLength = tokenizer.ReadNextToken(tokenBuffer, out token);
                if (tokenLength < 0)
                    return null;

                // A fresh token always gets one pass through the inner loop.
                repeatDictionary = true;

                // Usually runs once. It repeats only when the integer branch below has consumed
                // the token that follows a plain number.
                while (repeatDictionary)
                {

                    repeatDictionary = false;

                    if (token == ToolboxEventArgs.previousValues)
                    {
                        return dictionaryContent;
                    }

                    if (token == ToolboxEventArgs.nextUserData && tokenLength == 2 &&
                            tokenBuffer[0] == 73 && tokenBuffer[1] == 68) // ID token
                    {
                        return dictionaryContent;
                    }

                    // Only a dataSet token may stand in key position.
                    if (token != ToolboxEventArgs.dataSet)
                        return null;

                    // The key is kept as decoded text and becomes a PdfCosName only when stored.
                    keyname = PcitureSettings.ReduceAction.DecodeBytes(tokenBuffer, 0, tokenLength);

                    // The value token replaces the key's bytes in tokenBuffer, which is why the
                    // key was decoded first.
                    tokenLength = tokenizer.ReadNextToken(tokenBuffer, out token);
                    if (tokenLength < 0)
                        return null;

                    PdfCosObject value;

                    switch (token)
                    {
                        case ToolboxEventArgs.firstSession:
                            value = ParseArray(tokenBuffer, parentObjectNumber, parentGenerationNumber);
                            if (value == null)
                                return null;
                            break;
                        case ToolboxEventArgs.currentAddress:
                            value = ParseDictionary(tokenBuffer, parentObjectNumber, parentGenerationNumber);
                            if (value == null)
                                return null;
                            break;
                        case ToolboxEventArgs.dataSet:
                            value = PdfNames.GetMatchingName("/" + PcitureSettings.ReduceAction.DecodeBytes(tokenBuffer, 0, tokenLength));
                            break;
                        case ToolboxEventArgs.dataMap:
                            value = new PdfCosNumber(QueueOptions.ParseAsciiNumber(tokenBuffer, 0, tokenLength));
                            break;
                        case ToolboxEventArgs.rootGenerator:
                            byte[] literalBuffer = new byte[tokenLength];
                            System.Array.Copy(tokenBuffer, literalBuffer, tokenLength);
                            literalBuffer = securityHandler.DecryptData(literalBuffer, (int)parentObjectNumber, parentGenerationNumber);
                            if (literalBuffer != null)
                            {
                                value = new PdfCosString(QueueOptions.DecodeTextString(literalBuffer, 0, literalBuffer.Length));
                                (value as PdfCosString).BinaryValue = literalBuffer;
                            }
                            else
                            {
                                value = new PdfCosString();
                            }
                            break;
                        case ToolboxEventArgs.windowDisposed:
                            value = new PdfCosBoolean(true);
                            break;
                        case ToolboxEventArgs.namesInstance:
                            value = new PdfCosBoolean(false);
                            break;
                        case ToolboxEventArgs.currentColor:
                            value = PdfCosNull.SharedInstance;
                            break;
                        case ToolboxEventArgs.currentUrl:

                            // Example: /Size 8 /Root reads 8, then sees the dataSet token for
                            // Root, stores Size as 8 and loops back with that token as the next
                            // key; 1 0 addressPosition instead continues on to a reference.
                            long obj = (long)QueueOptions.ParseAsciiNumber(tokenBuffer, 0, tokenLength);

                            tokenLength = tokenizer.ReadNextToken(tokenBuffer, out token);
                            if (tokenLength < 0)
                                return null;

                            // A plain number is recognised when the lookahead is the end token,
                            // the ID token or another key. The number is stored directly, and
                            // continue restarts the inner loop with the lookahead token, skipping
                            // the normal store below.
                            if (token == ToolboxEventArgs.previousValues || token == ToolboxEventArgs.dataSet ||
                                (token == ToolboxEventArgs.nextUserData && tokenLength == 2 &&
                                 tokenBuffer[0] == 73 && tokenBuffer[1] == 68)) // ID token
                            {
                                PdfCosName numberKey = PdfNames.GetMatchingName("/" + keyname);
                                dictionaryContent[numberKey] = new PdfCosNumber((double)obj);
                                repeatDictionary = true;
                                continue;
                            }

                            // Two integers must be followed by addressPosition; 1 0 followed by
                            // anything else fails the whole dictionary.
                            if (token != ToolboxEventArgs.currentUrl)
                                return null;

                            long gen = (long)QueueOptions.ParseAsciiNumber(tokenBuffer, 0, tokenLength);

                            tokenLength = tokenizer.ReadNextToken(tokenBuffer, out token);
                            if (tokenLength < 0)
                                return null;

                            if (token != ToolboxEventArgs.addressPosition)
                                return null;

                            // The object and generation numbers are cast from long to int.
                            value = new PdfCosIndirectReference((int)obj, (int)gen);
                            break;
                        default:
                            return null;
                    }

                    // Both checks guard the store. Afterwards keyname and value are cleared for
                    // the next pair.
                    if (keyname != null)
                        if (keyname.Length > 0)
                        {
                            PdfCosName key = PdfNames.GetMatchingName("/" + keyname);
                            dictionaryContent[key] = value;
                        }

                    keyname = null;
                    value = null;

                }

            }

        }

        /// <summary>
        /// Parses a single value with no object header. Integers and other numbers both become
        /// PdfCosNumber without reference lookahead, and a top-level string is decoded straight
        /// from tokenBuffer without decryption. Nested arrays and dictionaries are parsed with 0 as
        /// parent object and generation numbers, so their strings go through securityHandler with
        /// those numbers. A dictionary becomes a PdfCosDictionaryContainer tagged with
        /// objectNumber. Returns null for a read error, an unsupported token or a failed nested
        /// parse.
        /// </summary>
        internal PdfCosObject ParseObject(byte[] tokenBuffer, int objectNumber)
        {

            PdfCosObject value = null;

            ToolboxEventArgs token;

            int tokenLength = tokenizer.ReadNextToken(tokenBuffer, out token);
            if (tokenLength < 0)
                return null;

            switch (token)
            {
                case ToolboxEventArgs.currentUrl:
                case ToolboxEventArgs.dataMap:
                    value = new PdfCosNumber(QueueOptions.ParseAsciiNumber(tokenBuffer, 0, tokenLength));
                    break;
                case ToolboxEventArgs.windowDisposed:
                    value = new PdfCosBoolean(true);
                    break;
                case ToolboxEventArgs.namesInstance:
                    value = new PdfCosBoolean(false);
                    break;
                case ToolboxEventArgs.currentColor:
                    value = new PdfCosNull();
                    break;
                case ToolboxEventArgs.currentAddress:
                    Dictionary<PdfCosName, PdfCosObject> dictionaryContent = ParseDictionaryContent(tokenBuffer, 0, 0);
                    if (dictionaryContent == null)
                        return null;
                    // Both ExistingNumber and OriginalObjectNumber get objectNumber; the
                    // generation is not set here.
                    PdfCosDictionaryContainer container = new PdfCosDictionaryContainer(dictionaryContent);
                    container.ExistingNumber = objectNumber;
                    container.OriginalObjectNumber = objectNumber;
                    value = container;
                    break;
                case ToolboxEventArgs.firstSession:
                    value = ParseArray(tokenBuffer, 0, 0);
                    if (value == null)
                        return null;
                    break;
                case ToolboxEventArgs.dataSet:
                    value = PdfNames.GetMatchingName("/" + PcitureSettings.ReduceAction.DecodeBytes(tokenBuffer, 0, tokenLength));
                    break;
                case ToolboxEventArgs.rootGenerator:
                    value = new PdfCosString(QueueOptions.DecodeTextString(tokenBuffer, 0, tokenLength));
                    break;
                default:
                    return null;
            }

            return value;

        }

        /// <summary>
        /// Reads one indirect object: two integers and firstTimer as the header, then the value,
        /// then one more token to see whether stream data follows. The header numbers become
        /// parentObjectNumber and parentGenerationNumber for decrypting strings and stream content.
        /// A dictionary result is returned as a PdfCosStream when stream data was found, and
        /// otherwise as a PdfCosDictionaryContainer, both carrying the header numbers. With
        /// resolveObject false the stream bytes are not copied; only their offset is recorded.
        /// </summary>
        internal PdfCosObject ResolveProcess(byte[] tokenBuffer, bool resolveObject = true)
        {

            PdfCosObject value = null;
            long parentObjectNumber = 0;
            int parentGenerationNumber = 0;

            long streamPosition = 0;
            PdfBlockStream internalStream = null;

            ToolboxEventArgs token;

            int tokenLength = tokenizer.ReadNextToken(tokenBuffer, out token);
            if (tokenLength < 0)
                return null;
            if (token != ToolboxEventArgs.currentUrl)
                return null;
            // The value is truncated to int before being held in the long.
            parentObjectNumber = (int)QueueOptions.ParseAsciiNumber(tokenBuffer, 0, tokenLength);

            tokenLength = tokenizer.ReadNextToken(tokenBuffer, out token);
            if (tokenLength < 0)
                return null;
            if (token != ToolboxEventArgs.currentUrl)
                return null;
            parentGenerationNumber = (int)QueueOptions.ParseAsciiNumber(tokenBuffer, 0, tokenLength);

            tokenLength = tokenizer.ReadNextToken(tokenBuffer, out token);
            if (tokenLength < 0)
                return null;
            // Anything other than firstTimer after the two header integers yields null.
            if (token != ToolboxEventArgs.firstTimer)
                return null;

            tokenLength = tokenizer.ReadNextToken(tokenBuffer, out token);
            if (tokenLength < 0)
                return null;

            // Set when the value branch has already read the token that follows the value, so that
            // token is not read again below.
            bool readLength = false;

            switch (token)
            {
                case ToolboxEventArgs.firstSession:
                    value = ParseArray(tokenBuffer, parentObjectNumber, parentGenerationNumber);
                    if (value == null)
                        return null;
                    break;
                case ToolboxEventArgs.currentAddress:
                    value = ParseDictionary(tokenBuffer, parentObjectNumber, parentGenerationNumber);
                    if (value == null)
                        return null;
                    break;
                case ToolboxEventArgs.dataSet:
                    value = PdfNames.GetMatchingName("/" + PcitureSettings.ReduceAction.DecodeBytes(tokenBuffer, 0, tokenLength));
                    break;
                case ToolboxEventArgs.dataMap:
                    value = new PdfCosNumber(QueueOptions.ParseAsciiNumber(tokenBuffer, 0, tokenLength));
                    break;
                case ToolboxEventArgs.rootGenerator:
                    byte[] literalBuffer = new byte[tokenLength];
                    System.Array.Copy(tokenBuffer, literalBuffer, tokenLength);
                    // Same decryption as in ParseArray, but a null result becomes PdfCosNull here
                    // rather than an empty string.
                    literalBuffer = securityHandler.DecryptData(literalBuffer, (int)parentObjectNumber, parentGenerationNumber);
                    if (literalBuffer != null)
                    {
                        value = new PdfCosString(QueueOptions.DecodeTextString(literalBuffer, 0, literalBuffer.Length));
                        (value as PdfCosString).BinaryValue = literalBuffer;
                    }
                    else
                    {
                        value = PdfCosNull.SharedInstance;
                    }
                    break;
                case ToolboxEventArgs.windowDisposed:
                    value = new PdfCosBoolean(true);
                    break;
                case ToolboxEventArgs.namesInstance:
                    value = new PdfCosBoolean(false);
                    break;
                case ToolboxEventArgs.currentColor:
                    value = PdfCosNull.SharedInstance;
                    break;
                case ToolboxEventArgs.currentUrl:

                    // An integer value needs lookahead. If previousMessage or reasonCollection
                    // follows, it is a plain number: 12 0 firstTimer 42 reasonCollection gives 42.
                    // If a second integer and addressPosition follow, as in 3 0 addressPosition,
                    // it becomes a reference to object 3, generation 0.
                    int length = (int)QueueOptions.ParseAsciiNumber(tokenBuffer, 0, tokenLength);

                    tokenLength = tokenizer.ReadNextToken(tokenBuffer, out token);
                    if (tokenLength < 0)
                        return null;
                    if (token == ToolboxEventArgs.previousMessage || token == ToolboxEventArgs.reasonCollection)
                    {
                        value = new PdfCosNumber((double)length);
                        readLength = true;
                        break;
                    }
                    else if (token != ToolboxEventArgs.currentUrl)
                    {
                        return null;
                    }

                    int gen = (int)QueueOptions.ParseAsciiNumber(tokenBuffer, 0, tokenLength);

                    tokenLength = tokenizer.ReadNextToken(tokenBuffer, out token);
                    if (tokenLength < 0)
                        return null;
                    if (token != ToolboxEventArgs.addressPosition)
                        return null;

                    value = new PdfCosIndirectReference(length, gen);

                    break;
                // A reasonCollection directly after the header gives a null value, and the token
                // is already in hand.
                case ToolboxEventArgs.reasonCollection:
                    value = PdfCosNull.SharedInstance;
                    readLength = true;
                    break;
                default:
                    return null;
            }

            // For every other value the closing token still has to be read here.
            if (!readLength)
            {
                tokenLength = tokenizer.ReadNextToken(tokenBuffer, out token);
                if (tokenLength < 0)
                    return null;
            }

            // After previousMessage the raw bytes come straight from inputStream. Bytes of value
            // 32 are skipped and the first other byte is consumed. If that byte is 13, an
            // immediately following 10 is consumed as well, and the position after that becomes
            // the content offset.
            if (token == ToolboxEventArgs.previousMessage)
            {
                int ch = this.inputStream.ReadByte();
                while (ch == 32)
                {
                    ch = this.inputStream.ReadByte();
                }
                if (ch == 13)
                {
                    ch = this.inputStream.Peek();
                    if (ch == 10)
                    {
                        ch = this.inputStream.ReadByte();
                    }
                }
                streamPosition = this.inputStream.Position;

                // GetKeyValueAsInt yields -1 when no usable /Length is found, and then no content
                // is copied.
                int objectLegth = (value as PdfCosDictionary).GetKeyValueAsInt("/Length", -1);

                // With resolveObject false the content is skipped even when /Length is known, and
                // the stream is marked pending below.
                if (objectLegth >= 0 && resolveObject)
                {
                    internalStream = CopyStreamContent(objectLegth, (int)parentObjectNumber, parentGenerationNumber, securityHandler, tokenBuffer);
                }

            }
            else if (token == ToolboxEventArgs.reasonCollection)
            {

                streamPosition = 0;
            }
            else
            {
                streamPosition = 0;
            }

            // Only dictionaries are wrapped; arrays, numbers, names, strings and references are
            // returned as parsed.
            if (value.Type == PdfCosObjectType.Dictionary)
            {
                PdfCosDictionaryContainer dict = null;
                // A recorded offset above zero is what marks the object as a stream; the
                // reasonCollection path and all others leave it at 0.
                if (streamPosition > 0)
                {
                    dict = (value as PdfCosDictionary).ToStream();
                    (dict as PdfCosStream).InternalStream = internalStream;
                    (dict as PdfCosStream).StreamDataOffset = streamPosition;
                    (dict as PdfCosStream).IsContentPending = !resolveObject;
                }
                else
                {
                    dict = (value as PdfCosDictionary).ToContainer();
                }
                // Both wrapper kinds receive the header's object and generation numbers.
                dict.ExistingNumber = parentObjectNumber;
                dict.OriginalObjectNumber = parentObjectNumber;
                dict.Generation = parentGenerationNumber;
                value = dict;
            }

            return value;

        }

        /// <summary>
        /// Copies streamLength bytes from inputStream's current position into a new PdfBlockStream,
        /// in chunks the size of tokenBuffer, then hands them to the handler for decryption. The
        /// loop stops when the count is used up or when a read returns fewer bytes than requested,
        /// so a truncated source gives a shorter result rather than another pass. Example: with a
        /// 4096-byte buffer and a length of 10000, the reads are 4096, 4096 and 1808 bytes.
        /// tokenBuffer's contents are overwritten.
        /// </summary>
        internal PdfBlockStream CopyStreamContent(int streamLength, int objectNumber, int generationNumber, PdfSecurityHandler handler, byte[] tokenBuffer)
        {
            int numberOfBytesToRead;
            int numberOfBytesRead = 0;
            PdfBlockStream tempStream = new PdfBlockStream();
            do
            {
                numberOfBytesToRead = tokenBuffer.Length < streamLength ? tokenBuffer.Length : streamLength;
                numberOfBytesRead = this.inputStream.Read(tokenBuffer, 0, numberOfBytesToRead);
                tempStream.Write(tokenBuffer, 0, numberOfBytesRead);
                streamLength -= numberOfBytesRead;
            } while (streamLength > 0 && numberOfBytesToRead == numberOfBytesRead);
            // Rewound so the handler reads the copied bytes from the start.
            tempStream.Position = 0;
            // The handler receives the given object and generation numbers. If it returns a Stream
            // that is not a PdfBlockStream, the as cast yields null.
            tempStream = handler.DecryptData((Stream)tempStream, objectNumber, generationNumber) as PdfBlockStream;
            return tempStream;
        }
    }
}
