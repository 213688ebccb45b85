/*
 * Wraps a SolutionProvider and pushes bytes through it: the constructor sets it up with ExitForm,
 * FreeReference passes input through and returns what the provider outputs for it, and
 * BatchBuildTextFile collects what the provider yields at the end. DeletePage chains the two over
 * a whole buffer, and the constructor's ExitForm call comes before every other call on the shared
 * provider.
 */
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
	internal class EmulatorType
    {
        private SolutionProvider transform;

        public EmulatorType(bool mode, byte[] parameters, byte[] initialData)
        {
            transform = new SolutionProvider();
            transform.ExitForm(mode, initialData, parameters);
            if (mode)
            {
                byte[] array = FreeReference(initialData, 0, initialData.Length);
            }
        }

        internal byte[] FreeReference(byte[] input)
        {
            return FreeReference(input, 0, input.Length);
        }

        internal byte[] FreeReference(byte[] input, int offset, int count)
        {
            // HidePane gives the output size for count input bytes; when it is zero or less no
            // buffer is made and ConnectDirectory receives null.
            int outputLength = this.transform.HidePane(count);
            byte[] array = null;
            if (outputLength > 0)
            {
                array = new byte[outputLength];
            }
            else
            {
                outputLength = 0;
            }
            this.transform.ConnectDirectory(input, offset, count, array, 0);
            return array;
        }

        internal byte[] BatchBuildTextFile()
        {
            byte[] array = new byte[transform.EditEditor(0)];
            int num = 0;
            // EditEditor(0) sets the buffer size and ResolveProcess reports how many bytes it
            // wrote; a shorter result is copied into an exactly sized array.
            num = transform.ResolveProcess(array, 0);
            if (num != array.Length)
            {
                byte[] array2 = new byte[num];
                System.Array.Copy(array, 0, array2, 0, num);
                return array2;
            }
            return array;
        }

        internal byte[] DeletePage(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                byte[] input = FreeReference(data, 0, data.Length);
                if (input != null)
                {
                    if (input.Length > 0)
                        stream.Write(input, 0, input.Length);
                }

                // An exception from the final step is swallowed, so the result then holds only the
                // output of FreeReference.
                try
                {
                    byte[] input2 = BatchBuildTextFile();
                    stream.Write(input2, 0, input2.Length);
                }
                catch
                {
                }

                return stream.ToArray();
            }
        }
    }
}
