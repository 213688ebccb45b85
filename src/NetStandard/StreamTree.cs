/*
 * Implements a binary arithmetic decoder over a byte array. BatchBuildTextFile primes an
 * ActivatorStack. ViewForm decodes one bit using a state byte owned by the caller, DeletePage
 * renormalizes, and FreeReference reads the next byte. Also holds the data holders used by
 * EditorSite's parser.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
	internal class ActivatorStack
	{
		/// <summary>
		/// currentCancel is the code register and previousManager the interval. activeNode counts
		/// bits left before a byte read. namesInstance buffers a big-endian word whose top byte was
		/// the last byte consumed, outputInstance counts its unread bytes, and keywordsToken is the
		/// next word's offset.
		/// </summary>
		internal uint currentCancel;
		internal int previousManager;
		internal int activeNode;
		internal uint namesInstance;
		internal int outputInstance;
		internal byte[] containerMap;
		internal int keywordsToken;
	}

	internal class StreamTree
	{
		// Per state: Qe value, state transition after MPS, state transition after LPS
		internal static short[] currentCancel = new short[]
		{
			22017, 1, 129, 13313, 3, 7, 6145, 1, 11, 2753, 7, 15, 1313, 1, 25, 545, 35, 36,
			22017, 1, 128, 21505, 15, 9, 18433, 1, 6, 14337, 3, 7, 12289, 1, 27, 9217, 7, 25,
			7169, 1, 24, 5633, 16, 24, 22017, 1, 128, 21505, 31, 1, 20737, 1, 31, 18433, 3, 1,
			14337, 1, 3, 13313, 7, 1, 12289, 1, 7, 10241, 3, 6, 9217, 1, 2, 8705, 15, 2,
			7169, 1, 14, 6145, 3, 14, 5633, 1, 2, 5121, 7, 2, 4609, 1, 6, 4353, 3, 6,
			2753, 1, 2, 2497, 63, 2, 2209, 1, 62, 1313, 3, 62, 1089, 1, 2, 673, 7, 2,
			545, 1, 6, 321, 3, 6, 273, 1, 2, 133, 15, 2, 73, 1, 14, 37, 3, 14,
			21, 1, 2, 9, 7, 2, 5, 1, 6, 1, 0, 6, 22017, 0, 0
		};

		internal static void FreeReference(ActivatorStack context)
		{
			// If the last byte was not 0xFF, the next byte adds eight bits. A new word is loaded
			// when the buffered one runs out, and reads past the end give zero.
			byte current = (byte)((context.namesInstance >> 24) & 0xFF);
			if (current != 0xFF)
			{
				context.activeNode = 8;
				context.namesInstance <<= 8;
				context.outputInstance--;
				if (context.outputInstance == 0)
				{
					context.namesInstance = (uint)EditorSite.FreeReference(context.containerMap, context.keywordsToken);
					context.keywordsToken += 4;
					context.outputInstance = 4;
				}
				current = (byte)((context.namesInstance >> 24) & 0xFF);
				context.currentCancel += (uint)current << 8;
				return;
			}

			// After 0xFF, a next byte above 0x8F is not consumed and 0xFF00 is added instead; the
			// top byte stays 0xFF, so later calls repeat this. A smaller byte is added shifted by
			// nine, giving seven bits.
			byte next;
			if (context.outputInstance == 1)
			{
				context.namesInstance = (uint)EditorSite.FreeReference(context.containerMap, context.keywordsToken);
				context.keywordsToken += 4;
				next = (byte)((context.namesInstance >> 24) & 0xFF);
				if (next > 0x8F)
				{
					context.currentCancel += 0xFF00;
					context.activeNode = 8;
					context.namesInstance = (0xFF00u | next) << 16;
					context.outputInstance = 2;
				}
				else
				{
					context.currentCancel += (uint)next << 9;
					context.activeNode = 7;
					context.outputInstance = 4;
				}
				return;
			}

			next = (byte)((context.namesInstance >> 16) & 0xFF);
			if (next > 0x8F)
			{
				context.currentCancel += 0xFF00;
				context.activeNode = 8;
			}
			else
			{
				context.outputInstance--;
				context.namesInstance <<= 8;
				context.currentCancel += (uint)next << 9;
				context.activeNode = 7;
			}
		}

		internal static ActivatorStack BatchBuildTextFile(byte[] tagProfile, int typeIndex)
		{
			ActivatorStack decoder = new ActivatorStack();
			decoder.containerMap = tagProfile;

			decoder.namesInstance = (uint)EditorSite.FreeReference(tagProfile, typeIndex);
			decoder.outputInstance = 4;
			decoder.keywordsToken = typeIndex + 4;
			decoder.currentCancel = (decoder.namesInstance >> 8) & 0x00FF0000;

			StreamTree.FreeReference(decoder);

			decoder.currentCancel <<= 7;
			decoder.activeNode -= 7;
			decoder.previousManager = 0x8000;

			return decoder;
		}


		internal static void DeletePage(ActivatorStack context)
		{
			do
			{
				if (context.activeNode == 0) { FreeReference(context); }
				context.previousManager <<= 1;
				context.currentCancel <<= 1;
				context.activeNode--;
			} while ((context.previousManager & 0x8000) == 0);
		}


		internal static int ViewForm(ActivatorStack context, ref byte state)
		{
			// Bit 7 of state is the value returned on the more-probable path, and the low seven
			// bits pick three table entries. The second or third entry is XORed into state, so
			// state 0 becomes 1, or 129, which also flips bit 7.
			byte Bit = state;
			int colorPlane = (Bit & 0x7F);
			short iEstimated = currentCancel[(3 * colorPlane)];
			short nlpsEstimated = currentCancel[(3 * colorPlane) + 1];
			short switched = currentCancel[(3 * colorPlane) + 2];
			context.previousManager -= iEstimated;
			int returnBytePresent;
			if ((context.currentCancel >> 16) >= iEstimated)
			{
				context.currentCancel -= (uint)(iEstimated << 16);
				if ((context.previousManager & 0x8000) == 0)
				{
					if (context.previousManager < iEstimated)
					{
						returnBytePresent = 1 - (Bit >> 7);
						state = (byte)(state ^ switched);
					}
					else
					{
						returnBytePresent = (Bit >> 7);
						state = (byte)(state ^ nlpsEstimated);
					}
					DeletePage(context);
					return returnBytePresent;
				}
				else
				{
					return (Bit >> 7);
				}
			}
			else
			{
				if (context.previousManager < iEstimated)
				{
					context.previousManager = iEstimated;
					returnBytePresent = (Bit >> 7);
					state = (byte)(state ^ nlpsEstimated);
				}
				else
				{
					context.previousManager = iEstimated;
					returnBytePresent = 1 - (Bit >> 7);
					state = (byte)(state ^ switched);
				}
				DeletePage(context);
				return returnBytePresent;
			}
		}
	}

	internal class StubLoader
	{
		internal int currentCancel;
		internal byte[] previousManager;
	}

	internal class DockingPaneScope
	{
		internal byte[] currentCancel = new byte[512];
	}

	internal class ContextToken
	{
		internal DeploymentQueue currentCancel;
		internal ContextToken previousManager;

		internal byte[] activeNode;
		internal int namesInstance;
		internal uint outputInstance;
		internal uint containerMap;

		internal PartitionService keywordsToken;
		internal byte childHandler;
		internal int nodeCount;

		internal int captionInitialized;
		internal System.Collections.Generic.List<StreamSite> nextId;
		internal int messageList;
		internal int nextOptions;
		internal int propStoreEnabled;

		internal int previousFilter;
		internal System.Collections.Generic.List<MenuEventArgs> variableCollection;
	}

	internal class DirectoryLoader : Exception
	{
		internal DirectoryLoader(System.String value) : base(value) { }
	}
}
