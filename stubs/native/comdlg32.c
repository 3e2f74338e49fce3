/* Stand-in for Windows' comdlg32.dll: GetOpenFileName asks for the file path on stdin. */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

typedef struct OPENFILENAME
{
    uint32_t lStructSize;
    void *hwndOwner;
    void *hInstance;
    const char *lpstrFilter;
    char *lpstrCustomFilter;
    uint32_t nMaxCustFilter;
    uint32_t nFilterIndex;
    char *lpstrFile;
    uint32_t nMaxFile;
    char *lpstrFileTitle;
    uint32_t nMaxFileTitle;
    const char *lpstrInitialDir;
    const char *lpstrTitle;
    uint32_t Flags;
    uint16_t nFileOffset;
    uint16_t nFileExtension;
    const char *lpstrDefExt;
    intptr_t lCustData;
    void *lpfnHook;
    const char *lpTemplateName;
    void *pvReserved;
    uint32_t dwReserved;
    uint32_t FlagsEx;
} OPENFILENAME;

/* Prints the title, reads one line; returns 1 with the path in lpstrFile, 0 on end of input or an empty line. */
__attribute__((visibility("default"))) int GetOpenFileName(OPENFILENAME *ofn)
{
    char line[4096];
    size_t len;

    printf("%s: ", ofn->lpstrTitle ? ofn->lpstrTitle : "Open");
    fflush(stdout);
    if (fgets(line, sizeof line, stdin) == NULL)
    {
        return 0;
    }
    len = strlen(line);
    if (len > 0 && line[len - 1] == '\n')
    {
        line[--len] = '\0';
    }
    if (len > 0 && line[len - 1] == '\r')
    {
        line[--len] = '\0';
    }
    if (len == 0 || ofn->lpstrFile == NULL || ofn->nMaxFile == 0)
    {
        return 0;
    }
    if (len > ofn->nMaxFile - 1)
    {
        len = ofn->nMaxFile - 1;
    }
    memcpy(ofn->lpstrFile, line, len);
    ofn->lpstrFile[len] = '\0';
    return 1;
}
