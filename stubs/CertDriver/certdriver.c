/* Stand-in for the certificate driver TAPKFRSHClt.dll that TaxChange.TaxCgAPI binds with DllImport
 * (built as libTAPKFRSHClt.so, which Mono loads for that name; see build.sh). It holds one device
 * with one certificate: RSH_DllInitialize reads certdriver.txt (beside this library) and makes an
 * RSA key pair and a self-signed X.509 certificate from its subject fields. Login hands out the
 * certificate (DER) and the device id, signing is SHA-256 with RSA over the data (Base64),
 * packing is a PKCS#7 envelope of the data to the certificate (Base64 of the DER), and
 * RSH_GetCertInfo reads the attributes back out of the certificate it is given.
 * The application authorisation RSH_DllAppAuth always refuses.
 * Only the functions the program calls are here. Return codes: 0 success, otherwise one below. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <openssl/evp.h>
#include <openssl/pkcs7.h>
#include <openssl/rsa.h>
#include <openssl/x509.h>

#define ERR_NOT_AUTHORISED 0x0A000001u
#define ERR_NOT_INITIALISED 0x0A000002u
#define ERR_NO_DEVICE 0x0A000003u
#define ERR_PIN 0x0A000004u
#define ERR_BUFFER 0x0A000005u
#define ERR_CERT 0x0A000006u
#define ERR_DATA_FILE 0x0A000007u
#define ERR_ATTRIBUTE 0x0A000008u

static char pin[64], device_id[64];
static EVP_PKEY *key;
static X509 *cert;
/* RSH_InitLogFile's directory; the stand-in writes no log. */
static char log_dir[1024];

/* The data file: "name=value" lines beside this library. */
static int read_data(char fields[][2][256], int max)
{
    Dl_info info;
    char path[1200], line[600];
    FILE *f;
    int n = 0;
    if (!dladdr((void *)read_data, &info) || info.dli_fname == NULL)
        return -1;
    const char *slash = strrchr(info.dli_fname, '/');
    snprintf(path, sizeof path, "%.*scertdriver.txt", slash ? (int)(slash - info.dli_fname + 1) : 0, info.dli_fname);
    f = fopen(path, "r");
    if (f == NULL)
        return -1;
    while (n < max && fgets(line, sizeof line, f)) {
        char *eq = strchr(line, '=');
        if (line[0] == '#' || eq == NULL)
            continue;
        *eq = 0;
        eq[strcspn(eq + 1, "\r\n") + 1] = 0;
        snprintf(fields[n][0], 256, "%.255s", line);
        snprintf(fields[n][1], 256, "%.255s", eq + 1);
        n++;
    }
    fclose(f);
    return n;
}

static const char *field(char fields[][2][256], int n, const char *name)
{
    for (int i = 0; i < n; i++)
        if (strcmp(fields[i][0], name) == 0)
            return fields[i][1];
    return "";
}

uint32_t RSH_DllAppAuth(const char *dllcode)
{
    (void)dllcode;
    return ERR_NOT_AUTHORISED;
}

void RSH_InitLogFile(const char *dir)
{
    snprintf(log_dir, sizeof log_dir, "%s", dir ? dir : "");
}

uint32_t RSH_DllInitialize(const char *module_path)
{
    static const char *subject_fields[] = { "CN", "O", "OU", "serialNumber", "UID" };
    char fields[32][2][256];
    int n;
    (void)module_path;
    if (cert != NULL)
        return 0;
    n = read_data(fields, 32);
    if (n <= 0)
        return ERR_DATA_FILE;
    snprintf(pin, sizeof pin, "%s", field(fields, n, "PIN"));
    snprintf(device_id, sizeof device_id, "%s", field(fields, n, "DeviceID"));

    EVP_PKEY_CTX *kctx = EVP_PKEY_CTX_new_id(EVP_PKEY_RSA, NULL);
    if (kctx == NULL || EVP_PKEY_keygen_init(kctx) <= 0 || EVP_PKEY_CTX_set_rsa_keygen_bits(kctx, 2048) <= 0
        || EVP_PKEY_keygen(kctx, &key) <= 0) {
        EVP_PKEY_CTX_free(kctx);
        return ERR_CERT;
    }
    EVP_PKEY_CTX_free(kctx);

    X509 *c = X509_new();
    BIGNUM *serial = NULL;
    X509_set_version(c, 2);
    BN_hex2bn(&serial, field(fields, n, "SN"));
    BN_to_ASN1_INTEGER(serial, X509_get_serialNumber(c));
    BN_free(serial);
    X509_gmtime_adj(X509_getm_notBefore(c), 0);
    X509_gmtime_adj(X509_getm_notAfter(c), 86400L * atol(field(fields, n, "Days")));
    X509_NAME *name = X509_get_subject_name(c);
    for (size_t i = 0; i < sizeof subject_fields / sizeof *subject_fields; i++)
        X509_NAME_add_entry_by_txt(name, subject_fields[i], MBSTRING_UTF8,
                                   (const unsigned char *)field(fields, n, subject_fields[i]), -1, -1, 0);
    X509_set_issuer_name(c, name);
    X509_set_pubkey(c, key);
    if (X509_sign(c, key, EVP_sha256()) <= 0) {
        X509_free(c);
        return ERR_CERT;
    }
    cert = c;
    return 0;
}

static uint32_t check_device(uint32_t dev_id, const char *p)
{
    if (cert == NULL)
        return ERR_NOT_INITIALISED;
    if (dev_id != 1)
        return ERR_NO_DEVICE;
    if (p == NULL || strcmp(p, pin) != 0)
        return ERR_PIN;
    return 0;
}

/* Base64 of data into out (capacity *out_len in, length out). */
static uint32_t put_base64(const unsigned char *data, int len, unsigned char *out, uint32_t *out_len)
{
    uint32_t need = (uint32_t)(4 * ((len + 2) / 3));
    if (need + 1 > *out_len) {
        *out_len = need;
        return ERR_BUFFER;
    }
    EVP_EncodeBlock(out, data, len);
    *out_len = need;
    return 0;
}

uint32_t RSH_AppLoginVerify(uint32_t dev_id, const char *p, unsigned char *cert_code, uint32_t *cert_len,
                            unsigned char *device, uint32_t *device_len, uint32_t *nsrldm)
{
    uint32_t ret = check_device(dev_id, p);
    if (ret != 0)
        return ret;
    int len = i2d_X509(cert, NULL);
    size_t id_len = strlen(device_id);
    if ((uint32_t)len > *cert_len || id_len > *device_len)
        return ERR_BUFFER;
    unsigned char *q = cert_code;
    i2d_X509(cert, &q);
    *cert_len = (uint32_t)len;
    memcpy(device, device_id, id_len);
    *device_len = (uint32_t)id_len;
    *nsrldm = 0;
    return 0;
}

uint32_t RSH_AppSignData(uint32_t dev_id, const char *p, const unsigned char *src, uint32_t src_len,
                         unsigned char *signed_digest, uint32_t *signed_len)
{
    uint32_t ret = check_device(dev_id, p);
    if (ret != 0)
        return ret;
    unsigned char sig[512];
    size_t sig_len = sizeof sig;
    EVP_MD_CTX *ctx = EVP_MD_CTX_new();
    int ok = EVP_DigestSignInit(ctx, NULL, EVP_sha256(), NULL, key) > 0
             && EVP_DigestSign(ctx, sig, &sig_len, src, src_len) > 0;
    EVP_MD_CTX_free(ctx);
    if (!ok)
        return ERR_CERT;
    return put_base64(sig, (int)sig_len, signed_digest, signed_len);
}

uint32_t RSH_AppPackData(const unsigned char *src, uint32_t src_len, unsigned char *packed, uint32_t *packed_len)
{
    if (cert == NULL)
        return ERR_NOT_INITIALISED;
    BIO *in = BIO_new_mem_buf(src, (int)src_len);
    STACK_OF(X509) *to = sk_X509_new_null();
    sk_X509_push(to, cert);
    PKCS7 *p7 = PKCS7_encrypt(to, in, EVP_aes_128_cbc(), PKCS7_BINARY);
    sk_X509_free(to);
    BIO_free(in);
    if (p7 == NULL)
        return ERR_CERT;
    unsigned char *der = NULL;
    int len = i2d_PKCS7(p7, &der);
    PKCS7_free(p7);
    uint32_t ret = put_base64(der, len, packed, packed_len);
    OPENSSL_free(der);
    return ret;
}

/* One attribute of the certificate given (DER), as GB2312 text. inum: 1 serial number (hex),
 * 21/22 validity start/end (yyyyMMddHHmmss), 25 O, 27 CN, 71 serialNumber, 83 OU, 84 UID,
 * 65575 public key (Base64 of the SubjectPublicKeyInfo). */
uint32_t RSH_GetCertInfo(const unsigned char *cert_data, uint32_t cert_len, uint32_t inum,
                         unsigned char *out, uint32_t *out_len)
{
    const unsigned char *q = cert_data;
    X509 *c = d2i_X509(NULL, &q, cert_len);
    char text[1024] = "";
    int nid = 0;
    uint32_t ret = 0;
    if (c == NULL)
        return ERR_CERT;
    switch (inum) {
    case 1: {
        BIGNUM *bn = ASN1_INTEGER_to_BN(X509_get_serialNumber(c), NULL);
        char *hex = BN_bn2hex(bn);
        snprintf(text, sizeof text, "%s", hex);
        OPENSSL_free(hex);
        BN_free(bn);
        break;
    }
    case 21:
    case 22: {
        struct tm tm;
        ASN1_TIME_to_tm(inum == 21 ? X509_get0_notBefore(c) : X509_get0_notAfter(c), &tm);
        strftime(text, sizeof text, "%Y%m%d%H%M%S", &tm);
        break;
    }
    case 25: nid = NID_organizationName; break;
    case 27: nid = NID_commonName; break;
    case 71: nid = NID_serialNumber; break;
    case 83: nid = NID_organizationalUnitName; break;
    case 84: nid = NID_userId; break;
    case 65575: {
        unsigned char *der = NULL;
        int len = i2d_PUBKEY(X509_get0_pubkey(c), &der);
        uint32_t cap = sizeof text;
        ret = put_base64(der, len, (unsigned char *)text, &cap);
        OPENSSL_free(der);
        break;
    }
    default:
        ret = ERR_ATTRIBUTE;
    }
    if (nid != 0 && X509_NAME_get_text_by_NID(X509_get_subject_name(c), nid, text, sizeof text) < 0)
        ret = ERR_ATTRIBUTE;
    X509_free(c);
    if (ret != 0)
        return ret;

    /* The subject is UTF-8; the caller reads GB2312. */
    iconv_t cd = iconv_open("GB2312", "UTF-8");
    char *inp = text, *outp = (char *)out;
    size_t inleft = strlen(text), outleft = *out_len;
    size_t r = iconv(cd, &inp, &inleft, &outp, &outleft);
    iconv_close(cd);
    if (r == (size_t)-1)
        return ERR_BUFFER;
    *out_len = (uint32_t)(outp - (char *)out);
    return 0;
}
