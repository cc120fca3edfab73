/*
 * Stand-in for dd2rasterDll, the native CAD drawing converter, which these machines can't have.
 * It reads DXF text drawings only and renders nothing: it opens a drawing, checks its password,
 * fonts and xrefs, counts its layouts and reports its events through the wrapper's callbacks.
 * Every entry returns non-zero for success and 0 for failure.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

/* The DD2raster.Defs codes that the stand-in reports. */
#define PHASE_LOADING 0
#define ERR_UNABLE_TO_OPEN_INPUT_FILE 0
#define ERR_UNABLE_TO_OPEN_FONT_FILE 1
#define ERR_UNABLE_TO_OPEN_XREF_FILE 2
#define ERR_INIT_FAILED 101
#define ERR_ABORT 103
#define ERR_FILE_AC2004_IS_ENCRYPTED 2000
#define ERR_FILE_AC2004_WRONG_PASSWORD 2001

typedef void (*ProgressCallback)(short);
typedef void (*PhaseCallback)(int);
typedef void (*ErrorCallback)(int, const char *, const char *, const char *);
typedef int (*AbortCallback)(void);

static ProgressCallback onProgress;
static PhaseCallback onPhase;
static ErrorCallback onError;
static AbortCallback onAbort;

static int initialized, aborted, layoutCount;
static char *password, *fontsPath, *defaultFont, *xrefPath;

static void setString(char **target, const char *value)
{
    free(*target);
    *target = value ? strdup(value) : NULL;
}

static void reportError(int id, const char *name)
{
    if (onError)
        onError(id, name ? name : "", "", "");
}

int dd2rasterSetCallbacks(ProgressCallback progress, PhaseCallback phase, ErrorCallback error, AbortCallback abort)
{
    onProgress = progress;
    onPhase = phase;
    onError = error;
    onAbort = abort;
    return 1;
}

int dd2rasterInit(const char *adinit, int useTrueTypeFonts)
{
    (void)adinit;
    (void)useTrueTypeFonts;
    initialized = 1;
    return 1;
}

int dd2rasterClose(void)
{
    layoutCount = 0;
    return 1;
}

int dd2rasterTerminate(void)
{
    dd2rasterClose();
    initialized = 0;
    return 1;
}

int dd2rasterSetPassword(const char *p) { setString(&password, p); return 1; }
int dd2rasterSetFontsPath(const char *p) { setString(&fontsPath, p); return 1; }
int dd2rasterSetDefaultFont(const char *p) { setString(&defaultFont, p); return 1; }
int dd2rasterSetXrefPath(const char *p) { setString(&xrefPath, p); return 1; }
int dd2rasterIsAbort(void) { return aborted; }
int dd2rasterGetLayoutCount(void) { return layoutCount; }

/* Reads one line at *pos, trimmed of surrounding blanks, into buffer; 0 at the end of the text. */
static int readLine(const char *text, size_t *pos, char *buffer, size_t size)
{
    if (!text[*pos])
        return 0;
    size_t end = *pos + strcspn(text + *pos, "\n");
    const char *start = text + *pos;
    const char *stop = text + end;
    *pos = text[end] ? end + 1 : end;
    while (start < stop && (*start == ' ' || *start == '\t'))
        start++;
    while (stop > start && (stop[-1] == '\r' || stop[-1] == ' ' || stop[-1] == '\t'))
        stop--;
    size_t length = (size_t)(stop - start) < size - 1 ? (size_t)(stop - start) : size - 1;
    memcpy(buffer, start, length);
    buffer[length] = 0;
    return 1;
}

/* Reads one DXF group, a code line then a value line; 0 at the end or on a malformed group. */
static int readGroup(const char *text, size_t *pos, int *code, char *value)
{
    char line[1024], *end;
    if (!readLine(text, pos, line, sizeof line) || !readLine(text, pos, value, 1024))
        return 0;
    *code = (int)strtol(line, &end, 10);
    return *line && !*end;
}

/* A DXF text drawing opens with a SECTION and ends with EOF. */
static int isDxf(const char *text)
{
    size_t pos = 0;
    int code, first = 1;
    char value[1024];
    while (readGroup(text, &pos, &code, value)) {
        if (first && (code != 0 || strcmp(value, "SECTION")))
            return 0;
        first = 0;
        if (code == 0 && !strcmp(value, "EOF"))
            return 1;
    }
    return 0;
}

/* Joins a folder, which may be null, and a file name. */
static int fileExists(const char *folder, const char *name)
{
    char path[2048];
    snprintf(path, sizeof path, "%s%s%s", folder ? folder : "", folder && *folder ? "/" : "", name);
    return access(path, R_OK) == 0;
}

/* Checks the entity that ends here: a text style's font file, or an xref block's file. */
static void checkEntity(const char *type, const char *font, int flags, const char *xref)
{
    if (!strcmp(type, "STYLE") && *font && !fileExists(fontsPath, font)
        && !(defaultFont && fileExists(NULL, defaultFont)))
        reportError(ERR_UNABLE_TO_OPEN_FONT_FILE, font);
    if (!strcmp(type, "BLOCK") && (flags & 4) && *xref) {
        const char *name = xref + strlen(xref);
        while (name > xref && name[-1] != '/' && name[-1] != '\\')
            name--;
        if (!fileExists(xrefPath, name))
            reportError(ERR_UNABLE_TO_OPEN_XREF_FILE, xref);
    }
}

static char *readFile(const char *path)
{
    FILE *file = path ? fopen(path, "rb") : NULL;
    if (!file)
        return NULL;
    fseek(file, 0, SEEK_END);
    long size = ftell(file);
    char *text = size >= 0 ? malloc((size_t)size + 1) : NULL;
    rewind(file);
    if (text && fread(text, 1, (size_t)size, file) != (size_t)size) {
        free(text);
        text = NULL;
    }
    fclose(file);
    if (text)
        text[size] = 0;
    return text;
}

/* Reports progress when the share of the text read reaches a new tenth; 0 once the client aborts. */
static int step(size_t pos, size_t length, int *percent)
{
    int now = length ? (int)(pos * 10 / length) * 10 : 100;
    if (now == *percent)
        return 1;
    *percent = now;
    if (onProgress)
        onProgress((short)now);
    aborted = onAbort && onAbort() != 0;
    return !aborted;
}

static int loadDrawing(const char *path, const char *text)
{
    size_t pos = 0, length = strlen(text);
    int code, flags = 0, layouts = 0, percent = -1;
    char value[1024], type[1024] = "", variable[1024] = "", font[1024] = "", xref[1024] = "";
    if (!step(0, length, &percent))
        return 0;
    while (readGroup(text, &pos, &code, value)) {
        if (code == 0) {
            checkEntity(type, font, flags, xref);
            strcpy(type, value);
            *font = *xref = 0;
            flags = 0;
            layouts += !strcmp(value, "LAYOUT");
        } else if (code == 9) {
            strcpy(variable, value);
        } else if (code == 1 && !strcmp(variable, "$PASSWORD")) {
            *variable = 0;
            if (!password) {
                reportError(ERR_FILE_AC2004_IS_ENCRYPTED, path);
                return 0;
            }
            if (strcmp(password, value)) {
                reportError(ERR_FILE_AC2004_WRONG_PASSWORD, path);
                return 0;
            }
        } else if (code == 3) {
            strcpy(font, value);
        } else if (code == 1) {
            strcpy(xref, value);
        } else if (code == 70) {
            flags = atoi(value);
        }
        if (!step(pos, length, &percent))
            return 0;
        if (code == 0 && !strcmp(value, "EOF"))
            break;
    }
    if (!step(length, length, &percent))
        return 0;
    layoutCount = layouts;
    return 1;
}

int dd2rasterOpen(const char *path)
{
    dd2rasterClose();
    aborted = 0;
    if (!initialized) {
        reportError(ERR_INIT_FAILED, path);
        return 0;
    }
    if (onPhase)
        onPhase(PHASE_LOADING);
    char *text = readFile(path);
    if (!text || !isDxf(text)) {
        free(text);
        reportError(ERR_UNABLE_TO_OPEN_INPUT_FILE, path);
        return 0;
    }
    int opened = loadDrawing(path, text);
    free(text);
    if (aborted)
        reportError(ERR_ABORT, path);
    return opened;
}
