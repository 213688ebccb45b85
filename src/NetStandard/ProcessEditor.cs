/*
 * Holds one redaction request for a content stream as three parallel lists. The rectangle, content
 * type and match flag at the same index describe one area; PageAttribute reads them together by
 * index, and RedactForm copies all three into a new instance for each form.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Redaction;

namespace Mivoza.Pdf.NetStandard
{
	internal class ProcessEditor : ResourceProvider
	{
		//被遮蔽的矩形区域
		private List<PdfStandardRectangle>  pts;
		//遮蔽方式
		private List<PdfContentRedactType> stype;
		//匹配方式
		private List<bool> mathchTypes;

		internal ProcessEditor(Core.Cos.PdfCosDictionary currentProvider)
			: base(currentProvider)
		{
			pts = new List<PdfStandardRectangle>();
			FontEncodings = new Core.Encodings.PdfEncodingCollection();			
			stype = new List<PdfContentRedactType>();
			mathchTypes = new List<bool>();
		}

		//被遮蔽的矩形区域集合
		internal List<PdfStandardRectangle> PrintBitmap
		{
			get
			{
				return pts;
			}
		}

		//被遮蔽的风格	
		//某一位置被遮蔽的方式
		//内容块某一矩形区域必须只有被唯一的方式遮蔽
		//不同方式会导致同一区域被在不同方式重复遮蔽，从而出现编辑为其他字符或图像的问题
		internal List<PdfContentRedactType> ReduceContext
		{
			get
			{
				return stype;
			}
		}

		//遮蔽是对象匹配区域，还是包含该对象的区域
		internal List<bool> AllocateStream
		{
			get
			{
				return mathchTypes;
			}
		}
	}
}
