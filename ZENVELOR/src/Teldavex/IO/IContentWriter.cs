/*
 * Implementers write their own contents to the BinaryWriter they are given.
 */
using System.IO;


namespace Teldavex.IO
{
	public interface IContentWriter
	{
		void WriteContents(BinaryWriter w);
	}

}
