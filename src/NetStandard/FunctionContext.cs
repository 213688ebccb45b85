/*
 * A VectorOptions stage that passes each component through its source. With one component the
 * result is copied across; with three, all three are recombined by a fixed linear transform before
 * the requested component's result is returned. ReduceAction on the incoming block selects integer
 * sample buffers (3) or double sample buffers (4). The static coefficients form the 3x3 matrix
 * used by both ToRgb overloads. Construction zeroes two of those coefficients and rejects any
 * component count other than 1 or 3.
 */
using System;

namespace Mivoza.Pdf.NetStandard {
	
	internal class FunctionContext : VectorOptions {
		/// <summary>
		/// These are the matrix coefficients applied in ToRgb, row by row. Output 0 uses
		/// syncObjectHandle, categoryDisposed and previousContainer; output 1 uses captionHeader,
		/// currentFont and userDataHandle; output 2 uses sessionMap, activeData and handlerID. They
		/// are static, so a change affects every instance.
		/// </summary>
		internal static double categoryDisposed = 0;
		internal static double handlerID = 0;
		internal static double syncObjectHandle = 1;
		internal static double previousContainer = 1.4019999504089355;
		internal static double captionHeader = 1;
		internal static double currentFont = -0.3441300094127655;
		internal static double userDataHandle = -0.714139997959137;
		internal static double sessionMap = 1;
		internal static double activeData = 1.7719999551773071;

		protected internal FunctionContext(ReferenceEventArgs source, NetworkInfo info) : base(source, info) {
			ValidateComponents();
		}

		internal static ReferenceEventArgs AddFile(ReferenceEventArgs source, NetworkInfo info) {
			return new FunctionContext(source, info);
		}

		internal override BookmarkList DisposeActivator(BookmarkList block, int component) {
			int dataType = block.ReduceAction;

			// Each component buffer is refreshed from the block, and the integer buffers are
			// replaced with the source's output for that component index.
			for (int index = 0; index < childContainer; index++) {
				VectorOptions.CloneMenuItem(currentCategory[index], block);
				VectorOptions.CloneMenuItem(previousCaption[index], block);
				VectorOptions.CloneMenuItem(currentVersion[index], block);
				VectorOptions.CloneMenuItem(cancelDisposed[index], block);
				currentVersion[index] = (AssistantSerializer)(object)pathID.ChangeMenu(currentVersion[index], index);
			}

			// All three components are converted even when only one is requested, because each
			// output mixes all three inputs.
			if (dataType == 3) {
				if (childContainer == 1) {
					currentCategory[component] = currentVersion[component];
				} else {
					currentCategory = ToRgb(currentVersion);
				}

				block.reasonCollection = currentVersion[component].reasonCollection;
				block.CloneAssistant = currentCategory[component].CloneAssistant;
			}

			if (dataType == 4) {
				if (childContainer == 1) {
					previousCaption[component] = cancelDisposed[component];
				} else {
					previousCaption = ToRgb(cancelDisposed);
				}

				block.reasonCollection = cancelDisposed[component].reasonCollection;
				block.CloneAssistant = previousCaption[component].CloneAssistant;
			}

			// The returned block's offset is reset to 0, and its currentColor is taken from
			// lastCaption.
			block.firstTimer = 0;
			block.currentColor = block.lastCaption;
			return block;
		}

		internal override BookmarkList ChangeMenu(BookmarkList block, int component) {
			return DisposeActivator(block, component);
		}

		private static ViewFactory[] ToRgb(ViewFactory[] components) {
			if (components.Length != 3) {
				throw new ArgumentException("bad input array Size");
			}

			// The sample count comes from component 0 only, so every input must hold at least
			// firstTimer + sampleCount values.
			int sampleCount = components[0].namesInstance * components[0].lastCaption;
			ViewFactory[] result = new ViewFactory[3];
			double[][] outputs = new double[3][];
			double[][] inputs = new double[3][];

			for (int i = 0; i < 3; i++) {
				inputs[i] = components[i].ReplacePackage;
				result[i] = new ViewFactory();
				VectorOptions.CloneMenuItem(result[i], components[i]);
				result[i].firstTimer = components[i].firstTimer;
				outputs[i] = new double[sampleCount];
				result[i].CloneAssistant = outputs[i];
			}

			for (int j = 0; j < sampleCount; j++) {
				// Example: inputs 100, 10 and 20 give 100 + 1.402*20 = 128.04, then 100 -
				// 0.34413*10 - 0.71414*20 = 82.2759, then 100 + 1.772*10 = 117.72.
				outputs[0][j] = syncObjectHandle * inputs[0][components[0].firstTimer + j] + categoryDisposed * inputs[1][components[1].firstTimer + j] + previousContainer * inputs[2][components[2].firstTimer + j];
				outputs[1][j] = captionHeader * inputs[0][components[0].firstTimer + j] + currentFont * inputs[1][components[1].firstTimer + j] + userDataHandle * inputs[2][components[2].firstTimer + j];
				outputs[2][j] = sessionMap * inputs[0][components[0].firstTimer + j] + activeData * inputs[1][components[1].firstTimer + j] + handlerID * inputs[2][components[2].firstTimer + j];
			}

			return result;
		}

		private static AssistantSerializer[] ToRgb(AssistantSerializer[] components) {
			if (components.Length != 3) {
				throw new ArgumentException("bad input array Size");
			}

			int sampleCount = components[0].namesInstance * components[0].lastCaption;
			AssistantSerializer[] result = new AssistantSerializer[3];
			int[][] outputs = new int[3][];
			int[][] inputs = new int[3][];

			for (int i = 0; i < 3; i++) {
				inputs[i] = components[i].OpenComponent;
				result[i] = new AssistantSerializer();
				VectorOptions.CloneMenuItem(result[i], components[i]);
				result[i].firstTimer = components[i].firstTimer;
				outputs[i] = new int[sampleCount];
				result[i].CloneAssistant = outputs[i];
			}

			for (int j = 0; j < sampleCount; j++) {
				// Casting to int truncates toward zero, so the same inputs 100, 10 and 20 yield
				// 128, 82 and 117.
				outputs[0][j] = (int)(syncObjectHandle * inputs[0][components[0].firstTimer + j] + categoryDisposed * inputs[1][components[1].firstTimer + j] + previousContainer * inputs[2][components[2].firstTimer + j]);
				outputs[1][j] = (int)(captionHeader * inputs[0][components[0].firstTimer + j] + currentFont * inputs[1][components[1].firstTimer + j] + userDataHandle * inputs[2][components[2].firstTimer + j]);
				outputs[2][j] = (int)(sessionMap * inputs[0][components[0].firstTimer + j] + activeData * inputs[1][components[1].firstTimer + j] + handlerID * inputs[2][components[2].firstTimer + j]);
			}

			return result;
		}

		private void ValidateComponents() {
			// These two static coefficients are forced to zero on every construction, overriding
			// any earlier value.
			categoryDisposed = 0;
			handlerID = 0;

			if (childContainer != 1 && childContainer != 3) {
				throw new Exception();
			}
		}
	}
}
