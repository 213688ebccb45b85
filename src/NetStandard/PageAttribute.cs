/*
 * Writes a redacted copy of a PDF content stream into outputStream while the base class parses it,
 * one operator at a time through HandleOperator. Text operators whose glyphs fall in a redaction
 * rectangle are rewritten as TJ arrays in which the hidden runs become negative spacing numbers.
 * Image XObjects get their pixels cleared and are re-encoded in place, and form XObjects are
 * parsed again by a nested instance so that their content can be replaced. Other operators are
 * copied byte for byte from the scanner's input, using operatorStartIndex and operatorEndIndex.
 * The rectangles, content types and match flags come from the ProcessEditor context as parallel
 * lists that share one index.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Redaction;
using Mivoza.Pdf.Core.Filters;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Content parser subclass whose operator callbacks emit output rather than only track state;
	/// the context is expected to be a ProcessEditor, since it is cast to both ResourceProvider and
	/// ProcessEditor.
	/// </summary>
	internal class PageAttribute : GroupFactory
	{
		// 存储最后一个绘制操作的操作码
		private PdfContentStreamOperatorType lastOperator;
		// 用于读取和写入数据的缓冲区
		private byte[] copyBuffer;
		// 带状存储器，用于收集处理后的字节流数据
		private PdfBlockStream outputStream;

		// 默认构造函数
		internal PageAttribute()
				: base()
		{
			// 实例化存储器和缓冲区
			outputStream = new PdfBlockStream();
			// Copy buffer of 16 KB; an operator longer than this is copied in several passes.
			copyBuffer = new byte[0x4000];
		}

		// 带参构造函数，接受一个图形状态对象作为参数
		internal PageAttribute(PdfGraphicsState graphicsState)
				: base(graphicsState)
		{
			// 实例化存储器和缓冲区
			outputStream = new PdfBlockStream();
			copyBuffer = new byte[0x4000];
		}

		// 输出流的访问器和修改器
		internal PdfBlockStream DeploySelection
		{
			get
			{
				return outputStream;
			}

			// Replacing the stream sends all later output to the new one; RedactForm gives each
			// nested instance a fresh stream before parsing.
			set
			{
				outputStream = value;
			}
		}
		
		// 处理绘图操作
		public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			//如果是显示文本的操作
			long length = this.operatorEndIndex - this.operatorStartIndex;
			// These three show operators go to the base class; the QuotePackage override below
			// writes either a TJ replacement or the original bytes for them.
			if(op == PdfContentStreamOperatorType.ShowText || 
				op == PdfContentStreamOperatorType.ShowText3 || 
				op == PdfContentStreamOperatorType.ShowText4)
			{
				base.HandleOperator(op, doubleOperands, objectOperands);
			}
			else if (op == PdfContentStreamOperatorType.ShowText2)
			{
				// Operand 0 is the operator's array, rebuilt against the graphics state on top of
				// the stack; none of the original bytes are copied for this operator.
				RedactTextArray(graphicsState.Peek(), this.context as ResourceProvider, objectOperands[0] as PdfCosArray);
			}			
			else if( op == PdfContentStreamOperatorType.DisplayXObject)
			{
				PdfCosDictionary resource =  (this.context as ResourceProvider).CurrentResources;
				PdfCosName name =  objectOperands[0] as PdfCosName;
				// The XObject is looked up by name in the resources that are current at this point
				// in the stream.
				PdfCosStream xobj = FindXObjectInResources(resource, name);
				if( xobj != null )
				{
					string subType = xobj.GetKeyValueAsString("/Subtype", "");
					if(subType == "/Image")
					{						 
						RedactImage(graphicsState.Peek(),this.context as ProcessEditor,xobj);
						// The Do operator is written again unchanged, because the image stream
						// itself was modified in place under the same name.
						FileHelper.BatchBuildStream(outputStream, name.Value + " Do\n");
					}
					else if(subType == "/Form")
					{
						RedactForm(graphicsState.Peek(), this.context as ProcessEditor, xobj);
						FileHelper.BatchBuildStream(outputStream, name.Value + " Do\n");
					}
				}
			}
			else
			{
				// The base state is updated first, then the rewind below moves the input back so
				// the operator's source bytes can be copied.
				base.HandleOperator(op, doubleOperands, objectOperands);
				// Remembers where the parser stopped so that the position can be put back after
				// the copy moves it.
				long parsedPosition = scanner.InputStream.Position;

				scanner.InputStream.Position = operatorStartIndex;
				// A short read would leave the remaining length positive and the loop would read
				// again from where it stopped; copying is done in chunks no larger than the 16 KB
				// buffer. Parsing goes on past an inline image's data, which the next operator
				// copies.
				while(length > 0)
				{
					int readed = (int)Math.Min(length, copyBuffer.Length);
					readed = scanner.InputStream.Read(copyBuffer, 0, readed);
					outputStream.Write(copyBuffer, 0, readed);   
					length -= readed;
				}
				// After the copy the position sits at operatorEndIndex; only BeginImage gets the
				// parser's own position back.
				if (op == PdfContentStreamOperatorType.BeginImage)
				{
					scanner.InputStream.Position = parsedPosition;
				}
			}
			this.lastOperator =op;
		}

		// 更新内容操作符
		protected internal override void QuotePackage(PdfGraphicsState graphicsState, ResourceProvider PdfContentCreateParameters, PdfCosString str,PdfContentStreamOperatorType operatorType )
		{
			//获取Tj操作符参数修改后的TJ操作符参数
			PdfCosArray array =  RedactText(graphicsState, PdfContentCreateParameters,  str, 0.0);
			//如果已经被修改
			if(array != null )
			{
				 //' 与 " 先换行（" 还先设置字间距和字符间距），TJ 不会做这些；另起一行，不与前一个操作符相连
				 if(operatorType == PdfContentStreamOperatorType.ShowText4)
				 {
					 // The spacing values are taken from the current graphics state and written as
					 // Tw and Tc ahead of the TJ.
					 FileHelper.BatchBuildStream(outputStream, "\n");
					 FileHelper.WriteDoubles(outputStream, graphicsState.WordSpacing);
					 FileHelper.BatchBuildStream(outputStream, "Tw ");
					 FileHelper.WriteDoubles(outputStream, graphicsState.CharacterSpacing);
					 FileHelper.BatchBuildStream(outputStream, "Tc");
				 }
				 // ShowText3 and ShowText4 both get T*; plain ShowText does not.
				 if(operatorType != PdfContentStreamOperatorType.ShowText)
				 {
					 FileHelper.BatchBuildStream(outputStream, "\nT*\n");
				 }
				 //写入修改后的TJ操作符参数
				 XmlFileResolver aaa = new XmlFileResolver(0, outputStream,new ContextProvider(), false);
				 // Serializes the rebuilt array into outputStream, just before the TJ keyword.
				 array.Save(aaa,0);
				 //写入TJ操作符，原操作符为Tj操作符
				 FileHelper.BatchBuildStream(outputStream, "TJ\n");
			}
			else
			{
				//重写原指令到流
				scanner.InputStream.Position = operatorStartIndex;
				// No glyph was hidden, so the original bytes are copied in buffer-sized chunks,
				// the same way HandleOperator copies them.
				long length = this.operatorEndIndex - this.operatorStartIndex;	
				while(length > 0)
				{
					int readed = (int) Math.Min(length, copyBuffer.Length);
					readed = scanner.InputStream.Read(copyBuffer, 0, readed);
					outputStream.Write(copyBuffer, 0, readed);   
					length -= readed;
				}
			}
		}

		/// <summary>
		/// Rebuilds a TJ array: each string is swapped for the pieces that RedactText returns, or
		/// kept when it returns null, and numbers and other elements are kept. Everything is
		/// written out as one TJ.
		/// </summary>
		private void RedactTextArray(PdfGraphicsState graphicsState, ResourceProvider PdfContentCreateParameters, PdfCosArray array)
		{
			FileHelper.BatchBuildStream(outputStream, "\n");			
			PdfCosArray  newArray = new PdfCosArray();

			// The last number seen so far, passed to RedactText for every string after it. For the
			// array [(AB) -120 (CD)], (AB) gets 0 and (CD) gets -120.
			double superscript = 0;
			for(int i = 0; i< array.Length; i++)
			{
				PdfCosString str = array[i] as PdfCosString;
				if(str != null)
				{
					PdfCosArray array1 =  RedactText(graphicsState, PdfContentCreateParameters,  str, superscript);
					if(array1 != null)
					{
						for(int j = 0; j<array1.Length; j++)
						{
							newArray.Add(array1[j]);
						}
						continue;
					}
					else
					{
						newArray.Add(str);
					}
				}
				else
				{
					newArray.Add(array[i]);
					if(array[i] is PdfCosNumber)
					{
						superscript = (array[i] as PdfCosNumber).Value;
					}
				}
			}			
			//保留其他TJ操作符参数
			XmlFileResolver file = new XmlFileResolver(0, outputStream,new ContextProvider(), false);
			newArray.Save(file,0);
			FileHelper.BatchBuildStream(outputStream, "TJ\n");			
		}

		/// <summary>
		/// Returns null when the font has no decoder or no metrics, or when no glyph matches.
		/// Otherwise it returns an array of kept byte strings and negative numbers, where each
		/// number replaces one run of hidden glyphs.
		/// </summary>
		private PdfCosArray RedactText(PdfGraphicsState graphicsState, ResourceProvider PdfContentCreateParameters, PdfCosString str, double supscript)
		{		
			PdfCosArray  array = null;

			//TJ操作符参数的值为被编码后的值
			byte[] bb =  str.BinaryValue;

			//是否有修改绘图操作数据
			ProcessEditor pdfCreateParameters = PdfContentCreateParameters as ProcessEditor;

			//如果字体对象被判断过
			if(PdfContentCreateParameters.FontDecoders.ContainsKey(graphicsState.FontDictionary))
			{
				//编码后的字符值翻译为Unicode字符
				List<PdfTextGlyph> gs = PdfContentCreateParameters.FontDecoders[graphicsState.FontDictionary].DecodeGlyphs(bb);

				for(int i=0; i<gs.Count;i ++)
				{
					gs[i].GlyphCorners[0].X = supscript;
				}				
				// CTM is combined with Tm; the scale of the product converts font size and
				// character spacing to page units.
				PdfMatrix matrix = new PdfMatrix(graphicsState.CTM);
				matrix.Multiply(graphicsState.Tm);
				PdfPoint point = matrix.GetScaleFromMatrix();

				PdfTextFragment  txf = new PdfTextFragment();
				txf.FontSize = graphicsState.FontSize;
				// For example, font size 12 with a vertical scale of 2 gives a transformed size of
				// 24.
				txf.TransformedFontSize=(graphicsState.FontSize*point.Y); 
				txf.Glyphs = new PdfTextGlyphCollection(gs);
				//从默认的字体度量获取字符宽度
				if(PdfContentCreateParameters.FontMetricsByFont.ContainsKey(graphicsState.FontDictionary))
				{
					PdfFontMetrics fontMetrics =  PdfContentCreateParameters.FontMetricsByFont[graphicsState.FontDictionary];					
					DisableEditor(txf, graphicsState, fontMetrics, null);

					int i;
					// Walks backwards so that removing a glyph never shifts one that has not been
					// checked yet; only glyphs with CharCode 0 whose text is a single space are
					// removed.
					for(i = txf.Glyphs.Count-1; i>=0; i--)
					{
						if(txf.Glyphs[i].CharCode == 0)
						{
							if(txf.Glyphs[i].Text == " ")
							{
								txf.Glyphs.RemoveGlyphAt(i);
							}
						}
					}

					//用于记录修改后分段修改字符的遮蔽结果
					List<int> flags = new List<int>();					
					// flags holds pairs of (start index, run length) for consecutive hidden
					// glyphs. If glyphs 2, 3, 4 and 7 match, the pairs extend to give [2,3,7,1].
					for(int j = 0; j < gs.Count; j++)
					{
						// The three lists in the context are read at the same index k, and the
						// loop breaks at the first rectangle that matches, so a glyph is counted
						// once.
						for(int k = 0; k < pdfCreateParameters.PrintBitmap.Count; k++)
						{
							//如果遮蔽类型包含文本
							if((pdfCreateParameters.ReduceContext[k]&PdfContentRedactType.Text) != 0 )
							{
								bool flag;
								// When AllocateStream is true, the glyph is tested with
								// AnyPointInRectangle; when false, it is tested with AllPointsInRectangle.
								if(pdfCreateParameters.AllocateStream[k]&&WindowScope.AnyPointInRectangle(pdfCreateParameters.PrintBitmap[k], gs[j].GlyphCorners))
								{
									flag = true;
								}
								else if(!pdfCreateParameters.AllocateStream[k] && WindowScope.AllPointsInRectangle(pdfCreateParameters.PrintBitmap[k], gs[j].GlyphCorners) )
								{
									flag = true;
								}
								else
								{
									flag = false;
								}
								//如果被遮蔽
								if(flag)
								{
									if(flags.Count == 0)
									{
										flags.Add(j);
										flags.Add(1);
										//一个字符只需要遮蔽一次
										break;
									}
									else
									{
										int c = flags.Count;
										if(flags[c-2]+flags[c-1] == j)
										{
											flags[c-1] = flags[c-1] + 1;
											//一个字符只需要遮蔽一次
											break;
										}
										else
										{																					
											flags.Add(j);
											flags.Add(1);
											//一个字符只需要遮蔽一次
											break;
										}
									}
								}
							}
						}
					}			

					//如果有被修改
					if(flags.Count > 0)
					{
						array = new PdfCosArray();
						PdfCosString str1 = null;
						List<byte> bytes = new List<byte>();
						double LayoutInformation= 0;
						int offset = 0;
						// For each run, the kept glyphs before it become one string and the run
						// itself becomes one number.
						for(int j = 0; j < flags.Count; j+=2)
						{
							//被遮蔽一组的起始下标
							int start = flags[j];
							//被遮蔽的这组的大小
							int size = flags[j+1];
							bytes.Clear();	
							//新增没有被遮蔽的TJ操作符标量
							for(int k = offset; k < start;k++)
							{
								// Writes the glyph code again as BytesCount bytes, most significant
								// byte first; for example, code 0x0102 with 2 bytes gives 01 02.
								int shift = (gs[k].BytesCount-1)*8;
								for(int i2 = 0; i2 < gs[k].BytesCount; i2++)
								{
									bytes.Add((byte)((gs[k].CharCode>>shift)&0xFF));
									shift -= 8;
								}
							}
							if(bytes.Count > 0)
							{
								str1 = new PdfCosString();
								str1.BinaryValue = bytes.ToArray();
								array.Add(str1);
							}

							//新增调整的字符间宽度
							LayoutInformation = 0.0;
							for(int k =start; k < start + size; k++)
							{
								// 字符间距不在字形宽度内，但每个被遮蔽的字符后也有
								LayoutInformation+= gs[k].Width + graphicsState.CharacterSpacing * graphicsState.HorizontalScaling * point.X;
							}
							// A run with no positive width adds no number.
							if(LayoutInformation>0)
							{
								// The width is converted to thousandths of the font size and
								// negated so that the text position still advances. For example,
								// width 6 at transformed size 12 gives -500.
								PdfCosNumber num1 = new PdfCosNumber(-LayoutInformation*1000/txf.TransformedFontSize);
								array.Add(num1);
							}
							// The next kept segment starts right after this run.
							offset = start + size;
						}
						//处理最后没有被遮蔽的一组字符
						LayoutInformation = 0;
						bytes.Clear();
						// Glyphs after the last run are written as a final string.
						for(int k = offset; k < gs.Count;k++)
						{
							int shift = (gs[k].BytesCount-1)*8;
							for(int i2 = 0; i2 < gs[k].BytesCount; i2++)
							{
								bytes.Add((byte)((gs[k].CharCode>>shift)&0xFF));
								shift -= 8;
							}
						}
						if(bytes.Count > 0)
						{
							str1 = new PdfCosString();
							str1.BinaryValue = bytes.ToArray();
							array.Add(str1);
						}
					}
				}
			}	
			return array;
		}	

       
		//修改图像对象
		private void RedactImage(
			PdfGraphicsState graphicsState,
			ProcessEditor PdfContentCreateParameters,
			PdfCosStream xObjectStream)
		{
			//获取图像对象的空间矩阵
			PdfPoint[] pts = new PdfPoint[]{
												   new PdfPoint(0,0),
												   new PdfPoint(1,0),
												   new PdfPoint(1,1),
												   new PdfPoint(0,1)
											   };
			//变换成页面空间矩阵
			graphicsState.CTM.TransformPoints(pts);
			// The image is decoded lazily, only when some rectangle returns points for it, and at
			// most once.
			PdfVisualImage img = null;
			//对图形对象的每一个遮蔽属性进行求值修改
			for(int i = 0; i < PdfContentCreateParameters.PrintBitmap.Count; i++)
			{
				//如果是图像被遮蔽则
				if((PdfContentCreateParameters.ReduceContext[i]&PdfContentRedactType.Image) != 0)
				{
					// Gets points from this rectangle and the image's page-space corners; a null
					// or empty result skips the rectangle.
					PdfPoint[] result =
						PdfContentCreateParameters.PrintBitmap[i].RectFromPoints( pts);
					if(result == null || result.Length == 0)
						continue;
					//绘图空间矩阵 转 图像空间矩阵
					graphicsState.CTM.InverseTransformPoints(result);
					// A Jpeg2000 image makes the method return at once, leaving the stream
					// untouched.
					if(img == null)
					{
						//根据图像对象数据{原始字典数据}创建图像解码器
						img = PdfImageDecoder.DecodeImage(xObjectStream,true);
						//如果图像格式为Jpeg2000格式，不能修改
						if(img.ImageFormat == PdfVisualImageFormat.Jpeg2000)
							return;
					}
					{
						// The bounds start inverted, with top at the last row and left at the last
						// column, so the first point sets them.
						int top = img.Height-1;
						int botton = 0;
						int left = img.Width-1;
						int right = 0;
						for(int k = 0; k < result.Length; k++)
						{
							//转换为图像矩阵坐标
							result[k].X = (int)(result[k].X*(img.Width-1) + 0.5);
							result[k].X = result[k].X<0?0:(result[k].X>img.Width-1?img.Width-1:result[k].X);
							// Y is flipped: unit Y 1 maps to row 0, and Y 0 maps to the last row.
							result[k].Y = (int) ((1-result[k].Y)*(img.Height-1) + 0.5);
							result[k].Y = result[k].Y<0?0:(result[k].Y>img.Height-1?img.Height-1:result[k].Y);
							//获取遮蔽区域的最小图像空间矩阵
							if(result[k].X < left)
								left = (int)result[k].X;							
							if(result[k].X > right)
								right = (int)result[k].X;

							if(result[k].Y < top)
								top = (int) result[k].Y;							
							if(result[k].Y > botton)
								botton = (int)result[k].Y;
						}
						

						//如果只是矩形则只遮蔽矩形区域
						if(result.Length == 4)
						{
							// Four points whose diagonals span equal X and Y distances are treated
							// as a rectangle. If it covers the whole image, every pixel is
							// cleared; otherwise only the bounding box is cleared.
							if( Math.Abs(result[0].X - result[2].X) ==
								Math.Abs(result[1].X - result[3].X) &&
								Math.Abs(result[0].Y - result[2].Y) ==
								Math.Abs(result[1].Y - result[3].Y) )
							{
								if(left == 0 &&
									right == img.Width-1 &&
									top == 0 &&
									botton == img.Height - 1)
								{
									img.ClearAllPixels();
									continue;
								}
								else
								{
									img.ClearRectangle(left,top,right, botton);
									continue;
								}
							}
						}
						//生成连续图像空间矩阵上的点
						int[][] edges = new int[botton - top+1][];
						int c = result.Length-1;						
						for(int j = 0; j < c; j++)
						{
							FillEdgeSpans((int)result[j].X,(int)result[j].Y,
								(int)result[j+1].X,(int)result[j+1].Y,
								edges,top);
						}
						// The closing edge from the last point back to the first completes the
						// polygon.
						FillEdgeSpans((int)result[c].X,(int)result[c].Y,(int)result[0].X,(int)result[0].Y,edges,top);

						for(int j = 0; j<edges.Length; j++)
						{
							if(edges[j] == null)
								continue ;
							// Each row that was touched is cleared between the two recorded X
							// values.
							img.ClearRowRun(edges[j][0], edges[j][1], j+top);	 						
						}
					}
				}				 
			}

			if(img != null)
			{
				//如果是单色图像则尝试使用CCITT编码
				if(img.BitsPerComponent * (img.ColorSpace != null ? img.ColorSpace.ColorComponentCount : 1) == 1)
				{
					string filter =  xObjectStream.GetKeyValueAsString("/Filter","");
					// An existing filter name containing CCITT or CCF keeps CCITT encoding; any
					// other bilevel image falls through to Flate.
					if(filter.IndexOf("CCITT")!= -1 ||
						filter.IndexOf("CCF") != -1)
					{
						CcittEncoder encoder   = new CcittEncoder((int)img.Width, (int)img.Height, img.ImageStream);
						xObjectStream.InternalStream = encoder.Encode();
						xObjectStream[PdfNames.Filter] = PdfNames.CCITTFaxDecode;
						PdfCosDictionary dictionary = xObjectStream[PdfNames.DecodeParms] as PdfCosDictionary;
						if(dictionary == null)
						{
							dictionary = new PdfCosDictionary();
							xObjectStream[PdfNames.DecodeParms] = dictionary;
						}
						// BlackIs1 is set and Predictor is removed, so that the parameters match
						// the newly encoded data.
						dictionary[PdfNames.BlackIs1] = PdfCosBoolean.True;
						dictionary[PdfNames.Predictor] = null;
					}
					else
					{
						// The pixels are Flate-compressed, and the old DecodeParms is dropped
						// because it described the previous data.
						xObjectStream.InternalStream = PluginHelper.DeflateData(img.ImageStream);
						xObjectStream[PdfNames.Filter] = PdfNames.FlateDecode;
						xObjectStream[PdfNames.DecodeParms] = null;
					}
				}
				else
				{
					xObjectStream.InternalStream = PluginHelper.DeflateData(img.ImageStream);
					xObjectStream[PdfNames.Filter] = PdfNames.FlateDecode;
					xObjectStream[PdfNames.DecodeParms] = null;	
				}			
			}	
		}

		//确定图像空间矩阵资讯点
		private void FillEdgeSpans(int x1, int y1, int x2, int y2, int[][] infos, int top)
		{
			// Swaps the endpoints so that y1 <= y2, which lets every edge be walked downward by
			// row.
			if(y1 > y2 )
			{
				int temp = y1;
				y1 = y2;
				y2 = temp;
				 temp = x1;
				x1 = x2;
				x2 = temp;
			}
			int xdiff = x2 - x1;
			int ydiff = y2 - y1;
			int xsign = xdiff>0?1:-1;
			// After the swap this means ydiff is 0: a horizontal edge records only x1, on row y2.
			if(ydiff <= 0)
			{
				//是水平线，仅记录一个点
				if(infos[y2-top] == null)
				{
					infos[y2-top] = new int[2];
					infos[y2-top][0] = x1;					
					// The value -1 marks a row where only one X has been seen so far; the next
					// edge that reaches the row fills slot 1.
					infos[y2-top][1] = -1;					
				}
				else
				{
					infos[y2-top][1] = x1;
				}
			}
			else
			{
				int xdist = Math.Abs(xdiff);
				//是竖直线
				if(xdist == 0)
				{
					// Fills rows y1 through y2-1; row y2 is left to the edge that starts there, so
					// shared vertices are not recorded twice.
					for(int i = ydiff;  i > 0; i--)
					{
						if(infos[y1-top+ydiff-i] == null)
						{
							infos[y1-top+ydiff-i] = new int[2];
							infos[y1-top+ydiff-i][0] = x1;					
							infos[y1-top+ydiff-i][1] = -1;					
						}
						else
						{
							infos[y1-top+ydiff-i][1] = x1;
						}
					}
				}
				//是45度角的点
				else if(xdist == ydiff)
				{					
					for(int i = ydiff;  i > 0; i--)
					{
						if(infos[y1-top+ydiff-i] == null)
						{
							infos[y1-top+ydiff-i] = new int[2];
							infos[y1-top+ydiff-i][0] = x1;					
							infos[y1-top+ydiff-i][1] = -1;					
						}
						else
						{
							infos[y1-top+ydiff-i][1] = x1;
						}
						// On a 45-degree edge, X moves one column per row in the direction of the
						// edge.
						x1 +=xsign;
					}
				}
				//其他图中的线
				else
				{
					int xstep,xleft;
					// On a steep edge, X moves at most one column per row. The error term xleft
					// gains xdist each row and steps X once it turns positive.
					if(ydiff > xdist)
					{
						if(xdiff < 0)
						{
							//保证结束不用x+1
							xleft = -ydiff+1;
						}
						else
						{
							xleft = 0;
						}
						for(int i = ydiff;  i > 0; i--)
						{
							if(infos[y1-top+ydiff-i] == null)
							{
								infos[y1-top+ydiff-i] = new int[2];
								infos[y1-top+ydiff-i][0] = x1;					
								infos[y1-top+ydiff-i][1] = -1;					
							}
							else
							{
								infos[y1-top+ydiff-i][1] = x1;
							}
							if((xleft = xleft + xdist) > 0)
							{								
								x1 += xsign;
								xleft -= ydiff;
							}
						}
					}
					else
					{
						// On a shallow edge, X moves xstep whole columns per row, plus one more
						// whenever the remainder xup accumulates past zero. For example, xdist 7
						// over ydiff 3 gives xstep 2 and xup 1.
						xstep = xdist/ydiff*xsign;
						int xup = xdist%ydiff;
						if(xdiff < 0)
						{
							//保证结束不用x+1
							xleft = -ydiff+1;
						}
						else
						{
							xleft = 0;
						}
						for(int i = ydiff;  i > 0; i--)
						{
							if(infos[y1-top+ydiff-i] == null)
							{
								infos[y1-top+ydiff-i] = new int[2];
								infos[y1-top+ydiff-i][0] = x1;					
								infos[y1-top+ydiff-i][1] = -1;					
							}
							else
							{
								infos[y1-top+ydiff-i][1] = x1;
							}
							x1+=xstep;
							if((xleft = xleft + xup) > 0)
							{								
								x1 += xsign;
								xleft -= ydiff;
							}
						}
					}
				}
			}
		}


		//修改表单对象
		private void RedactForm(
			PdfGraphicsState graphicsState,
			ProcessEditor PdfContentCreateParameters,
			PdfCosStream xObjectStream)
		{
			// A form Matrix is applied to a copy of the graphics state, so the caller's state
			// stays unchanged.
			PdfCosArray array =  xObjectStream[PdfNames.Matrix] as PdfCosArray;
			if(array != null )
			{
				PdfMatrix matrix1 = new PdfMatrix(array.ToDoubleArray());
				graphicsState = new PdfGraphicsState(graphicsState);
				graphicsState.CTM.Multiply(matrix1);
			}
			// A nested instance parses the form with its own ProcessEditor over the form stream,
			// carrying the same rectangles, types and match flags, so that nested content is
			// redacted the same way.
			PageAttribute ru = new PageAttribute(graphicsState);
			ProcessEditor pdfCreateParameters = new ProcessEditor(xObjectStream);
			pdfCreateParameters.PrintBitmap.AddRange(PdfContentCreateParameters.PrintBitmap);
			pdfCreateParameters.ReduceContext.AddRange(PdfContentCreateParameters.ReduceContext);
			pdfCreateParameters.AllocateStream.AddRange(PdfContentCreateParameters.AllocateStream);
			ru.Context = pdfCreateParameters;
			ru.DeploySelection = new PdfBlockStream();
			ru.ParseContent(xObjectStream.DecodedStream, true,true);
			//将输出流返回到开始处
			ru.DeploySelection.Position = 0;
			// The form's content is replaced with the redacted operators, compressed with Flate;
			// the old DecodeParms described the previous data, so it is removed.
			xObjectStream[PdfNames.Filter] = PdfNames.FlateDecode;
			xObjectStream[PdfNames.DecodeParms] = null;
			// The form's content is replaced by the nested output, which was rewound to its start
			// above.
			xObjectStream.InternalStream = PluginHelper.DeflateData(ru.DeploySelection);
		}
	}
}
