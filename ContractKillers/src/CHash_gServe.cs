/*
 * Maps uint keys, or strings hashed to keys, to objects in a fixed-size table of singly linked
 * chains, and each entry carries an expiry time. Init rounds the requested size up to an odd prime
 * and must run before any insert, lookup or removal, since LookUp takes the key modulo the table
 * size. Insert pushes a new node at the head of its chain without checking for an existing key, so
 * a repeated key shadows older entries. Find and Expired see the newest entry, and Remove drops
 * only the newest.
 */
using System;
using com.zenmetor.shared;

public class CHash_gServe : CClass
{

    public static uint ClassId_CHash_gServe = 3643628384;

    public class Node : CClass
    {
        public uint m_key;                                       // key   
        public object m_data;                                     // data    
        public Node m_next;    // linked list pointer
        public DateTime m_time;
    }  

    private int m_tableSize;                       // size of hash table
    private Node[] m_table;


    public CHash_gServe()
    {
        m_classId = ClassId_CHash_gServe;
        m_table = null;
        m_tableSize = 0;
    }

    public CHash_gServe(int tableSize)
    {
        m_classId = ClassId_CHash_gServe;
        Init(tableSize);
    }

    public void Dispose()
    { 
        Destroy();
    }

    /// <summary>
    /// Returns the smallest odd number at or above n, after an even n is raised by one, that has no
    /// odd divisor from 3 up to its square root. Example: 9 is divisible by 3, so 11 is tried; 3
    /// does not divide it and 5*5 &gt; 11, giving 11. An even 10 likewise becomes 11.
    /// </summary>
    public int NextPrime(int n)
    {
        if ((n % 2) == 0)
            n++;

        for (; ; n += 2)
        {        
            int i;
            //try to find any number<sqrt(n) which can devide n evenly
            for (i = 3; (i * i) <= n; i += 2)
            {
                if ((n % i) == 0)
                    break;
            }

            if ((i * i) > n)
                break;
        }

        return n;
    }

    public static uint Hash(string str)
    {
        return CStringToKey.Call(str);
    }

    public static uint Hash(string str, bool forceLower)
    {
        return CStringToKey.Call(str, forceLower);
    }

    public bool Init(int tableSize)
    {
        return Init(tableSize, 20, true);
    }

    public bool Init(int tableSize, int numOfNodesInAlloc)
    {
        return Init(tableSize, numOfNodesInAlloc, true);
    }

    /// <summary>
    /// A requested size of 0 or 1 yields a one-bucket table, since NextPrime returns 1 for both.
    /// </summary>
    public bool Init( int tableSize, int numOfNodesInAlloc, bool nodesCanGrow)
    {
        // get prime size
        m_tableSize = NextPrime( tableSize);
        m_table = new Node[m_tableSize];

        return true;
    }

    public void Destroy()
    {
        if (m_table != null)
        {
            m_table = null;
            m_tableSize = 0;
        }
    }

    public void Insert(uint key, object data, uint expiration = 0)
    {
        uint		ndx;
        Node		node, next;

        ndx = LookUp(key);

        node = new Node();
        next = m_table[ndx];

        m_table[ndx] = node;
        node.m_next = next;
        node.m_key = key;
        node.m_data = data;
        // The expiry is the insertion time plus expiration seconds. The default 0, used by both
        // string overloads, makes the entry count as expired at once.
        node.m_time = DateTime.Now.AddSeconds(expiration);
    }

    public void Insert(string name, object data)
    {
        Insert(Hash(name), data);
    }

    public void Insert(String name, object data, ref uint key)
    {
        key = Hash(name);
        Insert(key, data);
    }

    public void Remove(uint key)
    {
        Node node;
        Node last = null;

        uint ndx = LookUp(key);

        node = m_table[ndx];
        while ((node != null) && (node.m_key != key))
        {
            last = node;
            node = node.m_next;
        }

        if (node != null)
        {
            if (last != null)
                last.m_next = node.m_next;
            else
                m_table[ndx] = node.m_next;
        }
    }

    public void Remove(string name)
    {
        Remove(Hash(name));	
    }
    
    /// <summary>
    /// Unlinks every node bucket by bucket. The table and its size stay, so inserts work afterwards
    /// without a new Init.
    /// </summary>
    public void RemoveAll()
    {
        for (int i=0;i<m_tableSize;i++)
        {
            while (m_table[i] != null)
            {
                Node n = m_table[i];
                m_table[i] = n.m_next;
                n = null;
            }
        }
    }

    public bool Find(uint key, ref object data)
    {
        Node node;
       
        uint ndx = LookUp(key);
        
        node = m_table[ndx];
        while ((node != null) && (node.m_key != key))
            node = node.m_next;

        if (node != null)
        {
            data = node.m_data;
            return true;
        }

        return false;
    }

    public bool Expired(uint key)
    {
        Node node;

        uint ndx = LookUp(key);

        node = m_table[ndx];
        while ((node != null) && (node.m_key != key))
            node = node.m_next;

        if (node != null)
        {
            int retVal = DateTime.Compare(DateTime.Now, node.m_time);
            if (retVal >= 0) //current time is past the expiration time
            {
                return true;
            }
            return false;
         }
        return true; //no key, so the data counts as expired
    }

    public bool Find(string name, ref object data)
    {
        return Find(Hash(name), ref data);	
    }

    public int GetTableSize()
    {
        return m_tableSize;
    }

    private uint LookUp(uint key)
    {
        return key % (uint)m_tableSize;
    }

    /// <summary>
    /// Returns the head of a chain, or null for an empty bucket. idx is a raw array index with no
    /// range check beyond the array's own.
    /// </summary>
    public Node GetTableEntry(int idx)
    { 
         return m_table[idx];
    }
}
