/*
 * Stand-in, for Mono on Linux, for the Windows pieces that TwainGui calls (src/App.config maps
 * them here):
 * - twain_32.dll, the TWAIN source manager (entry #1, DSM_Entry), with one source, "Stub Scanner",
 *   whose pages are the BMP files listed in SCANNER_PAGES (separated by ':'), read at open DS;
 * - kernel32 memory blocks, user32 message position and time, and a 24-bit, 1-plane gdi32 screen;
 * - gdiplus's GdipCreateBitmapFromGdiDib, built on libgdiplus.
 * It is no scanner and no driver: it hands on the pages it is given.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#pragma pack(push, 2)
typedef struct { int16_t MajorNum, MinorNum, Language, Country; char Info[34]; } Version;
typedef struct
{
    void *Id;
    Version Version;
    int16_t ProtocolMajor, ProtocolMinor;
    int32_t SupportedGroups;
    char Manufacturer[34], ProductFamily[34], ProductName[34];
} Identity;
typedef struct { void *Event; uint16_t Message; } Event;
typedef struct { int16_t Whole; uint16_t Frac; } Fix32;
typedef struct
{
    Fix32 XResolution, YResolution;
    int32_t ImageWidth, ImageLength;
    int16_t SamplesPerPixel, BitsPerSample[8], BitsPerPixel, Planar, PixelType, Compression;
} ImageInfo;
#pragma pack(pop)

enum { SUCCESS = 0, FAILURE = 1, DSEVENT = 4, NOTDSEVENT = 5, XFERDONE = 6 };
enum { DAT_EVENT = 2, DAT_IDENTITY = 3, DAT_PARENT = 4, DAT_PENDINGXFERS = 5, DAT_USERINTERFACE = 9,
       DAT_IMAGEINFO = 0x101, DAT_IMAGENATIVEXFER = 0x104 };
enum { MSG_GET = 1, MSG_GETDEFAULT = 3, MSG_OPENDSM = 0x301, MSG_CLOSEDSM = 0x302, MSG_OPENDS = 0x401,
       MSG_CLOSEDS = 0x402, MSG_USERSELECT = 0x403, MSG_DISABLEDS = 0x501, MSG_ENABLEDS = 0x502,
       MSG_PROCESSEVENT = 0x601, MSG_ENDXFER = 0x701 };
enum { MSG_XFERREADY = 257, MSG_CLOSEDSREQ = 258 };

typedef struct { unsigned char *bytes; long size; } Page;

static Page *pages;
static int page_count, page, unreadable;
static uint16_t next_message;

void *GlobalAlloc(int flags, int size) { return malloc(size); }
void *GlobalLock(void *block) { return block; }
int GlobalUnlock(void *block) { return 1; }
void *GlobalFree(void *block) { free(block); return NULL; }

int GetMessagePos(void) { return 0; }
int GetMessageTime(void)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    return (int)(now.tv_sec * 1000 + now.tv_nsec / 1000000);
}

static int screen;
void *CreateDC(const char *driver, const char *device, const char *output, const void *mode) { return &screen; }
int GetDeviceCaps(void *dc, int index) { return index == 12 ? 24 : index == 14 ? 1 : 0; }
int DeleteDC(void *dc) { return 1; }

static int32_t dib_int(const unsigned char *dib, int offset)
{
    int32_t value;
    memcpy(&value, dib + offset, 4);
    return value;
}

/* A copy of a bottom-up DIB of 24 or 32 bits a pixel in a new GDI+ bitmap (libgdiplus would read a
 * 24-bit scan0 as 32-bit, so the pixels are copied). */
extern int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, unsigned char *scan0, void **bitmap);
extern int GdipBitmapSetPixel(void *bitmap, int x, int y, uint32_t argb);
int GdipCreateBitmapFromGdiDib(const unsigned char *info, const unsigned char *bits, void **bitmap)
{
    int width = dib_int(info, 4), height = dib_int(info, 8), depth = info[14] / 8;
    int stride = (width * depth + 3) / 4 * 4;
    int status = depth == 3 || depth == 4 ? GdipCreateBitmapFromScan0(width, height, 0, 0x22009, NULL, bitmap) : 2;
    for (int y = 0; status == 0 && y < height; ++y)
    {
        for (int x = 0; x < width; ++x)
        {
            const unsigned char *pixel = bits + (long)stride * (height - 1 - y) + x * depth;
            GdipBitmapSetPixel(*bitmap, x, y, 0xFF000000u | pixel[2] << 16 | pixel[1] << 8 | pixel[0]);
        }
    }
    return status;
}

static void free_pages(void)
{
    while (page_count > 0)
    {
        free(pages[--page_count].bytes);
    }
    free(pages);
    pages = NULL;
    page = unreadable = 0;
    next_message = 0;
}

static void read_pages(void)
{
    const char *list = getenv("SCANNER_PAGES");
    char *names = strdup(list ? list : ""), *rest = names, *name;
    free_pages();
    while ((name = strtok_r(rest, ":", &rest)) != NULL)
    {
        FILE *file = fopen(name, "rb");
        Page read = { NULL, 0 };
        if (file != NULL && fseek(file, 0, SEEK_END) == 0 && (read.size = ftell(file)) > 54
            && fseek(file, 0, SEEK_SET) == 0 && (read.bytes = malloc(read.size)) != NULL
            && fread(read.bytes, 1, read.size, file) == (size_t)read.size && memcmp(read.bytes, "BM", 2) == 0)
        {
            pages = realloc(pages, sizeof(Page) * (page_count + 1));
            pages[page_count++] = read;
        }
        else
        {
            free(read.bytes);
            unreadable = 1;
        }
        if (file != NULL)
        {
            fclose(file);
        }
    }
    free(names);
}

static Fix32 fix32(double value)
{
    int32_t scaled = (int32_t)(value * 65536 + 0.5);
    Fix32 fixed = { (int16_t)(scaled >> 16), (uint16_t)(scaled & 0xFFFF) };
    return fixed;
}

static void describe(Identity *source)
{
    Version version = { 1, 0, 13, 1, "1.0" };
    memset(source, 0, sizeof(Identity));
    source->Version = version;
    source->ProtocolMajor = 1;
    source->ProtocolMinor = 9;
    source->SupportedGroups = 3;
    strcpy(source->Manufacturer, "TwainGui stand-in");
    strcpy(source->ProductFamily, "Stub");
    strcpy(source->ProductName, "Stub Scanner");
}

uint16_t DSM_Entry(Identity *origin, Identity *destination, uint32_t group, uint16_t dat, uint16_t msg, void *data)
{
    const unsigned char *dib = page < page_count ? pages[page].bytes + 14 : NULL;
    switch (dat << 16 | msg)
    {
    case DAT_PARENT << 16 | MSG_OPENDSM:
        origin->Id = (void *)1;
        return SUCCESS;
    case DAT_PARENT << 16 | MSG_CLOSEDSM:
    case DAT_USERINTERFACE << 16 | MSG_DISABLEDS:
        return SUCCESS;
    case DAT_IDENTITY << 16 | MSG_GETDEFAULT:
    case DAT_IDENTITY << 16 | MSG_USERSELECT:
        describe(data);
        return SUCCESS;
    case DAT_IDENTITY << 16 | MSG_OPENDS:
        ((Identity *)data)->Id = (void *)2;
        read_pages();
        return SUCCESS;
    case DAT_IDENTITY << 16 | MSG_CLOSEDS:
        free_pages();
        return SUCCESS;
    case DAT_USERINTERFACE << 16 | MSG_ENABLEDS:
        if (page_count == 0 || unreadable)
        {
            return FAILURE;
        }
        next_message = MSG_XFERREADY;
        return SUCCESS;
    case DAT_EVENT << 16 | MSG_PROCESSEVENT:
        ((Event *)data)->Message = next_message;
        next_message = 0;
        return ((Event *)data)->Message != 0 ? DSEVENT : NOTDSEVENT;
    case DAT_IMAGEINFO << 16 | MSG_GET:
        if (dib == NULL)
        {
            return FAILURE;
        }
        memset(data, 0, sizeof(ImageInfo));
        ((ImageInfo *)data)->XResolution = fix32(dib_int(dib, 24) * 0.0254);
        ((ImageInfo *)data)->YResolution = fix32(dib_int(dib, 28) * 0.0254);
        ((ImageInfo *)data)->ImageWidth = dib_int(dib, 4);
        ((ImageInfo *)data)->ImageLength = dib_int(dib, 8);
        ((ImageInfo *)data)->BitsPerPixel = dib[14];
        return SUCCESS;
    case DAT_IMAGENATIVEXFER << 16 | MSG_GET:
        if (dib == NULL)
        {
            return FAILURE;
        }
        *(void **)data = GlobalAlloc(0, pages[page].size - 14);
        memcpy(*(void **)data, dib, pages[page].size - 14);
        return XFERDONE;
    case DAT_PENDINGXFERS << 16 | MSG_ENDXFER:
        if (dib == NULL)
        {
            return FAILURE;
        }
        *(uint16_t *)data = (uint16_t)(page_count - ++page);
        next_message = page == page_count ? MSG_CLOSEDSREQ : 0;
        return SUCCESS;
    default:
        return FAILURE;
    }
}
