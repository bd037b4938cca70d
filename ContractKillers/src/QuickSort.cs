/*
 * Provides array helpers: a sort that replaces the array with a sorted copy, and a swap of array
 * prefixes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class QuickSort
{
	protected static void SwapValues<T>( T[] a, T[] b, int size )
	{
		// Swaps the first size elements of a and b through a temporary buffer.
		T []buffer = new T[ size ];
		Array.Copy( a, buffer, size );

		Array.Copy( b, a, size );
		Array.Copy( buffer, b, size );
	}

	protected enum AnonymousEnum
	{
		CHAR_BITS = 8,
		QSORT_STACK_SIZE = 32
	};

	public static void Run<T>( ref T[] p, System.Collections.Generic.IComparer<T> cmp )
	{
		// Returns on an empty array; otherwise p is rebound to a new sorted array, so other
		// references still see the old order.
		if( 0 >= p.Length )
		{
			return;
		}
		List<T> l = new List<T>( p );
		l.Sort( cmp );
		p = l.ToArray();
	}
}
