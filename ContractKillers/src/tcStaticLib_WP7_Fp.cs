using System;
using System.Windows;

using System.Collections.Generic;

using com.zenmetor.shared;
/// <summary>
/// A cursor over a List; it is a struct, so copies move independently and do not update each other.
/// </summary>
public struct TCListItr<T> where T:new()
{
	public int index;
	private List<T> list;		// reference to a list
	
	// ***** constructor *****
	public TCListItr(List<T> list, int index=0)		// default param
	{
		this.index = index;
		this.list = list;
		
	} // constructor
	
	public Boolean HasData()
	{
		// index is valid and data is not null
		return ( (index >= 0) && (index < list.Count) && (list[index] != null) );
		
	} // HasData()
	
	public T Peek()
	{	
		// No bounds check; call HasData first.
		return list[index];
		
	} // Peek()

	public void Next()
	{
		index++;
		
	} // Next()

	public void Previous()
	{
		index--;
		
	} // Previous()
	
} // struct TCListItr


public class TCList<T> where T:new()
{
private List<T> list = new List<T>();

	// ***** constructor *****
	public TCList()
	{
		
	} // constructor

	// ***** Destructor *****
	public void Dispose()
	{
		
	} // Dispose()
	
	// ***** public functions *****

	public int Size()
	{		
		return list.Count;
		
	} // Size()

	public T PeekLast()
	{	
		// Throws on an empty list, since the index would be -1.
		return list[Size()-1];
		
	} // PeekLast()
	
	public TCListItr<T> Begin()
	{
		
		return new TCListItr<T>(list, 0);
		
	} // Begin()
	
	public TCListItr<T> End()
	{
		// point to the last element (not AFTER last element which exists in some other collections
		// in trying to rationalize the collections, this function is the end, real end is now
		// not usable as assignable
		return new TCListItr<T>(list, (int)(Size()-1) );
		
	} // End()
	
	public int InsertAt(T item, TCListItr<T> index)
	{
		// no check if index.HasData()
		// the int in this function is no longer the size of type
		list.Insert(index.index, item);
		
		return Size();
				
	} // InsertAt()

	public int PushFirst(T item)
	{
		list.Insert(0, item);
		
		return Size();
		
	} // PushFirst()

	public int PushLast(T item)
	{
		list.Add(item);
		
		return Size();
		
	} // PushLast()

	public T PullLast()
	{
		// Throws on an empty list.
		T item = list[Size()-1];
		
		list.RemoveAt(Size()-1);
		
		return item;

	} // PullLast()

	// make sure you remember to call :Next() after removing an item -because you're now
	// on top of what used to be your next node
	// I'm very worried that when END is used incorectly, that you seem to stay on the end,
	// but temporarily (ie you can still read data, and append back on the end.
	// I'm also concerned that since you're on the end, and next is still valid - that
	// some code executes it


	public void Remove(TCListItr<T> index)
	{
		// Items after the removed one shift down, so the cursor now points at what used to be the
		// next item.
		list.RemoveAt(index.index);
		
	} // Remove()

	public void RemoveAll()
	{
		list.Clear();
		
	} // RemoveAll()

} // TCList<T>
