/* Stand-in for Alritec_URI.dll (CertDataFormat), the formatting step TaxChange.TaxCgUtils runs on
 * the data before it is signed: the bytes are written as URI text, RFC 3986 unreserved characters
 * as they are and every other byte as %XX (upper-case hex).
 * The caller passes a managed byte[] and no length; under Mono an array argument is passed as a
 * pointer to its first element, and the array's length is the word just before it. The returned
 * string is malloc'd: the runtime frees it after copying. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

char *CertDataFormat(const unsigned char *in)
{
    static const char hex[] = "0123456789ABCDEF";
    size_t len, i, o = 0;
    char *out;
    if (in == NULL)
        return strdup("");
    len = (size_t)((const uintptr_t *)in)[-1];
    out = malloc(len * 3 + 1);
    if (out == NULL)
        return NULL;
    for (i = 0; i < len; i++) {
        unsigned char c = in[i];
        if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9')
            || c == '-' || c == '_' || c == '.' || c == '~') {
            out[o++] = (char)c;
        } else {
            out[o++] = '%';
            out[o++] = hex[c >> 4];
            out[o++] = hex[c & 15];
        }
    }
    out[o] = 0;
    return out;
}
