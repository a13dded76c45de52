/*
 * STAND-IN for the native ExtractSealAPI.dll that PdfUtil's IExtractSeal calls (it can't be had here).
 * The real library lets the user choose a seal or handwriting picture when the input path is null and
 * removes its background; this stand-in takes the chosen picture's path from the environment variable
 * EXTRACTSEAL_PICTURE and writes that picture unchanged to outpath. Error codes are ErrorInfo's (ErrMsgDic.cs).
 */
#include <stdio.h>
#include <stdlib.h>

#define ERR_GET_SORPICPATH 90030
#define ERR_GET_DESTPICPATH 90031
#define ERR_EXTRACT_SEAL 90033
#define ERR_EXTRACT_HANDSEAL 90034

static int copy_picture(const char *inputpath, const char *outpath, int copy_err)
{
    const char *src = inputpath != NULL ? inputpath : getenv("EXTRACTSEAL_PICTURE");
    FILE *in, *out;
    char buf[8192];
    size_t n;
    int ret = 0;

    if (src == NULL || *src == '\0' || (in = fopen(src, "rb")) == NULL)
        return ERR_GET_SORPICPATH;
    if (outpath == NULL) {
        fclose(in);
        return ERR_GET_DESTPICPATH;
    }
    if ((out = fopen(outpath, "wb")) == NULL) {
        fclose(in);
        return copy_err;
    }
    while ((n = fread(buf, 1, sizeof buf, in)) > 0)
        if (fwrite(buf, 1, n, out) != n)
            ret = copy_err;
    if (ferror(in) || fclose(out) != 0)
        ret = copy_err;
    fclose(in);
    return ret;
}

int ExtractSeal(const char *inputpath, const char *outpath)
{
    return copy_picture(inputpath, outpath, ERR_EXTRACT_SEAL);
}

int ExtractAutograph(const char *inputpath, const char *outpath)
{
    return copy_picture(inputpath, outpath, ERR_EXTRACT_HANDSEAL);
}
