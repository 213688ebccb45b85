using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Redaction
{
	/// <summary>
	/// 用于表示遮蔽属性
	/// </summary>
	public class PdfContentRedactionOptions
	{
		//是否部分匹配
		private bool aPrioriRelevance;
		//样式
		private PdfColor backColor;
		//被遮蔽内容类型
		private PdfContentRedactType contenttype;

		/// <summary>
		/// 用于初始化 <seealso cref="PdfContentRedactionOptions"/> 类的新实例。
		/// </summary>
		public PdfContentRedactionOptions()
		{
			//默认包含部分字符
			aPrioriRelevance = true;
			//没有设置被遮蔽的颜色
			backColor = null;
			//设置被遮蔽的是文本和图像对象
			contenttype = PdfContentRedactType.Text | PdfContentRedactType.Image;
		}

		/// <summary>
		/// 匹配是否必须是内容块中相格式块矩形中被包含的属性
		/// </summary>
		public bool IncludePartialCharacters
		{
			set
			{
				aPrioriRelevance = value;
			}
			get
			{
				return aPrioriRelevance;
			}
		}

		/// <summary>
		/// 遮蔽时区域要替换成的颜色
		/// </summary>
		public PdfColor RedactionColor
		{
			set
			{
				backColor = value;
			}
			get
			{
				return backColor;
			}
		}

		/// <summary>
		/// 用于设置或获取内容块的类型
		/// </summary>
		public PdfContentRedactType ContentRedactType
		{
			set
			{
				contenttype = value;
			}
			get
			{
				return contenttype;
			}
		}
	}
}
