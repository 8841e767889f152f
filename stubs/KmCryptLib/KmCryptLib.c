/*
 * Stand-in for the scanner driver's native KmCryptLib.dll, built only off Windows, where the
 * driver is not installed. It holds the one export that CreateSource calls, Base64Encode, and
 * hands the standard Base64 encoding on to OpenSSL's libcrypto.
 */
#include <stdlib.h>
#include <string.h>
#include <openssl/evp.h>

/* The caller reads the result at once and never frees it, so one buffer is reused. */
static unsigned char *encoded;

const char *Base64Encode(const char *text)
{
    int length = (int)strlen(text);
    unsigned char *grown = realloc(encoded, 4 * ((length + 2) / 3) + 1);
    if (grown == NULL)
        return NULL;
    encoded = grown;
    EVP_EncodeBlock(encoded, (const unsigned char *)text, length);
    return (const char *)encoded;
}
