/// <summary>
/// XML-like structure for storing key-value data pairs. It's OK to store objects as values,
/// the transitions to and from XML entries should be handled explicitly.
/// </summary>
using System;

using com.zenmetor.shared;
    
        
        ///<summary>
        /// a wrapper around various serialization methods
        ///</summary>
    public class CObjectMap
    {
        public enum ContainerType
        {
            STORAGE_ARRAY ,
            STORAGE_OBJECT ,
            STORAGE_VALUE
        } ;

        /// <summary>
        /// Version stamped into every map built from scratch. The copy constructor and
        /// CopyObjectMap carry the source's version instead, and getVersion reports whichever one
        /// is held.
        /// </summary>
        public const uint EnvelopeVersion = 1;
        
        public uint sequenceId;         // number of save iteration

        // data
        CSharedPtr<CObjectMapValue> m_root = new CSharedPtr<CObjectMapValue>();
        uint                        m_version;
        
    // working state
        CObjectMapValue currentItem;
    
        // Constructors
    public CObjectMap(
    )
        {
            // The cursor starts null, so the first unkeyed beginArray() or beginObject() creates
            // the root. Any keyed begin, add or end call made before that returns false.
            sequenceId = 0;
            m_version = EnvelopeVersion;
            currentItem = null;
        }   // END CObjectMap()
    public CObjectMap(
        CObjectMap other
    )
        {
            // Takes other's root pointer and version but not its cursor. With currentItem null,
            // the next unkeyed beginArray or beginObject replaces the root instead of appending
            // under it.
            sequenceId = other.sequenceId;
            m_root = other.m_root ;
            m_version = other.m_version;
            currentItem = null;
        }   // END CObjectMap()
    public CObjectMap(
        CObjectMapValue root
    )
        {
            // The empty pointer is set first so that a null root leaves an empty map whose getRoot
            // returns null, just as the default constructor does.
            m_root = new CSharedPtr<CObjectMapValue>();
            sequenceId= 0;
            m_version = EnvelopeVersion;
            currentItem = null;

            if(root != null)
            {
                // The tree is cloned so that later builder calls on this map work on its own copy
                // rather than the caller's value. The cursor is placed on the clone's root so
                // entries or elements can be added straight away.
                CObjectMapValue clonedRoot = root.clone();
                m_root = new CSharedPtr<CObjectMapValue>(ref clonedRoot);
                currentItem = m_root.get();
            }
        }

        // functions
    public void Dispose(
    )
        {
        }   // END Dispose()

    // equality operators
    public CObjectMap CopyObjectMap(
        CObjectMap other
    )
        {
            // When both maps already hold the same root, including assignment from itself, nothing
            // changes and the cursor stays put. Otherwise the cursor is reset as in the copy
            // constructor. Returns this so calls can be chained.
            if(m_root.get() != other.m_root.get())
            {
                currentItem = null;
                sequenceId = other.sequenceId;
                m_version = other.m_version;
                m_root = other.m_root ;
            }
            return this;
        }   // END CopyObjectMap()

    // builder functions
    public bool beginArray(
    )
        {
            // Unkeyed begin calls serve array elements or the root. Inside an array, the new array
            // is linked to its parent, becomes the cursor and is appended to the parent. Inside an
            // object they return false, because an object needs a key. With no cursor, a new root
            // array replaces whatever root was held; this also happens after endArray has closed
            // the root.
            bool result = false;
            if(currentItem != null)
            {
                if(currentItem.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY)
                {
                    CObjectMapArray array_item = new CObjectMapArray();
                    array_item.parent = currentItem;
                    currentItem = array_item;
                    ((CObjectMapArray)array_item.parent).addElement(currentItem);
                    result = true;
                }
            }
            else
            {
                CObjectMapValue array_item = new CObjectMapArray();
                m_root = new CSharedPtr<CObjectMapValue>(ref array_item);
                currentItem = m_root.get();
                result = true;
            }
            return result;
        }   // END beginArray()
    public bool beginObject(
    )
        {
            // Same three cases as beginArray(), but opening an object. For example, beginArray(),
            // beginObject(), addEntry(k, v) yields a root array whose element 0 is an object
            // holding k.
            bool result = false;
            if(currentItem != null)
            {
                if(currentItem.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY)
                {
                    CObjectMapObject entry_item= new CObjectMapObject();
                    entry_item.parent = currentItem;
                    currentItem = entry_item;
                    ((CObjectMapArray)entry_item.parent).addElement(currentItem);
                    result = true;
                }
            }
            else
            {
                CObjectMapValue entry_item = new CObjectMapObject();
                m_root = new CSharedPtr<CObjectMapValue>(ref entry_item);
                currentItem = m_root.get();
                result = true;
            }
            return result;
        }   // END beginObject()
    public bool beginArray(
        CStrWChar key
    )
        {
            // Keyed begin calls only work inside an open object, where the new array is stored
            // under key and becomes the cursor. With no cursor they return false, so they never
            // create the root.
            bool result = false;
            if(currentItem != null && currentItem.getType()  == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT)
            {
                CObjectMapArray item = new CObjectMapArray();
                item.parent = currentItem;
                currentItem = item;
                ((CObjectMapObject)item.parent).addEntry(key, currentItem);
                result = true;
            }
            return result;
        }   // END beginArray()
        
    public bool beginObject(
        CStrWChar key
    )
        {
            // Object counterpart of beginArray(key), returning false unless the cursor is an
            // object.
            bool result = false;
            if(currentItem != null && currentItem.getType()  == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT)
            {
                CObjectMapObject item = new CObjectMapObject();
                item.parent = currentItem;
                currentItem = item;
                ((CObjectMapObject)item.parent).addEntry(key, currentItem);
                result = true;
            }
            return result;
        }   // END beginObject()
        
    public bool endArray(
    )
        {
            // The type check makes endArray fail while an object is open, so the end calls must
            // mirror the begin calls. Closing a root array leaves the cursor null, because a new
            // array's parent starts null.
            bool result = false;
            if(
                currentItem != null && 
                currentItem.getType()  == CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY)
            {
                currentItem = ((CObjectMapArray)currentItem).parent;
                result = true;
            }
            return result;
        }   // END endArray()
        
    public bool endObject(
    )
        {
            bool result = false;
            // Fails while an array is open; otherwise it moves the cursor up one level to the
            // object's parent.
            if(currentItem != null && currentItem.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT)
            {
                currentItem = ((CObjectMapObject)currentItem).parent;
                result = true;
            }
            return result;
        }   // END endObject()
        
    // data entries
    public bool addEntry(
        CStrWChar key,
        CObjectMapInt value
    )
        {
            // Entries go only into the open object. The stored value is a new CObjectMapInt built
            // from the argument rather than the argument itself. Returns false when no object is
            // open.
            bool result = false;
            if(currentItem != null && currentItem.getType()  == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT)
            {
                ((CObjectMapObject)currentItem).addEntry(key, new CObjectMapInt(value));
                result = true;
            }
            return result;
        }   // END addEntry()
        
    public bool addEntry(
        CStrWChar key,
        CObjectMapBool value
    )
        {
            bool result = false;
            if(currentItem != null && currentItem.getType()  == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT)
            {
                ((CObjectMapObject)currentItem).addEntry(key, new CObjectMapBool(value));
                result = true;
            }
            return result;
        }   // END addEntry()
        
    public bool addEntry(
        CStrWChar key,
        CObjectMapString value
    )
        {
            bool result = false;
            if(currentItem != null && currentItem.getType()  == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT)
            {
                ((CObjectMapObject)currentItem).addEntry(key, new CObjectMapString(value));
                result = true;
            }
            return result;
        }   // END addEntry()
        
    public bool addEntry(
        CStrWChar key,
        CStrWChar value
    )
        {
			// A plain string is wrapped and routed through the CObjectMapString overload, so the
			// same object-only check applies.
			return addEntry(key, new CObjectMapString(value));
        }   // END addEntry()
        
    public bool addNullEntry(
        CStrWChar key
    )
        {
            bool result = false;
            // Stores a CObjectMapNull under key, giving an explicit null value rather than leaving
            // the key out.
            if(currentItem != null && currentItem.getType()  == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT)
            {
                ((CObjectMapObject)currentItem).addEntry(key, new CObjectMapNull());
                result = true;
            }
            return result;
        }   // END addNullEntry()
        
    public bool addElement(
        CObjectMapInt value
    )
        {
            bool result = false;
            // Elements go only into the open array and are appended at its end. Returns false when
            // the cursor is not an array.
            if(currentItem != null && currentItem.getType()  == CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY)
            {
                ((CObjectMapArray)currentItem).addElement(new CObjectMapInt(value));
                result = true;
            }
            return result;
        }   // END addElement()
        
    public bool addElement(
        CObjectMapBool value
    )
        {
            bool result = false;
            if(currentItem != null && currentItem.getType()  == CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY)
            {
                ((CObjectMapArray)currentItem).addElement(new CObjectMapBool(value));
                result = true;
            }
            return result;
        }   // END addElement()
        
    public bool addElement(
        CObjectMapString value
    )
        {
            bool result = false;
            if(currentItem != null && currentItem.getType()  == CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY)
            {
                ((CObjectMapArray)currentItem).addElement(new CObjectMapString(value));
                result = true;
            }
            return result;
        }   // END addElement()
        
    public bool addElement(
        CStrWChar value
    )
        {
			// A plain string is wrapped and routed through the CObjectMapString overload, so the
			// array-only check applies.
			return addElement(new CObjectMapString(value));
        }   // END addElement()
        
    public bool addNullElement(
    )
        {
            bool result = false;
            if(currentItem != null && currentItem.getType()  == CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY)
            {
                ((CObjectMapArray)currentItem).addElement(new CObjectMapNull());
                result = true;
            }
            return result;
        }   // END addNullElement()
 
        // readers functions    
    public CObjectMapValue getDataAt(
        CStrWChar accessString
    )
        {
            // Paths default to a single-space separator, e.g. "items 2 name".
            return getDataAt(accessString, " ");
        }   // END getDataAt() 
        
    public CObjectMapValue getDataAt(
        CStrWChar accessString,
        CStrWChar separator
    )
        {
            // An empty path, an empty separator or a map with no root yields null.
            if(accessString.GetLength() == 0 || separator.GetLength() == 0)
            {
                return null;
            }
            CObjectMapValue result = m_root.get();
            if(result == null)
            {
                return null;
            }
            
            int startPos = 0;
            int endPos = 0;
            bool bExit = false;
                        
            do 
            {
                // Find gives the index of the next separator, so endPos becomes the last index of
                // the current key. When no separator remains, Find gives -1 and endPos goes
                // negative; the key then runs to the end of the string and the loop ends. Trace
                // for "items 2 name": Find(" ",0)=5 gives key "items" (0..4) and startPos 6.
                // Find(" ",6)=7 gives "2" and startPos 8. No separator remains after that, so the
                // last key is "name".
                endPos = (accessString.Find(separator.ToString(), startPos) - 1);
                
                if(endPos < 0)
                {
                    endPos = accessString.GetLength() - 1;
                    bExit = true;
                }
                CStrWChar key = accessString.GetSubString(startPos, endPos);
                // Moves past the separator: startPos = endPos + separator length + 1.
                startPos = endPos + separator.GetLength() + 1;
                    
                switch(result.getType())
                {
                case CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY:
                {
                    // Inside an array the key must be a decimal index, and int.Parse throws
                    // FormatException on anything else. A negative index yields null.
                    int index = int.Parse(new String(key.ToCharArray()));
                    
                    if(index >= 0)
                    {
                        result = ((CObjectMapArray)result).getElementAt(index);
                    }
                    else
                    {
                        result = null;
                    }
                    break;
                }
                case CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT:
                {
                    // Inside an object the key is looked up by name among the object's entries.
                    result = ((CObjectMapObject)result).getEntry(key);
                    break;
                }  
                // A path that continues past an int, bool, string or null value yields null.
                default:
                {
                    result = null;
                    break;
                }
                }
                // Stops as soon as a step yields null, and that null is returned.
                if(result == null)
                {
                    bExit = true;
                }
            } while (!bExit);
            
            return result;
        }   // END getDataAt()
        
    public CObjectMapValue getRoot()
        {
            return m_root.get();
        }   // END getRoot()
    public uint getVersion()
        {
            return m_version;
        }   // END getVersion()
        
        
    }// END CObjectMap
