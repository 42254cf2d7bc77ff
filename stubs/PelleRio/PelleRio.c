/*
 * Stand-in for PelleRio.dll, the closed native library of the support tool that gathers process token details and
 * camera kernel-streaming details on Windows (024_CydaVanReportDetails/src/CydaVan/Utilities/Native.cs).
 * A plain stand-in: each call writes the file it is given, saying that no details were gathered, and returns true.
 * The file name comes as a UTF-16 string (LPWStr) and is turned into UTF-8 for the file system.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

static char *to_utf8(const uint16_t *text)
{
    size_t length = 0;
    while (text[length])
        length++;
    char *out = malloc(length * 3 + 1), *p = out;
    if (!out)
        return NULL;
    for (size_t i = 0; i < length; i++)
    {
        uint32_t c = text[i];
        if (c >= 0xD800 && c < 0xDC00 && text[i + 1] >= 0xDC00 && text[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (text[++i] - 0xDC00);
        if (c < 0x80)
            *p++ = (char)c;
        else if (c < 0x800)
            *p++ = (char)(0xC0 | c >> 6), *p++ = (char)(0x80 | (c & 0x3F));
        else if (c < 0x10000)
            *p++ = (char)(0xE0 | c >> 12), *p++ = (char)(0x80 | (c >> 6 & 0x3F)), *p++ = (char)(0x80 | (c & 0x3F));
        else
            *p++ = (char)(0xF0 | c >> 18), *p++ = (char)(0x80 | (c >> 12 & 0x3F)),
            *p++ = (char)(0x80 | (c >> 6 & 0x3F)), *p++ = (char)(0x80 | (c & 0x3F));
    }
    *p = 0;
    return out;
}

static int write_file(const uint16_t *fileName, const char *content)
{
    if (!fileName)
        return 0;
    char *path = to_utf8(fileName);
    FILE *file = path ? fopen(path, "w") : NULL;
    free(path);
    if (!file)
        return 0;
    fputs(content, file);
    return fclose(file) == 0;
}

int GatherProcessDetails(const uint16_t *fileName)
{
    return write_file(fileName, "Process details: none gathered (PelleRio stand-in).\n");
}

int GatherKernelStreamingDetails(const uint16_t *fileName)
{
    return write_file(fileName, "{\"devices\":[]}\n");
}
