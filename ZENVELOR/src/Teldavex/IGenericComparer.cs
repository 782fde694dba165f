/*
 * A comparer for both ordering and equality that chains further comparers through ThenBy.
 */
using System.Collections;

namespace Teldavex
{
    public interface IGenericComparer : IComparer, IEqualityComparer
	{

		IGenericComparer ThenBy(GenericComparer cmp);
	}
}
