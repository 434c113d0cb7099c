/* Replaces External/libCups_API.so, the printing library that Print.Application's
   LinuxNativePrintingService calls through P/Invoke: the four called functions, handing on to
   libcups (the CUPS server of this machine). */
#include <cups/cups.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* POSTs body to url + path; used to report errors and printer lists to the calling program. */
static void post(const char *url, const char *path, const char *body)
{
    char scheme[32], user[256], host[256], resource[1024];
    int port;
    if (!url || !path || !*url
        || httpSeparateURI(HTTP_URI_CODING_ALL, url, scheme, sizeof(scheme), user, sizeof(user),
                           host, sizeof(host), &port, resource, sizeof(resource)) < HTTP_URI_STATUS_OK)
        return;
    http_t *http = httpConnect2(host, port, NULL, AF_UNSPEC, HTTP_ENCRYPTION_IF_REQUESTED, 1, 30000, NULL);
    if (!http)
        return;
    httpClearFields(http);
    httpSetField(http, HTTP_FIELD_CONTENT_TYPE, "application/json");
    httpSetLength(http, strlen(body));
    if (!httpPost(http, path))
    {
        httpWrite2(http, body, strlen(body));
        while (httpUpdate(http) == HTTP_STATUS_CONTINUE);
    }
    httpClose(http);
}

/* Appends s to buf as a JSON string. */
static void json_str(char **buf, size_t *len, const char *s)
{
    size_t n = *len, cap = n + 2 * (s ? strlen(s) : 0) + 8;
    *buf = realloc(*buf, cap);
    if (!s) { strcpy(*buf + n, "null"); *len = n + 4; return; }
    (*buf)[n++] = '"';
    for (; *s; s++)
    {
        if (*s == '"' || *s == '\\') (*buf)[n++] = '\\';
        (*buf)[n++] = (unsigned char)*s < 32 ? ' ' : *s;
    }
    (*buf)[n++] = '"';
    (*buf)[n] = 0;
    *len = n;
}

static void json_raw(char **buf, size_t *len, const char *s)
{
    *buf = realloc(*buf, *len + strlen(s) + 1);
    strcpy(*buf + *len, s);
    *len += strlen(s);
}

/* Prints length bytes at p on the destination name/instance with the given options (orientation:
   0 leaves it to the printer, else the IPP orientation-requested value; sides: 0 one-sided, 1 long
   edge, 2 short edge; color: 0 auto, 1 monochrome, 2 color; quality: the IPP print-quality value).
   On failure the CUPS error goes to errorHostUrl + errorHostPath. */
int printFromMemory(const void *p, int length, const char *printerName, const char *printerInstance,
                    const char *fileName, int copies, int orientation, int sides, int color, int quality,
                    const char *errorHostUrl, const char *errorHostPath)
{
    static const char *sidesNames[] = { "one-sided", "two-sided-long-edge", "two-sided-short-edge" };
    static const char *colorNames[] = { "auto", "monochrome", "color" };
    char value[16];
    int num_options = 0, ok = 0;
    cups_option_t *options = NULL;
    cups_dest_t *dest = cupsGetNamedDest(CUPS_HTTP_DEFAULT, printerName,
                                         printerInstance && *printerInstance ? printerInstance : NULL);

    if (dest)
        for (int i = 0; i < dest->num_options; i++)
            num_options = cupsAddOption(dest->options[i].name, dest->options[i].value, num_options, &options);
    snprintf(value, sizeof(value), "%d", copies > 0 ? copies : 1);
    num_options = cupsAddOption("copies", value, num_options, &options);
    if (orientation > 0)
    {
        snprintf(value, sizeof(value), "%d", orientation);
        num_options = cupsAddOption("orientation-requested", value, num_options, &options);
    }
    if (sides >= 0 && sides <= 2)
        num_options = cupsAddOption("sides", sidesNames[sides], num_options, &options);
    if (color >= 0 && color <= 2)
        num_options = cupsAddOption("print-color-mode", colorNames[color], num_options, &options);
    if (quality >= 3 && quality <= 5)
    {
        snprintf(value, sizeof(value), "%d", quality);
        num_options = cupsAddOption("print-quality", value, num_options, &options);
    }

    int job = dest ? cupsCreateJob(CUPS_HTTP_DEFAULT, printerName, fileName, num_options, options) : 0;
    if (job > 0
        && cupsStartDocument(CUPS_HTTP_DEFAULT, printerName, job, fileName, CUPS_FORMAT_AUTO, 1) == HTTP_STATUS_CONTINUE
        && cupsWriteRequestData(CUPS_HTTP_DEFAULT, p, (size_t)length) == HTTP_STATUS_CONTINUE)
        ok = cupsFinishDocument(CUPS_HTTP_DEFAULT, printerName) <= IPP_STATUS_OK_EVENTS_COMPLETE;
    else if (job > 0)
        cupsCancelJob2(CUPS_HTTP_DEFAULT, printerName, job, 0);

    if (!ok)
    {
        char *body = NULL;
        size_t len = 0;
        json_raw(&body, &len, "{\"printer\":");
        json_str(&body, &len, printerName);
        json_raw(&body, &len, ",\"error\":");
        json_str(&body, &len, dest ? cupsLastErrorString() : "printer not found");
        json_raw(&body, &len, "}");
        post(errorHostUrl, errorHostPath, body);
        free(body);
    }
    cupsFreeOptions(num_options, options);
    cupsFreeDests(dest ? 1 : 0, dest);
    return ok;
}

/* The CUPS destinations (printers and their instances with their options); free them with
   cupsFreeDestsMemory. */
cups_dest_t *performPrintersEnumerationSync(int *numPrinters)
{
    cups_dest_t *dests = NULL;
    *numPrinters = cupsGetDests2(CUPS_HTTP_DEFAULT, &dests);
    return dests;
}

void cupsFreeDestsMemory(int numDests, cups_dest_t *dests)
{
    cupsFreeDests(numDests, dests);
}

/* Posts the destinations as JSON to hostUrl + hostEnumerationPath ([{"name", "instance",
   "isDefault", "options": {...}}]); localOnly leaves out the network (ipp/ipps) printers. */
void performPrintersEnumeration(int localOnly, const char *hostUrl, const char *hostEnumerationPath,
                                const char *hostErrorPath)
{
    int num = 0;
    cups_dest_t *dests = performPrintersEnumerationSync(&num);
    char *body = NULL;
    size_t len = 0;
    int first = 1;
    json_raw(&body, &len, "[");
    for (int i = 0; i < num; i++)
    {
        const char *uri = cupsGetOption("device-uri", dests[i].num_options, dests[i].options);
        if (localOnly && uri && !strncmp(uri, "ipp", 3))
            continue;
        json_raw(&body, &len, first ? "{\"name\":" : ",{\"name\":");
        first = 0;
        json_str(&body, &len, dests[i].name);
        json_raw(&body, &len, ",\"instance\":");
        json_str(&body, &len, dests[i].instance);
        json_raw(&body, &len, dests[i].is_default ? ",\"isDefault\":true,\"options\":{" : ",\"isDefault\":false,\"options\":{");
        for (int j = 0; j < dests[i].num_options; j++)
        {
            if (j) json_raw(&body, &len, ",");
            json_str(&body, &len, dests[i].options[j].name);
            json_raw(&body, &len, ":");
            json_str(&body, &len, dests[i].options[j].value);
        }
        json_raw(&body, &len, "}}");
    }
    json_raw(&body, &len, "]");
    if (num == 0 && cupsLastError() > IPP_STATUS_OK_EVENTS_COMPLETE)
        post(hostUrl, hostErrorPath, "{\"error\":\"no printers\"}");
    else
        post(hostUrl, hostEnumerationPath, body);
    free(body);
    cupsFreeDests(num, dests);
}
