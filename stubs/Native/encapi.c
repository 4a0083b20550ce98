/* Stand-in for encapi.dll, the encryption library FormMain.GetEncptyData calls (EncryptData).
 * It enciphers the input with a repeating key (XOR) and writes it Base64-encoded, so the output is
 * plain text as the caller reads it back. outlen holds the buffer size on entry and the length
 * written on return; returns 0, or -1 when the buffer is too small. Built into libencapi.so. */
#include <stdint.h>

static const char key[] = "encapi-stand-in";
static const char b64[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";

int EncryptData(const unsigned char *input, uint32_t inlen, unsigned char *output, uint32_t *outlen)
{
    uint32_t need = ((inlen + 2) / 3) * 4, i, o = 0;
    if (*outlen < need)
    {
        return -1;
    }
    for (i = 0; i < inlen; i += 3)
    {
        uint32_t v = 0, n, k;
        for (k = 0; k < 3; k++)
        {
            n = i + k < inlen ? (unsigned char)(input[i + k] ^ key[(i + k) % (sizeof(key) - 1)]) : 0;
            v = (v << 8) | n;
        }
        output[o++] = b64[(v >> 18) & 63];
        output[o++] = b64[(v >> 12) & 63];
        output[o++] = i + 1 < inlen ? b64[(v >> 6) & 63] : '=';
        output[o++] = i + 2 < inlen ? b64[v & 63] : '=';
    }
    *outlen = o;
    return 0;
}
