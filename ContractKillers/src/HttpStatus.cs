/*
 * Names six HTTP status codes, and each member's value is its standard numeric code.
 */
using Microsoft.Xna.Framework;

public enum HttpStatus
{
    HTTP_OK                  = 200,
    HTTP_CREATED             = 201,
    HTTP_NO_CONTENT          = 204,
    HTTP_REDIRECTION_FOUND   = 302,
    HTTP_REDIRECTION_SEEOTHER= 303,
    HTTP_NOTMODIFIED         = 304,
}
