/*
 * Holds the session key for a networked game session and moves it between three forms: the message
 * object it is built from, a JSON-encoded object map with one "sessionid" entry, and a fixed
 * 512-byte application data file. writeToFile and readFromFile go through
 * CreateObjectRepresentation and InitFromObjectRepresentation, so the file holds the same
 * single-entry map. Equality by == and != looks only at sessionKey, while Equals and GetHashCode
 * use the base object behaviour.
 */
using System;
using System.Xml.Serialization;
using com.zenmetor.shared;

namespace Zenmetor.Plugins.AENativeTemplate.NGS
{
	public class CNGSSessionConfig
	{
		public CNGSSessionConfig()
		{
			reset();
		}

		/// <summary>
		/// Reads the key the same way as InitFromObjectRepresentation but keeps an empty string and
		/// reports nothing; a missing or non-string "sessionid" leaves the key empty from reset.
		/// </summary>
		public CNGSSessionConfig(CObjectMapObject pMsgObject)
		{
			reset();

			// Parse pMsgObject members ...
			CObjectMapValue val = pMsgObject.getEntry(new CStrWChar("sessionid"));
			if (val != null && val.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_STRING)
			{
				sessionKey = ((CObjectMapString)val).get();
			}
		}

		public void reset()
		{
			sessionKey = new CStrWChar("");
		}

		/// <summary>
		/// Returns this so the call can be chained or assigned.
		/// </summary>
		public CNGSSessionConfig CopySessionConfig(CNGSSessionConfig sessionConfig)
		{
			sessionKey = sessionConfig.sessionKey;
			return this;
		}

		/// <summary>
		/// Both operands are dereferenced, so neither may be null; only sessionKey is compared.
		/// </summary>
		public static bool operator ==(CNGSSessionConfig lhs, CNGSSessionConfig rhs)
		{
			bool rv = lhs.sessionKey == rhs.sessionKey;
			return rv;
		}

		public static bool operator !=(CNGSSessionConfig lhs, CNGSSessionConfig rhs)
		{
			bool rv = lhs.sessionKey != rhs.sessionKey;
			return rv;
		}

		public override bool Equals(System.Object obj)
		{
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public CObjectMapObject CreateObjectRepresentation()
		{
			CObjectMapObject pDestinationObjectRepresentation = new CObjectMapObject();
			pDestinationObjectRepresentation.addEntry(new CStrWChar("sessionid"), new CObjectMapString(this.sessionKey));
			return pDestinationObjectRepresentation;
		}

		/// <summary>
		/// Returns true only for a non-null map whose "sessionid" is a non-empty string. An empty
		/// string also clears the key; a missing or non-string entry leaves the current key
		/// unchanged.
		/// </summary>
		public bool InitFromObjectRepresentation(CObjectMapObject pSourceObjectRepresentation)
		{
			bool rv = false;

			if (pSourceObjectRepresentation != null)
			{
				CObjectMapValue pEle = pSourceObjectRepresentation.getEntry(new CStrWChar("sessionid"));

				if (pEle != null && CObjectMapValue.CObjectMapType.COM_TYPE_STRING == pEle.getType())
				{
					sessionKey = ((CObjectMapString)pEle).get();

					if (sessionKey.GetLength() > 0)
					{
						rv = true;
					}
					else
					{
						sessionKey = "";
					}
				}
			}

			return rv;
		}

		// SERIALIZATION
		public bool writeToFile(ref CStrWChar filename, ref CStrWChar subdirname, bool useSubdirectory)
		{
			bool rv = false;
			// The whole 512-byte buffer is written to the file whatever the payload length, so the
			// encoded payload must fit inside it.
			byte[] serializedData = new byte[SERIALIZED_DATA_MAX];
			serializedData[0] = 0;

			CArrayOutputStream output = new CArrayOutputStream();
			if (output.Open(serializedData, SERIALIZED_DATA_MAX) == true)
			{
				CObjectMapObject sourceToSave = CreateObjectRepresentation();

				// Despite the variable name, the payload comes from the JSON encoder.
				CStrWChar xmlPayload = CNGSJSONParser.encodeValue(sourceToSave);

				// Write payload to file
				output.WriteJMUtf(xmlPayload.ToString());

				// Write file to system
				System.String mysubdirname = null;
				// Without the subdirectory flag, null is passed and subdirname is ignored.
				if (useSubdirectory == true)
				{
					mysubdirname = subdirname.ToString();
				}
				rv = CFileUtil_gServe.WriteApplicationDataFile(filename.ToString(), serializedData, SERIALIZED_DATA_MAX, mysubdirname);

				output.Close();
			}

			// False if the stream cannot open over the buffer, otherwise whatever the file write
			// reports.
			return rv;
		}

		public bool readFromFile(ref CStrWChar filename, ref CStrWChar subdirname, bool useSubdirectory)
		{
			bool rv = false;

			byte[] serializedData = new byte[SERIALIZED_DATA_MAX];
			serializedData[0] = 0;

			System.String mysubdirname = null;
			if (useSubdirectory == true)
			{
				mysubdirname = subdirname.ToString();
			}

			if (CFileUtil_gServe.ReadApplicationDataFile(filename.ToString(), serializedData, SERIALIZED_DATA_MAX, mysubdirname) == true)
			{
				CArrayInputStream input = new CArrayInputStream();
				if (input.Open(serializedData, (uint)SERIALIZED_DATA_MAX))
				{
					uint max = SERIALIZED_DATA_MAX;
					char[] payload = new char[max];
					// ReadJMUtf returns the character count, and the array is trimmed to it so the
					// decoder sees only the payload.
					int payloadLength = (int)input.ReadJMUtf(payload, max);
					System.Array.Resize(ref payload, payloadLength);

					// Initialize from payload
					if (payloadLength > 0)
					{
						// The decoded value is cast to an object map, and
						// InitFromObjectRepresentation then decides success.
						CObjectMapObject sourceFromString = (CObjectMapObject)CNGSJSONParser.decodeValue(payload);
						rv = InitFromObjectRepresentation(sourceFromString);
					}
				}
			}

			return rv;
		}

		public void debugPrint()
		{
			CObjectMapObject sourceToPrint = CreateObjectRepresentation();
			CStrWChar xmlPayload = CNGSJSONParser.encodeValue(sourceToPrint);
		}


		public CStrWChar sessionKey;

		/// <summary>
		/// 1024 / 2 evaluates to 512 and sizes both the file and the character buffer.
		/// </summary>
		const int SERIALIZED_DATA_MAX = 1024 / 2;
	}
}
