/*
 * Describes a request target as a URL plus encoding, transport and HTTP method, with JSON, TCP and
 * POST as the defaults in both constructors. Setters replace single fields, and CopyMessageServer
 * copies all four. getServerURL wraps the URL in a new CStrChar on each call, and getMethod turns
 * the method into its verb string. Two instances compare equal when all four fields match.
 */
using System;
using com.zenmetor.shared;

/////////////////////////////////////////////
// May the Source be with you!             //
// LF / CRLF / Tabs = 4                    //
// 789012345678901234567890123456789012345 //
/////////////////////////////////////////////

public class CNetMessageServer
{
	public enum EncodingType
	{
		ENCODING_JSON,
		ENCODING_XML
	}
	
	public enum TransportType
	{
		TRANSPORT_TCP,
		TRANSPORT_UDP
	}
	
	public enum MethodType
	{
		METHOD_GET,
		METHOD_POST,
		METHOD_PUT
	}
	
	/// <summary>
	/// serverURL stays null until setServerURL is called.
	/// </summary>
	public CNetMessageServer()
	{
		encoding = EncodingType.ENCODING_JSON;
		transport = TransportType.TRANSPORT_TCP;
		method = MethodType.METHOD_POST;
	}

	public CNetMessageServer(string server)
	{
		serverURL = server;
		encoding = EncodingType.ENCODING_JSON;
		transport = TransportType.TRANSPORT_TCP;
		method = MethodType.METHOD_POST;
	}

	/// <summary>
	/// The same reference, including both null, is equal, and exactly one null is unequal.
	/// Otherwise the URLs are compared as string contents and the three enums by value.
	/// </summary>
	static public bool operator == (CNetMessageServer left, CNetMessageServer right)
	{
		if (object.ReferenceEquals(left, right))
			return true;
		if (object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null))
			return false;
		return left.serverURL == right.serverURL && left.encoding == right.encoding && left.transport == right.transport && left.method == right.method;
	}
	
	static public bool operator != (CNetMessageServer left, CNetMessageServer right)
	{
		return !(left == right);
	}

	//////////////////////////////////////////
	// 			Methods
	//////////////////////////////////////////

	public void setEncoding(EncodingType encoding)
	{
		this.encoding = encoding;
	}
	
	public void setTransport(TransportType transport)
	{
		this.transport = transport;
	}
	
	public void setMethod(MethodType method)
	{
		this.method = method;
	}
	
	public void setServerURL(string url)
	{
		serverURL = url;
	}
	
	public CStrChar getServerURL()
	{
		return new CStrChar(serverURL);			
	}
	
	public EncodingType getEncoding()
	{
		return encoding;
	}
	
	public TransportType getTransport()
	{
		return transport;
	}
	
	/// <summary>
	/// The default branch is reached only by a method value outside the enum, e.g. one cast from an
	/// int, and returns null.
	/// </summary>
	public string getMethod()
	{
		switch(method)
		{
			case MethodType.METHOD_GET:
				return CNetMessageServer.getString;
			case MethodType.METHOD_POST:
				return CNetMessageServer.postString;
			case MethodType.METHOD_PUT:
				return CNetMessageServer.putString;
			default:
				return null;
		}
	}
	
	/// <summary>
	/// A null source throws NullReferenceException on the first field read.
	/// </summary>
	public void CopyMessageServer(CNetMessageServer source)
	{
		serverURL = source.serverURL;
		encoding = source.encoding;
		transport = source.transport;
		method = source.method;
	}
	
	//////////////////////////////////////////
	// 			Members
	//////////////////////////////////////////
	
	private string serverURL;
	private EncodingType encoding;
	private TransportType transport;
	private MethodType method;
	
	//////////////////////////////////////////
	// 		String Maps
	//////////////////////////////////////////
	
	private const string getString = "GET";
	private const string postString = "POST";
	private const string putString = "PUT";

}
