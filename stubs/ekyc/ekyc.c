/*
 * Stand-in for the IC card vendor's native reader library, which can't be had here. It exports only
 * the functions that eKYCLibraryService binds by name, with the signatures of its delegates and their
 * two-call pattern (a null buffer asks for the size). Two readers: the second holds a card while the
 * file card.txt exists in the working directory. card.txt holds lines pin=, name=, birthdate=
 * (yyyyMMdd), gender= (1, 2 or 3), address=, key= (PEM private key) and cert= (PEM certificate).
 * Build: gcc -shared -fPIC -o libekyc.so ekyc.c -lcrypto
 */
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <openssl/evp.h>
#include <openssl/pem.h>
#include <openssl/x509.h>

#define READER_COUNT 2
#define CARD_READER 1
#define MAX_FIELD 4096

static const uint16_t reader_names[READER_COUNT][16] = {
    {'S', 't', 'u', 'b', ' ', 'R', 'e', 'a', 'd', 'e', 'r', ' ', '0', 0},
    {'S', 't', 'u', 'b', ' ', 'R', 'e', 'a', 'd', 'e', 'r', ' ', '1', 0},
};

/* Tags of the fields in the blocks this library hands out: tag byte, 2-byte length, value (UTF-8). */
enum { TAG_NAME = 1, TAG_BIRTHDATE, TAG_GENDER, TAG_ADDRESS };
enum { TAG_SIGNATURE = 1, TAG_HASH, TAG_CERT, TAG_OID };

struct card {
    char pin[64], name[MAX_FIELD], birthdate[64], gender[16], address[MAX_FIELD], key[MAX_FIELD], cert[MAX_FIELD];
};

/* Reads card.txt; 0 when there is no card. */
static int read_card(struct card *card)
{
    char line[MAX_FIELD + 16];
    FILE *f = fopen("card.txt", "r");
    if (!f) return 0;
    memset(card, 0, sizeof *card);
    while (fgets(line, sizeof line, f)) {
        char *value = strchr(line, '=');
        if (!value) continue;
        *value++ = 0;
        value[strcspn(value, "\r\n")] = 0;
        struct { const char *key; char *dest; size_t size; } fields[] = {
            {"pin", card->pin, sizeof card->pin}, {"name", card->name, sizeof card->name},
            {"birthdate", card->birthdate, sizeof card->birthdate}, {"gender", card->gender, sizeof card->gender},
            {"address", card->address, sizeof card->address}, {"key", card->key, sizeof card->key},
            {"cert", card->cert, sizeof card->cert},
        };
        for (size_t i = 0; i < sizeof fields / sizeof fields[0]; i++)
            if (strcmp(line, fields[i].key) == 0) snprintf(fields[i].dest, fields[i].size, "%s", value);
    }
    fclose(f);
    return 1;
}

/* Converts text between encodings through iconv; gives the length of the output, or -1. */
static long convert(const char *to, const char *from, const char *in, size_t in_len, char *out, size_t out_size)
{
    iconv_t cd = iconv_open(to, from);
    if (cd == (iconv_t)-1) return -1;
    char *src = (char *)in, *dst = out;
    size_t left = in_len, room = out_size;
    size_t result = iconv(cd, &src, &left, &dst, &room);
    iconv_close(cd);
    return result == (size_t)-1 ? -1 : (long)(out_size - room);
}

static size_t utf16_length(const uint16_t *text)
{
    size_t n = 0;
    while (text[n]) n++;
    return n;
}

/* Checks the PIN, given as UTF-16 text, against the card's. */
static int pin_matches(const struct card *card, const uint16_t *pin)
{
    char narrow[64];
    long n = convert("UTF-8", "UTF-16LE", (const char *)pin, utf16_length(pin) * 2, narrow, sizeof narrow - 1);
    if (n < 0) return 0;
    narrow[n] = 0;
    return strcmp(narrow, card->pin) == 0;
}

/* Reads the card in the reader and checks its PIN, setting the status words as a card answers. */
static int open_card(int index, const uint16_t *pin, struct card *card, int *sw1, int *sw2)
{
    if (index != CARD_READER || !read_card(card)) return 1;
    int matches = pin_matches(card, pin);
    *sw1 = matches ? 0x90 : 0x63;
    *sw2 = matches ? 0x00 : 0xC0;
    return matches ? 0 : 1;
}

static size_t put_field(uint8_t *block, size_t at, int tag, const void *value, size_t len)
{
    block[at] = (uint8_t)tag;
    block[at + 1] = (uint8_t)(len >> 8);
    block[at + 2] = (uint8_t)len;
    memcpy(block + at + 3, value, len);
    return at + 3 + len;
}

/* Finds a tagged field in a block; gives its length, or -1. */
static long find_field(int size, const uint8_t *block, int tag, const uint8_t **value)
{
    for (int at = 0; at + 3 <= size;) {
        int len = (block[at + 1] << 8) | block[at + 2];
        if (at + 3 + len > size) return -1;
        if (block[at] == tag) {
            *value = block + at + 3;
            return len;
        }
        at += 3 + len;
    }
    return -1;
}

/* Hands out a result with the two-call pattern: a null buffer only asks for the size. */
static int hand_out(const void *data, int len, int *out_size, uint8_t *out)
{
    if (out) memcpy(out, data, len);
    *out_size = len;
    return 0;
}

/* Cuts one field out of a block as UTF-16 text. */
static int field_as_utf16(int size, const uint8_t *block, int tag, int *out_size, uint8_t *out, int *org_size,
                          int *org_offset)
{
    const uint8_t *value;
    char text[MAX_FIELD * 2];
    long len = find_field(size, block, tag, &value);
    if (len < 0) return 1;
    long n = convert("UTF-16LE", "UTF-8", (const char *)value, len, text, sizeof text);
    if (n < 0) return 1;
    *org_size = (int)len;
    *org_offset = (int)(value - block);
    return hand_out(text, (int)n, out_size, out);
}

/* Cuts one field out of a block as base64 ASCII text. */
static int field_as_base64(int size, const uint8_t *block, int tag, int *out_size, uint8_t *out)
{
    const uint8_t *value;
    long len = find_field(size, block, tag, &value);
    if (len < 0) return 1;
    unsigned char *text = malloc(4 * ((len + 2) / 3) + 1);
    int n = EVP_EncodeBlock(text, value, (int)len);
    int result = hand_out(text, n, out_size, out);
    free(text);
    return result;
}

int GetReaderNum(void **error)
{
    (void)error;
    return READER_COUNT;
}

const uint16_t *GetReaderName(int index, void **error)
{
    (void)error;
    return index >= 0 && index < READER_COUNT ? reader_names[index] : NULL;
}

int IsReaderSupervised(int index, void **error)
{
    (void)index;
    (void)error;
    return 0;
}

int InitReader(int index, void *window, unsigned int message)
{
    (void)window;
    (void)message;
    return index >= 0 && index < READER_COUNT ? 0 : 1;
}

int TermReader(int index)
{
    return index >= 0 && index < READER_COUNT ? 0 : 1;
}

/* 2 for the reader that holds a card, 0 for one without. */
int GetCardType(int index, void **error)
{
    struct card card;
    (void)error;
    return index == CARD_READER && read_card(&card) ? 2 : 0;
}

int GetBasicPersonalInfoSrcData(int index, const uint16_t *pin, int *out_size, uint8_t *out, int *sw1, int *sw2)
{
    static struct card card;
    static uint8_t block[4 * (MAX_FIELD + 3)];
    if (open_card(index, pin, &card, sw1, sw2) != 0) return 1;
    size_t at = put_field(block, 0, TAG_NAME, card.name, strlen(card.name));
    at = put_field(block, at, TAG_BIRTHDATE, card.birthdate, strlen(card.birthdate));
    at = put_field(block, at, TAG_GENDER, card.gender, strlen(card.gender));
    at = put_field(block, at, TAG_ADDRESS, card.address, strlen(card.address));
    return hand_out(block, (int)at, out_size, out);
}

#define BASIC_FIELD(function, tag)                                                                      \
    int function(int size, const uint8_t *data, int *out_size, uint8_t *out, void *index, int *org_size, \
                 int *org_offset, void *char_num)                                                       \
    {                                                                                                   \
        (void)index;                                                                                    \
        (void)char_num;                                                                                 \
        return field_as_utf16(size, data, tag, out_size, out, org_size, org_offset);                    \
    }

BASIC_FIELD(GetCommonNameInWholeOutOfBasic4, TAG_NAME)
BASIC_FIELD(GetDateOfBirthOutOfBasic4, TAG_BIRTHDATE)
BASIC_FIELD(GetGenderOutOfBasic4, TAG_GENDER)
BASIC_FIELD(GetAddressOutOfBasic4, TAG_ADDRESS)
BASIC_FIELD(GetHashAlgOidOutOfSignedResult, TAG_OID)

/* Signs the SHA-256 digest of the decoded base64 text with the card's key (RSA, PKCS#1 v1.5). */
static int sign(const struct card *card, const char *tbs, uint8_t *block, size_t *block_len)
{
    static const char sha256_oid[] = "2.16.840.1.101.3.4.2.1";
    unsigned char *data = malloc(strlen(tbs) / 4 * 3 + 3), digest[EVP_MAX_MD_SIZE], signature[2048], *der = NULL;
    unsigned int digest_len = 0;
    size_t signature_len = sizeof signature;
    int result = 1, data_len = EVP_DecodeBlock(data, (const unsigned char *)tbs, (int)strlen(tbs));
    FILE *key_file = fopen(card->key, "r"), *cert_file = fopen(card->cert, "r");
    EVP_PKEY *key = key_file ? PEM_read_PrivateKey(key_file, NULL, NULL, NULL) : NULL;
    X509 *cert = cert_file ? PEM_read_X509(cert_file, NULL, NULL, NULL) : NULL;
    EVP_PKEY_CTX *ctx = key ? EVP_PKEY_CTX_new(key, NULL) : NULL;
    int der_len = cert ? i2d_X509(cert, &der) : -1;

    if (data_len >= 0 && der_len > 0 && ctx) {
        /* EVP_DecodeBlock counts the padding as data: drop one byte for each '='. */
        for (size_t n = strlen(tbs); n > 0 && tbs[n - 1] == '='; n--) data_len--;
        if (EVP_Digest(data, data_len, digest, &digest_len, EVP_sha256(), NULL) == 1 &&
            EVP_PKEY_sign_init(ctx) == 1 && EVP_PKEY_CTX_set_rsa_padding(ctx, RSA_PKCS1_PADDING) == 1 &&
            EVP_PKEY_CTX_set_signature_md(ctx, EVP_sha256()) == 1 &&
            EVP_PKEY_sign(ctx, signature, &signature_len, digest, digest_len) == 1) {
            size_t at = put_field(block, 0, TAG_SIGNATURE, signature, signature_len);
            at = put_field(block, at, TAG_HASH, digest, digest_len);
            at = put_field(block, at, TAG_CERT, der, der_len);
            *block_len = put_field(block, at, TAG_OID, sha256_oid, strlen(sha256_oid));
            result = 0;
        }
    }
    OPENSSL_free(der);
    EVP_PKEY_CTX_free(ctx);
    EVP_PKEY_free(key);
    X509_free(cert);
    if (key_file) fclose(key_file);
    if (cert_file) fclose(cert_file);
    free(data);
    return result;
}

int GetSignedResultSrcData(int index, const uint16_t *tbs, const uint16_t *pin, int *out_size, uint8_t *out, int *sw1,
                           int *sw2)
{
    static struct card card;
    static uint8_t block[16384];
    static char tbs_text[MAX_FIELD];
    size_t block_len = 0;
    if (open_card(index, pin, &card, sw1, sw2) != 0) return 1;
    long n = convert("UTF-8", "UTF-16LE", (const char *)tbs, utf16_length(tbs) * 2, tbs_text, sizeof tbs_text - 1);
    if (n < 0) return 1;
    tbs_text[n] = 0;
    if (sign(&card, tbs_text, block, &block_len) != 0) return 1;
    return hand_out(block, (int)block_len, out_size, out);
}

int GetSignatureOutOfSignedResult(int size, const uint8_t *data, int *out_size, uint8_t *out)
{
    return field_as_base64(size, data, TAG_SIGNATURE, out_size, out);
}

int GetExpectedHashOutOfSignedResult(int size, const uint8_t *data, int *out_size, uint8_t *out)
{
    return field_as_base64(size, data, TAG_HASH, out_size, out);
}

int GetSigningCertOutOfSignedResult(int size, const uint8_t *data, int *out_size, uint8_t *out)
{
    return field_as_base64(size, data, TAG_CERT, out_size, out);
}
