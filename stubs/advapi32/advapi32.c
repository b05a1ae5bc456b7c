/* Plain stand-in for the Windows Service Control Manager (native part): the advapi32.dll calls
 * ServiceInstallerApi makes (OpenSCManager, CreateService, OpenService, DeleteService,
 * CloseServiceHandle). Services are kept where Windows keeps them, in the registry key
 * HKLM\SYSTEM\CurrentControlSet\Services\NAME, written in Mono's on-disk registry store
 * ($MONO_REGISTRY_PATH or /etc/mono/registry, LocalMachine/<lower-case key path>/values.xml),
 * so that Microsoft.Win32.Registry reads and writes the same key. Starting and controlling a
 * service is the managed stand-in's work (ServiceProcess.StandIn.dll, ServiceHost.StandIn.exe).
 * Build: gcc -shared -fPIC -o libadvapi32.so advapi32.c */
#define _XOPEN_SOURCE 700
#include <ctype.h>
#include <errno.h>
#include <ftw.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define MAX_HANDLES 64
#define SCM_HANDLE 1
static char *handles[MAX_HANDLES]; /* handle value i + 2 -> service name */

/* Directory of the service's key (and with file != NULL, a file in it) in Mono's store. */
static void key_path(char *buf, size_t n, const char *name, const char *file)
{
    const char *root = getenv("MONO_REGISTRY_PATH");
    int len = snprintf(buf, n, "%s/LocalMachine/system/currentcontrolset/services/",
                       root ? root : "/etc/mono/registry");
    for (const char *p = name; *p && len < (int)n - 1; p++)
        buf[len++] = (char)tolower((unsigned char)*p);
    buf[len] = 0;
    if (file)
        snprintf(buf + len, n - len, "/%s", file);
}

static int exists(const char *name)
{
    char path[4096];
    struct stat st;
    key_path(path, sizeof path, name, NULL);
    return stat(path, &st) == 0 && S_ISDIR(st.st_mode);
}

static void mkdirs(char *path)
{
    for (char *p = path + 1; *p; p++)
        if (*p == '/') { *p = 0; mkdir(path, 0755); *p = '/'; }
    mkdir(path, 0755);
}

static void write_string(FILE *f, const char *name, const char *value)
{
    fprintf(f, "<value name=\"%s\"\ntype=\"string\">", name);
    for (const char *p = value; *p; p++)
        switch (*p) {
        case '&': fputs("&amp;", f); break;
        case '<': fputs("&lt;", f); break;
        case '>': fputs("&gt;", f); break;
        case '"': fputs("&quot;", f); break;
        default: fputc(*p, f);
        }
    fputs("</value>\n", f);
}

static intptr_t new_handle(const char *name)
{
    for (int i = 0; i < MAX_HANDLES; i++)
        if (!handles[i]) { handles[i] = strdup(name); return i + 2; }
    return 0;
}

static const char *handle_name(intptr_t h)
{
    return h >= 2 && h < MAX_HANDLES + 2 ? handles[h - 2] : NULL;
}

intptr_t OpenSCManager(const char *machine, const char *database, int access)
{
    return SCM_HANDLE;
}

intptr_t CreateService(intptr_t scm, const char *name, const char *display, int access, int type,
                       int start, int error_control, const char *path, const char *group, int tag,
                       const char *dependencies, const char *start_name, const char *password)
{
    char file[4096];
    if (scm != SCM_HANDLE || !name || !*name || strchr(name, '/') || strchr(name, '\\') || exists(name))
        return 0;
    key_path(file, sizeof file, name, NULL);
    mkdirs(file);
    key_path(file, sizeof file, name, "values.xml");
    FILE *f = fopen(file, "w");
    if (!f)
        return 0;
    fputs("<values>\n", f);
    write_string(f, "ImagePath", path ? path : "");
    write_string(f, "DisplayName", display ? display : name);
    write_string(f, "ObjectName", start_name ? start_name : "LocalSystem");
    fprintf(f, "<value name=\"Start\"\ntype=\"int\">%d</value>\n", start);
    fprintf(f, "<value name=\"Type\"\ntype=\"int\">%d</value>\n", type);
    fprintf(f, "<value name=\"ErrorControl\"\ntype=\"int\">%d</value>\n", error_control);
    fputs("</values>\n", f);
    fclose(f);
    return new_handle(name);
}

intptr_t OpenService(intptr_t scm, const char *name, int access)
{
    if (scm != SCM_HANDLE || !name || !*name || strchr(name, '/') || !exists(name))
        return 0;
    return new_handle(name);
}

static int remove_entry(const char *path, const struct stat *st, int flag, struct FTW *ftw)
{
    return remove(path);
}

int DeleteService(intptr_t service)
{
    char path[4096];
    const char *name = handle_name(service);
    if (!name || !exists(name))
        return 0;
    key_path(path, sizeof path, name, NULL);
    return nftw(path, remove_entry, 16, FTW_DEPTH | FTW_PHYS) == 0;
}

int CloseServiceHandle(intptr_t handle)
{
    if (handle == SCM_HANDLE)
        return 1;
    if (!handle_name(handle))
        return 0;
    free(handles[handle - 2]);
    handles[handle - 2] = NULL;
    return 1;
}
