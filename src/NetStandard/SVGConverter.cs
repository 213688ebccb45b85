/*
 * Converts SVG markup into PDF drawing objects. It resolves id references such as url(#id) or #id
 * by searching the siblings of a node and of each ancestor, and the children of their defs
 * elements. Presentation values are resolved through attributes, inline style and a stylesheet,
 * and the results become pens, brushes, gradient shadings, images with soft masks, transform
 * matrices and arc centre parameters. Every member is static and no fields exist; the only writes
 * to the tree are the attribute copies that GetElementById and GetGradientElement place on
 * referenced nodes, and later lookups of those nodes see them. In a typical flow, GetPenBrush
 * reads stroke and fill through GetStyleAttributeValue, sends url values to GetGradientColor to
 * build a shading from the stops, and sends plain values to ParseColor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Mivoza.Pdf.Core.Xml;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.PdfFunctions;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Each helper takes the node it works on and the name of the attribute to read, so the caller
	/// decides which attribute carries a reference or value.
	/// </summary>
	internal class SVGConverter
	{
		/// <summary>
		/// Reads the reference from the node's own attribute, with no inheritance. It looks for a
		/// matching id only among the children of defs elements found under each ancestor, nearest
		/// ancestor first, and accepts any element name. Returns null when the attribute is missing
		/// or nothing matches.
		/// </summary>
		internal static XmlNode GetElementById(XmlNode currentCancel, XmlName previousManager)
		{
			XmlNode clipPath = null;
			XmlName idName = new XmlName("id");
			string clipID = null;

			if (currentCancel.Attributes.TryGetValue(previousManager, out clipID))
			{
				// Strips the url wrapper: "url(#a)" loses its four leading characters and the
				// closing bracket, giving "#a", and the next step gives "a". A bare "#a" or "a"
				// also ends as "a".
				if (clipID.StartsWith("url("))
					clipID = clipID.Substring(4, clipID.Length - 5);
				if (clipID.StartsWith("#"))
					clipID = clipID.Substring(1);

				// The walk starts at the parent, so defs elements that are children of the
				// referencing node itself are never searched.
				for (XmlNode test = currentCancel.ParentNode; test != null; test = test.ParentNode)
				{
					for (int k = 0; k < test.ChildNodes.Count; k++)
					{
						if (test.ChildNodes[k].Name.Value == "defs")
						{
							XmlNode defs = test.ChildNodes[k];

							// The break below only leaves the loop over this one defs element. The
							// scan over the ancestor's other children continues, so a later defs
							// holding the same id replaces the match.
							for (int j = 0; j < defs.ChildNodes.Count; j++)
							{
								string id = null;
								defs.ChildNodes[j].Attributes.TryGetValue(idName, out id);
								if (id == clipID)
								{
									clipPath = defs.ChildNodes[j];
									break;
								}
							}
						}
					}

					// Stops at the first ancestor level that yielded a match, so a nearer
					// definition wins over one higher up the tree.
					if (clipPath != null)
						break;
				}
			}

			// The found definition is changed in place: the referencing node's mask and transform
			// overwrite its own. Every later user of that definition node therefore sees the
			// values copied by the last call.
			XmlName maskname = new XmlName("mask");
			if (clipPath != null && currentCancel.Attributes.ContainsKey(maskname))
				clipPath.Attributes[maskname] = currentCancel.Attributes[maskname];
			XmlName transform = new XmlName("transform");
			if (clipPath != null && currentCancel.Attributes.ContainsKey(transform))
				clipPath.Attributes[transform] = currentCancel.Attributes[transform];

			return clipPath;
		}

		/// <summary>
		/// Finds an element by name and id, both as a direct child of each ancestor and inside that
		/// ancestor's "defs". The attribute value is resolved through the inherited style lookup
		/// (GetStyleAttributeValue), so it may come from a parent, an inline style or the stylesheet.
		/// </summary>
		internal static XmlNode FindReferencedElement(XmlNode currentCancel, XmlName previousManager, string activeNode)
		{
			XmlNode clipPath = null;
			XmlName idName = new XmlName("id");

			// This is an inherited lookup that returns an empty string, never null, when no level
			// supplies the value. The emptiness test below then turns that into a null result.
			string clipID = GetStyleAttributeValue(currentCancel, previousManager);

			if (!String.IsNullOrEmpty(clipID))
			{
				if (clipID.StartsWith("url("))
					clipID = clipID.Substring(4, clipID.Length - 5);
				if (clipID.StartsWith("#"))
					clipID = clipID.Substring(1);

				// The walk starts at the parent, so the referencing node's own children are never
				// candidates.
				for (XmlNode test = currentCancel.ParentNode; test != null; test = test.ParentNode)
				{
					for (int k = 0; k < test.ChildNodes.Count; k++)
					{
						// A direct child with the wanted element name and id ends the scan of this
						// ancestor at once.
						if (test.ChildNodes[k].Name.Value == activeNode)
						{
							string id = null;
							test.ChildNodes[k].Attributes.TryGetValue(idName, out id);
							if (id == clipID)
							{
								clipPath = test.ChildNodes[k];
								break;
							}
						}

						// A match inside defs only ends the inner loop, so later children of the
						// same ancestor can still replace it.
						if (test.ChildNodes[k].Name.Value == "defs")
						{
							XmlNode defs = test.ChildNodes[k];

							for (int j = 0; j < defs.ChildNodes.Count; j++)
							{
								string id = null;
								// The id is read before the name test. A child without an id gets
								// null, which never equals the reference string.
								defs.ChildNodes[j].Attributes.TryGetValue(idName, out id);

								if (defs.ChildNodes[j].Name.Value == activeNode)
								{
									if (id == clipID)
									{
										clipPath = defs.ChildNodes[j];
										break;
									}
								}
							}
						}
					}

					if (clipPath != null)
						break;
				}
			}

			return clipPath;
		}

		/// <summary>
		/// Same search as FindReferencedElement, but fixed to "clipPath" elements and reading the reference
		/// only from the element's own attribute, with no inheritance.
		/// </summary>
		internal static XmlNode GetClipPathElement(XmlNode currentCancel, XmlName previousManager)
		{
			XmlNode clipPath = null;
			XmlName idName = new XmlName("id");
			string clipID = null;

			// A value such as "url(#c1)" becomes "c1" through the same stripping steps used by the
			// other lookups.
			if (currentCancel.Attributes.TryGetValue(previousManager, out clipID))
			{
				if (clipID.StartsWith("url("))
					clipID = clipID.Substring(4, clipID.Length - 5);
				if (clipID.StartsWith("#"))
					clipID = clipID.Substring(1);

				for (XmlNode test = currentCancel.ParentNode; test != null; test = test.ParentNode)
				{
					for (int k = 0; k < test.ChildNodes.Count; k++)
					{
						if (test.ChildNodes[k].Name.Value == "clipPath")
						{
							string id = null;
							test.ChildNodes[k].Attributes.TryGetValue(idName, out id);
							if (id == clipID)
							{
								clipPath = test.ChildNodes[k];
								break;
							}
						}

						// Inside defs the element name is checked as well, so a defs child of
						// another type that happens to share the id is passed over.
						if (test.ChildNodes[k].Name.Value == "defs")
						{
							XmlNode defs = test.ChildNodes[k];

							for (int j = 0; j < defs.ChildNodes.Count; j++)
							{
								string id = null;
								defs.ChildNodes[j].Attributes.TryGetValue(idName, out id);

								if (defs.ChildNodes[j].Name.Value == "clipPath")
								{
									if (id == clipID)
									{
										clipPath = defs.ChildNodes[j];
										break;
									}
								}
							}
						}
					}

					// Ends the walk at the first ancestor level holding a match, so the nearest
					// clipPath with that id wins.
					if (clipPath != null)
						break;
				}
			}

			return clipPath;
		}

		/// <summary>
		/// Builds an image from the attribute named by previousManager, with activeNode as an
		/// optional base path prefix for file names. Data URIs are decoded from base64, and other
		/// values not starting with "http" are read from disk. Values starting with "http" yield
		/// null. Only PNG and JPEG are recognised; anything else returns null. After an image is
		/// built, a mask reference is resolved into a soft mask.
		/// </summary>
		internal static PdfImage CreateImg(XmlNode currentCancel, XmlName previousManager, string activeNode)
		{
			PdfImage img = null;
			XmlName nameid = new XmlName("id");

			string name = null;

			if (currentCancel.Attributes.TryGetValue(previousManager, out name))
			{
				// For "data:image/png;base64,...", the text before the first comma selects the
				// decoder and the rest is decoded. A data URI without a comma, or without "base64"
				// in its header, yields no image.
				if (name.StartsWith("data"))
				{
					int commaindex = name.IndexOf(',');
					if (commaindex != -1)
					{
						string typestr = name.Substring(0, commaindex);
						string resource = name.Substring(commaindex + 1);

						if (typestr.IndexOf("base64") != -1)
						{
							// Convert.FromBase64String throws FormatException on text that is not
							// valid base64, and nothing in this method catches it.
							MemoryStream src = new MemoryStream(Convert.FromBase64String(resource));

							// Matching is by substring, so "image/jpg" and "image/jpeg" both pick
							// the JPEG decoder. Any other media type leaves img null.
							if (typestr.IndexOf("image/png") != -1)
								img = new PdfPngImage(src);
							if (typestr.IndexOf("image/jpg") != -1 || typestr.IndexOf("image/jpeg") != -1)
								img = new PdfJpegImage(src);
						}
					}
				}

				else if (!name.StartsWith("http"))
				{
					// With no base path, the name is used as given, relative to the process's
					// current directory, and no containment check is made.
					bool inBase = true;

					if (activeNode != null)
					{
						// This is plain concatenation, so the base must end with a directory
						// separator to act as a folder. For example, "/data/svg/" plus "img/a.png"
						// gives "/data/svg/img/a.png".
						name = activeNode + name;
						// Names that resolve outside the base folder, such as "../a.png", are
						// refused before any file access.
						inBase = IsWithinBase(activeNode, name);
					}

					// A missing file, or a name outside the base, leaves img null and the method
					// returns null.
					if (inBase && File.Exists(name))
					{
						// The whole file is read into memory before the decoder is chosen. The
						// extension test ignores case, and other extensions leave img null.
						MemoryStream src = new MemoryStream(File.ReadAllBytes(name));
						// The extension is compared ignoring case, so ".PNG" and ".JPG" files work too.
						if (name.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
							img = new PdfPngImage(src);
						if (name.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || name.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase))
							img = new PdfJpegImage(src);
					}
				}
			}

			if (img != null)
			{
				XmlNode maskNode;

				// The mask reference is resolved with inheritance, so a mask set on an ancestor
				// group or in a stylesheet also applies to this image.
				maskNode = SVGConverter.FindReferencedElement(currentCancel, new XmlName("mask"), "mask");

				if (maskNode != null)
				{
					// Only the mask's first child is examined, and only when it is an image
					// element. It is loaded recursively with the same attribute name and base
					// path.
					if (maskNode.ChildNodes.Count > 0)
					{
						if (maskNode.ChildNodes[0].Name.Value == "image")
						{
							PdfImage pm = CreateImg(maskNode.ChildNodes[0], previousManager, activeNode);

							if (pm != null)
							{
								// The soft mask is attached only for 8-bit, single-component
								// (grayscale) images. Any other mask image is dropped, and the
								// base image is returned unmasked.
								if (pm.BitsPerComponent == 8)
								{
									if (pm.ColorSpace.ColorComponentCount == 1)
										img.Mask = new PdfSoftMask(pm);
								}
							}
						}
					}
				}
			}

			return img;
		}

		/// <summary>
		/// Returns true when path, after full resolution, lies under the folder named by basePath.
		/// A basePath ending in a separator is that folder; otherwise its parent directory is used,
		/// and an empty basePath means the current directory. For base "/data/svg/" and path
		/// "/data/svg/../x.png", root is "/data/svg/" and the path resolves to "/data/x.png", so
		/// the result is false.
		/// </summary>
		private static bool IsWithinBase(string basePath, string path)
		{
			try
			{
				bool endsWithSep = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) || basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString());
				string root = Path.GetFullPath(basePath.Length == 0 ? "." : basePath);
				if (basePath.Length > 0 && !endsWithSep)
					root = Path.GetDirectoryName(root) ?? root;
				// The trailing separator keeps a sibling such as "/data/svg2/x.png" from passing
				// as inside "/data/svg".
				if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
					root += Path.DirectorySeparatorChar;

				// The ordinal comparison is case-sensitive, so a differently cased spelling of the
				// same folder is rejected even where the file system ignores case.
				return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
			}
			catch (Exception)
			{
				// Any exception from path resolution, such as invalid characters, counts as
				// outside the base.
				return false;
			}
		}

		/// <summary>
		/// Resolves an inherited paint reference to a linearGradient or radialGradient found as a
		/// sibling of the node or an ancestor, or inside a defs child of one. When that gradient
		/// names another through xlink:href, the lookup recurses from the gradient and returns the
		/// referenced one. Before returning it, the referencing gradient's geometry attributes are
		/// copied onto it. A missing href target gives null even though the first gradient was
		/// found.
		/// </summary>
		internal static XmlNode GetGradientElement(XmlNode currentCancel, XmlName previousManager)
		{
			XmlNode grad = null;
			XmlName idName = new XmlName("id");
			string gradID = GetStyleAttributeValue(currentCancel, previousManager);

			if (!string.IsNullOrEmpty(gradID))
			{
				if (gradID.StartsWith("url("))
					gradID = gradID.Substring(4, gradID.Length - 5);
				if (gradID.StartsWith("#"))
					gradID = gradID.Substring(1);

				for (XmlNode test = currentCancel.ParentNode; test != null; test = test.ParentNode)
				{
					for (int k = 0; k < test.ChildNodes.Count; k++)
					{
						// Only the two gradient element names are accepted. A direct-child match
						// ends this ancestor's scan, while a defs match only ends the inner loop,
						// as in FindReferencedElement.
						if (test.ChildNodes[k].Name.Value == "linearGradient" || test.ChildNodes[k].Name.Value == "radialGradient")
						{
							string id = null;
							test.ChildNodes[k].Attributes.TryGetValue(idName, out id);
							if (id == gradID)
							{
								grad = test.ChildNodes[k];
								break;
							}
						}

						if (test.ChildNodes[k].Name.Value == "defs")
						{
							XmlNode defs = test.ChildNodes[k];

							for (int j = 0; j < defs.ChildNodes.Count; j++)
							{
								string id = null;
								defs.ChildNodes[j].Attributes.TryGetValue(idName, out id);

								if (defs.ChildNodes[j].Name.Value == "linearGradient" || defs.ChildNodes[j].Name.Value == "radialGradient")
								{
									if (id == gradID)
									{
										grad = defs.ChildNodes[j];
										break;
									}
								}
							}
						}
					}

					// The first ancestor level holding a match ends the walk, so the nearest
					// gradient with that id wins.
					if (grad != null)
						break;
				}
			}

			if (grad != null)
			{
				XmlName hyperref = new XmlName("xlink:href");

				if (grad.Attributes.ContainsKey(hyperref))
				{
					// The recursion reads xlink:href through the inherited lookup, starting at the
					// found gradient, and follows any further hrefs the same way.
					XmlNode grad2 = GetGradientElement(grad, hyperref);

					if (grad2 != null)
						CopyAttributes(grad, grad2, new string[] { "gradientUnits", "x1", "y1", "x2", "y2", "cx", "cy", "r", "fx", "fy" });

					grad = grad2;
				}
			}

			return grad;
		}

		/// <summary>
		/// Copies each listed attribute that exists on the source node to the target, overwriting
		/// the target's value. Attributes absent from the source leave the target untouched.
		/// </summary>
		private static void CopyAttributes(XmlNode currentCancel, XmlNode previousManager, string[] activeNode)
		{
			for (int j = 0; j < activeNode.Length; j++)
			{
				XmlName att = new XmlName(activeNode[j]);

				if (currentCancel.Attributes.ContainsKey(att))
					previousManager.Attributes[att] = currentCancel.Attributes[att];
			}
		}

		/// <summary>
		/// Returns the default colour when no gradient is found. Otherwise it returns a pattern
		/// colour whose shading coordinates use activeNode as the box for objectBoundingBox units.
		/// </summary>
		internal static PdfColor GetGradientColor(XmlNode currentCancel, XmlName previousManager, PdfVisualRectangle activeNode, PdfColor namesInstance)
		{
			PdfColor result = namesInstance;
			XmlNode grad = GetGradientElement(currentCancel, previousManager);

			if (grad != null)
			{
				if (grad.Name.Value == "linearGradient")
					result = CreateLinearGradientColor(grad, activeNode);

				if (grad.Name.Value == "radialGradient")
					result = CreateRadialGradientColor(grad, activeNode);
			}

			return result;
		}

		/// <summary>
		/// A gradient coordinate; a percentage is brought into 0..1, as stop offsets are.
		/// </summary>
		private static double GetGradientValue(XmlNode gradient, string name, double defaultValue)
		{
			bool isPerc;
			double value = GetAttributeValue(gradient, new XmlName(name), defaultValue, out isPerc);
			return isPerc ? value / 100 : value;
		}

		/// <summary>
		/// Defaults run from (0,0) to (1,0), horizontal as in SVG. In objectBoundingBox units they are
		/// mapped into the rectangle. Example: Left 10, Width 100 and x2 = 1 give x2 = 110.
		/// </summary>
		private static PdfColor CreateLinearGradientColor(XmlNode currentCancel, PdfVisualRectangle previousManager)
		{
			double x1 = GetGradientValue(currentCancel, "x1", 0);
			double y1 = GetGradientValue(currentCancel, "y1", 0);
			double x2 = GetGradientValue(currentCancel, "x2", 1);
			double y2 = GetGradientValue(currentCancel, "y2", 0);

			// Any gradientUnits value other than objectBoundingBox, such as userSpaceOnUse, leaves
			// the four coordinates exactly as read.
			string gradUnit = "objectBoundingBox";
			if (!currentCancel.Attributes.TryGetValue(new XmlName("gradientUnits"), out gradUnit))
				gradUnit = "objectBoundingBox";

			if (gradUnit == "objectBoundingBox")
			{
				x1 = previousManager.Left + previousManager.Width * x1;
				y1 = previousManager.Top + previousManager.Height * y1;
				x2 = previousManager.Left + previousManager.Width * x2;
				y2 = previousManager.Top + previousManager.Height * y2;
			}

			PdfFunction func = CreateGradientFunction(currentCancel);

			// Both extend flags are set, so the colours of the first and last stops continue past
			// the end points. The RGB colour space matches the components that stop colours
			// supply.
			return new PdfPatternColor(new PdfPatternColorSpace(new PdfShadingPattern(new PdfAxialShading()
			{
				ExtendStart = true,
				ExtendEnd = true,
				ColorSpace = new PdfRgbColorSpace(),
				Function = func,
				StartPoint = new PdfPoint(x1, y1),
				EndPoint = new PdfPoint(x2, y2)
			})));
		}

		/// <summary>
		/// In objectBoundingBox mode the centre, focus and radius (by Width) are mapped into the
		/// rectangle. The centre defaults to the middle, the focus to the centre, and the start
		/// circle has radius 0 at the focus.
		/// </summary>
		private static PdfColor CreateRadialGradientColor(XmlNode currentCancel, PdfVisualRectangle previousManager)
		{
			double cx = GetGradientValue(currentCancel, "cx", .5);
			double cy = GetGradientValue(currentCancel, "cy", .5);
			// The radius is scaled by Width alone. On a 200 by 100 rectangle, r = .5 becomes 100,
			// so the end circle can reach beyond the top and bottom edges.
			double r = GetGradientValue(currentCancel, "r", .5);
			// fx and fy default to the cx and cy values as read, before mapping, so both pairs are
			// mapped alike below.
			double fx = GetGradientValue(currentCancel, "fx", cx);
			double fy = GetGradientValue(currentCancel, "fy", cy);

			string gradUnit = "objectBoundingBox";
			if (!currentCancel.Attributes.TryGetValue(new XmlName("gradientUnits"), out gradUnit))
				gradUnit = "objectBoundingBox";

			if (gradUnit == "objectBoundingBox")
			{
				cx = previousManager.Left + previousManager.Width * cx;
				cy = previousManager.Top + previousManager.Height * cy;
				r = previousManager.Width * r;
				fx = previousManager.Left + previousManager.Width * fx;
				fy = previousManager.Top + previousManager.Height * fy;
			}

			PdfFunction func = CreateGradientFunction(currentCancel);

			// The start circle has radius 0 at the focus and the end circle is the full circle.
			// Colours fan out from the focal point, and both ends are extended.
			return new PdfPatternColor(new PdfPatternColorSpace(new PdfShadingPattern(new PdfRadialShading()
			{
				ExtendStart = true,
				ExtendEnd = true,
				ColorSpace = new PdfRgbColorSpace(),
				Function = func,
				StartCircleCenter = new PdfPoint(fx, fy),
				StartCircleRadius = 0,
				EndCircleCenter = new PdfPoint(cx, cy),
				EndCircleRadius = r
			})));
		}

		/// <summary>
		/// Turns the gradient's children into a PDF function from 0..1 to RGB components. Every
		/// child counts as a stop whatever its name, with offset (a percentage is divided by 100,
		/// and a missing offset gives 0) and stop-color (missing gives black). Offsets are used in
		/// document order as given. The list is padded to start at 0 and end at 1. Two entries then
		/// give one linear exponential function, and more give a stitching function with one linear
		/// piece per adjacent pair.
		/// </summary>
		private static PdfFunction CreateGradientFunction(XmlNode currentCancel)
		{
			PdfFunction finalFunc = null;
			List<double> offsets = new List<double>();
			List<PdfColor> stopColor = new List<PdfColor>();
			bool isPerc = false;

			for (int j = 0; j < currentCancel.ChildNodes.Count; j++)
			{
				XmlNode stop = currentCancel.ChildNodes[j];
				double curOffset = GetAttributeValue(stop, new XmlName("offset"), 0, out isPerc);

				if (isPerc)
					curOffset /= 100;

				offsets.Add(curOffset);

				PdfColor curStopCol = GetAttributeColor(stop, new XmlName("stop-color"), PdfRgbColor.Black);

				stopColor.Add(curStopCol);
			}

			// At least one child is needed, since the first entry is read here. Padding repeats
			// the end colour, so a first stop at 0.2 keeps its colour flat over 0..0.2.
			if (offsets[0] > 0)
			{
				offsets.Insert(0, 0);
				stopColor.Insert(0, stopColor[0]);
			}

			if (offsets[offsets.Count - 1] < 1)
			{
				offsets.Add(1);
				stopColor.Add(stopColor[stopColor.Count - 1]);
			}

			// Two entries arise from a single stop padded on both sides, or from exactly two stops
			// at 0 and 1.
			if (offsets.Count == 2)
			{
				PdfExponentialFunction exFunc = new PdfExponentialFunction();
				exFunc.Exponent = 1;
				exFunc.Domain = new double[] { 0, 1 };

				exFunc.C0 = stopColor[0].ComponentArray;
				exFunc.C1 = stopColor[1].ComponentArray;

				finalFunc = exFunc;
			}
			else
			{
				PdfStitchingFunction func = new PdfStitchingFunction();

				func.Domain = new double[] { 0, 1 };

				List<double> encodepairs = new List<double>();

				// Stops red at 0.2 and blue at 0.8 become offsets [0, 0.2, 0.8, 1] with colours
				// [red, red, blue, blue]. That gives three pieces, Encode [0,1,0,1,0,1] and Bounds
				// [0.2, 0.8].
				for (int j = 0; j < stopColor.Count - 1; j++)
				{
					PdfExponentialFunction exFunc = new PdfExponentialFunction();
					exFunc.Exponent = 1;
					exFunc.Domain = new double[] { 0, 1 };

					exFunc.C0 = stopColor[j].ComponentArray;
					exFunc.C1 = stopColor[j + 1].ComponentArray;

					func.Functions.Add(exFunc);

					// Each piece maps its own sub-interval onto the full 0..1 domain of its
					// exponential function.
					encodepairs.Add(0);
					encodepairs.Add(1);
				}

				func.Encode = encodepairs.ToArray();
				// Bounds are the inner offsets only, one fewer than the pieces, and the outer 0
				// and 1 come from Domain. Removing from the end first keeps index 0 valid for the
				// second removal.
				offsets.RemoveAt(offsets.Count - 1);
				offsets.RemoveAt(0);
				func.Bounds = offsets.ToArray();

				finalFunc = func;
			}

			return finalFunc;
		}

		/// <summary>
		/// Reads stroke (attribute previousManager), fill (attribute activeNode) and the stroke-*
		/// and fill-opacity properties through the inherited lookup, and builds the pen and brush.
		/// namesInstance is the rectangle for objectBoundingBox gradients. Stroke has no default,
		/// so a shape without one gets a null pen; fill defaults to black.
		/// </summary>
		internal static void GetPenBrush(XmlNode currentCancel, XmlName previousManager, XmlName activeNode, PdfVisualRectangle namesInstance, out PdfPen outputInstance, out PdfBrush containerMap)
		{
			PdfColor stroke = null;

			string strokeVal = GetStyleAttributeValue(currentCancel, previousManager);
			// The lookup returns an empty string rather than null, so StartsWith can be called
			// directly. An empty value parses to the null default, meaning no stroke.
			if (strokeVal.StartsWith("url"))
				stroke = GetGradientColor(currentCancel, previousManager, namesInstance, null);
			else
				stroke = ParseColor(strokeVal, null);

			string lwVal = GetStyleAttributeValue(currentCancel, new XmlName("stroke-width"));
			double lw = 1;
			if (lwVal.Length > 0)
				lw = GetAttributeValue(lwVal, lw);

			string lcVal = GetStyleAttributeValue(currentCancel, new XmlName("stroke-linecap"));
			PdfLineCap lc = PdfLineCap.Flat;

			if (lcVal.Length > 0)
				lc = GetLineCap(lcVal, lc);

			string ljVal = GetStyleAttributeValue(currentCancel, new XmlName("stroke-linejoin"));
			PdfLineJoin lj = PdfLineJoin.Miter;

			if (ljVal.Length > 0)
				lj = GetLineJoin(ljVal, lj);

			string lpOffVal = GetStyleAttributeValue(currentCancel, new XmlName("stroke-dashoffset"));
			double lpOff = 0;
			if (lpOffVal.Length > 0)
				double.TryParse(lpOffVal, NumberStyles.Float, CultureInfo.InvariantCulture, out lpOff);

			string lpDashVal = GetStyleAttributeValue(currentCancel, new XmlName("stroke-dasharray"));
			double[] lpDash = null;

			if (lpDashVal.Length > 0)
			{
				List<double> dashList = new List<double>(8);
				// Dash entries are separated by commas and/or white space; entries that do not
				// parse are dropped.
				string[] dashItems = lpDashVal.Split(new char[] { ',', ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
				double dashIt = 0;

				for (int j = 0; j < dashItems.Length; j++)
				{
					if (double.TryParse(dashItems[j], NumberStyles.Float, CultureInfo.InvariantCulture, out dashIt))
					{
						dashList.Add(dashIt);
					}
				}

				// When no entry parses, the pattern is an empty array rather than null.
				lpDash = dashList.ToArray();
			}

			PdfColor fill = PdfRgbColor.Black;

			string fillVal = GetStyleAttributeValue(currentCancel, activeNode);
			// A fill url that does not resolve gives null and therefore no brush. A plain colour
			// that does not parse keeps black instead.
			if (fillVal.StartsWith("url"))
				fill = GetGradientColor(currentCancel, activeNode, namesInstance, null);
			else
				fill = ParseColor(fillVal, PdfRgbColor.Black);

			string fillOpacity = GetStyleAttributeValue(currentCancel, new XmlName("fill-opacity"));
			double fOpaInt = 1.0f;

			// Only zero opacity is acted on, and it removes the brush. Other values, and
			// unparsable text (reset to 1), change nothing.
			if (fillOpacity.Length > 0)
			{
				if (!double.TryParse(fillOpacity, NumberStyles.Float, CultureInfo.InvariantCulture, out fOpaInt))
					fOpaInt = 1.0f;
			}

			if (fOpaInt == 0)
				fill = null;

			// A colour in a pattern colour space, as the gradient path yields, gets a pattern
			// brush. Any other colour gets a plain brush.
			containerMap = fill != null ? fill.ColorSpace.Type != PdfColorSpaceType.Pattern ? new PdfBrush(fill) : new PdfPatternBrush(fill as PdfPatternColor) : null;

			// A zero stroke width removes the pen just as a missing stroke does. A pattern stroke
			// gets a pattern pen.
			outputInstance = stroke != null && lw != 0 ? stroke.ColorSpace.Type != PdfColorSpaceType.Pattern ? new PdfPen(stroke, lw) : new PdfPatternPen(stroke as PdfPatternColor, lw) : null;

			// Cap, join and dash settings are applied only when a pen exists.
			if (outputInstance != null)
			{
				outputInstance.LineCap = lc;
				outputInstance.LineJoin = lj;
				outputInstance.DashOffset = lpOff;
				outputInstance.DashPattern = lpDash;
			}
		}

		/// <summary>
		/// Maps SVG stroke-linecap keywords to PDF caps. "butt" and unknown values return the
		/// default passed in, so the caller's default decides what butt produces.
		/// </summary>
		internal static PdfLineCap GetLineCap(string currentCancel, PdfLineCap previousManager)
		{
			switch (currentCancel)
			{
				case "butt":
					break;
				case "round":
					previousManager = PdfLineCap.Round;
					break;
				case "square":
					previousManager = PdfLineCap.Square;
					break;
			}

			return previousManager;
		}

		/// <summary>
		/// Maps SVG stroke-linejoin keywords to PDF joins. "miter" and unknown values return the
		/// default passed in.
		/// </summary>
		internal static PdfLineJoin GetLineJoin(string currentCancel, PdfLineJoin previousManager)
		{
			switch (currentCancel)
			{
				case "miter":
					break;
				case "round":
					previousManager = PdfLineJoin.Round;
					break;
				case "bevel":
					previousManager = PdfLineJoin.Bevel;
					break;
			}

			return previousManager;
		}

		/// <summary>
		/// Discards the percent flag, so "50%" returns 50, not 0.5.
		/// </summary>
		internal static double GetAttributeValue(string currentCancel, double previousManager)
		{
			bool unused;

			return GetAttributeOpacityValue(currentCancel, previousManager, out unused);
		}

		/// <summary>
		/// Parses a number with an optional unit and returns it in points (1/72 inch). Example:
		/// "2.54cm" gives 72. The units px, pt and em are taken as 1:1. A trailing "%" only sets
		/// the flag; the number itself is not divided. When parsing fails, the default passed in
		/// is returned.
		/// </summary>
		internal static double GetAttributeOpacityValue(string currentCancel, double previousManager, out bool activeNode)
		{
			activeNode = false;
			double result = previousManager;
			double mult = 1;

			currentCancel = currentCancel.Trim();

			// For "50%" the flag is set and 50 is parsed. The percent sign is removed before the
			// unit test, so "5cm%" is still read as centimetres.
			if (currentCancel.EndsWith("%"))
			{
				activeNode = true;
				currentCancel = currentCancel.Substring(0, currentCancel.Length - 1);
			}

			if (currentCancel.EndsWith("cm"))
			{
				mult = 28.346456692913385D;
				currentCancel = currentCancel.Substring(0, currentCancel.Length - 2);
			}

			else if (currentCancel.EndsWith("mm"))
			{
				// Only one unit suffix is stripped. "10mm" gives 10 × 2.8346 ≈ 28.35 points.
				mult = 2.834645669291339D;
				currentCancel = currentCancel.Substring(0, currentCancel.Length - 2);
			}

			else if (currentCancel.EndsWith("in"))
			{
				mult = 72;
				currentCancel = currentCancel.Substring(0, currentCancel.Length - 2);
			}

			else if (currentCancel.EndsWith("pt") || currentCancel.EndsWith("px") || currentCancel.EndsWith("em"))
			{
				currentCancel = currentCancel.Substring(0, currentCancel.Length - 2);
			}

			// The invariant culture makes the decimal separator always a point. Exponents such as
			// "1e2" and surrounding white space are accepted.
			bool parseSuccess = double.TryParse(currentCancel, NumberStyles.Float, CultureInfo.InvariantCulture, out result);

			return parseSuccess ? result * mult : previousManager;
		}

		internal static double GetAttributeValue(XmlNode currentCancel, XmlName previousManager, double activeNode)
		{
			bool unused;

			// Discards the percent flag, so callers needing fractions must use the overload with
			// the out flag.
			return GetAttributeValue(currentCancel, previousManager, activeNode, out unused);
		}

		/// <summary>
		/// Returns the default when the attribute is missing or does not parse.
		/// </summary>
		internal static double GetAttributeValue(XmlNode currentCancel, XmlName previousManager, double activeNode, out bool namesInstance)
		{
			namesInstance = false;

			double result = activeNode;
			string val = null;
			// The attribute is read from this node only, with no inheritance or style lookup.
			if (currentCancel.Attributes.TryGetValue(previousManager, out val))
				result = GetAttributeOpacityValue(val, activeNode, out namesInstance);

			return result;
		}

		/// <summary>
		/// A missing attribute keeps the default. A present value goes through ParseColor with that
		/// default, so "none" gives null and an unknown name keeps the default.
		/// </summary>
		internal static PdfColor GetAttributeColor(XmlNode currentCancel, XmlName previousManager, PdfColor activeNode)
		{
			PdfColor result = activeNode;
			string val = null;
			if (currentCancel.Attributes.TryGetValue(previousManager, out val))
				result = ParseColor(val, result);

			return result;
		}

		/// <summary>
		/// Returns null for "none", the default for an empty or unknown value, and an RGB colour
		/// for #rgb, #rrggbb, rgb(r,g,b) or one of the SVG named colours. Names are compared
		/// exactly after trimming, so case matters.
		/// </summary>
		internal static PdfColor ParseColor(string currentCancel, PdfColor previousManager)
		{
			PdfColor result = previousManager;
			currentCancel = currentCancel.Trim();

			if (currentCancel == "none")
				result = null;

			else if (currentCancel != "")
			{
				if (currentCancel.StartsWith("#"))
				{
					int red = 0;
					int green = 0;
					int blue = 0;

					// #rrggbb uses two digits per channel, and every other length is read as #rgb.
					// For "#abc" the digits give 10, 11 and 12, and ×16 + n turns them into 170,
					// 187 and 204.
					int szh = currentCancel.Length == 7 ? 2 : 1;

					// A digit that fails to parse leaves its channel at 0 instead of rejecting the
					// colour.
					bool pison = int.TryParse(currentCancel.Substring(1, szh), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out red);
					bool etrue = int.TryParse(currentCancel.Substring(1 + szh, szh), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out green);
					bool undf = int.TryParse(currentCancel.Substring(1 + 2 * szh, szh), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out blue);

					if (szh == 1)
					{
						red = red * 16 + red;
						green = green * 16 + green;
						blue = blue * 16 + blue;
					}

					result = new PdfRgbColor((byte)red, (byte)green, (byte)blue);
				}

				else if (currentCancel.StartsWith("rgb"))
				{
					// "rgb(255, 0, 0)" loses "rgb" and both brackets, and splits into "255", " 0",
					// " 0". Integer parsing allows the surrounding spaces.
					currentCancel = currentCancel.Substring(3);
					currentCancel = currentCancel.Replace("(", "");
					currentCancel = currentCancel.Replace(")", "");

					string[] rgbs = currentCancel.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

					// Any component count other than three keeps the default. A component that
					// does not parse as an integer, such as "50%", becomes 0.
					if (rgbs.Length == 3)
					{
						int red = 0, green = 0, blue = 0;

						bool annotation = int.TryParse(rgbs[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out red);
						bool action = int.TryParse(rgbs[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out green);

						int.TryParse(rgbs[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out blue);

						result = new PdfRgbColor((byte)red, (byte)green, (byte)blue);
					}
				}

				else if (currentCancel == "aliceblue")
					result = new PdfRgbColor((byte)240, (byte)248, (byte)255);

				else if (currentCancel == "antiquewhite")
					result = new PdfRgbColor((byte)250, (byte)235, (byte)215);

				else if (currentCancel == "aqua")
					result = new PdfRgbColor((byte)000, (byte)255, (byte)255);

				else if (currentCancel == "aquamarine")
					result = new PdfRgbColor((byte)127, (byte)255, (byte)212);

				else if (currentCancel == "azure")
					result = new PdfRgbColor((byte)240, (byte)255, (byte)255);

				else if (currentCancel == "beige")
					result = new PdfRgbColor((byte)245, (byte)245, (byte)220);

				else if (currentCancel == "bisque")
					result = new PdfRgbColor((byte)255, (byte)228, (byte)196);

				else if (currentCancel == "black")
					result = new PdfRgbColor((byte)000, (byte)000, (byte)000);

				else if (currentCancel == "blanchedalmond")
					result = new PdfRgbColor((byte)255, (byte)235, (byte)205);

				else if (currentCancel == "blue")
					result = new PdfRgbColor((byte)000, (byte)000, (byte)255);

				else if (currentCancel == "blueviolet")
					result = new PdfRgbColor((byte)138, (byte)043, (byte)226);

				else if (currentCancel == "brown")
					result = new PdfRgbColor((byte)165, (byte)042, (byte)042);

				else if (currentCancel == "burlywood")
					result = new PdfRgbColor((byte)222, (byte)184, (byte)135);

				else if (currentCancel == "cadetblue")
					result = new PdfRgbColor((byte)095, (byte)158, (byte)160);

				else if (currentCancel == "chartreuse")
					result = new PdfRgbColor((byte)127, (byte)255, (byte)000);

				else if (currentCancel == "chocolate")
					result = new PdfRgbColor((byte)210, (byte)105, (byte)030);

				else if (currentCancel == "coral")
					result = new PdfRgbColor((byte)255, (byte)127, (byte)080);

				else if (currentCancel == "cornflowerblue")
					result = new PdfRgbColor((byte)100, (byte)149, (byte)237);

				else if (currentCancel == "cornsilk")
					result = new PdfRgbColor((byte)255, (byte)248, (byte)220);

				else if (currentCancel == "crimson")
					result = new PdfRgbColor((byte)220, (byte)020, (byte)060);

				else if (currentCancel == "cyan")
					result = new PdfRgbColor((byte)000, (byte)255, (byte)255);

				else if (currentCancel == "darkblue")
					result = new PdfRgbColor((byte)000, (byte)000, (byte)139);

				else if (currentCancel == "darkcyan")
					result = new PdfRgbColor((byte)000, (byte)139, (byte)139);

				else if (currentCancel == "darkgoldenrod")
					result = new PdfRgbColor((byte)184, (byte)134, (byte)011);

				else if (currentCancel == "darkgray")
					result = new PdfRgbColor((byte)169, (byte)169, (byte)169);

				else if (currentCancel == "darkgreen")
					result = new PdfRgbColor((byte)000, (byte)100, (byte)000);

				else if (currentCancel == "darkgrey")
					result = new PdfRgbColor((byte)169, (byte)169, (byte)169);

				else if (currentCancel == "darkkhaki")
					result = new PdfRgbColor((byte)189, (byte)183, (byte)107);

				else if (currentCancel == "darkmagenta")
					result = new PdfRgbColor((byte)139, (byte)000, (byte)139);

				else if (currentCancel == "darkolivegreen")
					result = new PdfRgbColor((byte)085, (byte)107, (byte)047);

				else if (currentCancel == "darkorange")
					result = new PdfRgbColor((byte)255, (byte)140, (byte)000);

				else if (currentCancel == "darkorchid")
					result = new PdfRgbColor((byte)153, (byte)050, (byte)204);

				else if (currentCancel == "darkred")
					result = new PdfRgbColor((byte)139, (byte)000, (byte)000);

				else if (currentCancel == "darksalmon")
					result = new PdfRgbColor((byte)233, (byte)150, (byte)122);

				else if (currentCancel == "darkseagreen")
					result = new PdfRgbColor((byte)143, (byte)188, (byte)143);

				else if (currentCancel == "darkslateblue")
					result = new PdfRgbColor((byte)072, (byte)061, (byte)139);

				else if (currentCancel == "darkslategray")
					result = new PdfRgbColor((byte)047, (byte)079, (byte)079);

				else if (currentCancel == "darkslategrey")
					result = new PdfRgbColor((byte)047, (byte)079, (byte)079);

				else if (currentCancel == "darkturquoise")
					result = new PdfRgbColor((byte)000, (byte)206, (byte)209);

				else if (currentCancel == "darkviolet")
					result = new PdfRgbColor((byte)148, (byte)000, (byte)211);

				else if (currentCancel == "deeppink")
					result = new PdfRgbColor((byte)255, (byte)020, (byte)147);

				else if (currentCancel == "deepskyblue")
					result = new PdfRgbColor((byte)000, (byte)191, (byte)255);

				else if (currentCancel == "dimgray")
					result = new PdfRgbColor((byte)105, (byte)105, (byte)105);

				else if (currentCancel == "dimgrey")
					result = new PdfRgbColor((byte)105, (byte)105, (byte)105);

				else if (currentCancel == "dodgerblue")
					result = new PdfRgbColor((byte)030, (byte)144, (byte)255);

				else if (currentCancel == "firebrick")
					result = new PdfRgbColor((byte)178, (byte)034, (byte)034);

				else if (currentCancel == "floralwhite")
					result = new PdfRgbColor((byte)255, (byte)250, (byte)240);

				else if (currentCancel == "forestgreen")
					result = new PdfRgbColor((byte)034, (byte)139, (byte)034);

				else if (currentCancel == "fuchsia")
					result = new PdfRgbColor((byte)255, (byte)000, (byte)255);

				else if (currentCancel == "gainsboro")
					result = new PdfRgbColor((byte)220, (byte)220, (byte)220);

				else if (currentCancel == "ghostwhite")
					result = new PdfRgbColor((byte)248, (byte)248, (byte)255);

				else if (currentCancel == "gold")
					result = new PdfRgbColor((byte)255, (byte)215, (byte)000);

				else if (currentCancel == "goldenrod")
					result = new PdfRgbColor((byte)218, (byte)165, (byte)032);

				else if (currentCancel == "gray")
					result = new PdfRgbColor((byte)128, (byte)128, (byte)128);

				else if (currentCancel == "green")
					result = new PdfRgbColor((byte)000, (byte)128, (byte)000);

				else if (currentCancel == "greenyellow")
					result = new PdfRgbColor((byte)173, (byte)255, (byte)047);

				else if (currentCancel == "grey")
					result = new PdfRgbColor((byte)128, (byte)128, (byte)128);

				else if (currentCancel == "honeydew")
					result = new PdfRgbColor((byte)240, (byte)255, (byte)240);

				else if (currentCancel == "hotpink")
					result = new PdfRgbColor((byte)255, (byte)105, (byte)180);

				else if (currentCancel == "indianred")
					result = new PdfRgbColor((byte)205, (byte)092, (byte)092);

				else if (currentCancel == "indigo")
					result = new PdfRgbColor((byte)075, (byte)000, (byte)130);

				else if (currentCancel == "ivory")
					result = new PdfRgbColor((byte)255, (byte)255, (byte)240);

				else if (currentCancel == "khaki")
					result = new PdfRgbColor((byte)240, (byte)230, (byte)140);

				else if (currentCancel == "lavender")
					result = new PdfRgbColor((byte)230, (byte)230, (byte)250);

				else if (currentCancel == "lavenderblush")
					result = new PdfRgbColor((byte)255, (byte)240, (byte)245);

				else if (currentCancel == "lawngreen")
					result = new PdfRgbColor((byte)124, (byte)252, (byte)000);

				else if (currentCancel == "lemonchiffon")
					result = new PdfRgbColor((byte)255, (byte)250, (byte)205);

				else if (currentCancel == "lightblue")
					result = new PdfRgbColor((byte)173, (byte)216, (byte)230);

				else if (currentCancel == "lightcoral")
					result = new PdfRgbColor((byte)240, (byte)128, (byte)128);

				else if (currentCancel == "lightcyan")
					result = new PdfRgbColor((byte)224, (byte)255, (byte)255);

				else if (currentCancel == "lightgoldenrodyellow")
					result = new PdfRgbColor((byte)250, (byte)250, (byte)210);

				else if (currentCancel == "lightgray")
					result = new PdfRgbColor((byte)211, (byte)211, (byte)211);

				else if (currentCancel == "lightgreen")
					result = new PdfRgbColor((byte)144, (byte)238, (byte)144);

				else if (currentCancel == "lightgrey")
					result = new PdfRgbColor((byte)211, (byte)211, (byte)211);

				else if (currentCancel == "lightpink")
					result = new PdfRgbColor((byte)255, (byte)182, (byte)193);

				else if (currentCancel == "lightsalmon")
					result = new PdfRgbColor((byte)255, (byte)160, (byte)122);

				else if (currentCancel == "lightseagreen")
					result = new PdfRgbColor((byte)032, (byte)178, (byte)170);

				else if (currentCancel == "lightskyblue")
					result = new PdfRgbColor((byte)135, (byte)206, (byte)250);

				else if (currentCancel == "lightslategray")
					result = new PdfRgbColor((byte)119, (byte)136, (byte)153);

				else if (currentCancel == "lightslategrey")
					result = new PdfRgbColor((byte)119, (byte)136, (byte)153);

				else if (currentCancel == "lightsteelblue")
					result = new PdfRgbColor((byte)176, (byte)196, (byte)222);

				else if (currentCancel == "lightyellow")
					result = new PdfRgbColor((byte)255, (byte)255, (byte)224);

				else if (currentCancel == "lime")
					result = new PdfRgbColor((byte)000, (byte)255, (byte)000);

				else if (currentCancel == "limegreen")
					result = new PdfRgbColor((byte)050, (byte)205, (byte)050);

				else if (currentCancel == "linen")
					result = new PdfRgbColor((byte)250, (byte)240, (byte)230);

				else if (currentCancel == "magenta")
					result = new PdfRgbColor((byte)255, (byte)000, (byte)255);

				else if (currentCancel == "maroon")
					result = new PdfRgbColor((byte)128, (byte)000, (byte)000);

				else if (currentCancel == "mediumaquamarine")
					result = new PdfRgbColor((byte)102, (byte)205, (byte)170);

				else if (currentCancel == "mediumblue")
					result = new PdfRgbColor((byte)000, (byte)000, (byte)205);

				else if (currentCancel == "mediumorchid")
					result = new PdfRgbColor((byte)186, (byte)085, (byte)211);

				else if (currentCancel == "mediumpurple")
					result = new PdfRgbColor((byte)147, (byte)112, (byte)219);

				else if (currentCancel == "mediumseagreen")
					result = new PdfRgbColor((byte)060, (byte)179, (byte)113);

				else if (currentCancel == "mediumslateblue")
					result = new PdfRgbColor((byte)123, (byte)104, (byte)238);

				else if (currentCancel == "mediumspringgreen")
					result = new PdfRgbColor((byte)000, (byte)250, (byte)154);

				else if (currentCancel == "mediumturquoise")
					result = new PdfRgbColor((byte)072, (byte)209, (byte)204);

				else if (currentCancel == "mediumvioletred")
					result = new PdfRgbColor((byte)199, (byte)021, (byte)133);

				else if (currentCancel == "midnightblue")
					result = new PdfRgbColor((byte)025, (byte)025, (byte)112);

				else if (currentCancel == "mintcream")
					result = new PdfRgbColor((byte)245, (byte)255, (byte)250);

				else if (currentCancel == "mistyrose")
					result = new PdfRgbColor((byte)255, (byte)228, (byte)225);

				else if (currentCancel == "moccasin")
					result = new PdfRgbColor((byte)255, (byte)228, (byte)181);

				else if (currentCancel == "navajowhite")
					result = new PdfRgbColor((byte)255, (byte)222, (byte)173);

				else if (currentCancel == "navy")
					result = new PdfRgbColor((byte)000, (byte)000, (byte)128);

				else if (currentCancel == "oldlace")
					result = new PdfRgbColor((byte)253, (byte)245, (byte)230);

				else if (currentCancel == "olive")
					result = new PdfRgbColor((byte)128, (byte)128, (byte)000);

				else if (currentCancel == "olivedrab")
					result = new PdfRgbColor((byte)107, (byte)142, (byte)035);

				else if (currentCancel == "orange")
					result = new PdfRgbColor((byte)255, (byte)165, (byte)000);

				else if (currentCancel == "orangered")
					result = new PdfRgbColor((byte)255, (byte)069, (byte)000);

				else if (currentCancel == "orchid")
					result = new PdfRgbColor((byte)218, (byte)112, (byte)214);

				else if (currentCancel == "palegoldenrod")
					result = new PdfRgbColor((byte)238, (byte)232, (byte)170);

				else if (currentCancel == "palegreen")
					result = new PdfRgbColor((byte)152, (byte)251, (byte)152);

				else if (currentCancel == "paleturquoise")
					result = new PdfRgbColor((byte)175, (byte)238, (byte)238);

				else if (currentCancel == "palevioletred")
					result = new PdfRgbColor((byte)219, (byte)112, (byte)147);

				else if (currentCancel == "papayawhip")
					result = new PdfRgbColor((byte)255, (byte)239, (byte)213);

				else if (currentCancel == "peachpuff")
					result = new PdfRgbColor((byte)255, (byte)218, (byte)185);

				else if (currentCancel == "peru")
					result = new PdfRgbColor((byte)205, (byte)133, (byte)063);

				else if (currentCancel == "pink")
					result = new PdfRgbColor((byte)255, (byte)192, (byte)203);

				else if (currentCancel == "plum")
					result = new PdfRgbColor((byte)221, (byte)160, (byte)221);

				else if (currentCancel == "powderblue")
					result = new PdfRgbColor((byte)176, (byte)224, (byte)230);

				else if (currentCancel == "purple")
					result = new PdfRgbColor((byte)128, (byte)000, (byte)128);

				else if (currentCancel == "red")
					result = new PdfRgbColor((byte)255, (byte)000, (byte)000);

				else if (currentCancel == "rosybrown")
					result = new PdfRgbColor((byte)188, (byte)143, (byte)143);

				else if (currentCancel == "royalblue")
					result = new PdfRgbColor((byte)065, (byte)105, (byte)225);

				else if (currentCancel == "saddlebrown")
					result = new PdfRgbColor((byte)139, (byte)069, (byte)019);

				else if (currentCancel == "salmon")
					result = new PdfRgbColor((byte)250, (byte)128, (byte)114);

				else if (currentCancel == "sandybrown")
					result = new PdfRgbColor((byte)244, (byte)164, (byte)096);

				else if (currentCancel == "seagreen")
					result = new PdfRgbColor((byte)046, (byte)139, (byte)087);

				else if (currentCancel == "seashell")
					result = new PdfRgbColor((byte)255, (byte)245, (byte)238);

				else if (currentCancel == "sienna")
					result = new PdfRgbColor((byte)160, (byte)082, (byte)045);

				else if (currentCancel == "silver")
					result = new PdfRgbColor((byte)192, (byte)192, (byte)192);

				else if (currentCancel == "skyblue")
					result = new PdfRgbColor((byte)135, (byte)206, (byte)235);

				else if (currentCancel == "slateblue")
					result = new PdfRgbColor((byte)106, (byte)090, (byte)205);

				else if (currentCancel == "slategray")
					result = new PdfRgbColor((byte)112, (byte)128, (byte)144);

				else if (currentCancel == "slategrey")
					result = new PdfRgbColor((byte)112, (byte)128, (byte)144);

				else if (currentCancel == "snow")
					result = new PdfRgbColor((byte)255, (byte)250, (byte)250);

				else if (currentCancel == "springgreen")
					result = new PdfRgbColor((byte)000, (byte)255, (byte)127);

				else if (currentCancel == "steelblue")
					result = new PdfRgbColor((byte)070, (byte)130, (byte)180);

				else if (currentCancel == "tan")
					result = new PdfRgbColor((byte)210, (byte)180, (byte)140);

				else if (currentCancel == "teal")
					result = new PdfRgbColor((byte)000, (byte)128, (byte)128);

				else if (currentCancel == "thistle")
					result = new PdfRgbColor((byte)216, (byte)191, (byte)216);

				else if (currentCancel == "tomato")
					result = new PdfRgbColor((byte)255, (byte)099, (byte)071);

				else if (currentCancel == "turquoise")
					result = new PdfRgbColor((byte)064, (byte)224, (byte)208);

				else if (currentCancel == "violet")
					result = new PdfRgbColor((byte)238, (byte)130, (byte)238);

				else if (currentCancel == "wheat")
					result = new PdfRgbColor((byte)245, (byte)222, (byte)179);

				else if (currentCancel == "white")
					result = new PdfRgbColor((byte)255, (byte)255, (byte)255);

				else if (currentCancel == "whitesmoke")
					result = new PdfRgbColor((byte)245, (byte)245, (byte)245);

				else if (currentCancel == "yellow")
					result = new PdfRgbColor((byte)255, (byte)255, (byte)000);

				else if (currentCancel == "yellowgreen")
					result = new PdfRgbColor((byte)154, (byte)205, (byte)050);
			}

			return result;
		}

		/// <summary>
		/// Splits CSS declarations such as "fill:red; stroke:blue" into the map {fill → red, stroke
		/// → blue}. Keys and values are trimmed, and a repeated key keeps its last value. Empty
		/// segments, such as the one after a trailing semicolon, are skipped. Only the text between
		/// the first and second colon becomes the value.
		/// </summary>
		internal static Dictionary<string, string> ParseStyle(string currentCancel)
		{
			Dictionary<string, string> styleTable = new Dictionary<string, string>();

			string[] styles = currentCancel.Split(new char[] { ';' });

			string key = "";
			string[] keyval;

			for (int j = 0; j < styles.Length; j++)
			{
				keyval = styles[j].Split(new char[] { ':' });

				key = keyval[0].Trim();
				if (key != "")
					styleTable[key] = keyval[1].Trim();
			}

			return styleTable;
		}

		/// <summary>
		/// Parses an SVG transform list into a matrix, or returns null when the attribute is
		/// absent. Splitting on brackets pairs each name with its argument text: "translate(10,20)
		/// scale(2)" gives ["translate", "10,20", " scale", "2"], read two at a time. Unknown names
		/// such as skewX are skipped, and the recognised steps are applied to the matrix in list
		/// order.
		/// </summary>
		internal static PdfMatrix GetTransform(XmlNode currentCancel, XmlName previousManager)
		{
			PdfMatrix result = null;
			string val = null;
			if (currentCancel.Attributes.TryGetValue(previousManager, out val))
			{
				result = new PdfMatrix();

				string[] trans = val.Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
				string curtrans;

				string[] transargs;

				for (int j = 0; j < trans.Length - 1; j += 2)
				{
					curtrans = trans[j].Trim();
					if (curtrans == "translate")
					{
						transargs = trans[j + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
						double tx = 0;
						bool parseSuccess = double.TryParse(transargs[0], NumberStyles.Float, CultureInfo.InvariantCulture, out tx);
						double ty = 0;
						// A missing second argument leaves ty at 0, so translate(5) moves along x
						// only.
						if (transargs.Length > 1)
							parseSuccess = double.TryParse(transargs[1], NumberStyles.Float, CultureInfo.InvariantCulture, out ty);

						result.Translate(tx, ty);
					}
					else if (curtrans == "rotate")
					{
						transargs = trans[j + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
						double ang = 0;
						// Only the angle is read. The centre arguments of rotate(a, cx, cy) are
						// ignored.
						bool parseSuccess = double.TryParse(transargs[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out ang);

						result.Rotate(ang);
					}
					else if (curtrans == "scale")
					{
						transargs = trans[j + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
						double sx = 0;
						bool parseSuccess = double.TryParse(transargs[0], NumberStyles.Float, CultureInfo.InvariantCulture, out sx);
						// sy defaults to sx, so scale(2) scales both axes by 2.
						double sy = sx;
						if (transargs.Length > 1)
							parseSuccess = double.TryParse(transargs[1], NumberStyles.Float, CultureInfo.InvariantCulture, out sy);

						result.Scale(sx, sy);
					}
					else if (curtrans == "matrix")
					{
						// All six numbers must be present, since indexes up to 5 are read. A
						// number that fails to parse becomes 0, and the six are passed to
						// PdfMatrix in the order written.
						transargs = trans[j + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
						double f = 0;
						double.TryParse(transargs[0], NumberStyles.Float, CultureInfo.InvariantCulture, out f);
						double a = 0;
						bool parseSuccess = double.TryParse(transargs[1], NumberStyles.Float, CultureInfo.InvariantCulture, out a);
						double b = 0;
						double.TryParse(transargs[2], NumberStyles.Float, CultureInfo.InvariantCulture, out b);
						double c = 0;
						double.TryParse(transargs[3], NumberStyles.Float, CultureInfo.InvariantCulture, out c);
						double d = 0;
						parseSuccess = double.TryParse(transargs[4], NumberStyles.Float, CultureInfo.InvariantCulture, out d);
						double e = 0;
						parseSuccess = double.TryParse(transargs[5], NumberStyles.Float, CultureInfo.InvariantCulture, out e);

						result.Multiply(new PdfMatrix(f, a, b, c, d, e));
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Finds a presentation value by walking from the node up to the root. At each level it
		/// takes the attribute first, then the node's inline style entries, then the stylesheet
		/// rule for its class (".name"), then the rule for its element name; later sources never
		/// overwrite earlier ones. The walk stops at the first level where the name is known, so a
		/// nearer ancestor wins. Returns "" when no level supplies the value.
		/// </summary>
		internal static string GetStyleAttributeValue(XmlNode currentCancel, XmlName previousManager)
		{
			string val = "";
			Dictionary<string, string> resMap = new Dictionary<string, string>();
			XmlName classid = new XmlName("class");

			for (XmlNode test = currentCancel; test != null; test = test.ParentNode)
			{
				if (test.Attributes.TryGetValue(previousManager, out val))
				{
					// The value is stored by plain assignment, so at this level the attribute
					// beats any inline style or stylesheet entry with the same name. Entries
					// gathered at lower levels stay in the map.
					resMap[previousManager.Value] = val;
				}

				Dictionary<string, string> htmlStyle = test.Style;

				if (htmlStyle != null)
				{
					foreach (KeyValuePair<string, string> hs in htmlStyle)
					{
						if (!resMap.ContainsKey(hs.Key))
						{
							resMap[hs.Key] = hs.Value;
						}
					}
				}

				if (test.Document.Css != null)
				{
					string classstr = null;
					// The whole class attribute is one key, so class="a b" looks up ".a b", not
					// ".a" and ".b".
					if (test.Attributes.TryGetValue(classid, out classstr))
					{
						if (test.Document.Css.ContainsKey("." + classstr))
						{
							foreach (KeyValuePair<string, string> hs in test.Document.Css["." + classstr])
							{
								if (!resMap.ContainsKey(hs.Key))
								{
									resMap[hs.Key] = hs.Value;
								}
							}
						}
					}

					if (test.Document.Css.ContainsKey(test.Name.Value))
					{
						foreach (KeyValuePair<string, string> hs in test.Document.Css[test.Name.Value])
						{
							if (!resMap.ContainsKey(hs.Key))
							{
								resMap[hs.Key] = hs.Value;
							}
						}
					}
				}

				// For <g fill="red"><rect style="stroke:blue"/></g>, asking for fill on the rect
				// finds only stroke at the rect level. The walk moves up and returns "red" from
				// the group's attribute.
				if (resMap.TryGetValue(previousManager.Value, out val))
					break;
			}

			// A failed final lookup leaves val null. It becomes "" so callers can use Length or
			// StartsWith without a null check.
			if (val == null)
				val = "";

			return val;
		}

		/// <summary>
		/// Converts an SVG arc from end-point form to centre form. The inputs are the start and end
		/// points, radii rx (activeNode) and ry (namesInstance), the x-axis rotation in degrees
		/// (outputInstance), the large-arc flag (containerMap) and the sweep flag (keywordsToken).
		/// Returns [rx, ry, cx, cy, start angle, sweep angle], with angles in degrees and the radii
		/// possibly enlarged. Going from (0,0) to (2,0) with radii 1, no rotation, a small arc and
		/// sweep on gives [1, 1, 1, 0, 180, 180].
		/// </summary>
		internal static double[] GetCoords(PdfPoint currentCancel, PdfPoint previousManager, double activeNode, double namesInstance, double outputInstance, bool containerMap, bool keywordsToken)
		{
			double[] result = new double[6];

			double x1 = currentCancel.X;
			double y1 = currentCancel.Y;
			double x2 = previousManager.X;
			double y2 = previousManager.Y;

			// Half the chord, rotated by the negative axis angle into the ellipse's own frame,
			// gives the start point relative to the chord midpoint as (x1p, y1p).
			double dx2 = (x1 - x2) / 2;
			double dy2 = (y1 - y2) / 2;
			double phi = outputInstance * Math.PI / 180;
			double cosTheta = Math.Cos(phi);
			double sinTheta = Math.Sin(phi);
			double x1p = cosTheta * dx2 + sinTheta * dy2;
			double y1p = -sinTheta * dx2 + cosTheta * dy2;

			// Negative radii are used as their absolute values.
			activeNode = Math.Abs(activeNode);
			namesInstance = Math.Abs(namesInstance);

			double rxsq = activeNode * activeNode;
			double rysq = namesInstance * namesInstance;
			double x1psq = x1p * x1p;
			double y1psq = y1p * y1p;

			double radiiCheck = x1psq / rxsq + y1psq / rysq;

			// Radii too small to span the two points are scaled up uniformly until the ellipse
			// just fits. From (0,0) to (4,0) with radii 1, radiiCheck is 4, so both radii become
			// 2.
			if (radiiCheck > 1)
			{
				activeNode = Math.Sqrt(radiiCheck) * activeNode;
				namesInstance = Math.Sqrt(radiiCheck) * namesInstance;
				rxsq = activeNode * activeNode;
				rysq = namesInstance * namesInstance;
			}

			// Two centres fit the same chord, one on each side. Equal large-arc and sweep flags
			// pick the negative root.
			int doassignclass = containerMap == keywordsToken ? -1 : 1;

			double sub = (rxsq * rysq - rxsq * y1psq - rysq * x1psq) / (rxsq * y1psq + rysq * x1psq);
			// After scaling, rounding can push the radicand slightly below zero. Clamping it to 0
			// puts the centre on the chord midpoint, as in the example above.
			sub = sub < 0 ? 0 : sub;

			double coef = doassignclass * Math.Sqrt(sub);
			double cxp = coef * ((activeNode * y1p) / namesInstance);
			double cyp = coef * (-(namesInstance * x1p) / activeNode);

			double a = (x1 + x2) / 2;
			double b = (y1 + y2) / 2;

			// Rotates the centre back from the ellipse frame and moves it to the chord midpoint.
			double cx = a + (cosTheta * cxp - sinTheta * cyp);
			double cy = b + (sinTheta * cxp + cosTheta * cyp);

			double vx1 = x1p - cxp;
			double vy1 = y1p - cyp;
			double vx2 = -x1p - cxp;
			double vy2 = -y1p - cyp;

			double len = Math.Sqrt(vx1 * vx1 + vy1 * vy1);
			double val = vx1;

			// The start angle is that of the vector from the centre to the start point, with its
			// sign taken from the y part, so it lies within −180..180.
			double angle1 = (vy1 < 0 ? -1.0 : 1.0) * Math.Acos(val / len);

			angle1 = angle1 * 180 / Math.PI;

			len = Math.Sqrt((vx1 * vx1 + vy1 * vy1) * (vx2 * vx2 + vy2 * vy2));
			val = vx1 * vx2 + vy1 * vy2;
			// The angle between the start and end vectors is signed by their cross product. In the
			// example, the vectors (−1,0) and (1,0) give 180.
			double angleD = (vx1 * vy2 - vy1 * vx2 < 0 ? -1.0 : 1.0) * Math.Acos(val / len);

			angleD = angleD * 180 / Math.PI;
			// Forces the sweep direction to match the flag: without sweep the angle is made
			// negative, and with sweep it is made positive. The modulo below then keeps both
			// angles within one turn.
			if (!keywordsToken && angleD > 0)
				angleD -= 360;
			else if (keywordsToken && angleD < 0)
				angleD += 360;

			angleD %= 360;
			angle1 %= 360;

			result[0] = activeNode;
			result[1] = namesInstance;
			result[2] = cx;
			result[3] = cy;
			result[4] = angle1;
			result[5] = angleD;

			return result;
		}
	}
}
