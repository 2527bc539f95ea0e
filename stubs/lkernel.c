/* Stand-in for the image toolkit's kernel (lkernel.dll, built as liblkernel.so), which cannot be
   had here: the L_ functions that src/Module1.cs calls, each doing its work in a small way. The
   memory budget, the redirect tables, the buffer redirect sessions, the UTF-8 conversion, the
   resource list and the allocator are kept in this process. */
#include <errno.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#ifdef __i386__
#define WINAPI __attribute__((stdcall))
#else
#define WINAPI
#endif

#define SUCCESS 1
#define ERROR_NO_MEMORY (-1)
#define ERROR_INV_PARAMETER (-2)
#define ERROR_NOT_FOUND (-3)

enum { L_MEMORY_ADD, L_MEMORY_FREE };

/* The memory budget: what a 32-bit process can address. */
#define MEMORY_BUDGET 0xFFFFFFFFull

static uint64_t charged;

int32_t WINAPI L_ManageMemory(uint32_t cmd, uint64_t size, uint64_t *pTotal)
{
    if (cmd == L_MEMORY_ADD) {
        if (size > MEMORY_BUDGET - charged)
            return ERROR_NO_MEMORY;
        charged += size;
    } else if (cmd == L_MEMORY_FREE) {
        charged -= size < charged ? size : charged;
    } else {
        return ERROR_INV_PARAMETER;
    }
    if (pTotal)
        *pTotal = charged;
    return SUCCESS;
}

/* The redirect tables in force, one for each redirect type; all zeros is the default table, the
   kernel's own I/O. Global tables are kept under a name. */
#define TABLE_SIZE 64
#define TYPE_COUNT 5
#define NAME_UNITS 260

static unsigned char tables[TYPE_COUNT][TABLE_SIZE];

static struct named_table {
    uint16_t name[NAME_UNITS];
    unsigned char table[TABLE_SIZE];
    struct named_table *next;
} *named_tables;

int32_t WINAPI L_GetRedirectFunctions(void *p, uint32_t size, uint32_t type, int32_t flags)
{
    (void)flags;
    if (type >= TYPE_COUNT || !p)
        return ERROR_INV_PARAMETER;
    memcpy(p, tables[type], size < TABLE_SIZE ? size : TABLE_SIZE);
    return SUCCESS;
}

int32_t WINAPI L_SetRedirectFunctions(const void *p, uint32_t type, int32_t flags)
{
    (void)flags;
    if (type >= TYPE_COUNT)
        return ERROR_INV_PARAMETER;
    if (p)
        memcpy(tables[type], p, TABLE_SIZE);
    else
        memset(tables[type], 0, TABLE_SIZE);
    return SUCCESS;
}

int32_t WINAPI L_SetGlobalRedirectFunctions(const uint16_t *name, uint32_t flags, const void *p)
{
    struct named_table **link = &named_tables, *found;
    size_t length = 0;

    (void)flags;
    while (name && name[length] && length < NAME_UNITS)
        length++;
    if (length == 0 || length == NAME_UNITS)
        return ERROR_INV_PARAMETER;
    while (*link && memcmp((*link)->name, name, (length + 1) * sizeof *name) != 0)
        link = &(*link)->next;
    found = *link;
    if (!p) {
        if (!found)
            return ERROR_NOT_FOUND;
        *link = found->next;
        free(found);
        return SUCCESS;
    }
    if (!found) {
        if (!(found = calloc(1, sizeof *found)))
            return ERROR_NO_MEMORY;
        memcpy(found->name, name, length * sizeof *name);
        *link = found;
    }
    memcpy(found->table, p, TABLE_SIZE);
    return SUCCESS;
}

/* A buffer redirect session holds the caller's buffer and flags until it is stopped. Handles are
   numbered, so the handle of a stopped session never names a later one. */
#define REDIRECT_HAS_CONTENT 4

static struct session {
    unsigned char *data;
    uint32_t size, capacity, flags;
    uintptr_t handle;
    int file;
    struct session *next;
} *sessions;

static uintptr_t last_handle;

int32_t WINAPI L_StartRedirectToBuffer(void **ph, void **phFile, uint32_t flags, unsigned char *data,
                                       uint32_t size, uint32_t capacity)
{
    struct session *s;

    if (!ph || ((flags & REDIRECT_HAS_CONTENT) && !data))
        return ERROR_INV_PARAMETER;
    if (!(s = calloc(1, sizeof *s)))
        return ERROR_NO_MEMORY;
    s->data = data;
    s->size = size;
    s->capacity = capacity;
    s->flags = flags;
    s->handle = ++last_handle;
    s->next = sessions;
    sessions = s;
    *ph = (void *)s->handle;
    if (phFile)
        *phFile = &s->file;
    return SUCCESS;
}

int32_t WINAPI L_StopRedirectToBuffer(void *h, unsigned char **ppData, uint32_t *pSize, uint32_t *pCapacity)
{
    struct session **link = &sessions, *s;

    while (*link && (void *)(*link)->handle != h)
        link = &(*link)->next;
    if (!(s = *link))
        return ERROR_INV_PARAMETER;
    *link = s->next;
    if (ppData)
        *ppData = s->data;
    if (pSize)
        *pSize = s->size;
    if (pCapacity)
        *pCapacity = s->capacity;
    free(s);
    return SUCCESS;
}

/* UTF-8 and UTF-16. Both return the units written, ending the output with a zero when there is
   room for it, or 0 when the input is malformed or the output does not fit. */
int32_t WINAPI L_WideFromUTF8(const unsigned char *src, uint32_t len, uint16_t *dst, uint32_t cap)
{
    uint32_t in = 0, out = 0;

    while (in < len) {
        uint32_t c = src[in++], follow, least;

        if (c < 0x80)
            follow = 0, least = 0;
        else if ((c & 0xE0) == 0xC0)
            follow = 1, least = 0x80, c &= 0x1F;
        else if ((c & 0xF0) == 0xE0)
            follow = 2, least = 0x800, c &= 0x0F;
        else if ((c & 0xF8) == 0xF0)
            follow = 3, least = 0x10000, c &= 0x07;
        else
            return 0;
        if (len - in < follow)
            return 0;
        for (; follow > 0; follow--, in++) {
            if ((src[in] & 0xC0) != 0x80)
                return 0;
            c = c << 6 | (src[in] & 0x3F);
        }
        if (c < least || c > 0x10FFFF || (c >= 0xD800 && c <= 0xDFFF))
            return 0;
        if (out + (c >= 0x10000 ? 2 : 1) > cap)
            return 0;
        if (c >= 0x10000) {
            c -= 0x10000;
            dst[out++] = (uint16_t)(0xD800 | c >> 10);
            dst[out++] = (uint16_t)(0xDC00 | (c & 0x3FF));
        } else {
            dst[out++] = (uint16_t)c;
        }
    }
    if (out < cap)
        dst[out] = 0;
    return (int32_t)out;
}

int32_t WINAPI L_WideToUTF8(const uint16_t *src, uint32_t len, unsigned char *dst, uint32_t cap)
{
    static const unsigned char lead[] = { 0, 0, 0xC0, 0xE0, 0xF0 };
    uint32_t in = 0, out = 0;

    while (in < len) {
        uint32_t c = src[in++], count;

        if (c >= 0xD800 && c <= 0xDBFF) {
            if (in == len || (src[in] & 0xFC00) != 0xDC00)
                return 0;
            c = 0x10000 + ((c - 0xD800) << 10) + (src[in++] - 0xDC00);
        } else if (c >= 0xDC00 && c <= 0xDFFF) {
            return 0;
        }
        count = c < 0x80 ? 1 : c < 0x800 ? 2 : c < 0x10000 ? 3 : 4;
        if (out + count > cap)
            return 0;
        if (count == 1) {
            dst[out++] = (unsigned char)c;
            continue;
        }
        dst[out++] = (unsigned char)(lead[count] | c >> (6 * (count - 1)));
        while (--count > 0)
            dst[out++] = (unsigned char)(0x80 | ((c >> (6 * (count - 1))) & 0x3F));
    }
    if (out < cap)
        dst[out] = 0;
    return (int32_t)out;
}

/* The list of live tracked pointers. The last error that removing one leaves tells whether it was
   listed: 0 when it was, ENOENT when it was not. */
static struct resource {
    uint32_t type;
    void *p;
    struct resource *next;
} *resources;

void WINAPI L_ResourceAdd(uint32_t type, void *p, int32_t line, const uint16_t *file)
{
    struct resource *r = malloc(sizeof *r);

    (void)line;
    (void)file;
    if (!r) {
        errno = ENOMEM;
        return;
    }
    r->type = type;
    r->p = p;
    r->next = resources;
    resources = r;
}

void WINAPI L_ResourceRemove(uint32_t type, void *p, int32_t line, const uint16_t *file)
{
    struct resource **link = &resources, *r;

    (void)line;
    (void)file;
    while (*link && ((*link)->type != type || (*link)->p != p))
        link = &(*link)->next;
    if (!(r = *link)) {
        errno = ENOENT;
        return;
    }
    *link = r->next;
    free(r);
    errno = 0;
}

/* The allocator keeps its live blocks in a list, so that freeing a block it did not hand out, or
   one already freed, sets the last error to EINVAL instead of corrupting the heap; freeing a live
   block sets it to 0. The header is two words,
   which keeps the blocks 8-byte aligned in the 32-bit process. */
static struct block {
    struct block *next;
    uint32_t size;
} *blocks;

static struct block **find_block(void *p)
{
    struct block **link = &blocks;

    while (*link && (void *)(*link + 1) != p)
        link = &(*link)->next;
    return link;
}

void *WINAPI L_LocalAlloc(uint32_t count, uint32_t size, int32_t line, const uint16_t *file)
{
    uint64_t bytes = (uint64_t)count * size;
    struct block *b = bytes > UINT32_MAX - sizeof *b ? NULL : calloc(1, sizeof *b + (size_t)bytes);

    (void)line;
    (void)file;
    if (!b) {
        errno = ENOMEM;
        return NULL;
    }
    b->size = (uint32_t)bytes;
    b->next = blocks;
    blocks = b;
    return b + 1;
}

void *WINAPI L_LocalRealloc(void *p, uint32_t size, int32_t line, const uint16_t *file)
{
    struct block **link, *b;

    if (!p)
        return L_LocalAlloc(1, size, line, file);
    link = find_block(p);
    if (!*link) {
        errno = EINVAL;
        return NULL;
    }
    if (size > UINT32_MAX - sizeof *b || !(b = realloc(*link, sizeof *b + size))) {
        errno = ENOMEM;
        return NULL;
    }
    b->size = size;
    *link = b;
    return b + 1;
}

void WINAPI L_LocalFree(void *p, int32_t line, const uint16_t *file)
{
    struct block **link, *b;

    (void)line;
    (void)file;
    if (!p)
        return;
    link = find_block(p);
    if (!(b = *link)) {
        errno = EINVAL;
        return;
    }
    *link = b->next;
    free(b);
    errno = 0;
}
