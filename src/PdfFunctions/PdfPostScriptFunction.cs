/*
 * Evaluates a PDF type 4 function, whose stream holds a small PostScript-style calculator program.
 * The program is tokenized once into a flat list of Instruction entries. Each conditional's
 * procedures are laid out inline after four reserved slots that hold the operator and its jump
 * indexes. The list is cached until PostScript is replaced. Calculate clamps the inputs to Domain,
 * pushes them on an OperandStack, runs the list from index 0, then pops the outputs and clamps
 * them to Range. Numbers and booleans share one stack of doubles, and a parallel type tag tells
 * them apart for and, or, xor and not.
 */
namespace Mivoza.Pdf.PdfFunctions
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using Core.Cos;
    using System;
    using Core;
    using NetStandard;

    public class PdfPostScriptFunction : PdfFunction
    {
        /// <summary>
        /// Used when reading a function from an existing dictionary, which must be a PdfCosStream
        /// because ParseProgram casts it. The program is parsed at once.
        /// </summary>
        internal PdfPostScriptFunction(PdfCosDictionary cosFunction)
            : base(cosFunction)
        {
            ParseProgram();
        }

        /// <summary>
        /// Creates an empty stream-backed function marked as FunctionType 4. Its instruction list
        /// is built on the first Calculate.
        /// </summary>
        public PdfPostScriptFunction()
            : base(new PdfCosStream())
        {
            FunctionCosDictionary[PdfNames.FunctionType] = new PdfCosNumber(4.0);
        }

        /// <summary>
        /// Assigning through PostScript also clears any cached instruction list.
        /// </summary>
        public PdfPostScriptFunction(byte[] postScript)
            : this()
        {
            PostScript = postScript;
            FunctionCosDictionary[PdfNames.FunctionType] = new PdfCosNumber(4.0);
        }

        /// <summary>
        /// Both accessors cast FunctionCosDictionary to PdfCosStream. The getter returns Stream,
        /// while ParseProgram reads DecodedStream.
        /// </summary>
        public byte[] PostScript
        {
            get
            {
                return ((PdfCosStream)FunctionCosDictionary).Stream;
            }

            set
            {
                // A null program is rejected before the stream is changed.
                if (value == null)
                {
                    throw new ArgumentNullException("Stream", "Stream cannot be null.");
                }

                ((PdfCosStream)FunctionCosDictionary).Stream = value;
                // The program is parsed again on the next evaluation.
                commandTypeArray = null;
            }
        }

        /// <summary>
        /// Number entries are pushed, and Operator entries run the commandArray name at their
        /// Value. Address entries hold an instruction index for if and ifelse. None marks a
        /// reserved slot that stays unused. Execute skips None and Address entries when it walks
        /// the list in order.
        /// </summary>
        private enum InstructionType
        {
            None = 0,
            Number = 1,
            Operator = 2,
            Address = 3
        }

        /// <summary>
        /// Value holds a number, a commandArray index or an instruction index, depending on the
        /// type. The parameterless constructor makes a None entry that ParseProcedure may fill in
        /// later.
        /// </summary>
        private class Instruction
        {
            private InstructionType type;
            private double value;

            internal Instruction()
            {
            }

            internal Instruction(InstructionType type, double value)
            {
                this.type = type;
                this.value = value;
            }

            internal InstructionType Name
            {
                get
                {
                    return type;
                }

                set
                {
                    type = value;
                }
            }

            internal double Value
            {
                get
                {
                    return value;
                }

                set
                {
                    this.value = value;
                }
            }

            /// <summary>
            /// Gives the type name and value, for example Operator:1 for add.
            /// </summary>
            public virtual string GetString()
            {
                return String.Format("{0}:{1}", type, value);
            }
        }

        /// <summary>
        /// A stack of doubles with a parallel tag list: 1 marks a number and 0 marks a boolean,
        /// which is stored as 1 or 0. endIndex always equals both list counts. Underflow never
        /// throws: Pop gives 0, PopBoolean gives false, and Duplicate and Exchange do nothing.
        /// Index and Copy still consume their count argument.
        /// </summary>
        private class OperandStack
        {
            private List<double> dataArray;
            private List<byte> valueTypes;
            private int endIndex;

            internal OperandStack()
            {
                dataArray = new List<double>();
                valueTypes = new List<byte>();
                endIndex = 0;
            }

            internal void Push(double value)
            {
                dataArray.Add(value);
                valueTypes.Add(1);
                endIndex++;
            }

            internal void Push(bool value)
            {
                dataArray.Add(value ? 1 : 0);
                valueTypes.Add(0);
                endIndex++;
            }

            internal double Pop()
            {
                if (endIndex <= 0)
                {
                    return 0;
                }

                double value = dataArray[endIndex - 1];
                dataArray.RemoveAt(endIndex - 1);
                valueTypes.RemoveAt(endIndex - 1);
                endIndex--;

                return value;
            }

            internal void Duplicate()
            {
                if (endIndex <= 0)
                {
                    return;
                }

                dataArray.Add(dataArray[endIndex - 1]);
                valueTypes.Add(valueTypes[endIndex - 1]);
                endIndex++;
            }

            internal void Exchange()
            {
                if (endIndex <= 1)
                {
                    return;
                }

                double val = dataArray[endIndex - 1];
                double val2 = dataArray[endIndex - 2];
                dataArray[endIndex - 1] = val2;
                dataArray[endIndex - 2] = val;
                byte val3 = valueTypes[endIndex - 1];
                byte val4 = valueTypes[endIndex - 2];
                valueTypes[endIndex - 1] = val4;
                valueTypes[endIndex - 2] = val3;
            }

            /// <summary>
            /// Pops n and pushes a copy of the entry n places below the top, where 0 means the top.
            /// With a b c on the stack, 1 index pushes b. An out-of-range n is consumed and nothing
            /// is pushed.
            /// </summary>
            internal void Index()
            {
                int index = (int)Pop();

                if (index < 0 || index >= endIndex)
                {
                    return;
                }

                dataArray.Add(dataArray[endIndex - index - 1]);
                valueTypes.Add(valueTypes[endIndex - index - 1]);
                endIndex++;
            }

            /// <summary>
            /// Pops n and pushes copies of the top n entries in their order, so a b c with 2 copy
            /// becomes a b c b c. A count of zero, or more than the stack holds, pushes nothing.
            /// </summary>
            internal void Copy()
            {
                int count = (int)Pop();

                if (count <= 0 || count > endIndex)
                {
                    return;
                }

                int num = dataArray.Count - count;

                for (int i = 0; i < count; i++)
                {
                    dataArray.Add(dataArray[num + i]);
                    valueTypes.Add(valueTypes[num + i]);
                    endIndex++;
                }
            }

            /// <summary>
            /// Any positive value counts as true, so a popped -1 gives false.
            /// </summary>
            internal bool PopBoolean()
            {
                if (endIndex <= 0)
                {
                    return false;
                }

                double num = dataArray[endIndex - 1];
                dataArray.RemoveAt(endIndex - 1);
                valueTypes.RemoveAt(endIndex - 1);
                endIndex--;

                return num > 0.0;
            }

            /// <summary>
            /// Only the top entry's tag is checked. The and, or, xor and not operators use it to
            /// choose logical or bitwise behavior.
            /// </summary>
            internal bool IsBoolean
            {
                get
                {
                    if (endIndex <= 0)
                    {
                        return false;
                    }

                    return valueTypes[endIndex - 1] == 0;
                }
            }

            /// <summary>
            /// Rotates the top count entries by shift places, one step at a time. A count larger
            /// than the stack is clamped to the stack size. A negative shift becomes count minus
            /// its remainder. So a b c with 3 -1 roll gives shift 2 and ends as b c a, while 3 1
            /// roll gives c a b.
            /// </summary>
            internal void Roll(int count, int shift)
            {
                if (count <= 0)
                {
                    return;
                }

                if (count > dataArray.Count)
                {
                    count = dataArray.Count;
                }

                // Reached when the stack is empty after clamping.
                if (count == 0)
                {
                    return;
                }

                if (shift >= 0)
                {
                    shift %= count;
                }
                else
                {
                    shift = (0 - shift) % count;

                    if (shift != 0)
                    {
                        shift = count - shift;
                    }
                }

                for (int i = 0; i < shift; i++)
                {
                    // Each pass moves the top entry to the bottom of the rolled window and slides
                    // the others up by one.
                    double topValue = dataArray[endIndex - 1];
                    byte topType = valueTypes[endIndex - 1];

                    for (int j = endIndex - 1; j > endIndex - count; j--)
                    {
                        dataArray[j] = dataArray[j - 1];
                        valueTypes[j] = valueTypes[j - 1];
                    }

                    dataArray[endIndex - count] = topValue;
                    valueTypes[endIndex - count] = topType;
                }
            }
        }

        /// <summary>
        /// Operator instructions store a position in this array, and Execute maps that position
        /// back to the name, so the names themselves drive dispatch. The entries if, ifelse and
        /// return are included.
        /// </summary>
        private static string[] commandArray = new string[]{"abs", "add", "and", "atan", "bitshift", "ceiling", "copy", "cos", "cvi", "cvr", "div", "dup", "eq", "exch", "exp", "false", "floor", "ge", "gt", "idiv", "index", "le", "ln", "log", "lt", "mod", "mul", "ne", "neg", "not", "or", "pop", "roll", "round", "sin", "sqrt", "sub", "true", "truncate", "xor", "if", "ifelse", "return" };
        /// <summary>
        /// Null until parsed. The PostScript setter sets it back to null, so the next Calculate
        /// parses the new program.
        /// </summary>
        private List<Instruction> commandTypeArray;

        /// <summary>
        /// The result of ParseProcedure is not used, so any instructions added before parsing stops
        /// stay in the list and are what Calculate runs. Each token's bytes are read into the
        /// 64-byte buffer.
        /// </summary>
        internal void ParseProgram()
        {
            if (commandTypeArray == null)
            {
                commandTypeArray = new List<Instruction>();
                byte[] buffer = new byte[64];
                StubInvoker read = new StubInvoker(((PdfCosStream)FunctionCosDictionary).DecodedStream);
                ParseProcedure(read, buffer);
            }
        }

        /// <summary>
        /// Reads tokens with ReduceContext, whose returned count is used as the token length; a
        /// negative count ends the read. Instructions are appended until a syncObjectCount code
        /// closes the procedure and returns true. An unexpected code, an unknown name or a failed
        /// read stops it and returns false. Conditionals recurse into this method for each of their
        /// procedures.
        /// </summary>
        private bool ParseProcedure(StubInvoker imageReader, byte[] buffer)
        {
            bool res = true;
            int result = 0;
            ToolboxEventArgs code = ToolboxEventArgs.currentColor;
            Instruction value = null;
            // pass is the first of the four reserved slots and loops is the start of the first
            // procedure. loopCount is the start of a second procedure, or -1 when there is none.
            int pass = -1;
            int loops = -1;
            int loopCount = -1;

            while (res)
            {
                result = imageReader.ReduceContext(buffer, out code);

                if (result < 0)
                {
                    res = false;
                    break;
                }

                switch (code)
                {
                    // An addressToken code ends the parse as a failure.
                    case ToolboxEventArgs.addressToken:
                        res = false;
                        break;

                    // Both of these codes are read as a number from the token's bytes.
                    case ToolboxEventArgs.currentUrl:
                    case ToolboxEventArgs.dataMap:
                        double arg = QueueOptions.ParseAsciiNumber(buffer, 0, result);
                        value = new Instruction(InstructionType.Number, arg);
                        commandTypeArray.Add(value);
                        break;

                    // Four slots are reserved for the operator and three addresses, and the first
                    // procedure is parsed right after them. The next token decides the shape:
                    // another optionsHandle code means a second procedure follows, and after that
                    // the operator name must come. With pass at 5, the first procedure starts at
                    // 9.
                    case ToolboxEventArgs.optionsHandle:
                        pass = commandTypeArray.Count;
                        loopCount = -1;
                        commandTypeArray.Add(new Instruction());
                        commandTypeArray.Add(new Instruction());
                        commandTypeArray.Add(new Instruction());
                        commandTypeArray.Add(new Instruction());
                        loops = commandTypeArray.Count;
                        res = ParseProcedure(imageReader, buffer);

                        if (res == false)
                        {
                            break;
                        }

                        result = imageReader.ReduceContext(buffer, out code);

                        if (result < 0)
                        {
                            res = false;
                            break;
                        }

                        if (code == ToolboxEventArgs.optionsHandle)
                        {
                            loopCount = commandTypeArray.Count;
                            res = ParseProcedure(imageReader, buffer);

                            if (res == false)
                            {
                                break;
                            }

                            result = imageReader.ReduceContext(buffer, out code);

                            if (result < 0)
                            {
                                res = false;
                                break;
                            }
                        }

                        if (code == ToolboxEventArgs.nextUserData)
                        {
                            string txt = PcitureSettings.ReduceAction.DecodeBytes(buffer, 0, result);

                            // if accepts only one procedure. Slot pass holds the operator, pass+2
                            // the body start, and pass+3 the index just after the body's return.
                            // Slot pass+1 stays a None entry.
                            if (txt == "if")
                            {
                                if (loopCount >= 0)
                                {
                                    res = false;
                                }
                                else
                                {
                                    commandTypeArray[pass].Name = InstructionType.Operator;
                                    commandTypeArray[pass].Value = Array.IndexOf<string>(commandArray, "if");
                                    commandTypeArray[pass + 2].Name = InstructionType.Address;
                                    commandTypeArray[pass + 2].Value = loops;
                                    commandTypeArray[pass + 3].Name = InstructionType.Address;
                                    commandTypeArray[pass + 3].Value = commandTypeArray.Count;
                                }
                            }
                            else if (txt == "ifelse")
                            {
                                // ifelse needs two procedures. pass+2 points to the first, which
                                // runs when the test is true, and pass+1 points to the second,
                                // which runs when it is false.
                                if (loopCount < 0)
                                {
                                    res = false;
                                }
                                else
                                {
                                    commandTypeArray[pass].Name = InstructionType.Operator;
                                    commandTypeArray[pass].Value = Array.IndexOf<string>(commandArray, "ifelse");
                                    commandTypeArray[pass + 1].Name = InstructionType.Address;
                                    commandTypeArray[pass + 1].Value = loopCount;
                                    commandTypeArray[pass + 2].Name = InstructionType.Address;
                                    commandTypeArray[pass + 2].Value = loops;
                                    commandTypeArray[pass + 3].Name = InstructionType.Address;
                                    commandTypeArray[pass + 3].Value = commandTypeArray.Count;
                                }
                            }
                            else
                            {
                                res = false;
                            }
                        }
                        else
                        {
                            res = false;
                        }

                        break;

                    case ToolboxEventArgs.nextUserData:
                        {
                            string strCommand = PcitureSettings.ReduceAction.DecodeBytes(buffer, 0, result);
                            // Any name not in commandArray stops the parse with false.
                            int command = Array.IndexOf<string>(commandArray, strCommand);

                            if (command < 0)
                            {
                                res = false;
                            }
                            else
                            {
                                value = new Instruction(InstructionType.Operator, command);
                                commandTypeArray.Add(value);
                            }
                        }

                        break;

                    // Closes the current procedure with a return instruction, which will stop the
                    // Execute call running that body, and hands control back to the caller.
                    case ToolboxEventArgs.syncObjectCount:
                        value = new Instruction();
                        value.Name = InstructionType.Operator;
                        value.Value = Array.IndexOf<string>(commandArray, "return");
                        commandTypeArray.Add(value);
                        return true;

                    default:
                        res = false;
                        break;
                }
            }

            return res;
        }

        /// <summary>
        /// Runs instructions from iPtr until a return operator or the end of the list. A
        /// conditional's body runs in a recursive call that stops at its own return. The loop then
        /// jumps to the index stored in slot i+3, so the body is not walked a second time. Trace:
        /// with 0.7 on the stack, 0.5 gt leaves true, and if then runs the body at the index in
        /// slot i+2.
        /// </summary>
        private void Execute(OperandStack stack, int iPtr)
        {
            int numerator = 0;
            int denominator = 0;
            double num = 0;
            double den = 0;
            bool expression = true;
            bool expression2 = true;

            for (int i = iPtr; i < commandTypeArray.Count; i++)
            {
                // None and Address entries match no case and are passed over.
                InstructionType xElementType = commandTypeArray[i].Name;
                switch (xElementType)
                {
                    case InstructionType.Number:

                        stack.Push(commandTypeArray[i].Value);
                        break;

                    case InstructionType.Operator:

                        string strCommand = commandArray[(int)commandTypeArray[i].Value];

                        switch (strCommand)
                        {
                            case "abs":
                                stack.Push(Math.Abs(stack.Pop()));
                                break;
                            case "add":
                                num = stack.Pop();
                                den = stack.Pop();
                                stack.Push(den + num);
                                break;
                            case "and":
                                // The top entry's tag chooses logical and for booleans, or bitwise
                                // and on truncated integers for numbers. Only the top is checked,
                                // so the second operand's tag is not tested.
                                if (stack.IsBoolean)
                                {
                                    expression = stack.PopBoolean();
                                    expression2 = stack.PopBoolean();
                                    stack.Push(expression && expression2);
                                }
                                else
                                {
                                    numerator = (int)stack.Pop();
                                    denominator = (int)stack.Pop();
                                    stack.Push(numerator & denominator);
                                }

                                break;
                            case "atan":
                                {
                                    den = stack.Pop();
                                    num = stack.Pop();

                                    // Atan2 takes the first-pushed value as the numerator, and the
                                    // result in degrees is moved into the range 0 to 360. So 1 -1
                                    // atan gives 135, and -1 0 atan gives 270.
                                    double result = Math.Atan2(num, den) * 180 / Math.PI;

                                    if (result < 0.0)
                                    {
                                        result += 360;
                                    }

                                    stack.Push(result);
                                }

                                break;
                            case "bitshift":
                                denominator = (int)stack.Pop();
                                numerator = (int)stack.Pop();

                                // A positive count shifts left. A negative count shifts right
                                // through uint, so zeros come in from the left: 8 -2 bitshift
                                // gives 2, and -8 -1 bitshift gives 2147483644.
                                if (denominator > 0)
                                {
                                    stack.Push(numerator << denominator);
                                }
                                else if (denominator < 0)
                                {
                                    stack.Push((uint)numerator >> -denominator);
                                }
                                else
                                {
                                    stack.Push(numerator);
                                }

                                break;
                            case "ceiling":
                                num = stack.Pop();
                                stack.Push(Math.Ceiling(num));
                                break;
                            case "copy":
                                stack.Copy();
                                break;
                            case "cos":
                                num = stack.Pop();
                                // Angles are in degrees, so 90 cos gives a value near 0 rather
                                // than exactly 0.
                                stack.Push(Math.Cos(num * Math.PI / 180.0));
                                break;
                            case "cvi":
                                // The int cast truncates toward zero, so -2.7 becomes -2. cvr
                                // pushes the value back unchanged.
                                stack.Push((int)stack.Pop());
                                break;
                            case "cvr":
                                stack.Push(stack.Pop());
                                break;
                            case "div":
                                // The top entry is the right operand: 7 2 div pops den 2, then num
                                // 7, and pushes 3.5.
                                den = stack.Pop();
                                num = stack.Pop();
                                stack.Push(num / den);
                                break;
                            case "dup":
                                stack.Duplicate();
                                break;
                            case "eq":
                                den = stack.Pop();
                                num = stack.Pop();
                                // Comparisons push booleans. Values compare as stored doubles, so
                                // true eq 1 gives true.
                                stack.Push(num == den);
                                break;
                            case "exch":
                                stack.Exchange();
                                break;
                            case "exp":
                                den = stack.Pop();
                                num = stack.Pop();
                                stack.Push(Math.Pow(num, den));
                                break;
                            case "false":
                                stack.Push(false);
                                break;
                            case "floor":
                                num = stack.Pop();
                                stack.Push(Math.Floor(num));
                                break;
                            case "ge":
                                den = stack.Pop();
                                num = stack.Pop();
                                stack.Push(num >= den);
                                break;
                            case "gt":
                                den = stack.Pop();
                                num = stack.Pop();
                                stack.Push(num > den);
                                break;
                            case "idiv":
                                // Both operands are truncated to int first. A zero divisor throws
                                // DivideByZeroException, while div yields an infinity or NaN.
                                denominator = (int)stack.Pop();
                                numerator = (int)stack.Pop();
                                stack.Push(numerator / denominator);
                                break;
                            case "index":
                                stack.Index();
                                break;
                            case "le":
                                den = stack.Pop();
                                num = stack.Pop();
                                stack.Push(num <= den);
                                break;
                            case "ln":
                                num = stack.Pop();
                                // Math.Log gives NaN for negatives and negative infinity for 0.
                                stack.Push(Math.Log(num));
                                break;
                            case "log":
                                num = stack.Pop();
                                stack.Push(Math.Log10(num));
                                break;
                            case "lt":
                                den = stack.Pop();
                                num = stack.Pop();
                                stack.Push(num < den);
                                break;
                            case "mod":
                                // The C# remainder keeps the sign of the dividend, so -7 3 mod
                                // gives -1.
                                denominator = (int)stack.Pop();
                                numerator = (int)stack.Pop();
                                stack.Push(numerator % denominator);
                                break;
                            case "mul":
                                den = stack.Pop();
                                num = stack.Pop();
                                stack.Push(num * den);
                                break;
                            case "ne":
                                den = stack.Pop();
                                num = stack.Pop();
                                stack.Push(num != den);
                                break;
                            case "neg":
                                num = stack.Pop();
                                stack.Push(-num);
                                break;
                            case "not":
                                if (stack.IsBoolean)
                                {
                                    expression = stack.PopBoolean();
                                    stack.Push(!expression);
                                }
                                else
                                {
                                    numerator = (int)stack.Pop();
                                    stack.Push(~numerator);
                                }

                                break;
                            case "or":
                                if (stack.IsBoolean)
                                {
                                    expression = stack.PopBoolean();
                                    expression2 = stack.PopBoolean();
                                    stack.Push(expression || expression2);
                                }
                                else
                                {
                                    numerator = (int)stack.Pop();
                                    denominator = (int)stack.Pop();
                                    stack.Push(numerator | denominator);
                                }

                                break;
                            case "pop":
                                stack.Pop();
                                break;
                            case "roll":
                                // The top entry is the shift and the one below it is the count,
                                // matching Roll's parameters.
                                denominator = (int)stack.Pop();
                                numerator = (int)stack.Pop();
                                stack.Roll(numerator, denominator);
                                break;
                            case "round":
                                num = stack.Pop();
                                // Math.Round rounds halves to the nearest even value, so 2.5 gives
                                // 2 and 3.5 gives 4.
                                stack.Push(Math.Round(num));
                                break;
                            case "sin":
                                num = stack.Pop();
                                stack.Push(Math.Sin(num * Math.PI / 180.0));
                                break;
                            case "sqrt":
                                num = stack.Pop();
                                stack.Push(Math.Sqrt(num));
                                break;
                            case "sub":
                                den = stack.Pop();
                                num = stack.Pop();
                                stack.Push(num - den);
                                break;
                            case "true":
                                stack.Push(true);
                                break;
                            case "truncate":
                                num = stack.Pop();
                                stack.Push((int)num);
                                break;
                            case "xor":
                                if (stack.IsBoolean)
                                {
                                    expression = stack.PopBoolean();
                                    expression2 = stack.PopBoolean();
                                    stack.Push(expression ^ expression2);
                                }
                                else
                                {
                                    numerator = (int)stack.Pop();
                                    denominator = (int)stack.Pop();
                                    stack.Push(numerator ^ denominator);
                                }

                                break;
                            case "if":
                                // The test is popped with PopBoolean, so any positive number also
                                // counts as true and an empty stack gives false.
                                expression = stack.PopBoolean();

                                if (expression == true)
                                {
                                    Execute(stack, (int)commandTypeArray[i + 2].Value);
                                }

                                // Minus one because the loop's i++ then lands on the first
                                // instruction after the construct.
                                i = (int)commandTypeArray[i + 3].Value - 1;
                                break;
                            case "ifelse":
                                expression = stack.PopBoolean();

                                if (expression == true)
                                {
                                    Execute(stack, (int)commandTypeArray[i + 2].Value);
                                }
                                else
                                {
                                    // The false case runs the second procedure, whose start is
                                    // stored in slot i+1.
                                    Execute(stack, (int)commandTypeArray[i + 1].Value);
                                }

                                i = (int)commandTypeArray[i + 3].Value - 1;
                                break;
                            // return ends only the current call. In a nested body, it hands back
                            // to the conditional that started it.
                            case "return":
                                return;
                            default:
                                return;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Evaluates the program for one set of inputs. input must hold at least InputCount values.
        /// Domain and Range hold a min and max pair for each input and output.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override double[] Calculate(double[] input)
        {
            // Functions built in code are parsed on their first evaluation.
            ParseProgram();

            OperandStack stack = new OperandStack();
            int numInputs = InputCount;
            int numOutputs = OutputCount;
            double[] outputs = new double[numOutputs];
            double[] domain = Domain;
            double[] range = Range;

            for (int i = 0; i < numInputs; i++)
            {
                double value = input[i];

                // Each input is clamped to its pair: with Domain [0 1], 1.5 is pushed as 1 and
                // -0.2 as 0. Inputs are pushed in order, so the last one ends on top.
                value = value > domain[2 * i + 1] ? domain[2 * i + 1] : (value < domain[2 * i] ? domain[2 * i] : value);

                stack.Push(value);
            }

            Execute(stack, 0);

            // Outputs are popped from the top into the last slot first, so a stack ending x y
            // gives outputs [x, y]. A missing value pops as 0 and is then clamped to its range
            // pair.
            for (int i = numOutputs - 1; i >= 0; i--)
            {
                double value = stack.Pop();

                value = value > range[2 * i + 1] ? range[2 * i + 1] : (value < range[2 * i] ? range[2 * i] : value);

                outputs[i] = value;
            }

            return outputs;
        }
    }
}
