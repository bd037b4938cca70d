/*
 * Converts between JSON text and the CObjectMapValue tree, and wraps batches of CObjectMap
 * messages in a payload envelope. Decoding runs in two passes. First, tokenize splits the text
 * into bracket, separator, string, number and bare-word tokens and checks that brackets pair up.
 * Then decodeValue walks those tokens and builds objects and arrays by moving a current-container
 * pointer down into new children and back up through their parent links. decodeMessages sits on
 * top of that and unpacks each payload entry, while encoding goes the other way through
 * encodeValue, which recurses over the tree and escapes strings with encodeString.
 */
using System.Text;
using com.zenmetor.shared;

public static class CNGSJSONParser
{
	/// <summary>
	/// Characters that tokenize emits as one-character tokens of their own.
	/// </summary>
	public static readonly char[] tokens = {'{', '}', '[', ']', ',', ':' };
	public static readonly char[] numbers = {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
	public static readonly char[] whitespaces = {' ', '\t', '\r', '\n' };
	/// <summary>
	/// specials and printed are parallel arrays: the character at index j in specials is written as
	/// a backslash followed by printed[j], so a tab becomes backslash-t and a double quote becomes
	/// backslash-quote.
	/// </summary>
	public static readonly char[] specials = {'\r', '\n', '\t', '\\', '\"', '\f', '\b' };
	public static readonly char[] printed = {'r', 'n', 't', '\\', '\"', 'f', 'b' };

	/// <summary>
	/// Linear scan that returns 1 if ch matches any entry and 0 otherwise, without stopping at the
	/// first match; isNumber and isWhitespace follow the same pattern over their own tables.
	/// </summary>
	public static byte isToken(char ch)
	{
		byte result = 0;
		int i = 0;
		do 
		{
			if (ch == tokens[i])
			{
				result = 1;
			}
			++i;
		}
		while (i < tokens.Length);
		return result;
	}
	
	public static byte isNumber(char ch)
	{
		byte result = 0;
		int i = 0;
		do 
		{
			if (ch == numbers[i])
			{
				result = 1;
			}
			++i;
		}
		while (i < numbers.Length);
		return result;
	}
	
	public static byte isWhitespace(char ch)
	{		
		byte result = 0;
		int i = 0;
		do 
		{
			if (ch == whitespaces[i])
			{
				result = 1;
			}
			++i;
		}
		while (i < whitespaces.Length);
		return result;
	}

	/// <summary>
	/// Reverses encodeString. A backslash is dropped and the next character is looked up in printed
	/// and replaced by the matching entry in specials, so backslash-n becomes a newline. An escaped
	/// character not found in printed is dropped together with its backslash, and an empty input
	/// gives an empty string.
	/// </summary>
	public static CStrWChar decodeString(CStrWChar str)
	{
		CStrWChar result = new CStrWChar();
		int i = 0;
		int iDst = 0;
		int len = str.GetLength();
		if (len > 0)
		{
			byte isEscaped = 0;
			// Each escape pair yields at most one character, so the output never needs more than
			// len slots.
			char[] chs = new char[len];
			for (; i < len; ++i)
			{
				if (isEscaped != 0)
				{
					// handle a pre-determined set of special strings
					for (int j = 0; j < printed.Length; ++j)
					{
						if (str[i] == printed[j])
						{
							chs[iDst++] = specials[j];
							break;
						}
					}
					isEscaped = 0;
				}
				else 
				{
					if (str[i] == '\\')
					{
						isEscaped = 1;
					}
					else
					{
						chs[iDst++] = str[i];
					}
				}
			}
			result = new CStrWChar(chs);
			chs = null;
		}
		return result;
	}
		
	/// <summary>
	/// Escapes every character listed in specials as a backslash plus its printed counterpart and
	/// copies all others unchanged, so a string holding a quote and a newline grows by two
	/// characters.
	/// </summary>
	public static CStrWChar encodeString(CStrWChar str)
	{
		CStrWChar result = new CStrWChar();
		int i = 0;
		int len = str.GetLength();
		if (len > 0)
		{
			// Capacity len * 2 + 1 covers the worst case where every character is escaped into
			// two.
			StringBuilder newStr = new StringBuilder(len * 2 + 1);
			for (; i < len; ++i)
			{
				bool found = false;
				
				for (int j = 0; j < specials.Length; ++j)
				{
					if (str[i] == specials[j])
					{
						newStr.Append('\\');
						newStr.Append(printed[j]);
						found = true;
						break;
					}
				}
				
				if (!found)
				{
					newStr.Append(str[i]);
				}
			}
			result = new CStrWChar(newStr.ToString());
			newStr = null;
		}
		return result;
	}
	
	/// <summary>
	/// Drops the first and last character, used on tokens that still carry their quotes; a string
	/// of two characters or fewer, such as an empty pair of quotes, yields an empty string.
	/// </summary>
	public static CStrWChar deQuote(CStrWChar str)
	{		
		if (str.GetLength() <= 2)
		{
			return new CStrWChar();
		}
		return str.GetSubString(1, str.GetLength() - 2);
	}
	
	/// <summary>
	/// Produces text of the form {"payload":[{"version":1, "sequenceId":7, "message":{...}}, ...]},
	/// with each message body written by encodeValue from the map's root.
	/// </summary>
	public static CStrWChar encodeMessages(CVector<CObjectMap> messages)
	{
		StringBuilder s = new StringBuilder("{\"payload\":[");		
		int i = 0;
		int elemInSequence = 0;
		
		for (; i < messages.Size(); ++i)
		{
			// elemInSequence stays 0, so every message after the first is preceded by a comma and
			// a space.
			if (i > elemInSequence)
			{
				s.Append(", ");
			}
						
			s.Append("{\"version\":");
			encodeInteger(ref s, messages.ElementAt(i).getVersion());
			
			s.Append(", \"sequenceId\":");
			encodeInteger(ref s, messages.ElementAt(i).sequenceId);
			
			s.Append(", \"message\":");			
			encodeValue(ref s, messages.ElementAt(i).getRoot());
			
			s.Append("}");
		}
		s.Append("]}");
		return new CStrWChar(s.ToString());
	}

	public static void encodeInteger(ref StringBuilder buffer, ulong integer)
	{
		buffer.Append(integer);
	}

	public static void encodeInteger(ref StringBuilder buffer, long integer)
	{
		buffer.Append(integer);
	}
	
	public static CStrWChar encodeValue(CObjectMapValue data)
	{
		StringBuilder s = new StringBuilder(128);
		encodeValue(ref s, data);
		return new CStrWChar(s.ToString());
	}
	
	/// <summary>
	/// Appends data to buffer recursively: objects as quoted keys with values, arrays as
	/// comma-separated elements, and strings escaped by encodeString. A null value or an unlisted
	/// type appends nothing.
	/// </summary>
	public static void encodeValue(ref StringBuilder buffer, CObjectMapValue data)
	{		
		if (data == null)
		{
			return;		
		}
		
		switch(data.getType())
		{
		default:
			return;

		case CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT:
			{
				CObjectMapObject obj = data as CObjectMapObject;
				int objSize = obj.getLength();
					
				buffer.Append('{');
				
				for (int i = 0; i < objSize; ++i)
				{
					if (i > 0)
					{
						buffer.Append(", ");
					}
					
					buffer.Append('\"');
					buffer.Append(obj.getKeyAt(i).ToWCharPtr());
					buffer.Append("\": ");					
					encodeValue(ref buffer, obj.getValueAt(i));
				}
				buffer.Append('}');
			}
			break;

		case CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY:
			{
				CObjectMapArray arr = data as CObjectMapArray;
				int arrSize = arr.getLength();
					
				buffer.Append('[');
				
				for (int i = 0; i < arrSize; ++i)
				{
					if (i > 0)
					{
						buffer.Append(", ");
					}
					encodeValue(ref buffer, arr.getElementAt(i));
				}
				
				buffer.Append(']');
			}
			break;
			
		case CObjectMapValue.CObjectMapType.COM_TYPE_BOOL:
			{
				CObjectMapBool b = data as CObjectMapBool;
				if (b.get())
				{
					buffer.Append("true");
				}
				else
				{
					buffer.Append("false");
				}
			}
			break;
			
		case CObjectMapValue.CObjectMapType.COM_TYPE_INT:
			{
				CObjectMapInt obj = data as CObjectMapInt;
				encodeInteger(ref buffer, obj.Value);
			}
			break;
					
		case CObjectMapValue.CObjectMapType.COM_TYPE_STRING:	
			{
				CObjectMapString obj = data as CObjectMapString;
				buffer.Append('\"');
				buffer.Append(encodeString(obj.get()).ToWCharPtr());
				buffer.Append('\"');
			}
			break;
				
		case CObjectMapValue.CObjectMapType.COM_TYPE_NULL:	
			buffer.Append("null");
			break;
		}
	}
	
	/// <summary>
	/// The bytes are read as UTF-8 before being parsed as text.
	/// </summary>
	public static int decodeMessages(byte[] data, ref CVector<CObjectMap> messages)
	{
		return decodeMessages((CStrWChar)System.Text.Encoding.UTF8.GetChars(data), ref messages);
	}
	
	/// <summary>
	/// Returns how many payload entries were turned into messages and appended, leaving entries
	/// already in the vector in place. Input that is not an object with a payload array yields 0.
	/// An entry that is not an object, lacks an integer sequenceId, or whose message is not an
	/// object is skipped, and the loop moves on to the next entry.
	/// </summary>
	public static int decodeMessages(CStrWChar data, ref CVector<CObjectMap> messages)
	{				
		int idx = 0;
		byte ok = 0;
		
		CObjectMapValue root = decodeValue(data);				
		if (root != null && root.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT)
		{
			CObjectMapValue payloadRef = (root as CObjectMapObject).getEntry("payload");
			if (payloadRef != null && payloadRef.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY)
			{
				for (int i = 0; i < (payloadRef as CObjectMapArray).getLength(); ++i)
				{					
					CObjectMapValue messageRef = (payloadRef as CObjectMapArray).getElementAt(i);						
					if (messageRef != null && messageRef.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT)
					{						
						CObjectMapInt version = null;
						CObjectMapValue val = (messageRef as CObjectMapObject).getEntry("version");
						if (val.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_STRING)
						{
							// For some crazy reason, the string version in some replies was "1.0" instead of "1"
							CObjectMapString strVersionObj = val as CObjectMapString;
							string strVersion = strVersionObj.get().ToString();
							// Parsed with the invariant culture so a dot is always the decimal
							// separator, then truncated by the int cast, so "1.0" gives 1.
							double dVersion = double.Parse(strVersion, System.Globalization.CultureInfo.InvariantCulture);
							version = new CObjectMapInt((int)dVersion);
						}
						else 
						{
							version = val as CObjectMapInt;
						}
						CObjectMapInt seqId = (messageRef as CObjectMapObject).getEntry("sequenceId") as CObjectMapInt;
						
						if (version != null && seqId != null)
						{
							CObjectMapValue msg = (messageRef as CObjectMapObject).getEntry("message");
							if (msg != null && msg.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT)
							{
								CObjectMap m = new CObjectMap(msg);
								// The cast to ushort keeps only the low 16 bits of the parsed
								// sequence id.
								m.sequenceId = (ushort)seqId.Value;
								messages.AddElement(m);
								m = null;
								idx++;
								
								if (idx == (payloadRef as CObjectMapArray).getLength())
								{
									ok = 1;
								}
							}
						}
					}
				}	
			}
		}
				
		if (root != null)
		{
			root = null;
		}
		return idx;
	}

	/// <summary>
	/// Builds a tree from the tokens in one forward pass, tracking the open container in curElem
	/// and a pending object key in buf; returns null on a tokenizing or structural error.
	/// </summary>
	public static CObjectMapValue decodeValue(CStrWChar data)
	{
		byte valid = 1;
		CVector<CStrWChar> s = new CVector<CStrWChar>();
		if (!tokenize(ref s, data))
		{
			return null;
		}

		CObjectMapValue root = null;
		CObjectMapValue curElem = null;
		int i = 0;
		CStrWChar buf = new CStrWChar();

		// The first token decides whether the root is an object or an array; any other first token
		// makes the whole input invalid.
		if (s.ElementAt(i)[0] == '{')
		{
			curElem = new CObjectMapObject();
		}
		else if (s.ElementAt(i)[0] == '[')
		{
			curElem = new CObjectMapArray();
		}
		else
		{
			valid = 0;
		}

		root = curElem;

		if (valid != 0)
		{
			i++;
			do 
			{
				if (s.ElementAt(i)[0] == '{' || s.ElementAt(i)[0] == '[')
				{
					// An empty buf means no key is pending, which is legal only inside an array;
					// inside an object, a nested container must follow a key.
					if (buf.GetLength() == 0)
					{
						// nested array
						if (curElem.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY)
						{
							CObjectMapValue sub = null;
							if (s.ElementAt(i)[0] == '{')
							{
								sub = new CObjectMapObject();
								(sub as CObjectMapObject).parent = curElem;
							}
							else
							{
								sub = new CObjectMapArray();
								(sub as CObjectMapArray).parent = curElem;
							}
							
							(curElem as CObjectMapArray).addElement(sub);
							curElem = sub;
						}
						else
						{
							valid = 0;
						}
					}
					else if (curElem.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT)
					{
						CObjectMapValue sub = null;
						if (s.ElementAt(i)[0] == '{')
						{
							sub = new CObjectMapObject();
							(sub as CObjectMapObject).parent = curElem;
						}
						else
						{
							sub = new CObjectMapArray();
							(sub as CObjectMapArray).parent = curElem;
						}
						(curElem as CObjectMapObject).addEntry(deQuote(buf), sub);
						curElem = sub;
						// Clearing buf marks the key as used, so the next string in this object is
						// read as a new key.
						buf = "";
					}
					else
					{
						valid = 0;
					}
				}
				else if (s.ElementAt(i)[0] == '}')
				{
					if (curElem.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT)
					{
						// The loop ends once curElem becomes null, which happens when a container
						// without a parent, such as the root, is closed; tokens after that point
						// are not read.
						curElem = (curElem as CObjectMapObject).parent;
					}
					else
					{
						valid = 0;
					}
				}
				else if (s.ElementAt(i)[0] == ']')
				{
					if (curElem.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY)
					{
						curElem = (curElem as CObjectMapArray).parent;
					}
					else
					{
						valid = 0;
					}
				}
				else if (s.ElementAt(i)[0] == '\"')
				{
					if (curElem.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY)
					{
						CStrWChar str = deQuote(s.ElementAt(i));
						(curElem as CObjectMapArray).addElement(new CObjectMapString(decodeString(str)));
					}
					else
					{						
						// In an object, a string becomes the key when no key is pending and
						// otherwise becomes the value of that key; buf keeps the key with its
						// quotes until deQuote strips them.
						if (buf.GetLength() == 0)
						{							
							buf = s.ElementAt(i);
						}
						else
						{							
							CStrWChar str = deQuote(s.ElementAt(i));
							(curElem as CObjectMapObject).addEntry(deQuote(buf), new CObjectMapString(decodeString(str)));
							buf = "";
						}
					}
				}
				else if (s.ElementAt(i)[0] == ',' || s.ElementAt(i)[0] == ':')
				{
					// separators carry no value
				}
				else if (s.ElementAt(i)[0] == '-' || isNumber(s.ElementAt(i)[0]) != 0)
				{
					// Numeric tokens are stored as integers through decodeInteger; inside an
					// object they need a pending key or the input is rejected.
					if (curElem.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY)
					{						
						(curElem as CObjectMapArray).addElement(new CObjectMapInt(decodeInteger(s.ElementAt(i))));
					}
					else
					{
						if (buf.GetLength() != 0)
						{
							(curElem as CObjectMapObject).addEntry(deQuote(buf),  new CObjectMapInt(decodeInteger(s.ElementAt(i))));	
							buf = "";
						}
						else
						{
							valid = 0;	
						}		
					}
				}
				else if (s.ElementAt(i) == "true" || s.ElementAt(i) == "false")
				{					
					bool val = (s.ElementAt(i) == "true") ? (true):(false);
					if (curElem.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY)
					{
						(curElem as CObjectMapArray).addElement(new CObjectMapBool(val));
					}
					else 
					{
						if (buf.GetLength() != 0)
						{
							(curElem as CObjectMapObject).addEntry(deQuote(buf),  new CObjectMapBool(val));
							buf = "";
						}
						else
						{
							valid = 0;	
						}			
					}
				}
				else if (s.ElementAt(i) == "null")
				{
					if (curElem.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY)
					{
						(curElem as CObjectMapArray).addElement(new CObjectMapNull());
					}
					else 
					{
						if (buf.GetLength() != 0)
						{
							(curElem as CObjectMapObject).addEntry(deQuote(buf),  new CObjectMapNull());
							buf = "";
						}
						else
						{
							valid = 0;	
						}			
					}
				}			
				else
				{
					valid = 0;				
				}
				i++;
			}
			while (valid != 0 && curElem != null && i < s.Size());
		}
		
		// Any structural error discards the partly built tree so callers receive null.
		if (valid == 0 && root != null)
		{
			root = null;	
		}
		return root;
	}
	
	/// <summary>
	/// Appends tokens for data and returns false when brackets are unbalanced or mismatched.
	/// Strings are kept with their surrounding quotes and raw escapes, and whitespace outside
	/// strings produces no token. The first character is read before the length is checked, so data
	/// must be non-empty.
	/// </summary>
	public static bool tokenize(ref CVector<CStrWChar> tokens, CStrWChar data)
	{
		int i = 0;
		int start = 0;
		JSONMode mode = JSONMode.TOKEN_MODE;
		byte isEscaped = 0;
		char ch;
		CVector<char> bracketStack = new CVector<char>();
		bool valid = true;
		do {
			ch = data[i];
			switch (mode)
			{			
			case JSONMode.TOKEN_MODE:
				if (isToken(ch) != 0)
				{
					tokens.AddElement(new CStrWChar(ch.ToString()));
					if (ch == '{' || ch == '[')
					{
						bracketStack.Add(ch);
					}
					else if (ch == '}' || ch == ']')
					{
						if (bracketStack.Size() > 0)
						{
							char top = bracketStack.LastElement();
							// In ASCII, '}' and ']' sit two code points after '{' and '[', so
							// subtracting 2 yields the opening bracket they must match.
							if ((ch - 2) == top)
							{
								bracketStack.RemoveAt(bracketStack.Size() - 1);
							}
							else 
							{
								valid = false;
							}
						}
						else 
						{
							valid = false;
						}
					}
				}
				else if (ch == '\"')
				{
					mode = JSONMode.STRING_MODE;					
					start = i;
				}
				else if (ch == '-' || isNumber(ch) != 0)
				{
					mode = JSONMode.NUMBER_MODE;					
					start = i;
				}
				else if (isWhitespace(ch) == 0)
				{
					mode = JSONMode.VALUE_MODE;					
					start = i;				
				}
				break;
				
			case JSONMode.STRING_MODE:
				// The character after a backslash is skipped, so an escaped quote does not end the
				// string.
				if (isEscaped != 0)
				{
					isEscaped = 0;
				}
				else if (ch == '\"')
				{
					tokens.AddElement(data.GetSubString(start, i));
					mode = JSONMode.TOKEN_MODE;
				}
				else if (ch == '\\')
				{
					isEscaped = 1;
				}	
				break;
				
			case JSONMode.NUMBER_MODE:
				if (isNumber(ch) == 0)
				{
					tokens.AddElement(data.GetSubString(start, i - 1));
					mode = JSONMode.TOKEN_MODE;
					// continue in a do-while jumps to the loop condition without incrementing i,
					// so the character that ended the number is processed again in TOKEN_MODE.
					continue;
				}
				break;
				
			case JSONMode.VALUE_MODE:
				if (isWhitespace(ch) != 0 || isToken(ch) != 0)
				{
					tokens.AddElement(data.GetSubString(start, i - 1));
					mode = JSONMode.TOKEN_MODE;					
					continue;
				}
				break;
			}		
			++i;
		}		
		while (i < data.GetLength());
		
		// Brackets still open at the end of the data make the input invalid.
		if (valid && bracketStack.Size() > 0)
		{
			valid = false;
		}
		return valid;
	}

	/// <summary>
	/// Accumulates decimal digits after an optional leading minus: "-42" sets isNeg, gives 4 and
	/// then 42, and is negated to -42.
	/// </summary>
	public static long decodeInteger(CStrWChar data)
	{
		long i = 0;
		int j = 0;
		byte isNeg = 0;
		
		if (data[0] == '-')
		{
			isNeg = 1;
			++j;
		}
		
		while (j < data.GetLength())
		{
			i = i * 10 + data[j++] - '0';
		}

		if (isNeg != 0)
		{
			i *= -1;
		}
		
		return i;
	}
}
