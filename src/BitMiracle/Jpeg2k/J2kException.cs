using System;
using System.Runtime.InteropServices;

namespace BitMiracle.Jpeg2k
{
	/// <summary>
	/// This exception is thrown during decoding and encoding operatations if something went wrong.
	/// </summary>
	[ComVisible(false)]
	public class J2kException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="J2kException"/> class.
		/// </summary>
		public J2kException()
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="J2kException"/> class with a specified error message.
		/// </summary>
		/// <param name="message">Error message</param>
		public J2kException(String message)
			: base(message)
		{

		}
		/// <summary>
		/// Initializes a new instance of the <see cref="J2kException"/> class with a specified error message 
		/// and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">Error message</param>
		/// <param name="innerException">The exception that is the cause of the current exception</param>
		public J2kException(String message, Exception innerException)
			: base(message, innerException)
		{

		}
	}
}
