using Microsoft.Xna.Framework.Content;

/// <summary>
/// Reads a binary asset from an .xnb whose reader is named "binaryReader, ContractKillers": the
/// object is a 32-bit little-endian byte count followed by the bytes.
/// </summary>
public class binaryReader : ContentTypeReader<binary>
{
    protected override binary Read(ContentReader input, binary existingInstance)
    {
        binary result = existingInstance ?? new binary();
        int length = input.ReadInt32();
        result.m_data = input.ReadBytes(length);
        return result;
    }
}
