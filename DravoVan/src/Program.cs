/*
 * Provides a single-threaded apartment entry point whose Main is empty.
 */
using System;

namespace DravoVan
{
	class Program
	{
		[STAThread]
		static void Main()
		{
		}
	}
}
