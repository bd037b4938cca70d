/*
 * Declares two enums: JSONMode, numbered 0 to 3, and ProfileDataCollectionType, counting up from
 * 1000 to 1004.
 */
using Microsoft.Xna.Framework;

public enum JSONMode
{
    TOKEN_MODE  = 0,
    STRING_MODE = 1,
    NUMBER_MODE = 2,
    VALUE_MODE  = 3,
}

public enum ProfileDataCollectionType
{
    PDCT_PUBLICDATA1 = 1000,
    PDCT_PRIVATEDATA1,
    PDCT_FILEDATA1,
    PDCT_SAMPLEDATA2,
    PDCT_SAMPLEDATA3,
}
