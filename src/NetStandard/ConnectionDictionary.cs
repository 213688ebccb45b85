/*
 * Parses PDF objects (arrays, dictionaries, single direct values and whole indirect objects with
 * optional stream data) from the tokens a StubInvoker reads from the PdfStream held here. Every
 * reader calls ReduceContext, which puts a token's bytes at the start of the shared buffer and
 * returns their length, or a negative value on failure, and then branches on the token type.
 * Arrays and dictionaries nest by recursing through ReadArray and ReadDictionaryEntries with the
 * same buffer, so a token's bytes are only good until the next read. Strings and stream data are
 * decrypted with the owning object's number and generation through the security handler in use at
 * that moment. Unexpected tokens and failed reads mostly end in a null result rather than an
 * exception.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Provides methods for reading PDF objects from a stream.
    /// </summary>
    internal class ConnectionDictionary
    {
        /// <summary>
        /// Read directly by ReadIndirectObject and ReadStreamData to get the bytes that follow a
        /// stream header; the tokenizer is built over this same stream.
        /// </summary>
        PdfStream m_stream;
        StubInvoker m_tokenizer;
        PdfSecurityHandler m_securityHandler;

        internal ConnectionDictionary(PdfStream stream)
        {
            m_stream = stream;
            // The tokenizer and the direct reads in this class use one PdfStream, so stream data
            // is read from wherever the last token left the stream.
            m_tokenizer = new StubInvoker(stream);
            // Default handler until DecryptionHandler is set; strings and stream data are
            // decrypted by whichever handler is set when they are read.
            m_securityHandler = new ContextProvider();
        }

        internal PdfStream InputStream
        {
            get
            {
                return m_stream;
            }
        }

        internal StubInvoker ObjectTokenizer
        {
            get
            {
                return m_tokenizer;
            }
        }

        /// <summary>
        /// Gets or sets the security handler.
        /// </summary>
        internal PdfSecurityHandler DecryptionHandler
        {
            get
            {
                return m_securityHandler;
            }
            set
            {
                m_securityHandler = value;
            }
        }

        /// <summary>
        /// Called after the opening array token has been read, and reads up to and including the
        /// closing nextGenerator token. The object and generation numbers are used only to decrypt
        /// strings and are passed on to nested containers. Returns null on a read failure, on a
        /// failed nested container, on an addressPosition token without two numbers before it, and
        /// on any token type not listed below.
        /// </summary>
        internal PdfCosArray ReadArray(byte[] buffer, long objectNumber, int generationNumber)
        {
            int iReferenceObjectNumber = 0;
            int iReferenceGenerationNumber = 0;
            // Holds up to two currentUrl numbers back, because they may turn out to be the object
            // and generation of a reference. For "5 0 R": 5 sets the object number (state 1), 0
            // sets the generation (state 2), and the addressPosition token adds reference 5 0 and
            // resets the state to 0.
            int iNumberState = 0; // 0 - no numbers, 1 - number one, 2 - number two
            PdfCosArray cosArray = new PdfCosArray();

            while (true)
            {
                ToolboxEventArgs iCurrentType;
                // The token's bytes are at buffer[0..iLength); a negative length means the
                // tokenizer failed.
                int iLength = m_tokenizer.ReduceContext(buffer, out iCurrentType);

                if (iLength < 0)
                {
                    return null;
                }

                // Any other token first flushes the held numbers as plain numbers in order, so
                // they keep their place before the element that follows.
                if (iCurrentType != ToolboxEventArgs.currentUrl && iCurrentType != ToolboxEventArgs.addressPosition)
                {
                    if (iNumberState > 0)
                    {
                        cosArray.Add(new PdfCosNumber(iReferenceObjectNumber));
                    }

                    if (iNumberState > 1)
                    {
                        cosArray.Add(new PdfCosNumber(iReferenceGenerationNumber));
                    }

                    iNumberState = 0;
                }

                // A third number in a row shows the oldest held number is not a reference. For "1
                // 2 3 ]": at 3 the 1 is added, 2 moves into the object slot and the state drops to
                // 1; the case below then stores 3 as the generation. The closing token flushes 2
                // and 3, giving [1 2 3].
                if (iCurrentType == ToolboxEventArgs.currentUrl && iNumberState == 2)
                {
                    cosArray.Add(new PdfCosNumber(iReferenceObjectNumber));
                    iReferenceObjectNumber = iReferenceGenerationNumber;
                    iNumberState--;
                }

                switch (iCurrentType)
                {
                    case ToolboxEventArgs.firstSession:
                        {
                            // Recursion reads the nested array to its closing token; one failed
                            // level fails the whole array.
                            PdfCosArray subArray = ReadArray(buffer, objectNumber, generationNumber);

                            if (subArray == null)
                            {
                                return null;
                            }

                            cosArray.Add(subArray);
                            break;
                        }
                    case ToolboxEventArgs.currentAddress:
                        {
                            PdfCosDictionary dictionary = ReadDictionaryOrNull(buffer, objectNumber, generationNumber);

                            if (dictionary == null)
                            {
                                return null;
                            }

                            cosArray.Add(dictionary);
                            break;
                        }
                    case ToolboxEventArgs.dataSet:
                        // The name token's bytes come without the slash, so it is put back before
                        // the name is looked up.
                        cosArray.Add(PdfNames.GetMatchingName("/" + PcitureSettings.ReduceAction.DecodeBytes(buffer, 0, iLength)));
                        break;
                    case ToolboxEventArgs.dataMap:
                        cosArray.Add(new PdfCosNumber(QueueOptions.ParseAsciiNumber(buffer, 0, iLength)));
                        break;
                    case ToolboxEventArgs.rootGenerator:
                        {
                            // Copies the string bytes out because the buffer is overwritten by the
                            // next token read, including any read made during decryption.
                            byte[] sanitizedBytes = new byte[iLength];
                            Array.Copy(buffer, sanitizedBytes, iLength);

                            // Decrypted with the enclosing indirect object's numbers; the long
                            // object number is cast to int.
                            sanitizedBytes = this.m_securityHandler.DecryptData(sanitizedBytes, (int)objectNumber, generationNumber);

                            if (sanitizedBytes == null)
                            {
                                // A null result from the handler becomes an empty string rather
                                // than failing the array.
                                sanitizedBytes = new byte[0];
                            }

                            PdfCosString pdfCosString = new PdfCosString(QueueOptions.DecodeTextString(sanitizedBytes, 0, sanitizedBytes.Length));
                            // The raw decrypted bytes are kept beside the decoded text, for
                            // strings that are binary rather than text.
                            pdfCosString.BinaryValue = sanitizedBytes;
                            cosArray.Add(pdfCosString);
                            break;
                        }
                    case ToolboxEventArgs.windowDisposed:
                        cosArray.Add(new PdfCosBoolean(true));
                        break;
                    case ToolboxEventArgs.namesInstance:
                        cosArray.Add(new PdfCosBoolean(false));
                        break;
                    case ToolboxEventArgs.currentColor:
                        {
                            cosArray.Add(PdfCosNull.SharedInstance);
                            break;
                        }
                    case ToolboxEventArgs.currentUrl:
                        {
                            // State 0 keeps the number as a possible object number; state 1 keeps
                            // it as a possible generation. State 2 cannot occur here because the
                            // shift above has already lowered it to 1.
                            if (iNumberState == 0)
                            {
                                iReferenceObjectNumber = (int)QueueOptions.ParseAsciiNumber(buffer, 0, iLength);
                            }

                            if (iNumberState == 1)
                            {
                                iReferenceGenerationNumber = (int)QueueOptions.ParseAsciiNumber(buffer, 0, iLength);
                            }

                            iNumberState++;
                            break;
                        }
                    case ToolboxEventArgs.addressPosition:
                        {
                            // A reference needs exactly two numbers before it; "5 R" or a bare "R"
                            // fails the array.
                            if (iNumberState != 2)
                            {
                                return null;
                            }

                            cosArray.Add(new PdfCosIndirectReference(iReferenceObjectNumber, iReferenceGenerationNumber));
                            iNumberState = 0;
                            break;
                        }
                    case ToolboxEventArgs.nextGenerator:
                        {
                            // A freshly parsed array is marked unmodified, so it does not count as
                            // changed just because elements were added to it.
                            cosArray.IsModified = false;
                            return cosArray;
                        }
                    default:
                        {
                            return null;
                        }
                }
            }
        }

        // A dictionary that fails to parse comes back empty, so content-stream and recovery readers
        // go on; the readers in this class use ReadDictionaryOrNull instead, so the failure fails them.
        internal PdfCosDictionary ReadDictionary(byte[] buffer, long objectNumber, int generationNumber)
        {
            // Wraps whatever ReadDictionaryEntries returns, including a null on failure.
            return new PdfCosDictionary(ReadDictionaryEntries(buffer, objectNumber, generationNumber));
        }

        /// <summary>
        /// Used for nested dictionaries and indirect objects, so one bad nested dictionary fails
        /// the whole enclosing object.
        /// </summary>
        private PdfCosDictionary ReadDictionaryOrNull(byte[] buffer, long objectNumber, int generationNumber)
        {
            Dictionary<PdfCosName, PdfCosObject> items = ReadDictionaryEntries(buffer, objectNumber, generationNumber);
            return items != null ? new PdfCosDictionary(items) : null;
        }

        /// <summary>
        /// Called after the opening dictionary token and reads up to the closing previousValues
        /// token. It also stops at the two bytes "ID" given as a nextUserData token, which ends the
        /// dictionary without a closing token. Returns null on a read failure, a key that is not a
        /// name token, a failed nested value, or an unknown value token. With duplicate keys the
        /// last value wins.
        /// </summary>
        internal Dictionary<PdfCosName, PdfCosObject> ReadDictionaryEntries(byte[] buffer, long objectNumber, int generationNumber)
        {
            string key = null;
            bool currentIsMandatory = true;
            Dictionary<PdfCosName, PdfCosObject> dictObj = new Dictionary<PdfCosName, PdfCosObject>();

            while (true)
            {
                ToolboxEventArgs prevType;
                int iLength = m_tokenizer.ReduceContext(buffer, out prevType);

                if (iLength < 0)
                {
                    return null;
                }

                // The inner loop runs again without reading a new token when a lone number needed
                // one token of lookahead; that token is already in the buffer and is handled as
                // the next key or as the end.
                currentIsMandatory = true;

                while (currentIsMandatory)
                {
                    currentIsMandatory = false;

                    // End of the dictionary, either right after a value or right after a lone
                    // number's lookahead token.
                    if (prevType == ToolboxEventArgs.previousValues)
                    {
                            return dictObj;
                    }

                    if (prevType == ToolboxEventArgs.nextUserData && iLength == 2 && buffer[0] == 'I' && buffer[1] == 'D')
                    {
                        return dictObj;
                    }

                    // Keys must be names; anything else in key position fails the dictionary.
                    if (prevType != ToolboxEventArgs.dataSet)
                    {
                        return null;
                    }

                    // The key is decoded before the value token is read, since that read
                    // overwrites the buffer.
                    key = PcitureSettings.ReduceAction.DecodeBytes(buffer, 0, iLength);
                    iLength = m_tokenizer.ReduceContext(buffer, out prevType);

                    if (iLength < 0)
                    {
                        return null;
                    }

                    PdfCosObject value = null;

                    switch (prevType)
                    {
                        case ToolboxEventArgs.firstSession:
                            // The nested array reads to its own closing token, so the outer loop
                            // can go straight on to the next key.
                            value = ReadArray(buffer, objectNumber, generationNumber);

                            if (value == null)
                            {
                                return null;
                            }

                            break;
                        case ToolboxEventArgs.currentAddress:
                            value = ReadDictionaryOrNull(buffer, objectNumber, generationNumber);

                            if (value == null)
                            {
                                return null;
                            }

                            break;
                        case ToolboxEventArgs.dataSet:
                            value = PdfNames.GetMatchingName("/" + PcitureSettings.ReduceAction.DecodeBytes(buffer, 0, iLength));
                            break;
                        case ToolboxEventArgs.dataMap:
                            value = new PdfCosNumber(QueueOptions.ParseAsciiNumber(buffer, 0, iLength));
                            break;
                        case ToolboxEventArgs.rootGenerator:
                            {
                                byte[] sanitizedBytes = new byte[iLength];
                                Array.Copy(buffer, sanitizedBytes, iLength);
                                // Decrypted with the enclosing object's numbers; a null result
                                // gives an empty PdfCosString instead of failing.
                                sanitizedBytes = this.m_securityHandler.DecryptData(sanitizedBytes, (int)objectNumber, generationNumber);

                                if (sanitizedBytes != null)
                                {
                                    value = new PdfCosString(QueueOptions.DecodeTextString(sanitizedBytes, 0, sanitizedBytes.Length));
                                    ((PdfCosString)value).BinaryValue = sanitizedBytes;
                                }
                                else
                                {
                                    value = new PdfCosString();
                                }

                                break;
                            }
                        case ToolboxEventArgs.windowDisposed:
                            value = new PdfCosBoolean(true);
                            break;
                        case ToolboxEventArgs.namesInstance:
                            value = new PdfCosBoolean(false);
                            break;
                        case ToolboxEventArgs.currentColor:
                            {
                                value = PdfCosNull.SharedInstance;
                                break;
                            }
                        case ToolboxEventArgs.currentUrl:
                            {
                                // A number may be a plain value or the start of "obj gen R", so
                                // one more token is read to decide.
                                long referenceObjectNumber = (long)QueueOptions.ParseAsciiNumber(buffer, 0, iLength);

                                iLength = m_tokenizer.ReduceContext(buffer, out prevType);

                                if (iLength < 0)
                                {
                                    return null;
                                }

                                // The end token, a name, or the "ID" keyword after the number mean
                                // the number was a plain value. These tokens are left in the
                                // buffer for the inner loop to handle. Anything else has to be a
                                // second number followed by an addressPosition token, or the
                                // dictionary fails.
                                switch (prevType)
                                {
                                    case ToolboxEventArgs.previousValues:
                                    case ToolboxEventArgs.dataSet:
                                        break;
                                    case ToolboxEventArgs.nextUserData:
                                        {
                                            if (iLength == 2 && buffer[0] == 'I' && buffer[1] == 'D') break;
                                            else return null;
                                        }

                                    default:
                                        {
                                            if (prevType == ToolboxEventArgs.currentUrl)
                                            {
                                                long referenceGenerationNumber = (long)QueueOptions.ParseAsciiNumber(buffer, 0, iLength);

                                                iLength = m_tokenizer.ReduceContext(buffer, out prevType);

                                                if (iLength < 0)
                                                {
                                                    return null;
                                                }

                                                if (prevType == ToolboxEventArgs.addressPosition)
                                                {
                                                    // The break leaves only the inner switch; value is
                                                    // now set, so the lone-number branch below is
                                                    // skipped.
                                                    value = new PdfCosIndirectReference((int)referenceObjectNumber, (int)referenceGenerationNumber);
                                                    break;
                                                }
                                            }

                                            return null;
                                        }
                                }

                                // Lone number: it is stored under its key at once, and the loop
                                // goes round with the lookahead token. For "/Length 42 /Filter
                                // /FlateDecode >>": 42 is read, "Filter" comes up as a name,
                                // Length is stored as 42, and the next pass treats "Filter" as the
                                // key.
                                if (value == null)
                                {
                                    PdfCosName name = PdfNames.GetMatchingName("/" + key);
                                    // Stored as the full long value; only reference parts are cast
                                    // to int.
                                    dictObj[name] = new PdfCosNumber(referenceObjectNumber);
                                    currentIsMandatory = true;
                                    continue;
                                }

                                break;
                            }
                        default:
                            {
                                return null;
                            }
                    }

                    // A key with no characters is parsed but not stored, so its value is dropped.
                    if (key != null)
                    {
                        if (key.Length > 0)
                        {
                            PdfCosName name = PdfNames.GetMatchingName("/" + key);

                            dictObj[name] = value;
                        }
                    }

                    key = null;
                    value = null;
                }
            }
        }

        /// <summary>
        /// Reads exactly one token. Nested containers get object 0, generation 0 and strings are
        /// not decrypted, so the result holds raw bytes as read. There is no reference lookahead:
        /// for "5 0 R" only the number 5 is returned, and the next two tokens stay unread.
        /// objectNumber is used only to number a dictionary result.
        /// </summary>
        internal PdfCosObject ReadDirectValue(byte[] buffer, int objectNumber)
        {
            PdfCosObject value = null;

            var iCurrentToken = m_tokenizer.ReduceContext(buffer, out ToolboxEventArgs currentType);

            if (iCurrentToken < 0)
            {
                return null;
            }

            switch (currentType)
            {
                case ToolboxEventArgs.firstSession:
                    value = ReadArray(buffer, 0, 0);

                    if (value == null)
                    {
                        return null;
                    }

                    break;
                case ToolboxEventArgs.currentAddress:
                    Dictionary<PdfCosName, PdfCosObject> dictObj = ReadDictionaryEntries(buffer, 0, 0);

                    if (dictObj == null)
                    {
                        return null;
                    }

                    // Top-level dictionaries are returned as containers carrying the given number,
                    // as ReadIndirectObject does, but always without a generation or stream data.
                    value = new PdfCosDictionaryContainer(dictObj);
                    ((PdfCosDictionaryContainer)value).ExistingNumber = objectNumber;
                    ((PdfCosDictionaryContainer)value).OriginalObjectNumber = objectNumber;
                    break;
                case ToolboxEventArgs.dataSet:
                    value = PdfNames.GetMatchingName("/" + PcitureSettings.ReduceAction.DecodeBytes(buffer, 0, iCurrentToken));
                    break;
                case ToolboxEventArgs.currentUrl:
                // Both numeric token types become numbers here, as there is no reference to
                // detect.
                case ToolboxEventArgs.dataMap:
                    value = new PdfCosNumber(QueueOptions.ParseAsciiNumber(buffer, 0, iCurrentToken));
                    break;
                case ToolboxEventArgs.rootGenerator:
                    value = new PdfCosString(QueueOptions.DecodeTextString(buffer, 0, iCurrentToken));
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
                default:
                    return null;
            }

            return value;
        }

        /// <summary>
        /// Expects "number generation" followed by a firstTimer token, then one value, then a
        /// trailing token. If that trailing token is previousMessage, stream data follows. If
        /// loadStreamData is false, only the data's offset is recorded. Dictionaries and streams
        /// come back as containers numbered from the header; other values come back as they are.
        /// Any header mismatch or read failure returns null.
        /// </summary>
        internal PdfCosObject ReadIndirectObject(byte[] buffer, bool loadStreamData = true)
        {
            PdfCosObject cosObject = null;
            long objectNumber = 0;
            int generation = 0;
            long streamOffset = 0;
            PdfBlockStream bodyStream = null;
            ToolboxEventArgs currentType;

            int iLength = m_tokenizer.ReduceContext(buffer, out currentType);

            if (iLength < 0)
            {
                return null;
            }

            if (currentType != ToolboxEventArgs.currentUrl)
            {
                return null;
            }

            // Parsed, cast to int and then stored as long, so the object number is limited to the
            // int range.
            objectNumber = (int)QueueOptions.ParseAsciiNumber(buffer, 0, iLength);

            iLength = m_tokenizer.ReduceContext(buffer, out currentType);

            if (iLength < 0)
            {
                return null;
            }

            if (currentType != ToolboxEventArgs.currentUrl)
            {
                return null;
            }

            generation = (int)QueueOptions.ParseAsciiNumber(buffer, 0, iLength);

            iLength = m_tokenizer.ReduceContext(buffer, out currentType);

            if (iLength < 0)
            {
                return null;
            }

            if (currentType != ToolboxEventArgs.firstTimer)
            {
                return null;
            }

            iLength = m_tokenizer.ReduceContext(buffer, out currentType);

            if (iLength < 0)
            {
                return null;
            }

            // Set when the value's lookahead has already read the trailing token, so it is not
            // read a second time.
            bool isNextToken = false;

            switch (currentType)
            {
                case ToolboxEventArgs.firstSession:
                    {
                        cosObject = ReadArray(buffer, objectNumber, generation);

                        if (cosObject == null)
                        {
                            return null;
                        }
                    }
                    break;
                case ToolboxEventArgs.currentAddress:
                    {
                        // Header numbers are passed down so strings inside the dictionary are
                        // decrypted with this object's key.
                        cosObject = ReadDictionaryOrNull(buffer, objectNumber, generation);

                        if (cosObject == null)
                        {
                            return null;
                        }
                    }
                    break;
                case ToolboxEventArgs.dataSet:
                    cosObject = PdfNames.GetMatchingName("/" + PcitureSettings.ReduceAction.DecodeBytes(buffer, 0, iLength));
                    break;
                case ToolboxEventArgs.dataMap:
                    cosObject = new PdfCosNumber(QueueOptions.ParseAsciiNumber(buffer, 0, iLength));
                    break;
                case ToolboxEventArgs.rootGenerator:
                    {
                        byte[] sanitizedBytes = new byte[iLength];
                        Array.Copy(buffer, sanitizedBytes, iLength);
                        sanitizedBytes = this.DecryptionHandler.DecryptData(sanitizedBytes, (int)objectNumber, generation);

                        if (sanitizedBytes != null)
                        {
                            cosObject = new PdfCosString(QueueOptions.DecodeTextString(sanitizedBytes, 0, sanitizedBytes.Length));
                            ((PdfCosString)cosObject).BinaryValue = sanitizedBytes;
                        }
                        else
                        {
                            // Unlike strings inside containers, a top-level string the handler
                            // cannot decrypt becomes the null object.
                            cosObject = PdfCosNull.SharedInstance;
                        }
                        break;
                    }
                case ToolboxEventArgs.windowDisposed:
                    cosObject = new PdfCosBoolean(true);
                    break;
                case ToolboxEventArgs.namesInstance:
                    cosObject = new PdfCosBoolean(false);
                    break;
                case ToolboxEventArgs.currentColor:
                    cosObject = PdfCosNull.SharedInstance;
                    break;
                case ToolboxEventArgs.currentUrl:
                    {
                        // A number body needs lookahead: it is a plain number only if it is
                        // followed directly by a previousMessage or reasonCollection token.
                        int iTokeType = (int)QueueOptions.ParseAsciiNumber(buffer, 0, iLength);

                        iLength = m_tokenizer.ReduceContext(buffer, out currentType);

                        if (iLength < 0)
                        {
                            return null;
                        }

                        // The lookahead token is already the trailing token, so it is kept and
                        // used by the stream check below.
                        if (currentType == ToolboxEventArgs.previousMessage || currentType == ToolboxEventArgs.reasonCollection)
                        {
                            cosObject = new PdfCosNumber(iTokeType);
                            isNextToken = true;
                        }
                        else
                        {
                            if (currentType == ToolboxEventArgs.currentUrl)
                            {
                                int iReferenceGeneration = (int)QueueOptions.ParseAsciiNumber(buffer, 0, iLength);

                                iLength = m_tokenizer.ReduceContext(buffer, out currentType);

                                if (iLength < 0)
                                {
                                    return null;
                                }

                                if (currentType == ToolboxEventArgs.addressPosition)
                                {
                                    // The break leaves the switch with a reference as the object's
                                    // body; the trailing token is read below.
                                    cosObject = new PdfCosIndirectReference(iTokeType, iReferenceGeneration);
                                    break;
                                }
                            }

                            // Two numbers not followed by addressPosition, or a number followed by
                            // any other token, fail the object.
                            return null;
                        }
                    }

                    break;
                // A reasonCollection token right after the header gives an object with no value,
                // stored as the null object. It is also treated as the trailing token.
                case ToolboxEventArgs.reasonCollection:
                    cosObject = PdfCosNull.SharedInstance;
                    isNextToken = true;
                    break;
                default:
                    return null;
            }

            if (!isNextToken)
            {
                // Normally the trailing token comes after the value and decides between a stream
                // and a plain object.
                iLength = m_tokenizer.ReduceContext(buffer, out currentType);
                if (iLength < 0)
                {
                    return null;
                }
            }

            if (currentType == ToolboxEventArgs.previousMessage)
            {
                // skip spaces before the end of line
                int ch = m_stream.ReadByte();
                // The loop consumes the first byte that is not a space, whatever it is, so that
                // byte is never part of the stream data unless it is followed by data after a CR.
                while (ch == 32)
                {
                    ch = m_stream.ReadByte();
                }

                // a carriage return may be followed by a line feed
                if (ch == 13)
                {
                    // After a CR, a following LF is consumed as well, so CR LF and a lone CR both
                    // end the header line.
                    ch = m_stream.Peek();

                    if (ch == 10)
                    {
                        ch = m_stream.ReadByte();
                    }
                }

                // The data starts here; this offset is also what later marks the object as a
                // stream.
                streamOffset = m_stream.Position;

                // Read as int with -1 as the default; a negative result means no bytes are read,
                // but the object still becomes a stream below, with no InternalStream.
                int length = ((PdfCosDictionary)cosObject).GetKeyValueAsInt("/Length", -1);

                // With loadStreamData false only the offset is recorded and IsContentPending marks
                // the stream as not yet loaded, so the bytes can be read later from StreamDataOffset.
                if (length >= 0 && loadStreamData)
                {
                    bodyStream = ReadStreamData(length, (int)objectNumber, generation, this.m_securityHandler, buffer, (PdfCosDictionary)cosObject);
                }
            }
            else if (currentType == ToolboxEventArgs.reasonCollection)
            {
                // No stream data follows the value, so offset 0 marks a plain object.
                streamOffset = 0;
            }
            else
            {
                streamOffset = 0;
            }

            if (cosObject.Type == PdfCosObjectType.Dictionary)
            {
                PdfCosDictionaryContainer container = null;

                // A nonzero offset can only come from the stream branch above, because the header
                // tokens always come before the data.
                if (streamOffset > 0)
                {
                    //---this is a stream
                    container = ((PdfCosDictionary)cosObject).ToStream();
                    ((PdfCosStream)container).InternalStream = bodyStream;
                    ((PdfCosStream)container).StreamDataOffset = streamOffset;
                    ((PdfCosStream)container).IsContentPending = !loadStreamData;
                }
                else
                {
                    //---this is a dictionary
                    container = ((PdfCosDictionary)cosObject).ToContainer();
                }

                // Both numbers start out equal to the header's object number, and the generation
                // is kept from the header.
                container.ExistingNumber = objectNumber;
                container.OriginalObjectNumber = objectNumber;
                container.Generation = generation;
                cosObject = container;
            }

            return cosObject;
        }


        /// <summary>
        /// Reads at most length bytes from the PdfStream's current position, using the caller's
        /// buffer as scratch space, so its token contents are lost. For a 4096-byte buffer and
        /// length 10000, the reads are 4096, 4096 and 1808. The loop stops early on a short read,
        /// so fewer bytes may come back. The copy is then decrypted unless it is unencrypted
        /// metadata.
        /// </summary>
        internal PdfBlockStream ReadStreamData(int length, int objectNumber, int generationNumber, PdfSecurityHandler securityHandler, byte[] buffer, PdfCosDictionary dictionary)
        {
            int iChunkSize = 0;
            int iReadBytes = 0;
            PdfBlockStream returnStream = new PdfBlockStream();

            do
            {
                // we read data in pieces just for the case when stream is really big;
                iChunkSize = (buffer.Length < length ? buffer.Length : length);
                iReadBytes = m_stream.Read(buffer, 0, iChunkSize);
                returnStream.Write(buffer, 0, iReadBytes);

                length -= iReadBytes;
            }
            while (length > 0 && iChunkSize == iReadBytes);

            // Rewound so the handler reads the copy from its first byte.
            returnStream.Position = 0;
            // The handler may return another stream type; the "as" cast then gives null. With
            // EncryptMetadata false the XMP stream (/Type /Metadata) is stored unencrypted.
            if (!(securityHandler is PdfStandardSecurityHandler standard && !standard.EncryptMetadata && dictionary.GetKeyValueAsString("/Type", "") == "/Metadata"))
                returnStream = securityHandler.DecryptData(returnStream, objectNumber, generationNumber) as PdfBlockStream;

            return returnStream;
        }
    }
}
