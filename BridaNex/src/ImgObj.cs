namespace BridaNex
{
		/// <summary>
		/// An image object class defined to hold the name of the image, it's binary data, its width and height
		/// </summary>
		public class ImgObj
		{
			/// <summary>
			/// Fields start null or zero; callers fill in Name, Data, Width and Height themselves.
			/// </summary>
			public ImgObj()
			{
			}
		
			/// <summary>
			/// Name of the image
			/// </summary>
			public string Name;
			/// <summary>
			/// Binary data of the image
			/// </summary>
			public byte[] Data;
			/// <summary>
			/// Width of the image in pixels
			/// </summary>
			public int Width;
			/// <summary>
			/// Height of the image in pixels
			/// </summary>
			public int Height;
		}

	
}
