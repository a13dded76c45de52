using System.IO;

namespace PdfUtil
{
	/// <summary>
	///不可close掉的MemoryStream
	/// </summary>
	internal class BufferStream : MemoryStream
	{
		/// <summary>
		/// 创建一个BufferStream的新实例
		/// </summary>
		public BufferStream()
		{
		}

		/// <summary>
		/// 创建一个BufferStream的新实例
		/// </summary>
		/// <param name="buffer">用0-255的整数无符号字节数组来创建BufferStream</param>
		public BufferStream(byte[] buffer) : base(buffer)
		{
            
		}

		/// <summary>
		/// 重写Close方法
		/// </summary>
		public override void Close()
		{
			//作为空方法
		}

		/// <summary>
		/// 重写Dispose方法
		/// </summary>
		/// <param name="disposing">值为false,调用的finalizer  值为true,调用dispose</param>
		protected override void Dispose(bool disposing)
		{
			//作为空方法
		}

        /// <summary>
        /// 重载函数Close方法
        /// </summary>
        public void CloseBuffer()
        {
            // base.Close() would call the no-op Dispose(bool) override; the base Dispose(bool) really
            // closes the stream.
            base.Dispose(true);
        }

        /// <summary>
        /// 重载函数DisposeBuffer方法
        /// </summary>
        /// <param name="disposing">值为false,调用的finalizer  值为true,调用dispose</param>
        public void DisposeBuffer(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// 重载函数Dispose方法
        /// </summary>
        public void DisposeBuffer()
        {
            base.Dispose(true);
        }
	}
}
